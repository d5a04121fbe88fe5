/*
 * Dialog listing the user's favorite emojis. They are copied from FavoriteEmojiSettings once, at
 * construction, into an array of FavoriteEmojiSettings.Total slots. Select passes the emoji at the
 * tapped index to the callback, Clear passes null, and Back passes nothing. Configuration closes
 * this dialog before opening the emoji settings, so edits made there show only in a newly created
 * picker.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using System;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class FavoriteEmojiPickerVM : DialogVMBase
    {
        private readonly Action<string> _selectAction;

        public string[] FavoriteEmojis { get; private set; } = new string[FavoriteEmojiSettings.Total];

        public FavoriteEmojiPickerVM(Action<string> selectAction)
        {
            _selectAction = selectAction;

            var settings = XDependencyService.Get<FavoriteEmojiSettings>();

            for (int i = 0; i < FavoriteEmojis.Length; i++)
            {
                FavoriteEmojis[i] = settings.GetEmoji(i);
            }
        }

        public void BackCommand()
        {
            CloseDialog();
        }

        public void ClearCommand()
        {
            _selectAction?.Invoke(null);
            CloseDialog();
        }

        public void ConfigurationCommand()
        {
            CloseDialog();
            Show(new EmojiSettingsDialogVM(false));
        }

        public void SelectEmojiCommand(int i)
        {
            // The index must lie within 0 to Total-1, or the array access throws
            // IndexOutOfRangeException.
            _selectAction?.Invoke(FavoriteEmojis[i]);
            CloseDialog();
        }
    }
}
