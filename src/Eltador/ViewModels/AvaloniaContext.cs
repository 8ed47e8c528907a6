using System.Diagnostics.CodeAnalysis;
using Autofac;

namespace Eltador.ViewModels;

/// <summary>
/// Holds the Autofac container for code that has no constructor injection. It stays null until
/// something sets it.
/// </summary>
public static class AvaloniaContext
{
    public static IComponentContext Current { get; set; } = null!;

    /// <summary>
    /// NotNull tells nullable analysis that the field holds a value after the call.
    /// </summary>
    public static void Resolve<T>(this IComponentContext context, [NotNull] ref T field)
        => field = (T)context.Resolve(typeof(T));
}
