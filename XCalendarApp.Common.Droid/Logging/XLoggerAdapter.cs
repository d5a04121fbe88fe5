using BraneLin.Apps.Common.Logging;
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Droid.Logging
{
	/// <summary>
	/// The calendar's log (XCalendarApp.Common Logger) written through the app's one log writer.
	/// </summary>
	public class XLoggerAdapter : IXLogger
	{
		private readonly ILogWriter _logWriter;

		public XLoggerAdapter(ILogWriter logWriter)
		{
			_logWriter = logWriter;
		}

		public void Clear()
		{
			_logWriter.Clear();
		}

		public void Log(string message)
		{
			_logWriter.Log(message);
		}

		public string GetAllContent()
		{
			return _logWriter.GetAllContent();
		}
	}
}
