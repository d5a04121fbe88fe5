/*
 * Gives the database file location as bug.db3 inside the app data directory, worked out once in
 * the constructor and kept in DbPath.
 */
using System.IO;
using Android.Content;
using Microsoft.Maui.Storage;

namespace BraneLin.Apps.Common.Services
{
    public class AndroidDatabasePathProvider : IDbPathProvider
    {
        public string DbPath { get; }
        
        public AndroidDatabasePathProvider(Context context)
        {
            DbPath = GetPath(context);
        }
        
        public static string Name => "bug.db3";
        
        public static string GetPath(Context context)
        {
            return Path.Combine(FileSystem.AppDataDirectory, Name);            
        }
    }
}
