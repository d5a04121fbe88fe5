/*
 * Log file viewer. OnCreateView shows ViewModel.Content in a text view and wires the clear button
 * to the view model's clear command. It also inflates a toolbar menu whose copy item calls the
 * copy command. Exceptions are routed to the global fatal handler.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Debug;
using Android.Widget;
using BraneLin.Apps.Common;

namespace PrideTia.Apps.Native.Droid.Dialogs.Debug
{
	public class ViewLogfileDialogFragment : DialogFragmentBase<ViewLogfileVM>
	{
		TextView txtLogFile;
		Android.Widget.Button btnClear;

		public ViewLogfileDialogFragment ()
			: base (Resource.Layout.DialogViewLogfile)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				txtLogFile = layout.FindViewById<TextView> (Resource.Id.txtLogfile);
				btnClear = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnClear);

				// The text is copied once here; this class does not refresh it when Content
				// changes later.
				txtLogFile.Text = ViewModel.Content;
				btnClear.Click += BtnClear_Click;

				// Uses the toolbar field provided by the base class; the menu must be inflated
				// before its items can raise MenuItemClick.
				toolbar.InflateMenu (Resource.Menu.viewLogfileMenu);
				toolbar.MenuItemClick += Toolbar_MenuItemClick;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}

		}

		private void BtnClear_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnClearCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		void Toolbar_MenuItemClick (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
		{
			try
			{
				// Only the btnCopyText item is handled; any other menu item falls through and does
				// nothing.
				if (e.Item.ItemId == Resource.Id.btnCopyText)
				{
					ViewModel.OnCopyTextCommand();
				}
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
