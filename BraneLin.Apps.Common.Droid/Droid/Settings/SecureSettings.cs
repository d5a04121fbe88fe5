/*
 * Keeps values in MAUI SecureStorage and falls back to the plain app settings when secure storage
 * throws. Each failure goes to the global exception handler before the fallback runs.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Droid.Settings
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
				return await Microsoft.Maui.Storage.SecureStorage.GetAsync(key);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "Error in SecureStorage Get");
				// The string-typed null picks the string overload, so a missing key yields null.
				return _appSettings.GetSetting(key, (string)null); // fallback on normal app settings
			}
		}

		public async Task Set(string key, string value)
		{
			try
			{
				await Microsoft.Maui.Storage.SecureStorage.SetAsync(key, value);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "Error in SecureStorage Get");
				_appSettings.SetSetting(key, value); // fallback on normal app settings
			}
		}

		public Task Remove(string key)
		{
			try
			{
				Microsoft.Maui.Storage.SecureStorage.Remove(key);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "Error in SecureStorage Remove");
			}

			// SecureStorage.Remove is synchronous, so an already completed task is returned. A
			// failure is only reported, not rethrown.
			return Task.CompletedTask;
		}
	}
}
