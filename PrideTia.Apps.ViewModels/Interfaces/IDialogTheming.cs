/*
 * Dialog theme: a primary color and whether text on it is black or white.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Colors;

namespace PrideTia.Apps.ViewModels.Interfaces
{
    public interface IDialogTheming
    {
        Color PrimaryColor { get; }
        ColorBlackWhite OnPrimaryTextColor { get; }
    }
}
