/*
 * Declares triggering haptic feedback of a given HapticFeedbackType.
 */
namespace BraneLin.Apps.Common.Haptics;

public interface IHapticFeedback
{
    void Perform(HapticFeedbackType type);
}
