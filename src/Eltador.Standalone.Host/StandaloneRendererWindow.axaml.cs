/*
 * Hosts a separately started renderer inside an Avalonia window and manages its lifetime.
 * LoadRendererAsync shows a loading panel, runs the Visual C++ redistributable installer and a
 * resource update, starts the renderer through StartRendererAsync, and waits for it to go idle. It
 * then swaps the panel for a RendererControl and installs a hook on the renderer's thread. Closing
 * the window cancels the shared token, removes the hook and disposes the renderer through the
 * stored startup task. A renderer exit posts Close back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.EltadorSettings.Localization;
using Eltador.FeatureFlags;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.ViewModels;
using Eltador.Views;


namespace Eltador.StandaloneHost
{
    public partial class StandaloneRendererWindow : EltadorWindow
    {
        /// <summary>
        /// Cancelled in OnClosed; its token is shared by every await in LoadRendererAsync and
        /// StartRendererAsync, so closing the window aborts loading at the next cancellation check.
        /// </summary>
        private readonly CancellationTokenSource _cancelOnCloseTokenSource = new();
        private readonly IEltadorApiInstanceProvider _eltadorApiInstanceProvider;
        private readonly IEltadorInstance _eltador;
        private readonly ILanguagesProvider _languagesProvider;
        private readonly RendererResourcesUpdater _rendererResourcesUpdater;
        private readonly IShutdownManager _shutdownManager;
        private readonly ILogger _logger;
        private readonly CriticalFeedbackWindowFactory _criticalFeedbackWindowFactory;
        private readonly IFeatureFlagProvider _featureFlagProvider;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable while the hook is
        /// installed; ??= reuses it if the hook is set up again.
        /// </summary>
        private User32.HookProcedure? _win32HookDelegate;
        private nint _win32Hook;
        /// <summary>
        /// Stored before it is awaited so ShutdownRendererAsync can still dispose the manager when
        /// the window closes mid-startup.
        /// </summary>
        private Task<EltadorRendererManager>? _rendererStartupTask;

        public EltadorRendererManager? EltadorRendererManager { get; private set; }

        private PixelRect RendererScreenGeometry
        {
            get
            {
                // Placeholder bounds are scaled to device pixels and shifted by the window's
                // screen origin; e.g. bounds (10,20,100x50) at scaling 1.5 give (15,30,150x75),
                // and origin (200,100) moves that to (215,130).
                var originAtScreen = VisualRoot!.PointToScreen(default);
                return PixelRect.FromRect(RendererPlaceholder.Bounds, DesktopScaling).Translate(originAtScreen);
            }
        }

        [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", error: true)]
        public StandaloneRendererWindow()
        {
            CloseOnEscape = false;
            AvaloniaContext.Current.Resolve(ref _eltadorApiInstanceProvider);
            AvaloniaContext.Current.Resolve(ref _eltador);
            AvaloniaContext.Current.Resolve(ref _languagesProvider);
            AvaloniaContext.Current.Resolve(ref _rendererResourcesUpdater);
            AvaloniaContext.Current.Resolve(ref _shutdownManager);
            AvaloniaContext.Current.Resolve(ref _logger);
            AvaloniaContext.Current.Resolve(ref _criticalFeedbackWindowFactory);
            AvaloniaContext.Current.Resolve(ref _featureFlagProvider);

            Title = Application.Current?.Name;
            var customIcon = AvaloniaContext.Current.Resolve<IStandaloneCustomizationProvider>().CustomIcon;
            if (customIcon is not null)
            {
                Icon = new WindowIcon(customIcon);
            }
            InitializeComponent();
            LoadingPanel.DataContext = AvaloniaContext.Current.Resolve<StandaloneLoadingPanelViewModel>();
        }

        public async Task LoadRendererAsync()
        {
            var cancellationToken = _cancelOnCloseTokenSource.Token;
            cancellationToken.ThrowIfCancellationRequested();

            LoadingState.Text = Miscellaneous.Generic_Loading_Name;
            LoadingProgress.Value = 0;
            LoadingPanel.IsVisible = true;

            await VisualCppRedistributableInstaller.RunAsync(cancellationToken: cancellationToken);
            await _rendererResourcesUpdater.UpdateResourcesAsync();

            // The task is assigned first so that a close during startup finds it in
            // _rendererStartupTask.
            _rendererStartupTask = StartRendererAsync(cancellationToken);
            EltadorRendererManager = await _rendererStartupTask;
            
            LoadingProgress.Classes.Add("Converging");
            // The finally removes the Converging class even when waiting is cancelled or fails.
            try
            {
                await EltadorRendererManager.WaitForRendererIdleAsync(cancellationToken);
            }
            finally
            {
                LoadingProgress.Classes.Remove("Converging");
            }
            // If the bar has not reached full, it is set to 1 and given 100 ms to fill; closing
            // the window cancels this delay too.
            if (LoadingProgress.Value < 1)
            {
                LoadingProgress.Value = 1;
                // Let the progress bar fill
                await Task.Delay(100, cancellationToken);
            }

            LoadingPanel.IsVisible = false;
            LoadingProgress.Value = 0;
            LoadingState.Text = null;

            // Added only after the loading panel is hidden and the manager has finished starting.
            RendererPlaceholder.Children.Add(new RendererControl(EltadorRendererManager));

            // Needs EltadorRendererManager to be set, since the hook targets the renderer window's
            // thread.
            PrepareForChildWindow();
        }

        private void PrepareForChildWindow()
        {
            var windowHandle = TryGetPlatformHandle().Handle;
            var embeddedRendererWindowHandle = EltadorRendererManager!.WindowHandle;
            // The hook is per-thread, so it only sees CBT events from the thread that owns the
            // renderer window.
            var embeddedRendererThread = User32.GetWindowThreadProcessId(embeddedRendererWindowHandle, processId: out _);

            _win32Hook = User32.SetWindowsHookEx(
                hookType: User32.WindowsHookType.CbtHook,
                hookProcedure: _win32HookDelegate ??= (code, wParam, lParam) =>
                {
                    switch ((User32.CbtHookAction)code)
                    {
                        // When the renderer window is activated, or a click on it is skipped, the
                        // host window is raised to the top without moving, resizing or activating
                        // it.
                        case User32.CbtHookAction.Activate when wParam == embeddedRendererWindowHandle:
                        // For ClickSkipped, lParam points at a MOUSEHOOKSTRUCT whose hwnd is the
                        // window under the mouse.
                        case User32.CbtHookAction.ClickSkipped when Marshal.PtrToStructure<User32.MOUSEHOOKSTRUCT>(lParam).hwnd == embeddedRendererWindowHandle:
                            User32.SetWindowPos(
                                windowHandle,
                                hWndInsertAfter: User32.SetWindowPos_HWND_TOP,
                                X: 0, Y: 0, cx: 0, cy: 0,
                                uFlags: User32.SetWindowPos_SWP_NOSIZE | User32.SetWindowPos_SWP_NOMOVE | User32.SetWindowPos_SWP_NOACTIVATE);
                            break;
                    }
                    // Every event, matched or not, is passed on to the next hook in the chain.
                    return User32.CallNextHookEx(code, wParam, lParam);
                },
                threadId: embeddedRendererThread);
        }

        private async Task<EltadorRendererManager> StartRendererAsync(CancellationToken cancellationToken)
        {
            var eltadorEmbeddedWindowInitParams = new EltadorNativeWindowApi.EltadorEmbeddedWindowInitParams
            {
                EnableRpc = true,
                IsStandalone = true,
                HostApplication = HostApplication.Standalone,
                PreInitCommands = CollectPreInitCommands(),
            };

            var platformHandle = TryGetPlatformHandle();
            // A missing platform handle means the window is gone; if the token is already
            // cancelled, that token's exception is thrown instead of the generic one.
            if (platformHandle is null)
            {
                cancellationToken.ThrowIfCancellationRequested();
                throw new OperationCanceledException("Renderer window closed");
            }
            var windowHandle = platformHandle.Handle;
            var eltadorRendererManager = await EltadorRendererManager.StartRendererAsync(
                _featureFlagProvider,
                eltadorApiPointer: _eltadorApiInstanceProvider.ApiInstance,
                windowHandle,
                screenGeometry: RendererScreenGeometry,
                eltadorEmbeddedWindowInitParams,
                onRendererClosedCallback: OnRendererClosed,
                onRendererErrorCallback: OnRendererError,
                cancellationToken: cancellationToken);
            // From here on the manager exists, but the caller would never receive it on failure,
            // so it is disposed before rethrowing.
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The cast requires the resolved instance to be an EltadorInstance; an
                // InvalidCastException lands in the catch and disposes the manager.
                eltadorRendererManager.AttachApiInstance((EltadorInstance)_eltador);
            }
            catch
            {
                await eltadorRendererManager.DisposeAsync();
                throw;
            }
            
            return eltadorRendererManager;
        }

        private bool OnRendererError(nint userInfo, EngineErrorState errorState)
        {
            // The crash dialog is shown only when the instance allows it, and its only detail is
            // the engine error code; the method returns true either way.
            if (_eltador.ShouldShowCrashWindow())
            {
                var crashWindow = _criticalFeedbackWindowFactory.CreateCriticalDialog("", "", (int)errorState.ErrorCode);
                crashWindow.Show();
            }
            return true;
        }

        private string[] CollectPreInitCommands()
        {
            var preInitCommands = new List<string>();
            AddCommand("g_displayLoadingScreen", false);
            AddCommand("g_locale", _languagesProvider.ActiveLanguage);
            
            void AddCommand(string setting, object value)
            {
                // Booleans become "1" or "0"; other values go through Convert.ToString with the
                // invariant culture. For example, g_displayLoadingScreen=false is passed to
                // ParseAsCommand as "0".
                if (value is bool boolValue)
                {
                    value = boolValue ? "1" : "0";
                }
                var command = RendererSettingsCommandHelper.ParseAsCommand(setting, Convert.ToString(value, CultureInfo.InvariantCulture)!);
                preInitCommands.Add(command);
            }

            return preInitCommands.ToArray();
        }

        private void OnRendererClosed(nint userInfo, int returnCode)
        {
            _logger.LogInformation($"Renderer exited with return code {returnCode}");
            // Close is posted to the UI dispatcher rather than called directly from the renderer
            // callback.
            Dispatcher.UIThread.Post(Close);
        }

        protected override void OnClosed(EventArgs e)
        {
            // We cannot await inside of `OnClosed` so this task might still be running when we exit this method
            _ = ShutdownRendererAsync();
            // The hook is removed and the token cancelled after shutdown has started; cancelling
            // lets a startup still in progress end, so ShutdownRendererAsync's await can finish.
            base.OnClosed(e);
            User32.UnhookWindowsHookEx(_win32Hook);
            _win32Hook = 0;
            
            _cancelOnCloseTokenSource.Cancel();
        }

        private async Task ShutdownRendererAsync()
        {
            if (_rendererStartupTask != null)
            {
                // The keep-alive scope holds off application shutdown until the renderer has been
                // disposed or the failure handled.
                using var keepAlive = _shutdownManager.BeginKeepAliveScope(this);
                try
                {
                    // If startup is still running, this waits for it; a cancelled startup throws
                    // OperationCanceledException, which is ignored.
                    var manager = await _rendererStartupTask;
                    await manager.DisposeAsync();
                }
                catch (OperationCanceledException)
                {
                    // The task was cancelled which is fine
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, "Failed to shut down renderer", LogLevel.Critical);
                    // Any other failure is logged as critical and, under a classic desktop
                    // lifetime only, the process is ended with a fixed exit code.
                    if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime)
                    {
                        Environment.Exit(0xDEAD);
                    }
                }
            }
        }
    }
}
