/*
 * Builds the MauiApp through dependency injection and keeps its service provider in Services for
 * classes that Android creates itself. The HTTP client, API and auth services, the home and
 * settings view models and their pages are singletons. The detail view model and page are
 * transient, so each resolution gets a new instance.
 */
using VellaTo.Mobile.Services;
using VellaTo.Mobile.ViewModels;
using VellaTo.Mobile.Views;

namespace VellaTo.Mobile;

public static class MauiProgram
{
    /// <summary>The app's services, for the classes that Android creates itself (VellaToFcmService).</summary>
    public static IServiceProvider Services { get; private set; } = null!;

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<HttpClient>();
        builder.Services.AddSingleton<ApiService>();
        builder.Services.AddSingleton<AuthService>();

        builder.Services.AddSingleton<HomeViewModel>();
        builder.Services.AddSingleton<SettingsViewModel>();
        builder.Services.AddTransient<VacancyDetailViewModel>();

        builder.Services.AddSingleton<HomePage>();
        builder.Services.AddSingleton<SettingsPage>();
        builder.Services.AddTransient<VacancyDetailPage>();

        var app = builder.Build();
        // Services stays null until CreateMauiApp has run, so code that reads it earlier gets
        // null.
        Services = app.Services;
        return app;
    }
}
