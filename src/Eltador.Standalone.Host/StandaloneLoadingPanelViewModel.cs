/*
 * Chooses the loading panel's images. A custom loading screen from the customization provider
 * replaces the default background and removes the foreground. Without one, both defaults are used.
 */
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace Eltador.StandaloneHost;

public class StandaloneLoadingPanelViewModel
{
    private IStandaloneCustomizationProvider _standaloneCustomizationProvider;

    public StandaloneLoadingPanelViewModel(IStandaloneCustomizationProvider standaloneCustomizationProvider)
    {
        _standaloneCustomizationProvider = standaloneCustomizationProvider;
    }

    public Uri BackgroundPath
    {
        get
        {
            if (!TryGetCustomLoadingScreen(out var loadingScreenPath))
            {
                return LoadingPanelViewModel.DefaultLoadingBackgroundPath;
            }

            return loadingScreenPath;
        }
    }

    public Uri? ForegroundPath
    {
        get
        {
            // With a custom screen, null tells the view there is no foreground image.
            if (!TryGetCustomLoadingScreen(out _))
                return LoadingPanelViewModel.DefaultLoadingForegroundPath;

            return null;
        }
    }

    /// <summary>
    /// Queries the provider on every call. UriKind.Absolute makes the Uri constructor throw unless
    /// the provider returns an absolute path.
    /// </summary>
    private bool TryGetCustomLoadingScreen([NotNullWhen(true)] out Uri? loadingScreenPath)
    {
        if (_standaloneCustomizationProvider.CustomLoadingScreen is { } customLoadingScreenPath)
        {
            loadingScreenPath = new Uri(customLoadingScreenPath, UriKind.Absolute);
            return true;
        }

        loadingScreenPath = null;
        return false;
    }
}
