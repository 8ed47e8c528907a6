namespace Eltador.Logging.Collection;

public interface ILogFileCollector;

public class SmartLogFileFilter;
