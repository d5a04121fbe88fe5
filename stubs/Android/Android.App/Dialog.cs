// Stands in for Mono.Android's Android.App dialogs: a Dialog has a window with its content; Show/Dismiss put it
// on / take it off the host's list of showing dialogs (Dialog.Showing, last = topmost). AlertDialog builds a title,
// message, custom view and buttons (ids android:id/button1 positive, button2 negative, button3 neutral) whose
// taps call the handlers and dismiss the dialog; DatePickerDialog/TimePickerDialog hold a picker and report the
// picked value to their listener on the positive button (host hook: set the picker, then tap button1).
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        // Framework ids (android:id/button1 ...), registered by name in ResourceIdManager.
        internal const int Button1Id = 0x01020019;
        internal const int Button2Id = 0x0102001a;
        internal const int Button3Id = 0x0102001b;
        internal const int TitleId = 0x01020016;
        internal const int MessageId = 0x0102000b;
        internal const int CustomId = 0x0102002b;

        /// <summary>Host hook: the dialogs showing now, in the order shown.</summary>
        public static List<Dialog> Showing { get; } = new List<Dialog>();

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// The theme id is ignored here; Android's Dialog wraps the context in that theme.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public bool Cancelable { get; private set; } = true;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        internal Action OnDismissed { get; set; }

        internal Action OnCanceled { get; set; }

        /// <summary>
        /// Turning this on leaves Cancelable unchanged here, whereas Android's
        /// setCanceledOnTouchOutside(true) also makes the dialog cancelable.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; }

        public void SetCancelable(bool flag) { Cancelable = flag; }

        public void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetTitle(string title) { Title = title; }

        public string Title { get; private set; }

        public virtual void Show()
        {
            if (IsShowing) return;
            // OnCreate runs on every Show that follows a Dismiss, whereas Android's Dialog calls
            // onCreate only on the first show; AlertDialog stops a second build with its _built
            // flag.
            OnCreate();
            IsShowing = true;
            lock (Showing) Showing.Add(this);
        }

        /// <summary>Builds the content before the first showing.</summary>
        protected virtual void OnCreate() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Showing) Showing.Remove(this);
            // The dismiss listeners run synchronously inside Dismiss here; Android posts the
            // dismiss message to the dialog's handler, so its listeners run later.
            DismissEvent?.Invoke(this, EventArgs.Empty);
            OnDismissed?.Invoke();
        }

        /// <summary>Host hook: cancels the dialog as the back key or a tap outside does.</summary>
        public virtual void Cancel()
        {
            // This returns without canceling when the dialog is not cancelable, unlike Android's
            // Dialog.cancel(), which cancels anyway; on Android the flag guards only the back key
            // and taps outside the dialog.
            if (!Cancelable) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            OnCanceled?.Invoke();
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        private View _view;
        private bool _built;

        protected internal AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }

        public void SetMessage(string message) { Message = message; }

        public void SetView(View view) { _view = view; }

        /// <summary>The old single-button form: the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { _buttons[whichButton] = (text, handler); }

        protected override void OnCreate()
        {
            if (_built) return;
            _built = true;
            var content = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (Title != null) content.AddView(new TextView(Context) { Id = TitleId, Text = Title });
            if (Message != null) content.AddView(new TextView(Context) { Id = MessageId, Text = Message });
            if (_view != null)
            {
                var custom = new FrameLayout(Context) { Id = CustomId };
                custom.AddView(_view);
                content.AddView(custom);
            }
            var row = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
            foreach (var (which, id) in new[] { (ButtonNegative, Button2Id), (ButtonNeutral, Button3Id), (ButtonPositive, Button1Id) })
            {
                if (!_buttons.TryGetValue(which, out var button)) continue;
                var view = new Button(Context) { Id = id, Text = button.Text };
                view.Click += (s, e) =>
                {
                    button.Handler?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                row.AddView(view);
            }
            content.AddView(row);
            SetContentView(content);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetView(View view) { _dialog.SetView(view); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(ButtonPositive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(ButtonNegative, text, handler); return this; }

            /// <summary>
            /// This returns the same dialog on every call, unlike Android's Builder.create(), which
            /// makes a new dialog each time.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            _listener = listener;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetView(DatePicker);
            SetButton(ButtonPositive, "OK", (s, e) => _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            SetButton(ButtonNegative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        private readonly IOnTimeSetListener _listener;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _listener = listener;
            TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute, Is24HourView = is24HourView };
            SetView(TimePicker);
            SetButton(ButtonPositive, "OK", (s, e) => _listener?.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute));
            SetButton(ButtonNegative, "Cancel", null);
        }

        /// <summary>Host hook: the picker the user sets before tapping OK.</summary>
        public TimePicker TimePicker { get; }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}
