/*
 * Opens vacancies from Home the way a user does, through the shared app fixture, and checks the
 * detail page against the board's data. The checks cover the title and countdown, the cleaned
 * description, hidden empty sections and an unknown id. They also cover saving and unsaving as
 * recorded in the board, a refused save, the share text and link, the PDF button and Back.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using VellaTo.Mobile.Converters;
using VellaTo.Mobile.Services;
using VellaTo.Mobile.ViewModels;
using VellaTo.Mobile.Views;
using static VellaTo.Mobile.Tests.AppFixture;

namespace VellaTo.Mobile.Tests;

[Collection("app")]
public class DetailTests(AppFixture app)
{
    /// <summary>
    /// Buttons are found by their visible text, so the save button is found by its current heart
    /// icon.
    /// </summary>
    private static Button ButtonOf(Page page, string text) => Find<Button>(page, b => b.Text == text);

    [Fact]
    public async Task The_page_shows_the_vacancy_without_scripts_and_hides_empty_sections()
    {
        var (_, home) = await app.StartHomeAsync();

        var (page, detail) = await app.OpenVacancyAsync(home, 12);

        // The title label is the one with font size 22.
        Assert.Equal("Safety Officer", Find<Label>(page, l => l.FontSize == 22).Text);
        var closing = Find<Label>(page, l => l.Text == "2 days left");
        // The countdown colour must match what ClosingDaysConverter.Countdown gives for the same
        // date.
        Assert.Equal(ClosingDaysConverter.Countdown(DateTime.Today.AddDays(2)).Color, closing.TextColor);
        Assert.Equal("<p>Join <b>Atlantic Energy Services</b> as Safety Officer.</p>", detail.CleanDescription);
        // Visibility is set on the section container, the label's parent, not on the label itself.
        Assert.False(((View)Find<Label>(page, l => l.Text == "Requirements").Parent).IsVisible);
        Assert.True(((View)Find<Label>(page, l => l.Text == "Description").Parent).IsVisible);
    }

    [Fact]
    public async Task An_unknown_vacancy_leaves_the_page_empty()
    {
        await app.StartHomeAsync();

        // The API has no vacancy 9999 and answers 404, so the page opens with nothing to show.
        await Shell.Current.GoToAsync("VacancyDetailPage?id=9999");
        var page = (VacancyDetailPage)Shell.Current.CurrentPage;
        var detail = (VacancyDetailViewModel)page.BindingContext;
        await Until(() => !detail.IsLoading);

        Assert.Null(detail.Vacancy);
        // With no vacancy, the whole content block (the label's grandparent) is hidden.
        Assert.False(((View)Find<Label>(page, l => l.Text == "Description").Parent.Parent).IsVisible);
    }

    [Fact]
    public async Task Save_keeps_the_vacancy_for_the_seeker_and_reopening_shows_it_saved()
    {
        var (_, home) = await app.StartHomeAsync();
        var (page, _) = await app.OpenVacancyAsync(home, 4);

        var save = ButtonOf(page, "♡");
        // Execute does not wait for the request. The test waits for the icon to flip, then checks
        // the seeker's saved set on the board.
        save.Command.Execute(null);
        await Until(() => save.Text == "♥");
        Assert.True(app.Board.SavedBy(AppSettings.SeekerId).ContainsKey(4));
        await Shell.Current.GoToAsync("..");

        var (again, _) = await app.OpenVacancyAsync(home, 4);
        ButtonOf(again, "♥").Command.Execute(null);
        // Unsaving from a reopened page removes the id from the board's set.
        await Until(() => !app.Board.SavedBy(AppSettings.SeekerId).ContainsKey(4));

        // A save the API refuses (it doesn't know the token) leaves the vacancy shown unsaved.
        var token = AppSettings.AuthToken;
        // The board knows no such token and answers 401, so the save is refused. The real token is
        // restored in finally because AppSettings is shared by later tests.
        AppSettings.AuthToken = "unknown-token";
        try
        {
            var refused = ButtonOf(again, "♡");
            // ExecuteAsync is awaited, so the text can be checked right after the refused call
            // finishes.
            await ((IAsyncRelayCommand)refused.Command).ExecuteAsync(null);
            Assert.Equal("♡", refused.Text);
        }
        finally
        {
            AppSettings.AuthToken = token;
        }
    }

    [Fact]
    public async Task Share_sends_the_title_organization_and_link_on_the_site()
    {
        var (_, home) = await app.StartHomeAsync();
        var (page, _) = await app.OpenVacancyAsync(home, 4);

        ButtonOf(page, "⬆").Command.Execute(null);

        await Until(() => DeviceServices.Shared.LastOrDefault()?.Title == "Data Analyst");
        var shared = DeviceServices.Shared.Last();
        Assert.Equal("Data Analyst at Caribbean Tech Solutions", shared.Text);
        // The link uses the API base URL's scheme, host and port, then "/vacancies/" and the
        // vacancy slug.
        Assert.Equal(new Uri(AppSettings.ApiBaseUrl).GetLeftPart(UriPartial.Authority) + "/vacancies/data-analyst-4",
            shared.Uri);
    }

    [Fact]
    public async Task View_PDF_shows_only_with_a_PDF_and_opens_it()
    {
        var (_, home) = await app.StartHomeAsync();
        var (without, _) = await app.OpenVacancyAsync(home, 4);
        Assert.False(ButtonOf(without, "View PDF").IsVisible);
        await Shell.Current.GoToAsync("..");

        var (page, _) = await app.OpenVacancyAsync(home, 9);
        var pdf = ButtonOf(page, "View PDF");
        Assert.True(pdf.IsVisible);
        pdf.Command.Execute(null);

        // DeviceServices.Opened records each URI the app asks the device to open.
        await Until(() => DeviceServices.Opened.LastOrDefault()?.ToString() == "https://jobs.example/files/vacancy-9.pdf");
    }

    [Fact]
    public async Task Back_returns_to_Home()
    {
        var (_, home) = await app.StartHomeAsync();
        var (page, _) = await app.OpenVacancyAsync(home, 4);

        ButtonOf(page, "← Back").Command.Execute(null);

        await Until(() => Shell.Current.CurrentPage is HomePage);
    }
}
