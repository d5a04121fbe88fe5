/*
 * Availability states from Free through OutOfOffice, with NoData as the last value.
 */
namespace XCalendarApp.Model.Data
{
    public enum AvailibilityType
    {
        Free,
        Tentative,
        Busy,
        OutOfOffice,
        NoData
    }
}
