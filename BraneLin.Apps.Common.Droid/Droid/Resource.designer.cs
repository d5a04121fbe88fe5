#pragma warning disable 1591

namespace BraneLin.Apps.Common.Droid {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Tools.BoundsGenerator", "1.0.0.0")]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
