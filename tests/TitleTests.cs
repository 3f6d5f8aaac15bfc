/*
 * Checks the title scene's screens (first-launch notice, main menu, mode choice, options, stats,
 * score ladders and quit) by reading the GUI calls recorded for the last frame. Texts, StatRow and
 * Ladder depend on the draw order of those calls: a row's figures are drawn right after its name,
 * and a ladder score right after its name. Tests that use the score server post their scores with
 * PostScore before opening the menu, and the menu then shows them. Stored settings are placed in
 * PlayerPrefs before a delayed start so the title reads them on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class TitleTests
{
    // The texts of the GUI calls of the last frame, as look prints them.
    static List<string> Texts(string kind = "Label") => GUI.LastFrame.Where(c => c.Kind == kind).Select(c => c.Text).ToList();

    // The three figures (Last, Best, Total) after a stats row's name.
    static string[] StatRow(string name)
    {
        var t = Texts();
        // Returns the three texts drawn after the name. For "Score" followed by "1200", "5000",
        // "-" it returns exactly those. If the name is absent, IndexOf gives −1 and the first
        // three texts come back.
        return t.Skip(t.IndexOf(name) + 1).Take(3).ToArray();
    }

    // The rows of the scores page as "name score".
    static List<string> Ladder() => GUI.LastFrame.Where(c => c.Style == "Menu_Left").Select(c =>
        c.Text + " " + GUI.LastFrame[GUI.LastFrame.ToList().IndexOf(c) + 1].Text).ToList();

    // A score posted to the score server as the game posts it at the end of a game.
    static void PostScore(string name, int score, int mode, string userid = "someone-else")
    {
        // The client is routed through the proxy named by the http_proxy environment variable.
        using var web = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy")), UseProxy = true });
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
            { ["score"] = score.ToString(), ["name"] = name, ["userid"] = userid, ["mode"] = mode.ToString() });
        // Blocks on the post and requires the reply body to be exactly "ok".
        Assert.Equal("ok", web.PostAsync("http://www.examplegames.example/dg_app/postscore_vg.php", form).Result.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void FirstLaunchShowsTheScoresNoticeOnceAndContinueOpensTheMenu()
    {
        using var play = new Play();
        play.Do("wait 7");
        // On the first launch the scores notice replaces the menu, so Play is not shown.
        Assert.Contains(Texts(), t => t.StartsWith("VectorGeddon can save your scores on our global scores server."));
        Assert.False(play.Shows("Play"));
        play.Do("press Continue", "wait 2");
        Assert.True(play.Shows("Play"));
        Assert.False(play.Shows("Continue"));

        // After a restart the notice is not shown again and the menu appears directly.
        play.Start();
        play.Do("wait 7");
        Assert.False(play.Shows("Continue"));
        Assert.True(play.Shows("Play"));
    }

    [Fact]
    public void MainMenuShowsItsButtonsTheBestScoreFlyingAsteroidsAndTheSwingingMoon()
    {
        using var play = new Play(scoreServer: true);
        // Posted with this device's identifier, so the server counts it as the player's own score.
        PostScore("Me", 750, 0, SystemInfo.deviceUniqueIdentifier);
        play.ToMenu();
        var buttons = GUI.LastFrame.Where(c => c.Kind == "Button" && c.Text.Length > 0).ToList();
        Assert.Equal(new[] { "Resume Game", "Play", "Options", "Stats", "Scores", "Quit" }, buttons.Select(b => b.Text));
        // With no save, Resume Game is drawn but disabled.
        Assert.False(buttons[0].Enabled);
        Assert.True(buttons.Skip(1).All(b => b.Enabled));
        Assert.Contains("Your best global score: 750 (rank 1 of 1 in Classic)", Texts());

        var moon = GameObject.Find("Moon").transform;
        float left = 0, right = 0;
        bool flew = false, exploded = false;
        // Samples 15 s in 0.1 s steps. left and right start at 0, so they record how far the moon
        // swings each way from the centre.
        for (int i = 0; i < 150; i++)
        {
            play.Do("wait 0.1");
            left = Math.Min(left, moon.localPosition.x);
            right = Math.Max(right, moon.localPosition.x);
            flew |= Engine.Live<Asteroid>().Any();
            exploded |= Engine.Live<Explosion>().Any();
        }
        Assert.True(flew, "no background asteroid flew in");
        Assert.True(exploded, "no background asteroid exploded");
        Assert.True(right > 7.5f && left < -7.5f, $"the moon swung only from {left} to {right}");

        // Resume Game is enabled by a saved game of this version only.
        PlayerPrefs.SetString("saveState", GameManager.version + "|1");
        play.Start();
        play.ToMenu();
        Assert.True(GUI.LastFrame.Single(c => c.Text == "Resume Game").Enabled);
    }

    [Fact]
    public void EachGameModeLoadsTheLevelWithItsRules()
    {
        using var play = new Play();
        play.ToMenu();
        play.Do("press Play", "wait 1.5");
        Assert.Equal(new[] { "Classic Mode", "Ltd. Silos", "Ltd. Resources", "Endless", "Instant Death", "BACK" }, Texts("Button"));
        var modes = new[] { ("Classic Mode", GameModes.Classic), ("Ltd. Silos", GameModes.LimitedTowers), ("Ltd. Resources", GameModes.LimitedMoney),
                            ("Endless", GameModes.Endless), ("Instant Death", GameModes.InstantDeath) };
        // Each mode gets a fresh start so settings from the previous mode do not carry over.
        foreach (var (button, mode) in modes)
        {
            play.Start();
            play.NewGame(button);
            var level = LevelManager.instance;
            Assert.Equal("_Level", Application.loadedLevelName);
            Assert.Equal(mode, GameManager.opt_gamemode);
            // Limited silos gives 4 silo spots and every other mode gives 10, counted both in the
            // level and as HotSpot pads in the look.
            Assert.Equal(mode == GameModes.LimitedTowers ? 4 : 10, level.launcherHS.Length);
            Assert.Equal(mode == GameModes.LimitedTowers ? 4 : 10, play.Look().Count(l => l.StartsWith("object Pad tag=HotSpot")));
            // Limited resources starts with 5000, every other mode with 100.
            Assert.Equal(mode == GameModes.LimitedMoney ? 5000f : 100f, level.resources);
            Assert.Equal(mode == GameModes.InstantDeath ? 1 : 1000000, level.population);
        }
    }

    /// <summary>
    /// Names of static bool fields on GameManager. The options test reads them by reflection, so
    /// each name must match a field exactly.
    /// </summary>
    static readonly string[] Flags = { "firstResources", "firstRubble", "firstSatellite", "firstUFO", "firstShuttle", "firstPulse",
                                       "firstShop", "firstAsteroids", "firstMoon", "firstChallenge", "firstUpgrade" };

    [Fact]
    public void OptionsChangeSoundResolutionWindowAndHelpAndSaveAndExitKeepsThem()
    {
        using var play = new Play(start: false);
        // All help flags are stored as seen before the start, so Re-Enable Help has something to
        // turn back on.
        foreach (var flag in Flags) PlayerPrefs.SetInt(flag, 0);
        play.Start();
        play.ToMenu();
        play.Do("press Options", "wait 1.5");
        Assert.Equal(new[] { "Sound is On", "1024x768", "Windowed", "Re-Enable Help", "Save & Exit" }, Texts("Button"));
        play.Do("press Sound is On", "wait 0.1");
        Assert.Equal(0f, AudioListener.volume);
        // Each press goes to the next size; the label shows the current size. Seven presses from
        // 1024x768 pass through the list and end on 1280x800.
        foreach (var size in new[] { "1024x768", "1280x720", "1280x800", "1600x900", "1920x1080", "1024x768", "1280x720" })
            play.Do("press " + size, "wait 0.1");
        Assert.Equal((1280, 800), (Screen.width, Screen.height));
        play.Do("press Windowed", "wait 0.1", "press Re-Enable Help", "wait 0.1");
        Assert.Equal(new[] { "Sound is Off", "1280x800", "Full Screen", "Re-Enable Help", "Save & Exit" }, Texts("Button"));
        // Once used, Re-Enable Help is disabled until the page is opened again.
        Assert.False(GUI.LastFrame.Single(c => c.Text == "Re-Enable Help").Enabled);
        Assert.All(Flags, f => Assert.True((bool)typeof(GameManager).GetField(f).GetValue(null), f));
        play.Do("press Save & Exit", "wait 1.5");
        Assert.True(play.Shows("Play"));

        play.Start();
        play.ToMenu();
        play.Do("press Options", "wait 1.5");
        Assert.Equal(new[] { "Sound is Off", "1280x800", "Full Screen", "Re-Enable Help", "Save & Exit" }, Texts("Button"));
        // After the restart the chosen size is applied, in full screen.
        Assert.Equal((1280, 800, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0f, AudioListener.volume);
        Assert.All(Flags, f => Assert.True((bool)typeof(GameManager).GetField(f).GetValue(null), f));
    }

    [Fact]
    public void StatsShowTheFiguresAndClearAsksBeforeClearingForGood()
    {
        using var play = new Play(start: false);
        foreach (var (key, value) in new[] { ("lastScore", 1200), ("bestScore", 5000), ("lastWaveNum", 4), ("bestWaveNum", 9), ("totalWaves", 30),
                                             ("lastShots", 40), ("lastHits", 10), ("totalShots", 200), ("totalHits", 150), ("totalAsteroids", 150) })
            PlayerPrefs.SetInt(key, value);
        // 3725 s is shown as 1h 2m 5s, and 7384 s as 2h 3m 4s.
        PlayerPrefs.SetFloat("lastTime", 3725f);
        PlayerPrefs.SetFloat("totalTime", 7384f);
        play.Start();
        play.ToMenu();
        play.Do("press Stats", "wait 1.5");
        Assert.Equal(new[] { "1200", "5000", "-" }, StatRow("Score"));
        Assert.Equal(new[] { "4", "9", "30" }, StatRow("Waves Completed"));
        Assert.Equal(new[] { "1h 2m 5s", "-", "2h 3m 4s" }, StatRow("Game Time"));
        // Accuracy is hits over shots: 10/40 = 25.00% for the last game and 150/200 = 75.00% in
        // total.
        Assert.Equal(new[] { "25.00%", "-", "75.00%" }, StatRow("Accuracy %"));

        play.Do("press Clear", "wait 0.1");
        Assert.Contains("Are you sure you want to clear your stats?", Texts());
        // No keeps every figure.
        play.Do("press No", "wait 0.1");
        Assert.True(play.Shows("Clear"));
        Assert.Equal(new[] { "1200", "5000", "-" }, StatRow("Score"));

        play.Do("press Clear", "wait 0.1", "press Yes", "wait 0.1");
        Assert.Equal(new[] { "0", "0", "-" }, StatRow("Score"));
        Assert.Equal(new[] { "0", "-", "0" }, StatRow("Asteroids"));
        // With no shots left, accuracy shows "-" rather than dividing by zero.
        Assert.Equal(new[] { "-", "-", "-" }, StatRow("Accuracy %"));

        play.Start();
        play.ToMenu();
        play.Do("press Stats", "wait 1.5");
        Assert.Equal(new[] { "0", "0", "0" }, StatRow("Waves Completed"));
        Assert.Equal(new[] { "0", "-", "0" }, StatRow("Asteroids"));
        // The clearing is stored, so it is kept across a restart and bestScore reads 0.
        Assert.Equal(0, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void ScoresShowEachLadderWithThePlayersOwnRowMarked()
    {
        using var play = new Play(scoreServer: true);
        // One rival in each mode from 0 to 4, with scores 100 to 104.
        for (int mode = 0; mode < 5; mode++) PostScore("Rival" + mode, 100 + mode, mode);
        PostScore("Me", 999, 1, SystemInfo.deviceUniqueIdentifier);
        play.ToMenu();
        play.Do("press Scores", "wait 1.5");
        Assert.Equal(new[] { "Rival0 100" }, Ladder());
        Assert.Contains("Classic", Texts("Button"));
        play.Do("press Classic", "wait 1.5");
        // The player's own row is marked "** ", and ranks are numbered with two digits.
        Assert.Equal(new[] { "** Me 999", "Rival1 101" }, Ladder());
        Assert.Equal(new[] { "01. ", "02. " }, GUI.LastFrame.Where(c => c.Style == "Menu_Center" && c.Text.EndsWith(". ")).Select(c => c.Text));
        // Pressing the buttons in turn cycles through the ladders holding Rival2 and Rival3, then
        // back to Rival0's ladder.
        play.Do("press Silos", "wait 1.5");
        Assert.Equal(new[] { "Rival2 102" }, Ladder());
        play.Do("press Resources", "wait 1.5");
        Assert.Equal(new[] { "Rival3 103" }, Ladder());
        play.Do("press Instant Death", "wait 1.5");
        Assert.Equal(new[] { "Rival0 100" }, Ladder());
        Assert.Contains("Classic", Texts("Button"));
    }

    [Fact]
    public void QuitEndsTheProgramSavingTheSettingsAndTheIconOpensTheSite()
    {
        using var play = new Play();
        play.ToMenu();
        // Do returns the engine's output lines, which include the URL the icon opens.
        Assert.Contains("OpenURL http://www.examplegames.example", play.Do("press 3S_Icon"));
        // Settings are not written until Quit.
        Assert.False(PlayerPrefs.HasKey("opt_sound"));
        play.Do("press Quit", "wait 0.1");
        Assert.True(Engine.Ended);
        Assert.Equal(1, PlayerPrefs.GetInt("opt_sound", -1));
        // Quitting stores the sound setting and the screen width.
        Assert.Equal(1024, PlayerPrefs.GetInt("res_width"));
    }

    [Fact]
    public void ScoresPageLabelAlwaysNamesTheLadderShownAndSaysWhenEmptyOrAway()
    {
        using (var play = new Play(scoreServer: true))
        {
            PostScore("Rival0", 100, 0);
            PostScore("Rival1", 101, 1);
            play.ToMenu();
            play.Do("press Scores", "wait 1.5", "press Classic", "wait 1.5");
            Assert.Equal(new[] { "Rival1 101" }, Ladder());
            // Back to the menu and in again: the button must still name the ladder drawn.
            play.Do("press Back", "wait 1.5", "press Scores", "wait 1.5");
            // After Back and Scores again, the first button still follows the ladder that was last
            // shown.
            Assert.Equal("Silos", Texts("Button").First());
            Assert.Equal(new[] { "Rival1 101" }, Ladder());
            // Presses the first button at most four times until it reads Resources. The ladder
            // shown then has no posted scores.
            for (int i = 0; i < 4 && Texts("Button").First() != "Resources"; i++) play.Do("press " + Texts("Button").First(), "wait 1.5");
            Assert.Empty(Ladder());
            Assert.Contains("No Scores in the Global Leaderboard", Texts());
        }
        using (var play = new Play())
        {
            play.ToMenu();
            // Without the score server, both the menu and the scores page say they cannot connect.
            Assert.Contains("Unable to connect to the global scores server", Texts());
            play.Do("press Scores", "wait 1.5");
            Assert.Contains("Unable to connect to the global scores server", Texts());
            // The ladder button stays enabled even without a connection.
            Assert.True(GUI.LastFrame.Single(c => c.Text == "Classic").Enabled);
        }
    }

    [Fact]
    public void LimitedModesKeepTheirLimitsInPlay()
    {
        using var play = new Play();
        play.NewGame("Ltd. Resources");
        play.FirstSilo();
        play.Do("wait 3");
        // The 5000 starting resources have dropped by 100 to 4900 after the first silo.
        Assert.Equal(4900f, LevelManager.instance.resources);
        play.Start();
        play.NewGame("Instant Death");
        play.FirstSilo();
        play.Do("wait 3");
        // In Instant Death the population of 1 is kept during play.
        Assert.Equal(1, LevelManager.instance.population);
    }
}
