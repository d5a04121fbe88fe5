/*
 * Offers a small picker after a calendar item is dropped onto a whole-day area, an hour slot or a
 * day cell, and then carries out the chosen move or copy. Each public HandleDrop method first
 * loads the dragged item through TryGetDraggableAppointment, which rejects missing, birthday, task
 * and non-editable items. It then builds a picker with one of the Create overloads, subscribes to
 * the picker's private ActionChosen event and shows it. A button raises ActionChosen with a cancel
 * flag, an option and an optional time of day. The subscribed lambda passes the resulting target
 * start to SaveAfterDragDrop and finally runs the caller's close action.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Extensions;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.ViewModels.Views
{
    public class DragAndDropOptionPickerVM : VMBase
    {
        /// <summary>
        /// Raised by every button handler with (cancelled, option, time of day). Being private, it
        /// gets its subscribers only from the static HandleDrop methods here, each adding one
        /// handler per picker.
        /// </summary>
        private event Action<bool, DropCalendarItemOption, TimeSpan?> ActionChosen;

        /// <summary>
        /// Times of day for the suggestion buttons, in display order. Only the list constructor
        /// sets it, so it stays null for the whole-day and day pickers, whose suggestion texts are
        /// also null.
        /// </summary>
        private List<TimeSpan> TimeOptions { get; set; }
        public string MoveSuggestion1 { get; private set; }
        public string MoveSuggestion2 { get; private set; }
        public string MoveSuggestion3 { get; private set; }
        /// <summary>
        /// Each suggestion button is shown only when its text is set, so the third one is hidden
        /// when Create produced just two times.
        /// </summary>
        public bool MoveButton1Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion1);
        public bool MoveButton2Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion2);
        public bool MoveButton3Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion3);

        /// <summary>
        /// Copy suggestions stay null for recurring items, which hides every copy button for them.
        /// </summary>
        public string CopySuggestion1 { get; private set; }
        public string CopySuggestion2 { get; private set; }
        public string CopySuggestion3 { get; private set; }
        public bool CopyButton1Visibility => !string.IsNullOrWhiteSpace(CopySuggestion1);
        public bool CopyButton2Visibility => !string.IsNullOrWhiteSpace(CopySuggestion2);
        public bool CopyButton3Visibility => !string.IsNullOrWhiteSpace(CopySuggestion3);

        public string MoveText { get; private set; }
        public bool MoveButtonVisibility => !string.IsNullOrWhiteSpace(MoveText);

        public string CopyText { get; private set; }
        public bool CopyButtonVisibility => !string.IsNullOrWhiteSpace(CopyText);

        /// <summary>
        /// Picker for whole-day and day drops, without time suggestions: it offers a plain move
        /// button, plus a copy button only when the item is not recurring.
        /// </summary>
        private DragAndDropOptionPickerVM(bool isOccurrence)
        {
            MoveText = isOccurrence
                ? Localizer.GetString("MoveOccurrence")
                : Localizer.GetString("MoveAppointment");                      
                      
            if(!isOccurrence)
            {
                CopyText = Localizer.GetString("CopyAppointment");
            }
        }

        /// <summary>
        /// Picker for hour-slot drops, built from two or three times of day. Today's date serves
        /// only to turn each TimeSpan into a DateTime that can be formatted. MoveText and CopyText
        /// stay null here, so only the timed buttons show.
        /// </summary>
        private DragAndDropOptionPickerVM(List<TimeSpan> timeOptions, bool isOccurrence)
        {
            TimeOptions = timeOptions;
            var today = DateTime.Today;

            var moveText = isOccurrence
                ? Localizer.GetString("MoveOccurrenceTo")
                : Localizer.GetString("MoveAppointmentTo");
            MoveSuggestion1 = moveText + " " + today.Add(timeOptions[0]).ToTimeFormatH();
            MoveSuggestion2 = moveText + " " + today.Add(timeOptions[1]).ToTimeFormatH();
            MoveSuggestion3 = timeOptions.Count == 3
                ? moveText + " " + today.Add(timeOptions[2]).ToTimeFormatH()
                : null;
            
            if (!isOccurrence)
            {
                var copyText = Localizer.GetString("CopyAppointmentTo");
                CopySuggestion1 = copyText + " " + today.Add(timeOptions[0]).ToTimeFormatH();
                CopySuggestion2 = copyText + " " + today.Add(timeOptions[1]).ToTimeFormatH();
                CopySuggestion3 = timeOptions.Count == 3
                    ? copyText + " " + today.Add(timeOptions[2]).ToTimeFormatH()
                    : null;
            }
        }

        /// <summary>
        /// Each timed button passes its matching TimeOptions entry; index 2 exists only when Create
        /// added a third time.
        /// </summary>
        public void OnButtonMove1Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[0]);
        public void OnButtonMove2Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[1]);
        public void OnButtonMove3Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[2]);

        
        public void OnButtonCopy1Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[0]);
        public void OnButtonCopy2Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[1]);
        public void OnButtonCopy3Command() => ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[2]);
        
        /// <summary>
        /// The plain buttons pass no time, which fits the whole-day and day handlers because those
        /// ignore the time argument.
        /// </summary>
        public void OnButtonMoveCommand() => ActionChosen?.Invoke(false, DropCalendarItemOption.Move, null);
        
        public void OnButtonCopyCommand() => ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, null);
        
        /// <summary>
        /// Cancel sets cancelled to true. Every handler then ignores the option and time and only
        /// runs the close action.
        /// </summary>
        public void OnButtonCancelCommand() => ActionChosen?.Invoke(true, DropCalendarItemOption.Copy, null);

        private enum DropCalendarItemOption
        {
            Move,
            Copy
        }

        private static DragAndDropOptionPickerVM Create(bool isOccurrence) => new DragAndDropOptionPickerVM(isOccurrence);

        /// <summary>
        /// Offers the full hour and the half hour of the target hour, plus the item's own minute
        /// when it is neither 0 nor 30, all in time order. Example for hour 14: minute 15 gives
        /// 14:00, 14:15, 14:30; minute 45 gives 14:00, 14:30, 14:45; minute 0 or 30 gives only
        /// 14:00 and 14:30.
        /// </summary>
        private static DragAndDropOptionPickerVM Create(bool isOccurrence, int targetHour, int currentStartMinute)
        {
            var list = new List<TimeSpan>();
            list.Add(new TimeSpan(targetHour, 0, 0));
            list.Add(new TimeSpan(targetHour, 30, 0));

            if (currentStartMinute > 0 && currentStartMinute < 30)
            {
                list.Insert(1, new TimeSpan(targetHour, currentStartMinute, 0));
            }
            else if (currentStartMinute > 30)
            {
                list.Add(new TimeSpan(targetHour, currentStartMinute, 0));
            }
            
            return new DragAndDropOptionPickerVM(list, isOccurrence);
        }

        /// <summary>
        /// Drop on the all-day area: the target start is midnight of targetDate and
        /// targetIsWholeDay is true. A null appointment means the drop was refused, and any alert
        /// has already been shown, so the picker is skipped and the close action runs at once.
        /// </summary>
        public static async void HandleDropOnWholeDay(string modelId, Action onCloseAction, AppDate targetDate)
        {
            try
            {
                var appointment = await TryGetDraggableAppointment(modelId);
                
                if (appointment == null)
                {
                    onCloseAction?.Invoke();
                    return;
                }

                var vm = Create(appointment.RecurrenceType != RecurrenceType.None);
                
                // The close action runs only after the save has finished, or right away on cancel.
                vm.ActionChosen += async (cancelled, chosenOption, t) =>
                {
                    if (!cancelled)
                    {
                        await SaveAfterDragDrop(appointment, chosenOption, true, targetDate.ToAppDateTime());
                    }
            
                    onCloseAction?.Invoke();
                };
                
                Show(vm);
               
            }
            catch (Exception e)
            {
                // This only covers the work up to showing the picker; the ActionChosen lambda runs
                // later, outside this try.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
            
        }
        
        /// <summary>
        /// Drop on an hour slot: the new start is midnight of targetDate plus the chosen TimeSpan,
        /// so a 14:15 option gives 14:15 on that date, and the item becomes timed. chosenTime.Value
        /// relies on this picker offering only timed choices when the choice is not a cancel.
        /// </summary>
        public static async void HandleDropOnHour(string modelId, Action onCloseAction, AppDate targetDate, int targetHour)
        {
            try
            {
                var appointment = await TryGetDraggableAppointment(modelId);
                
                if (appointment == null)
                {
                    onCloseAction?.Invoke();
                    return;
                }

                var vm = Create(appointment.RecurrenceType != RecurrenceType.None, targetHour, appointment.StartDateTime.Minute);
                
                vm.ActionChosen += async (cancelled, chosenOption, chosenTime) =>
                {
                    if (!cancelled)
                    {
                        await SaveAfterDragDrop(appointment, chosenOption, false, targetDate.ToAppDateTime().Add(chosenTime.Value));
                    }
            
                    onCloseAction?.Invoke();
                };
                
                Show(vm);
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }
        
        /// <summary>
        /// Drop on a day cell: only the date changes, and the item keeps its time of day and its
        /// all-day flag. An item starting at 09:30 also starts at 09:30 on the target day.
        /// </summary>
        public static async void HandleDropOnDay(string modelId, Action onCloseAction, AppDate targetDate)
        {
            try
            {
                var appointment = await TryGetDraggableAppointment(modelId);
                
                if (appointment == null)
                {
                    onCloseAction?.Invoke();
                    return;
                }

                var vm = Create(appointment.RecurrenceType != RecurrenceType.None);
                
                vm.ActionChosen += async (cancelled, chosenOption, t) =>
                {
                    if (!cancelled)
                    {
                        await SaveAfterDragDrop(appointment, chosenOption, appointment.IsAllDay, targetDate.ToAppDateTime().Add(appointment.AppStartDateTime.TimeOfDay));
                    }
            
                    onCloseAction?.Invoke();
                };
                
                Show(vm);
               
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
            
        }

        /// <summary>
        /// Resolves the dragged id to an editable appointment, or returns null. An unknown id
        /// returns null with no message. Birthdays, tasks and items lacking Edit in either their
        /// calendar's Supported flags or their own Enabled flags return null after an error alert;
        /// the read-only reason is filled into that last message.
        /// </summary>
        private static async Task<IAppointment> TryGetDraggableAppointment(string modelId)
        {
            var uniqueModelID = new UniqueModelID(modelId);
                
            var calendarItem = Mediator.Send<GetCalendarItemQuery, ICalendarItem>(
                new GetCalendarItemQuery {UniqueModelID = uniqueModelID});

            if (calendarItem == null)
            {
                return null;
            }
            
            if (calendarItem.CalendarItemType == CalendarItemType.Birthday)
            {
                await Alert.ShowError(Localizer.GetString("DragDropBirthdayNotAllowed"));
                return null;
            }

            if (calendarItem.CalendarItemType == CalendarItemType.Task)
            {
                await Alert.ShowError(Localizer.GetString("DragDropTaskNotAllowed"));

                return null;
            }
            
            var appointment = (IAppointment) calendarItem;
            
            if (!appointment.Calendar.Supported.IsSet(AppointmentSupportedType.Edit) ||
                !appointment.Enabled.IsSet(AppointmentSupportedType.Edit))
            {
                await Alert.ShowError(Localizer.GetString("DragDropReadOnlyNotAllowed",
                    appointment.ReadOnlyReason));

                return null;
            }

            return appointment;
        }

        /// <summary>
        /// Validates the drop and then applies it. The checks run in order, and the first one that
        /// fails shows an alert and returns without saving: copying a recurrence, a recurrence the
        /// helper reports as overlapping another, an invalid start, then an invalid end.
        /// </summary>
        private static async Task SaveAfterDragDrop(
            IAppointment appointment, 
            DropCalendarItemOption option,
            bool targetIsWholeDay, 
            AppDateTime targetStartDateTime)
        {
            if (appointment.IsRecurrence)
            {
                if (option == DropCalendarItemOption.Copy)
                {
                    await Alert.ShowError(
                        Localizer.GetString("OccurrenceCopyImpossible"));
                    return;
                }

                if (XDependencyService.Get<AppointmentHelper>().IsOccurrenceOverlappingOther(appointment))
                {
                    await Alert.ShowError(
                        Localizer.GetString("OccurrenceCantOverlap"));
                    return;
                }
            }

            if (!targetStartDateTime.IsValidTime())
            {
                await Alert.ShowError(Localizer.GetString("InvalidStartTime"));

                return;
            }

            // The end is the new start plus the original duration. A 10:00–11:30 item dropped at
            // 23:00 is checked at 00:30 on the next day.
            if (!targetStartDateTime
                .Add(appointment.EndDateTime - appointment.StartDateTime).IsValidTime())
            {
                await Alert.ShowError(Localizer.GetString("InvalidEndTime"));

                return;
            }

            // Move sends a command for the existing appointment; Copy sends a duplicate command
            // built from the same target values.
            if (option == DropCalendarItemOption.Move)
            {
                Mediator.Send<MoveAppointmentCommand>(
                    new MoveAppointmentCommand 
                    {
                        Appointment = appointment, 
                        TargetIsWholeDay = targetIsWholeDay,
                        TargetStartDateTime = new TZDateTime(targetStartDateTime)
                    });
            }
            else
            {
                Mediator.Send<SaveDuplicateAppointmentCommand>(
                    new SaveDuplicateAppointmentCommand 
                    {
                        Original = appointment,  
                        TargetIsWholeDay = targetIsWholeDay,
                        TargetStartDateTime = new TZDateTime(targetStartDateTime)
                    });
            }
        }
    }
}
