// The start: does Unity's part for the game. It files the scenes, loads the first one, and runs
// frames from typed commands, one a line on standard input (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Run(Console.In);
        return 0;
    }

    /// <summary>Starts the game as Unity's player would and plays the commands until quit or the end of the input.</summary>
    public static void Run(TextReader input)
    {
        Start();
        string line;
        while (!Engine.Ended && (line = input.ReadLine()) != null)
            Command(line.Trim());
        Engine.Quit();
    }

    /// <summary>Unity's player at launch: the scenes filed and the first one loaded.</summary>
    public static void Start()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // Unity's player opens at the size and window mode that the last run saved.
        Screen.SetResolution(PlayerPrefs.GetInt("Screenmanager Resolution Width", Screen.width),
            PlayerPrefs.GetInt("Screenmanager Resolution Height", Screen.height), PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0) == 1);
        Scenes.Register();
        Engine.LoadScene(Scenes.First);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n && !Engine.Ended; i++) Engine.Frame();
    }

    /// <summary>One typed command (see README.md).</summary>
    public static void Command(string line)
    {
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return;
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        float Number(int i) => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);
        try
        {
            switch (parts[0])
            {
                case "wait": Frames((int)Math.Round(Number(0) * 60)); break;
                case "click": Input.Click(Number(0), Number(1)); Frames(1); break;
                case "press": Press(arg); break;
                case "key": Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); break;
                case "scroll": Input.Scroll(Number(0)); Frames(1); break;
                case "type": Input.Type(arg); Frames(1); break;
                case "look": Look(); break;
                case "send": Send(arg); break;
                case "pause": Engine.Broadcast("OnApplicationPause", arg == "on", true); break;
                case "quit": Application.Quit(); Frames(1); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (FormatException) { Console.WriteLine("bad command: " + line); }
        catch (ArgumentException) { Console.WriteLine("bad command: " + line); }
        catch (IndexOutOfRangeException) { Console.WriteLine("bad command: " + line); }
    }

    /// <summary>Clicks the centre of the button drawn in the last frame whose text (or, with no text, style) is given.</summary>
    static void Press(string text)
    {
        var buttons = GUI.LastFrame.Where(c => c.Kind == "Button" && (c.Text == text || c.Text.Length == 0 && c.Style == text)).ToList();
        var b = buttons.FirstOrDefault(c => c.Enabled) ?? buttons.FirstOrDefault();
        if (b == null) { Console.WriteLine("no button: " + text); return; }
        Input.Click(b.Rect.x + b.Rect.width / 2, b.Rect.y + b.Rect.height / 2);
        Frames(1);
    }

    /// <summary>SendMessage to the active object of that name, as a web page's script calls the game.</summary>
    static void Send(string arg)
    {
        var p = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var target = p.Length > 1 ? GameObject.Find(p[0]) : null;
        if (target == null) { Console.WriteLine("no object: " + arg); return; }
        if (p.Length > 2) target.SendMessage(p[1], p[2].Trim('"'));
        else target.SendMessage(p[1]);
    }

    static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

    /// <summary>Prints the last frame: its GUI calls, the active objects with a collider, the sounds playing.</summary>
    static void Look()
    {
        foreach (var c in GUI.LastFrame)
            Console.WriteLine($"gui {c.Kind} {Quote(c.Text)} style={c.Style} rect={c.Rect} {(c.Enabled ? "enabled" : "disabled")}");
        var cam = Camera.main;
        foreach (var col in Engine.Live<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy))
        {
            var p = cam == null ? Vector3.zero : cam.WorldToScreenPoint(col.transform.position);
            bool inView = cam != null && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
            Console.WriteLine($"object {col.name} tag={col.tag} screen={p.x:0} {Screen.height - p.y:0} {(inView ? "in view" : "out of view")}");
        }
        foreach (var a in Engine.Live<AudioSource>().Where(a => a.isPlaying))
            Console.WriteLine($"sound {a.clip.name} volume={a.volume * AudioListener.volume:0.00}{(a.mute ? " muted" : "")}");
    }
}
