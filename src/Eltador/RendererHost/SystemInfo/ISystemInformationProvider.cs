namespace Eltador.RendererHost.SystemInfo;

public interface ISystemInformationProvider;
