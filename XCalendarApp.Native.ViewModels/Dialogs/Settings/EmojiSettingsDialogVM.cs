/*
 * Backs the emoji settings dialog: the enable switch, the birthday emoji and sixteen favorite
 * emoji slots. Changes are stored in ApplicationSettings or FavoriteEmojiSettings. Changing the
 * enable switch or the birthday emoji then resets the main views and requests a scheduling update.
 * Choosing an emoji opens SelectEmojiDialogVM with a callback, unless a premium purchase is still
 * needed, in which case the purchase dialog opens instead.
 */
using System.Text;
using BraneLin.Licenses;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.Main;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class EmojiSettingsDialogVM : DialogVMBase
	{
		private readonly ApplicationSettings _applicationSettings;

		public EmojiSettingsDialogVM(bool showEnable)
		{
			_applicationSettings = ApplicationSettings.Instance;
			Title = Localizer.GetString("EmojiSettings");
			ShowEnable = showEnable;
			EnableEmojisText = Localizer.GetString("EnableEmojis");
			BirthdayEmojisText = Localizer.GetString("BirthdayEmojis");

			EnableEmojis = ApplicationSettings.Instance.EnableEmojis;

			// The favorites array is created with length 16 by its initializer, so this copies
			// slots 0 to 15 from FavoriteEmojiSettings.
			for (int i = 0; i < FavoriteEmojis.Length; i++)
			{
				FavoriteEmojis[i] = FavoriteEmojiSettings.Instance.GetEmoji(i);
			}
		}

		public bool ShowEnable
		{
			get;
			private set;
		}

		public string EnableEmojisText
		{
			get;
			private set;
		}

		public string BirthdayEmojisText
		{
			get;
			private set;
		}

		public bool EnableEmojis
		{
			get
			{
				return _applicationSettings.EnableEmojis;
			}
			set
			{
				// The analytics event is recorded only on a real change, and the new value is
				// logged as "True" or "False".
				if (value != _applicationSettings.EnableEmojis)
				{
					DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.EmojiSettings, AnalyticsEventAction.EnableEmojis_FullEmojiSettingsDialog, value.ToString());
					_applicationSettings.EnableEmojis = value;

					ResetViewsAndWidget();
				}
			}
		}

		public string BirthdayEmoji
		{
			get
			{
				return _applicationSettings.BirthdayEmoji;
			}
			set
			{
				if (value != _applicationSettings.BirthdayEmoji)
				{
					_applicationSettings.BirthdayEmoji = value;
					// Unlike EnableEmojis, this setter raises its own change notification, since
					// the callback from the emoji picker changes it outside a binding.
					OnPropertyChanged("BirthdayEmoji");

					ResetViewsAndWidget();
				}
			}
		}

		public string[] FavoriteEmojis
		{
			get;
			private set;
		} = new string[16];

		public void OnSelectBirthdayEmojiCommand()
		{
			// HANDLE PREMIUM LICENSE

			if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
			{
				Show(new PurchasePremiumDialogVM());
				return;
			}

			// The callback goes through the property setter, so storing, notifying and resetting
			// all happen once the user picks an emoji.
			Show(new SelectEmojiDialogVM((newValue) =>
			{
				this.BirthdayEmoji = newValue;
			}));
		}

		/// <summary>
		/// Redraws the main views so the emoji change is visible, then starts a scheduling update
		/// without waiting for it.
		/// </summary>
		private void ResetViewsAndWidget()
		{
			MainVM.Instance.ResetViews();
			CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
		}

		public void OnSelectNewFavoriteEmojiCommand(int i)
		{
			// HANDLE PREMIUM LICENSE

			if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
			{
				Show(new PurchasePremiumDialogVM());
				return;
			}

			Show(new SelectEmojiDialogVM((newValue) =>
			{
				this.SetNewFavoriteEmoji(i, newValue);
			}));
		}

		/// <summary>
		/// The value is stored first, then mirrored into the local array; a change to one element
		/// does not notify by itself, so a notification is raised for the whole FavoriteEmojis
		/// property.
		/// </summary>
		private void SetNewFavoriteEmoji(int i, string value)
		{
			FavoriteEmojiSettings.Instance.SetEmoji(i, value);
			FavoriteEmojis[i] = value;
			OnPropertyChanged("FavoriteEmojis");
		}
	}
}
