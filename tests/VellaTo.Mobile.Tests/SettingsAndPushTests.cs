/*
 * Checks the Settings page and push handling against the shared app. At start the Firebase token
 * is posted for the seeker. The switch holds the token back while off and sends it when turned on.
 * The site and privacy links open, and the version shows. A renewed token is stored, sent and
 * logged, and incoming messages become notifications that open MainActivity.
 */
using AndroidX.Core.App;
using Notification = Android.App.Notification;
using Firebase.Messaging;
using Microsoft.Maui;
using VellaTo.Mobile.Platforms.Android.Services;
using VellaTo.Mobile.Services;
using VellaTo.Mobile.Views;
using static VellaTo.Mobile.Tests.AppFixture;

namespace VellaTo.Mobile.Tests;

[Collection("app")]
public class SettingsAndPushTests(AppFixture app)
{
    private static async Task<SettingsPage> OpenSettingsAsync()
    {
        await Shell.Current.GoToAsync("//settings");
        return (SettingsPage)Shell.Current.CurrentPage;
    }

    [Fact]
    public async Task Start_sends_the_Firebase_token_for_the_seeker()
    {
        // Clearing the auth forces a fresh registration, so the token must arrive under the newly
        // issued seeker id.
        AppSettings.ClearAuth();
        AppSettings.NotifyByPush = true;

        app.StartApp();

        // Waits until the board holds, for the current seeker, the same token the app stored.
        await Until(() => app.Board.PushTokens.TryGetValue(AppSettings.SeekerId, out var token)
                          && token == AppSettings.PushToken && token.Length > 100);
    }

    [Fact]
    public async Task The_switch_keeps_the_token_back_while_off_and_sends_it_as_it_is_turned_on()
    {
        await app.StartHomeAsync();
        var toggle = Find<Switch>(await OpenSettingsAsync());
        // Turning the switch off updates the setting at once.
        toggle.IsToggled = false;
        Assert.False(AppSettings.NotifyByPush);

        app.Board.PushTokens.Clear();
        await app.StartHomeAsync();
        // The absence of a post cannot be polled for, so the test waits a fixed 300 ms before
        // checking that nothing arrived.
        await Task.Delay(300);
        Assert.Empty(app.Board.PushTokens);

        toggle = Find<Switch>(await OpenSettingsAsync());
        // The off state survives the restart.
        Assert.False(toggle.IsToggled);
        toggle.IsToggled = true;

        Assert.True(AppSettings.NotifyByPush);
        await Until(() => app.Board.PushTokens.GetValueOrDefault(AppSettings.SeekerId) == AppSettings.PushToken);
    }

    [Fact]
    public async Task The_links_open_the_site_and_its_privacy_page_and_the_version_shows()
    {
        await app.StartHomeAsync();
        var page = await OpenSettingsAsync();
        // The site address is the API base URL's scheme, host and port.
        var site = new Uri(AppSettings.ApiBaseUrl).GetLeftPart(UriPartial.Authority);

        Find<Button>(page, b => b.Text == "Visit VellaTo.com").Command.Execute(null);
        await Until(() => DeviceServices.Opened.LastOrDefault() == new Uri(site));
        Find<Button>(page, b => b.Text == "Privacy Policy").Command.Execute(null);
        await Until(() => DeviceServices.Opened.LastOrDefault() == new Uri(site + "/privacy"));
        // Find throws when no label has this text, so this line is the version check.
        Find<Label>(page, l => l.Text == "Version 1.0.0");
    }

    [Fact]
    public async Task A_new_Firebase_token_is_saved_sent_and_logged()
    {
        await app.StartHomeAsync();
        var console = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured to look for the log line. Console.Out is process-wide, so it
        // is restored in finally.
        Console.SetOut(console);
        try
        {
            // The service is called directly, as Firebase does when it issues a new token.
            new VellaToFcmService().OnNewToken("renewed-token-0123456789-abcdefghij");

            await Until(() => app.Board.PushTokens.GetValueOrDefault(AppSettings.SeekerId) == "renewed-token-0123456789-abcdefghij");
            Assert.Equal("renewed-token-0123456789-abcdefghij", AppSettings.PushToken);
            await Until(() => console.ToString().Contains("[VellaTo] ApiService.UpdatePushTokenAsync COMPLETED SUCCESSFULLY!"));
        }
        finally
        {
            Console.SetOut(stdout);
        }
    }

    [Fact]
    public void A_message_posts_a_notification_that_opens_the_app()
    {
        var service = new VellaToFcmService();
        Notification Post(RemoteMessage message)
        {
            service.OnMessageReceived(message);
            // Reads back the notification the service posted under id 1001.
            return NotificationManagerCompat.Shade[1001];
        }

        // The notification payload's title and body win over the data's "title".
        var fromNotification = Post(new RemoteMessage(new Dictionary<string, string> { ["title"] = "data" },
            new RemoteMessage.Notification("New vacancy", "Web Designer at Tobago House of Assembly")));
        Assert.Equal(("New vacancy", "Web Designer at Tobago House of Assembly"), (fromNotification.Title, fromNotification.Text));
        Assert.Equal(typeof(MainActivity), fromNotification.ContentIntent!.Intent.ComponentType);

        // A message with data only takes its title and body from the data.
        var fromData = Post(new RemoteMessage(new Dictionary<string, string> { ["title"] = "Closing soon", ["body"] = "2 days left" }));
        Assert.Equal(("Closing soon", "2 days left"), (fromData.Title, fromData.Text));

        // With neither payload, the title falls back to "VellaTo" and the text is empty.
        var bare = Post(new RemoteMessage(new Dictionary<string, string>()));
        Assert.Equal(("VellaTo", ""), (bare.Title, bare.Text));
    }
}
