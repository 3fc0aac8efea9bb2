// Does the Android host's part and no more: points the app at the API named on the command line,
// creates MainApplication and MainActivity as Android would, waits for Home to load, prints it.
using Android.App;
using Android.Runtime;
using Microsoft.Maui.Controls;
using VellaTo.Mobile;
using VellaTo.Mobile.Converters;
using VellaTo.Mobile.Services;
using VellaTo.Mobile.ViewModels;

var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
AppSettings.ApiBaseUrl = args.FirstOrDefault() ?? "http://127.0.0.1:5296/api";
var android = new Instrumentation();
android.CallApplicationOnCreate(app);
android.CallActivityOnCreate(new MainActivity(), null);

var home = (HomeViewModel)Shell.Current.CurrentPage.BindingContext;
for (var waited = 0; home.Vacancies.Count == 0 && waited < 10_000; waited += 100)
    await Task.Delay(100);

Console.WriteLine($"{home.TotalCount} vacancies found");
foreach (var vacancy in home.Vacancies)
    Console.WriteLine($"{vacancy.Title} | {vacancy.CompanyName} | {vacancy.Location} | " +
                      ClosingDaysConverter.Countdown(vacancy.ClosingDate).Text);
