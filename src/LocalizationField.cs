/*
 * Holds one text in French and English. After Unity deserializes the field, both values are copied
 * into a dictionary keyed FR and EN. Get and Value look up the given locale, or the current
 * LocalizationManager locale when none is given.
 */
using Prilalia.DesignPatterns;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalizationField : ISerializationCallbackReceiver
{
    public string fr;
    public string en;

    public string Get(string locale = null)
    {
        // Only FR and EN are keys, and lookups are case-sensitive; any other code throws
        // KeyNotFoundException.
        if(locale != null)
        {
            return translations[locale];
        }

        return translations[Singleton<LocalizationManager>.Instance.CurrentLocale];
    }

    public string Value
    {
        get { return translations[Singleton<LocalizationManager>.Instance.CurrentLocale]; }
    }

    Dictionary<string, string> translations = new Dictionary<string, string>();

    public void OnAfterDeserialize()
    {
        // Set, not added, so a second deserialization of the same instance takes the new values.
        translations["FR"] = fr;
        translations["EN"] = en;
    }

    public void OnBeforeSerialize()
    {
    }
}
