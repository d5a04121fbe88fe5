// Stands in for AndroidX Fragment's Fragment and DialogFragment: the FragmentManager moves them through their
// lifecycle (OnAttach, OnCreate, OnCreateView + OnViewCreated into the container view, OnStart, OnResume, and back
// down to OnDestroyView, OnDestroy, OnDetach when removed). A DialogFragment shown as a dialog puts its view into the
// Dialog from OnCreateDialog and shows it; dismissing or cancelling the dialog removes the fragment (popping its
// back stack entry). Host hook: PerformActivityResult delivers a result to StartActivityForResult.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;

        public Fragment() { }

        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal int State { get; set; }

        internal int ContainerId { get; set; }

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public View View { get; internal set; }

        public string Tag { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        /// <summary>
        /// Falls back to the application's resources when the fragment has no activity, unlike
        /// AndroidX, whose Fragment throws IllegalStateException when it is not attached to a
        /// context.
        /// </summary>
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.App.Application.Context.Resources;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only records the fragment, intent and request code in Activity.StartedForResult for
            // the host. No activity is launched, unlike AndroidX, which starts it through the
            // hosting activity.
            lock (Android.App.Activity.StartedForResult) Android.App.Activity.StartedForResult.Add((this, intent, requestCode));
        }

        /// <summary>Host hook: delivers the result of a StartActivityForResult request.</summary>
        public void PerformActivityResult(int requestCode, Android.App.Result resultCode, Intent data) => OnActivityResult(requestCode, (int)resultCode, data);

        /// <summary>Makes the fragment's view (or, for a dialog fragment, its dialog) as the manager does.</summary>
        internal virtual void CreateView(ViewGroup container)
        {
            var view = OnCreateView(LayoutInflater.From(Activity), container, null);
            View = view;
            if (view != null)
            {
                if (view.Parent is ViewGroup old) old.RemoveView(view);
                container?.AddView(view);
                OnViewCreated(view, null);
            }
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
            View = null;
        }

        public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : "");
    }

    public class DialogFragment : Fragment
    {
        private bool _dismissed;
        private bool _cancelable = true;

        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        /// <summary>False when the fragment was added to a container view (it then shows inline, not as a dialog).</summary>
        public bool ShowsDialog { get; set; } = true;

        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public int Style { get; private set; }
        public int Theme { get; private set; }

        /// <summary>The back stack entry id the fragment was shown with (-1 when none).</summary>
        internal int BackStackId { get; set; } = -1;

        /// <summary>
        /// Only stores both values. AndroidX's SetStyle also sets a panel theme for the no-frame
        /// style when theme is 0.
        /// </summary>
        public void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            var transaction = manager.BeginTransaction();
            transaction.Add(this, tag);
            transaction.Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            transaction.Add(this, tag);
            BackStackId = transaction.Commit();
            return BackStackId;
        }

        public void Dismiss() => DismissInternal();

        public void DismissAllowingStateLoss() => DismissInternal();

        private void DismissInternal()
        {
            if (_dismissed) return;
            _dismissed = true;
            if (Dialog != null && Dialog.IsShowing)
            {
                Dialog.OnDismissed = null;
                Dialog.Dismiss();
            }
            if (FragmentManager == null) return;
            if (BackStackId >= 0) FragmentManager.PopBackStack(BackStackId, FragmentManager.PopBackStackInclusive);
            else FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        internal override void CreateView(ViewGroup container)
        {
            if (!ShowsDialog)
            {
                base.CreateView(container);
                return;
            }
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(_cancelable);
            var view = OnCreateView(LayoutInflater.From(Activity), null, null);
            View = view;
            if (view != null)
            {
                Dialog.SetContentView(view);
                OnViewCreated(view, null);
            }
            Dialog.OnDismissed = DismissInternal;
        }

        internal void ShowDialog()
        {
            if (ShowsDialog && Dialog != null && !_dismissed) Dialog.Show();
        }

        internal override void DestroyView()
        {
            if (Dialog != null && Dialog.IsShowing)
            {
                Dialog.OnDismissed = null;
                Dialog.Dismiss();
            }
            _dismissed = true;
            base.DestroyView();
            Dialog = null;
        }
    }
}

namespace Android.App
{
    public enum DialogFragmentStyle
    {
        NoFrame = 2
    }
}
