// Stand-in for AndroidX.Core.App: NotificationCompat builds a notification and
// NotificationManagerCompat posts it to a shade that keeps what was posted, by id.
using System.Collections.Concurrent;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App;

public class NotificationCompat
{
    public class Builder(Context context, string channelId)
    {
        private string? _title, _text;
        private int _smallIcon;
        private bool _autoCancel;
        private PendingIntent? _contentIntent;

        public string ChannelId { get; } = channelId;

        public Builder SetContentTitle(string? title) { _title = title; return this; }
        public Builder SetContentText(string? text) { _text = text; return this; }
        public Builder SetSmallIcon(int icon) { _smallIcon = icon; return this; }
        public Builder SetAutoCancel(bool autoCancel) { _autoCancel = autoCancel; return this; }
        public Builder SetContentIntent(PendingIntent? intent) { _contentIntent = intent; return this; }

        public Notification Build() => new()
        {
            Title = _title, Text = _text, SmallIcon = _smallIcon, AutoCancel = _autoCancel, ContentIntent = _contentIntent
        };
    }
}

public class NotificationManagerCompat
{
    private static readonly ConcurrentDictionary<int, Notification> Posted = new();

    /// <summary>The notification shade: what is posted now, by id.</summary>
    public static IReadOnlyDictionary<int, Notification> Shade => Posted;

    public static NotificationManagerCompat From(Context context) => new();

    /// <summary>
    /// Posting only records the notification by id, replacing an earlier one with that id as
    /// Android does. Nothing is shown, and nothing is ever removed.
    /// </summary>
    public void Notify(int id, Notification notification) => Posted[id] = notification;
}
