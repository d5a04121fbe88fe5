using BraneLin.Apps.Common.Drawing;

namespace PrideTia.Apps.ViewModels.Common;

/// <summary>
/// Pairs a display text with a colour value.
/// </summary>
public class ColorVM
{
    public String Text { get; set; }
    public Color Value { get; set; }
}
