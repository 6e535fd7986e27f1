/*
 * The session shape written to and read from session files, exposed as public fields.
 */
using Prilalia;
using System;
using UnityEngine;

[Serializable]
public class SimpleSessionData
{
    public SessionChallengeData[] Challenges;

    public Team Team;

    public string DeviceId;

    public long StartDate;

    public long EndDate;
}
