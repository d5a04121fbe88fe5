using System.CodeDom.Compiler;
using Android.Runtime;

namespace XCalendarApp.Common.Droid
{
	[GeneratedCode("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Styleable
		{
			private Styleable()
			{
			}
		}

		public class Xml
		{
			static Xml()
			{
				ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}

			public static int xamarin_essentials_fileprovider_file_paths = 2131623936;
		}
	}
}
