/*
 * Creates the home page and binds its XAML to the supplied view model.
 */
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

[QueryProperty(nameof(CategorySlug), "categorySlug")]
public partial class HomePage : ContentPage
{
    public HomePage(HomeViewModel viewModel)
    {
        InitializeComponent();
        // Bindings in the loaded XAML resolve against this view model.
        BindingContext = viewModel;
    }
}
