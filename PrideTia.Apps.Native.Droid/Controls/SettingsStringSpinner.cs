/*
 * A StringSpinner whose items are shown through SettingsStringSpinnerAdapter together with a
 * title. The title comes from the title attribute when the spinner is inflated from XML. The
 * overridden CreateAdapter hands that title to the adapter along with the main activity and the
 * items.
 */
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.Util;
using Android.Runtime;
using static Android.Widget.AdapterView;
using System.Collections.Generic;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.Native.Droid;
using BraneLin.Apps.Common.DependencyServices;

namespace Controls
{
    public class SettingsStringSpinner : StringSpinner
    {
        //==============================================================
        #region Private Fields

        private string title;

        #endregion
        //===============================================================
        #region Constructors

        public SettingsStringSpinner(Context context) : base(context)
        {
            Initialize(null);
        }

        public SettingsStringSpinner(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        public SettingsStringSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public SettingsStringSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }

        #endregion
        //===============================================================
        #region Private Initialization Methods

        private void Initialize(IAttributeSet attrs)
        {
            // Code-created instances get no attributes, so the title stays null.
            if (attrs is object)
            {
                var styledAttrs = Context.ObtainStyledAttributes(attrs, Resource.Styleable.SettingsStringSpinner, 0, 0);
                title = styledAttrs.GetString(Resource.Styleable.SettingsStringSpinner_title);
            }
        }

        // DOES NOT CALL THE VIEW-MODEL, except for SelectedItemChanged
        protected override BaseListAdapter<object> CreateAdapter(List<object> items)
        {
            // In the shown code the base class calls CreateAdapter only from SetItems, which runs
            // after construction finishes, so the title read in Initialize is already available
            // here.
            var adapter = new SettingsStringSpinnerAdapter<object>(XDependencyService.Get<IMainActivityAccessor>().MainActivity, items, title);

            return adapter;
        }
        #endregion
        //===============================================================
    }
}
