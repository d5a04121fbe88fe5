// Stands in for AndroidX AppCompat's AppCompatActivity, ActionBar and AppCompatDelegate: the support action bar is
// a Toolbar showing the activity's options menu; its up button selects Android.Resource.Id.Home; back pops the
// fragment back stack before it finishes the activity.
using Android.Graphics.Drawables;
using AndroidX.AppCompat.View.Menu;
using AndroidX.Fragment.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity() { }

        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(this, toolbar);
            if (toolbar != null) toolbar.ActionBarOf = this;
            if (OptionsMenu != null && toolbar != null) toolbar.OptionsMenu = (MenuBuilder)OptionsMenu;
        }

        internal override void OnOptionsMenuCreated(MenuBuilder menu)
        {
            if (SupportActionBar != null) SupportActionBar.Toolbar.OptionsMenu = menu;
        }

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopBackStack();
            else Finish();
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        private readonly AppCompatActivity _activity;

        internal ActionBar(AppCompatActivity activity, Toolbar toolbar)
        {
            _activity = activity;
            Toolbar = toolbar;
        }

        internal Toolbar Toolbar { get; }

        public bool DisplayHomeAsUp { get; private set; }
        public bool DisplayShowTitle { get; private set; } = true;

        /// <summary>
        /// Only the flag is stored here, whereas AppCompat's action bar also shows or hides the up
        /// button on the toolbar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { DisplayHomeAsUp = showHomeAsUp; }

        public void SetDisplayShowTitleEnabled(bool showTitle) { DisplayShowTitle = showTitle; }

        public void SetHomeAsUpIndicator(Drawable indicator) { Toolbar.SetNavigationIcon(indicator); }
    }

    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        /// <summary>
        /// Only the value is stored here, whereas AppCompat's setter also applies the night mode to
        /// started activities and recreates them as needed.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}
