using PrideTia.Apps.Native.Droid;

namespace XCalendarApp.Native.Droid
{
	/// <summary>
	/// This exposes the app's own primary color resource id to the shared PrideTia code.
	/// </summary>
	internal class ResourceDefinitions : IResourceDefinitions
	{
		public int ResourceColorPrimary
		{
			get { return Resource.Color.PrimaryColor; }
		}
	}

}
