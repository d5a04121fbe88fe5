/*
 * Downloads a message list from the configured URL and shows at most one of them in a dialog.
 * ShowIfNecessary asks GetStartupMessage for a message. GetStartupMessage picks the first active
 * entry for the UI language or the wildcard language. It drops that entry when its Id equals the
 * one saved in app settings, unless ShowAlways is set. Any failure is reported and yields no
 * dialog.
 */
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Settings;
using BraneLin.StartupMessage.Dto;
using BraneLin.StartupMessage.Options;
using PrideTia.Apps.ViewModels.Dialogs.Startup;
using PrideTia.Apps.ViewModels.Interfaces;

namespace BraneLin.StartupMessage;

internal class MessageViewModel
{
    public string? Id { get; set; }
    public string? Title { get; set; }
    public string? MessageText { get; set; }
    public string? ActionText { get; set; }
    public string? ActionLink { get; set; }
}

public class StartupMessageService(StartupMessageOptions startupMessageOptions,
    IAppSettings appSettings,
    IXAlertService alertService,
    IAppLauncher appLauncher,
    IAppAnalytics appAnalytics,
    ILocalizer localizer,
    IExceptionHandler exceptionHandler,
    SingleWebRequest singleWebRequest) : PrideTia.Apps.ViewModels.Dialogs.Startup.IStartupMessageService
{
    /// <summary>
    /// Settings key for the Id of the most recently selected message, which is compared against
    /// downloaded Ids to avoid repeats.
    /// </summary>
    private const string LastStartupMessageIdKey = "LastMessageId";

    private readonly string _configUrl = startupMessageOptions.ConfigUrl!;
    private readonly IAppSettings _settings = appSettings;
    private readonly IXAlertService _alertService = alertService;
    private readonly IAppLauncher _appLauncher = appLauncher;
    private readonly IAppAnalytics _appAnalytics = appAnalytics;
    private readonly ILocalizer _localizer = localizer;
    private readonly IExceptionHandler _exceptionHandler = exceptionHandler;
    private readonly SingleWebRequest _singleWebRequest = singleWebRequest;

    private string LastStartupMessageId
    {
        get => _settings.GetSetting(LastStartupMessageIdKey, "");
        set => _settings.SetSetting(LastStartupMessageIdKey, value);
    }

    public async Task ShowIfNecessary()
    {
        var startupMessage = await GetStartupMessage();
        if (startupMessage != null)
        {
            // Without a link, a plain info dialog is shown. With one, the alert offers the action
            // text and a localized close button, and the URL opens only when ShowAlert returns
            // true.
            if (string.IsNullOrEmpty(startupMessage.ActionLink))
            {
                await _alertService.ShowInfo(startupMessage.MessageText!, startupMessage.Title);
            }
            else
            {
                if (await _alertService.ShowAlert(startupMessage.MessageText!, startupMessage.Title, startupMessage.ActionText, _localizer.GetString("btnClose")))
                {
                    await _appLauncher.OpenUrl(startupMessage.ActionLink);
                }
            }
        }
    }

    private async Task<MessageViewModel?> GetStartupMessage()
    {
        try
        {
            using var cancellationTokenSource = new CancellationTokenSource();
            // 10000 ms is 10 seconds; the token passed to the request is cancelled after that.
            cancellationTokenSource.CancelAfter(10000);
            var decodedData = JsonTextUtility.Decode<MessagesDto>(await _singleWebRequest.Get(_configUrl, XHttpClientRequirements.Default, cancellationTokenSource.Token));

            if (decodedData == null)
            {
                return null;
            }

            // This is the two-letter UI culture code, for example "de". Matching ignores case, and
            // Language "*" matches any culture. The first active match in list order wins, so a
            // wildcard entry placed earlier hides a later language-specific one.
            var currentLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            var message = decodedData.Messages.FirstOrDefault(m => m.IsActive && (string.Equals(m.Language, currentLanguage, StringComparison.OrdinalIgnoreCase) || m.Language == "*"));
            // Example: with saved Id "a", a downloaded "a" whose ShowAlways is false gives null,
            // while "b" is returned and "b" is saved. The Id is stored before any dialog appears.
            if (message != null && (message.ShowAlways || message.Id != LastStartupMessageId))
            {
                LastStartupMessageId = message.Id!;
                return new MessageViewModel
                {
                    Id = message.Id,
                    Title = string.IsNullOrEmpty(message.Title) ? _localizer.GetString("Info") : message.Title,
                    MessageText = message.MessageText,
                    ActionText = message.ActionText,
                    ActionLink = message.ActionLink
                };
            }
        }
        catch (Exception e)
        {
            // Network, cancellation and decoding errors all end here, and the method then returns
            // null.
            _exceptionHandler.HandleUnexpectedError(e);
        }

        return null;
    }
}
