/*
 * Embedded-asset URIs for the loading panel images. ImageConverter opens such avares URIs through
 * AssetLoader.
 */
namespace Eltador.ViewModels.Renderer;

public static class LoadingPanelViewModel
{
    public static Uri DefaultLoadingBackgroundPath { get; } = new("avares://Eltador/Assets/LoadingBackground.png");

    public static Uri DefaultLoadingForegroundPath { get; } = new("avares://Eltador/Assets/LoadingForeground.png");
}
