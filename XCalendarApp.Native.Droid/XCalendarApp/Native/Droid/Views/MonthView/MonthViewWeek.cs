/*
 * Draws one week of the month grid. Column 0 holds the week number, columns 1–7 hold the days, and
 * row 0 is a day-number header. The day labels span every row, so they serve as the tap and drop
 * target for each day. Appointment buttons are laid over them in rows 1 and below. OnMeasure
 * decides how many appointment rows fit the measured height, repositions the labels to span them,
 * and re-renders. Appointments that fall outside the rows appear as a "+N" count after the day
 * number. Buttons are recycled through a stack instead of recreated on each render.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static XCalendarApp.Native.Droid.Util.DragHelper;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using XCalendarApp.ViewModels.Views.MonthView;
using static Android.Views.View;

namespace XCalendarApp.Native.Droid.Views.MonthView
{
    public class MonthViewWeek : CustomGridLayout
    {
        /// <summary>
        /// Same column layout as MonthViewMonth, so week cells align with the weekday header above
        /// them.
        /// </summary>
        private static readonly ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
        {
            new () { Width = LayoutManager.LeftContentMarginWidth },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
        };

        private static readonly ViewMargin AppointmentMargin = new()
        {
            Bottom = LayoutManager.Size1dp,
            Right = LayoutManager.Size1dp,
        };

        /// <summary>
        /// Row 0 is the header, so every row after it can hold one appointment line.
        /// </summary>
        private int MaxAppointmentRows => RowDefinitions.Length - 1;

        private TextView txtWeekNr;
        private TextView txtDay1;
        private TextView txtDay2;
        private TextView txtDay3;
        private TextView txtDay4;
        private TextView txtDay5;
        private TextView txtDay6;
        private TextView txtDay7;

        /// <summary>
        /// Child index where appointment buttons begin. Everything before it is the fixed day and
        /// week-number labels.
        /// </summary>
        private int appointmentStartIndex;
        /// <summary>
        /// Buttons removed by ClearCalendarItems wait here and are popped by CreateButton before
        /// any new button is constructed.
        /// </summary>
        private Stack<MonthCalendarItemButton> CalendarItemButtonReUsePool = new();
        private MonthWeekVM weekVM;
        private Color chromeTransparentBackgroundColor = MonthWeekVM.ChromeTransparentBackgroundColor.ToPlatformColor();
        private Color chromeSignalBackgroundColor = MonthWeekVM.ChromeSignalBackgroundColor.ToPlatformColor();
        private bool portraitMode = true;
        /// <summary>
        /// Minimum height of one appointment row, which OnMeasure uses to work out how many rows
        /// fit.
        /// </summary>
        private int minAppointmentHeightPortrait = LayoutManager.IsLargeDevice ? 36.DipToPixels() : 22.DipToPixels();
        private int minAppointmentHeightLandscape = LayoutManager.IsLargeDevice ? 20.DipToPixels() : 15.DipToPixels();

        public MonthViewWeek(Context context) : base(context, null, null)
        {
            ColumnDefintions[0].Width = MonthVM.ShowWeekNumbers ? LayoutManager.LeftContentMarginWidth : 0;
            // Rows are left undefined here. OnMeasure builds them once the height is known.
            SetDefinitions(null, ColumnDefintions);

            Initialize();
        }

        private void Initialize()
        {
            // Day labels are added before the week-number label and before appointmentStartIndex
            // is recorded, so all eight fixed children come first in the child list.
            txtDay1 = CreateTextDay(0);
            txtDay2 = CreateTextDay(1);
            txtDay3 = CreateTextDay(2);
            txtDay4 = CreateTextDay(3);
            txtDay5 = CreateTextDay(4);
            txtDay6 = CreateTextDay(5);
            txtDay7 = CreateTextDay(6);

            txtWeekNr = CreateTextWeekNr();
            txtWeekNr.Click += ViewWeek_Click;
            txtWeekNr.SetTextColor(MonthWeekVM.ChromeTextColor.ToPlatformColor());
            txtWeekNr.SetBackgroundColor(MonthWeekVM.ChromeTransparentBackgroundColor.ToPlatformColor());

            SetViewDaySettings(txtDay1);
            SetViewDaySettings(txtDay2);
            SetViewDaySettings(txtDay3);
            SetViewDaySettings(txtDay4);
            SetViewDaySettings(txtDay5);
            SetViewDaySettings(txtDay6);
            SetViewDaySettings(txtDay7);

            // With seven day labels and one week-number label, this is 8. ClearCalendarItems
            // removes only children from this index on.
            appointmentStartIndex = ChildCount;
        }

        private TextView CreateTextDay(int i)
        {
            TextView textView = new(Context);
            textView.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceSmall);
            // The tag stores the 1-based day position, which GetWeekDayVM turns back into a Days
            // index.
            textView.Tag = i + 1;
            textView.SetPadding(LayoutManager.DayTextPaddingLeft, 0, 0, 0);

            // The label spans all rows so the whole day cell reacts to taps and drops. OnMeasure
            // resets the span whenever the row count changes.
            AddViewInGrid(textView, 0, (short)(i + 1), (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);

            return textView;
        }

        private TextView CreateTextWeekNr()
        {
            TextView textView = new(Context);
            textView.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceSmall);
            textView.Gravity = GravityFlags.Center;
            AddViewInGrid(textView, 0, 0, (short)RowDefinitions.Length, 1, ViewMargin.RightMargin);

            return textView;
        }

        private void SetViewDaySettings(View viewDay)
        {
            viewDay.Click += ViewDay_Click;
            viewDay.Drag += ViewDay_Drag;
        }

        private MonthWeekDayVM GetWeekDayVM(View view)
        {
            // Tag 3 gives index 2, which is the third day of the week.
            int i = int.Parse(view.Tag.ToString()) - 1;
            return weekVM.Days[i];
        }

        private void ViewDay_Click(object sender, EventArgs e)
        {
            try {
                View view = sender as View;
                MonthWeekDayVM weekDayVM = GetWeekDayVM(view);
                weekDayVM.OnDaySelectedCommand();
            } catch (Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ViewDay_Drag(object sender, DragEventArgs e)
        {
            View view = sender as View;
            // DragHelper does the drag-event handling. The drop callback hands the dragged data
            // and a close action to the day's drop command.
            HandleDragEvent(sender, e, (onCloseAction, data) =>
            {
                MonthWeekDayVM weekDayVM = GetWeekDayVM(view);
                weekDayVM.OnDropCommand(data, onCloseAction);
            });
        }

        private void ViewWeek_Click(object sender, EventArgs e)
        {
            try {
                weekVM.OnWeekSelectedCommand();
            } catch (Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public void BindWeek(MonthWeekVM newWeekVM)
        {
            // The old week is unsubscribed first so its item changes no longer re-render this view
            // after the swap.
            if (weekVM != null) {
                weekVM.CalendarItems.PropertyChanged -= CalendarItems_PropertyChanged;
            }
            weekVM = newWeekVM;

            // With a null week nothing is subscribed, and the labels keep their last text.
            if (newWeekVM == null) {
                return;
            }

            txtWeekNr.Text = newWeekVM.WeekNumber;
            SetDayHeader(txtDay1, 0);
            SetDayHeader(txtDay2, 1);
            SetDayHeader(txtDay3, 2);
            SetDayHeader(txtDay4, 3);
            SetDayHeader(txtDay5, 4);
            SetDayHeader(txtDay6, 5);
            SetDayHeader(txtDay7, 6);

            // Later changes to the week's items re-render through CalendarItems_PropertyChanged.
            newWeekVM.CalendarItems.PropertyChanged += CalendarItems_PropertyChanged;
            RenderCalendarItems();
        }

        private void SetDayHeader(TextView txtDay, int dayIndex)
        {
            MonthWeekDayVM dayVM = weekVM.Days[dayIndex];

            txtDay.Text = dayVM.DayNumber.ToString();

            Color textColor = dayVM.DayHeaderTextColor.ToPlatformColor();
            txtDay.SetTextColor(textColor);

            // Today is shown bold on the chrome background at alpha 128 out of 255. Other days get
            // that background unchanged.
            txtDay.SetTypeface(null, dayVM.IsToday ? TypefaceStyle.Bold : TypefaceStyle.Normal);

            Color backgroundColor = dayVM.IsToday ? chromeTransparentBackgroundColor.WithAlpha(128) : chromeTransparentBackgroundColor;
            txtDay.SetBackgroundColor(backgroundColor);
        }

        public void Unbind()
        {
            if (weekVM != null) {
                weekVM.CalendarItems.PropertyChanged -= CalendarItems_PropertyChanged;
            }
        }

        private void CalendarItems_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try {
                // Only a change of "Items" requires rebuilding the buttons. Other property changes
                // are ignored.
                if (e.PropertyName == "Items") {
                    RenderCalendarItems();
                }
            } catch (Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Replaces all appointment buttons with ones for the current items, then rewrites the day
        /// labels with any overflow count. This overwrites the plain day number set by
        /// SetDayHeader. It needs a bound weekVM and a TotalAppointments array with an entry for
        /// each of the seven days.
        /// </summary>
        public void RenderCalendarItems()
        {
            int[] totalAppointments = weekVM.CalendarItems.TotalAppointments;
            var items = weekVM.CalendarItems.Items;

            ClearCalendarItems();

            foreach (MonthWeekCalendarItemVM item in items) {
                AddCalendarItem(item);
            }

            txtDay1.Text = weekVM.Days[0].DayNumber.ToString() + CalculateExtra(totalAppointments[0], MaxAppointmentRows);
            txtDay2.Text = weekVM.Days[1].DayNumber.ToString() + CalculateExtra(totalAppointments[1], MaxAppointmentRows);
            txtDay3.Text = weekVM.Days[2].DayNumber.ToString() + CalculateExtra(totalAppointments[2], MaxAppointmentRows);
            txtDay4.Text = weekVM.Days[3].DayNumber.ToString() + CalculateExtra(totalAppointments[3], MaxAppointmentRows);
            txtDay5.Text = weekVM.Days[4].DayNumber.ToString() + CalculateExtra(totalAppointments[4], MaxAppointmentRows);
            txtDay6.Text = weekVM.Days[5].DayNumber.ToString() + CalculateExtra(totalAppointments[5], MaxAppointmentRows);
            txtDay7.Text = weekVM.Days[6].DayNumber.ToString() + CalculateExtra(totalAppointments[6], MaxAppointmentRows);
        }

        /// <summary>
        /// Counts appointments that have no row left to show in. For example, total 5 with 3 rows
        /// gives "+2", so day 14 reads "14+2". A total of 3 or less gives an empty string.
        /// </summary>
        private string CalculateExtra(int total, int max)
        {
            int extra = total - max;

            if (extra <= 0) {
                return "";
            }

            return "+" + extra.ToString();
        }

        private void ClearCalendarItems()
        {
            // Every child from appointmentStartIndex on is a MonthCalendarItemButton, so the cast
            // holds. They go into the pool before being detached in one RemoveViews call.
            if (ChildCount > appointmentStartIndex) {
                for (int i = appointmentStartIndex; i < ChildCount; i++) {
                    MonthCalendarItemButton button = (MonthCalendarItemButton)GetChildAt(i);
                    CalendarItemButtonReUsePool.Push(button);
                }

                RemoveViews(appointmentStartIndex, ChildCount - appointmentStartIndex);
            }
        }

        private MonthCalendarItemButton CreateButton()
        {
            MonthCalendarItemButton button;

            if (CalendarItemButtonReUsePool.Count > 0) {
                button = CalendarItemButtonReUsePool.Pop();
            } else {
                // The constructor flag is the inverse of MonthWeekVM.ShowDayPopup.
                button = new(Context, !MonthWeekVM.ShowDayPopup);
            }

            // The line settings are applied to reused buttons as well, because the orientation may
            // have changed since the button was last shown.
            if (portraitMode) {
                button.SetSingleLine(false);
                button.SetMaxLines(2);
            } else {
                button.SetMaxLines(1);
                button.SetSingleLine(true);
            }
            return button;
        }

        private void AddCalendarItem(MonthWeekCalendarItemVM calendarItemVM)
        {
            short row = calendarItemVM.Row;
            // Items whose row does not fit are skipped. They still count in the day's "+N".
            if (row < MaxAppointmentRows) {
                short startDay = calendarItemVM.StartDay;
                short numberOfDays = calendarItemVM.NumberOfDays;
                MonthCalendarItemButton calendarItemButton = CreateButton();
                calendarItemButton.CalendarItemVM = calendarItemVM;
                // Row + 1 skips the header row, and startDay + 1 skips the week-number column. A
                // multi-day item spans numberOfDays columns.
                AddViewInGrid(calendarItemButton, (short)(row + 1), (short)(startDay + 1), 1, numberOfDays, AppointmentMargin);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);

            // The view counts as portrait unless it is more than six times as wide as it is tall.
            // For example, 1080 × 200 gives 1200 > 1080, which is portrait.
            this.portraitMode = height * 6 > width;
            int minAppointmentHeight = portraitMode ? minAppointmentHeightPortrait : minAppointmentHeightLandscape;
            // For example, height 200, a header of 40 and a minimum of 36 give 160 / 36 = 4 rows.
            // The count is then clamped to 0–8, so a height below the header yields no appointment
            // rows.
            int numberOfAppointmentRows = (height - LayoutManager.MonthViewSubHeaderHeight) / minAppointmentHeight;

            if (numberOfAppointmentRows > 8) {
                numberOfAppointmentRows = 8;
            }
            if (numberOfAppointmentRows < 0) {
                numberOfAppointmentRows = 0;
            }

            // One header row plus the appointment rows, which share the remaining height equally.
            RowDefinition[] newRowDefintions = new RowDefinition[numberOfAppointmentRows + 1];
            newRowDefintions[0].Height = LayoutManager.MonthViewSubHeaderHeight;

            for (int i = 0; i < numberOfAppointmentRows; i++) {
                newRowDefintions[i + 1].Height = RowDefinition.Star;
            }
            this.RowDefinitions = newRowDefintions;

            // The fixed labels are stretched over the new row count so they still cover the whole
            // cell.
            SetViewPosition(txtWeekNr, 0, 0, (short)RowDefinitions.Length, 1, ViewMargin.RightMargin);
            SetViewPosition(txtDay1, 0, 1, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay2, 0, 2, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay3, 0, 3, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay4, 0, 4, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay5, 0, 5, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay6, 0, 6, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);
            SetViewPosition(txtDay7, 0, 7, (short)RowDefinitions.Length, 1,
                MonthWeekVM.ShowDayLines ? ViewMargin.RightMargin : null);

            // The row count and portraitMode may have just changed, so the buttons are rebuilt
            // before the grid measures them. This happens only when a week is bound.
            if (weekVM != null) {
                RenderCalendarItems();
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
