// Stand-in for the VellaTo job board's REST API: the routes the app calls, under /api, answered
// from the data in data.json (closing and posting dates are days from today), with devices, saved
// vacancies and push tokens kept per seeker in memory.
using System.Collections.Concurrent;
using System.Text.Json;

namespace StubApi;

public record Category(int Id, string Name, string Slug);

public record Vacancy(int Id, string Slug, string Title, string Organization, string? Logo, string Location,
    string WorkType, string EmploymentType, int CategoryId, decimal? SalaryMin, decimal? SalaryMax,
    int PostedDaysAgo, int ClosingInDays, int ViewCount, string Description, string? Requirements, string? PdfUrl)
{
    public DateTime ClosingDate => DateTime.Today.AddDays(ClosingInDays);
}

public class AdBanner
{
    public int Id { get; set; }
    public string MediaType { get; set; } = "image";
    public string ImageUrl { get; set; } = "";
    public string? YoutubeVideoId { get; set; }
    public string? LinkUrl { get; set; }
    public string? AltText { get; set; }
    public bool Autoplay { get; set; } = true;
    public bool LoopVideo { get; set; } = true;
    public bool IsActive { get; set; }
}

public record DeviceRequest(string DeviceId);

public record PushTokenRequest(string Token, string Platform);

public class JobBoard
{
    public List<Category> Categories { get; init; } = [];
    public List<Vacancy> Vacancies { get; init; } = [];
    public List<AdBanner> Ads { get; init; } = [];

    private int _lastSeekerId;
    private readonly ConcurrentDictionary<string, int> _seekerByDevice = new();
    private readonly ConcurrentDictionary<string, int> _seekerByToken = new();
    private readonly ConcurrentDictionary<int, ConcurrentDictionary<int, byte>> _saved = new();

    /// <summary>The push token each seeker's device sent last.</summary>
    public ConcurrentDictionary<int, string> PushTokens { get; } = new();

    public static JobBoard Load(string path) =>
        JsonSerializer.Deserialize<JobBoard>(File.ReadAllText(path), JsonSerializerOptions.Web)!;

    public object Register(string deviceId)
    {
        var seekerId = _seekerByDevice.GetOrAdd(deviceId, _ => Interlocked.Increment(ref _lastSeekerId));
        var token = Guid.NewGuid().ToString("N");
        _seekerByToken[token] = seekerId;
        return new { token, expiry = DateTime.UtcNow.AddDays(30), seekerId };
    }

    public int? SeekerOf(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && _seekerByToken.TryGetValue(header[7..], out var seekerId)
            ? seekerId : null;
    }

    public ConcurrentDictionary<int, byte> SavedBy(int seekerId) => _saved.GetOrAdd(seekerId, _ => new());

    public (List<Vacancy> Page, int Total) Search(string? search, string? categorySlug, string sort, int page, int pageSize)
    {
        var category = Categories.FirstOrDefault(c => c.Slug == categorySlug);
        var found = Vacancies.Where(v =>
            (string.IsNullOrWhiteSpace(categorySlug) || v.CategoryId == category?.Id) &&
            (string.IsNullOrWhiteSpace(search) || new[] { v.Title, v.Organization, v.Location }
                .Any(field => field.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))));
        found = sort switch
        {
            "closing" => found.OrderBy(v => v.ClosingInDays).ThenBy(v => v.Title),
            "title" => found.OrderBy(v => v.Title, StringComparer.OrdinalIgnoreCase),
            _ => found.OrderBy(v => v.PostedDaysAgo).ThenByDescending(v => v.Id)
        };
        var all = found.ToList();
        return (all.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize).ToList(), all.Count);
    }

    public static object ListItem(Vacancy v) => new
    {
        v.Id, v.Slug, v.Title, CompanyName = v.Organization, v.Logo, v.Location, v.WorkType, v.EmploymentType,
        v.SalaryMin, v.ClosingDate
    };

    public object Detail(Vacancy v) => new
    {
        v.Id, v.Slug, v.Title, v.Organization, v.Location,
        CategoryName = Categories.FirstOrDefault(c => c.Id == v.CategoryId)?.Name,
        SalaryRange = v.SalaryMin is { } min ? $"TT${min:N0} - TT${v.SalaryMax:N0}" : null,
        v.ViewCount, v.ClosingDate, v.Description, v.Requirements, EmployerName = v.Organization, v.PdfUrl
    };
}

public static class JobBoardApi
{
    public static WebApplication Create(string url, JobBoard board)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var api = app.MapGroup("/api");

        api.MapPost("app/register-device", (DeviceRequest device) => Results.Ok(board.Register(device.DeviceId)));

        api.MapPost("app/push-token", (HttpRequest request, PushTokenRequest push) =>
        {
            if (board.SeekerOf(request) is not { } seekerId)
                return Results.Unauthorized();
            board.PushTokens[seekerId] = push.Token;
            return Results.NoContent();
        });

        api.MapGet("vacancies", (HttpResponse response, string? search, string? categorySlug, string? sort,
            int? page, int? pageSize) =>
        {
            var (found, total) = board.Search(search, categorySlug, sort ?? "latest", page ?? 1, pageSize ?? 20);
            response.Headers["X-Total-Count"] = total.ToString();
            return found.Select(JobBoard.ListItem);
        });

        api.MapGet("vacancies/{id:int}", (int id) =>
            board.Vacancies.Find(v => v.Id == id) is { } vacancy ? Results.Ok(board.Detail(vacancy)) : Results.NotFound());

        api.MapGet("categories", () => board.Categories);

        api.MapGet("app/saved", (HttpRequest request) =>
            board.SeekerOf(request) is { } seekerId
                ? Results.Ok(board.Vacancies.Where(v => board.SavedBy(seekerId).ContainsKey(v.Id)).Select(JobBoard.ListItem))
                : Results.Unauthorized());

        api.MapPost("vacancies/{id:int}/save", (HttpRequest request, int id) =>
        {
            if (board.SeekerOf(request) is not { } seekerId)
                return Results.Unauthorized();
            if (board.Vacancies.All(v => v.Id != id))
                return Results.NotFound();
            board.SavedBy(seekerId)[id] = 0;
            return Results.NoContent();
        });

        api.MapDelete("vacancies/{id:int}/save", (HttpRequest request, int id) =>
        {
            if (board.SeekerOf(request) is not { } seekerId)
                return Results.Unauthorized();
            board.SavedBy(seekerId).TryRemove(id, out _);
            return Results.NoContent();
        });

        api.MapGet("ads/active", () =>
            board.Ads.FirstOrDefault(a => a.IsActive) is { } ad ? Results.Ok(ad) : Results.NotFound());

        return app;
    }
}
