using Avalonia;
using Avalonia.Headless;
using Eltador.StandaloneHost;

[assembly: AvaloniaTestApplication(typeof(Eltador.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eltador.Tests;

public class TestApp
{
    public static AppBuilder BuildAvaloniaApp()
        => StandaloneHost.StandaloneHost.BuildAvaloniaApp().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 250 && !condition(); i++)
        {
            await Task.Delay(20);
        }
    }
}
