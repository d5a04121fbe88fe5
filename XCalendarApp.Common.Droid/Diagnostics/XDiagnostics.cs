/*
 * Gathers version and environment strings for diagnostics: the app version from the package
 * manager, the OS version from Build.VERSION, the default browser by resolving a web intent, and
 * the informational version of the assembly containing Android.App.Application.
 */
using AndroidX.Core.Content.PM;
using System;
using System.Reflection;
using XCalendarApp.Common.Diagnostics;

namespace XCalendarApp.Common.Droid.Diagnostics
{
    public class XDiagnostics : IXDiagnostics
    {
        public String GetApplicationVersion()
        {
            var packageInfo = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0);
            // PackageInfoCompat reads the long version code across API levels; for example,
            // VersionName 1.2 and code 45 format as "1.2 (45)".
            var versionCode = PackageInfoCompat.GetLongVersionCode(packageInfo);
            return string.Format("{0} ({1})", packageInfo.VersionName, versionCode);
        }


        public String GetOsVersion()
        {
            return "Android " + Android.OS.Build.VERSION.Codename + " " + Android.OS.Build.VERSION.Release;
        }

        public String GetDefaultBrowser()
        {
            // A bare http URI makes the resolver pick the handler for web links, and
            // MatchDefaultOnly limits it to activities in the default category.
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView,
                                                    Android.Net.Uri.Parse("http://"));
            var pm = Android.App.Application.Context.PackageManager;
            var resolveInfo = pm.ResolveActivity(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);

            // When no activity resolves, the null-conditional operator returns null instead of a
            // label.
            return resolveInfo?.LoadLabel(pm).ToString();
        }

        public String GetXamarinVersion()
        {
            var version = Assembly.GetAssembly(typeof(Android.App.Application));
            var isa = System.Attribute.GetCustomAttribute(version, typeof(AssemblyInformationalVersionAttribute)) as AssemblyInformationalVersionAttribute;

            return isa.InformationalVersion;
        }
    }
}
