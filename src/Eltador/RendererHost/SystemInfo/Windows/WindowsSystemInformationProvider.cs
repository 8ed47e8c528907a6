namespace Eltador.RendererHost.SystemInfo.Windows;

public class WindowsSystemInformationProvider : ISystemInformationProvider;
