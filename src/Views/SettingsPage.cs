/*
 * Loads the page's XAML, then binds it to the supplied settings view model.
 */
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

public partial class SettingsPage : ContentPage
{
    public SettingsPage(SettingsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
