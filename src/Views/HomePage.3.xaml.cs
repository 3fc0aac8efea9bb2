/*
 * Builds the home screen entirely in code and binds every control to the HomeViewModel passed to
 * the constructor. The header stacks search, sort buttons, a clear-filter button, categories and
 * an ad banner above a refreshable, incrementally loaded vacancy list. All bindings name view
 * model properties without a source. They therefore resolve against the page's BindingContext,
 * which the child views inherit.
 */
using CommunityToolkit.Maui.Converters;
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

[QueryProperty(nameof(CategorySlug), "categorySlug")]
public partial class HomePage : ContentPage
{
    public HomePage(HomeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // The view tree built here replaces whatever content InitializeComponent produced, so the
        // controls below are the page's only content.
        Content = CreateContent();
    }

    private View CreateContent()
    {
        var searchEntry = new Entry { Placeholder = "Search vacancies" };
        searchEntry.SetBinding(Entry.TextProperty, nameof(HomeViewModel.SearchText), BindingMode.TwoWay);
        // Pressing the keyboard's return key runs SearchCommand with the text already pushed into
        // SearchText by the two-way binding above.
        searchEntry.SetBinding(Entry.ReturnCommandProperty, nameof(HomeViewModel.SearchCommand));

        var sortBar = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                CreateSortButton("Newest", "newest"),
                CreateSortButton("Oldest", "oldest"),
                CreateSortButton("Closing soon", "closing")
            }
        };

        var clearFilterButton = new Button { Text = "Clear filter" };
        // The button appears only while SelectedCategorySlug holds a non-empty string, so it is
        // hidden when no category filter is active.
        clearFilterButton.SetBinding(IsVisibleProperty,
            new Binding(nameof(HomeViewModel.SelectedCategorySlug), converter: new IsStringNotNullOrEmptyConverter()));
        clearFilterButton.SetBinding(Button.CommandProperty, nameof(HomeViewModel.ClearFilterCommand));

        var categoriesView = new CollectionView
        {
            ItemsLayout = LinearItemsLayout.Horizontal,
            HeightRequest = 48
        };
        categoriesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(HomeViewModel.Categories));

        var adImage = new Image { Aspect = Aspect.AspectFill, HeightRequest = 120 };
        adImage.SetBinding(IsVisibleProperty, nameof(HomeViewModel.HasAdBannerImage));
        var adTap = new TapGestureRecognizer();
        adTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(HomeViewModel.OpenAdBannerCommand));
        adImage.GestureRecognizers.Add(adTap);
        adImage.SetBinding(Image.SourceProperty, nameof(HomeViewModel.AdBannerImageUrl));

        var adVideo = new WebView { HeightRequest = 200 };
        adVideo.SetBinding(IsVisibleProperty, nameof(HomeViewModel.HasAdBannerVideo));
        adVideo.SetBinding(WebView.SourceProperty, nameof(HomeViewModel.AdBannerVideoSource));

        var adBanner = new VerticalStackLayout { Children = { adImage, adVideo } };
        // The whole banner hides when HasAdBanner is false, while the image and video inside it
        // toggle separately by their own flags.
        adBanner.SetBinding(IsVisibleProperty, nameof(HomeViewModel.HasAdBanner));

        var totalLabel = new Label { Margin = new Thickness(0, 4) };
        totalLabel.SetBinding(Label.TextProperty,
            new Binding(nameof(HomeViewModel.TotalCount), stringFormat: "{0} vacancies"));

        var loadingMoreIndicator = new ActivityIndicator { Margin = new Thickness(0, 8) };
        loadingMoreIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(HomeViewModel.IsLoadingMore));
        loadingMoreIndicator.SetBinding(IsVisibleProperty, nameof(HomeViewModel.IsLoadingMore));

        // With a threshold of 5, LoadMoreCommand fires once the user scrolls to within five items
        // of the end of Vacancies.
        var vacanciesView = new CollectionView
        {
            RemainingItemsThreshold = 5,
            Header = totalLabel,
            Footer = loadingMoreIndicator
        };
        vacanciesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(HomeViewModel.Vacancies));
        vacanciesView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, nameof(HomeViewModel.LoadMoreCommand));

        var refreshView = new RefreshView { Content = vacanciesView };
        // The binding is two-way so that a pull gesture sets IsLoading to true, and the view model
        // setting it back to false stops the spinner.
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(HomeViewModel.IsLoading), BindingMode.TwoWay);
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(HomeViewModel.LoadDataCommand));

        var header = new VerticalStackLayout
        {
            Spacing = 8,
            Padding = new Thickness(12, 8),
            Children = { searchEntry, sortBar, clearFilterButton, categoriesView, adBanner }
        };

        // The Auto row sizes to the header and the Star row gives all remaining height to the
        // list, so only the list scrolls.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        grid.Add(header, 0, 0);
        grid.Add(refreshView, 0, 1);
        return grid;
    }

    /// <summary>
    /// Each button sends its sort key to ChangeSortCommand as the command parameter. Its
    /// DataTrigger bolds the button while SelectedSort equals that key and reverts when it differs.
    /// For example, a SelectedSort of "closing" bolds only "Closing soon".
    /// </summary>
    private static Button CreateSortButton(string text, string sort)
    {
        var button = new Button { Text = text, CommandParameter = sort };
        var selectedTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding(nameof(HomeViewModel.SelectedSort)),
            Value = sort
        };
        selectedTrigger.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
        button.Triggers.Add(selectedTrigger);
        button.SetBinding(Button.CommandProperty, nameof(HomeViewModel.ChangeSortCommand));
        return button;
    }
}
