#pragma warning disable 1591

// The resource ids come from the one generated class _Microsoft.Android.Resource.Designer.Resource.

namespace XCalendarApp.Common.Droid {
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
