/*
 * Hosts the launcher screen. It builds the toolbar, navigation drawer and background, then keeps
 * them in step with a MainVM view model by listening to PropertyChanged on the view model, its
 * Menu and its SyncProgressView. Drawer and toolbar taps become view-model command calls, and the
 * content size is reported to the view model after the first layout pass and after each
 * configuration change. Incoming view or insert intents are turned into an XUri and handed to the
 * shared lifecycle controller from OnStart or OnNewIntent. OnCreate must build the views before
 * any handler touches them, and the options-menu item fields stay null until OnPrepareOptionsMenu
 * runs.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using BraneLin.Apps.Common.Droid.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Google.Android.Material.Navigation;
using PrideTia.Apps.Common;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using System;
using System.IO;
using System.Threading.Tasks;
using ViewModel = XCalendarApp.ViewModels.Main.MainVM;
using ExceptionHandling = BraneLin.Apps.Common.ExceptionHandling;
using Intent = Android.Content.Intent;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace XCalendarApp.Native.Droid.Views.Main
{
    // The activity starts with the splash theme, which CreateView replaces. Declaring orientation
    // and screen-size changes keeps the same instance alive on rotation, so OnConfigurationChanged
    // runs instead of a restart. The filters below route calendar links, .ics files from content
    // and file URIs, and insert requests for MimeTypeEvent to this single instance.
    [Activity(
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        Label = "DallaLin",
        LaunchMode = LaunchMode.SingleTask,
        Icon = "@mipmap/ic_launcher",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
        , WindowSoftInputMode = SoftInput.AdjustResize
        )]
    //Required for single task mode. otherwise, when returning from child activities you return
    //to the root of the app which is this activity and if its single instance mode is multiple
    //(default) you will get another instance of this activity added to the task
    #region Intent Filters

    //Email attachments
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "biz.branelin.dallalin", "webcal", "webcals" })
        ]

    //File Explorer (Content)
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault },
            DataScheme = "content",
            DataHost = "*",
            DataMimeType = "text/calendar")
    ]

    //File Explorer (Download)
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault },
            DataScheme = "file", DataHost = "*",
            //Note: matches whole URI string, e.g. file://
            DataPathPattern = @".*\\.ics")]

    //-- Third-party intents --

    //Add Appointment intent
    [IntentFilter(new[] { Intent.ActionInsert }, Categories = new[] { Intent.CategoryDefault },
            DataMimeType = MainActivity.MimeTypeEvent)]

    #endregion Intent Filters

    public class MainActivity : MainActivityBase
    {
        // Kept as a const because the insert intent filter attribute above uses it as an attribute
        // argument, and attribute arguments must be compile-time constants.
        private const string MimeTypeEvent = "vnd.android.cursor.dir/event";

        // The base class uses these two container ids to place dialog fragments and regular
        // fragments inside the layout inflated by CreateView.
        public override int ResourceIdDialogFragmentViewContainer => Resource.Id.fragmentDialogContainer;
        public override int ResourceIdFragmentViewContainer => Resource.Id.fragmentHolder;

        // Holds the most recently created instance, because OnCreate assigns it on every creation.
        public static MainActivity Instance { get; private set; }
        // Assigned in FindControls to the MainRootView frame, so it is null until CreateView has
        // run.
        public override View RootView { get; protected set; }

        // Created in OnCreate before CreateView, because CreateView already reads IconColor and
        // BackgroundColor from it.
        private ViewModel ViewModel;

        // Main Views
        ProgressBar progressBarSync;
        // All view fields are filled by FindControls from the main layout and are reused by the
        // property-change handlers.
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        ImageView imageView;
        Toolbar toolbar;
        // The options-menu items are looked up again on every OnPrepareOptionsMenu call. They stay
        // null until the first call, so code that recolors them depends on the menu having been
        // prepared.
        IMenuItem menuAddAppointment;

        IMenuItem menuFilter;
        IMenuItem menuToday;

        // These drawer items are looked up once in OnCreate and then kept in sync with the
        // matching Nav*Checked flags on the menu view model.
        IMenuItem nav_month, nav_week, nav_day, nav_year, nav_list, nav_search, nav_invites, nav_messages;
        // Each badge is the action view of its drawer item, which GetBadge casts to a TextView.
        TextView nav_invites_badge, nav_messages_badge;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before anything else, so the exception handler already has this activity as its
            // alert context if a later step fails.
            ApplicationExceptionHandling.AlertContext = this;
            Instance = this;

            Microsoft.AppCenter.AppCenter.Start("APPCENTER_APP_SECRET", typeof(Microsoft.AppCenter.Crashes.Crashes));

            // Called outside the try block, so a failure here is not routed to the fatal handler
            // below.
            DroidAppLifeCycleController.Instance.OnStartup("MainActivity.OnCreate");
            try
            {
                // Null is passed instead of savedInstanceState, so the base class gets no saved
                // state to restore. Xamarin.Essentials still receives the real bundle on the next
                // line.
                base.OnCreate(null);
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);

                ViewModel = new ViewModel();
                // Must come before the handler subscriptions and menu lookups, because those use
                // the views that CreateView finds.
                CreateView();

                // Subscribed before the startup command runs, so property changes raised from this
                // point on reach ViewModel_PropertyChanged.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
                // Registers a one-shot layout listener; the size is only delivered after the first
                // layout pass, not inside OnCreate.
                ListenForScreenSize();
                ViewModel.OnShowStartupViewCommand();
                // Wires the sync progress bar and shows its current state right away.
                SetDataBindings();

                //Navigation Drawer menu items
                nav_month = navigationView.Menu.FindItem(Resource.Id.nav_month);
                // navigationView is only available after CreateView has run FindControls, which is
                // why these lookups come after it.
                nav_week = navigationView.Menu.FindItem(Resource.Id.nav_week);
                nav_day = navigationView.Menu.FindItem(Resource.Id.nav_day);
                nav_year = navigationView.Menu.FindItem(Resource.Id.nav_year);
                nav_list = navigationView.Menu.FindItem(Resource.Id.nav_list);
                nav_search = navigationView.Menu.FindItem(Resource.Id.nav_search);
                nav_invites = navigationView.Menu.FindItem(Resource.Id.nav_invites);
                nav_messages = navigationView.Menu.FindItem(Resource.Id.nav_messages);

                // GetBadge casts each item's action view to a TextView. If the menu resource gave
                // either item a different action view, the cast would throw and reach the fatal
                // handler below.
                nav_invites_badge = GetBadge(nav_invites);
                nav_messages_badge = GetBadge(nav_messages);

                var menu = ViewModel.Menu;
                // Seeds the checked states and badges from the current menu values, because
                // Menu_PropertyChanged only reacts to later changes.
                nav_month.SetChecked(menu.NavMonthChecked);
                nav_week.SetChecked(menu.NavWeekChecked);
                nav_day.SetChecked(menu.NavDayChecked);
                nav_year.SetChecked(menu.NavYearChecked);
                nav_list.SetChecked(menu.NavListChecked);
                nav_search.SetChecked(menu.NavSearchChecked);
                nav_invites.SetChecked(menu.NavInvitesChecked);
                nav_invites_badge.Text = menu.NavInvitesBadgeCount;
                // Goes through SetMessagesBadgeCount rather than setting the text directly, so the
                // messages item is also hidden when its count is empty.
                SetMessagesBadgeCount(menu);

                // Subscribed only after every nav field is assigned, because Menu_PropertyChanged
                // dereferences them.
                menu.PropertyChanged += Menu_PropertyChanged;
                navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;

                //-- STATUS BAR FIX --
                //Fix for navigation view underneath the status bar
                //https://issuetracker.google.com/issues/143135907
                //The status bar issue is only on API's less than 30
                if ((int)Build.VERSION.SdkInt <= 29)
                    navigationView.SetPadding(navigationView.PaddingLeft, navigationView.PaddingTop + StatusBarHelper.GetStatusBarHeight(), navigationView.PaddingRight, navigationView.PaddingBottom);
            }
            catch (Exception ex)
            {
                // Any failure during creation is treated as fatal by the global handler.
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        protected override void OnDestroy()
        {
            // Detaches the view-model and menu handlers, so those objects stop calling into this
            // activity's views after it is destroyed.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.Menu.PropertyChanged -= Menu_PropertyChanged;
            base.OnDestroy();
        }

        // Styles the drawer item's action view as a bold, vertically centered label in the
        // secondary text color, and returns it so callers can set its text.
        private TextView GetBadge(IMenuItem menu)
        {

            var badge = (TextView)menu.ActionView;
            badge.SetTextColor(ColorHelper.GetSecondaryTextColor());
            badge.Gravity = GravityFlags.CenterVertical;
            badge.SetTypeface(null, TypefaceStyle.Bold);
            return badge;
        }

        /// <summary>
        /// Called when screen size is known
        /// </summary>
        private void ListenForScreenSize()
        {
            //Alternative to overriding Main Activity OnSizeChanged callback
            var rootView = FindViewById(Android.Resource.Id.Content);
            // Listens on the window's content frame, so the size reported is the area available to
            // the layout.
            rootView.ViewTreeObserver.AddOnGlobalLayoutListener(new OneTimeLayoutListener(rootView, (w, h) =>
            {
                // w and h are the content view's Width and Height in pixels, read when the
                // listener fires.
                ViewModel.OnSizeChanged(w, h);
            }));
        }

        // Derives from Java.Lang.Object so that Android can call it through the Java listener
        // interface.
        public class OneTimeLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            View contentView;
            Action<int, int> onStartupSize;

            public OneTimeLayoutListener(View contentView, Action<int, int> onStartupSize)
            {
                this.contentView = contentView;
                this.onStartupSize = onStartupSize;
            }

            public void OnGlobalLayout()
            {
                try
                {
                    // Removes itself before doing anything else, so later layout passes do not
                    // report the size again. Each call to ListenForScreenSize therefore yields
                    // exactly one report.
                    contentView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                    onStartupSize?.Invoke(contentView.Width, contentView.Height);
                }
                catch (Exception ex)
                {
                    ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Decodes the chosen picture at full size. A sample size of 1 skips downsampling,
                // and InScaled false skips density scaling.
                case "BackgroundPicture":
                    {
                        //Custom background picture
                        var pictureId = ThemeConverter.ConvertBackgroundPictureToResId(ViewModel.BackgroundPicture);

                        var options = new BitmapFactory.Options
                        {
                            InJustDecodeBounds = false,
                            InSampleSize = 1,
                            InScaled = false,
                        };
                        var bmp = BitmapFactory.DecodeResource(Resources, pictureId, options);

                        imageView.SetImageBitmap(bmp);
                        break;
                    }
                // Only the image view's background is changed. An image already set by
                // BackgroundPicture stays in place.
                case "BackgroundColor":
                    {
                        //Custom background color (default) / No background picture
                        imageView.SetBackgroundColor(ViewModel.BackgroundColor.ToPlatformColor());
                        break;
                    }
                // Both properties recolor every toolbar and menu icon, because the today icon's
                // drawable depends on TodayIconNumber and its tint depends on IconColor.
                case "IconColor":
                case "TodayIconNumber":
                    {
                        var iconColor = ViewModel.IconColor.ToPlatformColor();
                        SetToolbarIcons(iconColor);
                        SetMenuIcons(iconColor);

                        break;
                    }
                case "FilterIconColor":
                    {
                        // The filter icon has its own color and is left alone by SetMenuIcons.
                        menuFilter.SetIcon(this.GetColorDrawable(Resource.Drawable.ic_filtered, ViewModel.FilterIconColor.ToPlatformColor()));
                        break;
                    }
            }
        }

        // Mirrors a single changed menu-view-model property onto its drawer item or badge.
        // Property names not listed here are ignored.
        private void Menu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var menu = ViewModel.Menu;
            switch (e.PropertyName)
            {
                case "NavMonthChecked":
                    nav_month.SetChecked(menu.NavMonthChecked);
                    break;
                case "NavWeekChecked":
                    nav_week.SetChecked(menu.NavWeekChecked);
                    break;
                case "NavDayChecked":
                    nav_day.SetChecked(menu.NavDayChecked);
                    break;
                case "NavYearChecked":
                    nav_year.SetChecked(menu.NavYearChecked);
                    break;
                case "NavListChecked":
                    nav_list.SetChecked(menu.NavListChecked);
                    break;
                case "NavSearchChecked":
                    nav_search.SetChecked(menu.NavSearchChecked);
                    break;
                case "NavInvitesChecked":
                    nav_invites.SetChecked(menu.NavInvitesChecked);
                    break;
                case "NavInvitesBadgeCount":
                    nav_invites_badge.Text = menu.NavInvitesBadgeCount;
                    break;
                case "NavMessagesBadgeCount":
                    SetMessagesBadgeCount(menu);
                    break;
            }
        }

        private void SetMessagesBadgeCount(XCalendarApp.ViewModels.Main.MenuVM menu)
        {
            // An empty or null count hides the whole messages item, while "3", for example, shows
            // it with that text.
            nav_messages_badge.Text = menu.NavMessagesBadgeCount;
            nav_messages.SetVisible(!string.IsNullOrEmpty(menu.NavMessagesBadgeCount));
        }

        private void SetToolbarIcons(Color iconColor)
        {
            // The tint is set in its own try block with a non-fatal handler, so a failure here
            // still lets the overflow and home icons be recolored.
            try
            {
                progressBarSync.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(iconColor);
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedError(ex);
            }

            toolbar.OverflowIcon = this.GetColorDrawable(Resource.Drawable.ic_toolbar_more_vertical, iconColor);
            // The home indicator is the drawer menu icon. Its taps arrive in OnOptionsItemSelected
            // as Android.Resource.Id.Home.
            SupportActionBar.SetHomeAsUpIndicator(this.GetColorDrawable(Resource.Drawable.ic_toolbar_menu, iconColor));
        }

        private void SetMenuIcons(Color iconColor)
        {
            //Calendar and Task
            menuAddAppointment.SetIcon(this.GetColorDrawable(Resource.Drawable.ic_menu_add, iconColor));

            var pictureId = GetTodayIconResource(ViewModel.TodayIconNumber);
            menuToday.SetIcon(this.GetColorDrawable(pictureId, iconColor));
        }

        // Maps 1 to 31 onto the matching numbered drawable. Any other value, such as 0 or 32,
        // keeps the initial ic_1 resource. For example, 15 gives ic_15_main_today.
        private static int GetTodayIconResource(int todayIconNumber)
        {
            var pictureId = Resource.Drawable.ic_1_main_today;

            switch (todayIconNumber)
            {
                case 1:
                    pictureId = Resource.Drawable.ic_1_main_today;
                    break;
                case 2:
                    pictureId = Resource.Drawable.ic_2_main_today;
                    break;
                case 3:
                    pictureId = Resource.Drawable.ic_3_main_today;
                    break;
                case 4:
                    pictureId = Resource.Drawable.ic_4_main_today;
                    break;
                case 5:
                    pictureId = Resource.Drawable.ic_5_main_today;
                    break;
                case 6:
                    pictureId = Resource.Drawable.ic_6_main_today;
                    break;
                case 7:
                    pictureId = Resource.Drawable.ic_7_main_today;
                    break;
                case 8:
                    pictureId = Resource.Drawable.ic_8_main_today;
                    break;
                case 9:
                    pictureId = Resource.Drawable.ic_9_main_today;
                    break;
                case 10:
                    pictureId = Resource.Drawable.ic_10_main_today;
                    break;
                case 11:
                    pictureId = Resource.Drawable.ic_11_main_today;
                    break;
                case 12:
                    pictureId = Resource.Drawable.ic_12_main_today;
                    break;
                case 13:
                    pictureId = Resource.Drawable.ic_13_main_today;
                    break;
                case 14:
                    pictureId = Resource.Drawable.ic_14_main_today;
                    break;
                case 15:
                    pictureId = Resource.Drawable.ic_15_main_today;
                    break;
                case 16:
                    pictureId = Resource.Drawable.ic_16_main_today;
                    break;
                case 17:
                    pictureId = Resource.Drawable.ic_17_main_today;
                    break;
                case 18:
                    pictureId = Resource.Drawable.ic_18_main_today;
                    break;
                case 19:
                    pictureId = Resource.Drawable.ic_19_main_today;
                    break;
                case 20:
                    pictureId = Resource.Drawable.ic_20_main_today;
                    break;
                case 21:
                    pictureId = Resource.Drawable.ic_21_main_today;
                    break;
                case 22:
                    pictureId = Resource.Drawable.ic_22_main_today;
                    break;
                case 23:
                    pictureId = Resource.Drawable.ic_23_main_today;
                    break;
                case 24:
                    pictureId = Resource.Drawable.ic_24_main_today;
                    break;
                case 25:
                    pictureId = Resource.Drawable.ic_25_main_today;
                    break;
                case 26:
                    pictureId = Resource.Drawable.ic_26_main_today;
                    break;
                case 27:
                    pictureId = Resource.Drawable.ic_27_main_today;
                    break;
                case 28:
                    pictureId = Resource.Drawable.ic_28_main_today;
                    break;
                case 29:
                    pictureId = Resource.Drawable.ic_29_main_today;
                    break;
                case 30:
                    pictureId = Resource.Drawable.ic_30_main_today;
                    break;
                case 31:
                    pictureId = Resource.Drawable.ic_31_main_today;
                    break;
            }

            return pictureId;
        }

        private void CreateView()
        {
            // Replaces the splash theme before SetContentView, so the inflated layout uses the
            // theme without an action bar.
            SetTheme(Resource.Style.MyTheme_NoActionBar);
            SetContentView(Resource.Layout.activity_main_oc);
            // Must come before SetSupportActionBar and the icon calls, because they use the
            // toolbar, image view and progress bar fields that it fills.
            FindControls();
            // The translucent status flag lets content draw under the status bar, which the
            // padding adjustment in OnCreate accounts for on older API levels.
            Window.AddFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            SetSupportActionBar(toolbar);
            // Enabling home-as-up is what makes the toolbar show the menu icon that opens the
            // drawer. The title is hidden on the next line.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            var iconColor = ViewModel.IconColor.ToPlatformColor();
            SetToolbarIcons(iconColor);
            imageView.SetBackgroundColor(ViewModel.BackgroundColor.ToPlatformColor());
        }

        private void FindControls()
        {
            //Navigation Drawer
            progressBarSync = FindViewById<ProgressBar>(Resource.Id.fragProgressBarSync);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            RootView = FindViewById<FrameLayout>(Resource.Id.MainRootView);
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
        }

        // This is an async void method, so the try block is what catches exceptions thrown after
        // the await as well. Without it, they would go unobserved by this method.
        protected override async void OnStart()
        {
            try
            {
                base.OnStart();

                // Runs on every start. After the first run Intent is null, so the controller then
                // receives a null URI.
                var intentUri = CreateXUriFromIntent(Intent);
                Intent = null; //Prevent continuing to import this icsUri (every time it returns to this activity)

                // The controller is called even when intentUri is null, that is, when there is
                // nothing to import.
                await DroidAppLifeCycleController.Instance.AfterShowMain(intentUri);
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        // With SingleTask launch mode, a new launch intent for a running instance arrives here. It
        // is handled directly and not stored, so OnStart does not process it again.
        protected override void OnNewIntent(Intent intent)
        {
            try
            {
                base.OnNewIntent(intent);

                var intentUri = CreateXUriFromIntent(intent);
                if (intentUri != null)
                {
                    //Interpret "Import to DallaLin" or "Add to DallaLin"
                    DroidAppLifeCycleController.Instance.OpenStartupIntent(intentUri);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        // Returns null when there is no intent or the intent has no scheme. Content URIs become an
        // ICS-text XUri. Every other scheme, such as file or a calendar link, is parsed from the
        // data string.
        private Uri CreateXUriFromIntent(Intent intent)
        {
            if (intent != null && intent.Scheme != null)
            {
                Uri intentUri;

                //Intent from 3rd party thorugh content schema
                if (intent.Scheme == "content")
                {
                    string icsText;


                    // Only this exact data string takes the extras path. Any other content URI is
                    // read as a stream.
                    if (intent.DataString == "content://com.android.calendar/events")
                    {
                        //I have added support of this intent if the calling client is not ready yet and calling application does
                        //not have "READ CONTENT URI" access to internal file system.
                        //Get the intent extras(AllDay Event, Start time and End Time,Title, Location, Description)
                        //and generate one VEvent in ICS content string.
                        //Those intent extras I have got from Google Calendar and Collab Calendar that's why I
                        //used those here. You can modify or add extras as per your calling client requirement.
                        icsText = new IntentToIcsConverter().Convert(intent);
                    }
                    else
                    {
                        // The content is read through the ContentResolver and not opened as a file
                        // path, because a content URI need not map to a file.
                        var uri = Android.Net.Uri.Parse(intent.DataString);

                        // Read the ICS -- content provider may not like require a file path
                        using var instream = Android.App.Application.Context.ContentResolver.OpenInputStream(uri);
                        using var reader = new StreamReader(instream, System.Text.Encoding.UTF8);
                        // The whole stream is read as UTF-8 text. Read failures propagate to the
                        // calling lifecycle method's fatal handler. The reader and stream are
                        // disposed when this block ends.
                        icsText = reader.ReadToEnd();
                    }

                    intentUri = XUri.CreateIcsUri(icsText);
                }
                //Intent from email attachment or file explorer
                else
                {
                    // The result of TryParse is returned as is, so any null it gives makes
                    // OnNewIntent skip the import.
                    intentUri = XUri.TryParse(intent.DataString);
                }

                return intentUri;
            }

            return null;
        }

        /// <summary>
        /// Monitor for device rotation
        /// </summary>
        /// <param name="newConfig"></param>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            try
            {
                base.OnConfigurationChanged(newConfig);
                // Registers a fresh one-shot listener, so the view model receives the new width
                // and height after the rotated layout pass.
                ListenForScreenSize();
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        // Subscribes first and then renders the current IsSyncing value, so the bar is correct
        // immediately and not only after the first change.
        private void SetDataBindings()
        {
            ViewModel.SyncProgressView.PropertyChanged += SyncProgressView_PropertyChanged;
            RenderProgressView(ViewModel.SyncProgressView.IsSyncing);
        }

        private void SyncProgressView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only IsSyncing affects the bar; other property changes on the sync view are
                // ignored.
                if (e.PropertyName == "IsSyncing")
                {
                    RenderProgressView(ViewModel.SyncProgressView.IsSyncing);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        private void RenderProgressView(bool visible)
        {
            progressBarSync.Visibility = visible.ToVisibility();
        }

        #region Menu

        // Translates the drawer item id into a menu command. Checked states are not set here; they
        // come back through Menu_PropertyChanged. The drawers close after every selection,
        // including ids that match no case.
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menu = ViewModel.Menu;
            try
            {
                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.nav_month:
                        menu.OnShowMonthViewCommand();
                        break;
                    case Resource.Id.nav_week:
                        menu.OnShowWeekViewCommand();
                        break;
                    case Resource.Id.nav_day:
                        menu.OnShowDayViewCommand();
                        break;
                    case Resource.Id.nav_year:
                        menu.OnShowYearViewCommand();
                        break;
                    case Resource.Id.nav_list:
                        menu.OnShowListViewCommand();
                        break;
                    case Resource.Id.nav_search:
                        menu.OnShowSearchViewCommand();
                        break;
                    case Resource.Id.nav_invites:
                        menu.OnShowInvitesViewCommand();
                        break;
                    case Resource.Id.nav_messages:
                        menu.OnShowMessagesCommand();
                        break;
                    case Resource.Id.nav_sync:
                        menu.OnSyncCommand();
                        break;
                    case Resource.Id.nav_accounts:
                        menu.OnAccountsCommand();
                        break;
                    case Resource.Id.nav_settings:
                        menu.OnSettingsCommand();
                        break;
                    case Resource.Id.nav_info:
                        menu.OnInfoCommand();
                        break;
                }

                drawerLayout.CloseDrawers();
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                // Inflates the toolbar menu. If this fails, returning false means the menu is not
                // shown.
                MenuInflater.Inflate(Resource.Menu.toolbar_menu, menu);

                return base.OnCreateOptionsMenu(menu);
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                return false;
            }
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            try
            {
                // This runs each time the menu is prepared, so the item fields always point at the
                // current menu's items before they are recolored.
                menuAddAppointment = menu.FindItem(Resource.Id.menu_add);
                menuFilter = menu.FindItem(Resource.Id.menu_filter);
                menuToday = menu.FindItem(Resource.Id.menu_today);

                // Add and today use the shared icon color. The filter icon is set on the next
                // lines with its own color.
                var iconColor = ViewModel.IconColor.ToPlatformColor();
                SetMenuIcons(iconColor);

                menuFilter.SetIcon(this.GetColorDrawable(Resource.Drawable.ic_filtered, ViewModel.FilterIconColor.ToPlatformColor()));

                return base.OnPrepareOptionsMenu(menu);
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                return false;
            }
        }

        // Returns true for every item, including ids with no case and after an error, so the
        // selection counts as consumed.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    // Respond to the action bar's Up/Home button
                    case Android.Resource.Id.Home:
                        {
                            // The keyboard is hidden before the drawer opens from the start edge,
                            // so it does not stay over the drawer.
                            HideKeyboard();

                            drawerLayout.OpenDrawer(GravityCompat.Start);
                            return true;
                        }

                    case Resource.Id.menu_add:
                        ViewModel.OnAddAppointmentCommand();
                        break;

                    case Resource.Id.menu_filter:
                        ViewModel.OnFilterCommand();
                        break;

                    case Resource.Id.menu_today:
                        ViewModel.OnTodayCommand();
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                return true;
            }
        }

        #endregion Menu
    }
}
