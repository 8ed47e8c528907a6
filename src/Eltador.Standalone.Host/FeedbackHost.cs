/*
 * Runs a separate process whose only window is the critical feedback dialog. The static
 * constructor builds the Autofac container with a logger named "StandaloneFeedback". It then
 * resolves the dialog factory and starts deleting old log files in the background. Main logs the
 * version and starts Avalonia, and the framework-initialized callback opens the dialog as the main
 * window. Closing that window requests a shutdown through ShutdownManager before ending the
 * lifetime.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Converters;
using Avalonia.Logging;
using Eltador.AvaloniaTheme;
using Eltador.Feedback;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.RendererHost.LogCollection;
using Eltador.Views;
using Eltador.Views.AvaloniaContext;
using Feedback = Eltador.Localization.Feedback;

namespace Eltador.StandaloneHost;

public class FeedbackHost : EltadorApp
{
    public static IContainer Container { get; private set; } = null!;

    static FeedbackHost()
    {
        var containerBuilder = new ContainerBuilder();

        var loggerFactory = new LoggerFactory("StandaloneFeedback", typeof(StandaloneHost).Assembly);
        containerBuilder.RegisterModule(new NamedLoggerFactoryModule(loggerFactory));

        containerBuilder.RegisterModule<StandaloneHostModule>();
        Container = containerBuilder.Build();
        // Assigns the static readonly field declared below; such a field can only be set here in
        // the static constructor.
        Container.Resolve(out _criticalFeedbackFactory);
        _ = Task.Run(() => LogFileCleaner.DeleteOldFiles(loggerFactory.Directory));
    }

    [STAThread]
    public static int Main(string[] args)
    {
        var versionReader = Container.Resolve<IVersionReader>();
        var productVersion = versionReader.ReadProductVersion();

        var logger = Container.ResolveLogger("App");
        logger.LogInformation("Starting Feedback process for standalone of Eltador " + productVersion);

        // With OnExplicitShutdown the app keeps running after its window closes, until Shutdown is
        // called in the Closed handler below.
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnExplicitShutdown);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<FeedbackHost>()
            .UsePlatformDetect()
            .WithInjectedResourcesFrom(Container)
            .LogToTrace(LogEventLevel.Warning);

    private static readonly CriticalFeedbackWindowFactory _criticalFeedbackFactory;

    public override void OnFrameworkInitializationCompleted()
    {
        var window = _criticalFeedbackFactory.CreateCriticalDialog();
        TrySetApplicationLifetimeWindow(window);
    }

    private void TrySetApplicationLifetimeWindow(EltadorWindow window)
    {
        // Without a classic desktop lifetime, no main window is set and no shutdown hook is
        // attached.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopStyleApplicationLifetime)
        {
            desktopStyleApplicationLifetime.MainWindow = window;

            window.Closed += async (sender, e) =>
            {
                await Container.Resolve<ShutdownManager>().RequestShutdownAsync();
                desktopStyleApplicationLifetime.Shutdown();
            };
        }
    }
}
