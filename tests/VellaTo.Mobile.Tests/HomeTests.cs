/*
 * Exercises Home's list on a fresh start each time. The tests cover pull to refresh, paging on
 * scroll, search, sort and category chips with Clear filter, a route with a category, the image
 * and video banners, and opening a vacancy. Expected lists come from the board's own Search, so
 * they follow the same filtering and ordering as the API.
 */
using Microsoft.Maui;
using VellaTo.Mobile.Views;
using static VellaTo.Mobile.Tests.AppFixture;

namespace VellaTo.Mobile.Tests;

[Collection("app")]
public class HomeTests(AppFixture app)
{
    [Fact]
    public async Task One_pull_reloads_once_and_the_view_model_clears_the_spinner()
    {
        var (page, home) = await app.StartHomeAsync();
        // Counts Vacancies change notifications and records every IsLoading value raised after
        // this point.
        var (reloads, spinner) = (0, new List<bool>());
        home.PropertyChanged += (_, e) =>
        {
            reloads += e.PropertyName == nameof(home.Vacancies) ? 1 : 0;
            if (e.PropertyName == nameof(home.IsLoading)) spinner.Add(home.IsLoading);
        };
        var refresh = Find<RefreshView>(page);

        // Setting IsRefreshing is what the user's pull does.
        refresh.IsRefreshing = true;

        await Until(() => !refresh.IsRefreshing);
        // Exactly one true-then-false spinner cycle and one Vacancies change show that a single
        // pull caused a single reload.
        Assert.Equal([true, false], spinner);
        Assert.Equal(1, reloads);
    }

