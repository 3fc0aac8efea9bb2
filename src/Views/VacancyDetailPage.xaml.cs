/*
 * Loads the page's XAML layout, then binds it to the supplied view model.
 */
using VellaTo.Mobile.ViewModels;

namespace VellaTo.Mobile.Views;

public partial class VacancyDetailPage : ContentPage
{
    public VacancyDetailPage(VacancyDetailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
