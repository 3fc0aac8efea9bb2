namespace VellaTo.Mobile.Services;

public static class AppSettings
{
    // Change this to the server IP when running on a device / emulator:
    // Android emulator → http://10.0.2.2:5296/api
    // Physical device   → http://YOUR_COMPUTER_IP:5296/api
    // Production        → https://yourdomain.com/appapi/api
    public const string HardcodedApiBaseUrl = "https://jobs.example/appapi/api";

    private const string KeyAuthToken    = "auth_token";
    private const string KeyTokenExpiry  = "token_expiry";
    private const string KeySeekerId     = "seeker_id";
    private const string KeyDeviceId     = "device_id";
    private const string KeyIsRegistered = "is_registered";
    private const string KeyPushToken    = "push_token";
    private const string KeyNotifyByPush = "notify_push";
    private const string KeyApiBaseUrl   = "api_base_url";

    public static string ApiBaseUrl
    {
        get => Preferences.Get(KeyApiBaseUrl, HardcodedApiBaseUrl);
        set => Preferences.Set(KeyApiBaseUrl, value);
    }

    /// <summary>The job board's web site: the scheme and host of the API.</summary>
    public static string SiteUrl => new Uri(ApiBaseUrl).GetLeftPart(UriPartial.Authority);

    public static string AuthToken
    {
        get => Preferences.Get(KeyAuthToken, string.Empty);
        set => Preferences.Set(KeyAuthToken, value);
    }

    public static DateTime TokenExpiry
    {
        get => DateTime.TryParse(Preferences.Get(KeyTokenExpiry, string.Empty), null,
                   System.Globalization.DateTimeStyles.RoundtripKind, out var d)
               ? d : DateTime.MinValue;
        set => Preferences.Set(KeyTokenExpiry, value.ToString("O"));
    }

    public static int SeekerId
    {
        get => Preferences.Get(KeySeekerId, 0);
        set => Preferences.Set(KeySeekerId, value);
    }

    public static string DeviceId
    {
        get
        {
            var id = Preferences.Get(KeyDeviceId, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = $"TV-{Guid.NewGuid():N}";
                Preferences.Set(KeyDeviceId, id);
            }
            return id;
        }
    }

    public static bool IsRegistered
    {
        get => Preferences.Get(KeyIsRegistered, false);
        set => Preferences.Set(KeyIsRegistered, value);
    }

    public static string PushToken
    {
        get => Preferences.Get(KeyPushToken, string.Empty);
        set => Preferences.Set(KeyPushToken, value);
    }

    public static bool NotifyByPush
    {
        get => Preferences.Get(KeyNotifyByPush, true);
        set => Preferences.Set(KeyNotifyByPush, value);
    }

    public static bool IsTokenValid =>
        !string.IsNullOrEmpty(AuthToken) && TokenExpiry > DateTime.UtcNow;

    public static void ClearAuth()
    {
        Preferences.Remove(KeyAuthToken);
        Preferences.Remove(KeyTokenExpiry);
        Preferences.Remove(KeySeekerId);
        Preferences.Remove(KeyIsRegistered);
    }
}
