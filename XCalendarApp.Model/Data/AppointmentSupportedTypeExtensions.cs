/*
 * Bit helpers for AppointmentSupportedType that test, add or clear flags, each returning a new
 * value.
 */
namespace XCalendarApp.Model.Data
{
    public static class AppointmentSupportedTypeExtensions
    {
        /// <summary>
        /// True only when every bit of flags is present, so a combined mask needs all its parts,
        /// and flags None gives true for any value.
        /// </summary>
        public static bool IsSet(this AppointmentSupportedType supports, AppointmentSupportedType flags)
        {
            return (supports & flags) == flags;
        }

        public static AppointmentSupportedType Set(this AppointmentSupportedType supports, AppointmentSupportedType flags)
        {
            return supports | flags;
        }

        public static AppointmentSupportedType Unset(this AppointmentSupportedType supports, AppointmentSupportedType flags)
        {
            return supports & ~flags;
        }
    }
}
