// A stand-in for the studio's data server, bound to 127.0.0.1 only: it serves the game's data files
// and stores the sessions that the game uploads.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class GameServer
{
    const string Route = "/game/data/";
    readonly HttpListener listener = new HttpListener();
    readonly string dataFolder;
    readonly string receivedFolder;

    public GameServer(int port, string dataFolder, string receivedFolder)
    {
        this.dataFolder = dataFolder;
        this.receivedFolder = receivedFolder;
        Directory.CreateDirectory(receivedFolder);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() { listener.Close(); }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        string file = path.StartsWith(Route) ? path.Substring(Route.Length) : "";
        int status = 404;
        byte[] body = new byte[0];
        if (request.HttpMethod == "POST" && file == "sync-session.php")
        {
            string text = new StreamReader(request.InputStream).ReadToEnd();
            File.WriteAllText(Path.Combine(receivedFolder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".json"), text);
            status = 200;
        }
        else if (request.HttpMethod == "GET" && file != "" && file == Path.GetFileName(file) && File.Exists(Path.Combine(dataFolder, file)))
        {
            body = File.ReadAllBytes(Path.Combine(dataFolder, file));
            status = 200;
        }
        Console.WriteLine("server: " + request.HttpMethod + " " + path + " -> " + status);
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static void Main(string[] args)
    {
        string root = FindRepository();
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string data = args.Length > 1 ? args[1] : Path.Combine(root, "data");
        string received = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "game-server-received");
        new GameServer(port, data, received).Start();
        Console.WriteLine("server: http://127.0.0.1:" + port + Route + " serves " + data + ", stores sessions in " + received);
        Task.Delay(-1).Wait();
    }

    /// <summary>The repository's root: the first folder up from here that holds data/.</summary>
    public static string FindRepository()
    {
        string folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "data"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
        return folder;
    }
}
