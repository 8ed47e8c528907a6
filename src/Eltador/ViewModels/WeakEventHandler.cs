namespace Eltador.ViewModels;

public static class WeakEventHandler
{
    public static event UnhandledExceptionEventHandler? FinalizerUnsubscribeException;
}
