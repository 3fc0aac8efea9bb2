using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using VellaTo.Mobile.Services;

namespace VellaTo.Mobile.Platforms.Android.Services;

[Service(Exported = false)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class VellaToFcmService : FirebaseMessagingService
{
    public override async void OnNewToken(string token)
    {
        base.OnNewToken(token);
        App.LogLine($"OnNewToken called! Token received from Azure: {token[..20]}...");

        AppSettings.PushToken = token;
        App.LogLine($"Saved new FCM token to AppSettings: {token[..20]}...");

        try
        {
            var api = VellaTo.Mobile.MauiProgram.Services
                .GetService(typeof(ApiService)) as ApiService;
            App.LogLine($"Resolving ApiService from DI container: {api != null}");

            if (api != null)
            {
                App.LogLine("Calling ApiService.UpdatePushTokenAsync...");
                await api.UpdatePushTokenAsync(token);
                App.LogLine("ApiService.UpdatePushTokenAsync COMPLETED SUCCESSFULLY!");
            }
        }
        catch (Exception ex)
        {
            App.LogLine($"FAILED to register new token inside OnNewToken: {ex.Message}");
        }
    }

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);

        var title = message.GetNotification()?.Title
                    ?? (message.Data.TryGetValue("title", out var dataTitle) ? dataTitle : null)
                    ?? "VellaTo";
        var body = message.GetNotification()?.Body
                   ?? (message.Data.TryGetValue("body", out var dataBody) ? dataBody : null)
                   ?? "";

        ShowNotification(title, body);
    }

    private void ShowNotification(string? title, string body)
    {
        const string channelId = "vellato_main";

        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            var channel = new NotificationChannel(
                channelId, "VellaTo",
                NotificationImportance.Default);
            var mgr = (NotificationManager?)GetSystemService(NotificationService);
            mgr?.CreateNotificationChannel(channel);
        }

        var intent = new Intent(this, typeof(MainActivity));
        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
        var pendingIntent = PendingIntent.GetActivity(this, 0, intent,
            PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

        var notification = new NotificationCompat.Builder(this, channelId)
            .SetContentTitle(title)
            .SetContentText(body)
            .SetSmallIcon(Resource.Drawable.ic_launcher_foreground)
            .SetAutoCancel(true)
            .SetContentIntent(pendingIntent)
            .Build();

        var nm = NotificationManagerCompat.From(this);
        nm.Notify(1001, notification);
    }
}
