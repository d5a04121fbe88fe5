// Stands in for Mono.Android's Android.Graphics.Drawables: drawables keep what they were given (colours, radii,
// sizes, layers, tint) so that the host can describe them; nothing is drawn.
using Android.Content.Res;
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int IntrinsicWidth { get; protected set; } = -1;
        public int IntrinsicHeight { get; protected set; } = -1;

        /// <summary>The tint set through DrawableCompat.SetTint/SetTintList (null when none).</summary>
        public ColorStateList TintList { get; set; }

        public virtual Drawable Mutate() => this;

        /// <summary>
        /// Android's base Drawable returns null here; this stub gives every drawable a constant
        /// state.
        /// </summary>
        public virtual ConstantState GetConstantState() => new ConstantState(this);

        public class ConstantState : Java.Lang.Object
        {
            private readonly Drawable _drawable;

            internal ConstantState(Drawable drawable) { _drawable = drawable; }

            /// <summary>A new drawable of the same content (its own tint).</summary>
            public Drawable NewDrawable()
            {
                var copy = (Drawable)_drawable.MemberwiseClone();
                copy.TintList = null;
                return copy;
            }
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        /// <summary>Host hook: the drawable resource the picture came from.</summary>
        public int ResourceId => Bitmap?.ResourceId ?? 0;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            GradientOrientation = orientation;
            Colors = colors;
        }

        public Orientation GradientOrientation { get; }
        public int[] Colors { get; private set; }
        public ColorStateList Color { get; private set; }
        public float CornerRadius { get; private set; }
        public float[] CornerRadii { get; private set; }
        public int StrokeWidth { get; private set; }
        public int StrokeColor { get; private set; }

        public void SetColor(int argb) { Color = ColorStateList.ValueOf(new Color(argb)); }
        public void SetCornerRadius(float radius) { CornerRadius = radius; }
        public void SetCornerRadii(float[] radii) { CornerRadii = radii; }
        public void SetSize(int width, int height) { IntrinsicWidth = width; IntrinsicHeight = height; }
        public void SetStroke(int width, int color) { StrokeWidth = width; StrokeColor = color; }

        public sealed class Orientation : Java.Lang.Object
        {
            private Orientation(string name) { Name = name; }

            public string Name { get; }

            public static Orientation TopBottom { get; } = new Orientation("TOP_BOTTOM");

            public override string ToString() => Name;
        }
    }

    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] _layers;

        public LayerDrawable(Drawable[] layers) { _layers = layers; Insets = new int[layers.Length][]; }

        /// <summary>The layers, bottom first.</summary>
        public IReadOnlyList<Drawable> Layers => _layers;

        /// <summary>The insets (left, top, right, bottom) of each layer.</summary>
        public int[][] Insets { get; }

        public void SetLayerInset(int index, int l, int t, int r, int b) { Insets[index] = new[] { l, t, r, b }; }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shape shape) { Shape = shape; }

        public Shape Shape { get; }
        public Paint Paint { get; } = new Paint();

        public void SetIntrinsicWidth(int width) { IntrinsicWidth = width; }
        public void SetIntrinsicHeight(int height) { IntrinsicHeight = height; }
    }

    public class PaintDrawable : ShapeDrawable
    {
        public PaintDrawable(Color color) : base(null) { Paint.Color = color; }

        public float CornerRadius { get; private set; }
        public float[] CornerRadii { get; private set; }
        public Rect Padding { get; } = new Rect();

        public void SetCornerRadius(float radius) { CornerRadius = radius; }
        public void SetCornerRadii(float[] radii) { CornerRadii = radii; }
        public void SetPadding(int left, int top, int right, int bottom)
        {
            Padding.Left = left; Padding.Top = top; Padding.Right = right; Padding.Bottom = bottom;
        }
    }

    public class RippleDrawable : LayerDrawable
    {
        /// <summary>
        /// A null colour is accepted here; Android's RippleDrawable throws
        /// IllegalArgumentException.
        /// </summary>
        public RippleDrawable(ColorStateList color, Drawable content, Drawable mask) : base(content == null ? new Drawable[0] : new[] { content })
        {
            RippleColor = color;
            Mask = mask;
        }

        public ColorStateList RippleColor { get; }
        public Drawable Mask { get; }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class OvalShape : Shape
    {
        public OvalShape() { }
    }
}
