/*
 * Supplies the standalone window caption, custom loading screen and custom icon from files next to
 * the executable. Each value is computed once, on first access, through its Lazy field and cached
 * after that. Nothing touches the disk until a property is first read.
 */
using Eltador.ViewModels;

namespace Eltador.StandaloneHost;

public class StandaloneHostCustomizationProvider : IStandaloneCustomizationProvider
{
    private readonly Lazy<string> _caption;

    private readonly Lazy<string?> _customLoadingScreen;
    
    private readonly Lazy<string?> _customIcon;

    public StandaloneHostCustomizationProvider()
    {
        _caption = new Lazy<string>(ReadCaption);
        _customLoadingScreen = new Lazy<string?>(LocateLoadingScreen);
        _customIcon = new Lazy<string?>(LocateIcon);
    }

    /// <summary>
    /// File.ReadAllText throws if the caption file is missing, and the caption is the whole file
    /// text, including any trailing newline.
    /// </summary>
    private static string ReadCaption()
        => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StandaloneCaption.txt"));

    public string Caption => _caption.Value;

    /// <summary>
    /// Any extension matches. If several files match, whichever GetFiles returns first wins. Null
    /// means no custom screen.
    /// </summary>
    private static string? LocateLoadingScreen()
        => Directory.GetFiles(AppContext.BaseDirectory, "StandaloneLoadingScreen.*", SearchOption.TopDirectoryOnly).FirstOrDefault();

    public string? CustomLoadingScreen => _customLoadingScreen.Value;
    
    private static string? LocateIcon()
        => Directory.GetFiles(AppContext.BaseDirectory, "StandaloneIcon.*", SearchOption.TopDirectoryOnly).FirstOrDefault();

    public string? CustomIcon => _customIcon.Value;
}
