/*
 * Importance levels Low, Normal and High; Low is 0, the default value.
 */
namespace XCalendarApp.Model.Data
{
    public enum ImportanceType
    {
        Low,
        Normal,
        High
    }
}
