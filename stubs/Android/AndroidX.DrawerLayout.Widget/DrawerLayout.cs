// Stands in for AndroidX DrawerLayout: the content and a drawer (the child with layout_gravity start/left/end/right);
// OpenDrawer/CloseDrawers set which drawer is open (host hook IsDrawerOpen; back closes an open drawer on Android).
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        private readonly HashSet<int> _open = new HashSet<int>();

        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Host hook: whether the drawer on that side is open.</summary>
        public bool IsDrawerOpen(int gravity) => _open.Contains(Normalize(gravity));

        public void OpenDrawer(int gravity) => _open.Add(Normalize(gravity));

        public void CloseDrawers() => _open.Clear();

        /// <summary>Start/left are one side, end/right the other.</summary>
        private static int Normalize(int gravity) => (gravity & (int)GravityFlags.Right) == (int)GravityFlags.Right && gravity != (int)GravityFlags.Start ? (int)GravityFlags.End : (int)GravityFlags.Start;

        internal override LayoutParams CreateXmlLayoutParams(int width, int height) => new Android.Widget.FrameLayout.LayoutParams(width, height);

        protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenAsFrame(l, t, r, b);
    }
}
