/*
 * Contract for asynchronous message and question dialogs, where each question's task completes
 * with the chosen answer as its result.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Native.XGui
{
    public interface IXAlertService
    {
        Task ShowInfo(string msg, string title = null);
        Task ShowError(string msg, string title = null);
        Task ShowWarning(string msg, string title = null);
        Task<bool> ShowQuestionYesNo(string msg, string title);
        /// <summary>
        /// The nullable result gives a third possible outcome besides true and false.
        /// </summary>
        Task<bool?> ShowQuestionYesNoCancel(string msg, string title);
        Task<bool> ShowQuestionOKCancel(string msg, string title);
        /// <summary>
        /// The caller supplies both button captions rather than using fixed ones.
        /// </summary>
        Task<bool> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText);
        Task<bool> ShowAlert(string msg, string title, string actionButtonText, string closeButtonText);
    }
}
