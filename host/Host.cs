using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The program's start: does what the Unity player does for the scripts (builds the scenes they
/// load, runs the frame loop) and takes a player's typed commands.
/// </summary>
public static class Host
{
    public const string Help = "commands: click NAME|PATH, tap ROW COL, key Escape, gui CAPTION, wait SECONDS, load SCENE, network none|carrier|wifi, show, quit";

    public static void Main()
    {
        Start();
        Console.WriteLine(Help);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var output = Run(line);
            if (output.Length > 0) Console.Write(output);
        }
    }

    /// <summary>Registers every scene's builder and loads the first scene, MenuScene.</summary>
    public static void Start()
    {
        Engine.Scenes["MenuScene"] = Scenes.Menu;
        Engine.Scenes["LoadingScene"] = Scenes.Loading;
        Engine.Scenes["BattleScene"] = Scenes.Battle;
        Engine.Scenes["TableTest"] = Scenes.TableTest;
        Engine.Scenes["HttpTest"] = Scenes.HttpTest;
        Engine.LoadLevel("MenuScene");
        Engine.Frame();
    }

    /// <summary>Carries out one typed command; returns what it prints besides the game's log.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        var arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                var target = GameObject.Find(arg);
                if (target == null) return "no active object " + arg + "\n";
                Tap(target);
                break;
            case "tap":
                var cell = arg.Split(' ').Select(int.Parse).ToArray();
                var tile = Engine.Components<BlockItem>().FirstOrDefault(b => b.gameObject.activeInHierarchy
                    && (int)b.BeadsPosition.x == cell[0] && (int)b.BeadsPosition.y == cell[1]);
                if (tile == null) return "no tile at " + arg + "\n";
                Tap(tile.gameObject);
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Engine.Frame();
                break;
            case "gui":
                Engine.PressGuiButton(arg);
                Engine.Frame();
                break;
            case "wait":
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "load":
                Application.LoadLevel(arg);
                Engine.Frame();
                break;
            case "network":
                Engine.Network = arg == "none" ? NetworkReachability.NotReachable
                    : arg == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                break;
            default:
                return Help + "\n";
        }
        return "";
    }

    /// <summary>An NGUI tap: press, release and click, then one frame.</summary>
    static void Tap(GameObject target)
    {
        target.SendMessage("OnPress", true);
        target.SendMessage("OnPress", false);
        target.SendMessage("OnClick");
        Engine.Frame();
    }

    /// <summary>Lets simulated time pass; server replies are taken in as it does.</summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime) && !Engine.QuitRequested; i++)
        {
            Engine.AwaitRequests(TimeSpan.FromSeconds(10));
            Engine.Frame();
        }
    }

    /// <summary>The loaded scene, every active label on the screen and the board, top row first.</summary>
    public static string Show()
    {
        var text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        foreach (var label in Engine.Components<UILabel>().Where(l => l.gameObject.activeInHierarchy && OnScreen(l.transform.position)))
            text.AppendFormat("{0} = {1}\n", Path(label.transform), label.text);
        var tiles = Engine.Components<BlockItem>().Where(b => b.gameObject.activeInHierarchy).ToList();
        if (tiles.Count == 0 && BlockMatrix.Instance == null) return text.ToString();
        for (int row = 8; row >= 0; row--)
        {
            for (int col = 0; col < 9; col++)
            {
                var tile = tiles.FirstOrDefault(b => (int)b.BeadsPosition.x == row && (int)b.BeadsPosition.y == col);
                var letter = tile == null ? '.' : tile.tag[0];
                text.Append(tile != null && tile.Sprite.spriteName.StartsWith("click-") ? char.ToUpper(letter) : letter);
            }
            text.Append('\n');
        }
        return text.ToString();
    }

    /// <summary>Inside the 720x1280 screen, whose centre is the origin (off-screen windows wait outside it).</summary>
    static bool OnScreen(Vector3 p) { return Math.Abs(p.x) <= 360 && Math.Abs(p.y) <= 640; }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
