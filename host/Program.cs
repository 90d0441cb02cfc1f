// The host: plays the engine's part. It builds the menu scene, gives GameManager the inspector values
// named as field=value, runs a frame, then passes on the player's commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The GameManager that Start builds and every other method here reads, so Start must run
    /// before any Command. A second Start replaces it, since Scenes.Start first resets the whole
    /// world.
    /// </summary>
    static GameManager game;

    public static void Main(string[] args)
    {
        Start(args);
        // Reads one command a line until the input ends or a frame sets Engine.quit, as
        // Application.Quit does. Each result carries its own line ends, so nothing is added
        // between them.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Console.Write(Command(line));
    }

    public static GameManager Start(params string[] args)
    {
        game = Scenes.Start();
        // "--platform" and "--model" take the next argument as their value and step over it. Every
        // other argument must be a name=value pair.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--platform") Application.platform = Enum.Parse<RuntimePlatform>(args[++i]);
            else if (args[i] == "--model") SystemInfo.deviceModel = args[++i];
            else
            {
                string[] pair = args[i].Split('=');
                FieldInfo field = typeof(GameManager).GetField(pair[0]);
                // The name must be a public instance field of GameManager. Enum fields parse the
                // value by member name. Other fields go through Convert.ChangeType with the
                // invariant culture, so "easyExposureFactor=60" sets 60 and "0.5" reads the same
                // in any locale.
                field.SetValue(game, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1]) : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
        // The values are set before this first frame. Engine.Frame calls Awake and Start here, so
        // every behaviour already sees them.
        Engine.Frame();
        return game;
    }

    // Runs one command and returns what it prints.
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Camera.main is the first active object tagged MainCamera whose camera is enabled, so
        // this is the camera of whichever controller is active.
        Transform eye = Camera.main.transform;
        switch (words[0])
        {
            case "frames":
                // The count defaults to 1, and the frames stop early once one of them sets
                // Engine.quit.
                for (int n = words.Length > 1 ? int.Parse(words[1]) : 1; n > 0 && !Engine.quit; n--) Engine.Frame();
                return "";
            case "move":
                // The camera is a child of the controller, so its position follows.
                Player().transform.position = Point(words);
                return "";
            case "look":
                eye.rotation = Quaternion.LookRotation(Point(words) - eye.position);
                return "";
            case "key":
                // Input.GetKeyDown sees the key during the next frame only, because Engine.Frame
                // empties the set at the end of each frame.
                Engine.keys.Add(words[1]);
                return "";
            case "pickup":
                // FindGameObjectsWithTag gives only active pages, and pages with a disabled
                // collider are dropped. Of the rest, the one nearest the camera is sent: pages 3
                // and 8 units away give the first.
                GameObject page = GameObject.FindGameObjectsWithTag("Page").Where(p => p.collider.enabled).OrderBy(p => Vector3.Distance(p.transform.position, eye.position)).FirstOrDefault();
                if (page == null) return "no page\n";
                game.gameObject.SendMessage("FoundMcGuffin", page);
                return "";
            case "show":
                return Show();
        }
        // Any other word must name a method of GameManager, public or not. The message then goes
        // to every behaviour on the GameManager object.
        if (!typeof(GameManager).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == words[0])) return "unknown command: " + words[0] + "\n";
        // The language list holds its choice before it tells GameManager, as NGUI's list does.
        if (words[0] == "OnLanguageSelectionChange") game.languagePopUpList.selection = words[1];
        // With no argument the value is null, which makes Engine.Call prefer the method's overload
        // without parameters.
        game.gameObject.SendMessage(words[0], words.Length > 1 ? Value(words[1]) : null);
        return "";
    }

    /// <summary>
    /// The word is tried as a bool, then as a float in the invariant culture, else kept as text:
    /// "true" gives true, "3" gives 3f rather than an int, and "English" stays a string.
    /// </summary>
    static object Value(string word) => bool.TryParse(word, out bool b) ? b : float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : word;
    static Vector3 Point(string[] words) => new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
    static GameObject Player() => game.useTouchController ? game.touchController : game.mouseController;

    static string Show()
    {
        Camera cam = Camera.main;
        Transform figure = game.slendermanBasic.transform;
        // panels names each GameManager UIPanel field whose object is active. Numbers keep at most
        // two or three decimals, so exposure 1.234 shows as 1.23 and 0.5 as 0.5. gui holds the
        // texts boxed in the last frame's OnGUI.
        string[] lines =
        {
            "mode: " + game.currentMode,
            "panels: " + string.Join(" ", typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(UIPanel) && ((UIPanel)f.GetValue(game)).gameObject.active).Select(f => f.Name)),
            "score: " + game.pagesFoundLabel.text,
            "exposure: " + game.exposureLevel.ToString("0.##", CultureInfo.InvariantCulture),
            "static: " + cam.GetComponent<GLEffects>().intensity.ToString("0.##", CultureInfo.InvariantCulture),
            "player: " + Player().name + " " + cam.transform.position,
            "slenderman: " + (game.slendermanBasic.slendermanSkinnedMeshRenderer.enabled ? "shown " : "hidden ") + figure.position + " " + figure.GetComponent<Animation>().clip.name,
            "pages: " + string.Join(" ", GameObject.FindGameObjectsWithTag("Page").Select(p => p.transform.position)),
            "audio: " + string.Join(", ", AudioController.playing.Select(o => o.audioID + " " + o.volume.ToString("0.###", CultureInfo.InvariantCulture))) + (AudioController.IsMusicPaused() ? "; music paused" : ""),
            "world: fog " + RenderSettings.fog + ", far " + cam.farClipPlane + ", background " + cam.backgroundColor + ", screen " + Screen.width + "x" + Screen.height,
            "gui: " + string.Join(" | ", GUILayout.texts),
        };
        return string.Join("\n", lines) + "\n";
    }
}
