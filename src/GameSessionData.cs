/*
 * Records one play session: the team and device at construction, a start timestamp from Start, and
 * at End the challenges, an end timestamp and the count of opened clues. The level rating compares
 * the opened clues with the total counted during End.
 */
using Prilalia;
using System;
using UnityEngine;

[Serializable]
public class GameSessionData
{
    [SerializeField]
    private ChallengeData[] Challenges;

    [SerializeField]
    private Team Team;

    [SerializeField]
    private string DeviceId;

    [SerializeField]
    public long StartDate;

    [SerializeField]
    private long EndDate;

    [SerializeField]
    public int UsedClueCount;

    /// <summary>
    /// This field is not serialized, so a deserialized session has 0 here and rates 5; it is filled
    /// only while GetUsedClueCount runs.
    /// </summary>
    private int ClueCount;

    public GameSessionData(Team Team, string DeviceId)
    {
        this.Team = Team;
        this.DeviceId = DeviceId;
    }

    public void Start()
    {
        StartDate = Utils.GetTimestamp();
    }

    public void End(ChallengeData[] Challenges)
    {
        this.Challenges = Challenges;

        EndDate = Utils.GetTimestamp();

        UsedClueCount = GetUsedClueCount();
    }

    public TimeSpan GetTotalElapsedTime()
    {
        return Utils.DateFromTimestamp(EndDate) - Utils.DateFromTimestamp(StartDate);
    }

    private int GetUsedClueCount()
    {
        int result = 0;
        foreach (ChallengeData challenge in Challenges)
        {
            foreach (ClueData clue in challenge.Clues)
            {
                ClueCount += 1;
                // A clue counts as used only when OpenedDate is positive; zero or a negative value
                // counts as unused.
                if (clue.OpenedDate > 0)
                {
                    result += 1;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Example: 2 of 10 clues used gives 5 - round(0.2 * 5) = 4. Depends on ClueCount set by End;
    /// with no clue counted the rating is 5.
    /// </summary>
    public int GetLevelRating()
    {
        if (ClueCount == 0)
        {
            return 5;
        }

        return 5 - Mathf.RoundToInt((float)UsedClueCount / ClueCount * 5);
    }

    public int GetScore()
    {
        return 0;
    }

    public Team TeamData
    {
        get { return Team; }
    }
}
