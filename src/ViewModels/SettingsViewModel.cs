/*
 * Exposes the push notification switch, stored in AppSettings.NotifyByPush, along with the app
 * version and links to the website and its privacy page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VellaTo.Mobile.Services;

namespace VellaTo.Mobile.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    private readonly ApiService _api;

    public SettingsViewModel(ApiService api) => _api = api;

    public bool NotificationsEnabled
    {
        get => AppSettings.NotifyByPush;
        set
        {
            // Returning on an unchanged value means a binding writing the same value back neither
            // raises PropertyChanged again nor starts push setup twice.
            if (value == AppSettings.NotifyByPush)
                return;
            AppSettings.NotifyByPush = value;
            OnPropertyChanged();
            // Turned on: the push token goes to the API now, not at the next start.
            if (value)
                _ = PushNotificationHandler.InitializeAsync(_api);
        }
    }

    public string AppVersion => AppInfo.VersionString;

    [RelayCommand]
    private Task OpenWebsiteAsync() => Launcher.OpenAsync(AppSettings.SiteUrl);

    [RelayCommand]
    private Task OpenPrivacyPolicyAsync() => Launcher.OpenAsync($"{AppSettings.SiteUrl}/privacy");
}
