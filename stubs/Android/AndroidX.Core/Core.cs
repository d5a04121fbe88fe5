// Stands in for AndroidX Core's helpers the app calls: ContextCompat (resources, permissions), FileProvider
// (content:// URIs for app files, readable through the ContentResolver), PackageInfoCompat, DrawableCompat
// (tint) and GravityCompat.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            PackageManager.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme).ToArgb();

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);
    }

    public class FileProvider : ContentProvider
    {
        /// <summary>content://AUTHORITY/files/NAME; the file's bytes are then what the content resolver reads.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The path is always files/ plus the bare file name, whatever the provider's paths XML
            // says. The bytes are copied once, so later writes to the file are not seen through
            // the URI.
            var uri = new Android.Net.Uri.Builder().Scheme("content").Authority(authority).AppendPath("files").AppendPath(file.Name).Build();
            lock (ContentResolver.Contents) ContentResolver.Contents[uri.ToString()] = System.IO.File.ReadAllBytes(file.Path);
            return uri;
        }
    }
}

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        public static long GetLongVersionCode(PackageInfo info) => info.LongVersionCode;
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) { drawable.TintList = ColorStateList.ValueOf(new Color(tint)); }

        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) { drawable.TintList = tint; }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}
