/*
 * Reports the program's informational version, or "unknown" when it has none. The build date is
 * the assembly file's last-write time in UTC, formatted yyyy-MM-dd.
 */
using System.Reflection;

namespace Eltador.RendererHost;

public interface IVersionReader
{
    string ReadProductVersion();

    string ReadBuildDate();
}

public class VersionReader : IVersionReader
{
    /// <summary>
    /// Falls back to this assembly when there is no entry assembly.
    /// </summary>
    private static readonly Assembly Program = Assembly.GetEntryAssembly() ?? typeof(VersionReader).Assembly;

    public string ReadProductVersion()
        => Program.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "unknown";

    public string ReadBuildDate() => File.GetLastWriteTimeUtc(Program.Location).ToString("yyyy-MM-dd");
}
