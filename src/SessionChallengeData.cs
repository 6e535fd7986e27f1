/*
 * One challenge in a saved session: its id, timestamps and clues.
 */
using Prilalia;
using System;
using UnityEngine;

[Serializable]
public class SessionChallengeData
{
    public string Id;
    public long StartDate;
    public long EndDate;
    public SessionClueData[] Clues;
}
