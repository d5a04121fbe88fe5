/*
 * Detects the device's form factor and operating system, computing each once and caching it in a
 * nullable field. Large screens count as Desktop. ChromeOS is told apart from Android by a system
 * feature or by the device name.
 */
using System;
using Android.Content;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Platform;

namespace XCalendarApp.Common.Droid.Platform
{
    public class XDeviceInfo : IXDeviceInfo
    {
        private FormFactorType? formFactor;
        private OSType? osType;

        public FormFactorType FormFactor
        {
            get
            {
                try
                {
                    if (!formFactor.HasValue)
                    {
                        // Masking keeps the size bits: Large and XLarge give Desktop, while Small,
                        // Normal and Undefined give Phone.
                        if ((Android.App.Application.Context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge)
                        {
                            formFactor = FormFactorType.Desktop;
                        }
                        else
                        {
                            formFactor = FormFactorType.Phone;
                        }
                    }

                    return formFactor.Value;
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedError(ex);
                    // On failure Phone is returned but not cached, so the next read tries again.
                    return FormFactorType.Phone;
                }
            }
        }
        public OSType GetOSType()
        {
            if (!osType.HasValue)
            {
                // Set before the checks, so an exception still leaves Android cached as the
                // answer.
                osType = OSType.Android;
                try
                {
                    // Either this system feature or a device name ending in '_cheets' or starting
                    // with 'cheets_' marks ChromeOS.
                    if (Android.App.Application.Context.PackageManager.HasSystemFeature("org.chromium.arc.device_management"))
                    {
                        osType = OSType.ChromeOS;
                    }
                    else if (Android.OS.Build.Device.EndsWith("_cheets") || Android.OS.Build.Device.StartsWith("cheets_"))
                    {
                        osType = OSType.ChromeOS;
                    }
                }
                catch (Exception)
                {
                }
            }

            return osType.Value;
        }
    }
}