    [Fact]
    public async Task Scrolling_near_the_end_appends_the_next_page_once_until_the_total()
    {
        var (page, home) = await app.StartHomeAsync();
        var loadMore = Find<CollectionView>(page).RemainingItemsThresholdReachedCommand;

        var footer = new List<bool>();
        home.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(home.IsLoadingMore)) footer.Add(home.IsLoadingMore);
        };

        // The second call comes while the first page load is still running and must not start
        // another.
        loadMore.Execute(null);
        loadMore.Execute(null);
        await Until(() => !home.IsLoadingMore);
        // This call comes after the second page is in. The footer flag changes only once and the
        // list equals the board's first 40, two pages of 20, so it loaded nothing more.
        loadMore.Execute(null);

        Assert.Equal([true, false], footer);
        Assert.Equal(app.Board.Search(null, null, "latest", 1, 40).Page.Select(v => v.Id),
            home.Vacancies.Select(v => v.Id));
    }

    [Fact]
    public async Task The_search_bar_filters_the_list()
    {
        var (page, home) = await app.StartHomeAsync();
        var search = Find<SearchBar>(page);

        search.Text = "engineer";
        // Setting Text alone does not search. The search command runs as when the user submits.
        search.SearchCommand.Execute(null);

        await Until(() => home.Vacancies.Select(v => v.Id).SequenceEqual(app.Expected("engineer")));
        // The total shown must equal the board's count for the query, not the 20 on the page.
        Assert.Equal(app.Board.Search("engineer", null, "latest", 1, 20).Total, home.TotalCount);
    }

    [Fact]
    public async Task A_sort_chip_resorts_the_list_and_is_coloured()
    {
        var (page, home) = await app.StartHomeAsync();
        var az = Find<Button>(page, b => b.Text == "A-Z");

        // Each chip passes its sort key as the command parameter.
        az.Command.Execute(az.CommandParameter);

        await Until(() => home.Vacancies.Select(v => v.Id).SequenceEqual(app.Expected(sort: "title")));
        Assert.Equal("title", home.SelectedSort);
        // The selected chip takes the app's Primary resource colour, and an unselected chip
        // differs from it.
        Assert.Equal(Application.Current!.Resources["Primary"], az.BackgroundColor);
        Assert.NotEqual(az.BackgroundColor, Find<Button>(page, b => b.Text == "Latest").BackgroundColor);
    }

    [Fact]
    public async Task A_category_chip_filters_and_Clear_filter_shows_only_while_one_is_chosen()
    {
        var (page, home) = await app.StartHomeAsync();
        // The Clear filter tap and visibility sit on the Frame two levels above the label.
        var clear = (Frame)Find<Label>(page, l => l.Text == "Clear filter").Parent.Parent;
        Assert.False(clear.IsVisible);

        var chip = Find<Button>(page, b => b.Text == "Engineering");
        chip.Command.Execute(chip.CommandParameter);
        await Until(() => home.Vacancies.Select(v => v.Id).SequenceEqual(app.Expected(categorySlug: "engineering")));
        Assert.True(clear.IsVisible);

        ((TapGestureRecognizer)clear.GestureRecognizers[0]).Command.Execute(null);
        await Until(() => home.Vacancies.Select(v => v.Id).SequenceEqual(app.Expected()));
        // Clearing resets the chosen slug to null and reloads the unfiltered list.
        Assert.Null(home.SelectedCategorySlug);
        Assert.False(clear.IsVisible);
    }

    [Fact]
    public async Task The_route_with_a_category_slug_opens_Home_filtered()
    {
        var (_, home) = await app.StartHomeAsync();

        // Leaving for Settings first makes the home route with a query a real navigation. The view
        // model captured earlier must show the filter, so Home keeps that instance.
        await Shell.Current.GoToAsync("//settings");
        await Shell.Current.GoToAsync("//home?categorySlug=healthcare");

        Assert.IsType<HomePage>(Shell.Current.CurrentPage);
        await Until(() => home.Vacancies.Select(v => v.Id).SequenceEqual(app.Expected(categorySlug: "healthcare")));
    }

    [Fact]
    public async Task The_image_banner_shows_and_its_tap_opens_the_link()
    {
        var (page, _) = await app.StartHomeAsync();
        // The image's parent Frame holds the tap gesture, and the Frame's parent is the banner's
        // container.
        var image = (Frame)Find<Image>(page).Parent;

        Assert.True(((View)image.Parent).IsVisible);
        Assert.True(image.IsVisible);
        Assert.False(((View)Find<WebView>(page).Parent).IsVisible);
        ((TapGestureRecognizer)image.GestureRecognizers[0]).Command.Execute(null);
        await Until(() => DeviceServices.Opened.LastOrDefault()?.ToString() == "https://jobs.example/careers-fair");
    }

    [Fact]
    public async Task A_video_banner_plays_as_set_and_no_banner_takes_no_space()
    {
        // Ads[0] and Ads[1] are swapped so the API, which returns the first active ad, serves the
        // video. The flags are restored in finally because Board is shared.
        var (image, video) = (app.Board.Ads[0], app.Board.Ads[1]);
        try
        {
            (image.IsActive, video.IsActive) = (false, true);
            var (page, home) = await app.StartHomeAsync();
            var player = Find<WebView>(page);
            Assert.True(((View)player.Parent).IsVisible);
            Assert.False(((View)Find<Image>(page).Parent).IsVisible);
            var url = ((UrlWebViewSource)player.Source).Url;
            // The embed URL carries this ad's settings: autoplay=1 is present and loop=1 is
            // absent.
            Assert.StartsWith("https://www.youtube.com/embed/aqz-KE-bpKQ?", url);
            Assert.Contains("autoplay=1", url);
            Assert.DoesNotContain("loop=1", url);

            video.IsActive = false;
            // With no active ad the API answers 404. After reloading, the whole banner area (the
            // player's grandparent) is hidden.
            await home.LoadDataCommand.ExecuteAsync(null);
            Assert.False(((View)player.Parent.Parent).IsVisible);
        }
        finally
        {
            (image.IsActive, video.IsActive) = (true, false);
        }
    }

    [Fact]
    public async Task Tapping_a_vacancy_opens_its_detail_page()
    {
        var (_, home) = await app.StartHomeAsync();
        var vacancy = home.Vacancies[3];

        var (_, detail) = await app.OpenVacancyAsync(home, vacancy.Id);

        Assert.Equal(vacancy.Id, detail.Vacancy!.Id);
    }
}
