/*
 * Asks for a single WebCal address: OnCreateView fills the server field from
 * AccountSecurityInfo.ServerUrl and the status text, wires Connect and subscribes to view-model
 * changes. Afterwards only StatusText is mirrored; AccountSecurityInfo is not watched, so the
 * server field is set just once when the view is built.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using System;
using System.ComponentModel;
using System.Threading;

using XCalendarApp.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;

namespace XCalendarApp.Native.Droid.Views.Dialogs.Accounts {
	public class ConnectWebCalAccountDialogFragment : DialogFragmentBase<ConnectWebCalAccountDialogVM> {
		private EditText txtServer;
		private Button btnConnect;
		private TextView txtStatus;

		public ConnectWebCalAccountDialogFragment( ConnectWebCalAccountDialogVM vm, SemaphoreSlim waitSemaphore ) : base( XCalendarApp.Native.Droid.Resource.Layout.ConnectWebCalAccountDialog, vm, true, waitSemaphore ) {
		}

		public override void OnCreateView() {
			try {
				layout.SetAccountInfo( ViewModel.AccountTitle, ViewModel.AccountDescription, ViewModel.AccountType );

				txtServer = layout.FindViewById<EditText>( Resource.Id.txtServer );
				btnConnect = layout.FindViewById<Button>( Resource.Id.btnConnect );
				txtStatus = layout.FindViewById<TextView>( Resource.Id.txtStatus );

				// The initial status is copied before the subscription below, so the label starts
				// with the current value and later changes arrive through
				// ViewModel_PropertyChanged.
				txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
				txtStatus.Text = ViewModel.StatusText;

				btnConnect.Click += BtnConnect_Click;

				SetDataBindings();
			}
			catch( Exception e ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
			}
		}

		private void SetDataBindings() {
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		private void ViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
			try {
				if( e.PropertyName == nameof( ConnectWebCalAccountDialogVM.StatusText ) ) {
					txtStatus.Text = ViewModel.StatusText;
				}
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnConnect_Click( object sender, EventArgs e ) {
			try {
				// The field text is passed unchanged, and unlike the CalDAV dialog the keyboard is
				// not hidden first.
				ViewModel.OnConnectCommand( txtServer.Text );
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}
	}
}
