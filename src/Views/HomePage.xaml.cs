/*
 * Shows the home page bound to an injected view model, and loads its data on appearing when
 * navigation passed a category or no vacancies are loaded yet.
 */
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

[QueryProperty(nameof(CategorySlug), "categorySlug")]
public partial class HomePage : ContentPage
{
    private readonly HomeViewModel _vm;
    private string? _categorySlug;
    /// <summary>
    /// Set by a non-empty category slug and cleared by OnAppearing before loading, so each slug
    /// causes one reload.
    /// </summary>
    private bool _pendingReload;

    public string? CategorySlug
    {
        get => _categorySlug;
        set
        {
            _categorySlug = value;
            if (_vm != null && !string.IsNullOrEmpty(value))
            {
                _vm.SelectedCategorySlug = value;
                _pendingReload = true;
            }
        }
    }

    public HomePage(HomeViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            // An empty list also loads, so the first appearance fetches data without a category.
            if (_pendingReload || _vm.Vacancies.Count == 0)
            {
                _pendingReload = false;
                await _vm.LoadDataCommand.ExecuteAsync(null);
            }
        }
        catch (Exception)
        {
        }
    }
}
