/*
 * Holds the deserialized game content and, once Unity has filled it, builds lookups of challenges
 * by Id and of localization entries by locale, numbering challenges by array order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prilalia;

public class GameData : ISerializationCallbackReceiver
{
    [SerializeField]
    public int Date;
    [SerializeField]
    public int Version;
    [SerializeField]
    public ChallengeData[] Challenges;

    // Localization :
    [SerializeField]
    public LocalizationData[] Localization;
    private Dictionary<string, ChallengeData> ChallengeList;


    public void OnAfterDeserialize()
    {
        ChallengeList = new Dictionary<string, ChallengeData>();
        // A duplicate Id makes Dictionary.Add throw, which stops the rest of this build.
        for(int i = 0; i < Challenges.Length; i++)
        {
            Debug.Log("Found challenge : " + Challenges[i].ToString());
            // Position in the array, so the third challenge gets 2.
            Challenges[i].Index = i;
            ChallengeList.Add(Challenges[i].Id, Challenges[i]);
        }

        // Localization :
        _localizationDictionnary = new Dictionary<string, LocalizationData>();
        foreach (var item in Localization)
        {
            // Locales must be unique for the same reason as challenge Ids.
            _localizationDictionnary.Add(item.locale, item);
        }
    }

    public void OnBeforeSerialize()
    {
        
    }

    public ChallengeData GetChallengeById(string challengeId)
    {
        ChallengeData challengeData = null;
        // An unknown Id leaves the value null, so callers get null instead of an exception.
        ChallengeList.TryGetValue(challengeId, out challengeData);
        return challengeData;
    }

    /// <summary>
    /// Replaced by a new dictionary on each deserialization.
    /// </summary>
    Dictionary<string, LocalizationData> _localizationDictionnary = new Dictionary<string, LocalizationData>();
    public Dictionary<string, LocalizationData> LocalizationDictionnary => _localizationDictionnary;


}
