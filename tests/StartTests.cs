using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartFadesTheSplashLoadsTheSettingsAndOpensTheTitle()
    {
        using var play = new Play();
        play.Do("wait 2");
        Assert.Equal("_Start", Application.loadedLevelName);
        play.Do("wait 3");
        Assert.Equal("_Title", Application.loadedLevelName);
        Assert.Equal("1", play.Pref("firstPlay") ?? PlayerPrefs.GetInt("firstPlay").ToString());
        Assert.False(GameManager.savedGame);
    }
}
