// Stands in for Mono.Android's Android.Widget buttons, images, layouts and simple widgets: CompoundButton keeps
// Checked and raises CheckedChange (a click toggles it, as a tap does); LinearLayout/FrameLayout/ScrollView lay out
// their children; ImageView keeps its picture; ProgressBar keeps Max/Progress, SeekBar raises ProgressChanged (host hook
// SetProgressFromUser for a drag of the thumb); Toast (host hook Toast.Shown), AbsoluteLayout, PopupWindow's dismiss
// listener and the orientation enum.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context) { }

        public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (Attr("checked") == "true") _checked = true;
        }

        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public ColorStateList ButtonTintList { get; set; }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then raises Click.</summary>
        public override bool PerformClick()
        {
            // A disabled button is refused here without toggling, whereas Android's performClick
            // toggles and calls the click listener regardless of the enabled state. This stub also
            // returns true whenever enabled, while Android returns true only when a click listener
            // handled the click.
            if (!Enabled) return false;
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public Drawable ThumbDrawable { get; set; } = new Drawable();
        public Drawable TrackDrawable { get; set; } = new Drawable();
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var src = Attr("src");
            if (src != null) ImageResourceId = Android.Runtime.ResourceIdManager.ResolveReference(src);
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The drawable resource shown (0 when the picture came from a bitmap or none is set).</summary>
        public int ImageResourceId { get; private set; }

        public Bitmap ImageBitmap { get; private set; }

        public ColorStateList ImageTintList { get; set; }

        public ScaleType ImageScaleType { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResourceId = resId;
            ImageBitmap = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageBitmap = bm;
            ImageResourceId = bm?.ResourceId ?? 0;
        }

        public void SetScaleType(ScaleType scaleType) { ImageScaleType = scaleType; }

        /// <summary>
        /// Only CenterCrop is defined here, whereas Android's ImageView.ScaleType also has values
        /// such as FitCenter, CenterInside and FitXY.
        /// </summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            private ScaleType(string name) { Name = name; }

            public string Name { get; }

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public override string ToString() => Name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }

        protected ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public GravityFlags ForegroundGravity { get; private set; }

        public void SetForegroundGravity(GravityFlags gravity) { ForegroundGravity = gravity; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (Attr("orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public bool FitsSystemWindows { get; private set; }

        /// <summary>
        /// Only the flag is stored here, whereas Android also uses it to pad the view by the system
        /// window insets.
        /// </summary>
        public void SetFitsSystemWindows(bool fitSystemWindows) { FitsSystemWindows = fitSystemWindows; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        internal override ViewGroup.LayoutParams CreateXmlLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>Stacks the children along the orientation; weighted children share what is left.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var vertical = Orientation == Orientation.Vertical;
            int used = 0, across = 0;
            float totalWeight = 0;
            foreach (var child in Children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                var lp = child.LayoutParameters as LayoutParams;
                var (ml, mt, mr, mb) = Margins(child);
                if (lp != null && lp.Weight > 0 && (vertical ? lp.Height : lp.Width) == 0)
                {
                    totalWeight += lp.Weight;
                    used += vertical ? mt + mb : ml + mr;
                    continue;
                }
                if (lp != null && lp.Weight > 0) totalWeight += lp.Weight;
                if (vertical) MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, used);
                else MeasureChildWithMargins(child, widthMeasureSpec, used, heightMeasureSpec, 0);
                used += vertical ? child.MeasuredHeight + mt + mb : child.MeasuredWidth + ml + mr;
                across = Math.Max(across, vertical ? child.MeasuredWidth + ml + mr : child.MeasuredHeight + mt + mb);
            }
            var mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            var padding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            if (totalWeight > 0 && MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly)
            {
                var remaining = MeasureSpec.GetSize(mainSpec) - padding - used;
                foreach (var child in Children)
                {
                    if (child.Visibility == ViewStates.Gone || child.LayoutParameters is not LayoutParams lp || lp.Weight <= 0) continue;
                    // A negative remainder gives each weighted child a share of 0 here, whereas
                    // Android's LinearLayout lets the negative space shrink the weighted children.
                    var share = (int)(Math.Max(0, remaining) * lp.Weight / totalWeight);
                    var main = (vertical ? lp.Height : lp.Width) == 0 ? share : (vertical ? child.MeasuredHeight : child.MeasuredWidth) + share;
                    var (ml, mt, mr, mb) = Margins(child);
                    var mainChildSpec = MeasureSpec.MakeMeasureSpec(Math.Max(0, main), MeasureSpecMode.Exactly);
                    if (vertical)
                        child.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight + ml + mr, lp.Width), mainChildSpec);
                    else
                        child.Measure(mainChildSpec, GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom + mt + mb, lp.Height));
                    if ((vertical ? lp.Height : lp.Width) == 0) used += main;
                    across = Math.Max(across, vertical ? child.MeasuredWidth + ml + mr : child.MeasuredHeight + mt + mb);
                }
            }
            var width = vertical ? across + PaddingLeft + PaddingRight : used + padding;
            var height = vertical ? used + padding : across + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, MinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Each child is placed at the start of the cross axis: neither LayoutParams.Gravity
            // nor any gravity of the layout is read, whereas Android's LinearLayout aligns each
            // child by its layout_gravity.
            var vertical = Orientation == Orientation.Vertical;
            var position = vertical ? PaddingTop : PaddingLeft;
            foreach (var child in Children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                var (ml, mt, mr, mb) = Margins(child);
                if (vertical)
                {
                    var x = PaddingLeft + ml;
                    child.Layout(x, position + mt, x + child.MeasuredWidth, position + mt + child.MeasuredHeight);
                    position += mt + child.MeasuredHeight + mb;
                }
                else
                {
                    var y = PaddingTop + mt;
                    child.Layout(position + ml, y, position + ml + child.MeasuredWidth, y + child.MeasuredHeight);
                    position += ml + child.MeasuredWidth + mr;
                }
            }
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        internal override ViewGroup.LayoutParams CreateXmlLayoutParams(int width, int height) => new LayoutParams(width, height);

        protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenAsFrame(l, t, r, b);

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool FillViewport { get; set; }

        /// <summary>The content is measured without a height limit (it scrolls).</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var child = GetChildAt(0);
            if (child == null) return;
            var height = FillViewport ? Math.Max(MeasuredHeight - PaddingTop - PaddingBottom, 0) : 0;
            child.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.MatchParent),
                MeasureSpec.MakeMeasureSpec(height, FillViewport ? MeasureSpecMode.AtMost : MeasureSpecMode.Unspecified));
            if (FillViewport && child.MeasuredHeight < height)
                child.Measure(MeasureSpec.MakeMeasureSpec(child.MeasuredWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }
    }

    public class ProgressBar : View
    {
        /// <summary>
        /// Indeterminate stays false with this constructor, whereas Android's ProgressBar built
        /// from a context alone takes the default indeterminate style and shows a spinner.
        /// </summary>
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { Indeterminate = Attr("indeterminate") != "false"; }

        public bool Indeterminate { get; set; }

        public ColorStateList IndeterminateTintList { get; set; }

        private int _max = 100;
        private int _progress;

        /// <summary>The upper end of the range (0..Max); a lower Max pulls Progress down with it.</summary>
        public int Max
        {
            get => _max;
            set
            {
                _max = Math.Max(0, value);
                if (_progress > _max) SetProgressInternal(_max, false);
            }
        }

        public int Progress
        {
            get => _progress;
            set => SetProgressInternal(value, false);
        }

        /// <summary>Clamps to 0..Max; a change is passed to OnProgressRefresh.</summary>
        internal void SetProgressInternal(int progress, bool fromUser)
        {
            progress = Math.Clamp(progress, 0, _max);
            if (progress == _progress) return;
            _progress = progress;
            OnProgressRefresh(progress, fromUser);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser) { }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { Indeterminate = false; Focusable = true; }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Indeterminate = false;
            Focusable = true;
            var max = Attr("max");
            if (max != null) Max = int.Parse(max);
            var progress = Attr("progress");
            if (progress != null) Progress = int.Parse(progress);
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>Host hook: the user drags the thumb to <paramref name="progress"/>.</summary>
        public void SetProgressFromUser(int progress)
        {
            if (Enabled) SetProgressInternal(progress, true);
        }

        internal override void OnProgressRefresh(int progress, bool fromUser) =>
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        /// <summary>Host hook: the toasts shown, in order.</summary>
        public static List<Toast> Shown { get; } = new List<Toast>();

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public void Show()
        {
            // Nothing is drawn here: the toast is only recorded, whereas Android's Toast displays
            // the text on screen for the given duration.
            lock (Shown) Shown.Add(this);
        }

        public override string ToString() => Text;
    }

    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Android.Content.Context context) : base(context) { }

        public AbsoluteLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Children are placed as in a FrameLayout here, whereas Android's AbsoluteLayout positions
        /// each child at the x and y of its layout parameters.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenAsFrame(l, t, r, b);
    }

    public class PopupWindow : Java.Lang.Object
    {
        public interface IOnDismissListener
        {
            void OnDismiss();
        }
    }
}
