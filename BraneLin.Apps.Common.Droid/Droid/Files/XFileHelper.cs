/*
 * Resolves every file path under the .NET user profile folder and offers delete and shared-read
 * helpers. Database, data folder and log paths all land in that same folder; app-group names are
 * ignored and shared paths are not supported.
 */
using System.IO;
using System.Text;
using BraneLin.Apps.Common.Files;
using StreamReader = System.IO.StreamReader;

namespace BraneLin.Apps.Common.Droid.Files;

internal class XFileHelper : IFileHelper
{
    /// <inheritdoc />
    public string GetDatabaseFilePath(string filename, string? appGroupName = null)
    {
        // appGroupName is ignored, so the database sits next to the other local files.
        return GetLocalFilePath(filename);
    }

    /// <inheritdoc />
    public string GetDataFolderPath()
    {
        return GetLocalFilePath(null);
    }

    /// <inheritdoc />
    public string GetLogFilePath(string filename)
    {
        return GetLocalFilePath(filename);
    }

    /// <inheritdoc />
    public string GetLocalFilePath(string? filename)
    {
        var path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // A null filename returns the folder itself, which is how GetDataFolderPath gets its
        // result.
        return filename == null ? path : Path.Combine(path, filename);
    }

    /// <inheritdoc />
    public void DeleteFile(string filename)
    {
        // A missing file is skipped, so deleting twice does not throw.
        if (File.Exists(filename))
            File.Delete(filename);
    }

    /// <inheritdoc />
    public string ReadAllFileContent(string filePath)
    {
        // FileShare.ReadWrite lets this read succeed while another stream, such as an open log
        // writer, still has the file open for writing.
        using var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var sr = new StreamReader(fs, Encoding.UTF8);
        return sr.ReadToEnd();
    }

    /// <inheritdoc />
    public string GetAppSharedPath(string filename)
    {
        throw new NotSupportedException();
    }
}
