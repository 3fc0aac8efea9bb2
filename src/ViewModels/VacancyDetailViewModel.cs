/*
 * Loads one vacancy when Shell passes the id query attribute, then checks the saved list to set
 * IsSaved. The countdown and cleaned text properties are recomputed and announced whenever Vacancy
 * changes. Saving, sharing and opening the PDF each act on the loaded vacancy and do nothing while
 * none is loaded.
 */
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VellaTo.Mobile.Converters;
using VellaTo.Mobile.Services;

namespace VellaTo.Mobile.ViewModels;

/// <summary>Shell hands it the "id" of the route VacancyDetailPage?id=N.</summary>
public partial class VacancyDetailViewModel : ObservableObject, IQueryAttributable
{
    private readonly ApiService _api;

    public VacancyDetailViewModel(ApiService api) => _api = api;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CountdownText), nameof(CountdownColor), nameof(CleanDescription),
        nameof(CleanRequirements))]
    private VacancyDetailDto? vacancy;

    [ObservableProperty] private bool isLoading;
    [ObservableProperty] private bool isSaved;

    /// <summary>
    /// Each property calls Countdown on its own, and each call measures against today's date at the
    /// time of the read.
    /// </summary>
    public string CountdownText => ClosingDaysConverter.Countdown(Vacancy?.ClosingDate).Text;
    public Color CountdownColor => ClosingDaysConverter.Countdown(Vacancy?.ClosingDate).Color;
    public string CleanDescription => CleanHtml(Vacancy?.Description);
    public string CleanRequirements => CleanHtml(Vacancy?.Requirements);

    /// <summary>
    /// A missing id, or one that does not parse as an integer such as "abc", loads nothing.
    /// LoadAsync catches API errors, so none escape this async void method.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var vacancyId))
            await LoadAsync(vacancyId);
    }

    private async Task LoadAsync(int id)
    {
        IsLoading = true;
        try
        {
            Vacancy = await _api.GetVacancyAsync(id);
            // If this second call fails, Vacancy is already shown but IsSaved keeps its earlier
            // value.
            IsSaved = (await _api.GetSavedVacanciesAsync()).Any(v => v.Id == id);
        }
        catch (Exception) { /* unknown vacancy or offline — the page stays empty */ }
        finally
        {
            IsLoading = false;
        }
    }

    // A Label in Html mode shows markup, not scripts or style sheets.
    private static string CleanHtml(string? html) =>
        Regex.Replace(html ?? "", @"<(script|style)\b[^>]*>.*?</\1\s*>", "",
            RegexOptions.IgnoreCase | RegexOptions.Singleline).Trim();

    [RelayCommand]
    private async Task ToggleSaveAsync()
    {
        if (Vacancy == null)
            return;
        try
        {
            if (IsSaved)
                await _api.UnsaveVacancyAsync(Vacancy.Id);
            else
                await _api.SaveVacancyAsync(Vacancy.Id);
            // Flipped only after the API call succeeds, so a refused or failed call leaves the
            // heart as it was.
            IsSaved = !IsSaved;
        }
        catch (Exception) { /* offline or refused — the state stays as it was */ }
    }

    [RelayCommand]
    private async Task ShareAsync()
    {
        if (Vacancy == null)
            return;
        await Share.Default.RequestAsync(new ShareTextRequest
        {
            Title = Vacancy.Title,
            Text = $"{Vacancy.Title} at {Vacancy.Organization}",
            Uri = $"{AppSettings.SiteUrl}/vacancies/{Vacancy.Slug}"
        });
    }

    [RelayCommand]
    private async Task ViewPdfAsync()
    {
        if (!string.IsNullOrWhiteSpace(Vacancy?.PdfUrl))
            await Launcher.OpenAsync(Vacancy.PdfUrl);
    }

    [RelayCommand]
    private Task GoBackAsync() => Shell.Current.GoToAsync("..");
}
