/*
 * Lets components hold shutdown open. Each keep-alive scope adds a task that completes when the
 * scope is disposed, and RequestShutdownAsync waits until no scope is open.
 */
namespace Eltador.RendererHost;

public interface IShutdownManager
{
    IDisposable BeginKeepAliveScope(object owner);
}

public class ShutdownManager : IShutdownManager
{
    private readonly List<Task> _scopes = [];

    public IDisposable BeginKeepAliveScope(object owner)
    {
        var scope = new KeepAliveScope();
        lock (_scopes)
        {
            // Locked because other threads may open scopes while a shutdown is waiting.
            _scopes.Add(scope.Closed.Task);
        }
        return scope;
    }

    public async Task RequestShutdownAsync()
    {
        while (true)
        {
            Task[] openScopes;
            lock (_scopes)
            {
                // Finished scopes are dropped and the rest are snapshotted. The loop runs again
                // after WhenAll because scopes opened in the meantime must also close.
                _scopes.RemoveAll(scope => scope.IsCompleted);
                openScopes = _scopes.ToArray();
            }
            if (openScopes.Length == 0)
            {
                return;
            }
            await Task.WhenAll(openScopes);
        }
    }

    private sealed class KeepAliveScope : IDisposable
    {
        public TaskCompletionSource Closed { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// TrySetResult makes repeated Dispose calls harmless.
        /// </summary>
        public void Dispose() => Closed.TrySetResult();
    }
}
