/*
 * Base fragment that keeps the view model given at construction and disposes it when the fragment
 * is destroyed.
 */
using Android.OS;
using Android.Views;
using BraneLin.Apps.Common.ExceptionHandling;
using System;
using AndroidX.Fragment.App;

namespace XCalendarApp.Native.Droid.Views
{
    public abstract class ContentViewFragmentBase<T> : Fragment where T : PrideTia.Apps.ViewModels.VMBase
    {
        protected T ViewModel { get; set; }

        public ContentViewFragmentBase(T vm) : base()
        {
            this.ViewModel = vm;
        }

        public override void OnDestroy()
        {
            try
            {
                // base.OnDestroy runs first. If it throws, Dispose is skipped and the exception
                // goes to the fatal handler.
                base.OnDestroy();
                ViewModel.Dispose();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
