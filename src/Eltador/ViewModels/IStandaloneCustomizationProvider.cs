namespace Eltador.ViewModels;

public interface IStandaloneCustomizationProvider
{
    string Caption { get; }

    string? CustomLoadingScreen { get; }

    string? CustomIcon { get; }
}
