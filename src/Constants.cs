/*
 * Folder and extension names for the video files, plus the introduction video's relative path.
 */
using UnityEngine;
using System.IO;

public static class Constants
{

    public static string VideoFolder = "Videos";
    public static string ChallengeVideoExtension = "mp4";
    /// <summary>
    /// Combined once when the class is initialised, so later changes to VideoFolder do not reach
    /// it.
    /// </summary>
    public static string IntroductionVideoName = Path.Combine(VideoFolder, "Introduction.mp4");
}
