/*
 * Home page whose XAML bindings resolve against a view model passed into its constructor.
 */
using VellaTo.Mobile.ViewModels;
using Microsoft.Maui.Controls;

namespace VellaTo.Mobile.Views;

[QueryProperty(nameof(CategorySlug), "categorySlug")]
public partial class HomePage : ContentPage
{
    /// <summary>
    /// Shell navigation fills this from the categorySlug query value.
    /// </summary>
    public string? CategorySlug { get; set; }

    public HomePage(HomeViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
