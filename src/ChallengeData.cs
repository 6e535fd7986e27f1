/*
 * Holds one challenge's content and timing once deserialized, and records start and end timestamps
 * from Utils.GetTimestamp when StartTimer and EndTimer are called.
 */
using System;
using UnityEngine;

using System.IO;
using Prilalia;

[Serializable]
public class ChallengeData : ISerializationCallbackReceiver
{
    public string Id;
    /// <summary>
    /// Set by GameData to the challenge's position in its array.
    /// </summary>
    public int Index;
    public string Password;

    public long StartDate;

    public long EndDate;

    public ClueData[] Clues;
    private string _outroVideoPath;


    // Text fields :
    public LocalizationField Title, Subtitle, InstructionLocation, InstructionChallenge;
    public LocalizationField CongratulationsTitle, CongratulationsDescription;


    /// <summary>
    /// Unity calls this after filling the fields, so Id is already set: an Id of c1 gives
    /// streamingAssetsPath/Videos/c1.mp4.
    /// </summary>
    public void OnAfterDeserialize()
    {
        // Build the video path
        _outroVideoPath = Path.Combine(Application.streamingAssetsPath, Constants.VideoFolder, Id + '.' + Constants.ChallengeVideoExtension);
    }

    public void OnBeforeSerialize()
    {
       
    }


    public void StartTimer()
    {
        StartDate = Utils.GetTimestamp();
    }


    public void EndTimer()
    {
        EndDate = Utils.GetTimestamp();
    }


    // Getter
    public string OutroVideoPath => _outroVideoPath;

    public override string ToString()
    {
        return "[" + Id + "] " + Title.fr;
    }

    
    
}
