/*
 * Keeps a config object of type T, decoded from JSON held in app settings, and refreshes it from a
 * URL at most once per two days. Both public methods first call CheckInitialize, which decodes the
 * stored JSON (or the default JSON) once under a lock. CheckConfig then compares the stored
 * last-check time, downloads and decodes new JSON, and saves both text and object. Exceptions in
 * either step are passed to the exception handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Settings;
using BraneLin.RemoteConfig.Options;

namespace BraneLin.RemoteConfig
{
    public class RemoteConfig<T> : IRemoteConfig<T> where T : class
    {
        private readonly string _configUrl;

        private readonly string _defaultJsonValue;

        private readonly IAppSettings _settings;

        private readonly IExceptionHandler _exceptionHandler;

        private readonly SingleWebRequest _singleWebRequest;

        private readonly string _jsonValueKey;

        private readonly string _lastCheckedKey;

        /// <summary>
        /// Used when settings hold no last-check time, so the first CheckConfig fetches once now is
        /// more than two days past it.
        /// </summary>
        private static readonly DateTime defaultLastChecked = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private T _currentConfig;

        /// <summary>
        /// Set only after a decode that does not throw, so a failed load is tried again on the next
        /// call.
        /// </summary>
        private bool _initialised;

        private string ConfigJson
        {
            get => _settings.GetSetting(_jsonValueKey, _defaultJsonValue);
            // Saved under the type-derived key; a later CheckInitialize reads this instead of the
            // default JSON.
            set => _settings.SetSetting(_jsonValueKey, value);
        }

        private DateTime LastCheckTime
        {
            get => _settings.GetSetting(_lastCheckedKey, defaultLastChecked);
            set => _settings.SetSetting(_lastCheckedKey, value);
        }

        public RemoteConfig(
            RemoteConfigOptions<T> remoteConfigOptions,
            IAppSettings settings,
            IExceptionHandler exceptionHandler,

            SingleWebRequest singleWebRequest)
        {
            _configUrl = remoteConfigOptions.ConfigUrl;
            _defaultJsonValue = remoteConfigOptions.DefaultJsonValue;
            _settings = settings;
            _exceptionHandler = exceptionHandler;
            _singleWebRequest = singleWebRequest;
            _jsonValueKey = typeof(T).Name + "Json";
            _lastCheckedKey = typeof(T).Name + "LastChecked";
        }

        /// <inheritdoc />
        public T GetCurrentConfig()
        {
            // If decoding threw and the handler returned, the result is the unset field, null.
            CheckInitialize();
            return _currentConfig;
        }

        /// <inheritdoc />
        public async Task CheckConfig()
        {
            CheckInitialize();

            try
            {
                // Example: with a last check at noon on one day, a call at noon two days later is
                // not greater and skips the fetch; any later call fetches.
                if (DateTime.UtcNow > LastCheckTime.AddDays(2))
                {
                    // Stamped before the request, so a failed or timed-out download also waits
                    // another two days.
                    LastCheckTime = DateTime.UtcNow;

                    using var cts = new CancellationTokenSource();

                    // Cancels the request after 10,000 ms, that is 10 seconds.
                    cts.CancelAfter(10_000);

                    var json = await _singleWebRequest.Get(_configUrl, cancellationToken: cts.Token);

                    var obj = JsonTextUtility.Decode<T>(json);

                    // A null decode counts as failure, so the stored JSON and current object stay
                    // unchanged.
                    if (obj == null)
                    {
                        throw new Exception("Empty config result");
                    }

                    ConfigJson = json;
                    _currentConfig = obj;
                }
            }
            catch (Exception ex)
            {
                _exceptionHandler.HandleUnexpectedError(ex);
            }
        }

        private void CheckInitialize()
        {
            // Locking on this instance means concurrent first calls decode the stored JSON only
            // once.
            lock (this)
            {
                if (!_initialised)
                {
                    try
                    {
                        var json = ConfigJson;
                        _currentConfig = JsonTextUtility.Decode<T>(json);

                        _initialised = true;
                    }
                    catch (Exception ex)
                    {
                        _exceptionHandler.HandleUnexpectedError(ex);
                    }
                }
            }
        }
    }
}
