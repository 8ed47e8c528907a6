/*
 * Maps a requested language code onto one of the renderer's supported languages and makes that
 * language active. The constructor copies the supported list and the default language from the
 * renderer's LanguagesProvider. It also indexes each supported culture by its neutral ancestor.
 * SetActiveLanguage turns the code into a culture and climbs its parent chain until a neutral key
 * matches. If none matches, it falls back to the assembly default, then passes the result to
 * LanguageManager and records it as active.
 */
using Eltador.EltadorSettings.Localization;
using Eltador.Localization;
using Eltador.RendererHost.EltadorSettings;
using System.Globalization;

namespace Eltador.StandaloneHost;

public class StandaloneLanguagesProvider : ILanguagesProvider
{
    private readonly IReadOnlyDictionary<CultureInfo, CultureInfo> _supportedLanguagesNeutralCulture;

    public IReadOnlyCollection<CultureInfo> SupportedLanguages { get; }

    public CultureInfo AssemblyDefaultLanguage { get; }

    public CultureInfo ActiveLanguage { get; private set; }

    public void SetActiveLanguage(string languageCode)
    {
        var candidateLanguage = GetCandidateLanguage(languageCode);
        CultureInfo matchedLanguage;
        
        // For example, "de-AT" is not a key, so the loop moves to its parent "de". If "de" is also
        // missing, being neutral ends the loop with the default.
        while (!_supportedLanguagesNeutralCulture.TryGetValue(candidateLanguage, out matchedLanguage!))
        {
            // The Parent-equals-self test catches the invariant culture, which is its own parent
            // and would otherwise loop forever.
            if (candidateLanguage.IsNeutralCulture || candidateLanguage.Parent.Equals(candidateLanguage))
            {
                matchedLanguage = AssemblyDefaultLanguage;
                break;
            }
            candidateLanguage = candidateLanguage.Parent;
        }
        LanguageManager.SetLanguage(matchedLanguage);
        ActiveLanguage = matchedLanguage;
    }

    private CultureInfo GetCandidateLanguage(string languageCode)
    {
        CultureInfo candidateLanguage;
        // Any code beginning with "zh" takes this branch, not only zh-CN.
        if (languageCode.StartsWith("zh"))
        {
            // some competing Chinese implementations internally define zh-CN as being Simplified Chinese
            // for ease of debugging we hence always map zh-CN to the Simplified Chinese neutral culture
            candidateLanguage = new CultureInfo("zh-Hans");
        }
        else
        {
            // A neutral code such as "fr" becomes a specific culture like fr-FR, which the loop
            // then climbs back to "fr". An unknown code throws CultureNotFoundException.
            candidateLanguage = CultureInfo.CreateSpecificCulture(languageCode);
        }

        return candidateLanguage;
    }

    public StandaloneLanguagesProvider()
    {
        var rendererLanguagesProvider = new LanguagesProvider();

        SupportedLanguages = rendererLanguagesProvider.SupportedLanguages;
        // ToDictionary throws if two supported languages share a neutral culture, such as en-US
        // and en-GB.
        _supportedLanguagesNeutralCulture = SupportedLanguages.ToDictionary(GetNeutralCulture, c => c);

        AssemblyDefaultLanguage = ActiveLanguage = rendererLanguagesProvider.AssemblyDefaultLanguage;
    }

    /// <summary>
    /// Follows Parent links until it reaches a neutral culture, for example fr-CA to fr.
    /// </summary>
    private static CultureInfo GetNeutralCulture(CultureInfo cultureInfo) 
        => cultureInfo.IsNeutralCulture
            ? cultureInfo
            : GetNeutralCulture(cultureInfo.Parent);
}
