/*
 * Forwards haptic requests to the MAUI HapticFeedback API and silently ignores devices that don't
 * support it.
 */
using BraneLin.Apps.Common.Haptics;
using Microsoft.Maui.ApplicationModel;

namespace BraneLin.Apps.Common.Droid.Haptics;

internal class HapticFeedback : IHapticFeedback
{
    /// <inheritdoc />
    public void Perform(HapticFeedbackType type)
    {
        // The cast relies on both enums having matching numeric values.
        var hapticFeedbackType =(Microsoft.Maui.Devices.HapticFeedbackType)type;
        try
        {
            Microsoft.Maui.Devices.HapticFeedback.Perform(hapticFeedbackType);
        }
        catch (FeatureNotSupportedException)
        {
        }
    }
}
