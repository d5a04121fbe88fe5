#pragma warning disable 1591

// The resource ids come from the one generated class _Microsoft.Android.Resource.Designer.Resource;
// each namespace of this folder whose code says Resource gets a partial class deriving from it.

namespace PrideTia.Apps.Native.Droid {
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}

namespace Controls {
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
