/*
 * Lists UI languages: English first, then each culture subfolder next to the assembly that holds
 * an Eltador.resources.dll satellite.
 */
using System.Globalization;

namespace Eltador.RendererHost.EltadorSettings;

public class LanguagesProvider
{
    public LanguagesProvider()
    {
        var directory = Path.GetDirectoryName(typeof(LanguagesProvider).Assembly.Location)!;
        // Folder names are read as culture names, so folder "de" becomes CultureInfo "de". Folders
        // without the satellite file are skipped.
        SupportedLanguages = Directory.GetDirectories(directory)
            .Where(culture => File.Exists(Path.Combine(culture, "Eltador.resources.dll")))
            .Select(culture => CultureInfo.GetCultureInfo(Path.GetFileName(culture)))
            .Prepend(AssemblyDefaultLanguage)
            .ToArray();
    }

    public IReadOnlyCollection<CultureInfo> SupportedLanguages { get; }

    public CultureInfo AssemblyDefaultLanguage { get; } = CultureInfo.GetCultureInfo("en");
}
