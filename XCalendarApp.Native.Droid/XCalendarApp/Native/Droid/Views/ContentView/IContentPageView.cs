/*
 * Contract for a view that binds to and unbinds from a content page view model of type P, exposed
 * as PageVM.
 */
using XCalendarApp.ViewModels.Views.ContentView;


namespace XCalendarApp.Native.Droid.Views.ContentView
{
#pragma warning disable CS8618 // Non-nullable field is uninitialized. Consider declaring as nullable.
    public interface IContentPageView<P> where P : ContentViewPageBase
	{
		P PageVM { get; }
		void Bind(P dayVM);
		void Unbind();
	}
}
