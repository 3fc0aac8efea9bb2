/*
 * After clearing the auth, a start must register the device with a valid token and a nonzero
 * seeker id. Home must then show the board's first page, the total of all vacancies, and the
 * categories in the board's order.
 */
using VellaTo.Mobile.Services;
using static VellaTo.Mobile.Tests.AppFixture;

namespace VellaTo.Mobile.Tests;

[Collection("app")]
public class StartTests(AppFixture app)
{
    [Fact]
    public async Task Start_registers_the_device_and_Home_shows_the_vacancies_and_total()
    {
        AppSettings.ClearAuth();

        var (_, home) = await app.StartHomeAsync();

        await Until(() => AppSettings.IsRegistered);
        Assert.True(AppSettings.IsTokenValid);
        Assert.NotEqual(0, AppSettings.SeekerId);
        Assert.Equal(app.Expected(), home.Vacancies.Select(v => v.Id));
        Assert.Equal(app.Board.Vacancies.Count, home.TotalCount);
        Assert.Equal(app.Board.Categories.Select(c => c.Name), home.Categories.Select(c => c.Name));
    }
}
