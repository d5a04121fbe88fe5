/*
 * Exports text by saving it to export.txt in the app data directory and opening the Android share
 * chooser for that file. All the work happens in the constructor, which waits for the write to
 * finish so the file exists before ShareFile builds a content URI for it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Core.Content;
using Microsoft.Maui.Storage;

namespace BraneLin.Apps.Common.Services
{
    public class FileShareProvider
    {
        private readonly Context _context;

        public FileShareProvider(Context context, string content, string subject)
        {
            _context = context;

            // Save the content to a file
            string filename = SaveStringToFile(content, "export.txt").GetAwaiter().GetResult();
            
            // Share the file
            ShareFile(_context, filename, subject);
        }

        private async Task<string> SaveStringToFile(string content, string fileName)
        {
            string filePath = Path.Combine(FileSystem.AppDataDirectory, fileName);

            // Passing false overwrites any earlier export instead of appending to it.
            using (var streamWriter = new StreamWriter(filePath, false))
            {
                await streamWriter.WriteAsync(content).ConfigureAwait(false);
            }

            return filePath;
        }
        
        public async Task ShareFile(Context context, string filePath, string subject)
        {
            Java.IO.File imageFile = new Java.IO.File(filePath);
            // The authority must match a FileProvider declared as this package name plus
            // .provider, or GetUriForFile throws.
            var uri = FileProvider.GetUriForFile(context, context.PackageName + ".provider", imageFile);

            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            sendIntent.PutExtra(Intent.ExtraStream, uri);
            sendIntent.PutExtra(Intent.ExtraSubject, subject);
            sendIntent.PutExtra(Intent.ExtraTitle, subject);
            sendIntent.SetType("*/*");

            Intent shareIntent = Intent.CreateChooser(sendIntent, (string)null);
            // Grants the chosen app read access to the content URI; without it the receiver cannot
            // open the file.
            shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            context.StartActivity(shareIntent);
        }
    }
}
