/*
 * Map a bool to an Android view visibility: true gives Visible, and false gives Gone (no space
 * kept) or Invisible (space kept).
 */
using Android.Views;
using System;

namespace BraneLin.Apps.UI.Droid.Util
{
    public static class GuiExtensions
    {
        public static ViewStates ToVisibility(this Boolean val)
        {
            return val ? ViewStates.Visible : ViewStates.Gone;
        }

        public static ViewStates ToVisibilityKeepSpace(this Boolean val)
        {
            return val ? ViewStates.Visible : ViewStates.Invisible;
        }
    }

}
