/*
 * Installs the Fluent theme and registers one secondary-text brush for each theme variant. A
 * control that looks up that key gets the brush for the active Dark or Light variant.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;

namespace Eltador.AvaloniaTheme;

public class EltadorApp : Application
{
    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        // BrushKey builds the key "Eltador.Brush.TextSecondary", the same string a XAML BrushKey
        // lookup produces. Equal RGB channels give gray, lighter for Dark and darker for Light.
        Resources.ThemeDictionaries[ThemeVariant.Dark] = new ResourceDictionary
        {
            [new BrushKey("TextSecondary").Key] = new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB0)),
        };
        Resources.ThemeDictionaries[ThemeVariant.Light] = new ResourceDictionary
        {
            [new BrushKey("TextSecondary").Key] = new SolidColorBrush(Color.FromRgb(0x50, 0x50, 0x50)),
        };
    }
}
