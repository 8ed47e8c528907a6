using Eltador.Logging.Collection;

namespace Eltador.StandaloneHost;

public class StandaloneHostLogFileCollector : ILogFileCollector;
