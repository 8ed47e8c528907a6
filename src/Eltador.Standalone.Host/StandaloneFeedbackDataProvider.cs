/*
 * Collects the details attached to a feedback report in the standalone host: product and renderer
 * versions, CPU, GPU, memory, OS, machine and language data, plus the user's form input. The
 * machine queries run on a thread-pool task, and the remaining values are then read directly and
 * copied into a FeedbackData. DefaultFeedbackName and DefaultFeedbackEmail are never assigned and
 * stay null. TryGetSerializedFeedbackSettingsData always returns false.
 */
using Eltador.SystemInformation;
using Eltador.EltadorSettings.Localization;
using Eltador.Feedback.Client;
using Eltador.Feedback.Dto;
using Eltador.License;
using Eltador.RendererApi;
using Eltador.RendererHost;
using Eltador.RendererHost.EltadorSettings;
using Eltador.ViewModels;

namespace Eltador.StandaloneHost;

public class StandaloneFeedbackDataProvider : IFeedbackDataProvider
{
    private readonly IGpuProfileProvider _gpuProfileProvider;
    private readonly IVersionReader _versionReader;
    private readonly IComputerStatsInquirer _computerStatsInquirer;
    private readonly IFingerprintProvider _fingerprintProvider;
    private readonly ILanguagesProvider _languagesProvider;
    private readonly IEltadorInstance _eltadorInstance;

    public string? DefaultFeedbackName { get; }

    public string? DefaultFeedbackEmail { get; }

    public StandaloneFeedbackDataProvider(
        IGpuProfileProvider gpuProfileProvider,
        IVersionReader versionReader,
        IComputerStatsInquirer computerStatsInquirer,
        IFingerprintProvider fingerprintProvider,
        ILanguagesProvider languagesProvider,
        IEltadorInstance eltadorInstance)
    {
        _gpuProfileProvider = gpuProfileProvider;
        _versionReader = versionReader;
        _computerStatsInquirer = computerStatsInquirer;
        _fingerprintProvider = fingerprintProvider;
        _languagesProvider = languagesProvider;
        _eltadorInstance = eltadorInstance;
    }

    public async Task<FeedbackData> GetFeedbackDataAsync(string name, string email, string subject, string body, int rendererErrorCode)
    {
        // Machine info, fingerprint and default GPU are gathered together off the calling thread.
        // The other fields are read after that task completes.
        var (machineInfo, fingerprint, defaultGpu) = await GetMachineInfoAsync();
        return new FeedbackData
        {
            EltadorVersion = _versionReader.ReadProductVersion(),
            RendererVersion = _eltadorInstance.GetVersion(),
            CustomerName = name,
            CustomerEmail = email,
            Subject = subject,
            Message = body ?? string.Empty,
            VersionBuildDate = _versionReader.ReadBuildDate(),
            DefaultGpu = defaultGpu,
            GpuInfo = FeedbackDataProvider.FormatAllGpus(_computerStatsInquirer),
            CpuInfo = FeedbackDataProvider.FormatAllCpus(_computerStatsInquirer),
            MemoryInfo = $"{machineInfo.TotalVisibleMemorySizeMb} MB",
            OsVersion = machineInfo.OsVersion,
            UserName = machineInfo.UserName,
            Machine = machineInfo.MachineName,
            MachineFingerprint = FeedbackDataProvider.FormatByteArray(fingerprint),
            Language = _languagesProvider.ActiveLanguage.Name,
            RendererErrorCode = rendererErrorCode.ToString(),
        };
    }

    private Task<(MachineDesc machineInfo, byte[] fingerprint, string defaultGpu)> GetMachineInfoAsync()
    {
        return Task.Run(() =>
        {
            var machineInfo = _computerStatsInquirer.GetMachineInfo();
            var fingerprint = _fingerprintProvider.GetFingerprint();
            string defaultGpu;
            try
            {
                // The asynchronous GPU query is waited on synchronously inside this pool thread.
                // GetAwaiter().GetResult() rethrows its original exception, not an
                // AggregateException.
                defaultGpu = FeedbackDataProvider.FormatDefaultGpu(_gpuProfileProvider.GetPrimaryGpuProfileAsync().GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                // A failing GPU query does not abort the report; its exception message is sent in
                // place of the GPU description. Failures from the machine info or fingerprint
                // calls are not caught and fault the returned task.
                defaultGpu = e.Message;
            }

            return (machineInfo, fingerprint, defaultGpu);
        });
    }

    /// <summary>
    /// The out value must be assigned even when returning false, so it is set to an empty string.
    /// </summary>
    public bool TryGetSerializedFeedbackSettingsData(out string serializedSettingsData)
    {
        serializedSettingsData = string.Empty;
        return false;
    }
}
