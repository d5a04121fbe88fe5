using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;

namespace PrideTia.Apps.Native.Droid.Util
{
    /// <summary>
    /// Pushes contentView above the soft keyboard by setting its bottom margin to the hidden height
    /// of the window. Dispose must be called to remove the listener from the decor view.
    /// </summary>
    public class KeyboardUtil : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        View decorView, contentView;
        bool disposed;

        public int GetBottomMargin()
        {
            // The content view's layout params must be margin layout params, or this cast throws.
            ViewGroup.MarginLayoutParams lp = (ViewGroup.MarginLayoutParams)contentView.LayoutParameters;
            return lp.BottomMargin;
        }

        public void SetBottomMargin(int newMargin)
        {
            ViewGroup.MarginLayoutParams lp = (ViewGroup.MarginLayoutParams)contentView.LayoutParameters;
            lp.BottomMargin = newMargin;
            contentView.LayoutParameters = lp;
        }

        public KeyboardUtil(Activity act, View contentView)
        {
            decorView = act.Window.DecorView;// get reference to root view to detect keyboard changes(We can aslo get it from using act.Window.DecorView)
            this.contentView = contentView; // get reference to view which you want to move up and down(when keyboard appears)
            decorView.ViewTreeObserver.AddOnGlobalLayoutListener(this); // register keyboard event listener
        }

        /**
         * this function is called whenever something changes in root view tree , so if keyboard opens , it will be called
         */
        public void OnGlobalLayout()
        {
            Rect r = new Rect(); // Rect will hold the dimensions of the visible area of the window.

            decorView.GetWindowVisibleDisplayFrame(r); // r will be populated with the coordinates of your view that area still visible.

            // Example: a 2000 px display and a visible bottom of 1200 px give an 800 px margin. A
            // system navigation bar can also give a non-zero value.
            int heightDifference = decorView.Context.Resources.DisplayMetrics.HeightPixels - r.Bottom;

            if (heightDifference != 0)
            {
                // Setting the margin triggers a new layout pass, so it is skipped when unchanged
                // to avoid a layout loop.
                if (GetBottomMargin() != heightDifference)
                {
                    SetBottomMargin(heightDifference); //Here we adjust our view using whatever way is suitable
                }
            }
            else if (GetBottomMargin() != 0)
            {
                SetBottomMargin(0);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Only when disposing from managed code; the finalizer path must not touch
                    // Java objects.
                    decorView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                }
                disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
