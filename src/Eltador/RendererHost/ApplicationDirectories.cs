/*
 * Names the install directory, where renderer files ship, and a per-user writable directory under
 * local application data. RendererResourcesUpdater copies resources from the first into the
 * second.
 */
namespace Eltador.RendererHost;

public interface IApplicationDirectories
{
    string RendererRoot { get; }

    string RendererWriteable { get; }
}

public class ApplicationDirectories : IApplicationDirectories
{
    public string RendererRoot => AppContext.BaseDirectory;

    public string RendererWriteable
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Eltador", "Renderer");
}
