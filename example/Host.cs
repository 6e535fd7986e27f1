// The engine's part at run time: it starts the first scene, runs the frames and takes typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class Host
{
    public Host(string persistentDataPath, string serverUrl)
    {
        Engine.Reset();
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "StreamingAssets"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        Application.persistentDataPath = persistentDataPath;
        Application.streamingAssetsPath = Path.Combine(root, "StreamingAssets");
        Application.version = "1.0.0";
        Scenes.Register(serverUrl);
        SceneManager.LoadScene("Boot", LoadSceneMode.Single);
        Engine.Run(1);
    }

    /// <summary>Carries out one command, then runs one frame; returns what the command prints.</summary>
    public string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string output = "";
        try
        {
            output = Execute(words[0], words.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            output = e.GetType().Name + ": " + e.Message + "\nusage: show | click PATH | type PATH TEXT | choose PATH N | wait SECONDS | pattern PATH ID... | drag PATH DY | quit\n";
        }
        Engine.Run(Engine.Step);
        return output;
    }

    string Execute(string command, string[] args)
    {
        if (command == "show") return Show();
        if (command == "wait") { Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture)); return ""; }
        if (command == "quit")
        {
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Engine.Send(behaviour, "OnApplicationQuit");
            return "";
        }
        if (!new[] { "click", "type", "choose", "pattern", "drag" }.Contains(command)) throw new ArgumentException(command);
        GameObject target = Find(args[0]);
        if (target == null) return "no active object at " + args[0] + "\n";
        switch (command)
        {
            case "click": Engine.Click(target); break;
            case "type": target.GetComponent<InputField>().text = string.Join(" ", args.Skip(1)); break;
            case "choose": target.GetComponent<Dropdown>().value = int.Parse(args[1]); break;
            case "pattern": Pattern(target.GetComponentInChildren<PatternUnlock>(), args.Skip(1).Select(int.Parse).ToArray()); break;
            case "drag": Drag(target, float.Parse(args[1], CultureInfo.InvariantCulture)); break;
        }
        return "";
    }

    static GameObject Find(string path)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => Prilalia.Utils.GetGameObjectPath(g) == path);
    }

    static void Pattern(PatternUnlock patternUnlock, int[] ids)
    {
        GameObject[] circles = ids.Select(id => patternUnlock.circlesContainer.GetComponentsInChildren<CircleIdentifier>().First(c => c.id == id).gameObject).ToArray();
        Engine.PointerEnter(circles[0]);
        Engine.PointerDown(circles[0]);
        for (int i = 1; i < circles.Length; i++)
        {
            Engine.Frame();
            Engine.PointerExit(circles[i - 1]);
            Engine.MovePointer(circles[i].transform.position);
            Engine.PointerEnter(circles[i]);
        }
        Engine.PointerUp(circles[0]);
        Engine.PointerExit(circles[circles.Length - 1]);
    }

    static void Drag(GameObject target, float distance)
    {
        const int steps = 5;
        Engine.PointerDown(target);
        for (int i = 0; i < steps; i++)
        {
            Engine.Frame();
            Engine.MovePointer(Input.mousePosition + new Vector3(0, distance / steps, 0));
        }
        Engine.Frame();
        Engine.PointerUp(target);
    }

    /// <summary>What is on screen: active objects under an enabled Canvas and no hidden CanvasGroup, and 3D wheels.</summary>
    static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            SlotWheel wheel = t.GetComponent<SlotWheel>();
            if (!OnScreen(t) && wheel == null) continue;
            string text = t.GetComponent<Text>()?.text ?? t.GetComponent<TextMeshProUGUI>()?.text;
            string part = text != null ? ": " + text : "";
            Button button = t.GetComponent<Button>();
            if (button != null) part = button.interactable ? " [button]" : " [button, disabled]";
            if (t.GetComponent<InputField>() != null) part = " [input: " + t.GetComponent<InputField>().text + "]";
            Dropdown dropdown = t.GetComponent<Dropdown>();
            if (dropdown != null && dropdown.options.Count > 0) part = " [dropdown: " + dropdown.options[dropdown.value].text + "]";
            if (t.GetComponent<Image>()?.sprite != null) part = " [image: " + t.GetComponent<Image>().sprite.name + "]";
            if (t.GetComponent<PeleMeleItem>() != null) part += t.GetComponent<PeleMeleItem>().Active ? " (selected)" : "";
            if (t.GetComponent<InfiniteListItem>() != null) part = " [strip: " + t.GetComponent<InfiniteListItem>().Step + "]";
            if (wheel != null) part = " [wheel: " + wheel.GetStep() + "]";
            if (t.GetComponent<PatternUnlock>() != null) part = " [pattern lock: circles 0 to " + (t.GetComponent<PatternUnlock>().Size - 1) + ", in rows]";
            VideoPlayer video = t.GetComponent<VideoPlayer>();
            if (video != null && video.isPlaying) part = " [video: " + Path.GetFileName(video.url) + "]";
            if (part != "") screen.AppendLine(Prilalia.Utils.GetGameObjectPath(t.gameObject) + part);
        }
        return screen.ToString();
    }

    static bool OnScreen(Transform t)
    {
        bool underCanvas = false;
        for (Transform p = t; p != null; p = p.parent)
        {
            Canvas canvas = p.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
            underCanvas |= canvas != null;
            CanvasGroup group = p.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 0.01f) return false;
        }
        return underCanvas;
    }
}
