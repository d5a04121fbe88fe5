/*
 * Registers the application-control layer in a dependency-injection container. It adds the debug
 * settings, lets each calendar provider register its own services, adds the application's managers
 * and helpers as singletons, and maps each appointment, settings and account command to its
 * mediator handler. It returns the same collection so calls can be chained.
 */
using BraneLin.Apps.Common.Mediator;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.ApplicationControl.BackgroundTasks;
using XCalendarApp.ApplicationControl.Commands.Accounts;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.ApplicationControl.Commands.Settings;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.CalDavProvider;
using XCalendarApp.ExchangeProvider;
using XCalendarApp.FacebookProvider;
using XCalendarApp.GoogleProvider;
using XCalendarApp.MicrosoftGraphProvider;
using XCalendarApp.MicrosoftProvider;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider;
using XCalendarApp.WebCalProvider;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl;

public static class Ext
{
	public static IServiceCollection AddApplicationControl(this IServiceCollection services)
	{
		services.AddSingleton<DebugSettings>();
		// Each provider adds its own registrations through its extension method; this method only
		// calls them in turn.
		services.AddProviderBase();
		services.AddCalDavProviders();
		services.AddExchangeProvider();
		services.AddFacebookProvider();
		services.AddGoogleProvider();
		services.AddMicrosoftGraphProvider();
		services.AddMicrosoftProvider();
		services.AddWebCalProvider();
		services.AddTaskAppProvider();

		// Registered as singletons: each service is created once per container and shared by every
		// consumer.
		services.AddSingleton<CalendarApplicationStarter>();
		services.AddSingleton<ScheduleManager>();
		services.AddSingleton<SyncManager>();
		services.AddSingleton<BadgeManager>();
		services.AddSingleton<AccountFactory>();
		// IAccountFactory resolves to the same AccountFactory instance registered above, so both
		// types share one object. The null-forgiving operator relies on that registration being
		// present.
		services.AddSingleton<IAccountFactory>(sp => sp.GetService<AccountFactory>()!);
		services.AddSingleton<BackgroundSyncTaskScheduler>();
		services.AddSingleton<AppointmentHelper>();
		services.AddSingleton<AppointmentDataHelper>();

		// Commands
		services.AddRequestHandler<SaveAppointmentCommand, UniqueModelID, SaveAppointmentCommandHandler>();
		services.AddRequestHandler<SaveDuplicateAppointmentCommand, SaveDuplicateAppointmentCommandHandler>();
		services.AddRequestHandler<MoveAppointmentCommand, MoveAppointmentCommandHandler>();
		services.AddRequestHandler<DeleteAppointmentCommand, DeleteAppointmentCommandHandler>();
		services.AddRequestHandler<SetAppointmentReplyStatusCommand, SetAppointmentReplyStatusCommandHandler>();
		services.AddRequestHandler<SetAppointmentHistoryCommand, SetAppointmentHistoryCommandHandler>();
		// Settings and account-removal handlers are registered through the async variant.
		// AddNewAccountCommand further down uses the synchronous one.
		services.AddRequestHandlerAsync<SetBirthdayColorCommand, SetBirthdayColorCommandHandler>();
		services.AddRequestHandlerAsync<SetSyncBirthdaysCommand, SetSyncBirthdaysCommandHandler>();
		services.AddRequestHandlerAsync<SetBirthdayHideOnWidgetCommand, SetBirthdayHideOnWidgetCommandHandler>();
		services.AddRequestHandlerAsync<SetCalendarHideOnWidgetCommand, SetCalendarHideOnWidgetCommandHandler>();
		services.AddRequestHandlerAsync<SetCalendarCategoryIDCommand, SetCalendarCategoryIDCommandHandler>();
		services.AddRequestHandlerAsync<SetCalendarDisplayCommand, SetCalendarDisplayCommandHandler>();
		services.AddRequestHandlerAsync<RemoveAccountCommand, RemoveAccountCommandHandler>();
		services.AddRequestHandler<AddNewAccountCommand, AddNewAccountCommandHandler>();

		return services;
	}
}
