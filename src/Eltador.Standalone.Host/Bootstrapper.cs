using Autofac;
using Eltador.ComputerStats;
using Eltador.Endpoints;
using Eltador.EltadorSettings.Localization;
using Eltador.Execution;
using Eltador.Feedback;
using Eltador.Feedback.Adapters;
using Eltador.FileSystem;
using Eltador.Interop.Win32;
using Eltador.License;
using Eltador.Logging.Collection;
using Eltador.Network;
using Eltador.Registry;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.RendererHost.LogCollection;
using Eltador.SystemInformation;
using Eltador.ViewModels;
using Eltador.Views;
using System.Globalization;

namespace Eltador.StandaloneHost {
  public static class Bootstrapper {

    /// <summary>
    /// Call this once per builder. A second call would register everything again, and for single
    /// resolves the later registrations become the default.
    /// </summary>
    public static void RegisterStandaloneTypes(this ContainerBuilder builder) {
      builder.RegisterType<StandaloneApplicationDirectories>().As<IApplicationDirectories>().SingleInstance();
      builder.RegisterType<ProcessProvider>().As<IProcessProvider>().SingleInstance();
      builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();
      builder.RegisterType<GpuProfileProvider>().As<IGpuProfileProvider>().SingleInstance();
      // AsSelf plus SingleInstance makes ShutdownManager and IShutdownManager resolve to one
      // shared object, so state set through either is seen by both.
      builder.RegisterType<ShutdownManager>().As<IShutdownManager>().AsSelf().SingleInstance();
      builder.RegisterType<StandaloneHostCustomizationProvider>().As<IStandaloneCustomizationProvider>().SingleInstance();
      builder.RegisterType<StandaloneLanguagesProvider>()
        .As<ILanguagesProvider>().SingleInstance()
        .OnActivated(args => args.Instance.SetActiveLanguage(CultureInfo.CurrentUICulture.Name));//Activating the language provider may be heavy work, so give it a shot when it's requested for the first time (here). 
                                                                                                 //Note that the culture info set here is better than us not setting it, but good practice estates that anything that reads the display language should request ther information via Localizer.DisplayLanguage or CurrentUiCulture.
      builder.RegisterType<RendererResourcesUpdater>().SingleInstance();

      // we don't include the full RendererHost module, because we provide our own implementation of many things
      // e.g. IDialogService, IShutdownManager; inject the renderer host services manually.
      builder.RegisterNamedLoggerFactory();

      // standalone application is always using an instance of the renderer that is also hosted
      // thus, we can register the RendererHostEltadorInstance as IEltadorInstance without restrictions
      builder.RegisterType<RendererHostEltadorInstance>().As<IEltadorInstance>().SingleInstance();
      builder.RegisterInstance(EltadorNativeApi.DefaultInterface);
      builder.RegisterAvaloniaContext(isStandalone: true);

      // No lifetime is given, so every resolve builds a new window and view model.
      builder.RegisterType<StandaloneRendererWindow>();
      builder.RegisterType<StandaloneLoadingPanelViewModel>();

      builder.RegisterFeedbackTypes();
    }

    private static void RegisterFeedbackTypes(this ContainerBuilder builder) {
      builder.RegisterFingerprintProvider();
      // Registrations without SingleInstance get a new instance on every resolve, so each feedback
      // window gets fresh view models and providers.
      builder.RegisterType<StandaloneFeedbackDataProvider>().As<IFeedbackDataProvider>();
      Eltador.RendererHost.Bootstrapper.WebServiceResolver<Feedback.Client.FeedbackClient, Feedback.Client.IFeedbackClient>.Register(builder, FeedbackWebServiceOptions.UseFeedbackEndpoint);
      builder.RegisterType<FeedbackWindow>();
      builder.RegisterType<FeedbackViewModel>();
      builder.RegisterType<ShellExecutor>();
      builder.RegisterType<VersionReader>().As<IVersionReader>();
      // Both collectors are registered as ILogFileCollector, so resolving
      // IEnumerable<ILogFileCollector> yields both. Resolving a single ILogFileCollector returns
      // the last one registered, RendererLogFileCollector, so swapping these lines changes that
      // result.
      builder.RegisterType<StandaloneHostLogFileCollector>().As<ILogFileCollector>();
      builder.RegisterType<RendererLogFileCollector>().As<ILogFileCollector>();
      builder.RegisterType<CriticalFeedbackWindowFactory>().SingleInstance();
      builder.RegisterType<SmartLogFileFilter>().SingleInstance();
      // ComputerStatsInquirer and ISystemInfoProvider share one instance here, the same way as
      // ShutdownManager.
      builder.RegisterType<ComputerStatsInquirer>().As<ISystemInfoProvider>().AsSelf().SingleInstance();
      builder.RegisterType<HttpProvider>().As<IHttpProvider>().SingleInstance();
      builder.RegisterType<StandaloneProxyProvider>().As<IWebProxyProvider>().SingleInstance();
      builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();
      builder.RegisterType<WindowsSystemInformationProvider>().As<ISystemInformationProvider>().SingleInstance();
      builder.RegisterType<NativeRegistryProvider>().As<IRegistryProvider>().SingleInstance();
    }
  }
}
