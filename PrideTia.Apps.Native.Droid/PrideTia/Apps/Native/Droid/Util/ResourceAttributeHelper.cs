/*
 * Resolve the theme's selectableItemBackground attribute to a resource id each time the property
 * is read, using the main activity's theme from the dependency service. The true argument makes
 * the lookup follow references to the final resource.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using System;
using BraneLin.Apps.Common.DependencyServices;

namespace PrideTia.Apps.Native.Droid.Util
{
    public class ResourceAttributeHelper
    {
        public static int SelectableItemBackgroundResourceId
        {
            get
            {
                var typedValue = new TypedValue();
                XDependencyService.Get<IMainActivityAccessor>().MainActivity.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, typedValue, true);
                return typedValue.ResourceId;
            }
         }
    }
}
