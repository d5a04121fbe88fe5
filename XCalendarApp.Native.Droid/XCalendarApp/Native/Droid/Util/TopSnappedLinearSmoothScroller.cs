/*
 * Smooth scroller that always aligns the target item's top with the top of the RecyclerView.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace XCalendarApp.Native.Droid.Util
{
    public class TopSnappedLinearSmoothScroller : LinearSmoothScroller
    {
        /// <summary>
        /// -1 matches LinearSmoothScroller's snap-to-start value.
        /// </summary>
        private const int SNAP_TO_START = -1;
        public TopSnappedLinearSmoothScroller(Context context) : base(context)
        {
        }

        protected override int VerticalSnapPreference
        {
            get { return SNAP_TO_START; }
        }
    }
}
