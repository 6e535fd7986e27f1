/*
 * Xunit tests that drive the game through a Game harness. The constructor flags choose whether the
 * data server is up, whether a cached data file already exists, and whether the app starts at
 * once. Tests read the screen as text lines from Show and act through Do with "click <path>" and
 * "wait <seconds>" commands. Helpers that edit data or session files must run before Start, so
 * those tests pass start: false and call Start afterwards. The last test serves StreamingAssets
 * over its own HttpListener and checks locale loading from both a folder and a URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartDownloadsAndCachesTheDataThenShowsTheIndexInFrench()
    {
        using Game game = new Game();

        // The cached copy in Persistent must match the server's Data copy exactly, so the first
        // start wrote it unchanged.
        Assert.Equal(File.ReadAllText(Path.Combine(game.Data, "game_data.json")), File.ReadAllText(Path.Combine(game.Persistent, "game_data.json")));
        Assert.Contains(Game.Index + "Title: Évasion en équipe", game.Show());
        Assert.Contains(Game.Index + "Play/Label: Jouer", game.Show());
    }

    [Fact]
    public void LaterStartWithTheServerDownUsesTheCachedData()
    {
        using Game game = new Game(serverUp: false, cached: true);

        Assert.Contains(Game.Index + "Title: Évasion en équipe", game.Show());
    }

    [Fact]
    public void NoDataAndNoServerShowsNothing()
    {
        using Game game = new Game(serverUp: false);

        // With no data at all, no line under /ScreenManager means no screen was opened.
        Assert.DoesNotContain("/ScreenManager", game.Show());
    }

    static void PublishVersion2(Game game)
    {
        string data = Path.Combine(game.Data, "game_data.json");
        // Replace only matches the exact text "Version": 1 with one space, so a differently
        // formatted file would stay at version 1.
        File.WriteAllText(data, File.ReadAllText(data).Replace("\"Version\": 1", "\"Version\": 2"));
        // The published latest version, 2, is now above the cached 1, so the index should offer an
        // update.
        File.WriteAllText(Path.Combine(game.Data, "latest-data-version.txt"), "2");
    }

    [Fact]
    public void IndexOffersANewerVersionAndUpdateReplacesTheCache()
    {
        using Game game = new Game(cached: true, start: false);
        // Files must change before Start, because the version check runs when the app starts.
        PublishVersion2(game);
        game.Start();

        string screen = game.Show();
        Assert.Contains("/NotificationManager/Notification(Clone)/Text: De nouvelles données sont disponibles.", screen);
        Assert.Contains("/NotificationManager/Notification(Clone)/Btns/Callback/Label: Mettre à jour", screen);
        Assert.Contains("/NotificationManager/Notification(Clone)/Btns/Close/Label: Plus tard", screen);

        // The half-second wait gives the download and the reload time to finish before the checks.
        game.Do("click /NotificationManager/Notification(Clone)/Btns/Callback", "wait 0.5");

        Assert.Contains("\"Version\": 2", File.ReadAllText(Path.Combine(game.Persistent, "game_data.json")));
        // The in-memory data must be reloaded too, not just the cached file.
        Assert.Equal(2, Game.Find<DataManager>().Data.Version);
        screen = game.Show();
        Assert.Contains("Text: Les données ont été mises à jour.", screen);
        Assert.DoesNotContain("De nouvelles données", screen);
    }

    [Fact]
    public void LaterDismissesTheUpdateNotification()
    {
        using Game game = new Game(cached: true, start: false);
        PublishVersion2(game);
        game.Start();

        game.Do("click /NotificationManager/Notification(Clone)/Btns/Close", "wait 0.5");

        Assert.DoesNotContain("/NotificationManager", game.Show());
        // Choosing "Plus tard" keeps the version 1 cache untouched.
        Assert.Contains("\"Version\": 1", File.ReadAllText(Path.Combine(game.Persistent, "game_data.json")));
    }

    [Fact]
    public void ScreensNavigateThroughTheEventManager()
    {
        using Game game = new Game();

        // Both accessors must return the same EventManager object.
        Assert.Same(EventManager.instance, EventManager.Instance);
        Game.Find<Index>().ValidateScreen();
        game.OpenSettings();
        Assert.Contains(Game.Settings + "Title: Réglages", game.Show());
        Assert.DoesNotContain(Game.Index, game.Show());

        // The clicks run in order: Back returns to the index, then Play opens the new game screen
        // in place of the other screens.
        game.Do("click " + Game.Settings + "Back", "click " + Game.Index + "Play");
        string screen = game.Show();
        Assert.Contains(Game.NewGame + "Title: Nouvelle partie", screen);
        Assert.DoesNotContain(Game.Index, screen);
        Assert.DoesNotContain(Game.Settings, screen);
    }

    [Fact]
    public void AScreenWithForceDebugIsShownAlone()
    {
        // This is a static value set before the Game is built, so the forced screen is in place
        // when the scenes load.
        Scenes.ForcedScreen = "Settings";
        using Game game = new Game();

        string screen = game.Show();
        Assert.Contains(Game.Settings + "Title: Réglages", screen);
        // Every screen line except those of Settings must be absent.
        Assert.DoesNotContain(screen.Split('\n'), l => l.StartsWith("/ScreenManager") && !l.StartsWith(Game.Settings));
    }

    static void SaveSession(Game game, long startDate, string team)
    {
        Directory.CreateDirectory(Path.Combine(game.Persistent, "Sessions"));
        // The file name is the start date in seconds, and the JSON holds the team name and that
        // date.
        File.WriteAllText(Path.Combine(game.Persistent, "Sessions", startDate + ".json"), "{\"Team\":{\"name\":\"" + team + "\"},\"StartDate\":" + startDate + "}");
    }

    [Fact]
    public void SettingsListsUnsynchronizedSessionsAndSyncsThem()
    {
        using Game game = new Game(serverUp: false, cached: true, start: false);
        SaveSession(game, 86400, "Les Loups");
        SaveSession(game, 172800, "Les Ours");
        game.Start();
        game.OpenSettings();

        string screen = game.Show();
        Assert.Contains(Game.Settings + "DataVersion: Version des données : 1", screen);
        Assert.Contains(Game.Settings + "AppVersion: Version de l'application : 1.0.0", screen);
        Assert.Contains(Game.Settings + "SessionsTitle: Sessions non synchronisées (2)", screen);
        Assert.Contains(Game.Settings + "Sessions/SessionRow(Clone)/Date: 02/01/1970", screen);
        Assert.Contains(Game.Settings + "Sessions/SessionRow(Clone)/TeamName: Les Ours", screen);
        Assert.Contains(Game.Settings + "Sync [button]", screen);

        // The server is down, so the send fails and both sessions stay listed.
        game.Do("click " + Game.Settings + "Sync");
        Assert.Contains("Text: L'envoi d'une session a échoué.", game.Show());
        Assert.Contains("Sessions non synchronisées (2)", game.Show());

        // Once the server is up, the same click sends both sessions.
        game.StartServer();
        game.Do("click " + Game.Settings + "Sync");
        screen = game.Show();
        Assert.Contains("Text: 2 session(s) synchronisée(s).", screen);
        Assert.Contains("Sessions non synchronisées (0)", screen);
        Assert.DoesNotContain("SessionRow", screen);
        Assert.Contains(Game.Settings + "Sync [button, disabled]", screen);
        // Each synced session arrives as one received file, and its local file is deleted.
        Assert.Equal(2, Directory.GetFiles(game.Received).Length);
        Assert.Empty(Directory.GetFiles(Path.Combine(game.Persistent, "Sessions")));
    }

    [Fact]
    public void SearchUpdateSaysTheDataIsUpToDate()
    {
        using Game game = new Game();
        game.OpenSettings();

        game.Do("click " + Game.Settings + "SearchUpdate");

        Assert.Contains("/NotificationManager/Notification(Clone)/Text: Les données sont à jour.", game.Show());
    }

    [Fact]
    public void NotificationsCloseAfterTheirLifetimeAndTheOnesBelowMoveUp()
    {
        using Game game = new Game(cached: true);
        game.OpenSettings();

        // Notification A appears at t=0 and B at t=1. At t=1.5 both exist, with A at y 0 and B
        // stacked 60 units below.
        game.Do("click " + Game.Settings + "SearchUpdate", "wait 1", "click " + Game.Settings + "SearchUpdate", "wait 0.5");
        Assert.Equal(new[] { 0f, -60f }, UnityEngine.Object.FindObjectsOfType<Notification>().Select(n => ((RectTransform)n.transform).anchoredPosition.y));

        // At t=3.7, A (age 3.7) is gone and B (age 2.7) remains and has moved up to y 0.
        game.Do("wait 2.2");
        Notification last = Assert.Single(UnityEngine.Object.FindObjectsOfType<Notification>());
        // The comparison uses three decimal places so a position reached by motion still matches
        // 0.
        Assert.Equal(0f, ((RectTransform)last.transform).anchoredPosition.y, 3);

        // At t=5.2, B (age 4.2) has closed too.
        game.Do("wait 1.5");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Notification>());
    }

    [Fact]
    public void ThreeQuickClicksOpenSettingsAndTwoOrSlowOnesDoNot()
    {
        using Game game = new Game();
        string logo = "click " + Game.Index + "Logo";

        // Two quick clicks are not enough.
        game.Do(logo, logo, "wait 0.5");
        Assert.DoesNotContain(Game.Settings, game.Show());
        // Three clicks 0.4 s apart are too slow to count.
        game.Do(logo, "wait 0.4", logo, "wait 0.4", logo, "wait 0.4");
        Assert.DoesNotContain(Game.Settings, game.Show());

        game.OpenSettings();
        Assert.Contains(Game.Settings, game.Show());
    }

    /// <summary>Also where StreamingAssets is a URL: a missing file is answered 404 with a body.</summary>
    [Fact]
    public void SeparateFilesLocalizationLoadsEachLocaleFileWithTheFrenchOneAsFallback()
    {
        // A free local port keeps this listener from clashing with anything else.
        string url = "http://127.0.0.1:" + Game.FreePort();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add(url + "/");
        server.Start();
        // The background loop maps each request path onto the repository's StreamingAssets folder.
        // A missing file gets status 404 with a "Not found" body, not an empty reply.
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = server.GetContext();
                string file = Path.Combine(Game.Repository, "StreamingAssets", context.Request.Url.AbsolutePath.TrimStart('/'));
                bool found = File.Exists(file);
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.OutputStream.Write(found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("Not found"));
                context.Response.Close();
            }
        });

        // The same checks run twice: once with a folder path and once with the HTTP URL.
        foreach (string streamingAssets in new[] { Path.Combine(Game.Repository, "StreamingAssets"), url })
        {
            // Reset clears state between runs, so each localization manager starts fresh.
            Engine.Reset();
            Application.streamingAssetsPath = streamingAssets;
            SeparateFilesLocalizationManager localization = new GameObject("Localization").AddComponent<SeparateFilesLocalizationManager>();
            // Running the engine 0.1 s lets the locale load finish before IsReady is checked.
            Engine.Run(0.1f);

            Assert.True(localization.IsReady());
            Assert.Equal("Jouer", localization.GetTextForKey("INDEX.PLAY"));
            localization.SetCurrentLocale("EN");
            Engine.Run(0.1f);
            Assert.Equal("Play", localization.GetTextForKey("INDEX.PLAY"));
            // No DE text exists, so French fills in as the fallback.
            localization.SetCurrentLocale("DE");
            Engine.Run(0.1f);
            Assert.Equal("Jouer", localization.GetTextForKey("INDEX.PLAY"));
            // An unknown key throws instead of returning text.
            Assert.ThrowsAny<Exception>(() => localization.GetTextForKey("NO.SUCH.KEY"));
        }
        // The final reset leaves the engine clean after the last run.
        Engine.Reset();
    }
}
