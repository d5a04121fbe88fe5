using System.IO;
using Android.App;
using PrideTia.Apps.EventStore;
using XTaskApp.Events;

namespace XCalendarApp.Common.Droid.EventStore
{
	/// <summary>
	/// The One Task app keeps its event store in its own data; it hands the database file out through
	/// its content provider (content://biz.branelin.onetask.EventStoreProvider/DATABASENAME). Each call
	/// copies the current file into this app's files folder and gives the copy's path.
	/// </summary>
	public class XEventStoreLocator : IEventStoreLocator
	{
		public string GetDatabaseFilePath(string databaseName)
		{
			var filePath = Path.Combine(Application.Context.FilesDir.AbsolutePath, databaseName);
			var uri = Android.Net.Uri.Parse($"content://{TaskAppEventStoreConfiguration.Authority}/{databaseName}");

			using (var input = Application.Context.ContentResolver.OpenInputStream(uri))
			using (var output = File.Create(filePath))
			{
				input.CopyTo(output);
			}

			return filePath;
		}
	}
}
