/*
 * Keeps string values in Xamarin.Essentials secure storage and falls back to the plain
 * IAppSettings store whenever a secure-storage call throws. Each failure is first reported to
 * GlobalExceptionHandler. Get then reads the key from app settings, and Set writes it there. A
 * value can therefore sit in either store, so Remove clears both.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using Xamarin.Essentials;

namespace BraneLin.Apps.Common.Settings
{
    public class SecureSettings : ISecureSettings
    {
        private readonly IAppSettings _appSettings;

        public SecureSettings(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public async Task<string> Get(string key)
        {
            try
            {
                // A missing key returns null without throwing, so the app-settings copy is read
                // only when this call itself fails.
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e, $"Error in SecureStorage Get");
                // Falls back with a null default, so a key absent from both stores yields null.
                return _appSettings.GetSetting(key, (string)null);
            }
        }
        public async Task Set(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e, $"Error in SecureStorage Set");
                // The value is stored unprotected in app settings from here on.
                _appSettings.SetSetting(key, value);
            }
        }

        /// <summary>
        /// Does its work synchronously and returns an already completed task.
        /// </summary>
        public Task Remove(string key)
        {
            try
            {
                // Removes from secure storage; a copy left in app settings by the Set
                // fallback is cleared below.
                SecureStorage.Remove(key);
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e, $"Error in SecureStorage Remove");
            }
            // Runs even after a failed removal and overwrites the key with null rather than
            // deleting it.
            _appSettings.SetSetting(key, (string)null);
            return Task.CompletedTask;
        }
    }
}
