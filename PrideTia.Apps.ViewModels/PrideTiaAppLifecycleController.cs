/*
 * Drives application startup in two phases. OnStartup is called first and guarded by a lock; it
 * builds the dependency container from hooks that platform subclasses supply, then initializes
 * theme, colors, the main-thread service and, outside widget mode, the GUI application.
 * AfterShowMain is called once the main view is visible; it loads accounts and releases the
 * semaphore that OpenStartupIntentAfterStartup waits on. It then starts license and analytics work
 * in the background and shows startup dialogs one after another. Later AfterShowMain calls and
 * deferred intents only route app-scheme URIs such as OAuth redirects.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Threading;
using BraneLin.Licenses;
using BraneLin.Licenses.Config;
using BraneLin.RemoteConfig;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs.License;
using PrideTia.Apps.ViewModels.Dialogs.Messages;
using PrideTia.Apps.ViewModels.Dialogs.Startup;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels.Settings;
using PrideTia.Licenses;
using Microsoft.Extensions.DependencyInjection;

namespace PrideTia.Apps.ViewModels
{
	public abstract class PrideTiaAppLifecycleController
	{
		public static PrideTiaAppLifecycleController? Instance { get; set; }
		protected INavigationManager _navigationManager { get { return XDependencyService.Get<INavigationManager>(); } }
		protected IXAlertService _alert { get { return XDependencyService.Get<IXAlertService>(); } }
		protected IMediator _mediator { get { return XDependencyService.Get<IMediator>(); } }
		protected IApplicationInfo _applicationInfo { get { return XDependencyService.Get<IApplicationInfo>(); } }
		private TimeoutLogger? _launchMessages;
		private bool _onStartupDone;
		private bool _afterShowMainDone;
		/// <summary>
		/// Set once by the constructor; when true, OnStartup registers only the core,
		/// platform-common and error-handling services and skips GUI initialization.
		/// </summary>
		private bool _isReadWidget;

		public PrideTiaAppLifecycleController(bool isReadWidget)
		{
			_isReadWidget = isReadWidget;
		}

		public void OnStartup(string startupSource)
		{
			// Built before taking the lock so the logged flag shows the state this call saw on
			// entry.
			string msg = $"OnStartup from {startupSource}, startup done={_onStartupDone}";

			lock (_startupLock)
			{
				// Configuration repeats until one call completes it; an exception inside the try
				// below leaves the flag false, so a later call runs every registration again and
				// builds the container again.
				if (!_onStartupDone)
				{
					FixDivergentCultures();
					var services = new ServiceCollection();
					services.AddCommonServices(LogFileName, ApplicationInfoOptions, ApplicationGuid, OsType, AnalyticsConfigCacheDirPath);
					ConfigureCoreApplicationServices(services);
					ConfigurePlatformCommonServices(services);
					ConfigureErrorHandling(services);

					if (!_isReadWidget)
					{
						ConfigureApplicationMessages(services);
						ConfigureApplicationServices(services);
						ConfigurePlatformApplicationServices(services);
						ConfigurePrideTiaViewModels(services);
					}

					// Build comes after every registration, so each Configure hook must have added
					// its services before this point.
					XDependencyService.Build(services);

					try
					{
						_launchMessages = new TimeoutLogger();
						_launchMessages.AddMessage("Start launch");
						InitializeApplicationTheme();
						InitColors();
						XDependencyService.Get<IMainThread>(); // Initialisiert GuiDispatcher, muss im Gui Starup später init werden
						_launchMessages.AddMessage("InitGuiDispatcher");

						if (!_isReadWidget)
						{
							InitGuiApplication(_launchMessages);
							_launchMessages.AddMessage("CalendarApplication.Init");
						}

						Logger.LogInfo(Module.Startup, "Application start");
						_onStartupDone = true;
					}
					catch (Exception e)
					{
						GlobalExceptionHandler.HandleUnexpectedErrorFatal(e, "OnStartup");
					}
				}
			}
			// Checked on every call, including ones that skipped configuration, so callers never
			// continue without a container.
			if (!XDependencyService.IsInitialized)
			{
				throw new Exception("No DI available");
			}

			Logger.LogDebug(Module.Startup, msg);
		}

		/// <summary>
		/// Any culture whose name ends in "-SA", for example "ar-SA", is replaced by the invariant
		/// culture, both for the current thread and as the default for new threads.
		/// </summary>
		private void FixDivergentCultures()
		{
			// fix for parsing issue
			if (System.Globalization.CultureInfo.CurrentCulture.Name.EndsWith("-SA"))
			{
				System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
				System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			}
		}

		private void ConfigurePrideTiaViewModels(IServiceCollection services)
		{
			services.AddPrideTiaViewModels();
		}

		protected virtual void ConfigureApplicationMessages(IServiceCollection serviceCollection)
		{
		}

		protected virtual void InitializeApplicationTheme()
		{
		}

		protected virtual void InitColors()
		{
		}

		protected abstract void ConfigureCoreApplicationServices(IServiceCollection services);

		protected abstract void ConfigurePlatformCommonServices(IServiceCollection services);

		protected abstract void ConfigureApplicationServices(IServiceCollection services);

		protected abstract void ConfigurePlatformApplicationServices(IServiceCollection services);

		protected abstract void ConfigureErrorHandling(IServiceCollection serviceCollection);

		protected abstract void InitGuiApplication(TimeoutLogger launchMessages);

		protected abstract ApplicationInfoOptions ApplicationInfoOptions { get; }
		protected abstract string LogFileName { get; }
		protected abstract Guid ApplicationGuid { get; }
		protected abstract OSType OsType { get; }
		protected abstract string AnalyticsConfigCacheDirPath { get; }
		protected abstract Task CheckFirstStartupDialog();
		protected abstract Task CheckNoAccountsDialog();
		protected abstract Task CheckDeprecatedMSAccounts();

		/// <summary>
		/// Starts at zero, so WaitForStartupFinished blocks until the first AfterShowMain has
		/// loaded accounts and released it.
		/// </summary>
		private SemaphoreSlim startupFinsihed = new SemaphoreSlim(0);
		private object _startupLock = new object();

		/// <summary>
		/// Takes the single permit and gives it straight back, so once it has been released every
		/// waiter, present or later, passes through in turn.
		/// </summary>
		private async Task WaitForStartupFinished()
		{
			await startupFinsihed.WaitAsync();
			startupFinsihed.Release();
		}

		public async Task AfterShowMain(Uri? xUri)
		{
			Logger.LogDebug(Module.Startup, "AfterShowMain()");

			// The flag is set before the first await, so a second call arriving while accounts are
			// loading takes the else branch and only handles its URI.
			if (!_afterShowMainDone)
			{
				_afterShowMainDone = true;

				// Relies on OnStartup having created _launchMessages; the null-forgiving operator
				// suppresses the compiler check.
				await LoadAccounts(_launchMessages!);

				startupFinsihed.Release();

				// Fire-and-forget, so the dialogs below do not wait for the license or analytics
				// work.
				ThreadHelper.RunInBackgroundNoWait(() => { AfterShowMainBackgroundLowPrio(_launchMessages!); }, "AfterShowMain");

				ShowStartupDialogs(xUri);
			}
			else
			{
				OpenStartupIntent(xUri);
			}
		}

		public virtual Task LoadAccounts(TimeoutLogger launchMessages)
		{
			return Task.CompletedTask;
		}

		public virtual Task ActivateApp()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// async void, so callers cannot await it; every exception is caught here and passed to the
		/// global handler.
		/// </summary>
		protected virtual async void AfterShowMainBackgroundLowPrio(TimeoutLogger launchMessages)
		{
			try
			{
				var premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
				// Subscribes before premiumLicenseService.OnStartup runs, so a grant raised during
				// that call still shows the message.
				premiumLicenseService.PremiumLicenseGranted += this.AppLifecycleController_PremiumLicenseGranted;
				var licenseConfig = XDependencyService.Get<IRemoteConfig<LicenseConfig>>();
				await licenseConfig.CheckConfig();
				await premiumLicenseService.OnStartup();

				var device = XDependencyService.Get<IDeviceInfo>();
				OSType osType = device.GetOSType();
				XDependencyService.Get<IAppAnalytics>().TrackEvent("Application", "ApplicationStart", $"{osType}");
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "AfterShowMainBackgroundLowPrio");
			}
		}

		private async void AppLifecycleController_PremiumLicenseGranted(object? sender, EventArgs e)
		{
			try
			{
				// Waits 500 ms before opening the granted-license message; failures go to the
				// global handler because this async void handler cannot be awaited.
				await Task.Delay(500);
				var vm = new PremiumLicenseGrantedMessageVM();
				_navigationManager.Show(vm);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "AppLifecycleController_PremiumLicenseGranted");
			}
		}

		public virtual void RegisterDevice()
		{
		}

		private async void ShowStartupDialogs(Uri? uri)
		{
			try
			{
				// A URI that OpenStartupIntent reports as handled suppresses all startup dialogs
				// for this launch.
				if (this.OpenStartupIntent(uri))
				{
					return;
				}

				// Each check is awaited before the next, so dialogs appear one at a time in this
				// order; an exception stops the remaining checks.
				await CheckWidgetErrorDialog();
				await CheckNewFeaturesDialog();
				await CheckFirstStartupDialog();
				await CheckAllowNotificationsDialog();
				await CheckNoAccountsDialog();
				await CheckStartupMessage();
				await CheckDeprecatedMSAccounts();
				await CheckApplicationMessages();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "ShowStartupDialogs");
			}
		}

		private async Task CheckWidgetErrorDialog()
		{
			var settings = WidgetErrorSettings.Instance;
			var error = settings.WidgetError;
			if (!string.IsNullOrEmpty(error))
			{
				var vm = new WidgetErrorDialogVM(error);
				await _navigationManager.ShowAndWait(vm);
				// Cleared only after the dialog closes, so the error is shown once; if showing it
				// throws, the stored text remains for the next start.
				settings.WidgetError = "";
			}
		}

		private async Task CheckNewFeaturesDialog()
		{
			var newFeatureSettings = XDependencyService.Get<INewFeatureSettings>();
			if (newFeatureSettings.LastShownAppRelease != newFeatureSettings.CurrentAppRelease)
			{
				var showNewFeaturesEvent = new NewFeaturesDialogVM();
				await _navigationManager.ShowAndWait(showNewFeaturesEvent);
			}

			// Recorded whether or not the dialog appeared, so it shows at most once per release
			// value.
			newFeatureSettings.LastShownAppRelease = newFeatureSettings.CurrentAppRelease;
		}

		protected virtual Task CheckAllowNotificationsDialog()
		{
			return Task.CompletedTask;
		}

		private async Task CheckStartupMessage()
		{
			await XDependencyService.Get<IStartupMessageService>().ShowIfNecessary();
		}

		private async Task CheckApplicationMessages()
		{
			// With a start count of 1 the dialog is skipped; from the second start on it is shown.
			if (_applicationInfo.ApplicationStartCount > 1)
			{
				// User has seen this message in the first session - 
				await ApplicationMessagesDialogVM.Show(false, true);
			}
		}

		public virtual bool OpenStartupIntent(Uri? uri)
		{
			if(uri != null && uri?.Scheme != null)
			{  
            	Logger.LogDebug(Module.Startup, "OpenStartupIntent: " + uri.ToString());

				// A URI matches only when its lower-cased scheme equals AppUriScheme exactly.
				if (uri.Scheme.ToLower() == _applicationInfo.AppUriScheme)
				{
					switch (uri.LocalPath)
					{
						case "/oauth2-account-redirect":
							// Account-management redirects are passed on, but the method still
							// returns false, so startup dialogs continue.
							MultiPlatformLicenseStateDialogVM.OAuthAccountManagementOpenAction?.Invoke(uri);
							break;
						case "/oauth2redirect":
							// Returns true even when no handler is attached to OnOAuthUrl.
							OnOAuthUrl?.Invoke(new OAuthUrlEventArgs(uri));
							return true;
					}
				}
			}

            return false;
        }

		public void OpenStartupIntentAfterStartup(Uri uri)
		{
			// Runs in the background and waits until the first AfterShowMain has released the
			// semaphore, then handles the URI on the GUI thread; the boolean result is discarded.
			ThreadHelper.RunInBackgroundNoWait(async () =>
			{
				await WaitForStartupFinished();
				ThreadHelper.RunAsyncOnGuiThreadNoWait(() => this.OpenStartupIntent(uri));
			}, "OpenStartupIntentAfterStartup");
		}

		/// <summary>
		/// Null until a caller assigns it; invoked only for "/oauth2redirect" paths on the app
		/// scheme.
		/// </summary>
		public System.Action<OAuthUrlEventArgs>? OnOAuthUrl;
	}
}
