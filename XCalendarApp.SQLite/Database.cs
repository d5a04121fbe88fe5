/*
 * Resolves the on-disk path of a named database file through a file helper and deletes that file
 * on request. The path is computed on first read and reused, so connections and DeleteDatabase all
 * use one location.
 */
using BraneLin.Apps.Common.Files;

namespace XCalendarApp.SQLite
{
    public class Database
    {
        private string? path;
        private readonly IFileHelper _fileHelper;
        private readonly string _databaseName;

        public Database(IFileHelper fileHelper, string databaseName)
        {
            _fileHelper = fileHelper;
            _databaseName = databaseName;
        }
        public string Path
        {
            get
            {
                path ??= _fileHelper.GetDatabaseFilePath(_databaseName);
                return path;
            }
        }

        public void DeleteDatabase()
        {
            // Resolves Path first if it has not been read yet.
            _fileHelper.DeleteFile(Path);
        }
    }
}
