/*
 * Loads localized strings from per-locale JSON files in StreamingAssets, such as
 * Locale/locale_fr.json. Start loads the default locale and then sets ready; SetCurrentLocale
 * loads another file and refreshes every LocalizedText in the scene. A file that can't be read
 * falls back to the default locale's file, and a missing default file leaves the previous
 * dictionary in place. File text passes from LoadFileContents to its caller through the shared
 * loadedJsonText field. Unlike LocalizationManager, lookups throw instead of returning the key.
 */
using Prilalia.DesignPatterns;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class SeparateFilesLocalizationManager : Singleton<SeparateFilesLocalizationManager>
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
        loadedLanguage = LocaleHelper.GetDefaultSupportedLanguageCode();

        yield return StartCoroutine(LoadJsonLanguageData(loadedLanguage));

        ready = true;

        filenameStringBuilder = new StringBuilder();
        loadedJsonText = "";
        loadedData = null;
    }

    public void SetCurrentLocale(string languageCode)
    {
        if (loadedLanguage != languageCode)
        {
            // loadedLanguage changes before the load, so CurrentLocale reports the requested code
            // even when its file is missing and the default locale's strings are used.
            loadedLanguage = languageCode;
            StartCoroutine(UpdateCurrentLocale(languageCode));
        }
    }

    IEnumerator UpdateCurrentLocale(string languageCode)
    {
        yield return StartCoroutine(LoadJsonLanguageData(languageCode));

        InvalidateTexts();
    }

    IEnumerator LoadJsonLanguageData(string languageCode)
    {
        string filename = GetPathForLocale(languageCode);

        yield return LoadFileContents(filename);

        // LoadFileContents empties loadedJsonText first, so it is empty after a failed read.
        if (string.IsNullOrEmpty(loadedJsonText))
        {
            // The default code is compared case-insensitively so that the fallback stops at the
            // default; otherwise a missing default file would load itself again.
            if (languageCode.ToLower().Equals(LocaleHelper.GetDefaultSupportedLanguageCode().ToLower()))
            {
                Debug.Log("missing file for default language.");
                yield break;
            }

            // Yielding the nested enumerator runs the default locale's load to completion before
            // this one returns.
            yield return LoadJsonLanguageData(LocaleHelper.GetDefaultSupportedLanguageCode());
        }
        else
        {
            loadedData = JsonUtility.FromJson<LocalizationData>(loadedJsonText);

            // Duplicate keys throw inside Add; they are logged and skipped, so the first value is
            // kept.
            localizedDictionary = new Dictionary<string, string>(loadedData.items.Count);

            loadedData.items.ForEach((LocalizationDataItem item) =>
            {
                try
                {
                    localizedDictionary.Add(item.key, item.value);
                }
                catch (System.Exception e) {
                    Debug.Log(e.Message);
                }
            });

            filenameStringBuilder.Length = 0;
        }
    }

    IEnumerator LoadFileContents(string filePath)
    {
        loadedJsonText = "";

        // Paths with a scheme, as streamingAssetsPath has on some platforms, need a web request;
        // plain paths are read from disk.
        if (filePath.Contains("://"))
        {
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                loadedJsonText = www.downloadHandler.text;
            }
        }
        else if (File.Exists(filePath))
        {
            loadedJsonText = File.ReadAllText(filePath);
        }
        else
        {
            Debug.Log("Can't find file : " + filePath);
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

    string GetPathForLocale(string languageCode)
    {
        filenameStringBuilder.Length = 0;
        // Example: "EN" gives <streamingAssetsPath>/Locale/locale_en.json; the code is lowercased
        // only for the file name.
        filenameStringBuilder.Append(FILENAME_PREFIX).Append(languageCode.ToLower()).Append(FILE_EXTENSION);
        return Path.Combine(Path.Combine(Application.streamingAssetsPath, FOLDER_IN_STREAMMING_ASSETS_NAME), filenameStringBuilder.ToString());
    }

    public bool IsReady()
    {
        return ready;
    }

    public string GetTextForKey(string localizationKey)
    {
        if (localizedDictionary == null)
        {
            throw new System.Exception("You are missing LocalizationManager in the scene. Either add it and remove it before commit or run the app from loading screen.");
        }

        if (localizedDictionary.ContainsKey(localizationKey))
        {
            return localizedDictionary[localizationKey];
        }

        throw new System.Exception(string.Format("Missing localization for key: {0} and language: {1}.", localizationKey, loadedLanguage));
    }

    public string CurrentLocale
    {
        get { return loadedLanguage; }
    }
}
