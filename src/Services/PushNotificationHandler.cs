using Android.Gms.Tasks;
using Firebase.Messaging;

namespace VellaTo.Mobile.Services;

public static class PushNotificationHandler
{
    public static async Task InitializeAsync(ApiService api)
    {
        // Firebase FCM — get token from Firebase SDK
        try
        {
            var token = await GetFcmTokenAsync();
            if (!string.IsNullOrWhiteSpace(token))
            {
                AppSettings.PushToken = token;
                await api.UpdatePushTokenAsync(token);
            }
        }
        catch { /* Firebase not configured yet — token remains empty */ }
    }

    private static async Task<string?> GetFcmTokenAsync()
    {
        try
        {
            var tcs = new TaskCompletionSource<string?>();
            FirebaseMessaging.Instance.GetToken()
                .AddOnCompleteListener(new TokenCompleteListener(tcs));

            var delayTask = Task.Delay(TimeSpan.FromSeconds(3));
            var firstDone = await Task.WhenAny(tcs.Task, delayTask);
            return firstDone == tcs.Task ? await tcs.Task : null;
        }
        catch { return null; }
    }

    private class TokenCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        private readonly TaskCompletionSource<string?> _tcs;
        public TokenCompleteListener(TaskCompletionSource<string?> tcs) => _tcs = tcs;

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful && task.Result != null)
                _tcs.TrySetResult(task.Result.ToString());
            else
                _tcs.TrySetResult(null);
        }
    }
}
