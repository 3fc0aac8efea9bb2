namespace VellaTo.Mobile.Services;

public class AuthService
{
    private readonly ApiService _api;

    public AuthService(ApiService api) => _api = api;

    public async Task EnsureRegisteredAsync()
    {
        try
        {
            if (AppSettings.IsRegistered && AppSettings.IsTokenValid)
                return;

            var deviceId = AppSettings.DeviceId;
            var result   = await _api.RegisterDeviceAsync(deviceId);
            if (result != null)
            {
                AppSettings.AuthToken  = result.Token;
                AppSettings.TokenExpiry = result.Expiry;
                AppSettings.SeekerId   = result.SeekerId;
                AppSettings.IsRegistered = true;
            }
        }
        catch { /* offline — continue as anonymous */ }
    }
}
