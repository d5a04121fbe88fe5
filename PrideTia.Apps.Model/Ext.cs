/*
 * Registers the model layer's services for dependency injection, which here means only
 * DebugSettings, as a singleton shared by every consumer.
 */
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.Model;

public static class Ext
{
  public static IServiceCollection AddPrideTiaModel(this IServiceCollection services)
  {
    services.AddSingleton<DebugSettings>();
    return services;
  }
}
