/*
 * Covers saving a run to PlayerPrefs and resuming it, and what the end of a game writes and
 * reports. Saved writes a prefs file before the program starts, so the game reads a returning
 * player's store. Some tests resume from saves built by State, TopSilo and Pads and compare the
 * restored level with those fields. Others save during play by pause, quit or save & exit. Every
 * resume must delete all of SaveKeys, and a pause after resuming must write the same values back.
 * The rest cover posting scores to the local score server, achievement reports and the portal's
 * sign-in calls, all read from printed output.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// Every key a resume must delete once it has loaded the run.
    /// </summary>
    static readonly string[] SaveKeys = { "saveState", "saveStateLaunchers", "saveStateLauncherHS", "saveStateAsteroids",
        "saveStateRockets", "saveStateLasers", "saveStateSatellite", "saveStateUFO", "saveStateShuttle" };

    // A run as LevelManager.saveGameState writes it: 1 population, 3 resources, 4 wave, 8 asteroids still to spawn,
    // 14-16 shield, 17 score, 20-24 icon slots, 26-39 stats, 40 challenge stage, 41 mode.
    static string State(int wave, int toSpawn, int score, int mode = 0, int population = 1000000,
        string icons = "null|null|null|null|null", string shield = "3|10|0") =>
        $"1.1|{population}|0|500|{wave}|0|1|40|{toSpawn}|1|0|1|3|1|{shield}|{score}|0|0|{icons}|0|5|50|6|60|1|10|2|20|3|30|7|70|100|1000|2|{mode}";

    /// <summary>
    /// Pads lists pads 0 to 9 as records ending in '=', with only pad 9 marked used in its second
    /// field. That matches TopSilo, whose eighth field names pad 9.
    /// </summary>
    const string TopSilo = "0|Launcher_01|0|15|0|0|1|9|0=";
    const string Pads = "0|0|0=1|0|0=2|0|0=3|0|0=4|0|0=5|0|0=6|0|0=7|0|0=8|0|0=9|1|0=";

    /// <summary>A program start with these PlayerPrefs (a returning player), on to the main menu.</summary>
    static Play Saved(params (string key, string value)[] prefs)
    {
        // start: false lets the file be written before Program.Start reads it.
        var play = new Play(start: false);
        // Each line is a key, a tab and a value. firstPlay is written first, so the player counts
        // as returning.
        File.WriteAllLines(play.Prefs, prefs.Prepend(("firstPlay", "1")).Select(p => p.Item1 + "\t" + p.Item2));
        play.Start();
        play.ToMenu();
        return play;
    }

    /// <summary>
    /// Returns the whole line, so callers can check its enabled or disabled ending. It returns null
    /// when no such button is drawn.
    /// </summary>
    static string Button(Play play, string text) => play.Look().FirstOrDefault(l => l.StartsWith("gui Button \"" + text + "\""));

    [Fact]
    public void SaveAndExitReturnsToTheTitleAndResumeRestoresTheRun()
    {
        using var play = new Play();
        play.NewGame();
        play.FirstSilo();
        // The wait lets A_441, the asteroid the tests look up by name, come into view.
        play.Do("wait 10");
        play.Do("click " + play.ScreenPoint("A_441"), "wait 0.3", "press buttonShopIcon", "wait 0.5");
        if (play.Shows("help_shop")) play.Do("press empty", "wait 1");
        Assert.True(play.Shows("save & exit"), "no save & exit with the shop open");
        play.Do("press save & exit", "wait 1.5");

        Assert.Equal("_Title", Application.loadedLevelName);
        Assert.StartsWith("1.1|", play.Pref("saveState"));
        Assert.Contains("|Launcher_01|", play.Pref("saveStateLaunchers"));
        Assert.Contains("4|1|0=", play.Pref("saveStateLauncherHS")); // the top pad is pad 4 under the level camera
        // Asteroid records are split on '=', and field 3 of each holds the asteroid's name.
        var asteroids = play.Pref("saveStateAsteroids").Split('=', StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split('|')[3]).ToArray();
        Assert.Contains("A_441", asteroids);
        // The rocket record stores its target by name in field 3, so the link can be restored on
        // load.
        Assert.Equal("A_441", play.Pref("saveStateRockets").Split('|')[3]);
        Assert.EndsWith("enabled", Button(play, "Resume Game"));

        play.Do("press Resume Game", "wait 0.6");
        Assert.Equal("_Level", Application.loadedLevelName);
        var level = LevelManager.instance;
        Assert.Equal(1, level.wave);
        Assert.True(play.Shows("Wave 1/30"));
        var look = play.Look();
        Assert.Contains(look, l => l.StartsWith("object Launcher_01 tag=Launcher"));
        foreach (var a in asteroids) Assert.Contains(look, l => l.StartsWith("object " + a + " tag=Asteroid"));
        Assert.Equal("A_441", level.rockets.Single().myTarget.name);
        Assert.True(level.launcherHS[4].amUsed);
        // Loading uses up the save, so none of its keys may remain.
        Assert.All(SaveKeys, k => Assert.False(PlayerPrefs.HasKey(k), k + " left after loading"));
        play.Do("wait 1");
        Assert.True(level.gameStart);
    }

    [Fact]
    public void ResumeRestoresEveryPartOfTheSaveAndTheNextSaveWritesItBack()
    {
        using var play = Saved(
            ("saveState", State(7, 3, 4321, icons: "ShieldIcon|NukeIcon|null|LaserIcon|null", shield: "6|10|1")),
            ("saveStateLauncherHS", Pads.Replace("2|0|0=", "2|1|1=")),
            ("saveStateLaunchers", "0|Launcher_01|0|15|0|0.5|0|9|2="),
            ("saveStateAsteroids", "50|40|10|A_5|2|1|2="),
            ("saveStateRockets", "0|20|45|A_5|2|Homing="),
            ("saveStateLasers", "0|18|45|A_5|2|3="),
            ("saveStateSatellite", "90|60|0|0"));
        Assert.EndsWith("enabled", Button(play, "Resume Game"));
        play.Do("press Resume Game", "wait 0.9");
        var level = LevelManager.instance;

        Assert.True(play.Shows("Wave 7/30"));
        Assert.True(play.Shows("004321"));
        Assert.Equal(GameModes.Classic, GameManager.opt_gamemode);
        Assert.Equal(2, level.challengeModeNum);
        // Fields 26 to 37 of State supply these values as last/total pairs for asteroids, hits,
        // satellites, shuttles, UFOs and shots.
        Assert.Equal(new[] { 5, 50, 6, 60, 1, 10, 2, 20, 3, 30, 7, 70 }, new[] { GameManager.lastAsteroids, GameManager.totalAsteroids,
            GameManager.lastHits, GameManager.totalHits, GameManager.lastSatellites, GameManager.totalSatellites, GameManager.lastShuttles,
            GameManager.totalShuttles, GameManager.lastUFOs, GameManager.totalUFOs, GameManager.lastShots, GameManager.totalShots });
        // pads: rubble on pad 2, a level 3 silo (myLevel 2) reloading on pad 9
        Assert.True(level.launcherHS[2].myRubble.activeSelf && level.launcherHS[2].amUsed);
        var silo = level.launcherHS[9].myLauncherScript;
        Assert.Equal("Launcher_01", silo.name);
        Assert.Equal(2, silo.myLevel);
        // The silo was saved with 0.5 left to reload, and the resume wait has used up part of it.
        Assert.InRange(silo.launchCountdown, 0.01f, 0.5f);
        Assert.False(silo.canLaunch);
        // asteroid, rocket and laser with their target by name, the satellite
        var rock = GameObject.Find("A_5").GetComponent<Asteroid>();
        Assert.Equal((2, 1, 2f), (rock.size, rock.meshNum, rock.mySpeed));
        Assert.Equal(("A_5", "Homing"), (level.rockets.Single().myTarget?.name, level.rockets.Single().myType));
        Assert.Equal("A_5", level.lasers.Single().myTarget?.name);
        Assert.NotNull(GameObject.Find("SatelliteRoot"));
        // icons in their slots and counted for the shop, the shield on at its size
        Assert.Equal(new[] { "ShieldIcon", "NukeIcon", null, "LaserIcon", null }, level.shieldIcon.Select(i => i ? i.tag : null));
        // The three icons in the slots each count once, and the fourth count stays 0.
        Assert.Equal(new[] { 1, 1, 1, 0 }, level.numShopItems);
        Assert.True(level.shield.activeSelf);
        // The shield's scale takes the 6 from the first of the shield fields.
        Assert.Equal(6f, level.shield.transform.localScale.x);
        Assert.All(SaveKeys, k => Assert.False(PlayerPrefs.HasKey(k), k + " left after loading"));

        // Pausing writes a new save of the running game.
        play.Do("wait 0.5", "pause on");
        var state = play.Pref("saveState").Split('|');
        // Fields 4, 17 and 16 hold the wave, the score and the last shield value, as loaded.
        Assert.Equal(("7", "4321", "1"), (state[4], state[17], state[16]));
        Assert.Equal("ShieldIcon|NukeIcon|null|LaserIcon|null", string.Join("|", state.Skip(20).Take(5)));
        Assert.Contains("2|1|1=", play.Pref("saveStateLauncherHS"));
        Assert.EndsWith("|9|2=", play.Pref("saveStateLaunchers"));
        Assert.Contains("|A_5|", play.Pref("saveStateAsteroids"));
    }

    [Fact]
    public void ResumedLimitedSilosGameKeepsItsFourPads()
    {
        using var play = new Play();
        play.NewGame("Ltd. Silos");
        Assert.Equal(4, LevelManager.instance.launcherHS.Length);
        play.FirstSilo();
        play.Do("wait 2", "pause on");
        // The save holds one record per pad, four here.
        Assert.Equal(4, play.Pref("saveStateLauncherHS").Split('=', StringSplitOptions.RemoveEmptyEntries).Length);
        // Starting again keeps the prefs file, as a relaunch would.
        play.Start();
        play.ToMenu();
        play.Do("press Resume Game", "wait 0.6");
        Assert.Equal(GameModes.LimitedTowers, GameManager.opt_gamemode);
        Assert.Equal(4, play.Look().Count(l => l.StartsWith("object Pad ")));
        Assert.Equal(4, LevelManager.instance.launcherHS.Length);
    }

    [Fact]
    public void AResumeAfterAWavesLastSpawnLetsItsAsteroidsFlyBeforeTheChallenge()
    {
        // wave 4 saved after its last spawn with an asteroid alive; challenge stage 3 comes next
        using var play = Saved(("saveState", State(4, 0, 0)), ("saveStateLauncherHS", Pads), ("saveStateLaunchers", TopSilo),
            ("saveStateAsteroids", "0|-30|0|A_9|1|0|5="));
        play.Do("press Resume Game", "wait 2");
        var rock = GameObject.Find("A_9");
        // After two seconds the asteroid has moved from its saved spot, and the challenge has not
        // begun while it lives.
        Assert.InRange(rock.transform.position.z, -28, -13);
        Assert.False(LevelManager.instance.challengeMode);
        play.Do("wait 4");
        Assert.False(rock);
        // Once the asteroid is gone, the stage after the saved one (2) begins, stage 3.
        Assert.True(LevelManager.instance.challengeMode);
        Assert.Contains(play.Look(), l => l.Contains("\"Challenge Stage 3 Commencing...\""));
    }

    [Fact]
    public void TheRunIsSavedOnlyMidRunAndOnlyForThisVersion()
    {
        using var play = new Play();
        play.NewGame();
        // A pause before the first silo writes no save.
        play.Do("pause on");
        Assert.False(PlayerPrefs.HasKey("saveState"), "saved before the game started");
        play.FirstSilo();
        play.Do("pause on");
        Assert.StartsWith("1.1|", play.Pref("saveState"));
        // quitting mid-run with a score saves too
        play.Do("wait 10");
        play.Do("click " + play.ScreenPoint("A_441"), "wait 2");
        Assert.True(GameManager.lastScore > 0);
        // Deleting the key makes sure the value read next was written by the quit.
        PlayerPrefs.DeleteKey("saveState");
        play.Do("quit");
        Assert.Equal(GameManager.lastScore.ToString(), play.Pref("saveState").Split('|')[17]);
        play.Start();
        play.ToMenu();
        Assert.EndsWith("enabled", Button(play, "Resume Game"));
        // a save of another version is not offered
        PlayerPrefs.SetString("saveState", "1.0" + play.Pref("saveState").Substring(3));
        play.Start();
        play.ToMenu();
        Assert.False(GameManager.savedGame);
        Assert.EndsWith("disabled", Button(play, "Resume Game"));
    }

    [Fact]
    public void GameOverPostsTheScoreAndReturnsToTheTitle()
    {
        // Starts a score server on a free port and routes the game's HTTP through it with
        // http_proxy.
        using var play = new Play(scoreServer: true);
        play.NewGame("Instant Death");
        play.FirstSilo();
        play.Do("wait 10");
        play.Do("click " + play.ScreenPoint("A_441"), "wait 30");
        Assert.True(play.Shows("GAME OVER"));
        Assert.True(play.Shows("New Best Score 100"));
        // Save Score stays disabled until a name has been typed.
        Assert.EndsWith("disabled", Button(play, "Save Score"));
        play.Do("type Ann");
        Assert.EndsWith("enabled", Button(play, "Save Score"));
        play.Do("press Save Score", "wait 0.5");
        Assert.True(play.Shows("Score saved successfully"));
        play.Do("wait 3");
        Assert.Equal("_Title", Application.loadedLevelName);
        // The name typed for the score is kept as opt_name.
        Assert.Equal("Ann", play.Pref("opt_name"));
        Assert.True(play.Shows("Your best global score: 100 (rank 1 of 1 in Instant Death)"));
    }

    [Fact]
    public void GameOverSaveScoreRulesTheErrorAndMenuWithStats()
    {
        // an Instant Death run resumed at wave 3, an asteroid about to hit the planet
        var rock = ("saveStateAsteroids", "0|-30|0|A_9|1|0|5=");
        using (var play = Saved(("saveState", State(3, 5, 0, mode: 3, population: 1)), ("saveStateLauncherHS", Pads), ("saveStateLaunchers", TopSilo), rock))
        {
            play.Do("press Resume Game", "wait 8", "type Ann");
            Assert.True(play.Shows("GAME OVER"));
            // With a score of 0, Save Score stays disabled even after a name is typed.
            Assert.EndsWith("disabled", Button(play, "Save Score"));
        }
        // This Play has no score server, so saving the score fails.
        using (var play = Saved(("saveState", State(3, 5, 700, mode: 3, population: 1)), ("saveStateLauncherHS", Pads), ("saveStateLaunchers", TopSilo), rock,
            ("bestScore", "300"), ("totalWaves", "4")))
        {
            play.Do("press Resume Game", "wait 8");
            Assert.True(play.Shows("You made it to WAVE 3 before\\nyour entire population was destroyed!"));
            Assert.EndsWith("disabled", Button(play, "Save Score"));
            play.Do("type Ann", "press Save Score", "wait 0.5");
            Assert.True(play.Shows("Error saving score!"));
            play.Do("wait 2");
            Assert.True(play.Shows("GAME OVER"));
            // After the error shows, the game over screen comes back with Save Score enabled for
            // another try.
            Assert.EndsWith("enabled", Button(play, "Save Score"));
            play.Do("press Menu", "wait 2");
            Assert.Equal("_Title", Application.loadedLevelName);
            // lastWaveNum is the wave reached minus one (3 - 1 = 2). bestScore rises from 300 to
            // 700, and totalWaves grows from 4 to 6.
            Assert.Equal(("2", "700", "700", "6"), (play.Pref("lastWaveNum"), play.Pref("lastScore"), play.Pref("bestScore"), play.Pref("totalWaves")));
            // Game over also removes the saved run.
            Assert.False(PlayerPrefs.HasKey("saveState"));
            // the next game's figures start from 0, not from this run's time (100 s) and shuttles (2)
            play.Do("press Play", "wait 1.5", "press Classic Mode", "wait 1.5");
            Assert.InRange(GameManager.lastTime, 0, 2);
            Assert.Equal(0, GameManager.lastShuttles);
        }
    }

    [Fact]
    public void WinningShowsTheCongratulationsAndReportsTheAchievement()
    {
        // Wave 29 with nothing left to spawn and no asteroids saved, so resuming wins at once.
        using var play = Saved(("saveState", State(29, 0, 12345)), ("saveStateLauncherHS", Pads), ("saveStateLaunchers", TopSilo));
        var printed = play.Do("press Resume Game", "wait 2");
        Assert.True(play.Shows("*** CONGRATULATIONS ***"));
        Assert.True(play.Shows("New Best Score 12345"));
        Assert.True(play.Shows("No Game Center"));
        // The win screen draws no Save Score button at all, so Button returns null.
        Assert.Null(Button(play, "Save Score"));
        Assert.Contains("Social.ReportProgress ACHIEVEMENT_ID 100: nobody is signed in", printed);
        play.Do("press Menu", "wait 2");
        Assert.Equal("_Title", Application.loadedLevelName);
        Assert.Equal(("1", "29"), (play.Pref("timesSavedPlanet"), play.Pref("lastWaveNum")));
    }

    [Fact]
    public void PortalAnswerSignsThePlayerInAndOpensThePageCalls()
    {
        using var play = new Play();
        // The first second of the program prints the page script that asks the portal for its API.
        var printed = play.Do("wait 1");
        Assert.Contains("ExternalEval if(typeof(kongregateUnitySupport) != 'undefined'){kongregateUnitySupport.initAPI('GameManager', 'OnKongregateAPILoaded');};", printed);
        Assert.Equal("ExternalCall kongregate.services.showSignInBox()", PageCalls().Trim());
        // The callback's argument carries the user id, name and token separated by '|'.
        play.Do("wait 6", "send GameManager OnKongregateAPILoaded \"12|Ann|tok\"");
        Assert.Equal((true, false, 12, "Ann", "tok"), (Kongregate.isKongregate, Kongregate.isGuest, Kongregate.userId, Kongregate.username, Kongregate.gameAuthToken));
        Assert.Equal(("Ann", "12"), (GameManager.playername, GameManager.userid));
        // Once signed in, only the statistic is printed and no login box is asked for.
        Assert.Equal("ExternalCall kongregate.stats.submit(Score, 5)", PageCalls().Trim());
        // A user id of 0 makes the player a guest, and the login box is asked for again.
        play.Do("send GameManager OnKongregateAPILoaded \"0|Guest|\"");
        Assert.True(Kongregate.isGuest);
        Assert.EndsWith("ExternalCall kongregate.services.showSignInBox()", PageCalls().Trim());
    }

    /// <summary>What the portal calls print: a statistic submitted, then the login box asked for.</summary>
    static string PageCalls()
    {
        // Swaps Console.Out for a fresh writer so only these two calls are captured. The finally
        // block puts Play's writer back even if a call throws.
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { Kongregate.SubmitStatistic("Score", 5); Kongregate.ShowLogin(); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }

    [Fact]
    public void TheHundredthKillReportsItsAchievement()
    {
        // Starts with 99 kills stored, so the next kill makes 100.
        using var play = Saved(("totalAsteroids", "99"));
        play.Do("press Play", "wait 1.5", "press Classic Mode", "wait 4");
        play.FirstSilo();
        play.Do("wait 6"); // A_441 comes from below, far enough out for the top silo's rocket to reach it
        var printed = play.Do("click " + play.ScreenPoint("A_441"), "wait 2");
        Assert.Equal(100, GameManager.totalAsteroids);
        Assert.Contains("Social.ReportProgress vg515274 100: nobody is signed in", printed);
    }
}
