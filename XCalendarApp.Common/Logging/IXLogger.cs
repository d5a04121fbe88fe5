/*
 * Clearable text log readable as a whole, plus module tags.
 */
namespace XCalendarApp.Common.Logging
{
  /// <summary>
  /// The values are distinct powers of two, so modules combine into masks, e.g. Network | Account
  /// is 5.
  /// </summary>
  public enum Module
  {
    Network = 1,
    Model = 2,
    Account = 4,
    Threading = 8,
    BackgroundTask = 16,
    Analytics = 32,
    SqlUnitOfWork = 64,
    SqlTransaction=128,
    SqlQuery = 256,
    Synchronisation = 512,
    Scheduling = 1024,
    UnitTest = 2048,
    Startup = 4096
  };

  public interface IXLogger
  {
    void Clear();

    void Log(string message);

    string GetAllContent();
  }
}
