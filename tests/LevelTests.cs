/*
 * Drives the level through the Play harness and checks how its rules turn out. Most tests start
 * with Play.Level, which passes the menus and places a silo on the top pad. They spawn asteroids
 * directly from the level's prefabs, move time forward and click with typed commands, then check
 * the LevelManager and GameManager statics and the GUI lines that look prints. Helpers turn world
 * points into clicks (Click), pick silos and pads (Silo, Pad), play automatically (Defend) or poll
 * for a condition (Until). These tests depend on the game's statics, which Play resets on each
 * start, so they run one at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// A property rather than a cached field, so each use reads whatever instance the current game
    /// has set, even after a Play restarts the program.
    /// </summary>
    static LevelManager L => LevelManager.instance;

    /// <summary>
    /// Size is 1-based: size 1 takes the first prefab in L.asteroid. The y coordinate is fixed at
    /// 0, so tests place rocks by (x, z) on the play plane. Rocks made here skip the wave spawner.
    /// </summary>
    static Asteroid Rock(int size, float x, float z) =>
        ((Transform)UnityEngine.Object.Instantiate(L.asteroid[size - 1], new Vector3(x, 0, z), Quaternion.identity)).GetComponent<Asteroid>();

    /// <summary>
    /// Play.At projects the point with the main camera and flips y, because screen space counts up
    /// from the bottom while GUI clicks count down from the top.
    /// </summary>
    static void Click(Play p, Vector3 w) => p.Do("click " + Play.At(w));

    /// <summary>
    /// Unity's bool conversion drops pads with no silo or a destroyed one. First throws when no
    /// silo is left. In a Play.Level game this is the silo placed on the top pad.
    /// </summary>
    static Launcher Silo => L.launcherHS.Select(h => h.myLauncherScript).First(l => l);
    /// <summary>
    /// Sorting by distance returns the pad closest to (x, 0, z), so callers don't need a pad's
    /// exact coordinates.
    /// </summary>
    static HotSpotTrigger Pad(float x, float z) => L.launcherHS.OrderBy(h => Vector3.Distance(h.transform.position, new Vector3(x, 0, z))).First();

    /// <summary>Plays as a player does: whenever a silo is ready, clicks the nearest asteroid in view that no rocket chases.</summary>
    void Defend(Play p, float seconds, Func<bool> until = null)
    {
        // Steps 0.1 s of game time per pass and checks until before each step. A null until runs
        // the full time, so 30 seconds is about 300 passes.
        for (float t = 0; t < seconds && !(until?.Invoke() ?? false); t += 0.1f)
        {
            // A help screen sets helpPause. A click at the screen centre closes it, as the first
            // test shows. Targeting is skipped while it is up.
            if (L.helpPause) { p.Do("wait 0.1", "click 512 384"); continue; }
            p.Do("wait 0.1");
            // Without a ready silo a click fires nothing and counts no shot, so the loop waits.
            if (!L.launcherHS.Any(h => h.myLauncherScript && h.myLauncherScript.canLaunch)) continue;
            // Targets that live rockets already chase are left out, so a second ready silo is sent
            // after a different asteroid. Lasers are not counted here.
            var chased = L.rockets.Where(r => r).Select(r => r.myTarget).ToList();
            // Covers both normal and challenge asteroids. Only those within 55 units of the origin
            // are considered, and the one nearest the origin comes first.
            var target = L.asteroids.Where(a => a).Select(a => a.transform).Concat(L.asteroidsC.Where(a => a).Select(a => a.transform))
                .Where(a => !chased.Contains(a) && a.position.magnitude < 55)
                .OrderBy(a => a.position.magnitude).FirstOrDefault();
            // FirstOrDefault gives null when nothing qualifies, and the Unity bool check then
            // skips the click.
            if (target) Click(p, target.position);
        }
    }

    [Fact]
    public void FirstSiloOnAFlagStartsWaveOneAndShowsTheAsteroidsHelp()
    {
        // Uses a bare Play and NewGame instead of Play.Level, so the state before any silo is
        // placed can be checked.
        using var p = new Play();
        p.NewGame();
        Assert.True(p.Shows("Place your first Missile Silo to begin."));
        Assert.Equal(10, p.Look().Count(l => l.StartsWith("object Pad tag=HotSpot")));
        Assert.All(L.launcherHS, h => Assert.True(h.myFlag.renderer.enabled));
        // This is the same point Play.FirstSilo clicks to place a silo on the top pad.
        p.Do("click 512 285", "wait 1");
        var look = p.Look();
        Assert.Contains(look, l => l.StartsWith("object Launcher_01 tag=Launcher"));
        Assert.Contains("gui Label \"Wave 1 Commencing...\" style=BigMessage rect=312 497 400 40 enabled", look);
        Assert.Contains(look, l => l.StartsWith("gui Label \"0000\""));
        Assert.Contains(look, l => l.StartsWith("gui Texture \"help_asteroids\""));
        Assert.DoesNotContain(look, l => l.Contains("Place your first"));
        Assert.All(L.launcherHS, h => Assert.False(h.myFlag.renderer.enabled));
        p.Do("click 512 384", "wait 0.5");
        Assert.False(p.Shows("help_asteroids"));
        // A default of 1 makes the check fail if the key was never written, so the help must
        // really have stored 0.
        Assert.Equal(0, PlayerPrefs.GetInt("firstAsteroids", 1));
    }

    [Fact]
    public void ClickingAnAsteroidFiresTheReadySiloWhoseRocketSplitsIt()
    {
        using var p = Play.Level();
        p.Do("wait 2");
        var rock = Rock(2, -40, -30);
        p.Do("wait 0.3");
        // The cap is taken before the shot because the check below corrects for how far the cap
        // moves during the kill.
        float res = L.resources, cap = L.wave_ResourceCap[0];
        Click(p, rock.transform.position);
        var rocket = L.rockets.Single();
        Assert.Same(rock.transform, rocket.myTarget);
        Assert.Equal(1, GameManager.lastShots);
        Assert.True(rock.myGlow.enabled);
        Assert.False(Silo.canLaunch);
        p.Do("wait 0.5");
        // A dot product above 0.95 means the rocket points within about 18 degrees of the line to
        // the rock, since acos 0.95 is about 18.2 degrees.
        Assert.True(Vector3.Dot(rocket.transform.forward, (rock.transform.position - rocket.transform.position).normalized) > 0.95f);
        p.Do("wait 1");
        // A destroyed Unity object compares false, so this checks that the rock is gone.
        Assert.False(rock);
        Assert.Equal(100, GameManager.lastScore);
        Assert.Equal(1, GameManager.lastHits);
        // The rise in resources must equal the size paid (2) plus whatever the cap fell by. For
        // example, if the cap drops by 1, resources must rise by 3.
        Assert.Equal(res + 2, L.resources - (cap - L.wave_ResourceCap[0]));
        // The split leaves two size-1 rocks within 12 units of where the parent was.
        Assert.Equal(2, L.asteroids.Count(a => a && a.size == 1 && Vector3.Distance(a.transform.position, rock.transform.position) < 12));
        Assert.True(p.Shows("000100"));
        p.Do("wait 1");
        Assert.True(Silo.canLaunch);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ARocketOrLaserFiredAtAnAsteroidBesideItsSiloHitsIt(bool laser)
    {
        using var p = Play.Level();
        p.Do("wait 2");
        var rock = Rock(1, 10, -18);
        p.Do("wait 0.3");
        // Setting the flag directly arms the laser without going through the shop.
        L.laserArmed = laser;
        Click(p, rock.transform.position);
        Assert.Same(rock.transform, laser ? L.lasers.Single().myTarget : L.rockets.Single().myTarget);
        p.Do("wait 1");
        Assert.False(rock);
        Assert.Equal(1, GameManager.lastHits);
        // num_hits counts impacts on the planet, so a kill next to the silo must not count as one.
        Assert.Equal(0, L.num_hits);
    }

    [Fact]
    public void WaveOneRunsIntoAChallengeStageWhoseClearPaysTheBonusThenWaveTwo()
    {
        using var p = Play.Level();
        var look = p.Look();
        Assert.Contains("gui Label \"Wave 1/30\" style=game_heading rect=0 104 1024 32 enabled", look);
        Assert.Contains("gui Texture \"wave_mid\" style= rect=334 105 356 26 enabled", look);
        Defend(p, 30, () => GameManager.lastHits > 0);
        Assert.Contains(p.Look(), l => l.StartsWith("gui Texture \"wave_mid\"") && !l.Contains(" 356 26 "));
        Defend(p, 60, () => L.challengeMode);
        Assert.Equal(6, L.num_asteroids);
        // The earlier tests show 50 score and one resource per size, so score/50 is the resources
        // earned by kills. For example, with score 1200 and cap 40, resources must be 60 - 40 + 24
        // = 44.
        Assert.Equal(60 - L.wave_ResourceCap[0] + GameManager.lastScore / 50, L.resources);
        p.Do("wait 2");
        look = p.Look();
        Assert.Contains(look, l => l.Contains("\"Challenge Stage 1 Commencing...\""));
        Assert.Contains(look, l => l.Contains("\"help_challenge\""));
        Assert.DoesNotContain(look, l => l.Contains("Wave 1/30"));
        // The click closes the challenge help, and the wait gives the challenge asteroids time to
        // appear.
        p.Do("click 512 384", "wait 3");
        Assert.NotEmpty(L.asteroidsC);
        // Every challenge asteroid must lie in the band where z is 25 to 45.
        Assert.All(L.asteroidsC, a => Assert.InRange(a.transform.position.z, 25, 45));
        int score = GameManager.lastScore;
        // A lambda so the craft count is read again after the stage, not fixed now.
        Func<int> crafts = () => GameManager.lastUFOs + GameManager.lastSatellites + GameManager.lastShuttles;
        int shot = crafts();
        // showBigMessagePause marks the moment the bonus message comes up.
        Defend(p, 60, () => L.showBigMessagePause);
        Assert.True(p.Shows("Congratulations - 5000 Bonus Score!"));
        // A rocket may hit a bonus craft on its way (500 each).
        Assert.Equal(score + 10 * 100 + 500 * (crafts() - shot) + 5000, GameManager.lastScore);
        p.Do("wait 3.1");
        Assert.True(p.Shows("Wave 2 Commencing..."));
        Assert.Equal(8, L.num_asteroids_to_kill);
        // Wave 2's bonus craft is drawn from wave 2's range, which holds the UFO alone.
        Assert.Equal(L.specialItems[0], typeof(LevelManager).GetField("specialItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(L));
    }

    /// <summary>Runs until the condition holds, at most the given seconds.</summary>
    static void Until(Play p, Func<bool> done, float seconds = 15)
    {
        // Polls in 0.05 s steps until the condition holds, for at most the given seconds (15 by
        // default).
        for (float t = 0; t < seconds && !done(); t += 0.05f) p.Do("wait 0.05");
        // Checking again makes a timeout fail with "timed out" instead of the test going on with a
        // condition that never held.
        Assert.True(done(), "timed out");
    }

    [Fact]
    public void AnAsteroidOnThePlanetKillsPopulationShakesAndLeavesRubbleOnTheNearestPad()
    {
        using var p = Play.Level();
        var pad = Pad(0, 15);
        Rock(1, 0, 40);
        int pop = L.population;
        // The camera starts at x 0, so any nonzero x after the impact shows the shake.
        Assert.Equal(0, Camera.main.transform.position.x);
        Until(p, () => L.num_hits == 1);
        Assert.NotEqual(0, Camera.main.transform.position.x);
        var look = p.Look();
        var msg = look.Single(l => l.EndsWith("style=BigMessage rect=312 497 400 40 enabled"));
        // The text between the first pair of quotes is like " 12345 Population killed by impact!".
        // Trimming it and taking the first word gives 12345.
        int killed = int.Parse(msg.Split('"')[1].Trim().Split(' ')[0]);
        Assert.Equal($"gui Label \" {killed} Population killed by impact!\" style=BigMessage rect=312 497 400 40 enabled", msg);
        Assert.InRange(killed, 10000, 149999);
        // Population must fall by at most the number killed, and by no less than 200 under it.
        Assert.InRange(pop - L.population, killed - 200, killed);
        // The population label is padded to seven digits with zeros.
        Assert.Contains(look, l => l.StartsWith($"gui Label \"{L.population:0000000}\""));
        Assert.Contains("sound impact_small volume=1.00", look);
        Assert.True(GameObject.Find("BangSmall(Clone)"));
        // Rubble appears a frame after the impact, so one short wait comes before the check.
        p.Do("wait 0.1");
        Assert.True(pad.myRubble.activeSelf);
        Assert.Single(L.launcherHS, h => h.myRubble.activeSelf);
        Assert.False(L.gameOver);
    }

    [Fact]
    public void ClickingARubblePadClearsItFor250Resources()
    {
        using var p = Play.Level();
        var pad = Pad(0, 15);
        Rock(1, 0, 40);
        Until(p, () => pad.myRubble.activeSelf);
        // Clearing costs 250, so 300 leaves 50. The range allows one extra resource gained during
        // the frame.
        L.resources = 300;
        Click(p, pad.transform.position);
        Assert.False(pad.myRubble.activeSelf);
        Assert.False(pad.amUsed);
        Assert.InRange(L.resources, 50, 51);
        // Resources are shown with four zero-padded digits, for example "0050".
        Assert.True(p.Shows(((int)L.resources).ToString("0000")));
    }

    /// <summary>
    /// Uses the same 0.6 s waits the panel test needs for the panel to open and close around
    /// UPGRADE and YES.
    /// </summary>
    static void Upgrade(Play p, Launcher s) { Click(p, s.transform.position); p.Do("wait 0.6", "press UPGRADE", "wait 0.05", "press YES", "wait 0.6"); }

    [Fact]
    public void ClickingASiloOpensItsPanelWhereUpgradeAndYesRaiseItsLevel()
    {
        using var p = Play.Level();
        var silo = Silo;
        L.resources = 500;
        Click(p, silo.transform.position);
        p.Do("wait 0.6");
        Assert.True(L.upgradeOpen);
        // The panel pauses the game by setting timeScale to 0.
        Assert.Equal(0, Time.timeScale);
        var look = p.Look();
        Assert.Contains(look, l => l.StartsWith("gui Label \"Upgrade this tower to LEVEL 2!\\n\\nNew Ability:\\nFaster launch times!\""));
        Assert.Contains(look, l => l.StartsWith("gui Label \"150\" style=ShopRedLeft"));
        Assert.Contains(look, l => l.StartsWith("gui Label \"Game Paused\""));
        p.Do("press UPGRADE", "wait 0.05");
        Assert.True(p.Shows("Are you sure you want to spend 150 resources to upgrade this tower to LEVEL 2?"));
        float res = L.resources;
        p.Do("press YES");
        Assert.Equal(1, silo.myLevel);
        Assert.Equal(res - 150, L.resources);
        Assert.Equal(1.2f, silo.launchTime);
        // Time runs again as soon as YES is pressed, even though the panel is still closing.
        Assert.Equal(1, Time.timeScale);
        p.Do("wait 0.6");
        Assert.False(L.upgradeOpen);
        Assert.DoesNotContain(p.Look(), l => l.Contains("\"YES\"") || l.Contains("Game Paused"));
    }

    [Fact]
    public void RocketKillsScoreAndPayTheSizeExceptInLtdResourcesAndBigRocksTakeTwoHitsAndSplit()
    {
        using (var p = Play.Level())
        {
            var big = Rock(3, 50, 35);
            Until(p, () => Silo.canLaunch);
            Click(p, big.transform.position);
            Until(p, () => L.rockets.Count == 0);
            // One rocket hit leaves a size 3 rock alive with hits at 1, and it scores nothing.
            Assert.Equal(1, big.hits);
            Assert.Equal(0, GameManager.lastScore);
            Until(p, () => Silo.canLaunch);
            int toKill = L.num_asteroids_to_kill;
            float res = L.resources, cap = L.wave_ResourceCap[0];
            Click(p, big.transform.position);
            Until(p, () => !big);
            Assert.Equal(150, GameManager.lastScore);
            Assert.Equal(res + 3, L.resources - (cap - L.wave_ResourceCap[0]));
            // In Classic mode this kill, which splits the rock, leaves one more asteroid to kill.
            // The size 1 kill in Ltd. Resources mode leaves one fewer.
            Assert.Equal(toKill + 1, L.num_asteroids_to_kill);
            p.Do("wait 0.2");
            Assert.Equal(2, L.asteroids.Count(a => a && a.size == 2 && Vector3.Distance(a.transform.position, big.transform.position) < 12));
        }
        using (var p = Play.Level("Ltd. Resources"))
        {
            Assert.Equal(4900, L.resources);
            var rock = Rock(1, -50, 35);
            Until(p, () => Silo.canLaunch);
            int toKill = L.num_asteroids_to_kill;
            Click(p, rock.transform.position);
            Until(p, () => !rock);
            Assert.True(GameObject.Find("Explosion(Clone)"));
            Assert.Contains(p.Look(), l => l.StartsWith("sound explosion_"));
            Assert.Equal(50, GameManager.lastScore);
            // In Ltd. Resources mode a kill pays no resources, so the starting 4900 stays.
            Assert.Equal(4900, L.resources);
            Assert.Equal(toKill - 1, L.num_asteroids_to_kill);
            Assert.True(p.Shows("4900"));
        }
    }

    [Fact]
    public void ASiloNeeds100AndAShotComesFromTheNearestReadySiloCountedOnlyWhenOneIsReady()
    {
        using var p = Play.Level();
        var top = Silo;
        // 50 is under the 100 a silo costs, so the click places nothing.
        L.resources = 50;
        Click(p, Pad(0, 15).transform.position);
        Assert.False(Pad(0, 15).myLauncherScript);
        L.resources = 100;
        p.Do("wait 1");
        float res = L.resources;
        Click(p, Pad(0, 15).transform.position);
        // The range allows one resource gained during the frame of the purchase.
        Assert.InRange(L.resources, res - 100, res - 99);
        var bottom = Pad(0, 15).myLauncherScript;
        Assert.True(bottom);
        var rock = Rock(1, -10, 45);
        p.Do("wait 0.3");
        // The top silo is still reloading and the new one is not ready, so the click fires nothing
        // and counts no shot.
        Click(p, rock.transform.position);
        Assert.Equal(0, GameManager.lastShots);
        Assert.Empty(L.rockets);
        Until(p, () => top.canLaunch);
        // The silo placed later is still reloading while the first one is ready.
        Assert.False(bottom.canLaunch);
        Click(p, rock.transform.position);
        Assert.Equal(1, GameManager.lastShots);
        Assert.True(L.rockets.Single().transform.position.z < 0);
        // No silo is ready now, so the shot count stays at 1.
        Click(p, rock.transform.position);
        Assert.Equal(1, GameManager.lastShots);
        Until(p, () => top.canLaunch && bottom.canLaunch);
        rock = Rock(1, 10, 45);
        p.Do("wait 0.3");
        // With both silos ready, the one nearer this rock fires and the other stays ready.
        Click(p, rock.transform.position);
        Assert.Equal(2, GameManager.lastShots);
        Assert.True(L.rockets.Single(r => r && r.myTarget == rock.transform).transform.position.z > 0);
        Assert.False(bottom.canLaunch);
        Assert.True(top.canLaunch);
    }

    [Fact]
    public void ASiloHitDestroysItTheMoonCostsResourcesAndNoPopulationLeftIsGameOver()
    {
        using (var p = Play.Level())
        {
            var silo = Silo;
            var pad = silo.myHotSpot;
            int pop = L.population;
            Rock(1, 0, -40);
            Until(p, () => !silo);
            Assert.True(p.Shows("Missile Silo Destroyed"));
            Assert.True(pad.myRubble.activeSelf);
            // Losing the only silo leaves no launchers or used pads. It is not counted as a planet
            // hit and kills no population.
            Assert.Equal(0, L.num_launchers);
            Assert.Equal(0, L.launchPads);
            Assert.Equal(0, L.num_hits);
            Assert.True(L.population >= pop);
            p.Do("wait 0.6");
            Assert.True(p.Shows("help_rubble"));
            p.Do("click 512 384", "wait 0.1");
            // 249 is one short of the 250 clearing cost, so the click leaves the rubble and the
            // resources as they were.
            L.resources = 249;
            Click(p, pad.transform.position);
            Assert.True(pad.myRubble.activeSelf);
            Assert.Equal(249, L.resources);
            L.resources = 100;
            Until(p, () => L.moonCollider.position.magnitude > 20, 25);
            var m = L.moonCollider.position;
            p.Do("wait 0.1");
            // new * 6 - old * 5 is new + 5 * (new - old): the moon moved five more 0.1 s steps
            // ahead. For example, (20,0,5) then (21,0,5) gives (26,0,5).
            m = L.moonCollider.position * 6 - m * 5;
            // Scaling by 1.3 puts the rock further out on the same line, for example (33.8, 0,
            // 6.5), so that it falls across the moon's path.
            var rock = Rock(2, m.x * 1.3f, m.z * 1.3f);
            float res = L.resources, cap = L.wave_ResourceCap[0];
            Until(p, () => !rock);
            var msg = p.Look().Single(l => l.EndsWith("style=BigMessage rect=312 497 400 40 enabled"));
            int lost = int.Parse(msg.Split('"')[1].Trim().Split(' ')[0]);
            Assert.Equal($"gui Label \" {lost} Resources Lost due to Moon Explosion!\" style=BigMessage rect=312 497 400 40 enabled", msg);
            Assert.InRange(lost, 20, 49);
            Assert.Equal(res - lost, L.resources - (cap - L.wave_ResourceCap[0]));
            // A hit on the moon counts as a hit, but it takes no population.
            Assert.Equal(1, L.num_hits);
            Assert.True(L.population >= pop);
        }
        using (var p = Play.Level("Instant Death"))
        {
            // Instant Death starts with a population of 1, so one impact ends the game.
            Assert.Equal(1, L.population);
            Rock(1, 0, 40);
            Until(p, () => L.gameOver);
            Assert.Equal(0, L.population);
            var look = p.Look();
            Assert.Contains(look, l => l.StartsWith("gui Label \"GAME OVER\""));
            Assert.Contains(look, l => l.StartsWith("gui Label \"You made it to WAVE 1 before\\nyour entire population was destroyed!\""));
            Assert.Contains(look, l => l.StartsWith("gui Button \"Menu\""));
        }
    }

    [Fact]
    public void UpgradesGiveMediumThenHomingThenTwoRocketsForTheirCostsUpToTheTopAndSaySoWhenShort()
    {
        using var p = Play.Level("Ltd. Resources");
        var silo = Silo;
        // One short of the 150 upgrade cost, so the panel offers no UPGRADE button.
        L.resources = 149;
        Click(p, silo.transform.position);
        p.Do("wait 0.6");
        var look = p.Look();
        Assert.Contains(look, l => l.StartsWith("gui Label \"Sorry, you don't have enough resources to upgrade this tower!\\n\\nGo destroy more asteroids and come back later!\""));
        Assert.DoesNotContain(look, l => l.Contains("\"UPGRADE\""));
        // Pressing the unlabelled button closes the panel with nothing bought.
        p.Do("press empty", "wait 0.6");
        Assert.False(L.upgradeOpen);
        Assert.Equal(0, silo.myLevel);
        L.resources = 150; // exactly the cost
        Upgrade(p, silo);
        Assert.Equal(1, silo.myLevel);
        Assert.Equal(0, L.resources);
        // The later figures show the next upgrades cost 250 (4750 to 4500) and then 400 (4500 to
        // 4100).
        L.resources = 4750;
        var rock = Rock(2, 50, 35);
        Until(p, () => silo.canLaunch);
        Click(p, rock.transform.position);
        Assert.Equal("Rocket_Medium(Clone)", L.rockets.Single().name);
        // The waits of 1.15 s and 1.25 s fall on either side of the 1.2 s launch time a level 1
        // silo has.
        p.Do("wait 1.15");
        Assert.False(silo.canLaunch);
        p.Do("wait 0.1");
        Assert.True(silo.canLaunch);
        Click(p, silo.transform.position);
        p.Do("wait 0.6");
        Assert.True(p.Shows("Upgrade this tower to LEVEL 3!\\n\\nNew Ability:\\nNew re-targeting rockets!"));
        p.Do("press UPGRADE", "wait 0.05", "press YES", "wait 0.6");
        Assert.Equal(2, silo.myLevel);
        Assert.Equal(4500, L.resources);
        Until(p, () => L.rockets.Count == 0 && silo.canLaunch);
        rock = Rock(1, -50, 35);
        p.Do("wait 0.3");
        Click(p, rock.transform.position);
        var homing = L.rockets.Single();
        Assert.Equal("Rocket_Homing(Clone)", homing.name);
        Assert.True(homing.amHoming);
        // With its target destroyed, the homing rocket must switch to another target within 0.1 s.
        UnityEngine.Object.Destroy(rock.gameObject);
        p.Do("wait 0.1");
        Assert.True(homing.myTarget && homing.myTarget != rock.transform);
        Until(p, () => L.rockets.Count == 0 && silo.canLaunch);
        Upgrade(p, silo);
        Assert.Equal(3, silo.myLevel);
        Assert.Equal(4100, L.resources);
        rock = Rock(3, 50, -35);
        Until(p, () => silo.canLaunch);
        Click(p, rock.transform.position);
        p.Do("wait 0.25");
        // At the top level a silo fires two rockets at the same target.
        Assert.Equal(2, L.rockets.Count(r => r && r.myTarget == rock.transform));
        Click(p, silo.transform.position);
        p.Do("wait 0.6");
        look = p.Look();
        Assert.Contains(look, l => l.StartsWith("gui Label \"This tower is already at it's maximum level!\""));
        Assert.DoesNotContain(look, l => l.Contains("\"UPGRADE\""));
        p.Do("press CONTINUE", "wait 0.6");
        Assert.False(L.upgradeOpen);
        Assert.Equal(3, silo.myLevel);
        Assert.Equal(4100, L.resources);
    }

    [Fact]
    public void AfterWave29ThePlanetIsSaved()
    {
        using var p = Play.Level();
        // Jumps to wave 29 with one asteroid left, so finishing that wave ends the game.
        L.wave = 29;
        L.num_asteroids_countdown = L.num_asteroids_to_kill = 1;
        Until(p, () => L.num_asteroids_countdown == 0);
        Assert.Equal(29, L.wave);
        Assert.False(L.gameWon);
        Until(p, () => L.gameWon, 30);
        Assert.Equal(30, L.wave);
        var look = p.Look();
        Assert.Contains(look, l => l.StartsWith("gui Label \"*** CONGRATULATIONS ***\""));
        Assert.Contains(look, l => l.StartsWith("gui Label \"You saved the planet!!\\nThe Human race is in your debt!\""));
        Assert.DoesNotContain(look, l => l.Contains("Challenge Stage"));
        // Play.Start resets the statics, so the count reflects this run alone.
        Assert.Equal(1, GameManager.timesSavedPlanet);
    }
}
