/*
 * Checks the game's data model through the stubbed JsonUtility: reading GameData from a small JSON
 * text, rejecting a duplicate challenge id, turning a session's opened clues into a star rating,
 * and Utils' timestamp and distance helpers. Each test parses its own copy of the same constant,
 * so a change made by one test never reaches another.
 */
using System;
using Prilalia;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// The text carries a key GameData does not read ("Unknown"), a stored Index of 7 on the first
    /// challenge and a clue, a2, with no TriggerDelay, so one read checks that unknown keys are
    /// skipped and that indexes are not taken from the text.
    /// </summary>
    const string Json = @"{""Version"": 3, ""Unknown"": true,
      ""Challenges"": [
        {""Id"": ""a"", ""Index"": 7, ""Title"": {""fr"": ""Titre A"", ""en"": ""Title A""},
         ""Clues"": [{""Id"": ""a1"", ""TriggerDelay"": 2}, {""Id"": ""a2""}]},
        {""Id"": ""b"", ""Title"": {""fr"": ""Titre B"", ""en"": ""Title B""}, ""Clues"": [{""Id"": ""b1""}]}],
      ""Localization"": [{""locale"": ""FR"", ""items"": [{""key"": ""K"", ""value"": ""V""}]}, {""locale"": ""EN"", ""items"": []}]}";

    [Fact]
    public void GameDataIsReadWithItsIndexesLookupsAndLocales()
    {
        GameData data = JsonUtility.FromJson<GameData>(Json);

        Assert.Equal(3, data.Version);
        // Index 7 in the text comes back as 0: the indexes follow the order of the Challenges
        // array.
        Assert.Equal(new[] { 0, 1 }, Array.ConvertAll(data.Challenges, c => c.Index));
        Assert.Same(data.Challenges[1], data.GetChallengeById("b"));
        Assert.Null(data.GetChallengeById("missing"));
        // The locale keys are expected in the order of the Localization array, FR before EN.
        Assert.Equal(new[] { "FR", "EN" }, data.LocalizationDictionnary.Keys);
        Assert.Equal("V", data.LocalizationDictionnary["FR"].items[0].value);
        Assert.Equal("Titre A", data.Challenges[0].Title.Get("FR"));
        Assert.Equal("Title B", data.Challenges[1].Title.Get("EN"));
        // The integer 2 in the text is read into a float TriggerDelay.
        Assert.Equal(2f, data.Challenges[0].Clues[0].TriggerDelay);
    }

    [Fact]
    public void ADuplicateChallengeIdThrows()
    {
        // Renaming b to a leaves two challenges with the id a; any exception type passes.
        Assert.ThrowsAny<Exception>(() => JsonUtility.FromJson<GameData>(Json.Replace(@"""Id"": ""b""", @"""Id"": ""a""")));
    }

    [Fact]
    public void SessionCountsOpenedCluesAndRates()
    {
        GameData data = JsonUtility.FromJson<GameData>(Json);
        // Stamping a2 before End makes it the one opened clue among the three clues of both
        // challenges.
        data.Challenges[0].Clues[1].OpenedDate = Utils.GetTimestamp();
        GameSessionData session = new GameSessionData(new Team("Les Loups", 4, "FR"), "device");

        session.Start();
        session.End(data.Challenges);

        Assert.Equal(1, session.UsedClueCount);
        // One clue of three: 5 - round(5 / 3) = 3.
        Assert.Equal(3, session.GetLevelRating());
        Assert.InRange(session.GetTotalElapsedTime(), TimeSpan.Zero, TimeSpan.FromSeconds(5));
        Assert.Equal("Les Loups", session.TeamData.Name);
        // A stored session carries no clue count.
        Assert.Equal(5, JsonUtility.FromJson<GameSessionData>(@"{""UsedClueCount"": 1}").GetLevelRating());
    }

    [Fact]
    public void UtilsConvertsTimestampsAndMeasuresDistances()
    {
        // 86400 seconds is one day after the Unix epoch.
        Assert.Equal(new DateTime(1970, 1, 2), Utils.DateFromTimestamp(86400));
        // The point lies beyond the segment's end at (2,0,0), so the distance is to that end:
        // sqrt(3² + 1²) = sqrt(10), checked to four decimal places.
        float distance = Utils.DistancePointLine(new Vector3(5, 1, 0), Vector3.zero, new Vector3(2, 0, 0));
        Assert.Equal(Math.Sqrt(10), distance, 4);
        // Here the point falls over the segment, at (1,0,0), so the distance is the perpendicular
        // 1.
        Assert.Equal(1f, Utils.DistancePointLine(new Vector3(1, 1, 0), Vector3.zero, new Vector3(2, 0, 0)), 4);
    }
}
