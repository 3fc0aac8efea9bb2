// Stand-in for Android.App, Android.Content and Android.OS: contexts, the app and activity
// lifecycles that Instrumentation drives as the system would, and the notification types.
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public Context() { }

        public Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// Only the notification service is offered here; any other name gives null, whereas
        /// Android returns its service for each known name.
        /// </summary>
        public Java.Lang.Object? GetSystemService(string name) =>
            name == NotificationService ? new Android.App.NotificationManager() : null;
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type) => ComponentType = type;

        /// <summary>The activity or service class the intent starts.</summary>
        public Type ComponentType { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
    }

    public class Application : Context
    {
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        protected internal virtual void OnCreate(Bundle? savedInstanceState) { }
    }

    public class Service : Context { }

    /// <summary>What the system calls on an app's classes when it starts them.</summary>
    public class Instrumentation
    {
        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.OnCreate(icicle);
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel(string id, string? name, NotificationImportance importance) : Java.Lang.Object
    {
        public string Id { get; } = id;
        public string? Name { get; } = name;
        public NotificationImportance Importance { get; } = importance;
    }

    public class NotificationManager : Java.Lang.Object
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, NotificationChannel> Channels = new();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
    }

    public class Notification : Java.Lang.Object
    {
        public string? Title { get; init; }
        public string? Text { get; init; }
        public int SmallIcon { get; init; }
        public bool AutoCancel { get; init; }
        public PendingIntent? ContentIntent { get; init; }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x04000000, UpdateCurrent = 0x08000000, OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// The context and requestCode are ignored and each call makes a new PendingIntent, whereas
        /// Android matches an existing one by intent and request code and can return it.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new(intent, flags);
    }
}
