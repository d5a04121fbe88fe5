namespace BraneLin.Apps.Common.Files;

public interface IFileHelper
{
    /// <summary>
    /// Gets the datafolder as a string path.
    /// </summary>
    string GetDataFolderPath();

    /// <summary>
    /// appGroupName selects a location shared between apps. When null, the app's own data folder is
    /// used.
    /// </summary>
    string GetDatabaseFilePath(string filename, string? appGroupName = null);

    /// <summary>
    /// Returns the full path for a log file with the given name.
    /// </summary>
    string GetLogFilePath(string filename);

    /// <summary>
    /// Delete a single file with filename in the App folder
    /// </summary>
    void DeleteFile(string filename);

    /// <summary>
    /// Read all file content
    /// </summary>
    string ReadAllFileContent(string filePath);

    /// <summary>
    /// Gets the file path of the data file which target is file sharing from external application (such as share ICS file)  
    /// </summary>
    /// <param name="filename">name of the data file</param>
    string GetAppSharedPath(string filename);
}
