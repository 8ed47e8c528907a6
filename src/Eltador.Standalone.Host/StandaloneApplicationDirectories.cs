/*
 * Reuses the base directories and answers the renderer-writeable location with the renderer root.
 */
using Eltador.RendererHost;

namespace Eltador.StandaloneHost;

public class StandaloneApplicationDirectories : ApplicationDirectories, IApplicationDirectories
{
    string IApplicationDirectories.RendererWriteable => RendererRoot;
}
