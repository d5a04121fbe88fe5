/*
 * Platform file access: database, log and shared paths, reading and deleting.
 */
namespace XCalendarApp.Common.Files
{
  public interface IXFileHelper
  {
    string GetDatabaseFilePath(string filename);

    string GetLogFilePath(string filename);

    void DeleteFile(string filename);

    string ReadAllFileContent(string filePath);

    string GetSharedPath();
  }
}
