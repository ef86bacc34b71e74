using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scenes, reads one input command a line from standard input,
/// runs frames of 1/60 s and prints what the screen would show.
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 60f;

    public static string Scene { get; private set; }

    public static void Main()
    {
        Boot();
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    /// <summary>Starts the program afresh at the intro, with Random seeded so that the same input gives the same run.</summary>
    public static void Boot(int seed = 1)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Engine.SceneBuilder = name =>
        {
            Scene = name;
            Console.WriteLine("scene " + name);
            Scenes.Build(name);
        };
        Engine.LoadScene("Intro");
    }

    /// <summary>Runs frames for the given time, or until the program is asked to quit.</summary>
    public static void Wait(float seconds)
    {
        for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !Application.QuitRequested; i--)
        {
            Engine.Step(FrameTime);
        }
    }

    /// <summary>Carries out one command; each but wait and show is followed by one frame.</summary>
    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string Arg(int i) => i < words.Length ? words[i] : "";
        float Number(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "wait": Wait(Number(1)); return;
            case "show": Console.Write(Show()); return;
            case "key": Input.PressKey(Enum.Parse<KeyCode>(Arg(1))); break;
            case "mouse": Input.PressMouseButton(int.Parse(Arg(1))); break;
            case "axis": Input.SetAxis(Arg(1), Number(2)); break;
            case "button": Input.SetButton(Arg(1), Arg(2) == "1"); break;
            case "joysticks": Input.SetJoystickNames(words.Skip(1).ToArray()); break;
            case "click":
                var button = GameObject.Find(Arg(1))?.GetComponent<Button>();
                if (button != null && button.interactable) button.onClick.Invoke();
                else Console.WriteLine("cannot click " + Arg(1));
                break;
            case "type":
                var field = GameObject.Find(Arg(1))?.GetComponent<InputField>();
                if (field == null) Console.WriteLine("no input field " + Arg(1));
                else foreach (var c in string.Join(" ", words.Skip(2))) field.Append(c);
                break;
            default: Console.WriteLine("unknown command: " + line); return;
        }
        Engine.Step(FrameTime);
    }

    /// <summary>The scene and time, each active Text, then each active tagged object with its position.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        screen.AppendLine(FormattableString.Invariant($"scene {Scene} at {Time.time:F2}"));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
        {
            screen.AppendLine(text.name + ": " + text.text.Replace("\n", "|"));
        }
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.tag != "Untagged"))
        {
            screen.AppendLine(FormattableString.Invariant($"{t.tag} {t.name} {t.position.x:F2} {t.position.y:F2}"));
        }
        return screen.ToString();
    }
}
