// Stands in for Mono.Android's Android.App.Activity and Application. The host drives an activity's lifecycle
// through the Perform* hooks (as Android's ActivityThread calls performCreate/performStart...): PerformCreate,
// PerformStart, PerformResume, PerformPause, PerformStop, PerformDestroy, PerformNewIntent,
// PerformConfigurationChanged, PerformBackPressed and PerformOptionsItemSelected(id).
// The options menu is built (OnCreateOptionsMenu + OnPrepareOptionsMenu) after the first resume and again on
// InvalidateOptionsMenu.
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.View.Menu;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : ContextThemeWrapper
    {
        private Window _window;
        private MenuBuilder _optionsMenu;

        public Activity() { }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Intent Intent { get; set; }

        public Window Window => _window ??= new Window(this);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        /// <summary>The view that has the input focus (the host sets it when text is typed into a view).</summary>
        public View CurrentFocus { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>Host hook: the lifecycle state reached (Created, Started, Resumed, Paused, Stopped, Destroyed).</summary>
        public string LifecycleState { get; private set; } = "Initialized";

        /// <summary>Host hook: the options menu once built.</summary>
        public IMenu OptionsMenu => _optionsMenu;

        /// <summary>Host hook: requests made with a fragment's StartActivityForResult (fragment, intent, request code).</summary>
        public static List<(AndroidX.Fragment.App.Fragment Fragment, Intent Intent, int RequestCode)> StartedForResult { get; } = new List<(AndroidX.Fragment.App.Fragment, Intent, int)>();

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.ContentParent, true);
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void Finish() { IsFinishing = true; }

        public void InvalidateOptionsMenu()
        {
            _optionsMenu = new MenuBuilder(this) { ItemSelected = OnOptionsItemSelected };
            if (OnCreateOptionsMenu(_optionsMenu)) OnPrepareOptionsMenu(_optionsMenu);
            OnOptionsMenuCreated(_optionsMenu);
        }

        internal virtual void OnOptionsMenuCreated(MenuBuilder menu) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Moves the activity's fragments along (0 none, 1 created, 2 view created, 3 started, 4 resumed).</summary>
        internal virtual void OnLifecycleState(int state) { }

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            LifecycleState = "Created";
            OnLifecycleState(1);
        }

        public void PerformStart()
        {
            OnStart();
            LifecycleState = "Started";
            OnLifecycleState(3);
        }

        public void PerformResume()
        {
            OnResume();
            LifecycleState = "Resumed";
            OnLifecycleState(4);
            if (_optionsMenu == null) InvalidateOptionsMenu();
        }

        public void PerformPause()
        {
            OnLifecycleState(3);
            OnPause();
            LifecycleState = "Paused";
        }

        public void PerformStop()
        {
            OnLifecycleState(2);
            OnStop();
            LifecycleState = "Stopped";
        }

        public void PerformDestroy()
        {
            OnLifecycleState(0);
            OnDestroy();
            IsDestroyed = true;
            LifecycleState = "Destroyed";
        }

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        public void PerformConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);

        public void PerformBackPressed() => OnBackPressed();

        /// <summary>Selects an options-menu item by id (Android.Resource.Id.Home for the toolbar's up button).</summary>
        public bool PerformOptionsItemSelected(int id)
        {
            if (id == Android.Resource.Id.Home) return OnOptionsItemSelected(new MenuBuilder(this).Add(0, id, 0, "home"));
            if (_optionsMenu == null) InvalidateOptionsMenu();
            return _optionsMenu.PerformIdentifierAction(id, 0);
        }
    }

    public class Application : ContextWrapper
    {
        private static Application _context;

        public Application() { }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application context: the Application the host made (SetApplication), else a plain one.</summary>
        public static Context Context => _context ??= new Application();

        /// <summary>Host hook: makes <paramref name="application"/> the application context.</summary>
        public static void SetApplication(Application application) { _context = application; }

        /// <summary>The UI thread's context: posts to the main looper.</summary>
        public static SynchronizationContext SynchronizationContext => Looper.MainLooper.SynchronizationContext;

        public virtual void OnCreate() { }
    }
}
