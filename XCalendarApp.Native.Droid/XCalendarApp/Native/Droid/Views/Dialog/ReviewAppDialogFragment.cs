/*
 * Shows a rating prompt whose title, message and three button labels come from the view model
 * given to the constructor, and forwards each button click to the matching view-model command.
 * OnCreateDialog removes the title bar first, then OnCreateView inflates the layout, fills in the
 * texts and attaches the click handlers. Exceptions go to the global fatal handler: the two
 * overrides rethrow afterward, while the click handlers stop them there.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using System;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;

namespace XCalendarApp.Native.Droid.Views.Dialog {
	public class ReviewAppDialogFragment : AndroidX.Fragment.App.DialogFragment {
		private ReviewAppDialogVM ViewModel { get; set; }

		public ReviewAppDialogFragment( ReviewAppDialogVM viewModel ) {
			ViewModel = viewModel;
		}

		/// <summary>
		/// Removing the title feature has to happen before the window content is set, which is why
		/// it is done here and not in OnCreateView.
		/// </summary>
		public override Android.App.Dialog OnCreateDialog( Bundle savedInstanceState ) {
			try {
				var dialog = base.OnCreateDialog( savedInstanceState );

				dialog.Window.RequestFeature( WindowFeatures.NoTitle );

				return dialog;
			}
			catch( Exception e ) {
				GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
				// After reporting, the same exception propagates, so no dialog is returned to the
				// framework.
				throw;
			}
		}

		public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState ) {
			try {
				// The view is not attached to container here because the dialog supplies its own
				// window.
				var view = inflater.Inflate( Resource.Layout.ReviewAppDialog, container, false );

				view.FindViewById<TextView>( Resource.Id.lblTitle ).Text = ViewModel.Title;
				view.FindViewById<TextView>( Resource.Id.lblMessage ).Text = ViewModel.MessageRateThisApp;

				var btnRemindMeLater = view.FindViewById<Button>( Resource.Id.btnRemindMeLater );
				btnRemindMeLater.Text = ViewModel.ButtonLabelRemindMeLater;
				var btnRateNow = view.FindViewById<Button>( Resource.Id.btnRateNow );
				btnRateNow.Text = ViewModel.ButtonLabelRateNow;
				var btnDontAskAgain = view.FindViewById<Button>( Resource.Id.btnDontAskAgain );
				btnDontAskAgain.Text = ViewModel.ButtonLabelDontAskAgain;

				btnRemindMeLater.Click += BtnRemindMeLater_Click;
				btnRateNow.Click += BtnRateNow_Click;
				btnDontAskAgain.Click += BtnDontAskAgain_Click;

				// Tapping outside or pressing back closes the dialog without running any of the
				// three click handlers, so no command reaches the view model.
				Dialog.SetCanceledOnTouchOutside( true );
				SetStyle( StyleNoFrame, 0 );
				Cancelable = true;

				return view;
			}
			catch( Exception e ) {
				GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
				throw;
			}
		}

		private void BtnRemindMeLater_Click( object sender, EventArgs e ) {
			try {
				ViewModel.OnRemindLaterCommand();
			}
			catch( Exception ex ) {
				GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnRateNow_Click( object sender, EventArgs e ) {
			try {
				ViewModel.OnRateCommand();
			}
			catch( Exception ex ) {
				GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnDontAskAgain_Click( object sender, EventArgs e ) {
			try {
				ViewModel.OnDontAskMeAgainCommand();
			}
			catch( Exception ex ) {
				GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

	}
}
