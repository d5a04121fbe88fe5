/*
 * Enumerates background picture choices; None is the first, zero-valued member.
 */
namespace XCalendarApp.ViewModels.Themes;
public enum BackgroundPictureType
{
    None,
    CherryBlossom,
    Water,
    Surfer,
    Frog,
    Dandelions,
    Impala,
    Autumn,
    Glitter,
    Clock,
    Bridge,
}
