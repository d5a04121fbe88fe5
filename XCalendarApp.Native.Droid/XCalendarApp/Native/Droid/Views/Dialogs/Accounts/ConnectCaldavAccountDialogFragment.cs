/*
 * Collects CalDAV credentials and a server address in a dialog whose layout is inflated by
 * DialogFragmentBase, and hands them to the view model when Connect is tapped. OnCreateView looks
 * up the controls, sets visibility from view-model flags, subscribes to change notifications, then
 * copies the current values into the fields. Afterwards data flows one way: a StatusText or
 * advanced-flag change updates the matching control, and any AccountSecurityInfo change rewrites
 * all three text fields. The spinner and the time-zone switch write their choices straight into
 * the view model.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using System;
using System.ComponentModel;
using System.Threading;

using Controls;

using XCalendarApp.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;

namespace XCalendarApp.Native.Droid.Views.Dialogs.Accounts {
	public class ConnectCaldavAccountDialogFragment : DialogFragmentBase<ConnectCaldavAccountDialogVM> {
		private EditText txtUserName;
		private EditText txtPassword;
		private EditText txtServer;
		private Button btnConnect;
		private Button btnHelp;
		private Button btnAdvanced;
		private TextView txtStatus;
		private SettingsStringSpinner serverUrlTypeSpinner;
		private Switch chkWriteTimeZone;

		/// <summary>
		/// The layout field used throughout OnCreateView is not assigned in this class, so it has
		/// to be ready before the base class calls OnCreateView.
		/// </summary>
		public ConnectCaldavAccountDialogFragment( ConnectCaldavAccountDialogVM vm, SemaphoreSlim waitSemaphore ) : base( XCalendarApp.Native.Droid.Resource.Layout.ConnectCaldavAccountDialog, vm, true, waitSemaphore ) {
		}

		public override void OnCreateView() {
			try {
				layout.SetAccountInfo( ViewModel.AccountTitle, ViewModel.AccountDescription, ViewModel.AccountType );

				txtUserName = layout.FindViewById<EditText>( Resource.Id.txtUserName );
				txtPassword = layout.FindViewById<EditText>( Resource.Id.txtPassword );
				txtServer = layout.FindViewById<EditText>( Resource.Id.txtServer );
				btnHelp = layout.FindViewById<Button>( Resource.Id.btnHelp );
				btnConnect = layout.FindViewById<Button>( Resource.Id.btnConnect );
				btnAdvanced = layout.FindViewById<Button>( Resource.Id.btnAdvanced );
				txtStatus = layout.FindViewById<TextView>( Resource.Id.txtStatus );

				// When no server URL is asked for, the field is only Gone: it still receives
				// AccountSecurityInfo.ServerUrl and its text is still sent on Connect.
				txtServer.Visibility = ViewModel.AskServerUrl ? ViewStates.Visible : ViewStates.Gone;

				serverUrlTypeSpinner = layout.FindViewById<SettingsStringSpinner>( Resource.Id.serverUrlTypeSpinner );
				serverUrlTypeSpinner.SetItems( ViewModel.ServerUrlTypes, ViewModel.SelectedServerUrlType );
				serverUrlTypeSpinner.SelectedItemChanged += ServerUrlTypeSpinner_SelectedItemChanged;

				chkWriteTimeZone = layout.FindViewById<Switch>( Resource.Id.chkWriteTimeZone );
				chkWriteTimeZone.Checked = ViewModel.WriteTimeZones;
				chkWriteTimeZone.CheckedChange += ChkWriteTimeZone_CheckedChange;

				// Only a true ShowPassword changes the input type, to plain text with the
				// visible-password variation; otherwise the layout's own input type stays.
				if( ViewModel.ShowPassword ) {
					txtPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
				}

				btnAdvanced.Visibility = ViewModel.ShowAdvancedButton.ToVisibility();
				// The spinner and the switch share ShowAdvancedFields, so they show and hide
				// together here and in ViewModel_PropertyChanged.
				serverUrlTypeSpinner.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
				chkWriteTimeZone.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();

				btnHelp.Click += BtnHelp_Click;
				btnConnect.Click += BtnConnect_Click;
				btnAdvanced.Click += BtnAdvanced_Click;

				// Handlers are attached before the initial copy of credentials and status, so
				// values set before the dialog opened come from this copy and later ones come
				// through the handlers.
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
		/// The cast relies on every item given to SetItems being a ServerUrlTypeVM from
		/// ViewModel.ServerUrlTypes.
		/// </summary>
		private void ServerUrlTypeSpinner_SelectedItemChanged( object obj ) {
			var item = (ConnectCaldavAccountDialogVM.ServerUrlTypeVM) obj;

			ViewModel.SelectedServerUrlType = item;
		}

		private void ChkWriteTimeZone_CheckedChange( object sender, CompoundButton.CheckedChangeEventArgs e ) {
			try {
				ViewModel.WriteTimeZones = e.IsChecked;
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		/// <summary>
		/// Overwrites all three fields, so any text the user has typed is replaced whenever
		/// AccountSecurityInfo raises a change, whichever property changed.
		/// </summary>
		private void BindAccountSecurityInfo() {
			txtUserName.Text = ViewModel.AccountSecurityInfo.UserName;
			txtPassword.Text = ViewModel.AccountSecurityInfo.Password;
			txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
		}

		private void SetDataBindings() {
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			ViewModel.AccountSecurityInfo.PropertyChanged += AccountSecurityInfo_PropertyChanged;
		}

		/// <summary>
		/// Only StatusText, ShowAdvancedButton and ShowAdvancedFields are mirrored; other property
		/// names fall through the switch and are ignored.
		/// </summary>
		private void ViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
			try {
				switch( e.PropertyName ) {
					case nameof( ConnectCaldavAccountDialogVM.StatusText ):
						txtStatus.Text = ViewModel.StatusText;
						break;
					case nameof( ConnectCaldavAccountDialogVM.ShowAdvancedButton ):
						btnAdvanced.Visibility = ViewModel.ShowAdvancedButton.ToVisibility();
						break;
					case nameof( ConnectCaldavAccountDialogVM.ShowAdvancedFields ):
						serverUrlTypeSpinner.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
						chkWriteTimeZone.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
						break;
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
				// The keyboard is hidden before the command runs, and the three raw field texts
				// are passed in user, password, server order, including the server text when that
				// field is hidden.
				XCalendarApp.Native.Droid.Views.Main.MainActivity.Instance.HideKeyboard();
				ViewModel.OnConnectCommand( txtUserName.Text, txtPassword.Text, txtServer.Text );
			}
			catch( Exception ex ) {
				XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal( ex );
			}
		}

		private void BtnAdvanced_Click( object sender, EventArgs e ) {
			try {
				ViewModel.OnShowAdvancedCommand();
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
	}
}
