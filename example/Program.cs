// The example's entry and command loop: boots scene 0 as the engine would, then runs the player's commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Gamelogic.Grids2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Commands come one per line, from the file named by the first argument or, with no argument,
    /// from standard input. Each command is echoed with "&gt; " before it runs, so in the output
    /// every reply follows the line that caused it.
    /// </summary>
    public static void Main(string[] args)
    {
        Game.Boot();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are dropped before the echo, so a command
            // script can carry its own notes without them showing in the output.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // An exception from one command, such as a missing argument (index out of range) or a
            // number that does not parse, is printed and the loop moves on to the next line. One
            // bad line therefore does not end a scripted run.
            try
            {
                Game.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
        // Stop runs once the input reaches its end, which shuts down the local server if Boot
        // started one.
        Game.Stop();
    }
}

// In-process use (tests): Boot, then Run commands; what the game logs goes to Console.Out.
public static class Game
{
    /// <summary>
    /// The local cross-marketing server is created by the first Boot in the process and reused by
    /// every later Boot. Stop clears it, so a Boot after Stop starts a new one.
    /// </summary>
    static CrossMarketingServer server;

    // A fresh start of the game in this process: engine and the scripts' static flags reset, scene 0 loaded.
    public static void Boot()
    {
        // The engine and the static state are reset before any scene is registered or loaded, so
        // scene 0's scripts do not meet objects or flags left by an earlier boot.
        Engine.Reset();
        ResetStatics();
        // Only the first Boot starts the server and sets Scene0.CrossMarketingUrl. That static
        // field keeps its value, so later Boots still point the manager at the same server.
        if (server == null)
        {
            server = new CrossMarketingServer();
            server.Start();
            Scene0.CrossMarketingUrl = server.Url;
            // One fetch ahead warms the HTTP client, so the game's fetches answer within a few frames.
            var warm = new WWW(server.ImageUrl);
            // SpinUntil waits at most 5000 ms. If the warm-up fetch has not finished by then, Boot
            // goes on regardless.
            SpinWait.SpinUntil(() => warm.isDone, 5000);
        }
        // Builders are registered by scene index. LoadScene(0) runs Scene0.Build now, and
        // Scene1.Build runs when index 1 is loaded.
        SceneManager.Register(0, Scene0.Build);
        SceneManager.Register(1, Scene1.Build);
        SceneManager.LoadScene(0);
    }

    public static void Stop()
    {
        if (server != null)
        {
            server.Stop();
            server = null;
        }
    }

    static void ResetStatics()
    {
        // The flag set takes static fields of any access, because the fields below are read
        // through reflection whether they are public or private.
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
        foreach (var t in new[] { typeof(ADSManager), typeof(IapManager), typeof(SocialPlatformManager) })
        {
            // Clears the static created flag of each of these three manager types. If a field name
            // does not exist, GetField returns null and the SetValue call throws, which stops the
            // Boot.
            t.GetField("created", any).SetValue(null, false);
        }
        // The store controller and extension provider that IapManager holds statically are cleared
        // along with its flag.
        typeof(IapManager).GetField("m_StoreController", any).SetValue(null, null);
        typeof(IapManager).GetField("m_StoreExtensionProvider", any).SetValue(null, null);
        // checkLogin is cleared so the fresh title treats the cross-marketing fetch as not yet
        // done.
        CrossMarketingManager.checkLogin = false;
        // Handlers of the previous boot's ads manager would still answer the static ad events.
        foreach (var f in typeof(SupersonicEvents).GetFields(any).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
        {
            f.SetValue(null, null);
        }
        // DOTween's global time scale is set back to 1, so tweens in the new boot run at normal
        // speed whatever the previous boot left.
        DG.Tweening.DOTween.timeScale = 1;
    }

    // One command of the example's language.
    public static void Run(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
        // it. For example, "tap  100   200" becomes ["tap", "100", "200"]. Main never passes an
        // empty line, so a[0] always exists.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "wait":
                Wait(F(a[1]));
                break;
            case "press":
                Press(a[1]);
                break;
            case "tap":
                Tap(new Vector3(F(a[1]), F(a[2]), 0));
                break;
            case "cell":
                // Takes the O_Sets grid cell at the integer point (x, y) and taps the screen pixel
                // under it. With the 6.4-high orthographic camera at the origin, a 1280-pixel-tall
                // screen gives 100 px per unit, so world (1, 2) lands at pixel (460, 840).
                var cell = GameObject.Find("O_SetGrid").GetComponent<O_Sets>().Grid[new GridPoint2(int.Parse(a[1]), int.Parse(a[2]))];
                Tap(Camera.main.WorldToScreenPoint(cell.transform.position));
                break;
            case "drag":
                // The same event data, positioned at (x, y), goes to every begin-drag, drag and
                // end-drag handler of the named object in that order. The whole drag therefore
                // happens within one command, ending at that point, and then a single frame runs.
                var data = new PointerEventData { position = new Vector2(F(a[2]), F(a[3])) };
                var go = Need(a[1]);
                foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
                foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
                foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
                Engine.Frame();
                break;
            case "click":
                var click = new PointerEventData { position = new Vector2(F(a[2]), F(a[3])) };
                // Click handlers are called directly, without hit-testing, so the named object
                // gets the click even if another object covers that point.
                foreach (var h in Need(a[1]).GetComponents<IPointerClickHandler>()) h.OnPointerClick(click);
                Engine.Frame();
                break;
            case "key":
                // Enum.Parse takes the exact KeyCode name, such as Escape. An unknown name throws,
                // and Main prints that as an error line.
                Input.PressKey(Enum.Parse<KeyCode>(a[1]));
                Engine.Frame();
                break;
            case "screen":
                Console.Write(Screen());
                break;
            case "look":
                Console.Write(Look(a[1]));
                break;
            default:
                Console.WriteLine("unknown command: " + a[0]);
                break;
        }
    }

