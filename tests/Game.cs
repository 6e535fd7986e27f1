/*
 * Fixture that copies the repository's data folder into fresh temporary folders, serves it from a
 * GameServer on a free loopback port and starts a Host pointed at that server with its own
 * persistent folder. Tests then drive the game with text commands through Do and read the screen
 * back through Show, and the helpers chain the commands of common paths. Dispose stops the server,
 * resets the engine and the forced screen and deletes the folders; as this state is global, test
 * parallelization is turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game started on the example host, with the data server stand-in on a free port.</summary>
public sealed class Game : IDisposable
{
    /// <summary>
    /// Found once for every test; the data and example files are read from under it.
    /// </summary>
    public static readonly string Repository = GameServer.FindRepository();
    public readonly string Persistent = Folder();
    public readonly string Data = Folder();
    /// <summary>
    /// Handed to the server as its third folder; PlayTests looks there for the team's name after
    /// Quit.
    /// </summary>
    public readonly string Received = Folder();
    public readonly int Port;
    GameServer server;
    public Host Host;

    /// <summary>
    /// cached puts game_data.json into the persistent folder before the Host starts; serverUp false
    /// leaves the port with nothing listening; start false lets a test set up paths and scenes
    /// itself and call Start later.
    /// </summary>
    public Game(bool serverUp = true, bool cached = false, bool start = true)
    {
        foreach (string file in Directory.GetFiles(Path.Combine(Repository, "data"))) File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
        if (cached) File.Copy(Path.Combine(Data, "game_data.json"), Path.Combine(Persistent, "game_data.json"));
        // The port is chosen even when no server is started, so Start and a later StartServer
        // always share one address.
        Port = FreePort();
        if (serverUp) StartServer();
        if (start) Start();
    }

    public void Start() { Host = new Host(Persistent, "http://127.0.0.1:" + Port + "/game/data"); }

    public void StartServer()
    {
        server = new GameServer(Port, Data, Received);
        server.Start();
    }

    public void StopServer() { server?.Stop(); server = null; }

    /// <summary>
    /// Runs the commands in order and joins the text each returns.
    /// </summary>
    public string Do(params string[] commands) { return string.Concat(commands.Select(c => Host.Do(c))); }

    public string Show() { return Host.Do("show"); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public const string Index = "/ScreenManager/Screens/Index/";
    public const string NewGame = "/ScreenManager/Screens/NewGame/";
    public const string Map = "/ScreenManager/Screens/Map/";
    public const string Settings = "/ScreenManager/Screens/Settings/";

    public void OpenSettings() { Do("click " + Index + "Logo", "click " + Index + "Logo", "click " + Index + "Logo"); }

    /// <summary>A new game in English, through to the map once the intro has played.</summary>
    public void NewGameToMap()
    {
        Do("click " + Index + "Play", "type " + NewGame + "TeamName Les Loups", "type " + NewGame + "Players 4",
            "choose " + NewGame + "Language 1", "click " + NewGame + "Create", "click /ScreenManager/Screens/StartGame/Start", "wait 1.2");
    }

    /// <summary>Closes the map's popup, opens a challenge on the map and draws its pattern.</summary>
    public void OpenChallenge(string id, string pattern)
    {
        Do("click /PopupManager/MapPopup(Clone)/Close", "wait 0.5", "click " + Map + "Challenges/" + id, "wait 1.1", "pattern " + Map + "Details/Lock " + pattern, "wait 0.5");
    }

    /// <summary>The example's play session up to the line that starts with the given text, each line changed by edit if given ("" skips it).</summary>
    public void PlayUntil(string line, Func<string, string> edit = null)
    {
        // Lines are read until the first that starts with line, which is itself not run; edit is
        // applied to each before blank and # lines are dropped, so an edit that returns "" skips
        // its line.
        foreach (string command in File.ReadLines(Path.Combine(Repository, "example", "play.txt")).TakeWhile(l => !l.StartsWith(line)).Select(edit ?? (l => l)))
        {
            if (command != "" && !command.StartsWith("#")) Host.Do(command);
        }
    }

    public void Dispose()
    {
        StopServer();
        // Engine.Reset and clearing Scenes.ForcedScreen undo global state a test leaves behind,
        // which the next test would otherwise start with.
        Engine.Reset();
        Scenes.ForcedScreen = null;
        // The folders are deleted only after the server has been stopped.
        foreach (string folder in new[] { Persistent, Data, Received }) Directory.Delete(folder, true);
    }

    public static int FreePort()
    {
        // Port 0 makes the system pick a free loopback port; the probe is stopped at once so the
        // server can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static string Folder()
    {
        // A GUID name under the temp folder keeps each fixture's three folders apart from every
        // other's.
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
