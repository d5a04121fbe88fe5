// Stands in for Mono.Android's Android.Views.ViewGroup: holds its children in order, finds views in its subtree
// by id, and measures/lays out as a frame (children at the top-left, sized by their layout params) unless a
// subclass overrides OnMeasure/OnLayout.
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, ViewGroup.LayoutParams @params) => AddView(child, -1, @params);

        public void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width;
            lp.Height = height;
            AddView(child, -1, lp);
        }

        public virtual void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            // An index beyond the child count appends the child here, where Android throws
            // IndexOutOfBoundsException; the params are also kept as given, while Android first
            // runs checkLayoutParams and replaces params the group rejects with
            // generateLayoutParams(params).
            if (index < 0 || index > _children.Count) _children.Add(child);
            else _children.Insert(index, child);
            child.Parent = this;
            child.MergeObserverInto(RootView);
            OnViewAdded(child);
            RequestLayout();
        }

        public virtual void OnViewAdded(View child) { }

        public virtual void OnViewRemoved(View child) { }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0) RemoveViewsCore(index, 1);
        }

        public virtual void RemoveViewAt(int index) => RemoveViewsCore(index, 1);

        public virtual void RemoveViews(int start, int count) => RemoveViewsCore(start, count);

        public virtual void RemoveAllViews() => RemoveViewsCore(0, _children.Count);

        private void RemoveViewsCore(int start, int count)
        {
            var removed = _children.GetRange(start, count);
            _children.RemoveRange(start, count);
            foreach (var child in removed)
            {
                child.Parent = null;
                OnViewRemoved(child);
            }
            RequestLayout();
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>The params a layout element's layout_* attributes give (null attributes: match_parent x wrap_content).</summary>
        internal LayoutParams GenerateLayoutParamsFromXml(XmlAttributeSet attrs)
        {
            if (attrs == null) return CreateXmlLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // A missing layout_width or layout_height falls back to wrap_content here; Android
            // throws a RuntimeException asking for the attribute.
            var lp = CreateXmlLayoutParams(Dimension(attrs.GetAndroid("layout_width"), LayoutParams.WrapContent), Dimension(attrs.GetAndroid("layout_height"), LayoutParams.WrapContent));
            if (lp is MarginLayoutParams m)
            {
                // Here the individual margins override layout_margin, and left/right win over
                // start/end; on Android a set layout_margin overrides all four sides, and
                // start/end take precedence over left/right in apps that support right-to-left
                // layout.
                var all = Dimension(attrs.GetAndroid("layout_margin"), 0);
                m.SetMargins(
                    Dimension(attrs.GetAndroid("layout_marginLeft") ?? attrs.GetAndroid("layout_marginStart"), all),
                    Dimension(attrs.GetAndroid("layout_marginTop"), all),
                    Dimension(attrs.GetAndroid("layout_marginRight") ?? attrs.GetAndroid("layout_marginEnd"), all),
                    Dimension(attrs.GetAndroid("layout_marginBottom"), all));
            }
            var gravity = attrs.GetAndroid("layout_gravity");
            if (lp is Android.Widget.LinearLayout.LayoutParams linear)
            {
                var weight = attrs.GetAndroid("layout_weight");
                if (weight != null) linear.Weight = float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture);
                if (gravity != null) linear.Gravity = ParseGravity(gravity);
            }
            else if (lp is Android.Widget.FrameLayout.LayoutParams frame && gravity != null)
            {
                frame.Gravity = ParseGravity(gravity);
            }
            return lp;
        }

        /// <summary>
        /// The base group here gives MarginLayoutParams for layout elements; Android's base
        /// ViewGroup.generateLayoutParams(AttributeSet) gives plain LayoutParams without margins.
        /// </summary>
        internal virtual LayoutParams CreateXmlLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal static GravityFlags ParseGravity(string value)
        {
            var gravity = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
            {
                // Unrecognised names, including valid Android values such as fill,
                // fill_horizontal, fill_vertical and the clip values, add nothing here, while
                // Android maps each of them to its flags.
                gravity |= part.Trim() switch
                {
                    "top" => GravityFlags.Top,
                    "bottom" => GravityFlags.Bottom,
                    "left" => GravityFlags.Left,
                    "right" => GravityFlags.Right,
                    "start" => GravityFlags.Start,
                    "end" => GravityFlags.End,
                    "center" => GravityFlags.Center,
                    "center_vertical" => GravityFlags.CenterVertical,
                    "center_horizontal" => GravityFlags.CenterHorizontal,
                    _ => GravityFlags.NoGravity
                };
            }
            return gravity;
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The child's measure spec for one dimension, as ViewGroup.getChildMeasureSpec computes it.</summary>
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var specMode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (childDimension == LayoutParams.MatchParent)
                return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, specMode);
            return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        internal static (int Left, int Top, int Right, int Bottom) Margins(View child) =>
            child.LayoutParameters is MarginLayoutParams m ? (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin) : (0, 0, 0, 0);

        protected void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            var (ml, mt, mr, mb) = Margins(child);
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + ml + mr + widthUsed, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + mt + mb + heightUsed, lp.Height));
        }

        /// <summary>A size from a spec for content of <paramref name="contentSize"/>: the spec's size when exact, the
        /// content's (capped) when at most.</summary>
        internal static int ResolveSize(int contentSize, int measureSpec)
        {
            var size = MeasureSpec.GetSize(measureSpec);
            return MeasureSpec.GetMode(measureSpec) switch
            {
                MeasureSpecMode.Exactly => size,
                MeasureSpecMode.AtMost => Math.Min(contentSize, size),
                _ => contentSize
            };
        }

        /// <summary>Frame measuring: each visible child with its margins; the group as large as the largest child.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxWidth = 0, maxHeight = 0;
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var (ml, mt, mr, mb) = Margins(child);
                maxWidth = Math.Max(maxWidth, child.MeasuredWidth + ml + mr);
                maxHeight = Math.Max(maxHeight, child.MeasuredHeight + mt + mb);
            }
            SetMeasuredDimension(
                ResolveSize(Math.Max(maxWidth + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(maxHeight + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        /// <summary>Frame layout of the children: each at the padded top-left, honouring gravity when the params have one.</summary>
        internal void LayoutChildrenAsFrame(int l, int t, int r, int b)
        {
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                var (ml, mt, mr, mb) = Margins(child);
                var gravity = (child.LayoutParameters as Android.Widget.FrameLayout.LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
                if (gravity == (GravityFlags)(-1)) gravity = GravityFlags.NoGravity;
                var width = child.MeasuredWidth;
                var height = child.MeasuredHeight;
                var innerWidth = r - l - PaddingLeft - PaddingRight;
                var innerHeight = b - t - PaddingTop - PaddingBottom;
                var x = PaddingLeft + ml;
                var y = PaddingTop + mt;
                if ((gravity & GravityFlags.Right) == GravityFlags.Right && (gravity & GravityFlags.Center) != GravityFlags.Center) x = PaddingLeft + innerWidth - width - mr;
                else if ((gravity & GravityFlags.CenterHorizontal) == GravityFlags.CenterHorizontal) x = PaddingLeft + (innerWidth - width) / 2 + ml - mr;
                if ((gravity & GravityFlags.Bottom) == GravityFlags.Bottom) y = PaddingTop + innerHeight - height - mb;
                else if ((gravity & GravityFlags.CenterVertical) == GravityFlags.CenterVertical) y = PaddingTop + (innerHeight - height) / 2 + mt - mb;
                child.Layout(x, y, x + width, y + height);
            }
        }

        internal IReadOnlyList<View> Children => _children;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                // Android copies margins only through its MarginLayoutParams overload, chosen by
                // the argument's declared type; here a source declared as LayoutParams that is a
                // MarginLayoutParams keeps its margins too.
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
