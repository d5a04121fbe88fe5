/*
 * Registers ReviewAppSettings as a singleton in a service collection and returns that same
 * collection so registration calls can chain.
 */
#nullable enable

using System.IO.IsolatedStorage;
using PrideTia.Apps.ViewModels.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace PrideTia.Apps.ViewModels
{
	public static class Ext
	{
		public static IServiceCollection AddPrideTiaViewModels(this IServiceCollection serviceCollection)
		{
			serviceCollection.AddSingleton<ReviewAppSettings>();
			return serviceCollection;
		}
	}
}
