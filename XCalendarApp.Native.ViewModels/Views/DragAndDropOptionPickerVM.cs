/*
 * Offers the choices shown after a calendar item is dropped on a whole-day area, an hour slot or a
 * day cell, and carries out the one picked. Each public HandleDrop method loads and checks the
 * dragged item, builds a view model through a Create factory, subscribes to its ActionChosen event
 * and shows it. The button commands raise that event with a cancel flag, Move or Copy, and an
 * optional time. The subscribed handler then saves through SaveAfterDragDrop unless the drop was
 * cancelled, and calls the close callback. Occurrences of recurring items get no copy text, so
 * their copy buttons stay hidden.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.ApplicationControl;
using System.Collections.Generic;

namespace XCalendarApp.Native.ViewModels.Views
{
	public class DragAndDropOptionPickerVM : VMBase
	{
		#region Event

		/// <summary>
		/// Arguments are the cancel flag, the chosen operation and the time of day picked on an
		/// hour drop, or null when no time applies. Every handler subscribed here ignores the
		/// operation when the flag is true.
		/// </summary>
		event Action<bool, DropCalendarItemOption, TimeSpan?> ActionChosen;//bool: cancelled

		#endregion Event

		#region Properties

		#region UiProperties

		/// <summary>
		/// Offsets from midnight behind the numbered buttons: index N-1 feeds suggestion N and
		/// button command N. Only the hour-drop constructor sets this list.
		/// </summary>
		List<TimeSpan> TimeOptions { get; set; }
		public string MoveSuggestion1 { get; private set; }
		public string MoveSuggestion2 { get; private set; }
		public string MoveSuggestion3 { get; private set; }

		/// <summary>
		/// A button is shown only when its label is non-blank, so a null suggestion hides it.
		/// </summary>
		public bool MoveButton1Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion1);
		public bool MoveButton2Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion2);
		public bool MoveButton3Visibility => !string.IsNullOrWhiteSpace(MoveSuggestion3);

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

		#endregion UiProperties

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Used for day and whole-day drops. It gives one plain Move button and, for
		/// non-occurrences only, one Copy button. The numbered suggestions stay null and hidden.
		/// </summary>
		DragAndDropOptionPickerVM(bool isOccurrence)
		{
			MoveText = (isOccurrence) ? Localizer.GetString("MoveOccurrence") : Localizer.GetString("MoveAppointment");

			if (!isOccurrence)
			{
				CopyText = Localizer.GetString("CopyAppointment");
			}
		}

		/// <summary>
		/// Expects two or three offsets. Each label is the localized prefix plus the offset applied
		/// to today and formatted by ToTimeFormatH. A third suggestion exists only when three
		/// offsets are given. MoveText and CopyText stay null here, so the plain buttons are
		/// hidden.
		/// </summary>
		DragAndDropOptionPickerVM(List<TimeSpan> timeOptions, bool isOccurrence)
		{
			TimeOptions = timeOptions;

			var dt = DateTime.Today;
			var moveText = (isOccurrence) ? Localizer.GetString("MoveOccurrenceTo") : Localizer.GetString("MoveAppointmentTo");
			MoveSuggestion1 = $"{moveText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[0]))}";
			MoveSuggestion2 = $"{moveText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[1]))}";
			MoveSuggestion3 = timeOptions.Count == 3 ? $"{moveText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[2]))}" : null;

			if(!isOccurrence)
			{
				var copyText = Localizer.GetString("CopyAppointmentTo");
				CopySuggestion1 = $"{copyText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[0]))}";
				CopySuggestion2 = $"{copyText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[1]))}";
				CopySuggestion3 = timeOptions.Count == 3 ? $"{copyText} {TimeConfiguration.ToTimeFormatH(dt.Add(timeOptions[2]))}" : null;
			}
		}

		#endregion Constructors

		#region Commands

		public void OnButtonMove1Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[0]);
		}

		public void OnButtonMove2Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[1]);
		}

		public void OnButtonMove3Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Move, TimeOptions[2]);
		}

		public void OnButtonCopy1Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[0]);
		}

		public void OnButtonCopy2Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[1]);
		}

		public void OnButtonCopy3Command()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, TimeOptions[2]);
		}

		public void OnButtonMoveCommand()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Move, null);
		}

		public void OnButtonCopyCommand()
		{
			ActionChosen?.Invoke(false, DropCalendarItemOption.Copy, null);
		}

		/// <summary>
		/// Handlers check the cancel flag before the operation, so the Copy value passed here has
		/// no effect.
		/// </summary>
		public void OnButtonCancelCommand()
		{
			ActionChosen?.Invoke(true, DropCalendarItemOption.Copy, null);
		}

		#endregion Commands

		#region Factory

		static DragAndDropOptionPickerVM Create(bool isOccurrence)
		{
			return new DragAndDropOptionPickerVM(isOccurrence);
		}

		/// <summary>
		/// Builds the hour-slot offsets in ascending order. With targetHour 9, a start minute of 15
		/// gives 09:00, 09:15 and 09:30, and a minute of 45 gives 09:00, 09:30 and 09:45. A minute
		/// of 0 or 30 gives only 09:00 and 09:30, so the third button is hidden.
		/// </summary>
		static DragAndDropOptionPickerVM Create(bool isOccurrence, int targetHour, int currentStartMinute)
		{
			var timeOptions = new List<TimeSpan>();
			timeOptions.Add(new TimeSpan(targetHour, 0, 0));
			timeOptions.Add(new TimeSpan(targetHour, 30, 0));

			if(currentStartMinute > 0 && currentStartMinute < 30)
			{
				timeOptions.Insert(1, new TimeSpan(targetHour, currentStartMinute, 0));
			}
			else if(currentStartMinute > 30)
			{
				timeOptions.Add(new TimeSpan(targetHour, currentStartMinute, 0));
			}

			return new DragAndDropOptionPickerVM(timeOptions, isOccurrence);
		}

		/// <summary>
		/// Saves the item as whole-day, starting at the target date converted by ToAppDateTime; any
		/// time argument from the picker is ignored.
		/// </summary>
		public async static void HandleDropOnWholeDay(string modelId, Action onCloseAction, AppDate targetDate)
		{
			try
			{
				var appointment = await TryGetDraggableAppointment(modelId);
				if(appointment == null)
				{
					onCloseAction?.Invoke();
					return;
				}

				var vm = Create(appointment.RecurrenceType != RecurrenceType.NoRecurrence);

				// onCloseAction runs after the save or on cancel. It also runs on the early return
				// above when the item cannot be dragged.
				vm.ActionChosen += async (cancelled, chosenOption, t) =>
				{
					if(!cancelled)
					{
						await SaveAfterDragDrop(appointment, chosenOption, targetIsWholeDay: true, targetStartDateTime: targetDate.ToAppDateTime());
					}
					onCloseAction?.Invoke();
				};

				Show(vm);
			}
			catch(Exception e)
			{
				e.HandleUnexpectedErrorFatal();
			}
		}

		/// <summary>
		/// Offers start times within targetHour, derived from the minute at which the item
		/// currently starts.
		/// </summary>
		public async static void HandleDropOnHour(string modelId, Action onCloseAction, AppDate targetDate, int targetHour)
		{
			try
			{
				var appointment = await TryGetDraggableAppointment(modelId);
				if(appointment == null)
				{
					onCloseAction?.Invoke();
					return;
				}

				var vm = Create(appointment.RecurrenceType != RecurrenceType.NoRecurrence, targetHour, appointment.StartDateTime.Minute);

				vm.ActionChosen += async (cancelled, chosenOption, chosenTime) =>
				{
					if(!cancelled)
					{
						// Only the numbered buttons are visible for this drop, and each of them
						// passes a TimeOptions entry, so chosenTime carries a value here.
						await SaveAfterDragDrop(appointment, chosenOption, targetIsWholeDay: false, targetStartDateTime: targetDate.ToAppDateTime().Add(chosenTime.Value));
					}
					onCloseAction?.Invoke();
				};

				Show(vm);
			}
			catch(Exception e)
			{
				e.HandleUnexpectedErrorFatal();
			}
		}

		/// <summary>
		/// Keeps the item's time of day and its all-day flag: an item starting at 14:30 and dropped
		/// on a day starts at 14:30 on that date.
		/// </summary>
		public static async void HandleDropOnDay(string modelId, Action onCloseAction, AppDate targetDate)
		{
			try
			{
				var appointment = await TryGetDraggableAppointment(modelId);
				if(appointment == null)
				{
					onCloseAction?.Invoke();
					return;
				}

				var vm = Create(appointment.RecurrenceType != RecurrenceType.NoRecurrence);

				vm.ActionChosen += async (cancelled, chosenOption, t) =>
				{
					if(!cancelled)
					{
						await SaveAfterDragDrop(appointment, chosenOption, appointment.IsAllDay, targetDate.ToAppDateTime().Add(appointment.AppStartDateTime.TimeOfDay));
					}
					onCloseAction?.Invoke();
				};

				Show(vm);
			}
			catch(Exception e)
			{
				e.HandleUnexpectedErrorFatal();
			}
		}

		/// <summary>
		/// Returns null when the item cannot be dragged: when it is not found, is a birthday, sits
		/// in a calendar lacking the Modifiable flag, or is marked ReadOnly. Every case except the
		/// first shows an error first. Callers treat null as a request to close without showing a
		/// picker.
		/// </summary>
		static async Task<IAppointment> TryGetDraggableAppointment(string modelId)
		{
			var id = new UniqueModelID(modelId);
			var n = CalendarApplication.Instance.GetCalendarItem(id);
			if (n == null)
			{
				 //This can happen when the item that's being dragged is updated. Draggable.onDrag is called when an item is updated.
				return null;
			}

			if (n.CalendarItemType == CalendarItemType.Birthday)
			{
				await Alert.ShowError(Localizer.GetString("DragDropBirthdayNotAllowed"));
				return null;
			}

			// Any item that is not a birthday is cast to IAppointment here. The cast throws if the
			// item is of another type, and the caller's catch then receives the exception.
			var appointment = (IAppointment)n;

			if (!appointment.Calendar.Supported.IsSet(AppointmentSupportedType.Modifiable) || appointment.Enabled.IsSet(AppointmentSupportedType.ReadOnly))
			{
				await Alert.ShowError(Localizer.GetString("DragDropReadOnlyNotAllowed", appointment.ReadOnlyReason));
				return null;
			}

			return appointment;
		}

		/// <summary>
		/// Checks run in order, and the first failure shows its error and abandons the save, so
		/// nothing is changed until every check passes.
		/// </summary>
		static async Task SaveAfterDragDrop(IAppointment appointment, DropCalendarItemOption option,
			bool targetIsWholeDay, AppDateTime targetStartDateTime)
		{
			if (appointment.IsRecurrence)
			{
				if (option == DropCalendarItemOption.Copy)
				{
					await Alert.ShowError(Localizer.GetString("OccurrenceCopyImpossible"));
					return;
				}

				if (CalendarApplication.Instance.IsOccurrenceOverlappingOther(appointment))
				{
					await Alert.ShowError(Localizer.GetString("OccurrenceCantOverlap"));
					return;
				}
			}

			if (!targetStartDateTime.IsValidTime())
			{
				await Alert.ShowError(Localizer.GetString("InvalidStartTime"));
				return;
			}

			// The end is found by adding the item's existing duration to the new start. A
			// 90-minute item moved to 23:00 therefore has its end tested at 00:30 the next day.
			if (!targetStartDateTime.Add(appointment.EndDateTime - appointment.StartDateTime).IsValidTime())
			{
				await Alert.ShowError(Localizer.GetString("InvalidEndTime"));
				return;
			}

			if (option == DropCalendarItemOption.Move)
			{
				CalendarApplication.Instance.MoveAppointment(appointment, targetIsWholeDay, new TZDateTime(targetStartDateTime));
			}
			else
			{
				// A copy is saved into the same calendar as the source item.
				var newAppointment = CalendarApplication.Instance.CopyAppointment(appointment, targetIsWholeDay, new TZDateTime(targetStartDateTime));
				CalendarApplication.Instance.SaveNewAppointment(newAppointment, appointment.Calendar);
			}
		}

		#endregion Factory

		enum DropCalendarItemOption
		{
			Move,
			Copy
		}
	}
}
