/*
 * Turns a DomainValidationException into one error alert text and shows it through the registered
 * IXAlertService.
 */
using System.Linq;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Extensions;

public static class DomainValidationExceptionExtensions
{
    public static async Task Show(this DomainValidationException ve)
    {
        var alert = XDependencyService.Get<IXAlertService>();
        // No errors gives a fallback text, one error is shown as it is, and several errors become
        // dash-prefixed lines, for example "- Name missing" and "- Date invalid" on two lines.
        string message = ve.ValidationErrors.Count switch
        {
            0 => "Unknown validation error",
            1 => ve.ValidationErrors.First(),
            _ => string.Join(System.Environment.NewLine, ve.ValidationErrors.Select(e => "- " + e))
        };
        await alert.ShowError(message);
    }
}
