/*
 * Backs the emoji-settings dialog: turning emojis on or off, the birthday emoji, and a fixed
 * number of favorite-emoji slots. Settings are resolved once in the constructor, and each setter
 * writes only on change. Turning emojis on or off or changing the birthday emoji then resets the
 * main views and starts a non-blocking schedule update. Choosing a new birthday or favorite emoji
 * first checks the premium license and shows the purchase dialog when a purchase is needed;
 * otherwise an emoji picker opens, and its callback stores the choice.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Licenses;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.License;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Main;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class EmojiSettingsDialogVM : DialogVMBase
    {
        private readonly ApplicationSettings _applicationSettings;
        private readonly FavoriteEmojiSettings _favoriteEmojiSettings;

        public bool ShowEnable { get; private set; }

        public string EnableEmojisText { get; private set; }

        public string BirthdayEmojisText { get; private set; }

        /// <summary>
        /// Holds one slot per favorite. The constructor fills each index from the stored favorites,
        /// and SetNewFavoriteEmoji keeps it in step.
        /// </summary>
        public string[] FavoriteEmojis { get; private set; } = new string[FavoriteEmojiSettings.Total];

        public EmojiSettingsDialogVM(bool showEnable)
        {
            _applicationSettings = XDependencyService.Get<ApplicationSettings>();
            _favoriteEmojiSettings = XDependencyService.Get<FavoriteEmojiSettings>();

            Title = Localizer.GetString("EmojiSettings");

            ShowEnable = showEnable;
            EnableEmojisText = Localizer.GetString("EnableEmojis");
            BirthdayEmojisText = Localizer.GetString("BirthdayEmojis");

            // Goes through the setter, which writes and resets the views only if this value
            // differs from the injected settings object's value.
            EnableEmojis = ApplicationSettings.Instance.EnableEmojis;

            for (int i = 0; i < FavoriteEmojis.Length; i++)
            {
                FavoriteEmojis[i] = _favoriteEmojiSettings.GetEmoji(i);
            }
        }

        public bool EnableEmojis
        {
            get { return _applicationSettings.EnableEmojis; }
            set
            {
                if (value != _applicationSettings.EnableEmojis)
                {
                    _applicationSettings.EnableEmojis = value;

                    ResetViewsAndWidget();
                }
            }
        }

        public string BirthdayEmoji
        {
            get { return _applicationSettings.BirthdayEmoji; }
            set
            {
                if (value != _applicationSettings.BirthdayEmoji)
                {
                    _applicationSettings.BirthdayEmoji = value;

                    OnPropertyChanged();

                    ResetViewsAndWidget();
                }
            }
        }

        public void OnSelectBirthdayEmojiCommand()
        {
            var premiumLicenseSevice = XDependencyService.Get<IPremiumLicenseService>();
            if (premiumLicenseSevice.IsPremiumLicensePurchaseNeeded())
            {
                Show(new PurchasePremiumDialogVM());
                return;
            }

            Show(new SelectEmojiDialogVM(newValue => BirthdayEmoji = newValue));
        }

        private void ResetViewsAndWidget()
        {
            MainVM.Instance.ResetViews();
            XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
        }

        public void OnSelectNewFavoriteEmojiCommand(int i)
        {
            var premiumLicenseSevice = XDependencyService.Get<IPremiumLicenseService>();
            if (premiumLicenseSevice.IsPremiumLicensePurchaseNeeded())
            {
                Show(new PurchasePremiumDialogVM());
                return;
            }

            // The callback captures the index i, so the picked emoji lands in the slot that was
            // chosen.
            Show(new SelectEmojiDialogVM(newValue => SetNewFavoriteEmoji(i, newValue)));
        }

        private void SetNewFavoriteEmoji(int i, string value)
        {
            _favoriteEmojiSettings.SetEmoji(i, value);
            FavoriteEmojis[i] = value;
            // Replacing an array element raises no notification by itself, so a change
            // notification is raised for the whole array.
            OnPropertyChanged(nameof(FavoriteEmojis));
        }
    }
}
