/*
 * Starts the job board API on a free loopback port and boots the app against it through
 * Instrumentation, as Android would. It then gives the tests helpers that drive the real pages: a
 * fresh start on Home, opening a vacancy by tapping its list item, finding controls in the visual
 * tree, and polling until a condition holds. One instance is shared by every test class in the
 * "app" collection. The assembly runs tests one at a time, so tests that change the static
 * AppSettings or Shell.Current never overlap.
 */
using Android.App;
using Android.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui;
using StubApi;
using VellaTo.Mobile.Services;
using VellaTo.Mobile.ViewModels;
using VellaTo.Mobile.Views;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VellaTo.Mobile.Tests;

/// <summary>The stub API on a free loopback port, and the app started on it as Android starts it.</summary>
public sealed class AppFixture : IAsyncLifetime
{
    private WebApplication _api = null!;

    public JobBoard Board { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Board = JobBoard.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
        // Port 0 lets the server choose a free port. _api.Urls reports the port actually bound, so
        // StartAsync has to finish before StartApp reads it.
        _api = JobBoardApi.Create("http://127.0.0.1:0", Board);
        await _api.StartAsync();
        StartApp();
    }

    public async Task DisposeAsync() => await _api.DisposeAsync();

    /// <summary>As the example does: point the app at the API, then start it as Android would.</summary>
    public void StartApp()
    {
        var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        // The base URL is set before either OnCreate call runs, so the started app uses this
        // server.
        AppSettings.ApiBaseUrl = _api.Urls.First() + "/api";
        var android = new Instrumentation();
        android.CallApplicationOnCreate(app);
        android.CallActivityOnCreate(new MainActivity(), null);
    }

    /// <summary>A fresh start, once Home has loaded its first page.</summary>
    public async Task<(HomePage Page, HomeViewModel Vm)> StartHomeAsync()
    {
        StartApp();
        var page = (HomePage)Shell.Current.CurrentPage;
        var vm = (HomeViewModel)page.BindingContext;
        await Until(() => vm.Vacancies.Count > 0 && !vm.LoadDataCommand.IsRunning);
        return (page, vm);
    }

    /// <summary>Opens the vacancy from Home by tapping its item, once its detail has loaded.</summary>
    public async Task<(VacancyDetailPage Page, VacancyDetailViewModel Vm)> OpenVacancyAsync(HomeViewModel home, int id)
    {
        var list = Find<CollectionView>(Shell.Current.CurrentPage);
        // No list is rendered. A fresh item is built from the CollectionView's template and bound
        // to the vacancy, and its first tap gesture's command is run with its own parameter. First
        // throws if the id is not on the loaded page.
        var item = (View)list.ItemTemplate.CreateContent();
        item.BindingContext = home.Vacancies.First(v => v.Id == id);
        var tap = (TapGestureRecognizer)item.GestureRecognizers[0];
        tap.Command.Execute(tap.CommandParameter);

        await Until(() => Shell.Current.CurrentPage is VacancyDetailPage);
        var page = (VacancyDetailPage)Shell.Current.CurrentPage;
        var vm = (VacancyDetailViewModel)page.BindingContext;
        // Both conditions are needed: the vacancy object can be set while the view model still
        // reports loading.
        await Until(() => vm.Vacancy != null && !vm.IsLoading);
        return (page, vm);
    }

    /// <summary>
    /// The ids on the first page of 20 that the board itself returns for these filters, in its
    /// order, for comparison with what Home lists.
    /// </summary>
    public List<int> Expected(string? search = null, string? categorySlug = null, string sort = "latest") =>
        Board.Search(search, categorySlug, sort, 1, 20).Page.Select(v => v.Id).ToList();

    /// <summary>
    /// First throws when nothing matches, so a missing control fails the calling test.
    /// </summary>
    public static T Find<T>(Element root, Func<T, bool>? match = null) =>
        ((IVisualTreeElement)root).GetVisualTreeDescendants().OfType<T>().First(match ?? (_ => true));

    public static async Task Until(Func<bool> condition)
    {
        // Checks every 20 ms for at most about 10 seconds (500 waits). The final check runs once
        // more so that a late success still passes.
        for (var waited = 0; !condition() && waited < 10_000; waited += 20)
            await Task.Delay(20);
        Assert.True(condition(), "timed out waiting");
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
