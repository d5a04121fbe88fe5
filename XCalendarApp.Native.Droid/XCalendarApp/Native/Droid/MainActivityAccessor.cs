/*
 * Gives shared code the main activity by reading its static Instance on every access, so no
 * reference is kept here.
 */
using XCalendarApp.Native.Droid.Views.Main;

namespace XCalendarApp.Native.Droid
{
	public class MainActivityAccessor : PrideTia.Apps.Native.Droid.IMainActivityAccessor
	{
		public PrideTia.Apps.Native.Droid.MainActivityBase MainActivity
		{
			get
			{
				return XCalendarApp.Native.Droid.Views.Main.MainActivity.Instance;
			}
		}
	}

}
