/*
 * A single localization key and its text, read from JSON.
 */
using System;

[Serializable]
public class LocalizationDataItem
{
    public string key;
    public string value;
}
