/*
 * Appends log lines to one UTF-8 file whose path comes from IFileHelper and the configured log
 * file name. Init opens the file lazily on the first call to any public method and keeps it open
 * afterwards. Every public method locks the instance so writes, reads and truncation don't
 * interleave. Clear empties the file by closing the stream and reopening it with FileMode.Create.
 */
using BraneLin.Apps.Common.Files;
using StreamWriter = System.IO.StreamWriter;
using System.Text;
using BraneLin.Apps.Common.Logging;

namespace BraneLin.Apps.Common.Droid.Logging;

internal class LogWriter : ILogWriter
{
    private string? filePath;
    private StreamWriter? streamWriter;
    private FileStream? fileStream;
    
    private readonly IFileHelper _fileHelper;
    private readonly LogWriterOptions _logWriterOptions;
    /// <summary>
    /// Set only after the path is resolved and the stream opened; if Open throws it stays false and
    /// the next call tries again.
    /// </summary>
    private bool init;

    /// <summary>
    /// Constructor.
    /// </summary>
    public LogWriter(IFileHelper fileHelper, LogWriterOptions logWriterOptions)
    {
        _fileHelper = fileHelper;
        _logWriterOptions = logWriterOptions;
    }

    /// <inheritdoc />
    public void Clear()
    {
        // Init must run first so Close has open streams to close.
        lock (this)
        {
            Init();
            Close();
            Open(FileMode.Create);
        }
    }

    /// <inheritdoc />
    public string GetAllContent()
    {
        lock (this)
        {
            Init();

            // A separate read stream with ReadWrite sharing reads the file while the writer keeps
            // it open.
            using var fs = File.Open(filePath!, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var sr = new StreamReader(fs, Encoding.UTF8);
            return sr.ReadToEnd();
        }
    }

    /// <inheritdoc />
    public void Log(string message)
    {
        // Logging failures are swallowed; Clear and GetAllContent let exceptions through.
        try
        {
            lock (this)
            {
                Init();

                streamWriter!.WriteLine(message);
                // Both flushes push each line to the file right away, so GetAllContent and other
                // readers see it.
                streamWriter.Flush();
                fileStream!.Flush();
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Init the writer.
    /// </summary>
    private void Init()
    {
        if (!init)
        {
            filePath = _fileHelper.GetLogFilePath(_logWriterOptions.LogFileName);

            // Append keeps lines written in earlier runs.
            Open(FileMode.Append);
            init = true;
        }
    }

    /// <summary>
    /// Open.
    /// </summary>
    private void Open(FileMode fileMode)
    {
        fileStream = File.Open(filePath!, fileMode, FileAccess.Write, FileShare.ReadWrite);
        streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
    }

    /// <summary>
    /// Close.
    /// </summary>
    private void Close()
    {
        streamWriter!.Close();
        streamWriter.Dispose();

        fileStream!.Close();
        fileStream.Dispose();
    }
}
