/*
 * Looks up Android string resources by name and caches each result, including misses, in a
 * concurrent dictionary for the life of the instance.
 */
using System.Collections.Concurrent;
using Android.App;
using Android.Content;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Droid.Localization
{
    public class XLocalization : IXLocalization
	{
		private ConcurrentDictionary<string, string> translations = new ConcurrentDictionary<string, string>();
		private ConcurrentDictionary<string, Context> localizedContexts = new ConcurrentDictionary<string, Context>();


		public string GetString(string identifier)
		{
			return translations.GetOrAdd(identifier, (id) =>
			{
				int resId = Application.Context.Resources.GetIdentifier(identifier, "string", Application.Context.PackageName);
				string translated = null;
				// GetIdentifier returns 0 for an unknown name, so such identifiers map to null,
				// and that null is cached too.
				if (resId > 0)
				{
					translated = Application.Context.GetString(resId);
				}
				return translated;
			});
		}
	}
}
