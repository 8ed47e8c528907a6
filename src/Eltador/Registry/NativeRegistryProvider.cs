namespace Eltador.Registry;

public interface IRegistryProvider;

public class NativeRegistryProvider : IRegistryProvider;
