// The start: boots the game as the engine would, then turns typed commands, one a line from standard
// input, into frames, touches and button clicks. See README.md for the commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game without an editor or player: Main boots it, each input line goes through
/// Command, and every command that changes the game ends by stepping frames through Engine.
/// </summary>
public static class Host
{
    /// <summary>Fresh objects and time, the boot scene, and frames until the login scene is up.</summary>
    public static void Boot()
    {
        Engine.Reset();
        // Register runs before Scenes.Boot, so the scene names and prefab paths are in place
        // before the boot objects are woken.
        Scenes.Register();
        Scenes.Boot();
        Engine.WakePending();
        Engine.Run(1.5f);
    }

    public static void Main()
    {
        Boot();
        Console.WriteLine("ready: click METHOD [ARG], press X Y, release X Y, tap [X Y], wait S, show");
        string line;
        // Reading stops at end of input, when ReadLine gives null.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Command(line));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentNullException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    /// <summary>Runs one command; gives what it prints.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // Coordinates are read only when there is a third word and the command is not click;
        // otherwise x and y are the screen centre, so "tap" alone touches (540, 960) on the 1080
        // by 1920 screen. Any other command with two extra words parses them too, so "show a b"
        // fails with FormatException.
        bool point = words.Length > 2 && words[0] != "click";
        float x = point ? float.Parse(words[1], CultureInfo.InvariantCulture) : Screen.width / 2f;
        float y = point ? float.Parse(words[2], CultureInfo.InvariantCulture) : Screen.height / 2f;
        switch (words[0])
        {
            case "click":
                return Click(words[1], words.Length > 2 ? words[2] : null);
            case "press":
                Input.Press(x, y);
                Engine.Step();
                return "";
            case "release":
                Input.Release(x, y);
                Engine.Step();
                return "";
            case "tap":
                // The press and the release are stepped in separate frames; pressing and releasing
                // before one Step would let that frame see the button go down and up together.
                Input.Press(x, y);
                Engine.Step();
                Input.Release(x, y);
                Engine.Step();
                return "";
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show();
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    /// <summary>Calls the public method on the first live behaviour that has it, then runs a frame.</summary>
    static string Click(string method, string arg)
    {
        // Only active objects are searched, in Engine.Objects order, and only the first behaviour
        // with a public instance method of that name is called.
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy).ToArray())
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                if (m == null)
                    continue;
                // Every parameter is built from the same ARG, so a method with two parameters gets
                // ARG twice, and one with none ignores it.
                object[] args = m.GetParameters().Select(p => Argument(p.ParameterType, arg)).ToArray();
                try
                {
                    m.Invoke(b, args);
                }
                catch (TargetInvocationException e)
                {
                    // A failure inside the game method is logged and the frame still runs, so the
                    // command prints nothing either way.
                    Debug.LogError(e.InnerException);
                }
                Engine.Step();
                return "";
            }
        return "nothing has " + method + "\n";
    }

    static object Argument(Type type, string arg)
    {
        // bool, int and float parameters are parsed, a GameObject is looked up by name, and any
        // other type gets the raw string, which is null when no ARG was given.
        if (type == typeof(bool))
            return bool.Parse(arg);
        if (type == typeof(int))
            return int.Parse(arg, CultureInfo.InvariantCulture);
        if (type == typeof(float))
            return float.Parse(arg, CultureInfo.InvariantCulture);
        if (type == typeof(GameObject))
            return GameObject.Find(arg);
        return arg;
    }

    /// <summary>The scene, each active object with a Text, Image or Button or made from a prefab, and the sounds playing.</summary>
    public static string Show()
    {
        var output = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            Image image = go.GetComponent<Image>();
            Button button = go.GetComponent<Button>();
            // Objects whose names end in "(Clone)" are listed even without UI parts; clones with a
            // RectTransform are left to the Text, Image and Button checks.
            bool prefab = go.name.EndsWith("(Clone)") && !(go.transform is RectTransform);
            if (text == null && button == null && image == null && !prefab)
                continue;
            output.Append(Path(go.transform));
            if (text != null)
                output.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            // Fill is printed only below 1, to at most two decimals: 0.456 prints as (fill 0.46),
            // and 0.5 as (fill 0.5).
            if (image != null && image.fillAmount < 1f)
                output.Append(" (fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + ")");
            if (button != null && !button.interactable)
                output.Append(" (not interactable)");
            output.Append('\n');
        }
        // Unlike the list above, sounds are checked on all objects, whether active or not.
        foreach (GameObject go in Engine.Objects)
        {
            AudioSource source = go.GetComponent<AudioSource>();
            if (source != null && source.isPlaying)
                output.Append("sound " + go.name + "\n");
        }
        return output.ToString();
    }

    /// <summary>
    /// Joins names from the root down, e.g. "Lobby Canvas/Buy Popup".
    /// </summary>
    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
