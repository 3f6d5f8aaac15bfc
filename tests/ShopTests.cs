/*
 * Drives levels through Play scripts of presses, clicks, keys, scrolls and waits, then checks the
 * shop, the icon slots, the weapons, the bonus craft, help, pause, audio and camera by reading
 * LevelManager, GameManager and engine state. Every helper reaches the running level through L, so
 * it acts on whatever level is loaded at the moment of the call. Buy is built on OpenShop and
 * CloseShop, so each purchase happens in a fresh opening of the shop and its cost is read as a
 * change in resources. Spawned asteroids are placed in world coordinates around the planet at the
 * origin, and Away aims them at the side opposite the first silo.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Shop, icons, bonus craft, help, pause, music and sound, camera.</summary>
public class ShopTests
{
    /// <summary>
    /// A property rather than a field, so it re-reads the instance on each use; after play.Start or
    /// a new game it returns the new level's manager, not the old one.
    /// </summary>
    static LevelManager L => LevelManager.instance;

    /// <summary>The shop button; the first time its help shows, and closing the help opens the shop. The click moves
    /// the mouse and the view follows it, so the button can slide from under it: the player then clicks it again.</summary>
    static void OpenShop(Play play)
    {
        // At most three presses, each followed by 0.6 s. The loop stops once shopPosX has risen
        // above -310 (the shop is sliding in) or the help pause has begun. If the shop is already
        // out, it presses nothing.
        for (int i = 0; i < 3 && L.shopPosX <= -310 && !L.helpPause; i++) play.Do("press buttonShopIcon", "wait 0.6");
        // On the first opening this press closes the shop help, which is what actually opens the
        // shop.
        if (play.Shows("help_shop")) play.Do("press empty");
        // Gives the shop time to finish sliding in before the caller presses its buttons.
        play.Do("wait 1");
    }

    /// <summary>
    /// The 1 s wait lets the shop close and the chosen speed return, which the tests check straight
    /// after this call.
    /// </summary>
    static void CloseShop(Play play) => play.Do("press empty", "wait 1");

    /// <summary>Buys at that price in a new opening of the shop; returns what it cost.</summary>
    static float Buy(Play play, string price)
    {
        OpenShop(play);
        // Cost is measured rather than assumed: with 1000 before and 950 after, the result is 50.
        // A refused buy leaves resources unchanged, so the result is 0.
        float before = L.resources;
        play.Do("press " + price);
        float spent = before - L.resources;
        CloseShop(play);
        return spent;
    }

    /// <summary>
    /// Instantiate returns a plain Object here, so the clone is cast back to Transform, the type of
    /// the prefab entries. The clone is unrotated.
    /// </summary>
    static Transform Spawn(int prefab, Vector3 at) => (Transform)Object.Instantiate(L.asteroid[prefab], at, Quaternion.identity);

    /// <summary>A point that far from the planet's centre on the side away from the first silo.</summary>
    static Vector3 Away(float d) => -GameObject.Find("Launcher_01").transform.position.normalized * d;

    /// <summary>
    /// Unity's bool conversion is false for destroyed or unset icons, and these show as "-". A row
    /// with only a nuke in slot 0 reads {"NukeIcon","-","-","-","-"}.
    /// </summary>
    static string[] Slots() => L.shieldIcon.Select(t => t ? t.tag : "-").ToArray();

    // Shop
    [Fact]
    public void ShopBuysAndSellsIconsWhileTheGameIsFrozen()
    {
        using var play = Play.Level();
        OpenShop(play);
        Assert.True(L.shopOpen);
        // While the shop is open, time is stopped completely, not just slowed.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(play.Shows("Game Paused") && play.Shows("speed x1") && play.Shows("sound on") && play.Shows("save & exit"));
        L.resources = 500;
        // The short wait before the press lets the shop buttons be drawn. The "50" button buys a
        // nuke icon.
        play.Do("wait 0.1", "press 50", "wait 0.1");
        Assert.Equal(450f, L.resources);
        Assert.True(play.Shows("450") && play.Shows("x1"));
        // The next buy in the same opening, once the 0.2 s debounce is over.
        play.Do("wait 0.3", "press 100", "wait 0.1");
        Assert.Equal(350f, L.resources);
        // Purchases go into the slots in the order they were bought: the nuke into slot 0 and the
        // shield into slot 1.
        Assert.Equal(new[] { "NukeIcon", "ShieldIcon" }, Slots().Take(2));
        play.Do("press speed x1", "wait 0.1");
        Assert.True(play.Shows("speed x2"));
        CloseShop(play);
        Assert.False(play.Shows("Game Paused"));
        // The speed chosen in the shop only applies once the shop closes; until then timeScale
        // stays 0.
        Assert.Equal(2f, Time.timeScale);
        OpenShop(play);
        float before = L.resources;
        // The sell button pays half the nuke's price of 50. Because this is the only nuke, a
        // confirmation naming it appears first.
        play.Do("press 25", "wait 0.1");
        Assert.True(play.Shows("Are you sure you\\nwant to sell your\\nonly Disruptor Cannon\\nfor 25 Resources?"));
        play.Do("press YES", "wait 0.1");
        Assert.Equal(before + 25, L.resources);
        Assert.False(L.shieldIcon[0]);
        play.Do("wait 0.3", "press 50", "wait 0.1");
        // The sale added 25 and the rebuy cost 50, so resources end at before − 25. The freed slot
        // 0 holds the new nuke.
        Assert.Equal(before - 25, L.resources);
        Assert.Equal("NukeIcon", L.shieldIcon[0].tag);
    }

    [Fact]
    public void BuyingFillsTheFirstFreeSlotAndIsRefusedWhenAllFiveAreFull()
    {
        using var play = Play.Level();
        OpenShop(play);
        L.resources = 40;
        play.Do("wait 0.1");
        // At 40 resources, which is under the price, the "50" button is not drawn at all.
        Assert.DoesNotContain(play.Look(), l => l.StartsWith("gui Button \"50\""));
        // In its place the price is drawn as a label in the buttonShopOff style at the same
        // rectangle.
        Assert.Contains("gui Label \"50\" style=buttonShopOff rect=175 364 50 30 enabled", play.Look());
        L.resources = 1000;
        CloseShop(play);
        // Prices 50, 100, 150 and 300 buy the nuke, shield, laser and uber icons. Five buys fill
        // all five slots.
        Assert.Equal(new[] { 50f, 100f, 150f, 300f, 50f }, new[] { "50", "100", "150", "300", "50" }.Select(p => Buy(play, p)));
        Assert.Equal(new[] { "NukeIcon", "ShieldIcon", "LaserIcon", "UberIcon", "NukeIcon" }, Slots());
        // With every slot full, the sixth buy is refused and costs nothing.
        Assert.Equal(0f, Buy(play, "100"));
        // The refused shield buy leaves the shield count, index 1, at one.
        Assert.Equal(1, L.numShopItems[1]);
        // Selling the laser frees slot 2, which the next buy fills.
        OpenShop(play);
        // 75 is the laser's sell price, half of 150. The laser sits in slot 2.
        play.Do("press 75", "wait 0.1", "press YES", "wait 0.1");
        CloseShop(play);
        // The new shield goes into the freed slot 2, not after the last slot.
        Assert.Equal(100f, Buy(play, "100"));
        Assert.Equal(new[] { "NukeIcon", "ShieldIcon", "ShieldIcon", "UberIcon", "NukeIcon" }, Slots());
    }

    [Fact]
    public void SellingPaysHalfOnlyAfterYesAndIsNotOfferedInLtdResources()
    {
        using (var play = Play.Level())
        {
            L.resources = 500;
            Buy(play, "150");
            OpenShop(play);
            float before = L.resources;
            // Pressing sell only opens a YES/NO confirmation; no money moves yet.
            play.Do("press 75", "wait 0.1");
            Assert.True(play.Shows("YES") && play.Shows("NO"));
            play.Do("press NO", "wait 0.1");
            // NO keeps both the resources and the laser in its slot.
            Assert.Equal(before, L.resources);
            Assert.Equal("LaserIcon", L.shieldIcon[0].tag);
            CloseShop(play);
            OpenShop(play);
            before = L.resources;
            play.Do("press 75", "wait 0.1", "press YES", "wait 0.1");
            Assert.Equal(before + 75, L.resources);
            Assert.False(L.shieldIcon[0]);
            // Selling the laser also brings the laser count, index 2, back to zero.
            Assert.Equal(0, L.numShopItems[2]);
        }
        using (var play = Play.Level("Ltd. Resources"))
        {
            // In this mode buying still works at full price.
            Assert.Equal(50f, Buy(play, "50"));
            OpenShop(play);
            var look = play.Look();
            // Four price positions show N/A labels, and the owned nuke offers no "25" sell button.
            Assert.Equal(4, look.Count(l => l.StartsWith("gui Label \"N/A\"")));
            Assert.DoesNotContain(look, l => l.StartsWith("gui Button \"25\""));
        }
    }

    [Fact]
    public void ShopFreezesTheGameAndClosingRestoresTheChosenSpeed()
    {
        using var play = Play.Level();
        // Three seconds of play so that at least one asteroid is in flight when the shop opens.
        play.Do("wait 3");
        OpenShop(play);
        var rock = L.asteroids.First(a => a).transform;
        var where = rock.position;
        float time = Time.time;
        play.Do("wait 2");
        Assert.Equal(where, rock.position);
        // Time.time does not advance under timeScale 0, so it matches exactly after the 2 s wait.
        Assert.Equal(time, Time.time);
        // Two presses go from x1 to x2 and back, so the label returns to "speed x1" and closing
        // restores timeScale 1.
        play.Do("press speed x1", "wait 0.1", "press speed x2", "wait 0.1");
        Assert.True(play.Shows("speed x1"));
        CloseShop(play);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(where, rock.position);
    }

    // Icons
    [Fact]
    public void IconsTurnOnTheShieldAndArmANuke()
    {
        using var play = Play.Level();
        L.resources = 500;
        Buy(play, "100");
        Buy(play, "50");
        // The shield (bought first) is in slot 0 and the nuke in slot 1; ScreenPoint names a
        // slot's icon position.
        play.Do("click " + play.ScreenPoint("0"), "wait 1");
        Assert.True(L.shield.activeSelf);
        // The shield comes up at a scale of 6, the starting size the next test shrinks from.
        Assert.Equal(6f, L.shield.transform.localScale.x);
        play.Do("click " + play.ScreenPoint("1"), "wait 0.1");
        Assert.True(L.nukeArmed);
        Assert.True(play.Shows("Disruptor Cannon Armed"));
        // Using an icon empties its slot, and the other slots keep their positions.
        Assert.Equal(new[] { "-", "-", "-", "-", "-" }, Slots());
    }

    [Fact]
    public void ShieldGrowsShrinksHalfAHitAndGoesOffAtFourAndAHalf()
    {
        using var play = Play.Level();
        L.resources = 500;
        Buy(play, "100");
        play.Do("click " + play.ScreenPoint("0"), "wait 1");
        var sizes = new System.Collections.Generic.List<float> { L.shield.transform.localScale.x };
        for (int hit = 0; hit < 4; hit++)
        {
            // Each asteroid starts 22 units out on the side away from the silo and hits the shield
            // within the 1.5 s wait.
            Spawn(0, Away(22));
            play.Do("wait 1.5");
            sizes.Add(L.shield.activeSelf ? L.shield.transform.localScale.x : 0);
        }
        // Each hit removes 0.5 from the scale: 6, 5.5, 5, 4.5. The fourth hit turns the shield
        // off, which is recorded as 0.
        Assert.Equal(new[] { 6f, 5.5f, 5f, 4.5f, 0f }, sizes);
        // The switched-off shield is left at a scale of 3.
        Assert.Equal(3f, L.shield.transform.localScale.x);
    }

    [Fact]
    public void NukeWaveLaserShotAndUberRingDestroyAsteroids()
    {
        using var play = Play.Level();
        L.resources = 1000;
        Buy(play, "50");
        Buy(play, "150");
        // The slots now hold the nuke (0), the laser (1) and the uber (2).
        Buy(play, "300");
        // A nuke: its blast wave takes the rocks around the one shot at.
        play.Do("click " + play.ScreenPoint("0"), "wait 2.5");
        // Three rocks around x 40, at most about 10 units from the one that is clicked, close
        // enough for the blast wave to reach them.
        var near = new[] { Spawn(0, new Vector3(40, 0, 0)), Spawn(0, new Vector3(40, 0, 10)), Spawn(0, new Vector3(48, 0, -6)) };
        play.Do("wait 0.3");
        // Play.At turns a world position into a click point. A shot with the nuke armed fires a
        // rocket of type "Nuke" and disarms it.
        play.Do("click " + Play.At(near[0].position), "wait 0.1");
        Assert.False(L.nukeArmed);
        Assert.Contains(L.rockets, r => r && r.myType == "Nuke");
        play.Do("wait 2");
        // Assert.False on a Unity object passes once it has been destroyed.
        Assert.All(near, a => Assert.False(a));
        // A laser shot.
        play.Do("wait 1");
        play.Do("click " + play.ScreenPoint("1"), "wait 0.1");
        Assert.True(L.laserArmed && play.Shows("Laser Spike Armed"));
        var rock = Spawn(0, new Vector3(-40, 0, 0));
        play.Do("wait 1");
        play.Do("click " + Play.At(rock.position), "wait 0.1");
        Assert.False(L.laserArmed);
        // Exactly one live laser exists after the shot.
        Assert.Single(L.lasers, l => l);
        play.Do("wait 2");
        Assert.False(rock);
        // The uber ring takes what it reaches and goes.
        var reached = Spawn(0, new Vector3(0, 0, -45));
        // The reached rock is 45 units from the planet. The far one is about 99 units away
        // (√(70²+70²)), out of the ring's reach.
        var far = Spawn(0, new Vector3(70, 0, 70));
        play.Do("wait 0.3");
        play.Do("click " + play.ScreenPoint("2"), "wait 0.1");
        // The ring is a clone of the UberWeapon prefab and exists right after its icon is used.
        Assert.True(GameObject.Find("UberWeapon(Clone)"));
        play.Do("wait 3");
        Assert.False(reached);
        Assert.True(far);
        // After 3 s the ring has destroyed itself as well.
        Assert.False(GameObject.Find("UberWeapon(Clone)"));
    }

    // Bonus craft
    static GameObject Craft(int i, string name)
    {
        // Index 0 is the UFO, 1 the satellite and 2 the shuttle, as the tests below use them.
        var root = (Transform)Object.Instantiate(L.specialItems[i], Vector3.zero, Quaternion.identity);
        root.name = name + "Root";
        // The named child is returned, so tests follow its localPosition relative to the root; the
        // x 27 limits below apply to that value.
        return root.Find(name).gameObject;
    }

    static bool OnScreen(GameObject craft)
    {
        // Only x and y are compared with the screen bounds, inclusive of the edges; depth is
        // ignored.
        var p = Camera.main.WorldToScreenPoint(craft.transform.position);
        return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    /// <summary>Waits until the craft's screen point is on the screen (it can start just past the top or bottom edge).</summary>
    static void InView(Play play, GameObject craft)
    {
        // Waits at least once. It stops when the craft is destroyed, is on the screen, or has come
        // in to local x 27 or less, even if it is still off the screen there.
        do play.Do("wait 0.5"); while (craft && !OnScreen(craft) && craft.transform.localPosition.x > 27);
    }

    /// <summary>Shoots the craft once it is on the screen and the silo has reloaded (2.4 s after it is placed or fires).</summary>
    static void ShootWhenInView(Play play, GameObject craft)
    {
        // The first silo the level places is found by its object name.
        var silo = GameObject.Find("Launcher_01").GetComponent<Launcher>();
        // A reload can take longer than the approach, so it keeps waiting until the silo can fire.
        // It then checks the screen again because the craft keeps moving meanwhile.
        do InView(play, craft); while (!silo.canLaunch || !OnScreen(craft));
        // The 6 s wait lets the shot reach the craft and the reward be paid.
        play.Do("click " + Play.At(craft.transform.position), "wait 6");
    }

    [Fact]
    public void ShootingAUfoScores500AndGivesANukeIcon()
    {
        using var play = Play.Level();
        // Marking the UFO help as already seen stops a first-time help pause from holding up the
        // shot.
        GameManager.firstUFO = false;
        var ufo = Craft(0, "UFO");
        ShootWhenInView(play, ufo);
        Assert.Equal(500, GameManager.lastScore);
        Assert.Equal(1, GameManager.lastUFOs);
        Assert.Equal("NukeIcon", L.shieldIcon[0].tag);
        // The score is drawn padded to six digits, so 500 shows as "000500".
        Assert.True(play.Shows("000500"));
    }

    [Fact]
    public void SatelliteAndShuttleGiveShieldAndLaserIconsAndAsteroidsDestroyCraft()
    {
        using var play = Play.Level();
        // Both first-time helps are marked as seen so that neither pauses the two shots.
        GameManager.firstSatellite = GameManager.firstShuttle = false;
        ShootWhenInView(play, Craft(1, "Satellite"));
        ShootWhenInView(play, Craft(2, "Shuttle"));
        Assert.Equal(new[] { "ShieldIcon", "LaserIcon", "-", "-", "-" }, Slots());
        // 500 for each of the two craft.
        Assert.Equal(1000, GameManager.lastScore);
        // An asteroid on a craft destroys it once it is no longer invincible (8 s after coming into view).
        var ufo = Craft(0, "UFO");
        InView(play, ufo);
        // 8.5 s after coming into view the craft is past its 8 s of invincibility.
        play.Do("wait 8.5");
        Assert.True(ufo);
        // The asteroid is spawned right on the craft's position so it collides at once.
        Spawn(0, ufo.transform.position);
        play.Do("wait 0.5");
        Assert.False(ufo);
        // Loss to an asteroid adds nothing to the score.
        Assert.Equal(1000, GameManager.lastScore);
    }

    [Fact]
    public void CraftStaysWhileItFliesInToWait()
    {
        // A wave with no asteroids and no craft of its own, so only its flight can end this UFO.
        using var play = new Play();
        play.NewGame();
        // Both counts for wave 0 are set to zero before the first silo starts that wave.
        L.wave_Asteroids[0] = L.wave_Specials[0] = 0;
        play.FirstSilo();
        play.Do("wait 1.5");
        GameManager.firstUFO = false;
        var ufo = Craft(0, "UFO");
        // It flies in to x 27, waits 10 s there, then flies out of view and is gone.
        float x = 50, end = Time.time + 60;
        while (ufo && ufo.transform.localPosition.x > 27 && Time.time < end)
        {
            // While flying in, the local x never increases.
            Assert.True(ufo.transform.localPosition.x <= x);
            x = ufo.transform.localPosition.x;
            play.Do("wait 1");
        }
        Assert.True(ufo, "the UFO was gone before it had flown in");
        Assert.True(OnScreen(ufo));
        x = ufo.transform.localPosition.x;
        Assert.True(x <= 27);
        play.Do("wait 9");
        Assert.True(ufo, "the UFO was gone while it waited");
        // After 9 of its 10 s wait the craft has not moved.
        Assert.Equal(x, ufo.transform.localPosition.x);
        play.Do("wait 3");
        // At 12 s it has started flying out again, towards larger x.
        Assert.True(ufo.transform.localPosition.x > x);
        end = Time.time + 60;
        while (ufo && Time.time < end) play.Do("wait 1");
        Assert.False(ufo, "the UFO stayed after flying out");
    }

    // Help
    [Fact]
    public void HelpShowsOnceAndAgainAfterReEnableHelp()
    {
        using var play = new Play();
        play.NewGame();
        // This click places the first silo, as the silo_placed sound in the music test shows. The
        // asteroid help then shows and pauses play.
        play.Do("click 512 285", "wait 1");
        Assert.True(play.Shows("help_asteroids"));
        Assert.True(L.helpPause);
        play.Do("press empty", "wait 0.5");
        Assert.False(play.Shows("help_asteroids"));
        Assert.False(L.helpPause);
        // A restart and new game show no asteroid help, because having seen it is kept between
        // starts.
        play.Start();
        play.NewGame();
        play.Do("click 512 285", "wait 1");
        Assert.False(play.Shows("help_asteroids"));
        play.Start();
        play.ToMenu();
        // Re-Enable Help in Options brings the first-time help back for the next game.
        play.Do("press Options", "wait 1.5", "press Re-Enable Help", "press Save & Exit", "wait 1.5", "press Play", "wait 1.5", "press Classic Mode", "wait 4");
        play.Do("click 512 285", "wait 1");
        Assert.True(play.Shows("help_asteroids"));
    }

    [Fact]
    public void HelpPausesTheGameAndClosingTheShopHelpOpensTheShop()
    {
        using var play = new Play();
        play.NewGame();
        play.Do("click 512 285", "wait 3");
        Spawn(0, Away(40));
        // Takes a snapshot of each asteroid and its position, including the rock just spawned,
        // while the help has the game paused.
        var rocks = L.asteroids.Select(a => (a, a.transform.position)).ToList();
        play.Do("wait 2");
        Assert.All(rocks, r => Assert.Equal(r.Item2, r.a.transform.position));
        // Closing the help resumes play, so every rock moves.
        play.Do("press empty", "wait 0.5");
        Assert.All(rocks, r => Assert.NotEqual(r.Item2, r.a.transform.position));
        // On the first press the shop icon shows its help and pauses instead of opening the shop.
        play.Do("press buttonShopIcon", "wait 0.6");
        Assert.True(play.Shows("help_shop") && L.helpPause);
        Assert.False(L.shopOpen);
        play.Do("press empty", "wait 1");
        Assert.True(L.shopOpen);
        // Seeing the shop help clears firstShop, so later presses open the shop directly.
        Assert.False(GameManager.firstShop);
    }

    // Pause
    [Fact]
    public void EscapePausesAndResumes()
    {
        using var play = Play.Level();
        play.Do("wait 3");
        var rock = L.asteroids.First(a => a).transform;
        play.Do("key Escape");
        // The position is read after Escape, so it is the frozen position the pause holds.
        var where = rock.position;
        play.Do("wait 1");
        Assert.True(play.Shows("Game Paused"));
        Assert.Equal(where, rock.position);
        play.Do("key Escape", "wait 0.5");
        Assert.False(play.Shows("Game Paused"));
        // A second Escape resumes play and the rock moves again.
        Assert.NotEqual(where, rock.position);
    }

    [Fact]
    public void PauseStopsClicksAndBonusCraft()
    {
        using var play = Play.Level();
        GameManager.firstUFO = false;
        var ufo = Craft(0, "UFO");
        // The UFO gets 2 s to start moving before the pause.
        play.Do("wait 2", "key Escape");
        var rock = Spawn(0, new Vector3(30, 0, 0));
        var at = ufo.transform.localPosition;
        int shots = GameManager.lastShots;
        play.Do("wait 0.5");
        play.Do("click " + Play.At(rock.position), "wait 1");
        // A click during the pause fires no shot, so the shot count is unchanged.
        Assert.Equal(shots, GameManager.lastShots);
        // The UFO's own movement also stops during the pause.
        Assert.Equal(at, ufo.transform.localPosition);
    }

    // Music and sound
    [Fact]
    public void MusicLoopsAndFadesBetweenScenesAndSoundOffSilencesAll()
    {
        using var play = new Play();
        play.ToMenu();
        // At the menu the first title loop is already audible.
        Assert.Contains(play.Look(), l => l.StartsWith("sound title_loop_1 volume=") && !l.EndsWith("=0.00"));
        play.Do("wait 50");
        // After 50 s a title loop is playing at the full music volume of 0.60.
        Assert.Contains(play.Look(), l => l.StartsWith("sound title_loop_") && l.EndsWith("=0.60"));
        play.Do("press Play", "wait 1.5", "press Classic Mode", "wait 8");
        var look = play.Look();
        // Entering a level fades the title music to 0.00 and brings a level loop up to 0.60.
        Assert.Contains(look, l => l.StartsWith("sound title_loop_") && l.EndsWith("=0.00"));
        Assert.Contains(look, l => l.StartsWith("sound level_loop_") && l.EndsWith("=0.60"));
        play.Do("click 512 285", "wait 0.1");
        // Sound effects play at a volume of 1.x, above the music's 0.60.
        Assert.Contains(play.Look(), l => l.StartsWith("sound silo_placed volume=1."));
        play.Start();
        play.ToMenu();
        play.Do("press Options", "wait 1.5", "press Sound is On", "press Save & Exit", "wait 1.5", "press Play", "wait 1.5", "press Classic Mode", "wait 4", "click 512 285", "wait 0.1");
        // Switching sound off in Options mutes the listener as a whole.
        Assert.Equal(0f, AudioListener.volume);
        // All sources listed in the look, music and effects alike, report volume 0.00.
        Assert.All(play.Look().Where(l => l.StartsWith("sound ")), l => Assert.Contains("volume=0.00", l));
    }

    [Fact]
    public void WithoutRepeatsTheOnlyLoopOfTheFirstWavesPlaysAgain()
    {
        using var play = new Play();
        play.NewGame();
        // Set right after the level loads so the music picker cannot repeat a loop.
        L.music.allowDupes = false;
        play.Do("wait 62");
        Assert.Equal(0, L.wave);
        // After 62 s the game is still in wave 0, and level_loop_1 plays again because it is the
        // only loop available there.
        Assert.Contains(play.Look(), l => l.StartsWith("sound level_loop_1 "));
    }

    [Fact]
    public void ShopSoundButtonSwitchesSoundForThisAndTheNextStart()
    {
        using var play = Play.Level();
        OpenShop(play);
        // The shop's sound button mutes at once and flips its label to "sound off".
        play.Do("press sound on", "wait 0.1");
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(play.Shows("sound off"));
        play.Start();
        play.ToMenu();
        // The muted setting is kept across a restart: the menu starts silent.
        Assert.Equal(0f, AudioListener.volume);
        play.Do("press Options", "wait 1.5");
        Assert.True(play.Shows("Sound is Off"));
        play.Do("press Save & Exit", "wait 1.5");
        play.NewGame();
        play.FirstSilo();
        Assert.Equal(0f, AudioListener.volume);
        OpenShop(play);
        play.Do("press sound off", "wait 0.1");
        Assert.Equal(1f, AudioListener.volume);
        // Turning sound back on in the shop also stores opt_sound as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("opt_sound", 0));
    }

    // Camera
    [Fact]
    public void CameraZoomsInFollowsTheMouseAndScrolls()
    {
        using var play = new Play();
        play.ToMenu();
        play.Do("press Play", "wait 1.5", "press Classic Mode");
        while (LevelManager.instance == null) play.Do("wait 0.02");
        Assert.Equal(90f, Camera.main.orthographicSize);
        play.Do("wait 2.5");
        // Within 2.5 s the camera zooms from 90 in to 58.
        Assert.Equal(58f, Camera.main.orthographicSize);
        play.FirstSilo();
        play.Do("scroll -100", "wait 0.1");
        // 58 is the lower limit, so scrolling further in leaves it at 58.
        Assert.Equal(58f, Camera.main.orthographicSize);
        play.Do("scroll 10", "wait 0.1");
        // One scroll step is one unit of size: 58 + 10 = 68.
        Assert.Equal(68f, Camera.main.orthographicSize);
        play.Do("scroll 100", "wait 0.1");
        // 90 is the upper limit, so a large scroll out stops there.
        Assert.Equal(90f, Camera.main.orthographicSize);
        // The mouse at the lower right: the view moves that way (12 and 8 units), so the planet goes up and left.
        play.Do("click 1000 700", "wait 2");
        var planet = Camera.main.WorldToScreenPoint(Vector3.zero);
        // With size 90 the 768 px screen height spans 180 units, about 4.27 px per unit. Moving
        // the view 12 units right puts the planet at 512 − 51.2 = 460.8 px.
        Assert.Equal(512 - 12 * 768 / 180f, planet.x, 0);
        // The 8 unit move down gives 384 − 34.1 ≈ 349.9 px measured from the top, because y is
        // flipped by subtracting it from the screen height.
        Assert.Equal(384 - 8 * 768 / 180f, Screen.height - planet.y, 0);
    }

    [Fact]
    public void PlanetHitShakesTheCamera()
    {
        using var play = Play.Level();
        play.Do("wait 2.5");
        var rest = Camera.main.transform.position;
        // At 16 units out on the open side, the asteroid reaches the planet within 0.5 s.
        Spawn(0, Away(16));
        play.Do("wait 0.5");
        Assert.Contains(play.Look(), l => l.Contains("Population killed by impact!"));
        Assert.NotEqual(rest, Camera.main.transform.position);
        play.Do("wait 1.5");
        // The shake is over after 2 s in all, and the camera is back exactly at rest.
        Assert.Equal(rest, Camera.main.transform.position);
    }
}
