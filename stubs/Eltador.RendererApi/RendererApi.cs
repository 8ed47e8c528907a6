// Stand-in for the Eltador renderer and its native API, which are not available on these machines.
// It draws nothing: it applies and prints the pre-init commands, becomes idle shortly after starting,
// calls the closed callback when stopped, and the error callback with code N when EltadorStandInRendererError=N.
namespace Eltador.RendererApi;

public enum HostApplication
{
    Standalone,
}

public record struct EngineErrorState(uint ErrorCode);

public static class RendererSettingsCommandHelper
{
    public static string ParseAsCommand(string setting, string value) => $"{setting} {value}";
}

public interface IEltadorApiNative
{
    nint Handle { get; }

    string GetVersion();
}

public class EltadorNativeApi : IEltadorApiNative
{
    public static IEltadorApiNative DefaultInterface { get; } = new EltadorNativeApi();

    public nint Handle { get; } = 1;

    public string GetVersion() => $"stand-in {typeof(EltadorNativeApi).Assembly.GetName().Version}";
}

public interface IEltadorInstance
{
    string GetVersion();

    bool ShouldShowCrashWindow();
}

public interface IEltadorApiInstanceProvider
{
    nint ApiInstance { get; }
}

public class EltadorInstance : IEltadorInstance
{
    private readonly IEltadorApiNative _native;

    public EltadorInstance(IEltadorApiNative native)
    {
        _native = native;
    }

    public EltadorNativeWindowApi? Renderer { get; set; }

    public string GetVersion() => _native.GetVersion();

    public bool ShouldShowCrashWindow() => true;
}

public class EltadorNativeWindowApi
{
    private static long _lastWindowHandle = 0x1000;
    private readonly DateTime _idleFrom = DateTime.UtcNow.AddSeconds(0.5);
    private readonly Action<nint, int> _onClosed;

    public class EltadorEmbeddedWindowInitParams
    {
        public bool EnableRpc { get; init; }

        public bool IsStandalone { get; init; }

        public HostApplication HostApplication { get; init; }

        public string[] PreInitCommands { get; init; } = [];
    }

    public Dictionary<string, string> Settings { get; } = [];

    public nint WindowHandle { get; } = (nint)Interlocked.Increment(ref _lastWindowHandle);

    public (int X, int Y, int Width, int Height) Bounds { get; set; }

    public bool IsIdle => DateTime.UtcNow >= _idleFrom;

    private EltadorNativeWindowApi(EltadorEmbeddedWindowInitParams initParams, Action<nint, int> onClosed, Func<nint, EngineErrorState, bool> onError)
    {
        _onClosed = onClosed;
        foreach (var command in initParams.PreInitCommands)
        {
            Console.WriteLine($"renderer: {command}");
            var parts = command.Split(' ', 2);
            Settings[parts[0]] = parts.ElementAtOrDefault(1) ?? "";
        }

        if (uint.TryParse(Environment.GetEnvironmentVariable("EltadorStandInRendererError"), out var errorCode))
        {
            _ = Task.Delay(200).ContinueWith(_ => onError(0, new EngineErrorState(errorCode)));
        }
    }

    public static EltadorNativeWindowApi Start(nint api, nint parentWindowHandle, EltadorEmbeddedWindowInitParams initParams,
        Action<nint, int> onClosed, Func<nint, EngineErrorState, bool> onError)
        => new(initParams, onClosed, onError);

    public void Stop()
    {
        Console.WriteLine("renderer: stopped");
        _onClosed(0, 0);
    }
}
