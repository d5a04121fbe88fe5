/*
 * Handles drag events for drop-target views that hold calendar items. On entry the target's
 * background color is saved and cleared; on exit it is restored. On drop the first clip item's
 * text is read as the calendar item id and passed to the caller with an action that restores the
 * color. Exceptions go to the fatal handler.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Views;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Views.Main;

namespace XCalendarApp.Native.Droid.Util
{
    public class DragHelper
    {
        /// <summary>
        /// Static, so the saved color is shared by all targets; it holds the last view entered.
        /// </summary>
        private static Color beforeDragBackgroundColor;
        public static void HandleDragEvent(object sender, View.DragEventArgs e, Action<Action, string> onDrop)
        {
            try
            {
                var view = sender as View;
                switch (e.Event.Action)
                {
                    // Marking Started as handled tells Android this view wants the rest of the
                    // drag events.
                    case DragAction.Started:
                        e.Handled = true;
                        break;
                    case DragAction.Entered:
                        // The cast assumes a plain color background; any other drawable type
                        // throws and reaches the fatal handler.
                        beforeDragBackgroundColor = ((ColorDrawable) view.Background).Color;
                        view.SetBackgroundColor(Color.Transparent);
                        break;
                    case DragAction.Exited:
                        view.SetBackgroundColor(beforeDragBackgroundColor);
                        break;
                    case DragAction.Drop:
                        e.Handled = true;
                        MainActivity.Instance.LastAnchor = view;
                        var calendarItemUniqueId = e.Event.ClipData.GetItemAt(0).Text;
                        // The color is restored only when the caller invokes the passed action, so
                        // the target can stay highlighted until the drop is processed.
                        onDrop?.Invoke(() => { view.SetBackgroundColor(beforeDragBackgroundColor);}, calendarItemUniqueId);
                        break;
                    case DragAction.Ended:
                        e.Handled= true;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
