using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.ExpandedData;


namespace XCalendarApp.Model;


/// <summary>
/// Registers the model layer; IModel is resolved as a singleton alongside the settings and
/// Categories it depends on.
/// </summary>
public static class Ext {
    public static IServiceCollection AddModels(this IServiceCollection services) {
        services.AddPrideTiaModel();
        // The query handlers filter with the model's view settings, which the filter dialog changes.
        services.AddSingleton<ViewSettings>(sp => sp.GetRequiredService<IModel>().ViewSettings);
        services.AddSingleton<FavoriteEmojiSettings>();
        services.AddSingleton<Categories>();
        services.AddSingleton<IModel, Model>();
        return services;
    }
}
