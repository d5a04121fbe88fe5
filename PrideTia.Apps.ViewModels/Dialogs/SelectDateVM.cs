/*
 * Date picker view model that reports a changed date through a callback. It implements IVM
 * directly instead of deriving from DialogVMBase, and holds nothing to dispose.
 */
using System;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Dialogs;

public class SelectDateVM : IVM
{
	private readonly Action<DateOnly?> _onDateSelected;

	public DateOnly? CurrentDate { get; private set; }
	
	public DateOnly? MinDate { get; private set; }

	public SelectDateVM(DateOnly? currentDate, DateOnly? minDate, Action<DateOnly?> onDateSelected)
	{
		_onDateSelected = onDateSelected;
		CurrentDate = currentDate; 
		MinDate = minDate;
	}

	/// <summary>
	/// Picking the current date again, including null when the current date is null, does nothing.
	/// The callback runs before CurrentDate is updated, so during the callback CurrentDate still
	/// holds the old value.
	/// </summary>
	public void OnNewDateSelectedCommand(DateOnly? newDate)
	{
		if (newDate != CurrentDate)
		{
			_onDateSelected?.Invoke(newDate);
			CurrentDate = newDate;
		}
	}

	public void Dispose()
	{
	}
}
