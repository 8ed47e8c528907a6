/*
 * Contract for building a feedback report, plus static formatters that turn machine facts into
 * report strings.
 */
using Eltador.Feedback.Dto;
using Eltador.SystemInformation;

namespace Eltador.ViewModels;

public interface IFeedbackDataProvider
{
    string? DefaultFeedbackName { get; }

    string? DefaultFeedbackEmail { get; }

    Task<FeedbackData> GetFeedbackDataAsync(string name, string email, string subject, string body, int rendererErrorCode);
}

public static class FeedbackDataProvider
{
    /// <summary>
    /// Joins with "; ", so ["A", "B"] gives "A; B" and an empty list gives "".
    /// </summary>
    public static string FormatAllGpus(IComputerStatsInquirer computerStatsInquirer)
        => string.Join("; ", computerStatsInquirer.GetMachineInfo().Gpus);

    public static string FormatAllCpus(IComputerStatsInquirer computerStatsInquirer)
        => string.Join("; ", computerStatsInquirer.GetMachineInfo().Cpus);

    /// <summary>
    /// Uppercase hex, two characters per byte: {0x0A, 0xFF} gives "0AFF", and a 32-byte fingerprint
    /// gives 64 characters.
    /// </summary>
    public static string FormatByteArray(byte[] bytes) => Convert.ToHexString(bytes);

    public static string FormatDefaultGpu(GpuProfile gpuProfile) => gpuProfile.Name;
}
