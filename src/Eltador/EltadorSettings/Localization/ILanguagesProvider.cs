using System.Globalization;

namespace Eltador.EltadorSettings.Localization;

public interface ILanguagesProvider
{
    CultureInfo ActiveLanguage { get; }
}
