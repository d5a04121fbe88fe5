// Stands in for Mono.Android's Android.Views.ViewTreeObserver: keeps the global-layout and pre-draw listeners of a
// view tree; the host's layout pass (Window.PerformLayout) calls them.
namespace Android.Views
{
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _globalLayout = new List<IOnGlobalLayoutListener>();
        private readonly List<IOnPreDrawListener> _preDraw = new List<IOnPreDrawListener>();

        internal ViewTreeObserver() { }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { lock (_globalLayout) _globalLayout.Add(listener); }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) { lock (_globalLayout) _globalLayout.Remove(victim); }

        public void AddOnPreDrawListener(IOnPreDrawListener listener) { lock (_preDraw) _preDraw.Add(listener); }

        public void RemoveOnPreDrawListener(IOnPreDrawListener victim) { lock (_preDraw) _preDraw.Remove(victim); }

        internal void Merge(ViewTreeObserver other)
        {
            lock (other._globalLayout) lock (_globalLayout) _globalLayout.AddRange(other._globalLayout);
            lock (other._preDraw) lock (_preDraw) _preDraw.AddRange(other._preDraw);
        }

        /// <summary>Host hook (Window.PerformLayout calls it): calls each global-layout listener (a listener may remove itself while this runs).</summary>
        public void DispatchOnGlobalLayout()
        {
            IOnGlobalLayoutListener[] listeners;
            lock (_globalLayout) listeners = _globalLayout.ToArray();
            foreach (var listener in listeners) listener.OnGlobalLayout();
        }

        /// <summary>Calls each pre-draw listener; false when one of them cancels the drawing.</summary>
        public bool DispatchOnPreDraw()
        {
            IOnPreDrawListener[] listeners;
            lock (_preDraw) listeners = _preDraw.ToArray();
            var draw = true;
            foreach (var listener in listeners) draw &= listener.OnPreDraw();
            return draw;
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        public interface IOnPreDrawListener
        {
            bool OnPreDraw();
        }
    }
}
