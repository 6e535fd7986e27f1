/*
 * Maps the device's system language to a supported locale code: English gives EN, French gives FR,
 * and any other language falls back to the default, FR.
 */
using UnityEngine;

public class ApplicationLocale
{
    public const string EN = "EN";
    public const string FR = "FR";
}

public static class LocaleHelper
{
    public static string GetSupportedLanguageCode()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return ApplicationLocale.EN;
            case SystemLanguage.French:
                return ApplicationLocale.FR;
            default:
                break;
        }

        return GetDefaultSupportedLanguageCode();
    }

    public static string GetDefaultSupportedLanguageCode()
    {
        return ApplicationLocale.FR;
    }

}
