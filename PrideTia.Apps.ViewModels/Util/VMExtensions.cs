using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Util
{
	public static class VMExtensions
	{
		/// <summary>
		/// Add this line to all constructors 
		/// </summary>
		/// <param name="vm"></param>
		public static void AnalyticsTrackView(this IVM vm)
		{
			// The runtime type name is used, so a derived VM reports its own class name as the
			// screen name.
			string screenName = vm.GetType().Name;
			XDependencyService.Get<IAppAnalytics>().TrackView(screenName);
		}
	}
}
