namespace Eltador.SystemInformation;

public record GpuProfile(string Name);

public interface IGpuProfileProvider
{
    Task<GpuProfile> GetPrimaryGpuProfileAsync();
}

public class GpuProfileProvider : IGpuProfileProvider
{
    private readonly IComputerStatsInquirer _computerStatsInquirer;

    public GpuProfileProvider(IComputerStatsInquirer computerStatsInquirer)
    {
        _computerStatsInquirer = computerStatsInquirer;
    }

    public Task<GpuProfile> GetPrimaryGpuProfileAsync()
        => Task.Run(() => new GpuProfile(_computerStatsInquirer.GetMachineInfo().Gpus.FirstOrDefault()
            ?? throw new InvalidOperationException("No GPU found")));
}
