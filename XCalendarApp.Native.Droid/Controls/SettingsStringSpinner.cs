/*
 * StringSpinner whose adapter is a SettingsStringSpinnerAdapter, given a title read from a layout
 * attribute. The title is read in the constructor, before SetItems can call CreateAdapter, so
 * every adapter it creates receives it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using System;
using System.Collections.Generic;
using System.Text;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;

namespace Controls
{
    public class SettingsStringSpinner : StringSpinner
    {
        #region Variables
        private string title;
        #endregion
        #region Constructor
        public SettingsStringSpinner(Context context) : base(context)
        {
            Initialize(null);
        }
        public SettingsStringSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base
            (javaReference, transfer)
        {
            Initialize(null);
        }
        public SettingsStringSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public SettingsStringSpinner(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }
        #endregion
        #region Private Methods
        private void Initialize(IAttributeSet attrs)
        {
            // Without an attribute set, the title stays null.
            if (attrs != null)
            {
                Android.Content.Res.TypedArray styledAttributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.SettingsStringSpinner, 0, 0);

                title = styledAttributes.GetString(Resource.Styleable.SettingsStringSpinner_id);
            }

        }
        #endregion

        protected override BaseListAdapter<object> CreateAdapter(List<object> items)
        {
            // Uses the main activity instance as the context rather than this view's own Context.
            var stringAdapter = new SettingsStringSpinnerAdapter<object>(MainActivity.Instance, items, title);
            return stringAdapter;
        }
    }
}
