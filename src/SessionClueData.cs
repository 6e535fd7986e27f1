/*
 * One clue's id and its opened timestamp, as stored in session files.
 */
using Prilalia;
using System;
using UnityEngine;

[Serializable]
public class SessionClueData
{
    public string Id;
    public long OpenedDate;
}
