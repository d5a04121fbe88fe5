namespace BraneLin.Apps.Common.Haptics;

/// <summary>
/// Kinds of haptic feedback a platform implementation can perform.
/// </summary>
public enum HapticFeedbackType
{
    Click, // A simple feedback for minor actions.
    LongPress, // A feedback for long press interactions.
}
