/*
 * Registers the Android alert service and text-input dialog as singletons, returning the same
 * collection so registration calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.Native.Droid
{
    public static class Ext
    {
        public static IServiceCollection AddPrideTiaDroidGui(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IXAlertService, AlertService>();
            serviceCollection.AddSingleton<ITextInputDialog, TextInputDialog>();
            return serviceCollection;
        }
    }
}
