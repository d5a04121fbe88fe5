/*
 * Shows an Android dialog for emoji settings, bound to an EmojiSettingsDialogVM: a switch that
 * turns emojis on or off, a birthday emoji button, and a 4x4 grid of favorite emoji buttons.
 * OnCreateView finds the views in the inflated layout, fills them from the view model and wires
 * their events to view model members. Clicks never set button text here; the view model raises
 * PropertyChanged, and ViewModel_PropertyChanged copies the new values back into the buttons. Each
 * handler passes any exception to GlobalExceptionHandler as fatal.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class EmojiSettingsDialogFragment : DialogFragmentBase<EmojiSettingsDialogVM>
    {
        /// <summary>
        /// Four equal star-sized columns and, below, four equal star-sized rows give the 4x4 picker
        /// grid that the nested loops in OnCreateView fill cell by cell.
        /// </summary>
        private static readonly ColumnDefinition[] PickerColumnDefinitions =
        {
            new ColumnDefinition {Width = ColumnDefinition.Star},
            new ColumnDefinition {Width = ColumnDefinition.Star},
            new ColumnDefinition {Width = ColumnDefinition.Star},
            new ColumnDefinition {Width = ColumnDefinition.Star}
        };

        private static readonly RowDefinition[] PickerRowDefintions =
        {
            new RowDefinition {Height = RowDefinition.Star},
            new RowDefinition {Height = RowDefinition.Star},
            new RowDefinition {Height = RowDefinition.Star},
            new RowDefinition {Height = RowDefinition.Star}
        };

        private TextView btnBirthdayEmoji;
        /// <summary>
        /// The grid loop fills one slot per cell at FavoriteEmojiSettings.GetIndex(row, column),
        /// and the property handler reads every slot. Total and GetIndex must therefore cover
        /// exactly the 16 cells.
        /// </summary>
        private readonly TextView[] FavoriteEmojiButton = new TextView[FavoriteEmojiSettings.Total];

        public EmojiSettingsDialogFragment() : base(Resource.Layout.dialog_settings_emoji, true, false)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                var switchMain = layout.FindViewById<Switch>(Resource.Id.switchMain);
                // Checked is set before the handler is attached. Android raises CheckedChange on
                // programmatic changes too, so this order keeps the initial value from being
                // written back to the view model.
                switchMain.Checked = ViewModel.EnableEmojis;
                switchMain.Text = ViewModel.EnableEmojisText;
                switchMain.CheckedChange += ChkEnableEmojis_CheckedChange;
                if (!ViewModel.ShowEnable)
                {
                    // Only the visibility changes. The switch stays subscribed, so it can still
                    // update the view model if it is toggled some other way.
                    switchMain.Visibility = false.ToVisibility();
                }

                btnBirthdayEmoji = layout.FindViewById<TextView>(Resource.Id.btnBirthdayEmoji);
                // The size is in raw pixels, and the grid buttons use the same
                // LayoutManager.EmojiSize so all emojis render alike.
                btnBirthdayEmoji.SetTextSize(ComplexUnitType.Px, LayoutManager.EmojiSize);
                btnBirthdayEmoji.Text = ViewModel.BirthdayEmoji;
                btnBirthdayEmoji.Click += (o, e) =>
                {
                    try
                    {
                        ViewModel.OnSelectBirthdayEmojiCommand();
                    }
                    catch (Exception ex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                    }
                };
                var grdEmojiPicker = layout.FindViewById<CustomGridLayout>(Resource.Id.grdEmojiPicker);
                grdEmojiPicker.SetDefinitions(PickerRowDefintions, PickerColumnDefinitions);
                for (short row = 0; row < 4; row++)
                {
                    for (short column = 0; column < 4; column++)
                    {
                        var button = new TextView(Context);
                        grdEmojiPicker.AddViewInGrid(button, column, row, 1, 1, ViewMargin.AllMargin);
                        // emojiIndex is declared inside the loop, so each click lambda captures
                        // its own cell's index rather than the final loop value.
                        var emojiIndex = FavoriteEmojiSettings.GetIndex(row, column);
                        button.Text = ViewModel.FavoriteEmojis[emojiIndex];
                        button.SetTextColor(Color.Black);
                        button.SetTextSize(ComplexUnitType.Px, LayoutManager.EmojiSize);
                        button.SetBackgroundResource(Resource.Drawable.picker_border);
                        button.Gravity = GravityFlags.Center;
                        button.Clickable = true;
                        button.Click += (o, e) =>
                        {
                            try
                            {
                                ViewModel.OnSelectNewFavoriteEmojiCommand(emojiIndex);
                            }
                            catch (Exception ex)
                            {
                                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                            }
                        };
                        // This reference lets ViewModel_PropertyChanged update the button's text
                        // later.
                        FavoriteEmojiButton[emojiIndex] = button;
                    }
                }

                // Subscribing comes last, after every button has been created and stored. A
                // property change raised earlier would otherwise reach null button references.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(EmojiSettingsDialogVM.BirthdayEmoji):
                    btnBirthdayEmoji.Text = ViewModel.BirthdayEmoji;
                    break;
                // Every button is refreshed, whichever favorite slot changed, because the event
                // carries no index.
                case nameof(EmojiSettingsDialogVM.FavoriteEmojis):
                    for (var i = 0; i < FavoriteEmojiButton.Length; i++)
                    {
                        FavoriteEmojiButton[i].Text = ViewModel.FavoriteEmojis[i];
                    }
                    break;
            }
        }

        private void ChkEnableEmojis_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                // The new state goes straight to the view model. The switch text is set only once,
                // in OnCreateView.
                ViewModel.EnableEmojis = e.IsChecked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
