/*
 * Serves localized strings from the localization tables inside DataManager's game data. Start
 * waits until DataManager is ready, loads the default locale into a key-to-text dictionary, and
 * only then sets ready. SetCurrentLocale reloads when the code differs from the loaded one and
 * asks every LocalizedText in the scene to refresh. Lookups return the key itself when no table is
 * loaded or the key is absent.
 */
using Prilalia.DesignPatterns;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class LocalizationManager : Singleton<LocalizationManager>
{
    public const string FILE_EXTENSION = ".json";
    public const string FOLDER_IN_STREAMMING_ASSETS_NAME = "Locale";
    public const string FILENAME_PREFIX = "locale_";

    bool ready = false;

    StringBuilder filenameStringBuilder = new StringBuilder();
    string loadedJsonText = "";

    Dictionary<string, string> localizedDictionary;
    LocalizationData loadedData;
    string loadedLanguage;

    IEnumerator Start()
    {
        while(!Singleton<DataManager>.Instance.IsReady())
        {
            yield return null;
        }

        loadedLanguage =  LocaleHelper.GetDefaultSupportedLanguageCode();
        LoadLanguageData(loadedLanguage);

        ready = true;

        // These working fields are reset after the load; lookups use only localizedDictionary.
        filenameStringBuilder = new StringBuilder();
        loadedJsonText = "";
        loadedData = null;
    }

    public void SetCurrentLocale(string languageCode)
    {
        if (loadedLanguage != languageCode)
        {
            UpdateCurrentLocale(languageCode);
        }
    }

    void UpdateCurrentLocale(string languageCode)
    {
        LoadLanguageData(languageCode);
        // Texts are refreshed even when the locale wasn't found, so they show the previous
        // language again; loadedLanguage keeps its old value, so a later call with the same code
        // tries again.
        InvalidateTexts();
    }

    void LoadLanguageData(string languageCode)
    {
        // If the locale is missing, the previous dictionary and CurrentLocale stay.
        if(Singleton<DataManager>.Instance.Data.LocalizationDictionnary.TryGetValue(languageCode, out loadedData))
        {
            loadedLanguage = languageCode;
            localizedDictionary = new Dictionary<string, string>(loadedData.items.Count);

            loadedData.items.ForEach((LocalizationDataItem item) =>
            {
                try
                {
                    // A duplicate key makes Add throw; the error is logged and the first value is
                    // kept.
                    localizedDictionary.Add(item.key, item.value);
                }
                catch (System.Exception e) {
                    Debug.Log(e.Message);
                }
            });
        }
        else
        {
            Debug.Log(languageCode + " not found in game data localization");
        }
    }

    private void InvalidateTexts()
    {
        LocalizedText[] texts = FindObjectsOfType<LocalizedText>();
        foreach (LocalizedText text in texts)
        {
            text.InvalidateText();
        }
    }

    public bool IsReady()
    {
        return ready;
    }

    public string GetTextForKey(string localizationKey)
    {
        if (localizedDictionary == null)
        {
            Debug.LogWarning("No localization data found...");
            return localizationKey;
        }

        if (localizedDictionary.ContainsKey(localizationKey))
        {
            return localizedDictionary[localizationKey];
        }

        Debug.LogWarning(string.Format("Missing localization for key: {0} and language: {1}.", localizationKey, loadedLanguage));
        
        return localizationKey;
    }

    public string CurrentLocale
    {
        get { return loadedLanguage; }
    }
}
