/*
 * Fills an account row view with its title, description and logo; the overload taking IAccountInfo
 * unpacks the object and hands off to the string overload, which looks up the logo through
 * AccountTypeLogoHelper.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.Native.Droid.Util
{
    public static class ViewExtensions
    {

        /// <summary>
        /// The view must contain the title, description and logo ids. An unmapped account type
        /// throws.
        /// </summary>
        public static void SetAccountInfo(this View view, string title, string description, AccountType accountType)
        {
            ((TextView)view.FindViewById(Resource.Id.textView_title)).Text = title;
            ((TextView)view.FindViewById(Resource.Id.textView_description)).Text = description;
            ((ImageView)view.FindViewById(Resource.Id.imageView_logo)).SetBackgroundResource(AccountTypeLogoHelper.ConvertAccountTypeToResId(accountType));

        }

        /// <summary>
        /// A null accountInfo throws NullReferenceException on the first property read, before any
        /// view is touched.
        /// </summary>
        public static void SetAccountInfo(this View view, IAccountInfo accountInfo)
        {
            view.SetAccountInfo(accountInfo.Title, accountInfo.Description, accountInfo.AccountType);
        }
    }
}
