/*
 * Pairs two AppointmentSupportedType flag sets. A flag counts as enabled only when it is also
 * supported, so a flag set in Enabled but missing from Supported reads as disabled.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public struct SupportedAndEnabled
    {
        AppointmentSupportedType Supported;
        AppointmentSupportedType Enabled;

        public SupportedAndEnabled(AppointmentSupportedType supported, AppointmentSupportedType enabled)
        {
            Supported = supported;
            Enabled = enabled;
        }

        public bool IsSupported(AppointmentSupportedType v)
        {
            return Supported.IsSet(v);
        }

        public bool IsEnabled(AppointmentSupportedType v)
        {
            return Supported.IsSet(v) && Enabled.IsSet(v);
        }
    }
}
