/*
 * One locale's code with its list of key and text entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LocalizationData
{
    public string locale;
    public List<LocalizationDataItem> items;
}
