/*
 * Shows a page bound to an injected view model and forwards the "categorySlug" navigation query
 * value to it.
 */
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

[QueryProperty(nameof(CategorySlug), "categorySlug")]
public partial class HomePage : ContentPage
{
	public HomePage(HomeViewModel viewModel)
	{
		BindingContext = viewModel;
		InitializeComponent();
	}
	/// <summary>
	/// The cast assumes BindingContext still holds the HomeViewModel assigned in the constructor.
	/// </summary>
	public string? CategorySlug { set => ((HomeViewModel)BindingContext).ApplyCategoryFromRoute(value); }
}
