/*
 * Backs a dialog of sixteen favourite emojis, read from FavoriteEmojiSettings once at
 * construction. Choosing an emoji or clearing reports the result through the callback given to the
 * constructor and then closes the dialog. The configuration command closes the dialog and opens
 * the emoji settings dialog without calling the callback.
 */
using System;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Dialogs.Launcher;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Launcher;
using XCalendarApp.Native.ViewModels.Settings;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class FavoriteEmojiPickerVM : DialogVMBase
    {
        public string[] FavoriteEmojis { get; private set; } = new string[16];

        readonly Action<string> _selectAction;

        public FavoriteEmojiPickerVM(Action<string> selectAction)
        {
            _selectAction = selectAction;
            // Slots 0 to 15 are filled in order, so the array size of 16 decides how many indices
            // are read from settings.
            for (int i = 0; i < FavoriteEmojis.Length; ++i)
            {
                FavoriteEmojis[i] = FavoriteEmojiSettings.Instance.GetEmoji(i);
            }
        }

        public void BackCommand()
        {
            CloseDialog();
        }

        public void ClearCommand()
        {
            // Null is the signal for clearing. A null callback is skipped, and the dialog still
            // closes.
            _selectAction?.Invoke(null);
            CloseDialog();
        }

        public void ConfigurationCommand()
        {
            CloseDialog();

            //Open settings
            var vm = new EmojiSettingsDialogVM(false);            
            Show(vm);
        }

        public void SelectEmojiCommand(int i)
        {
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.AppointmentForm, AnalyticsEventAction.ChoosedFromEmojiPicker);

            // i must be between 0 and 15. Any other value makes the array access throw after the
            // analytics event is tracked, but before the callback runs and the dialog closes.
            _selectAction?.Invoke(FavoriteEmojis[i]);
            CloseDialog();
        }
    }
}
