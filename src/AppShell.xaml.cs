/*
 * Registers VacancyDetailPage as a route, so that Shell can navigate to it by name.
 */
using VellaTo.Mobile.Views;

namespace VellaTo.Mobile;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        Routing.RegisterRoute(nameof(VacancyDetailPage), typeof(VacancyDetailPage));
    }
}
