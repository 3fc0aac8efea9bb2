// Stand-in for the MAUI Android platform layer (MauiApplication, MauiAppCompatActivity and the
// Android implementations of Essentials): what the platform does when Android starts the app.
using System.Collections.Concurrent;
using System.Reflection;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
        DeviceServices.Install(GetType().Assembly);
    }

    public static MauiApplication Current { get; private set; } = null!;

    public IServiceProvider Services { get; private set; } = null!;

    public IApplication Application { get; private set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        Current = this;
        IPlatformApplication.Current = this;
        Services = CreateMauiApp().Services;
        Application = Services.GetRequiredService<IApplication>();
        base.OnCreate();
    }
}

public class MauiAppCompatActivity : Android.App.Activity
{
    public IWindow? Window { get; private set; }

    protected internal override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var context = new MauiContext(MauiApplication.Current.Services);
        Window = MauiApplication.Current.Application.CreateWindow(new ActivationState(context));
        Window.Handler = new WindowHandler(context);
        if (Window is Window { Page: Shell shell })
        {
            // The Shell renderer's part: create the page of the tab that is shown.
            void Show() => ((IShellContentController?)shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent();
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Shell.CurrentState))
                    Show();
            };
            Show();
        }
        Window.Created();
        Window.Activated();
    }

    /// <summary>There is no renderer: the handler only hands the window its MauiContext.</summary>
    private sealed class WindowHandler(IMauiContext context) : IElementHandler
    {
        public IMauiContext MauiContext { get; private set; } = context;
        public IElement? VirtualView { get; private set; }
        public object? PlatformView => null;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args) { }
        public void DisconnectHandler() => VirtualView = null;
    }
}

/// <summary>The device's Essentials, set into MAUI's static facades, and its dispatcher.</summary>
public static class DeviceServices
{
    internal static void Install(Assembly app)
    {
        SetDefault(typeof(Preferences), "SetDefault", DevicePreferences.Instance);
        SetDefault(typeof(Launcher), "SetDefault", new DeviceLauncher());
        SetDefault(typeof(Share), "SetDefault", new DeviceShare());
        SetDefault(typeof(AppInfo), "SetCurrent", new DeviceAppInfo(app));
        DispatcherProvider.SetCurrent(new DeviceDispatcher());
    }

    private static void SetDefault(Type facade, string method, object implementation) =>
        facade.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    /// <summary>What the app opened in the browser or another app, in order.</summary>
    public static ConcurrentQueue<Uri> Opened { get; } = new();

    /// <summary>What the app handed to the share sheet, in order.</summary>
    public static ConcurrentQueue<ShareTextRequest> Shared { get; } = new();

    private sealed class DevicePreferences : IPreferences
    {
        // Kept for the life of the process, as SharedPreferences are kept on the device.
        public static readonly DevicePreferences Instance = new();
        private readonly ConcurrentDictionary<(string, string), object?> _values = new();

        public bool ContainsKey(string key, string? sharedName) => _values.ContainsKey((sharedName ?? "", key));
        public void Remove(string key, string? sharedName) => _values.TryRemove((sharedName ?? "", key), out _);

        public void Clear(string? sharedName)
        {
            foreach (var key in _values.Keys.Where(k => k.Item1 == (sharedName ?? "")))
                _values.TryRemove(key, out _);
        }

        public void Set<T>(string key, T value, string? sharedName) => _values[(sharedName ?? "", key)] = value;

        public T Get<T>(string key, T defaultValue, string? sharedName) =>
            _values.TryGetValue((sharedName ?? "", key), out var value) && value is T typed ? typed : defaultValue;
    }

    private sealed class DeviceLauncher : ILauncher
    {
        /// <summary>
        /// Every URI counts as openable, and OpenAsync only records it and reports true; MAUI's
        /// Launcher asks Android and starts an activity.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Opened.Enqueue(uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(request.File!.FullPath));
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    private sealed class DeviceShare : IShare
    {
        public Task RequestAsync(ShareTextRequest request)
        {
            Shared.Enqueue(request);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sharing files throws here, whereas MAUI's Share hands files to the Android share sheet.
        /// </summary>
        public Task RequestAsync(ShareFileRequest request) => throw new NotSupportedException();
        public Task RequestAsync(ShareMultipleFilesRequest request) => throw new NotSupportedException();
    }

    private sealed class DeviceAppInfo(Assembly app) : IAppInfo
    {
        public string PackageName => app.GetName().Name!;
        public string Name => app.GetName().Name!;
        public Version Version => app.GetName().Version!;
        public string VersionString => Version.ToString(3);
        public string BuildString => Version.Build.ToString();
        /// <summary>
        /// The theme is always Light, and the package name, name and version come from the app
        /// assembly, not from the installed package as in MAUI.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        public void ShowSettingsUI() { }
    }

    /// <summary>Runs work at once on the calling thread: there is no UI thread to post it to.</summary>
    private sealed class DeviceDispatcher : IDispatcher, IDispatcherProvider
    {
        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            // The delayed action runs on a worker thread once the delay ends, not on the UI thread
            // as MAUI's Android dispatcher would run it.
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        /// <summary>
        /// Timers are not supported here, unlike MAUI's dispatcher, which creates one.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}
