/*
 * Background picture choices. None has value zero, so it is the default for any unset field.
 */
namespace XCalendarApp.Native.ViewModels.Themes
{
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
        Bridge
    }
}
