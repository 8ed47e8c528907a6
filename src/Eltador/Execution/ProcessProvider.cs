namespace Eltador.Execution;

public interface IProcessProvider;

public class ProcessProvider : IProcessProvider;

public class ShellExecutor;
