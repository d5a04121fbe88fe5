/*
 * Alert dialogs: info, error and warning messages with an optional title, plus questions whose
 * Boolean result reflects the chosen button.
 */
using System;

namespace PrideTia.Apps.ViewModels.Interfaces;

using System.Threading.Tasks;

public interface IXAlertService
{
    Task ShowInfo(String msg, String title = null);
	Task ShowError(String msg, String title = null);
	Task ShowWarning(String msg, String title = null);

    Task<Boolean> ShowQuestionYesNo(String msg, String title);
    /// <summary>
    /// Nullable result, leaving room for a third answer besides yes and no.
    /// </summary>
    Task<Boolean?> ShowQuestionYesNoCancel(String msg, String title);
    Task<Boolean> ShowQuestionOKCancel(String msg, String title);

    /// <summary>
    /// Takes the text of both buttons from the caller.
    /// </summary>
    Task<Boolean> ShowQuestion(String msg, String title, String trueButtonText, String falseButtonText);
    Task<Boolean> ShowAlert(String msg, String title, String actionButtonText, String closeButtonText);
}
