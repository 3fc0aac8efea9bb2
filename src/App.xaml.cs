/*
 * Gives each new window an AppShell and, on start, awaits AuthService.EnsureRegisteredAsync before
 * setting up push notifications with ApiService, which happens only while AppSettings.NotifyByPush
 * is on.
 */
using VellaTo.Mobile.Services;

namespace VellaTo.Mobile;

public partial class App : Application
{
    private readonly AuthService _auth;
    private readonly ApiService _api;

    public App(AuthService auth, ApiService api)
    {
        InitializeComponent();
        _auth = auth;
        _api = api;
    }

    public static void LogLine(string line) => Console.WriteLine($"[VellaTo] {line}");

    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());

    protected override async void OnStart()
    {
        base.OnStart();
        await _auth.EnsureRegisteredAsync();
        if (AppSettings.NotifyByPush)
            await PushNotificationHandler.InitializeAsync(_api);
    }
}
