using System;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Info;

namespace PrideTia.Apps.Native.Droid.Dialogs.Info
{
	public class AboutDialogFragment :  DialogFragmentBase<AboutDialogVM>
	{
		public AboutDialogFragment ()
			: base (Resource.Layout.DialogAbout)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var lblCopyright = layout.FindViewById<TitleBlock> (Resource.Id.titleCopyright);
				var lblAppVersion = layout.FindViewById<TitleBlock> (Resource.Id.applicationVersion);
				var lblOsVersion = layout.FindViewById<TitleBlock> (Resource.Id.osVersion);
				// This block, found by the xamarinVersion id, is given ViewModel.DotNetVersion
				// below.
				var lblXamarinVersionVersion = layout.FindViewById<TitleBlock> (Resource.Id.xamarinVersion);

				var btnWebsite = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnWebsite);
				var btnPrivacy = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnPrivacy);

				// The values are read once when the view is created and are not updated afterwards
				// by this class.
				lblCopyright.SubTitle = ViewModel.CopyrightDate;
				lblAppVersion.SubTitle = ViewModel.ApplicationVersion;
				lblOsVersion.SubTitle = ViewModel.OsVersion;
				lblXamarinVersionVersion.SubTitle = ViewModel.DotNetVersion;

				btnWebsite.Click += BtnWebsite_Click;
				btnPrivacy.Click += BtnPrivacy_Click;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}

		}

		private void BtnWebsite_Click(object sender, EventArgs e)
		{
			try
			{
				// The sender and event arguments are ignored; the command takes no input.
				ViewModel.OnWebsiteCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnPrivacy_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnPrivacyPolicyCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
