/*
 * Starts the native renderer on a pool thread, gives it screen bounds and hands it to an
 * EltadorInstance. Error callbacks are marshalled onto the Avalonia UI thread. The close callback
 * also completes a task that DisposeAsync awaits after asking the renderer to stop. Callers get an
 * instance from StartRendererAsync, may poll WaitForRendererIdleAsync, and dispose it to stop the
 * renderer.
 */
using Avalonia;
using Avalonia.Threading;
using Eltador.FeatureFlags;
using Eltador.RendererApi;

namespace Eltador.RendererHost;

public sealed class EltadorRendererManager : IAsyncDisposable
{
    /// <summary>
    /// Completed by the renderer's close callback. Asynchronous continuations keep the rest of
    /// DisposeAsync off the thread that reports the close.
    /// </summary>
    private readonly TaskCompletionSource _closed = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly EltadorNativeWindowApi _renderer;

    private EltadorRendererManager(
        nint eltadorApiPointer,
        nint windowHandle,
        EltadorNativeWindowApi.EltadorEmbeddedWindowInitParams initParams,
        Action<nint, int> onRendererClosedCallback,
        Func<nint, EngineErrorState, bool> onRendererErrorCallback)
    {
        // The error handler runs through Dispatcher.UIThread.Invoke, which blocks the renderer's
        // calling thread until the handler returns. Its bool is then passed back to the renderer.
        _renderer = EltadorNativeWindowApi.Start(
            eltadorApiPointer,
            windowHandle,
            initParams,
            (userInfo, returnCode) =>
            {
                onRendererClosedCallback(userInfo, returnCode);
                // Runs after the caller's callback, so that callback has finished before
                // DisposeAsync returns.
                _closed.TrySetResult();
            },
            (userInfo, errorState) => Dispatcher.UIThread.Invoke(() => onRendererErrorCallback(userInfo, errorState)));
    }

    public nint WindowHandle => _renderer.WindowHandle;

    /// <summary>
    /// Construction and the first bounds call run on the thread pool, keeping native start-up off
    /// the UI thread. The token prevents the start only if it is cancelled before the task begins.
    /// </summary>
    public static Task<EltadorRendererManager> StartRendererAsync(
        IFeatureFlagProvider featureFlagProvider,
        nint eltadorApiPointer,
        nint windowHandle,
        PixelRect screenGeometry,
        EltadorNativeWindowApi.EltadorEmbeddedWindowInitParams initParams,
        Action<nint, int> onRendererClosedCallback,
        Func<nint, EngineErrorState, bool> onRendererErrorCallback,
        CancellationToken cancellationToken)
        => Task.Run(() =>
        {
            var manager = new EltadorRendererManager(eltadorApiPointer, windowHandle, initParams, onRendererClosedCallback, onRendererErrorCallback);
            manager.SetScreenGeometry(screenGeometry);
            return manager;
        }, cancellationToken);

    public async Task WaitForRendererIdleAsync(CancellationToken cancellationToken)
    {
        // Polls every 50 ms. Cancellation surfaces as a TaskCanceledException from Task.Delay.
        while (!_renderer.IsIdle)
        {
            await Task.Delay(50, cancellationToken);
        }
    }

    public void AttachApiInstance(EltadorInstance eltadorInstance) => eltadorInstance.Renderer = _renderer;

    /// <summary>
    /// PixelRect(100, 50, 1920, 1080) becomes the tuple (100, 50, 1920, 1080).
    /// </summary>
    public void SetScreenGeometry(PixelRect screenGeometry)
        => _renderer.Bounds = (screenGeometry.X, screenGeometry.Y, screenGeometry.Width, screenGeometry.Height);

    public async ValueTask DisposeAsync()
    {
        // Stop is requested first. The await then lasts until the close callback fires, so
        // disposal ends only after the renderer reports it has closed.
        _renderer.Stop();
        await _closed.Task;
    }
}
