/*
 * End-to-end tests that play the game through a Game fixture: each builds one, mostly with cached
 * data, drives the screens by commands and checks the text Show returns or components found in the
 * scene. They cover the new game form and its language, the start screen and intro video, popup
 * queuing, the map's tooltips and challenge details, the pattern lock, the challenge screen's
 * timer and clues, the puzzles' solving rules and a full play through to the recap and the saved
 * sessions. Each using declaration disposes its fixture when the test ends, which resets the
 * engine for the next one.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Prilalia.DesignPatterns;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    const string StartGame = "/ScreenManager/Screens/StartGame/";

    [Fact]
    public void NewGameEnablesCreateOnlyForAValidFormAndSwitchesToEnglish()
    {
        using Game game = new Game(cached: true);
        game.Do("click " + Game.Index + "Play");
        Assert.Contains(Game.NewGame + "Create [button, disabled]", game.Show());

        // Loup with 4 players stays disabled while Loups with 4 is accepted below, so here the
        // name alone decides; 4.5 shows the player count must be a whole number.
        game.Do("type " + Game.NewGame + "TeamName Loup", "type " + Game.NewGame + "Players 4");
        Assert.Contains(Game.NewGame + "Create [button, disabled]", game.Show());
        game.Do("type " + Game.NewGame + "TeamName Loups", "type " + Game.NewGame + "Players 4.5");
        Assert.Contains(Game.NewGame + "Create [button, disabled]", game.Show());
        game.Do("type " + Game.NewGame + "Players 4");
        Assert.Contains(Game.NewGame + "Create [button]", game.Show());

        // Language option 1 switches to English, seen both on the start screen and on the index
        // title that was built before the switch.
        game.Do("choose " + Game.NewGame + "Language 1", "click " + Game.NewGame + "Create");
        Assert.Contains(StartGame + "Welcome: Welcome, team Loups!", game.Show());
        Assert.Contains(StartGame + "Start/Label: Start", game.Show());
        Assert.Equal("Team escape", UnityEngine.Object.FindObjectsOfType<LocalizedText>().First(t => t.LocalizationKey == "INDEX.TITLE").Text);
    }

    [Fact]
    public void CreateGameOnAnInvalidFormShowsItsNotificationAndStartsNothing()
    {
        using Game game = new Game(cached: true);
        game.Do("click " + Game.Index + "Play");

        // CreateGame is called directly, past the disabled button, to reach the form check itself.
        Game.Find<NewGame>().CreateGame();

        Assert.Contains("/NotificationManager/Notification(Clone)/Text: Fom is invalid, please check all fields", game.Show());
        // A failed form check makes no session.
        Assert.Null(Game.Find<GameManager>().CurrentSession);
    }

    [Fact]
    public void StartWelcomesTheTeamThenPlaysTheIntroThenShowsTheMap()
    {
        using Game game = new Game(cached: true);
        // With no language chosen the welcome is in French.
        game.Do("click " + Game.Index + "Play", "type " + Game.NewGame + "TeamName Les Loups", "type " + Game.NewGame + "Players 4", "click " + Game.NewGame + "Create");
        Assert.Contains(StartGame + "Welcome: Bienvenue, équipe Les Loups !", game.Show());

        game.Do("click " + StartGame + "Start");
        Assert.Contains("/ScreenManager/Screens/Video/Player [video: Introduction.mp4]", game.Show());

        // 1.2 seconds of engine time let the intro end and its video screen go away.
        game.Do("wait 1.2");
        Assert.Contains(Game.Map + "Title: La carte", game.Show());
        Assert.DoesNotContain("/ScreenManager/Screens/Video", game.Show());
    }

    [Fact]
    public void AVideoThatCannotBeReadEndsAtOnce()
    {
        using Game game = new Game(cached: true);
        // streamingAssetsPath is moved to the data copy so the intro cannot be read; the English
        // map must still come up within NewGameToMap's waits.
        Application.streamingAssetsPath = game.Data;

        game.NewGameToMap();

        Assert.Contains(Game.Map + "Title: The map", game.Show());
    }

    [Fact]
    public void APopupQueuedBeforeThePopupManagerStartsIsShown()
    {
        using Game game = new Game(cached: true, start: false);
        Application.persistentDataPath = game.Persistent;
        // Sets by hand what Game.Start passes to Host: the persistent folder and the data URL.
        Scenes.Register("http://127.0.0.1:" + game.Port + "/game/data");
        SceneManager.LoadScene("Boot", LoadSceneMode.Single);
        // The popup is queued before Engine.Run gives the manager its first frame.
        Singleton<PopupManager>.Instance.AddPopup("Bienvenue");
        Engine.Run(1);

        CanvasGroup overlay = Game.Find<PopupManager>().GetComponent<CanvasGroup>();
        // An overlay that is visible and blocks raycasts shows the early popup was taken up once
        // the manager started.
        Assert.True(overlay.blocksRaycasts);
        Assert.Equal(1f, overlay.alpha);
    }

    [Fact]
    public void MapQueuesItsPopupOpensTooltipsAndShowsAChallengesDetails()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();
        // Added while the map popup is up, so it waits its turn and shows only after MapPopup is
        // closed.
        Singleton<PopupManager>.Instance.AddPopup("Second");
        game.Do("wait 0.5");
        Assert.Contains("/PopupManager/MapPopup(Clone)/Text: Pick a challenge on the map and draw its pattern.", game.Show());
        Assert.DoesNotContain("BasicPopup", game.Show());
        game.Do("click /PopupManager/MapPopup(Clone)/Close", "wait 0.5");
        Assert.Contains("/PopupManager/BasicPopup(Clone)/Description: Second", game.Show());
        Assert.DoesNotContain("MapPopup", game.Show());

        // Each Next moves on to the following tip; the last tip has no Next, and CloseTips removes
        // them all.
        game.Do("click " + Game.Map + "Help", "wait 0.5");
        Assert.Contains(Game.Map + "Tooltips/Tip1/Text: Each button", game.Show());
        game.Do("click " + Game.Map + "Tooltips/Tip1/Next", "wait 0.5");
        Assert.DoesNotContain("Tip1", game.Show());
        Assert.Contains(Game.Map + "Tooltips/Tip2/Text: Draw the challenge's pattern", game.Show());
        game.Do("click " + Game.Map + "Tooltips/Tip2/Next", "wait 0.5");
        Assert.Contains(Game.Map + "Tooltips/Tip3/Text", game.Show());
        Assert.DoesNotContain("Tip3/Next", game.Show());
        game.Do("click " + Game.Map + "CloseTips", "wait 0.5");
        Assert.DoesNotContain("Tooltips", game.Show());

        game.Do("click " + Game.Map + "Challenges/infinitelist");
        Assert.Contains(Game.Map + "Details/ChallengeTitle: The endless list", game.Show());
        // Selecting a challenge loads its password into the pattern lock.
        Assert.Equal("04812", Game.Find<PatternUnlock>().password);
    }

    [Fact]
    public void PatternLockOpensTheChallengeForItsPatternBackwardsWithCrossedCircles()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();

        // A wrong pattern opens nothing; the wait of 1 second comes before the next try.
        game.OpenChallenge("pelemele", "0 1");
        Assert.DoesNotContain("/Challenge/", game.Show());
        game.Do("wait 1");

        // 3 0 is the 0 3 the other tests draw for this challenge, drawn backwards, and it opens
        // the challenge in place of the screen manager's screens.
        game.OpenChallenge("pelemele", "3 0");
        Assert.Contains("/Challenge/Title: The jumble", game.Show());
        Assert.DoesNotContain("/ScreenManager", game.Show());
    }

    [Fact]
    public void ChallengeScreenShowsItsTextsTimerAndTimedClues()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();
        game.OpenChallenge("infinitelist", "0 12");

        string screen = game.Show();
        Assert.Contains("/Challenge/Subtitle: Scroll the three strips.", screen);
        Assert.Contains("/Challenge/Chapter: Chapter 2", screen);
        Assert.Contains("/Challenge/Time: Time: 00:00", screen);
        // Right after opening, the timer reads zero and the first clue is still locked.
        Assert.Contains("/Challenge/Clues/Clue1 [button, disabled]", screen);

        // Both real time (Thread.Sleep) and engine time (wait 3) pass before the timer and the
        // clues are checked again; only Clue1 has unlocked by then.
        Thread.Sleep(1100);
        game.Do("wait 3");
        screen = game.Show();
        Assert.DoesNotContain("Time: 00:00", screen);
        Assert.Contains("/Challenge/Clues/Clue1 [button]", screen);
        Assert.Contains("/Challenge/Clues/Clue2 [button, disabled]", screen);

        game.Do("click /Challenge/Clues/Clue1", "wait 0.5");
        Assert.Contains("/PopupManager/BasicPopup(Clone)/Description: The code has three digits.", game.Show());
        // Opening a clue stamps its OpenedDate in the game data, which the session later counts.
        Assert.True(Game.Find<DataManager>().Data.GetChallengeById("infinitelist").Clues[0].OpenedDate > 0);

        // Switching locale relocalizes the chapter text already on screen.
        Singleton<LocalizationManager>.Instance.SetCurrentLocale("FR");
        Assert.Contains("/Challenge/Chapter: Chapitre 2", game.Show());
    }

    [Fact]
    public void ValidateFlashesAnUnsolvedPuzzleCongratulatesASolvedOneAndCloseGoesOn()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();
        game.OpenChallenge("pelemele", "0 3");
        RawImage background = Game.Find<ChallengeScreen>().GetComponentInChildren<RawImage>();
        PlayableDirector timeline = Game.Find<ChallengeScreen>().GetComponentInChildren<PlayableDirector>();

        // An unsolved puzzle turns the background red, back to white within another 1.5 seconds,
        // and leaves the timeline at 0.
        game.Do("click /Challenge/Validate", "wait 0.5");
        Assert.Equal(Color.red, background.color);
        game.Do("wait 1.5");
        Assert.Equal(Color.white, background.color);
        Assert.Equal(0, timeline.time);

        // Clicking Lune, Etoile and Comete solves it, and the timeline then stands at 1.
        game.Do("click /Challenge/Puzzle/Lune", "click /Challenge/Puzzle/Etoile", "click /Challenge/Puzzle/Comete", "click /Challenge/Validate", "wait 1.5");
        Assert.Equal(1, timeline.time);

        // Close plays pelemele.mp4 in place of the challenge, then returns to the map.
        game.Do("click /Challenge/Close");
        Assert.DoesNotContain("/Challenge/", game.Show());
        Assert.Contains("[video: pelemele.mp4]", game.Show());
        game.Do("wait 1.5");
        Assert.Contains(Game.Map + "Title: The map", game.Show());
    }

    [Fact]
    public void PeleMeleIsSolvedByExactlyItsGoodItems()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();
        game.OpenChallenge("pelemele", "0 3");
        PeleMele peleMele = Game.Find<PeleMele>();
        int successes = 0;
        // Counts OnSuccess calls so the test can check that none fires for a wrong set.
        peleMele.OnSuccess.AddListener(_ => successes++);

        // Clicks toggle items: these five leave Etoile, Arbre and Comete picked, one item wrong
        // and Lune missing.
        game.Do("click /Challenge/Puzzle/Lune", "click /Challenge/Puzzle/Etoile", "click /Challenge/Puzzle/Arbre", "click /Challenge/Puzzle/Comete", "click /Challenge/Puzzle/Lune");
        Assert.False(peleMele.IsResolved());
        Assert.Equal(0, successes);
        // Lune back on and Arbre off leave exactly Lune, Etoile and Comete.
        game.Do("click /Challenge/Puzzle/Lune", "click /Challenge/Puzzle/Arbre");
        Assert.True(peleMele.IsResolved());
        Assert.NotEqual(0, successes);
    }

    [Fact]
    public void StripsAndWheelsAreSolvedWhenTheirDigitsSpellTheCode()
    {
        using Game game = new Game(cached: true);
        game.NewGameToMap();
        game.OpenChallenge("infinitelist", "0 12");
        // Each drag is followed by a wait so the strip can settle before the next one.
        game.Do("drag /Challenge/Puzzle/Strip1 100", "wait 2", "drag /Challenge/Puzzle/Strip2 200", "wait 2");
        Assert.False(Game.Find<InfiniteList>().IsResolved());
        game.Do("drag /Challenge/Puzzle/Strip3 -100", "wait 2");
        // Show reports each strip's settled digit; Strip3 now shows 9.
        Assert.Contains("/Challenge/Puzzle/Strip3 [strip: 9]", game.Show());
        Assert.True(Game.Find<InfiniteList>().IsResolved());

        game.Do("click /Challenge/Close", "wait 1.5");
        // Close and its video lead back to the map, where slotwheels is opened with its own
        // pattern.
        game.OpenChallenge("slotwheels", "0 15");
        game.Do("drag /Challenge/Puzzle/Wheel1 200", "wait 3", "drag /Challenge/Puzzle/Wheel2 400", "wait 3");
        Assert.False(Game.Find<MultipleSlotWheels>().IsResolved());
        game.Do("drag /Challenge/Puzzle/Wheel3 -200", "wait 3");
        Assert.Contains("/Challenge/Puzzle/Wheel3 [wheel: 7]", game.Show());
        Assert.True(Game.Find<MultipleSlotWheels>().IsResolved());
    }

    [Fact]
    public void PlayingThroughShowsTheRecapSavesTheSessionAndQuitShowsTheIndex()
    {
        using Game game = new Game(cached: true);

        // Runs example/play.txt up to, but not including, the Quit click, which leaves the recap
        // screen up.
        game.PlayUntil("click /ScreenManager/Screens/Recap/Quit");

        string screen = game.Show();
        Assert.Contains("/ScreenManager/Screens/Recap/Time: 0:00", screen);
        Assert.Contains("/ScreenManager/Screens/Recap/Clues: 1", screen);
        // With one clue used, four stars are on and Star5 is off.
        Assert.Equal(4, screen.Split('\n').Count(l => l.EndsWith("[image: StarOn]")));
        Assert.Contains("/ScreenManager/Screens/Recap/Stars/Star5 [image: StarOff]", screen);
        // Exactly one session file must be saved under Sessions.
        SimpleSessionData session = JsonUtility.FromJson<SimpleSessionData>(File.ReadAllText(Directory.GetFiles(Path.Combine(game.Persistent, "Sessions")).Single()));
        Assert.Equal("Les Loups", session.Team.Name);
        Assert.Equal(new[] { "pelemele", "infinitelist", "slotwheels" }, session.Challenges.Select(c => c.Id));
        Assert.True(session.Challenges[0].Clues[0].OpenedDate > 0);
        // In the example play only pelemele's first clue was opened.
        Assert.Equal(0, session.Challenges[0].Clues[1].OpenedDate);

        game.Do("click /ScreenManager/Screens/Recap/Quit");
        Assert.Contains(Game.Index + "Title: Évasion en équipe", game.Show());
        Assert.Contains("Les Loups", File.ReadAllText(Directory.GetFiles(game.Received).Single()));
    }

    [Fact]
    public void ASecondGameInTheSameRunWelcomesItsOwnTeamAndCountsOnlyItsOwnClues()
    {
        using Game game = new Game(cached: true);
        const string Quit = "click /ScreenManager/Screens/Recap/Quit";
        // The first game is played in French (Language 0) and quit.
        game.PlayUntil(Quit, l => l.Replace("Language 1", "Language 0"));
        game.Do(Quit, "wait 0.5");

        // The second drops every line with Clue in it, so no clue is opened, and renames the team.
        game.PlayUntil(Quit, l => l.Contains("Clue") ? "" : l.Replace("Language 1", "Language 0").Replace("Les Loups", "Les Ours"));

        // The welcome names the second team, not the first.
        Assert.Equal("Bienvenue, équipe Les Ours !", UnityEngine.Object.FindObjectsOfType<LocalizedText>().First(t => t.LocalizationKey == "STARTGAME.WELCOME").Text);
        string screen = game.Show();
        Assert.Contains("/ScreenManager/Screens/Recap/Clues: 0", screen);
        // With no clue used, all five stars are on.
        Assert.Equal(5, screen.Split('\n').Count(l => l.EndsWith("[image: StarOn]")));
        // Both sessions are on disk; only the one for Les Ours is checked, and none of its clues
        // carries an OpenedDate from the first game.
        SimpleSessionData session = Directory.GetFiles(Path.Combine(game.Persistent, "Sessions")).Select(f => JsonUtility.FromJson<SimpleSessionData>(File.ReadAllText(f))).Single(s => s.Team.Name == "Les Ours");
        Assert.All(session.Challenges.SelectMany(c => c.Clues), c => Assert.Equal(0, c.OpenedDate));
    }
}
