// Stand-in for Firebase Cloud Messaging (Firebase.Messaging) and Google Play services' tasks
// (Android.Gms.Tasks): no Google servers here, so GetToken issues this install's token itself.
using System.Security.Cryptography;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        private Task(bool isSuccessful, Java.Lang.Object? result)
        {
            IsSuccessful = isSuccessful;
            Result = result;
        }

        public bool IsSuccessful { get; }
        public Java.Lang.Object? Result { get; }

        public static Task ForResult(Java.Lang.Object? result) => new(true, result);

        /// <summary>The task is complete when it is made, so the listener is told at once.</summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            listener.OnComplete(this);
            return this;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        // Issued once per install (here: per process), as an FCM registration token is.
        private static readonly Lazy<string> Token = new(() =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(105)).Replace('+', '-').Replace('/', '_'));

        public static FirebaseMessaging Instance { get; } = new();

        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.ForResult(new Java.Lang.String(Token.Value));
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage(IDictionary<string, string> data, RemoteMessage.Notification? notification = null)
        : Java.Lang.Object
    {
        public IDictionary<string, string> Data { get; } = data;

        public Notification? GetNotification() => notification;

        public class Notification(string? title, string? body)
        {
            public string? Title { get; } = title;
            public string? Body { get; } = body;
        }
    }
}
