/*
 * One day column of the week view: a vertical layout with a day title and a list of that day's
 * appointments, driven by a WeekDayVM. The constructors inflate the layout and wire clicks, long
 * clicks and drops, with the list first backed by an empty shared list. Bind attaches the view
 * model, sets the title and subscribes to PropertyChanged, so each CalendarItems change refreshes
 * the list; Unbind removes that subscription. Taps on the day, the title or an appointment, and
 * drops onto the day, are all forwarded to the view model as commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.WeekView2;

namespace XCalendarApp.Native.Droid.Views.WeekView2
{
    public class WeekViewDay : LinearLayout
    {
        private WeekDayVM viewModel;

        private TextView txtWeekDayTitle;
        private ListView lstWeekDayAppointments;
        private AppointmentListAdapter adapter;

        /// <summary>
        /// Read once per instance at construction, so a later change to the static view model color
        /// does not recolor existing days.
        /// </summary>
        private Android.Graphics.Color chromeTransparentBackgroundColor = WeekDayVM.ChromeTransparentBackgroundColor.ToPlatformColor();

        public WeekViewDay(Context context) : base(context)
        {
            Initialize();
        }

        public WeekViewDay(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public WeekViewDay(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Called by every constructor. The layout is inflated with this view as its parent, so the
        /// title and list become children that the FindViewById calls below can reach.
        /// </summary>
        private void Initialize()
        {
            Android.Views.View.Inflate(this.Context, WeekDayCellResources.Layout.Id, this);
            
            // vertical
            this.Orientation = Orientation.Vertical;

            // set background
            this.SetBackgroundColor(chromeTransparentBackgroundColor);

            // trap day clicks
            this.Click += delegate(object o, EventArgs a)
            {
                try
                {
                    OnDayClicked();
                }
                catch (Exception e)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                }
            };

            // get triggers
            txtWeekDayTitle = FindViewById<TextView>(Resource.Id.txtWeekDayTitle);
            txtWeekDayTitle.Click += delegate(object o, EventArgs a)
            {
                try
                {
                    OnTitleClicked();
                }
                catch (Exception e)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                }
            };

            lstWeekDayAppointments = FindViewById<ListView>(Resource.Id.lstWeekDayAppointments);
            // Until Bind runs, the adapter shows the static empty list shared by all instances;
            // RenderCalendarItems later hands it the view model's items.
            adapter = new AppointmentListAdapter(MainActivity.Instance, emptyCalendarItemsList);
            this.lstWeekDayAppointments.Adapter = adapter;
            this.lstWeekDayAppointments.ItemClick += LstWeekDayAppointments_ItemClick;
            this.lstWeekDayAppointments.ItemLongClick += LstWeekDayAppointments_ItemLongClick;

            // drag support
            this.Drag += WeekViewDay_Drag;
        }

        /// <summary>
        /// viewModel is set only in Bind, so this method and OnDayClicked need Bind to have run
        /// first; a click before that throws, and the handler's catch receives the exception.
        /// </summary>
        private void OnTitleClicked()
        {
            // inform view model
            viewModel.OnClickDayTitleCommand();
        }

        private void OnDayClicked()
        {
            // inform view model
            viewModel.OnClickDayCommand();
        }

        void LstWeekDayAppointments_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                WeekDayCalendarItemVM selectedItem = this.adapter[e.Position];
                // The tapped row is stored as MainActivity's last anchor before the select command
                // runs.
                MainActivity.Instance.LastAnchor = e.View;
                selectedItem.OnSelectCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        void LstWeekDayAppointments_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                WeekDayCalendarItemVM selectedItem = this.adapter[e.Position];
                // The drag payload is the item's UniqueModelID made into text by concatenating an
                // empty string, under the clip label CalendarItemId; a day's drop handler receives
                // this data.
                ClipData data = ClipData.NewPlainText("CalendarItemId", selectedItem.UniqueModelID + "");
                // The row itself serves as the drag shadow, with no local state and flags set to
                // 0.
                e.View.StartDragAndDropExt(data, new View.DragShadowBuilder(e.View), null, 0);
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// Bind data to UI.
        /// </summary>
        /// <param name="weekDayVM"></param>
        public void Bind(WeekDayVM weekDayVM)
        {
            // Unbind only detaches from the current viewModel, so rebinding to another view model
            // without calling Unbind first leaves the old one still raising events into this view.
            this.viewModel = weekDayVM;

            // header
            this.txtWeekDayTitle.Text = viewModel.Name;
            this.txtWeekDayTitle.SetTextColor(weekDayVM.DayHeaderTextColor.ToPlatformColor());

            // bind calendar items
            BindCalendarItems();
        }

        private static List<WeekDayCalendarItemVM> emptyCalendarItemsList = new List<WeekDayCalendarItemVM>();
        /// <summary>
        /// Each call adds a subscription, so binding the same view model twice makes every
        /// CalendarItems change render twice.
        /// </summary>
        private void BindCalendarItems()
        {
            // property change on view model calendar
            viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // render calendar
            RenderCalendarItems(viewModel.CalendarItems);
        }
    
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only CalendarItems changes trigger a redraw; other properties, including the
                // name shown in the title, are not watched after Bind.
                if (e.PropertyName == "CalendarItems")
                {
                    // update
                    RenderCalendarItems(viewModel.CalendarItems);
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void RenderCalendarItems(List<WeekDayCalendarItemVM> calendarItems)
        {
            // The new list is handed to the existing adapter instead of creating a new adapter,
            // unlike the search screen.
            adapter.RefreshItems(calendarItems);
        }

        public void Unbind()
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        void WeekViewDay_Drag(object sender, DragEventArgs dea)
        {
            try
            {
                // The callback passes the drag data and a close action to OnDropDayCommand; which
                // drag events reach the callback is decided inside DragHelper.
                DragHelper.HandleDragEvent(sender, dea, (onCloseAction, data) =>
                {
                    viewModel.OnDropDayCommand(data, onCloseAction);
                });
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }


        /// <summary>
        /// Adapter for the day's appointment rows, each showing a time, a text and a color swatch.
        /// </summary>
        public class AppointmentListAdapter : BaseListAdapter<WeekDayCalendarItemVM>
        {
            public AppointmentListAdapter(Activity context, List<WeekDayCalendarItemVM> items) : base(CalendarItemCellResources.Layout.Id, context, items)
            {
            }

            protected override void GetView(WeekDayCalendarItemVM calendarItem, View convertView)
            {
                Android.Graphics.Color appointmentTextColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor();

                TextView time = convertView.FindViewById<TextView>(CalendarItemCellResources.Time.Id);
                time.Text = calendarItem.Time;
                time.SetTextColor(appointmentTextColor);
                // An empty or null time hides the label with Gone rather than Invisible, so
                // untimed items leave no gap where the time would be.
                time.Visibility = string.IsNullOrEmpty(calendarItem.Time) ? ViewStates.Gone : ViewStates.Visible;

                TextView text = convertView.FindViewById<TextView>(CalendarItemCellResources.Text.Id);
                text.Text = calendarItem.Text;
                text.SetTextColor(appointmentTextColor);

                Drawable drawable = CalendarItemButtonHelper.GetDrawable(calendarItem.Color, calendarItem.RsvpStatus);
                // The swatch drawable combines the item's color and its RSVP status.
                convertView.FindViewById<View>(CalendarItemCellResources.Color.Id).SetBackgroundDrawableExt(drawable);
            }
        }
    }
}
