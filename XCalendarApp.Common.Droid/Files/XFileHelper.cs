/*
 * Resolves database, log and other local file names to paths in the app's personal folder, and
 * deletes or reads files at full paths.
 */
using System;
using System.IO;
using System.Text;
using XCalendarApp.Common.Files;

namespace XCalendarApp.Common.Droid.Files
{
    public class XFileHelper : IXFileHelper
    {
        public string GetDatabaseFilePath(string filename)
        {
            return GetLocalFilePath(filename);
        }
        public string GetLogFilePath(string filename)
        {
            return GetLocalFilePath(filename);
        }
        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
        }
        /// <summary>
        /// Takes a full path, not a bare name; a missing file is left alone without error.
        /// </summary>
        public void DeleteFile(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }
        public string ReadAllFileContent(string filePath)
        {
            // ReadWrite sharing lets this read a file that another stream still holds open for
            // writing.
            using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs, Encoding.UTF8))
            {
                var content = sr.ReadToEnd();
                return content;
            }
        }
    }
}
