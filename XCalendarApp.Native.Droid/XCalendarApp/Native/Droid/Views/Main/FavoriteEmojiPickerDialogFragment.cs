/*
 * Builds a dialog with back, clear and configuration buttons above a grid of favorite emojis, and
 * sends each tap to the view model given to the constructor. OnCreateDialog removes the title bar.
 * OnCreateView then inflates the layout, applies the shared row and column definitions to the grid
 * and fills it. The grid has three buttons in the top row, an 8dp gap row, then a four-by-four
 * block of emoji text views. Each tap handler reports its own exceptions so they do not leave the
 * click.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Views.AppointmentView;

namespace XCalendarApp.Native.Droid.Views.Main;

public class FavoriteEmojiPickerDialogFragment : AndroidX.Fragment.App.DialogFragment
{
    /// <summary>
    /// Four equal-width star columns. The top-row buttons use columns 0, 1 and 3 and leave column 2
    /// empty.
    /// </summary>
    private static readonly ColumnDefinition[] PickerColumnDefinitions = [
        new ColumnDefinition { Width = ColumnDefinition.Star },
        new ColumnDefinition { Width = ColumnDefinition.Star },
        new ColumnDefinition { Width = ColumnDefinition.Star },
        new ColumnDefinition { Width = ColumnDefinition.Star },
    ];

    /// <summary>
    /// Row 0 holds the buttons, row 1 is a fixed 8dp gap and rows 2 to 5 hold the emojis. The dip
    /// value is converted once, when the class is first initialized.
    /// </summary>
    private static readonly RowDefinition[] PickerRowDefintions = [
        new RowDefinition { Height = RowDefinition.Star },
        new RowDefinition { Height = PixelHelper.DipToPixels(8) },
        new RowDefinition { Height = RowDefinition.Star },
        new RowDefinition { Height = RowDefinition.Star },
        new RowDefinition { Height = RowDefinition.Star },
        new RowDefinition { Height = RowDefinition.Star },
    ];

    private FavoriteEmojiPickerVM ViewModel { get; set; }

    public FavoriteEmojiPickerDialogFragment(FavoriteEmojiPickerVM viewModel)
    {
        ViewModel = viewModel;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        try
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Requested on the new dialog before any content view is set, which Android requires
            // for window features.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            // Rethrown after reporting, so the failure still reaches the framework.
            throw;
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        try 
        {
            var v = inflater.Inflate(Resource.Layout.dialog_favorite_emoji_picker, container, false);

            var favoriteEmojiPicker = v.FindViewById<CustomGridLayout>(Resource.Id.favoriteEmojiPicker);

            favoriteEmojiPicker.SetDefinitions(PickerRowDefintions, PickerColumnDefinitions);

            var btnBack = new ImageButton(Context);
            btnBack.SetImageResource(Resource.Drawable.arrow1);
            btnBack.SetBackgroundResource(Resource.Drawable.button_add);
            favoriteEmojiPicker.AddViewInGrid(btnBack, 0, 0);

            btnBack.Click += delegate (object o, EventArgs e)
            {
                try 
                {
                    ViewModel.BackCommand();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };
            
            var btnClear = new ImageButton(Context);
            btnClear.SetImageResource(Resource.Drawable.cleanliness);
            btnClear.SetBackgroundResource(Resource.Drawable.button_add);
            favoriteEmojiPicker.AddViewInGrid(btnClear, 0, 1);

            btnClear.Click += delegate (object o, EventArgs e)
            {
                try
                {
                    ViewModel.ClearCommand();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };

            var btnConfiguration = new ImageButton(Context);
            btnConfiguration.SetImageResource(Resource.Drawable.configuration);
            btnConfiguration.SetBackgroundResource(Resource.Drawable.button_add);
            favoriteEmojiPicker.AddViewInGrid(btnConfiguration, 0, 3);

            btnConfiguration.Click += delegate (object o, EventArgs e)
            {
                try
                {
                    ViewModel.ConfigurationCommand();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };

            // With six rows and four columns defined, the first grid argument (column + 2, from 2
            // to 5) addresses rows and the second (row, from 0 to 3) addresses columns. So the
            // loop's column counter moves down and its row counter moves across.
            for (short row = 0; row < 4; row++)
            {
                for (short column = 0; column < 4; column++)
                {
                    var emojiView = new TextView(Context);
                    favoriteEmojiPicker.AddViewInGrid(emojiView, (short)(column + 2), row, 1, 1, ViewMargin.AllMargin);
                    // index is declared inside the loop body, so each click handler captures its
                    // own value rather than the last one. The same index picks the text from
                    // FavoriteEmojis and is passed to SelectEmojiCommand.
                    int index = XCalendarApp.Model.Settings.FavoriteEmojiSettings.GetIndex(row, column);
                    emojiView.Text = ViewModel.FavoriteEmojis[index];
                    emojiView.SetTextColor(Android.Graphics.Color.Black);
                    // The size is given in raw pixels, so LayoutManager.EmojiSize is taken as a
                    // pixel value, not as dp or sp.
                    emojiView.SetTextSize(Android.Util.ComplexUnitType.Px, LayoutManager.EmojiSize);
                    emojiView.SetBackgroundResource(Resource.Drawable.favorite_emoji_background);
                    emojiView.Gravity = GravityFlags.Center;
                    emojiView.Clickable = true;
                    emojiView.Click += delegate (object o, EventArgs e) {
                        try
                        {
                            ViewModel.SelectEmojiCommand(index);
                        }
                        catch (Exception ex)
                        {
                            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                        }
                    };
                }
            }

            // Lets the back button dismiss the dialog.
            this.Cancelable = true;

            return v;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
        // Reached only when building the view failed, and the fragment then has no view.
        return null;
    }
}
