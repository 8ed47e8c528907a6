/*
 * Two XAML markup extensions: a one-way converter that turns a Uri into a Bitmap, and a key
 * builder that prefixes brush names.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Eltador.AvaloniaTheme;

public class ImageConverter : MarkupExtension, IValueConverter
{
    /// <summary>
    /// Returning itself lets XAML use the converter inline without declaring it as a resource.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// "avares" URIs are read from embedded assets, and any other Uri is opened as a file by its
    /// LocalPath. Anything that is not a Uri, including a string, yields null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        Uri { Scheme: "avares" } uri => new Bitmap(AssetLoader.Open(uri)),
        Uri uri => new Bitmap(uri.LocalPath),
        _ => null,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

public class BrushKey : MarkupExtension
{
    public BrushKey(string name)
    {
        // For example, "TextSecondary" becomes "Eltador.Brush.TextSecondary".
        Key = $"Eltador.Brush.{name}";
    }

    public string Key { get; }

    public override object ProvideValue(IServiceProvider serviceProvider) => Key;
}
