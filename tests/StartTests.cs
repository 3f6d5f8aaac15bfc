/*
 * Stores settings and a save in PlayerPrefs before a delayed start. It then checks that during the
 * splash scene the sound setting, best score and first-shop flag are loaded, and that the title
 * scene follows and detects the save.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartFadesTheSplashInLoadsThePrefsLooksForASaveAndOpensTheTitle()
    {
        using var play = new Play(start: false);
        PlayerPrefs.SetInt("opt_sound", 0);
        PlayerPrefs.SetInt("bestScore", 123);
        PlayerPrefs.SetInt("firstShop", 0);
        PlayerPrefs.SetString("saveState", "1.1|1000");
        play.Start();
        play.Do("wait 2");
        Assert.Equal("_Start", Application.loadedLevelName);
        // An alpha strictly between 0.1 and 0.9 at 2 s means the splash is still fading in.
        Assert.InRange(GameManager.inst.TS_Splash.color.a, 0.1f, 0.9f);
        Assert.Equal((0f, 123, false, true), (AudioListener.volume, GameManager.bestScore, GameManager.firstShop, GameManager.firstUpgrade));
        play.Do("wait 2.5");
        Assert.Equal("_Title", Application.loadedLevelName);
        Assert.True(GameManager.savedGame);
    }
}
