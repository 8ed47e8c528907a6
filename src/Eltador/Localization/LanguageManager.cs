using System.Globalization;

namespace Eltador.Localization;

public static class LanguageManager
{
    public static void SetLanguage(CultureInfo culture)
    {
        Feedback.Culture = culture;
        Miscellaneous.Culture = culture;
    }
}
