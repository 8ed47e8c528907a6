using Eltador.Logging.Collection;

namespace Eltador.RendererHost.LogCollection;

public class RendererLogFileCollector : ILogFileCollector;
