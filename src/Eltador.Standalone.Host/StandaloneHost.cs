/*
 * Entry point of the standalone renderer application. The static constructor sets an environment
 * variable, builds the Autofac container and logger, and hooks process-wide exception events. An
 * unhandled exception is logged, and a second copy of the executable is launched with
 * --showFeedback. Main logs the version and the bundle folder, then starts Avalonia. Once the
 * framework is ready, the renderer window is resolved, its loading task is started, and it becomes
 * the main window; closing it triggers an orderly shutdown.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Converters;
using Avalonia.Logging;
using Eltador.AvaloniaTheme;
using Eltador.RendererHost;
using Eltador.RendererHost.LogCollection;
using Eltador.ViewModels;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Eltador.StandaloneHost;

public class StandaloneHost : EltadorApp
{
    public static StandaloneHost Current => (StandaloneHost)Application.Current!;

    public static IContainer Container { get; private set; } = null!;

    public Task LoadRendererTask { get; private set; } = null!;

    private static ILogger AppLogger { get; }

    static StandaloneHost()
    {
        // Setting this on the process environment also passes it to child processes started later,
        // including the feedback process launched below.
        Environment.SetEnvironmentVariable("IgnoreUserDirectorySettings", "1");

        var serviceRegistry = new ContainerBuilder();

        var loggerFactory = new LoggerFactory("Standalone", typeof(StandaloneHost).Assembly);
        serviceRegistry.RegisterModule(new NamedLoggerFactoryModule(loggerFactory));

        serviceRegistry.RegisterModule<StandaloneHostModule>();

        Container = serviceRegistry.Build();

        AppLogger = Container.ResolveLogger("StandaloneHost");

        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            AppLogger.LogException((Exception)e.ExceptionObject, "Unhandled exception");
            // WaitForExit inside StartFeedbackWindowProcess blocks this handler until the feedback
            // process ends, so the crashing process stays alive meanwhile.
            StartFeedbackWindowProcess();
        };

        // Unobserved task exceptions are only logged; no feedback window is opened for them.
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            AppLogger.LogException(e.Exception, "Unobserved Task Exception");
        };

        WeakEventHandler.FinalizerUnsubscribeException += (_, e) =>
        {
            AppLogger.LogException((Exception)e.ExceptionObject, "Weak unsubscription failed");
        };

        _ = Task.Run(() => LogFileCleaner.DeleteOldFiles(loggerFactory.Directory));
    }

    [STAThread]
    public static int Main(string[] args)
    {
        // Takes the last two non-empty path segments. For example, a base directory ending in
        // Standalone/abc123/ gives ["Standalone", "abc123"], which are logged as the folder and
        // the bundle hash. A path with fewer than two segments makes this range throw.
        var lastFoldersOfBaseDir = AppContext.BaseDirectory
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries)[^2..];
        var versionReader = Container.Resolve<IVersionReader>();
        var productVersion = versionReader.ReadProductVersion();

        AppLogger.LogInformation($"Starting Eltador {productVersion} standalone '{lastFoldersOfBaseDir[0]}'. Bundle hash: {lastFoldersOfBaseDir[1]}");

        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnExplicitShutdown);
    }

    private static void StartFeedbackWindowProcess()
    {
        try
        {
            // Relaunches this executable with --showFeedback and waits for it to exit. Any failure
            // to start it is swallowed so the crash handler still finishes.
            Process.Start(new ProcessStartInfo(Environment.ProcessPath!, "--showFeedback")
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            }).WaitForExit();
        }
        catch
        {
        }
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<StandaloneHost>()
            .UsePlatformDetect()
            .WithInjectedResourcesFrom(Container)
            .LogToTrace(LogEventLevel.Warning);

    public StandaloneHost()
    {
        try
        {
            // Falls back to a fixed caption if the customization provider cannot be resolved or
            // its Caption throws.
            Name = Container.Resolve<IStandaloneCustomizationProvider>().Caption;
        }
        catch
        {
            Name = "Eltador Standalone";
        }
    }

    public override void OnFrameworkInitializationCompleted()
    {
        base.OnFrameworkInitializationCompleted();

        var window = Container.Resolve<StandaloneRendererWindow>();
        LoadRendererTask = window.LoadRendererAsync();
        // If loading faults or is canceled, the window is closed, and its Closed handler then
        // shuts the app down. The continuation runs on the UI synchronization context so that
        // Close is called on the UI thread.
        LoadRendererTask.ContinueWith(t =>
        {
            if (!t.IsCompletedSuccessfully)
            {
                window.Close();
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
        TrySetApplicationLifetimeWindow(window);
    }

    private void TrySetApplicationLifetimeWindow(EltadorWindow window)
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopStyleApplicationLifetime)
        {
            desktopStyleApplicationLifetime.MainWindow = window;

            // ShutdownManager's shutdown work is awaited first, so it completes before the
            // Avalonia lifetime ends.
            window.Closed += async (_, _) =>
            {
                await Container.Resolve<ShutdownManager>().RequestShutdownAsync();
                desktopStyleApplicationLifetime.Shutdown();
            };
        }
    }
}
