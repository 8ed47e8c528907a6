/*
 * Collects memory, OS, user, machine, CPU and GPU descriptions once and caches them. CPU and GPU
 * names come from Linux /proc and /sys files when present. Otherwise CPUs fall back to a count and
 * an architecture, and GPUs to an empty list.
 */
using System.Runtime.InteropServices;

namespace Eltador.SystemInformation;

public record MachineDesc(
    long TotalVisibleMemorySizeMb,
    string OsVersion,
    string UserName,
    string MachineName,
    IReadOnlyList<string> Cpus,
    IReadOnlyList<string> Gpus);

public interface IComputerStatsInquirer
{
    MachineDesc GetMachineInfo();
}

public class ComputerStatsInquirer : IComputerStatsInquirer
{
    /// <summary>
    /// Lazy reads the machine details once, on the first GetMachineInfo call, and shares the result
    /// across threads.
    /// </summary>
    private readonly Lazy<MachineDesc> _machineInfo = new(ReadMachineInfo);

    public MachineDesc GetMachineInfo() => _machineInfo.Value;

    /// <summary>
    /// Memory is the GC's available-memory figure in whole MiB, so 17179869184 bytes gives 16384.
    /// </summary>
    private static MachineDesc ReadMachineInfo() => new(
        GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024),
        RuntimeInformation.OSDescription,
        Environment.UserName,
        Environment.MachineName,
        ReadCpus(),
        ReadGpus());

    private static string[] ReadCpus()
    {
        // A line "model name : X" yields "X". Distinct leaves one entry per model rather than one
        // per core.
        var models = File.Exists("/proc/cpuinfo")
            ? File.ReadLines("/proc/cpuinfo").Where(line => line.StartsWith("model name")).Select(line => line.Split(':', 2)[1].Trim()).Distinct().ToArray()
            : [];
        // With no matches this gives a value such as "8 x X64".
        return models.Length > 0 ? models : [$"{Environment.ProcessorCount} x {RuntimeInformation.ProcessArchitecture}"];
    }

    /// <summary>
    /// Each card* entry's device/uevent file is described. Distinct merges entries that read the
    /// same values.
    /// </summary>
    private static string[] ReadGpus()
        => Directory.Exists("/sys/class/drm")
            ? Directory.GetDirectories("/sys/class/drm", "card*")
                .Select(card => Path.Combine(card, "device", "uevent"))
                .Where(File.Exists)
                .Select(DescribeGpu)
                .Distinct()
                .ToArray()
            : [];

    private static string DescribeGpu(string ueventPath)
    {
        // Lines without '=' are ignored.
        var values = File.ReadLines(ueventPath).Select(line => line.Split('=', 2)).Where(pair => pair.Length == 2)
            .ToDictionary(pair => pair[0], pair => pair[1]);
        // DRIVER=drv and PCI_ID=1234:5678 give "drv 1234:5678". A missing key leaves a blank that
        // Trim removes.
        return $"{values.GetValueOrDefault("DRIVER")} {values.GetValueOrDefault("PCI_ID")}".Trim();
    }
}
