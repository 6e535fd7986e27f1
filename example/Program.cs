// Starts the game on the engine stand-in and reads one command a line from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        string persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-escape");
        string serverUrl = args.Length > 1 ? args[1] : "http://127.0.0.1:8080/game/data";
        Console.WriteLine("persistentDataPath: " + persistentDataPath);
        Host host = new Host(persistentDataPath, serverUrl);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.Write(host.Do(line));
            if (line == "quit") break;
        }
    }
}
