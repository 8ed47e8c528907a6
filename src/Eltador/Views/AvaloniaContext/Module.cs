namespace Eltador.Views.AvaloniaContext;

public class Module : Autofac.Module;
