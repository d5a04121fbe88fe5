// Stands in for Mono.Android's Android.Views.ContextThemeWrapper: a context with its own theme (SetTheme).
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        private Resources.Theme _theme;

        public ContextThemeWrapper() { }

        protected ContextThemeWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override Resources.Theme Theme => _theme ?? base.Theme;

        public virtual void SetTheme(int resid)
        {
            // Each call applies the style again; Android skips a resid equal to the current one.
            _theme ??= Resources.NewTheme();
            _theme.ApplyStyle(resid, true);
        }
    }
}
