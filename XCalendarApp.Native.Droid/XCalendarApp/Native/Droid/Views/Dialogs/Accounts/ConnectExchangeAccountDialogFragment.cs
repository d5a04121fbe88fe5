/*
 * Collects Exchange account details (email address, server, domain, user name and password) in a
 * dialog built by DialogFragmentBase and hands all five to the view model when Connect is tapped.
 * OnCreateView looks up the controls, wires the buttons, subscribes to change notifications and
 * then copies the current values in. Only StatusText is mirrored from the dialog view model, while
 * any AccountSecurityInfo change rewrites all five fields and reapplies the AutoDiscover
 * visibility rule.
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
	public class ConnectExchangeAccountDialogFragment : DialogFragmentBase<ConnectExchangeAccountDialogVM> {
		private EditText txtEMailAddress;
		private EditText txtServer;
		private EditText txtDomain;
		private EditText txtUserName;
		private EditText txtPassword;
		private Button btnConnect;
		private Button btnHelp;
		private TextView txtStatus;

		public ConnectExchangeAccountDialogFragment( ConnectExchangeAccountDialogVM vm, SemaphoreSlim waitSemaphore ) : base( XCalendarApp.Native.Droid.Resource.Layout.ConnectExchangeAccountDialog, vm, true, waitSemaphore ) {
		}

		public override void OnCreateView() {
			try {
				layout.SetAccountInfo( ViewModel.AccountTitle, ViewModel.AccountDescription, ViewModel.AccountType );

				txtEMailAddress = layout.FindViewById<EditText>( Resource.Id.txtEMailAddress );
				txtServer = layout.FindViewById<EditText>( Resource.Id.txtServer );
				txtDomain = layout.FindViewById<EditText>( Resource.Id.txtDomain );
				txtUserName = layout.FindViewById<EditText>( Resource.Id.txtUserName );
				txtPassword = layout.FindViewById<EditText>( Resource.Id.txtPassword );
				btnHelp = layout.FindViewById<Button>( Resource.Id.btnHelp );
				btnConnect = layout.FindViewById<Button>( Resource.Id.btnConnect );
				txtStatus = layout.FindViewById<TextView>( Resource.Id.txtStatus );

				btnHelp.Click += BtnHelp_Click;
				btnConnect.Click += BtnConnect_Click;

				// Subscribing before the first copy means a later AccountSecurityInfo change, such
				// as toggling AutoDiscover, updates the form while it is open.
				SetDataBindings();
				BindAccountSecurityInfo();

				txtStatus.Text = ViewModel.StatusText;

				SetKeyboardMargin( layout );
			}
			catch( Exception e ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
			}
		}

		/// <summary>
		/// Example: with AutoDiscover true, server, domain and user name become Gone and only email
		/// and password remain visible; with it false all five fields show. Typed text in every
		/// field is replaced on each call.
		/// </summary>
		private void BindAccountSecurityInfo() {
			txtEMailAddress.Text = ViewModel.AccountSecurityInfo.EMailAdress;
			txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
			txtDomain.Text = ViewModel.AccountSecurityInfo.Domain;
			txtUserName.Text = ViewModel.AccountSecurityInfo.UserName;
			txtPassword.Text = ViewModel.AccountSecurityInfo.Password;

			var visibility = ViewModel.AccountSecurityInfo.AutoDiscover ? ViewStates.Gone : ViewStates.Visible;
			txtServer.Visibility = visibility;
			txtDomain.Visibility = visibility;
			txtUserName.Visibility = visibility;
		}

		private void SetDataBindings() {
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			ViewModel.AccountSecurityInfo.PropertyChanged += AccountSecurityInfo_PropertyChanged;
		}

		private void ViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
			try {
				// Other view-model properties are ignored, so nothing but the status line reacts
				// to the dialog view model.
				if( e.PropertyName == nameof( ConnectExchangeAccountDialogVM.StatusText ) ) {
					txtStatus.Text = ViewModel.StatusText;
				}

			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void AccountSecurityInfo_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
			try {
				BindAccountSecurityInfo();
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnConnect_Click( object sender, EventArgs e ) {
			try {
				// All five texts are passed, including those hidden by AutoDiscover, which then
				// hold whatever was last bound or typed.
				ViewModel.OnConnectCommand( txtEMailAddress.Text, txtServer.Text, txtDomain.Text, txtUserName.Text, txtPassword.Text );
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnHelp_Click( object sender, EventArgs e ) {
			try {
				ViewModel.OnHelpCommand();
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		/// <summary>
		/// Only adds reporting around the base call; a failure goes to the fatal handler and is not
		/// rethrown.
		/// </summary>
		public override void OnDestroyView() {
			try {
				base.OnDestroyView();
			}
			catch( Exception e ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
			}
		}
	}
}