    // Frames for that long; every 0.25 s the thread pool gets a millisecond, so replies over HTTP (WWW) can land.
    public static void Wait(float seconds)
    {
        // Runs the time in steps of at most 0.25 s. For "wait 0.6", left goes 0.6, 0.35, 0.1, so
        // the steps are 0.25, 0.25 and 0.1. The 0.001 floor stops a float remainder from adding a
        // tiny extra step.
        for (float left = seconds; left > 0.001f; left -= 0.25f)
        {
            Engine.RunSeconds(Math.Min(left, 0.25f));
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same whatever the machine's locale is.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Tap(Vector3 screen)
    {
        Input.Touch(screen);
        Engine.Frame();
        Engine.Frame();
    }

    // The active object of that name (null if none).
    public static GameObject Find(string name) => Engine.AllGameObjects().FirstOrDefault(g => g != null && g.name == name && g.activeInHierarchy);

    /// <summary>
    /// Drag and click use this lookup, so a missing or inactive object becomes an ArgumentException
    /// that Main prints, rather than a null reference.
    /// </summary>
    static GameObject Need(string name) => Find(name) ?? throw new ArgumentException("no active object " + name);

    /// <summary>
    /// Null-safe test: a button counts only when the component is enabled, interactable and its
    /// object is active in the hierarchy. Press and Screen both rely on it.
    /// </summary>
    public static bool Pressable(Button b) => b != null && b.enabled && b.interactable && b.gameObject.activeInHierarchy;

    // Clicks the button NAME as a player would; false when it is not there or cannot be pressed.
    public static bool Press(string name)
    {
        var go = Find(name);
        var b = go == null ? null : go.GetComponent<Button>();
        if (!Pressable(b))
        {
            Console.WriteLine(name + " cannot be pressed");
            return false;
        }
        // Invoking onClick runs the listeners directly, with no pointer event, and then one frame
        // lets their effects happen.
        b.onClick.Invoke();
        Engine.Frame();
        return true;
    }

    // The active panels, every active UI text and the buttons that can be pressed.
    public static string Screen()
    {
        // The active objects are taken once as a snapshot. Any object whose name ends in "Panel"
        // is listed, so helper objects such as PossiblePanel and GaugeParentPanel appear alongside
        // real panels.
        var live = Engine.AllGameObjects().Where(g => g != null && g.activeInHierarchy).ToList();
        var sb = new StringBuilder();
        sb.AppendLine("panels: " + string.Join(", ", live.Where(g => g.name.EndsWith("Panel")).Select(g => g.name)));
        foreach (var t in live.Select(g => g.GetComponent<Text>()).Where(t => t != null))
        {
            // Newlines are escaped so each text stays on a single output line.
            sb.AppendLine("text " + t.name + ": " + t.text.Replace("\n", "\\n"));
        }
        sb.AppendLine("buttons: " + string.Join(", ", live.Where(g => Pressable(g.GetComponent<Button>())).Select(g => g.name)));
        return sb.ToString();
    }

    // An active object's place, look and components.
    public static string Look(string name)
    {
        var go = Find(name);
        if (go == null)
        {
            return name + ": not active\n";
        }
        var t = go.transform;
        // Objects with a RectTransform are already placed in screen pixels, so their position is
        // printed as it is. World objects are mapped through the main camera, and when there is no
        // camera the world position is repeated.
        var screen = t is RectTransform || Camera.main == null ? t.position : Camera.main.WorldToScreenPoint(t.position);
        var sb = new StringBuilder();
        sb.AppendLine(name + ": position " + t.position + " screen " + screen + " scale " + t.localScale + " rotation " + t.eulerAngles.z);
        foreach (var c in go.GetComponents<Component>())
        {
            sb.Append("  " + c.GetType().Name);
            // Each component prints its type name, and the first matching case adds its details.
            // Components that match no case print only their name.
            switch (c)
            {
                case SpriteRenderer r:
                    sb.Append(" sprite " + (r.sprite == null ? "none" : r.sprite.name) + " color " + r.color + " enabled " + r.enabled);
                    break;
                case Image i:
                    sb.Append(" sprite " + (i.sprite == null ? "none" : i.sprite.name) + " color " + i.color);
                    break;
                case Text x:
                    sb.Append(" \"" + x.text + "\" color " + x.color);
                    break;
                case RawImage r:
                    sb.Append(" texture " + (r.texture == null ? "none" : r.texture.width + "x" + r.texture.height));
                    break;
                case Button b:
                    sb.Append(" interactable " + b.interactable + " enabled " + b.enabled);
                    break;
                case AudioSource s:
                    sb.Append(" playing " + s.isPlaying + " mute " + s.mute);
                    break;
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }
}
