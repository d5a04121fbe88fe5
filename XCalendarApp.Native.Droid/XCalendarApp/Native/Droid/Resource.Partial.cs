#pragma warning disable 1591

// The resource ids come from the one generated class _Microsoft.Android.Resource.Designer.Resource
// (made from XCalendarApp.Native.Droid/Resources and PrideTia.Apps.Native.Droid/Resources). The XCalendarApp.Native.Droid code says Resource in
// namespace XCalendarApp.Native.Droid; PrideTia.Apps.Native.Droid and Controls get theirs in 019.

namespace XCalendarApp.Native.Droid {
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
