// Stand-in for the phone and the Unity player that runs the game: a console host that builds each
// scene's objects (Scenes.cs), runs frames, and reads commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class Player : IDisposable
{
    /// <summary>The server stand-in, when this player started it in-process.</summary>
    public GameServer server;
    public bool quit;

    /// <summary>A new device: no accounts signed in, the gyroscope at rest.</summary>
    public Player()
    {
        Engine.sceneBuilder = Scenes.Build;
        ShareSDK.accounts.Clear();
        Input.gyro.attitude = Quaternion.identity;
        SystemInfo.supportsGyroscope = true;
    }

    public static void Main()
    {
        using (var player = new Player())
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
            {
                player.server = new GameServer();
                Environment.SetEnvironmentVariable("GAME_SERVER", player.server.url);
            }
            player.Run("scene login");
            string line;
            while (!player.quit && (line = Console.ReadLine()) != null)
            {
                string error = player.Run(line);
                if (error != null)
                {
                    Console.WriteLine("player: " + error);
                }
            }
        }
    }

    public void Dispose()
    {
        server?.Dispose();
    }

    /// <summary>Runs one command; returns what went wrong, or null.</summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string[] args = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "":
            case "#":
                return null;
            case "scene":
                Engine.Load(rest);
                return null;
            case "wait":
                for (double frames = Math.Ceiling(double.Parse(rest, CultureInfo.InvariantCulture) / Engine.step - 1e-6); frames > 0; frames--)
                {
                    Engine.Frame();
                }
                return null;
            case "type":
                return Type(args[0], rest.Substring(args[0].Length).Trim());
            case "call":
                return Call(args[0], args[1], args.Length > 2 ? args[2] : null);
            case "gui":
                GUI.clicked = rest;
                return null;
            case "gyro":
                float[] angles = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                Input.gyro.attitude = Quaternion.Euler(angles[0], angles[1], angles[2]);
                return null;
            case "track":
                TrackableBehaviour target = Find(args[0])?.GetComponent<TrackableBehaviour>();
                if (target == null)
                {
                    return "no AR target " + args[0];
                }
                target.OnTrackerUpdate((TrackableBehaviour.Status)Enum.Parse(typeof(TrackableBehaviour.Status), args[1]));
                return null;
            case "account":
                ShareSDK.accounts[args[0] == "qq" ? PlatformType.QQ : PlatformType.WeChat] = args[1];
                return null;
            case "show":
                Console.Write(Show());
                return null;
            case "quit":
                quit = true;
                return null;
            default:
                return "unknown command " + words[0];
        }
    }

    string Type(string path, string text)
    {
        GameObject go = Find(path);
        if (go == null || !go.activeInHierarchy || go.GetComponent<InputField>() == null)
        {
            return "no input field shown at " + path;
        }
        go.GetComponent<InputField>().text = text;
        return null;
    }

    /// <summary>
    /// A tap on PATH that runs a public method of the component on PATH or on its nearest ancestor
    /// that has it, as a button wired to it does; a hidden or disabled button takes no tap.
    /// </summary>
    string Call(string path, string target, string arg)
    {
        GameObject go = Find(path);
        if (go == null || !go.activeInHierarchy)
        {
            return path + " is not shown";
        }
        if (go.GetComponent<Button>() != null && !go.GetComponent<Button>().interactable)
        {
            return path + " is not interactable";
        }
        string[] parts = target.Split('.');
        Component component = null;
        for (Transform level = go.transform; level != null && component == null; level = level.parent)
        {
            component = ComponentsOf(level.gameObject).FirstOrDefault(c => c.GetType().Name == parts[0]);
        }
        MethodInfo method = component?.GetType().GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public);
        if (method == null)
        {
            return "no " + target + " on " + path;
        }
        try
        {
            method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { arg });
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
        return null;
    }

    static IEnumerable<Component> ComponentsOf(GameObject go)
    {
        return go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go);
    }

    /// <summary>
    /// An object of the active scene by path from a root, inactive ones too; "name#2" is the second
    /// child of that name.
    /// </summary>
    public GameObject Find(string path)
    {
        IEnumerable<GameObject> level = Engine.Roots;
        GameObject found = null;
        foreach (string part in path.Split('/'))
        {
            string[] named = part.Split('#');
            int index = named.Length > 1 ? int.Parse(named[1]) - 1 : 0;
            found = level.Where(go => go.name == named[0]).Skip(index).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            level = Children(found);
        }
        return found;
    }

    static IEnumerable<GameObject> Children(GameObject go)
    {
        foreach (Transform child in go.transform)
        {
            yield return child.gameObject;
        }
    }

    /// <summary>The active scene: each object's path and what it shows, the GUI, and the PlayerPrefs.</summary>
    public string Show()
    {
        var text = new StringBuilder("scene " + Engine.sceneName + "\n");
        ShowLevel(Engine.Roots, "", text);
        foreach (string drawn in GUI.shown)
        {
            text.Append("gui ").Append(drawn).Append('\n');
        }
        foreach (var pref in PlayerPrefs.All.OrderBy(p => p.Key, StringComparer.Ordinal))
        {
            bool secret = pref.Key == Global.cookie && pref.Value.StartsWith("sid=");
            text.Append("prefs ").Append(pref.Key).Append('=').Append(secret ? "****" : pref.Value).Append('\n');
        }
        return text.ToString();
    }

    static void ShowLevel(IEnumerable<GameObject> level, string prefix, StringBuilder text)
    {
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in level.ToList())
        {
            seen[go.name] = seen.TryGetValue(go.name, out int n) ? n + 1 : 1;
            string path = prefix + go.name + (seen[go.name] > 1 ? "#" + seen[go.name] : "");
            var shows = new List<string>();
            if (!go.activeSelf)
            {
                shows.Add("inactive");
            }
            foreach (Component component in ComponentsOf(go))
            {
                shows.Add(Describe(component));
            }
            text.Append(path);
            string details = string.Join(", ", shows.Where(s => s != null));
            text.Append(details.Length > 0 ? ": " + details : "").Append('\n');
            ShowLevel(Children(go), path + "/", text);
        }
    }

    static string Describe(Component component)
    {
        switch (component)
        {
            case Transform t:
                var parts = new List<string>();
                if (t.localPosition != Vector3.zero)
                {
                    parts.Add("at " + Format(t.localPosition));
                }
                if (t.localRotation.eulerAngles != Vector3.zero)
                {
                    parts.Add("rotated " + Format(t.localRotation.eulerAngles));
                }
                if (t.localScale != new Vector3(1, 1, 1))
                {
                    parts.Add("scale " + Format(t.localScale));
                }
                return parts.Count == 0 ? null : string.Join(", ", parts);
            case Text label:
                return "text \"" + label.text + "\"";
            case InputField input:
                return "input \"" + input.text + "\"";
            case Button button:
                return button.interactable ? "button" : "button not interactable";
            case Slider slider:
                return "slider " + Number(slider.value) + "/" + Number(slider.maxValue);
            case Image image:
                string colour = image.color.Equals(Color.white) ? "" : " colour " + Number(image.color.r) + " " + Number(image.color.g) + " " + Number(image.color.b) + " " + Number(image.color.a);
                return "image " + Size(image.sprite?.texture) + colour;
            case Renderer renderer:
                return "renderer " + (renderer.enabled ? "on" : "off") + " texture " + Size(renderer.material.mainTexture) + " order " + renderer.sortingOrder;
            case Collider collider:
                return "collider " + (collider.enabled ? "on" : "off");
            case WireframeBehaviour wireframe:
                return "wireframe " + (wireframe.enabled ? "on" : "off");
            case Canvas canvas:
                return "canvas order " + canvas.sortingOrder;
            default:
                return null;
        }
    }

    static string Size(Texture texture)
    {
        return texture == null ? "none" : texture.width + "x" + texture.height;
    }

    static string Format(Vector3 v)
    {
        return "(" + Number(v.x) + ", " + Number(v.y) + ", " + Number(v.z) + ")";
    }

    static string Number(float f)
    {
        return Math.Round(f, 2).ToString(CultureInfo.InvariantCulture);
    }
}
