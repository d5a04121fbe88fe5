/*
 * Pairs one AppointmentSupportedType value for supported features with one for enabled features,
 * and answers both questions for a single flag.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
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

        public bool IsSupported(AppointmentSupportedType v) => Supported.IsSet(v);
        /// <summary>
        /// A flag counts as enabled only when it is also supported, so a flag set in Enabled alone
        /// still yields false.
        /// </summary>
        public bool IsEnabled(AppointmentSupportedType v) => Supported.IsSet(v) && Enabled.IsSet(v);
    }
}
