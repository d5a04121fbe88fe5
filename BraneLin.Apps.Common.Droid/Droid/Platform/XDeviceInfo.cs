/*
 * Reports device and runtime facts: form factor, OS flavor, app, OS and .NET versions, default
 * browser, device name and time zone. GetDeviceDescription joins GetDeviceName, GetOSType and
 * FormFactor into one string. The OS type is worked out once and kept in a field; the other values
 * are read fresh on each call.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using AndroidX.Core.Content.PM;
using BraneLin.Apps.Common.Droid.Extensions;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Platform;

namespace BraneLin.Apps.Common.Droid.Platform
{
	class XDeviceInfo : IDeviceInfo
	{
		/// <summary>
		/// Id of a boolean resource, given by the caller, whose value tells large screens from
		/// small ones.
		/// </summary>
		private readonly int _isLargeResourceId;

		public XDeviceInfo(int isLargeResourceId)
		{
			_isLargeResourceId = isLargeResourceId;
		}

		private OSType? osType;

		public FormFactorType FormFactor
		{
			get
			{
				try
				{
					return Application.Context.Resources.GetBoolean(_isLargeResourceId)
						? FormFactorType.Large
						: FormFactorType.Small;
				}
				catch (Exception)
				{
					// Fallback for unusual resources resolving problem
					return FormFactorType.Small;
				}
			}
		}

		public OSType GetOSType()
		{
			// The first call defaults to Android and switches to ChromeOS when the ARC feature is
			// found, or when the device name has the cheets prefix or suffix. An exception keeps
			// Android, and the result is cached in both cases.
			if (!osType.HasValue)
			{
				osType = OSType.Android;

				try
				{
					if (Application.Context.PackageManager.HasSystemFeature("org.chromium.arc.device_management"))
					{
						osType = OSType.ChromeOS;
					}
					else if (Build.Device.EndsWith("_cheets") || Build.Device.StartsWith("cheets_"))
					{
						osType = OSType.ChromeOS;
					}
				}
				catch (Exception)
				{
					// Fallback on 'OSType.Android'
				}
			}

			return osType.Value;
		}

		public string GetApplicationVersion()
		{
			PackageInfo info = Application.Context.ApplicationContext.PackageManager.GetPackageInfoExt(Application.Context.ApplicationContext.PackageName);

			// Gives the version name and the long version code; for example, name 2.1 and code 57
			// produce "2.1 (57)".
			return $"{info.VersionName} ({PackageInfoCompat.GetLongVersionCode(info)})";
		}

		public string GetOsVersion()
		{
			return "Android " + Build.VERSION.Codename + " " + Build.VERSION.Release;
		}

		public string GetDefaultBrowser()
		{
			PackageManager pm = Application.Context.PackageManager;
			Intent vi = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://"));

			global::Android.Content.PM.ResolveInfo ri;
			// From Tiramisu on, flags go through ResolveInfoFlags; older versions use the int-flag
			// overload. When no default handler resolves, ri is null and the method returns null.
			if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
			{
				ri = pm.ResolveActivity(vi, PackageManager.ResolveInfoFlags.Of((long)PackageInfoFlags.MatchDefaultOnly));
			}
			else
			{
				ri = pm.ResolveActivity(vi, PackageInfoFlags.MatchDefaultOnly);
			}

			return ri?.LoadLabel(pm).ToString();
		}

		public string GetDotNetVersion()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(Android.App.Application));
			var attribute = Attribute.GetCustomAttribute(assembly,
				typeof(System.Reflection.AssemblyInformationalVersionAttribute)) as System.Reflection.AssemblyInformationalVersionAttribute;

			return attribute.InformationalVersion;
		}

		public string GetDeviceName()
		{
			string manufacturer = Build.Manufacturer ?? "";
			string model = Build.Model ?? "";

			// An empty manufacturer matches any model, so the model alone is returned. With
			// manufacturer "acme" and model "Acme X1", the manufacturer is not repeated.
			if (model.StartsWith(manufacturer, StringComparison.OrdinalIgnoreCase))
			{
				// Manufacturer is at start of model, use it as main device name
				return model.CapitalizeFirstLetter();
			}

			return manufacturer.CapitalizeFirstLetter() + " " + model;
		}

		public string GetDeviceDescription()
		{
			return $"{GetDeviceName()} ({GetOSType()}, {FormFactor})";
		}

		public string GetTimeZoneId()
		{
			return TimeZoneInfo.Local.Id;
		}
	}
}
