using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ScoreServerStub;
using UnityEngine;
using Xunit;

// The game's statics live across tests in one process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game the way a player does: the start program's scenes and typed commands,
/// in this process, with its own PlayerPrefs file and, where asked, its own score server.</summary>
public sealed class Play : IDisposable
{
    static readonly Dictionary<FieldInfo, object> initialStatics = typeof(GameManager).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    ScoreServer server;

    public Play(bool scoreServer = false, bool start = true)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
        Environment.SetEnvironmentVariable("http_proxy", null);
        Engine.Reset();
        if (scoreServer)
        {
            server = ScoreServer.Start(0);
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        }
        Console.SetOut(output);
        if (start) Start();
    }

    /// <summary>A new start of the program, keeping the PlayerPrefs file.</summary>
    public void Start()
    {
        foreach (var kv in initialStatics) kv.Key.SetValue(null, kv.Value);
        Program.Start();
    }

    /// <summary>Runs the commands and returns what they printed; no script may print an exception.</summary>
    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) Program.Command(c);
        var printed = output.ToString().Substring(from);
        Assert.DoesNotContain("Exception", printed);
        return printed;
    }

    /// <summary>The lines that look prints for the last frame.</summary>
    public string[] Look() => Do("look").Split('\n', StringSplitOptions.RemoveEmptyEntries);

    public bool Shows(string text) => Look().Any(l => l.StartsWith("gui ") && l.Contains("\"" + text + "\""));

    /// <summary>Where look puts an object on the screen, for a click.</summary>
    public string ScreenPoint(string name)
    {
        var line = Look().FirstOrDefault(l => l.StartsWith("object " + name + " "));
        Assert.True(line != null, "no object " + name);
        var at = line.Substring(line.IndexOf("screen=") + 7).Split(' ');
        return at[0] + " " + at[1];
    }

    public string Pref(string key) => PlayerPrefs.GetString(key, null);

    /// <summary>From launch, past the splash and the first-launch notice, to the main menu.</summary>
    public void ToMenu()
    {
        Do("wait 7");
        if (Shows("Continue")) Do("press Continue", "wait 2");
    }

    /// <summary>From the menu into a new game of the mode named by its button.</summary>
    public void NewGame(string mode = "Classic Mode")
    {
        ToMenu();
        Do("press Play", "wait 1.5", "press " + mode, "wait 4");
    }

    /// <summary>The first silo, on the pad at the top, with the help closed.</summary>
    public void FirstSilo()
    {
        Do("click 512 285", "wait 1");
        if (Shows("help_asteroids")) Do("click 512 384", "wait 0.5");
    }

    /// <summary>A new Classic (or the named mode's) game with its first silo placed.</summary>
    public static Play Level(string mode = "Classic Mode")
    {
        var play = new Play();
        play.NewGame(mode);
        play.FirstSilo();
        return play;
    }

    /// <summary>Where a click hits a point of the world, in GUI pixels.</summary>
    public static string At(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return $"{p.x:0} {Screen.height - p.y:0}";
    }

    public void Dispose()
    {
        Console.SetOut(console);
        server?.Dispose();
        Environment.SetEnvironmentVariable("http_proxy", null);
        File.Delete(Prefs);
    }
}
