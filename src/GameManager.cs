/*
 * Keeps the game's settings, lifetime and last-game statistics, tutorial flags and the saved-game
 * check in static fields, and stores each in PlayerPrefs under a key equal to its field name.
 * Awake reads the sound setting and applies the volume, records whether this is the first launch,
 * publishes the component through inst and keeps it alive across scene loads. Start then loads
 * statistics and tutorial flags, fades in the splash texture, checks whether a saved game matches
 * the current version and loads the "_Title" scene asynchronously. The load and save methods are
 * paired and must be called explicitly, except saveSettings, which also runs on quit.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null before the first GameManager wakes.
    /// </summary>
    public static GameManager inst;
    /// <summary>
    /// The last* values describe the most recent game, the total* values accumulate over all games
    /// and the best* values are raised by saveStats; all are read by loadStats and written by
    /// saveStats.
    /// </summary>
    public static int totalWaves;
    public static int lastWaveNum;
    public static int bestWaveNum;
    public static int lastScore;
    public static int bestScore;
    public static int totalAsteroids;
    public static int lastAsteroids;
    public static int totalSatellites;
    public static int lastSatellites;
    public static int totalShuttles;
    public static int lastShuttles;
    public static int totalUFOs;
    public static int lastUFOs;
    public static int totalShots;
    public static int bestChallenge;
    public static int lastShots;
    public static int totalHits;
    public static int lastHits;
    public static float lastTime;
    public static float totalTime;
    public static int timesSavedPlanet;
    public static bool challengePending;
    public static int opt_resolution;
    /// <summary>
    /// Set to true by saveStats when a last value strictly exceeds its best value; nothing in this
    /// class sets them back to false.
    /// </summary>
    public static bool beatBestWave;
    public static bool beatBestScore;
    /// <summary>
    /// Filled in by Start from checkForSavedGame; deleteSavedGameData does not update it.
    /// </summary>
    public static bool savedGame;
    public GUISkin gameSkinLow;
    public GUISkin gameSkinRetina;
    public GUISkin gameSkiniPad;
    public GUISkin gameSkinDesktop;
    public MusicManager music;
    /// <summary>
    /// Start reads and writes this texture's colour, so it must be assigned or the coroutine
    /// throws.
    /// </summary>
    public GUITexture TS_Splash;
    public AudioListener mainAudio;
    public static bool scoreSaveError;
    /// <summary>
    /// Compared with the first '|'-separated field of the stored "saveState"; changing it stops
    /// existing saves from being reported as present.
    /// </summary>
    public static string version = "1.1";
    /// <summary>
    /// Replaced in Awake by the device identifier and later by the Kongregate user id when that
    /// callback arrives.
    /// </summary>
    public static string userid = string.Empty;
    public static string gamecenterUserID = string.Empty;
    /// <summary>
    /// A value of 0 mutes through AudioListener.volume in Awake; any other value gives full volume.
    /// </summary>
    public static int opt_sound = 1;
    public static bool opt_post_twitter = true;
    public static bool opt_post_facebook = true;
    public static GameModes opt_gamemode = GameModes.Classic;
    /// <summary>
    /// loadSettings overwrites this default with the stored name, or with an empty string when none
    /// is stored.
    /// </summary>
    public static string opt_name = "Enter Name";
    /// <summary>
    /// The first* flags default to true; loadFirsts and saveFirsts cover all of them except
    /// firstPlay and firstMenu, which are set in Awake and Start.
    /// </summary>
    public static bool firstPlay = true;
    public static bool firstResources = true;
    public static bool firstRubble = true;
    public static bool firstSatellite = true;
    public static bool firstUFO = true;
    public static bool firstShuttle = true;
    public static bool firstPulse = true;
    public static bool firstShop = true;
    public static bool firstAsteroids = true;
    public static bool firstMoon = true;
    public static bool firstChallenge = true;
    public static bool firstUpgrade = true;
    public static bool firstMenu = true;
    public static bool haveMega = true;
    public static string scoreMessage = string.Empty;
    public static string playername = string.Empty;

    public void Awake()
    {
        userid = SystemInfo.deviceUniqueIdentifier;
        // Settings must be loaded before the volume is chosen, because the choice reads opt_sound.
        loadSettings();
        if (opt_sound == 0) AudioListener.volume = 0f;
        else AudioListener.volume = 1f;

        // Only the key's presence is tested and it is written straight away, so firstPlay is true
        // only on the first launch that reaches this point.
        if (!PlayerPrefs.HasKey("firstPlay"))
        {
            firstPlay = true;
            PlayerPrefs.SetInt("firstPlay", 1);
        }
        else
        {
            firstPlay = false;
        }

        inst = this;
        useGUILayout = false;
        // Keeps this object through the level load started in Start.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Runs as a coroutine after Awake, so the settings are already loaded when the statistics are
    /// read.
    /// </summary>
    public IEnumerator Start()
    {
        loadStats();
        loadFirsts();
        yield return new WaitForSeconds(1.5f);
        // Alpha rises by Time.deltaTime each frame, so a fade from 0 takes about one second; the
        // last step can leave alpha slightly above 1, and a texture already at 1 skips the loop.
        while (TS_Splash.color.a < 1f)
        {
            var alpha = TS_Splash.color.a + Time.deltaTime;
            var color = TS_Splash.color;
            color.a = alpha;
            TS_Splash.color = color;
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);
        firstMenu = true;
        // Computed before the scene switch so the result is ready once the title scene runs.
        savedGame = checkForSavedGame();
        // Polling isDone holds the coroutine until the title scene has finished loading.
        AsyncOperation loadOperation = Application.LoadLevelAsync("_Title");
        while (!loadOperation.isDone) yield return null;
    }

    /// <summary>
    /// Only settings are saved on quit; statistics and tutorial flags need their own save calls.
    /// </summary>
    public void OnApplicationQuit() => saveSettings();
    /// <summary>
    /// Zeroes every statistic including the best values, then persists them; because last and best
    /// are then equal, saveStats raises neither beat flag.
    /// </summary>
    public void clearStats()
    {
        totalWaves = 0;
        lastWaveNum = 0;
        bestWaveNum = 0;
        lastScore = 0;
        bestScore = 0;
        totalAsteroids = 0;
        lastAsteroids = 0;
        totalSatellites = 0;
        lastSatellites = 0;
        totalShuttles = 0;
        lastShuttles = 0;
        totalUFOs = 0;
        lastUFOs = 0;
        totalShots = 0;
        lastShots = 0;
        totalHits = 0;
        lastHits = 0;
        lastTime = 0;
        totalTime = 0;
        timesSavedPlanet = 0;
        bestChallenge = 0;
        saveStats();
    }
    /// <summary>
    /// Each stored value defaults to 1, so a key that was never written leaves its flag true.
    /// </summary>
    public void loadFirsts()
    {
        firstResources = PlayerPrefs.GetInt("firstResources", 1) != 0;
        firstRubble = PlayerPrefs.GetInt("firstRubble", 1) != 0;
        firstSatellite = PlayerPrefs.GetInt("firstSatellite", 1) != 0;
        firstUFO = PlayerPrefs.GetInt("firstUFO", 1) != 0;
        firstShuttle = PlayerPrefs.GetInt("firstShuttle", 1) != 0;
        firstPulse = PlayerPrefs.GetInt("firstPulse", 1) != 0;
        firstShop = PlayerPrefs.GetInt("firstShop", 1) != 0;
        firstAsteroids = PlayerPrefs.GetInt("firstAsteroids", 1) != 0;
        firstMoon = PlayerPrefs.GetInt("firstMoon", 1) != 0;
        firstChallenge = PlayerPrefs.GetInt("firstChallenge", 1) != 0;
        firstUpgrade = PlayerPrefs.GetInt("firstUpgrade", 1) != 0;
    }
    /// <summary>
    /// Mirrors loadFirsts, storing each flag as 1 or 0.
    /// </summary>
    public void saveFirsts()
    {
        PlayerPrefs.SetInt("firstResources", firstResources ? 1 : 0);
        PlayerPrefs.SetInt("firstRubble", firstRubble ? 1 : 0);
        PlayerPrefs.SetInt("firstSatellite", firstSatellite ? 1 : 0);
        PlayerPrefs.SetInt("firstUFO", firstUFO ? 1 : 0);
        PlayerPrefs.SetInt("firstShuttle", firstShuttle ? 1 : 0);
        PlayerPrefs.SetInt("firstPulse", firstPulse ? 1 : 0);
        PlayerPrefs.SetInt("firstShop", firstShop ? 1 : 0);
        PlayerPrefs.SetInt("firstAsteroids", firstAsteroids ? 1 : 0);
        PlayerPrefs.SetInt("firstMoon", firstMoon ? 1 : 0);
        PlayerPrefs.SetInt("firstChallenge", firstChallenge ? 1 : 0);
        PlayerPrefs.SetInt("firstUpgrade", firstUpgrade ? 1 : 0);
    }
    /// <summary>
    /// opt_resolution defaults to 0 and opt_sound to 1 when nothing is stored.
    /// </summary>
    public void loadSettings()
    {
        opt_sound = PlayerPrefs.GetInt("opt_sound", 1);
        opt_resolution = PlayerPrefs.GetInt("opt_resolution", 0);
        opt_name = PlayerPrefs.GetString("opt_name", string.Empty);
    }
    /// <summary>
    /// Stores the fullscreen state and current screen size twice, under the "Screenmanager" keys
    /// and under the res_* keys, with the same values.
    /// </summary>
    public void saveSettings()
    {
        PlayerPrefs.SetInt("opt_sound", opt_sound);
        PlayerPrefs.SetString("opt_name", opt_name);
        if (!Screen.fullScreen)
        {
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }
        else
        {
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 1);
        }
        PlayerPrefs.SetInt("Screenmanager Resolution Height", Screen.height);
        PlayerPrefs.SetInt("Screenmanager Resolution Width", Screen.width);
        PlayerPrefs.SetInt("opt_resolution", opt_resolution);
        PlayerPrefs.SetInt("res_fs", !Screen.fullScreen ? 0 : 1);
        PlayerPrefs.SetInt("res_height", Screen.height);
        PlayerPrefs.SetInt("res_width", Screen.width);
    }
    public void loadStats()
    {
        totalWaves = PlayerPrefs.GetInt("totalWaves", 0);
        lastWaveNum = PlayerPrefs.GetInt("lastWaveNum", 0);
        bestWaveNum = PlayerPrefs.GetInt("bestWaveNum", 0);
        lastScore = PlayerPrefs.GetInt("lastScore", 0);
        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        totalAsteroids = PlayerPrefs.GetInt("totalAsteroids", 0);
        lastAsteroids = PlayerPrefs.GetInt("lastAsteroids", 0);
        totalSatellites = PlayerPrefs.GetInt("totalSatellites", 0);
        lastSatellites = PlayerPrefs.GetInt("lastSatellites", 0);
        totalShuttles = PlayerPrefs.GetInt("totalShuttles", 0);
        lastShuttles = PlayerPrefs.GetInt("lastShuttles", 0);
        totalUFOs = PlayerPrefs.GetInt("totalUFOs", 0);
        lastUFOs = PlayerPrefs.GetInt("lastUFOs", 0);
        totalShots = PlayerPrefs.GetInt("totalShots", 0);
        lastShots = PlayerPrefs.GetInt("lastShots", 0);
        totalHits = PlayerPrefs.GetInt("totalHits", 0);
        lastHits = PlayerPrefs.GetInt("lastHits", 0);
        lastTime = PlayerPrefs.GetFloat("lastTime", 0f);
        totalTime = PlayerPrefs.GetFloat("totalTime", 0f);
        timesSavedPlanet = PlayerPrefs.GetInt("timesSavedPlanet", 0);
        bestChallenge = PlayerPrefs.GetInt("bestChallenge", 0);
    }
    /// <summary>
    /// Promotes the last values before writing, for example bestScore 500 and lastScore 700 leave
    /// bestScore at 700 and set beatBestScore; an equal score does not count as beaten.
    /// </summary>
    public void saveStats()
    {
        if (bestWaveNum < lastWaveNum)
        {
            beatBestWave = true;
            bestWaveNum = lastWaveNum;
        }

        if (bestScore < lastScore)
        {
            beatBestScore = true;
            bestScore = lastScore;
        }
        PlayerPrefs.SetInt("totalWaves", totalWaves);
        PlayerPrefs.SetInt("lastWaveNum", lastWaveNum);
        PlayerPrefs.SetInt("bestWaveNum", bestWaveNum);
        PlayerPrefs.SetInt("lastScore", lastScore);
        PlayerPrefs.SetInt("bestScore", bestScore);
        PlayerPrefs.SetInt("totalAsteroids", totalAsteroids);
        PlayerPrefs.SetInt("lastAsteroids", lastAsteroids);
        PlayerPrefs.SetInt("totalSatellites", totalSatellites);
        PlayerPrefs.SetInt("lastSatellites", lastSatellites);
        PlayerPrefs.SetInt("totalShuttles", totalShuttles);
        PlayerPrefs.SetInt("lastShuttles", lastShuttles);
        PlayerPrefs.SetInt("totalUFOs", totalUFOs);
        PlayerPrefs.SetInt("lastUFOs", lastUFOs);
        PlayerPrefs.SetInt("totalShots", totalShots);
        PlayerPrefs.SetInt("lastShots", lastShots);
        PlayerPrefs.SetInt("totalHits", totalHits);
        PlayerPrefs.SetInt("lastHits", lastHits);
        PlayerPrefs.SetFloat("lastTime", lastTime);
        PlayerPrefs.SetFloat("totalTime", totalTime);
        PlayerPrefs.SetInt("bestChallenge", bestChallenge);
        PlayerPrefs.SetInt("timesSavedPlanet", timesSavedPlanet);
    }
    /// <summary>
    /// Removes every save-state key, after which checkForSavedGame returns false.
    /// </summary>
    public void deleteSavedGameData()
    {
        PlayerPrefs.DeleteKey("saveState");
        PlayerPrefs.DeleteKey("saveStateLaunchers");
        PlayerPrefs.DeleteKey("saveStateLauncherHS");
        PlayerPrefs.DeleteKey("saveStateAsteroids");
        PlayerPrefs.DeleteKey("saveStateRockets");
        PlayerPrefs.DeleteKey("saveStateLasers");
        PlayerPrefs.DeleteKey("saveStateSatellite");
        PlayerPrefs.DeleteKey("saveStateUFO");
        PlayerPrefs.DeleteKey("saveStateShuttle");
    }
    /// <summary>
    /// A stored "1.1|..." returns true while version is "1.1"; "1.0|..." or an empty string returns
    /// false, because Split always yields at least one element.
    /// </summary>
    public bool checkForSavedGame()
    {
        if (PlayerPrefs.HasKey("saveState"))
        {
            var savedString = PlayerPrefs.GetString("saveState");
            var idata = savedString.Split('|');
            if (idata[0] == version)
            {
                return true;
            }
        }

        return false;
    }
    public void EarnAchievement(string id, float amount)
    {
        // Progress is reported with a callback that ignores the result, so a failed report goes
        // unnoticed here.
        Social.ReportProgress(id, amount, success => { });
    }
}
