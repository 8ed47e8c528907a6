using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Autofac;
using Avalonia.Headless.XUnit;
using Eltador.RendererHost;
using Eltador.RendererHost.LogCollection;
using Eltador.StandaloneHost;
using Eltador.Views;

namespace Eltador.Tests;

public class FeedbackAndLogTests
{
    private static IContainer Container => StandaloneHost.StandaloneHost.Container;

    private static FeedbackWindow CreateCriticalDialog(string? webServicesUrl, int rendererErrorCode = 0)
    {
        Environment.SetEnvironmentVariable("EltadorWebServicesUrl", webServicesUrl);
        return (FeedbackWindow)Container.Resolve<CriticalFeedbackWindowFactory>().CreateCriticalDialog(rendererErrorCode: rendererErrorCode);
    }

    [AvaloniaFact]
    public async Task Feedback_is_sent_with_the_machine_data()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        listener.Start();
        var window = CreateCriticalDialog($"http://127.0.0.1:{port}", rendererErrorCode: 5);
        window.ViewModel.Name = "Ada";
        window.ViewModel.Email = "ada@example.org";
        window.ViewModel.Message = "It stopped";

        var received = listener.GetContextAsync();
        var sending = window.ViewModel.SendAsync();
        var context = await received;
        var report = (await JsonDocument.ParseAsync(context.Request.InputStream)).RootElement;
        context.Response.Close();

        Assert.True(await sending);
        Assert.Equal("/feedback", context.Request.Url!.AbsolutePath);
        Assert.Equal("Ada", report.GetProperty("customerName").GetString());
        Assert.Equal("ada@example.org", report.GetProperty("customerEmail").GetString());
        Assert.Equal("It stopped", report.GetProperty("message").GetString());
        Assert.Equal("5", report.GetProperty("rendererErrorCode").GetString());
        Assert.Equal(64, report.GetProperty("machineFingerprint").GetString()!.Length);
        Assert.All(new[] { "eltadorVersion", "rendererVersion", "defaultGpu", "cpuInfo", "memoryInfo", "osVersion", "machine", "language" },
            name => Assert.False(string.IsNullOrEmpty(report.GetProperty(name).GetString())));
    }

    [AvaloniaTheory]
    [InlineData(null)]
    [InlineData("http://127.0.0.1:1")]
    public async Task Send_shows_the_error_when_the_service_is_unset_or_unreachable(string? webServicesUrl)
    {
        var window = CreateCriticalDialog(webServicesUrl);

        Assert.False(await window.ViewModel.SendAsync());
        Assert.StartsWith("Sending failed", window.ViewModel.Status);
    }

    [Fact]
    public void Each_run_writes_its_log_file()
    {
        Container.ResolveLogger("Test").LogException(new InvalidOperationException("probe failure"), "Probe");

        var directory = new LoggerFactory("Probe", typeof(FeedbackAndLogTests).Assembly).Directory;
        var logFile = Assert.Single(Directory.GetFiles(directory, $"Standalone_*_{Environment.ProcessId}.log"));
        var lines = File.ReadAllLines(logFile);
        Assert.StartsWith(typeof(StandaloneHost.StandaloneHost).Assembly.GetName().Name, lines[0].Split(": ", 2)[1]);
        Assert.Contains(lines, line => line.Contains("[Error] Test: Probe"));
        Assert.Contains(lines, line => line.Contains("probe failure"));
    }

    [Fact]
    public void Log_file_cleaner_deletes_only_files_past_their_age()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var oldFile = Path.Combine(directory, "old.log");
        var recentFile = Path.Combine(directory, "recent.log");
        File.WriteAllText(oldFile, "");
        File.WriteAllText(recentFile, "");
        File.SetLastWriteTimeUtc(oldFile, DateTime.UtcNow - LogFileCleaner.MaximumAge - TimeSpan.FromDays(1));

        LogFileCleaner.DeleteOldFiles(directory);

        Assert.False(File.Exists(oldFile));
        Assert.True(File.Exists(recentFile));
    }
}
