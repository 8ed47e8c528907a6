/*
 * Base window whose EltadorTheme property sets Avalonia's theme variant. It closes on Escape
 * unless CloseOnEscape is turned off.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;

namespace Eltador.AvaloniaTheme;

public enum EltadorTheme
{
    Light,
    Dark,
}

public class EltadorWindow : Window
{
    private EltadorTheme _eltadorTheme;

    public bool CloseOnEscape { get; set; } = true;

    public EltadorTheme EltadorTheme
    {
        get => _eltadorTheme;
        set
        {
            _eltadorTheme = value;
            // Setting the variant makes the matching ThemeDictionaries entry from EltadorApp apply
            // to this window.
            RequestedThemeVariant = value == EltadorTheme.Dark ? ThemeVariant.Dark : ThemeVariant.Light;
        }
    }

    /// <summary>
    /// Derived windows keep the stock Window style and template instead of looking for one keyed to
    /// their own type.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Window);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Base handling runs first, and the Escape check does not look at e.Handled.
        base.OnKeyDown(e);
        if (CloseOnEscape && e.Key == Key.Escape)
        {
            Close();
        }
    }
}
