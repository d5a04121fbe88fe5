/*
 * Appends log lines to XCalendarApp.log through one write stream. Init opens it in append mode and
 * Clear reopens it truncated. Each line is flushed at once, and writing, clearing and reading all
 * lock on the logger so they do not interleave.
 */
using System;
using System.IO;
using System.Text;
using XCalendarApp.Common.Files;
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Droid.Logging
{
    public class XLogger : IXLogger
	{
		private string filePath;
		private StreamWriter streamWriter;
		private FileStream fileStream;

		public void Init()
		{
			var fileHelper = DependencyServices.XDependencyService.Get<IXFileHelper>();
			filePath = fileHelper.GetLogFilePath("XCalendarApp.log");
			Open(FileMode.Append);
		}
		public void Clear()
		{
			lock (this)
			{
				Close();
				Open(FileMode.Create);
			}
		}
		public string GetAllContent()
		{
			lock (this)
			{
				// ReadWrite sharing allows reading while the logger's own write handle stays open.
				using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (var sr = new StreamReader(fs, Encoding.UTF8))
				{
					var content = sr.ReadToEnd();
					return content;
				}
			}
		}
		public void Log(string message)
		{
			// Every failure is swallowed, including a call made before Init, when the writer is
			// still null.
			try
			{
				lock (this)
				{
					streamWriter.WriteLine(message);
					streamWriter.Flush();
					fileStream.Flush();
				}
			}
			catch (Exception)
			{
			}
		}
		private void Open(FileMode fileMode)
		{
			fileStream = File.Open(filePath, fileMode, FileAccess.Write, FileShare.ReadWrite);
			streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
		}
		private void Close()
		{
			streamWriter.Close();
			streamWriter.Dispose();
			fileStream.Close();
			fileStream.Dispose();
		}
	}
}
