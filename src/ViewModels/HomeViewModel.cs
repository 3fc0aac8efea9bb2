/*
 * Backs the home list: it loads categories, the active ad banner and the vacancies that match the
 * search text, category and sort, twenty at a time. Each search, sort or category command stores
 * its choice and reloads from page one, replacing the collection. LoadMore appends the next page
 * while fewer items are shown than TotalCount. API failures are swallowed, so what is already
 * shown stays. Tapping a vacancy navigates to VacancyDetailPage with its id in the query.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VellaTo.Mobile.Services;
using VellaTo.Mobile.Views;

namespace VellaTo.Mobile.ViewModels;

public partial class HomeViewModel : ObservableObject
{
    /// <summary>
    /// The size of every request, so 45 results take three pages: 20, 20 and 5.
    /// </summary>
    private const int PageSize = 20;

    private readonly ApiService _api;
    /// <summary>
    /// The last page loaded. Each fresh load resets it to 1, and it is advanced only after a later
    /// page arrives, so a failed LoadMore asks for the same page again.
    /// </summary>
    private int _page = 1;

    public HomeViewModel(ApiService api) => _api = api;

    [ObservableProperty] private ObservableCollection<VacancyListDto> vacancies = [];
    [ObservableProperty] private List<CategoryDto> categories = [];
    [ObservableProperty] private int totalCount;
    [ObservableProperty] private string? searchText;
    [ObservableProperty] private string? selectedCategorySlug;
    [ObservableProperty] private string selectedSort = "latest";

    // Set by the RefreshView when the list is pulled; cleared here when the load ends.
    [ObservableProperty] private bool isLoading;
    [ObservableProperty] private bool isLoadingMore;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasAdBanner), nameof(HasAdBannerImage), nameof(AdBannerImageUrl),
        nameof(HasAdBannerVideo), nameof(AdBannerVideoSource))]
    private AdBannerDto? adBanner;

    public bool HasAdBanner => AdBanner != null;
    public bool HasAdBannerImage => AdBanner?.MediaType == "image";
    public string? AdBannerImageUrl => AdBanner?.ImageUrl;
    public bool HasAdBannerVideo => AdBanner?.MediaType == "youtube";

    public WebViewSource? AdBannerVideoSource
    {
        get
        {
            if (!HasAdBannerVideo)
                return null;
            var id = Uri.EscapeDataString(AdBanner!.YoutubeVideoId ?? "");
            var url = $"https://www.youtube.com/embed/{id}?playsinline=1";
            if (AdBanner.Autoplay) url += "&autoplay=1&mute=1";
            // YouTube's embed player loops a single video only when that video is also named as
            // the playlist.
            if (AdBanner.LoopVideo) url += $"&loop=1&playlist={id}";
            return new UrlWebViewSource { Url = url };
        }
    }

    [RelayCommand]
    private async Task LoadDataAsync()
    {
        try
        {
            // If this call fails, the banner is skipped as well, but the vacancy load below still
            // runs.
            Categories = await _api.GetCategoriesAsync();
            AdBanner = await _api.GetActiveAdBannerAsync();
        }
        catch (Exception) { /* offline — keep what is shown */ }
        await LoadVacanciesAsync();
    }

    private async Task LoadVacanciesAsync()
    {
        try
        {
            var result = await _api.GetVacanciesAsync(SearchText, SelectedCategorySlug, SelectedSort, 1, PageSize);
            _page = 1;
            TotalCount = result.TotalCount;
            // A new collection replaces the old one instead of being cleared and refilled, so the
            // binding sees a single property change.
            Vacancies = new ObservableCollection<VacancyListDto>(result.Vacancies);
        }
        catch (Exception) { /* offline — keep what is shown */ }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task LoadMoreAsync()
    {
        // Stops when a load is already running or all results are shown, for example 40 of 40.
        // Without the flag, repeated scroll events could request the same page twice.
        if (IsLoadingMore || Vacancies.Count >= TotalCount)
            return;

        IsLoadingMore = true;
        try
        {
            var result = await _api.GetVacanciesAsync(SearchText, SelectedCategorySlug, SelectedSort, _page + 1, PageSize);
            _page++;
            TotalCount = result.TotalCount;
            foreach (var vacancy in result.Vacancies)
                Vacancies.Add(vacancy);
        }
        catch (Exception) { /* offline — the next scroll tries again */ }
        finally
        {
            IsLoadingMore = false;
        }
    }

    [RelayCommand]
    private Task SearchAsync() => LoadVacanciesAsync();

    [RelayCommand]
    private Task ChangeSortAsync(string sort)
    {
        SelectedSort = sort;
        return LoadVacanciesAsync();
    }

    [RelayCommand]
    private Task SelectCategoryAsync(string slug)
    {
        SelectedCategorySlug = slug;
        return LoadVacanciesAsync();
    }

    [RelayCommand]
    private Task ClearFilterAsync()
    {
        SelectedCategorySlug = null;
        return LoadVacanciesAsync();
    }

    [RelayCommand]
    private async Task OpenAdBannerAsync()
    {
        if (!string.IsNullOrWhiteSpace(AdBanner?.LinkUrl))
            await Launcher.OpenAsync(AdBanner.LinkUrl);
    }

    [RelayCommand]
    private async Task SelectVacancyAsync(string slug)
    {
        // Only vacancies already in the list can be opened; an unknown slug does nothing.
        var vacancy = Vacancies.FirstOrDefault(v => v.Slug == slug);
        if (vacancy != null)
            await Shell.Current.GoToAsync($"{nameof(VacancyDetailPage)}?id={vacancy.Id}");
    }
}
