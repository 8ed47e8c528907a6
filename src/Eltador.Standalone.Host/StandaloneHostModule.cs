/*
 * Registers the services the standalone host and its feedback process resolve from Autofac. These
 * include file system, process, registry, GPU, proxy and system information providers, the
 * renderer instance and native API, and the renderer window with its loading view model. It also
 * registers the feedback pipeline: web client, data provider, log collectors, window factory and
 * window. Most infrastructure services are single instances, while windows, view models and the
 * data provider are created anew on each resolve.
 */
using Autofac;
using Eltador.EltadorSettings.Localization;
using Eltador.Endpoints;
using Eltador.Execution;
using Eltador.Feedback;
using Eltador.Feedback.Client;
using Eltador.FileSystem;
using Eltador.Logging.Collection;
using Eltador.Network;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.Registry;
using Eltador.RendererHost.LogCollection;
using Eltador.RendererHost.SystemInfo;
using Eltador.RendererHost.SystemInfo.Windows;
using Eltador.SystemInformation;
using Eltador.ViewModels;
using Eltador.ViewModels.Feedback;
using Eltador.Views;
using Eltador.Views.AvaloniaContext;
using Eltador.FeatureFlags;
using Module = Autofac.Module;

namespace Eltador.StandaloneHost;

public class StandaloneHostModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterModule<FeatureFlagsModule>();

        builder.RegisterType<StandaloneApplicationDirectories>().As<IApplicationDirectories>().SingleInstance();
        builder.RegisterType<ProcessProvider>().As<IProcessProvider>().SingleInstance();
        builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();
        builder.RegisterType<GpuProfileProvider>().As<IGpuProfileProvider>().SingleInstance();
        // Exposed as both the interface and the concrete type because the hosts resolve
        // ShutdownManager directly. SingleInstance makes both resolve to the same object.
        builder.RegisterType<ShutdownManager>().As<IShutdownManager>().As<ShutdownManager>().SingleInstance();

        builder.RegisterType<StandaloneHostCustomizationProvider>().As<IStandaloneCustomizationProvider>().SingleInstance();
        // OnActivated sets the active language from the current UI culture name once, when the
        // single instance is first created. Every later consumer, such as the feedback data
        // provider, therefore sees it.
        builder.RegisterType<StandaloneLanguagesProvider>().As<ILanguagesProvider>().SingleInstance()
            .OnActivated(args => args.Instance.SetActiveLanguage(System.Globalization.CultureInfo.CurrentUICulture.Name));
        builder.RegisterType<RendererResourcesUpdater>().SingleInstance();

        builder.RegisterType<RendererHostEltadorInstance>().As<IEltadorApiInstanceProvider>().As<IEltadorInstance>().SingleInstance();
        // An existing instance is registered, so Autofac hands out that object instead of
        // constructing one.
        builder.RegisterInstance(EltadorNativeApi.DefaultInterface).As<IEltadorApiNative>();

        builder.RegisterModule<Views.AvaloniaContext.Module>();

        builder.RegisterType<StandaloneRendererWindow>();

        builder.RegisterType<StandaloneLoadingPanelViewModel>();

        builder.RegisterModule<FingerprintProviderModule>();
        builder.RegisterType<StandaloneFeedbackDataProvider>().As<IFeedbackDataProvider>();

        WebServicesModule.WebServiceResolver<FeedbackClient, IFeedbackClient>.Register(
            builder,
            FeedbackWebServiceOptions.UseFeedbackEndpoint);
        builder.RegisterType<FeedbackWindow>();
        builder.RegisterType<FeedbackViewModel>();
        builder.RegisterType<ShellExecutor>();
        builder.RegisterType<VersionReader>().As<IVersionReader>();
        // Two collectors are registered for ILogFileCollector. Resolving
        // IEnumerable<ILogFileCollector> yields both, while resolving a single ILogFileCollector
        // returns the last registration, RendererLogFileCollector.
        builder.RegisterType<StandaloneHostLogFileCollector>().As<ILogFileCollector>();
        builder.RegisterType<RendererLogFileCollector>().As<ILogFileCollector>();
        builder.RegisterType<CriticalFeedbackWindowFactory>().SingleInstance();
        builder.RegisterType<SmartLogFileFilter>().SingleInstance();

        // AsImplementedInterfaces exposes this type under each interface it implements, including
        // the IComputerStatsInquirer used by the feedback data provider. All of them share one
        // instance.
        builder.RegisterType<ComputerStatsInquirer>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<HttpProvider>().As<IHttpProvider>().SingleInstance();
        builder.RegisterType<StandaloneProxyProvider>().As<IWebProxyProvider>().SingleInstance();
        builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();

        builder.RegisterType<WindowsSystemInformationProvider>().As<ISystemInformationProvider>().SingleInstance();

        builder.RegisterType<NativeRegistryProvider>().As<IRegistryProvider>().SingleInstance();
    }
}
