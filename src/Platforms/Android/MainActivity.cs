/*
 * The launcher activity; all of its behaviour comes from MauiAppCompatActivity.
 */
using Android.App;

namespace VellaTo.Mobile;

[Activity(MainLauncher = true)]
public class MainActivity : MauiAppCompatActivity
{
}
