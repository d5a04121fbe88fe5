/*
 * Base class for view models. It resolves navigation, alert, mediator and localizer services from
 * the dependency container on each property access, and offers static helpers to show view models,
 * show validation errors and open URLs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Extensions;
using PrideTia.Apps.ViewModels.Interfaces;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.Launching;

namespace PrideTia.Apps.ViewModels
{
	public class VMBase : BindableBase, IVM, IDisposable
	{
		protected static INavigationManager Navigator
		{
			get { return XDependencyService.Get<INavigationManager>(); }
		}

		protected static IXAlertService Alert
		{
			get { return XDependencyService.Get<IXAlertService>(); }
		}

		protected static IMediator Mediator
		{
			get { return XDependencyService.Get<IMediator>(); }
		}

		protected static ILocalizer Localizer => XDependencyService.Get<ILocalizer>();

		protected static void Show(IVM vm)
		{
			Navigator.Show(vm);
		}

		protected static Task Show(DomainValidationException ve) => ve.Show();

		/// <summary>
		/// async void, so callers cannot await it or see failures, which go to the global exception
		/// handler instead.
		/// </summary>
		public static async void OpenUrl(string url)
		{
			try
			{
				await XDependencyService.Get<IAppLauncher>().OpenUrl(url);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex);
			}
		}

		public static void TrackEvent(string eventAction, string? eventLabel = null)
		{
		}

		#region IDisposable

		// Dispose() calls Dispose(true)
		public void Dispose()
		{
			Dispose(true);
		}

		private bool disposed;

		/// <summary>
		/// Only the first call sets the flag; repeated calls return early.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			disposed = true;
		}

		#endregion

	}
}
