using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VellaTo.Mobile.Services;

public class ApiService
{
    private readonly HttpClient _http;

    public ApiService(HttpClient http)
    {
        _http = http;
        _http.BaseAddress = new Uri(AppSettings.ApiBaseUrl.TrimEnd('/') + "/");
    }

    private void SetAuth()
    {
        if (AppSettings.IsTokenValid)
            _http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", AppSettings.AuthToken);
    }

    public async Task<DeviceRegistrationResponse?> RegisterDeviceAsync(string deviceId)
    {
        var response = await _http.PostAsJsonAsync("app/register-device",
            new { deviceId });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<DeviceRegistrationResponse>(JsonOptions);
    }

    public async Task UpdatePushTokenAsync(string token)
    {
        SetAuth();
        (await _http.PostAsJsonAsync("app/push-token", new { token, platform = "android" })).EnsureSuccessStatusCode();
    }

    public async Task<VacancyListResult> GetVacanciesAsync(string? search = null,
        string? categorySlug = null, string sort = "latest", int page = 1, int pageSize = 20)
    {
        var url = $"vacancies?page={page}&pageSize={pageSize}&sort={sort}";
        if (!string.IsNullOrWhiteSpace(search))   url += $"&search={Uri.EscapeDataString(search)}";
        if (!string.IsNullOrWhiteSpace(categorySlug)) url += $"&categorySlug={Uri.EscapeDataString(categorySlug)}";

        var response = await _http.GetAsync(url);
        response.EnsureSuccessStatusCode();
        var items   = await response.Content.ReadFromJsonAsync<List<VacancyListDto>>(JsonOptions) ?? [];
        var total   = 0;
        if (response.Headers.TryGetValues("X-Total-Count", out var vals))
            int.TryParse(vals.FirstOrDefault(), out total);

        return new VacancyListResult { Vacancies = items, TotalCount = total };
    }

    public async Task<VacancyDetailDto?> GetVacancyAsync(int id)
    {
        return await _http.GetFromJsonAsync<VacancyDetailDto>($"vacancies/{id}", JsonOptions);
    }

    public async Task<List<CategoryDto>> GetCategoriesAsync()
    {
        return await _http.GetFromJsonAsync<List<CategoryDto>>("categories", JsonOptions) ?? [];
    }

    public async Task<List<VacancyListDto>> GetSavedVacanciesAsync()
    {
        SetAuth();
        return await _http.GetFromJsonAsync<List<VacancyListDto>>("app/saved", JsonOptions) ?? [];
    }

    public async Task SaveVacancyAsync(int vacancyId)
    {
        SetAuth();
        (await _http.PostAsync($"vacancies/{vacancyId}/save", null)).EnsureSuccessStatusCode();
    }

    public async Task UnsaveVacancyAsync(int vacancyId)
    {
        SetAuth();
        (await _http.DeleteAsync($"vacancies/{vacancyId}/save")).EnsureSuccessStatusCode();
    }

    public async Task<AdBannerDto?> GetActiveAdBannerAsync()
    {
        try
        {
            return await _http.GetFromJsonAsync<AdBannerDto>("ads/active", JsonOptions);
        }
        catch
        {
            return null;
        }
    }

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };
}

public class DeviceRegistrationResponse
{
    public string Token { get; set; } = string.Empty;
    public DateTime Expiry { get; set; }
    public int SeekerId { get; set; }
}

public class VacancyListResult
{
    public List<VacancyListDto> Vacancies { get; set; } = [];
    public int TotalCount { get; set; }
}

public class VacancyListDto
{
    public int Id { get; set; }
    public string Slug { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? CompanyName { get; set; }
    public string? Logo { get; set; }
    public string? Location { get; set; }
    public string? WorkType { get; set; }
    public string? EmploymentType { get; set; }
    public decimal? SalaryMin { get; set; }
    public DateTime? ClosingDate { get; set; }
}

public class VacancyDetailDto
{
    public int Id { get; set; }
    public string Slug { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Organization { get; set; }
    public string? Location { get; set; }
    public string? CategoryName { get; set; }
    public string? SalaryRange { get; set; }
    public int ViewCount { get; set; }
    public DateTime? ClosingDate { get; set; }
    public string? Description { get; set; }
    public string? Requirements { get; set; }
    public string? EmployerName { get; set; }
    public string? PdfUrl { get; set; }
}

public class CategoryDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
}

public class AdBannerDto
{
    public int Id { get; set; }
    public string MediaType { get; set; } = "image";
    public string ImageUrl { get; set; } = string.Empty;
    public string? YoutubeVideoId { get; set; }
    public string? LinkUrl { get; set; }
    public string? AltText { get; set; }
    public bool Autoplay { get; set; } = true;
    public bool LoopVideo { get; set; } = true;
    public bool IsActive { get; set; }
    public DateTime CreatedAt { get; set; }
}
