// What Unity's scenes and prefabs would hold for the game (objects, components, tags, layers,
// field values and blank placeholder art), built in code with the engine stand-in. No game rule
// lives here.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds every prefab once in Register and keeps them in static fields, so the three scene
/// builders, filed by name and run later, can wire those same prefab objects into each scene's
/// components.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Program.Start loads this scene right after Register, and it is also the key under which
    /// BuildStart is filed.
    /// </summary>
    public const string First = "_Start";
    /// <summary>
    /// BuildLevel turns these layer numbers into bit masks with 1 &lt;&lt; layer, so 8 to 11 give
    /// bits 256, 512, 1024 and 2048, and all four together give 3840.
    /// </summary>
    const int AsteroidLayer = 8, PickupLayer = 9, IconLayer = 10, HotSpotLayer = 11;

    /// <summary>
    /// Indexed by size minus one, so asteroids[0] is the size-1 prefab. MakePrefabs fills it, and
    /// BuildTitle and BuildLevel read it.
    /// </summary>
    static Asteroid[] asteroids;
    /// <summary>
    /// Prefab roots made once by MakePrefabs. Later prefabs and the scene builders store references
    /// to these objects or their transforms.
    /// </summary>
    static GameObject rocket, nukeRocket, laser, uber, bangSmall, bangMushroom, launchPad, silo, asteroidC;
    static GameObject[] icons, crafts, challenges;

    /// <summary>Makes the prefabs and files the three scenes with the engine.</summary>
    public static void Register()
    {
        // A GameObject copies PrefabMode into isPrefab when it is constructed, so everything
        // MakePrefabs builds is marked, children included. The finally resets the flag even if a
        // build throws, so objects built later in the scenes are not marked.
        Engine.PrefabMode = true;
        try { MakePrefabs(); }
        finally { Engine.PrefabMode = false; }
        // The builders are stored as delegates and not run here. They read the static prefab
        // fields, so Register must run before any scene loads, as it does in Program.Start.
        Engine.Scenes[First] = BuildStart;
        Engine.Scenes["_Title"] = BuildTitle;
        Engine.Scenes["_Level"] = BuildLevel;
    }

    /// <summary>
    /// SetParent with false keeps local values, and the position is then set as localPosition, so
    /// x, y and z are relative to the parent when one is given. A null tag leaves the default
    /// Untagged.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null, int layer = 0)
    {
        var g = new GameObject(name) { layer = layer };
        if (tag != null) g.tag = tag;
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// The setter runs only after the component is attached. This lets a setter attach further
    /// components and look up ones already on the object, as several builders below do.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> set = null) where T : Component
    {
        var c = g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static SphereCollider Sphere(GameObject g, float radius) => Add<SphereCollider>(g, c => c.radius = radius);
    /// <summary>
    /// Stands in for visible art with a Renderer given a bounds radius. Passing on as false makes
    /// it start hidden, as the launch pad's flag does.
    /// </summary>
    static Renderer Shape(GameObject g, float radius = 0.5f, bool on = true) => Add<Renderer>(g, r => { r.boundsRadius = radius; r.enabled = on; });
    /// <summary>
    /// Names run from name_1 to name_n, so Meshes("rocket", 2) gives rocket_1 and rocket_2.
    /// </summary>
    static Mesh[] Meshes(string name, int n) => Enumerable.Range(1, n).Select(i => new Mesh { name = name + "_" + i }).ToArray();
    static Texture2D Tex(string name, int w = 32, int h = 32) => new Texture2D(w, h) { name = name };
    static AudioClip Clip(string name, float length) => new AudioClip(name, length);
    /// <summary>
    /// Called without a clip, it leaves the source's clip null.
    /// </summary>
    static AudioSource Source(GameObject g, AudioClip clip = null) => Add<AudioSource>(g, a => a.clip = clip);

    static Camera MainCamera()
    {
        // Each of the three scenes builds its own camera, tagged MainCamera and placed 100 units
        // up the y axis.
        var g = Obj("Main Camera", null, 0, 100, 0, "MainCamera");
        // The 90-degree turn about x points the camera down the y axis onto the x-z plane, where
        // every object here is placed.
        g.transform.localRotation = Quaternion.Euler(90, 180, 0);
        // For an orthographic camera, orthographicSize is half the view's height in world units,
        // so the view is 116 units tall.
        return Add<Camera>(g, c => c.orthographicSize = 58);
    }

    static Explosion Blast(string name, float delay)
    {
        var g = Obj(name);
        Shape(g, 1);
        var meshes = Meshes(name, 4);
        // The MeshFilter starts on the first of four blank meshes. Across the three blasts, only
        // the name and the delay (0.2 or 0.3) differ.
        return Add<Explosion>(g, e => { e.myMesh = Add<MeshFilter>(g, f => f.mesh = meshes[0]); e.myMeshes = meshes; e.delay = delay; });
    }

    static void MakePrefabs()
    {
        // Only the transform of this blast is kept, as the asteroids' myExplosion, so it has to be
        // built before the asteroid loop.
        var explosion = Blast("Explosion", 0.2f).transform;
        bangSmall = Blast("BangSmall", 0.2f).gameObject;
        bangMushroom = Blast("BangMushroom", 0.3f).gameObject;

        // Asteroids of sizes 1 to 4; each bigger one splits into the next smaller.
        asteroids = new Asteroid[4];
        for (int size = 1; size <= 4; size++)
        {
            var g = Obj("Asteroid" + size, null, 0, 0, 0, "Asteroid", AsteroidLayer);
            // Scale grows with size: 1 + 0.6 * size gives 1.6, 2.2, 2.8 and 3.4 for sizes 1 to 4.
            g.transform.localScale = Vector3.one * (1 + 0.6f * size);
            var image = Obj("Image", g.transform);
            Shape(image, 0.6f);
            var glow = Obj("Glow", g.transform);
            // The setter runs at once inside Add, so s holds this pass's size when the setter
            // reads it.
            int s = size;
            // Sizes are built in rising order, so asteroids[s - 2], the next smaller prefab read
            // inside the setter, is already filled. Size 1 gets a null smallAsteroids.
            asteroids[size - 1] = Add<Asteroid>(g, a =>
            {
                a.myMesh = Add<MeshFilter>(image); a.myMeshGlow = Add<MeshFilter>(glow); a.asteroidMeshes = Meshes("asteroid", 3);
                // Worked values for sizes 1 to 4: speeds 9 - 0.5 * size gives 8.5, 8, 7.5 and 7;
                // score 50 * size gives 50, 100, 150 and 200; hits gives 1, 1, 2 and 3; numSmaller
                // is 2 for every size.
                a.speeds = 9f - s * 0.5f; a.score = 50 * s; a.size = s; a.hits = s < 3 ? 1 : s - 1; a.numSmaller = 2;
                // The Asteroid script and the 0.6 collider sit on the scaled root, while the
                // meshes sit on the Image and Glow children.
                a.myT = g.transform; a.myImage = image.transform; a.myGlow = Shape(glow, 0.6f); a.myCollider = Sphere(g, 0.6f);
                a.myExplosion = explosion; a.smallAsteroids = s > 1 ? asteroids[s - 2].transform : null;
            });
        }

        // A single fixed-scale asteroid for the challenge modes. It is tagged and layered like the
        // sized ones, but it sets no hits, numSmaller or smaller prefab, so those fields keep
        // their defaults.
        asteroidC = Obj("AsteroidC", null, 0, 0, 0, "Asteroid", AsteroidLayer);
        asteroidC.transform.localScale = Vector3.one * 2;
        {
            var image = Obj("Image", asteroidC.transform);
            Shape(image, 0.6f);
            var glow = Obj("Glow", asteroidC.transform);
            Add<AsteroidChallenge>(asteroidC, a =>
            {
                a.myMesh = Add<MeshFilter>(image); a.myMeshGlow = Add<MeshFilter>(glow); a.asteroidMeshes = Meshes("asteroid", 3);
                // Speed 6, score 100 and size 1 are fixed values here rather than derived from a
                // size.
                a.speeds = 6f; a.score = 100; a.size = 1; a.myT = asteroidC.transform; a.myImage = image.transform;
                a.myGlow = Shape(glow, 0.6f); a.myCollider = Sphere(asteroidC, 0.6f); a.myExplosion = explosion;
            });
        }

        // Rockets, all tagged Rocket; the medium and homing ones are reached through Resources.
        // Rocket.doUpdate turns by Time.deltaTime * myRotSpeed of the angle left to its target and
        // moves mySpeed a second, so beside its target a rocket circles at about mySpeed /
        // (myRotSpeed * 1.6) units. Turning at half its speed, as the script's own 10 and 5 do,
        // keeps that near 1.3 units, within the 1 to 3 at which a rocket and an asteroid touch, so
        // a rocket hits a target near its silo as well as a far or moving one.
        GameObject Rocket(string name, string type, float speed, bool homing, GameObject wave = null)
        {
            // Every rocket carries a 0.5 renderer and collider on its root, and a Trail child that
            // holds the particle emitter.
            var g = Obj(name, null, 0, 0, 0, "Rocket");
            Shape(g, 0.5f);
            Sphere(g, 0.5f);
            var trail = Obj("Trail", g.transform);
            Add<Rocket>(g, r =>
            {
                // speed / 2 gives a turn rate of 20 for the 40-unit rockets and 25 for the 50-unit
                // ones.
                r.myT = g.transform; r.mySpeed = speed; r.myRotSpeed = speed / 2; r.amHoming = homing; r.myType = type;
                r.myMesh = Add<MeshFilter>(g); r.myMeshes = Meshes("rocket", 2); r.myParticles = Add<ParticleEmitter>(trail);
                // Only the nuke rocket is given a wave. Every other rocket leaves myWave null.
                r.myWave = wave?.transform;
            });
            return g;
        }
        // The nuke's wave is a separate, unparented object tagged Rocket. The nuke rocket reaches
        // it only through myWave.
        var blastWave = Obj("NukeWave", null, 0, 0, 0, "Rocket");
        Add<Nuke>(blastWave, n =>
        {
            n.myT = blastWave.transform;
            n.myRenderer = Shape(blastWave, 0.5f);
            n.myRenderer.sharedMaterial = new Material { name = "nuke_wave" };
            // Its collider radius of 5 is ten times a rocket's 0.5.
            n.myCollider = Sphere(blastWave, 5f);
        });
        // The plain and nuke rockets are kept in fields for the silo and LevelManager. Their type
        // strings are empty and "Nuke".
        rocket = Rocket("Rocket", string.Empty, 40, false);
        nukeRocket = Rocket("Rocket_Nuke", "Nuke", 40, false, blastWave);
        // Each key matches the prefab's own name.
        Resources.prefabs["Rocket_Medium"] = Rocket("Rocket_Medium", "Medium", 50, false);
        Resources.prefabs["Rocket_Homing"] = Rocket("Rocket_Homing", "Homing", 50, true);

        // The laser moves mySpeed * 2 a second, so it turns at mySpeed, the rockets' ratio of two
        // to one: beside its target it circles at about 1.3 units, where it touches an asteroid.
        laser = Obj("Laser", null, 0, 0, 0, "Rocket");
        Shape(laser, 1);
        Sphere(laser, 1);
        // The two beams hang under a Spinner child, which is passed to Laser as myTR alongside the
        // root's myT.
        var spinner = Obj("Spinner", laser.transform);
        Add<Laser>(laser, l =>
        {
            l.myT = laser.transform; l.myTR = spinner.transform; l.mySpeed = 15; l.myRotSpeed = 15; l.myType = "Laser";
            l.myLasers = new[] { Obj("Beam1", spinner.transform).transform, Obj("Beam2", spinner.transform).transform };
        });

        // Tagged Rocket like the weapons above, with a renderer and collider of radius 2. Its
        // script is given only its transform.
        uber = Obj("UberWeapon", null, 0, 0, 0, "Rocket");
        Shape(uber, 2);
        Sphere(uber, 2);
        Add<UberWeapon>(uber, u => u.myT = uber.transform);

        // Launch pad: a pivot at the planet's centre with the pad at its edge.
        launchPad = Obj("LaunchPad");
        {
            // The pad sits 15 units out along the pivot's local z, so turning the LaunchPad root
            // swings the pad around the centre. That puts it 3 units beyond the 12-unit radius of
            // the planet built in BuildLevel.
            var pad = Obj("Pad", launchPad.transform, 0, 0, 15, "HotSpot", HotSpotLayer);
            Sphere(pad, 2.5f);
            var flag = Obj("Flag", pad.transform);
            flag.transform.localEulerAngles = new Vector3(0, 90, 0);
            // The flag is turned 90 degrees about y and starts with its renderer disabled. The
            // rubble below starts visible.
            Shape(flag, 1, false);
            var rubble = Obj("Rubble", pad.transform);
            Shape(rubble, 1.5f);
            Add<HotSpotTrigger>(pad, h => { h.myFlag = flag.transform; h.myRubble = rubble; });
        }

        // Tagged Launcher and placed in no scene here. It is referenced only as the level's
        // missileLauncher.
        silo = Obj("Silo", null, 0, 0, 0, "Launcher");
        {
            Shape(silo, 1.5f);
            Sphere(silo, 1.5f);
            Source(silo, Clip("silo_launch", 0.6f));
            // Both fire points sit 1.5 units forward on local z, at the edge of the silo's 1.5
            // radius, and each gets its own particle emitter.
            var fire = Obj("FirePos", silo.transform, 0, 0, 1.5f);
            var fire2 = Obj("FirePos2", silo.transform, 0, 0, 1.5f);
            Add<Launcher>(silo, l =>
            {
                l.myMesh = Add<MeshFilter>(silo);
                // Four sets of three blank meshes, named silo_l1 to silo_l4. The first set goes in
                // myMeshes and the rest in myMeshes1 to myMeshes3.
                l.myMeshes = Meshes("silo_l1", 3); l.myMeshes1 = Meshes("silo_l2", 3); l.myMeshes2 = Meshes("silo_l3", 3); l.myMeshes3 = Meshes("silo_l4", 3);
                l.myFirePos = fire.transform; l.myFirePos2 = fire2.transform;
                l.myFireParticles = Add<ParticleEmitter>(fire); l.myFireParticles2 = Add<ParticleEmitter>(fire2);
                // These are the rocket, nuke rocket and laser prefabs built above, so the silo has
                // to come after them.
                l.myMissile = rocket.transform; l.myNuke = nukeRocket.transform; l.myLaser = laser.transform;
            });
        }

        // Each icon's tag equals its name. The order matters: BuildLevel reads icons[0] to
        // icons[3] as the nuke, shield, laser and uber icons, and passes the same order as the
        // shop prefabs.
        icons = new[] { "NukeIcon", "ShieldIcon", "LaserIcon", "UberIcon" }.Select(tag =>
        {
            var g = Obj(tag, null, 0, 0, 0, tag, IconLayer);
            Shape(g, 3);
            Sphere(g, 3);
            return g;
        }).ToArray();

        // Bonus craft: a root pivot with the craft on its local x. LevelManager places the root
        // unturned; a frame later Pickup.Start turns it to a random angle, flies the craft in to
        // x 27, waits and flies it out to 100, the pivot turning 8 degrees a second, and
        // RenderBoundCheck removes the craft once it leaves the view. At 50, with bounds of 2 (its
        // collider's size), the craft is in the level's view (size 58, mouse pan up to 12 by 8) at
        // any angle, so it stays until it flies out. One that starts outside the view comes in at a
        // side edge while still far out, and the turn takes most such craft out through the top or
        // bottom before they close in.
        crafts = new[] { ("UFO", false), ("Satellite", true), ("Shuttle", true) }.Select(c =>
        {
            var root = Obj(c.Item1);
            // The root and the craft share a name. Only the craft carries the Pickup tag, the
            // layer, the collider and the scripts.
            var craft = Obj(c.Item1, root.transform, 50, 0, 0, "Pickup", PickupLayer);
            var glow = Obj("Glow", craft.transform);
            Shape(craft, 2);
            Sphere(craft, 2);
            // The looping hum is named from the lower-cased type, for example ufo_hum. It must be
            // added before Pickup, whose setter fetches it with GetComponent.
            Source(craft, Clip(c.Item1.ToLowerInvariant() + "_hum", 2)).loop = true;
            Add<RenderBoundCheck>(craft);
            Add<Pickup>(craft, p =>
            {
                p.myT = craft.transform; p.myGlow = Shape(glow, 2); p.myPivot = root.transform; p.myAudio = craft.GetComponent<AudioSource>();
                // keepUpright is false for the UFO and true for the Satellite and the Shuttle.
                p.myType = c.Item1; p.keepUpright = c.Item2;
            });
            return root;
        }).ToArray();

        challenges = Enumerable.Range(1, 7).Select(i =>
        {
            var g = Obj("Challenge" + i);
            // For i from 1 to 7, numAsteroids = 8 + 2i gives 10 to 22. Odd i use the path Follow
            // and even i use Follow2, the two path names BuildLevel files, and each challenge
            // spawns only AsteroidC.
            Add<Challenge>(g, c => { c.numAsteroids = 8 + i * 2; c.spawnTime = 1.2f; c.asteroids = new[] { asteroidC.transform }; c.pathName = i % 2 == 1 ? "Follow" : "Follow2"; });
            return g;
        }).ToArray();
    }

    /// <summary>
    /// Placeholder skin that carries only a name.
    /// </summary>
    static GUISkin Skin(string name) => new GUISkin { name = name };

    /// <summary>The first scene: GameManager kept across scenes, with the title music and the portal bridge.</summary>
    static void BuildStart()
    {
        // Everything this scene needs hangs on GameManager: the Music child, the AudioListener and
        // the Kongregate component.
        var gm = Obj("GameManager");
        var music = Obj("Music", gm.transform);
        var loops = new[] { Clip("title_loop_1", 24), Clip("title_loop_2", 24) };
        var splash = Obj("Splash");
        Add<GameManager>(gm, m =>
        {
            m.gameSkinLow = Skin("low"); m.gameSkinRetina = Skin("retina"); m.gameSkiniPad = Skin("ipad"); m.gameSkinDesktop = Skin("desktop");
            m.music = Add<MusicManager>(music, mm =>
            {
                // Two music sources: the first starts on loop one and the second has no clip.
                // maxVolumes gives each of them 0.6.
                mm.musicLoops = loops; mm.levelMusicTrack = new[] { Source(music, loops[0]), Source(music) }; mm.maxVolumes = new[] { 0.6f, 0.6f };
            });
            // The splash starts fully transparent here (alpha 0), while the title scene's splash
            // starts opaque (alpha 1).
            m.TS_Splash = Add<GUITexture>(splash, t => t.color = new Color(0.5f, 0.5f, 0.5f, 0));
            m.mainAudio = Add<AudioListener>(gm);
        });
        Add<Kongregate>(gm);
        MainCamera();
    }

    static void BuildTitle()
    {
        var menu = Obj("Menu");
        var splash = Obj("Splash");
        Add<Menu>(menu, m =>
        {
            m.logoBig = Tex("logo_big", 600, 278); m.logoSmall = Tex("logo_small", 414, 191);
            m.TS_Splash = Add<GUITexture>(splash, t => t.color = new Color(0.5f, 0.5f, 0.5f, 1));
            m.ClickSound = Source(menu, Clip("click", 0.2f));
            // The menu receives the asteroid prefabs in size order, size 1 first.
            m.asteroids = asteroids;
        });
        // The pivot sits at (40, 0, 20), and the moon is its child at the pivot's origin.
        // MoonManager goes on the pivot, not on the moon.
        var pivot = Obj("MoonPivot", null, 40, 0, 20);
        var moon = Obj("Moon", pivot.transform);
        Shape(moon, 3);
        Add<MoonManager>(pivot, m => m.myMoon = moon);
        MainCamera();
    }

    static void BuildLevel()
    {
        var cam = MainCamera();
        // In this scene the AudioListener is on the camera, while in the start scene it is on
        // GameManager.
        Add<AudioListener>(cam.gameObject);
        var lm = Obj("LevelManager");
        // The game-over clip is the first AudioSource on the LevelManager object.
        Source(lm, Clip("game_over", 3));

        var planet = Obj("Planet", null, 0, 0, 0, "Planet");
        Shape(planet, 12);
        Sphere(planet, 12);
        var hitGlow = Obj("PlanetHitGlow", planet.transform);

        var orbit = Obj("MoonOrbit");
        // The moon sits 22 units out on its orbit's local z. Its tagged collider child has radius
        // 2, inside the moon's 3-unit renderer.
        var moon = Obj("Moon", orbit.transform, 0, 0, 22);
        Shape(moon, 3);
        var moonCollider = Obj("MoonCollider", moon.transform, 0, 0, 0, "Moon");
        Sphere(moonCollider, 2);

        var spawnPivot = Obj("SpawnPivot");
        // The spawn point sits 140 units out along SpawnPivot's local z and reaches LevelManager
        // as asteroidRangePos.
        var spawn = Obj("SpawnPoint", spawnPivot.transform, 0, 0, 140);

        var shield = Obj("Shield", null, 0, 0, 0, "Shield");
        // The shield is flattened along y, the axis the camera looks down.
        shield.transform.localScale = new Vector3(3, 1, 3);
        Shape(shield, 3);
        Sphere(shield, 3);
        var shieldScript = Add<Shields>(shield, s => { s.myT = shield.transform; s.myAudio = Source(shield, Clip("shield_hum", 1.5f)); });
        // The shield starts inactive with its Shields component already attached. LevelManager
        // receives the object itself as l.shield.
        shield.SetActive(false);

        var sounds = Obj("SoundManager");
        // The fourteen clips stay in this order in SFX, so SFX[0] is click and SFX[13] is upgrade.
        // Each is 0.8 seconds long.
        var sfx = new[] { "click", "silo_placed", "pickup", "shield_on", "nuke_armed", "wave_start", "impact_small", "impact_big",
                          "flags_up", "rocket_hit", "denied", "laser_armed", "uber", "upgrade" }.Select(n => Clip(n, 0.8f)).ToArray();
        var soundManager = Add<SoundManager>(sounds, s =>
        {
            s.SFX = sfx; s.Explosions = Enumerable.Range(1, 3).Select(i => Clip("explosion_" + i, 1.2f)).ToArray();
            // Eight AudioSources with no clip, all on the SoundManager object.
            s.AudioPlayers = Enumerable.Range(0, 8).Select(_ => Source(sounds)).ToArray();
        });

        var musicObj = Obj("LevelMusic");
        var loops = Enumerable.Range(1, 3).Select(i => Clip("level_loop_" + i, 30)).ToArray();
        var music = Add<MusicManager>(musicObj, m =>
        {
            // Unlike the title music in BuildStart, this one has escelate set to true and three
            // loops of 30 seconds each.
            m.musicLoops = loops; m.levelMusicTrack = new[] { Source(musicObj, loops[0]), Source(musicObj) }; m.maxVolumes = new[] { 0.6f, 0.6f }; m.escelate = true;
        });

        // The two five-node paths mirror each other through the origin: each Follow2 node is the
        // matching Follow node with x and z negated, so Follow crosses at positive z from left to
        // right and Follow2 at negative z from right to left.
        foreach (var (name, nodes) in new[] {
            ("Follow", new[] { new Vector3(-110, 0, 35), new Vector3(-45, 0, 42), new Vector3(0, 0, 28), new Vector3(45, 0, 42), new Vector3(110, 0, 35) }),
            ("Follow2", new[] { new Vector3(110, 0, -35), new Vector3(45, 0, -42), new Vector3(0, 0, -28), new Vector3(-45, 0, -42), new Vector3(-110, 0, -35) }) })
        {
            Add<iTweenPath>(Obj("Path_" + name), p => { p.pathName = name; p.nodes = nodes.ToList(); });
        }

        // Five icon slots at z -44, with x going -60, -52, -44, -36 and -28.
        var slots = Enumerable.Range(0, 5).Select(i => Obj("IconSlot" + i, null, -60 + 8 * i, 0, -44).transform).ToArray();
        // 256 + 512 + 1024 + 2048 gives 3840.
        int flagsMask = 1 << AsteroidLayer | 1 << PickupLayer | 1 << IconLayer | 1 << HotSpotLayer;

        Add<LevelManager>(lm, l =>
        {
            l.SoundManager = soundManager; l.music = music;
            l.crosshairs = Enumerable.Range(0, 4).Select(i => Tex("crosshair_" + i)).ToArray();
            l.Icons = Enumerable.Range(0, 12).Select(i => Tex("icon_" + i)).ToArray();
            l.moon = moon.transform; l.moonOrbit = orbit.transform; l.moonLookAt = moon.transform; l.moonCollider = moonCollider.transform;
            l.wave_Frame = Tex("wave_frame", 386, 26); l.wave_Left = Tex("wave_left", 15, 26); l.wave_Right = Tex("wave_right", 15, 26); l.wave_Mid = Tex("wave_mid", 8, 26);
            // Each array is indexed by wave. Asteroid counts are 6 + 2i, so the waves run from 6
            // to 64.
            l.wave_Asteroids = Enumerable.Range(0, 30).Select(i => 6 + 2 * i).ToArray();
            // Starts at 3 and drops by 0.06 a step, reaching 1.2 at index 30.
            l.wave_Speeds = Enumerable.Range(0, 31).Select(i => 3f - 0.06f * i).ToArray();
            // Integer division by 5 gives type 2 for waves 0 to 4, type 3 for waves 5 to 9, and
            // type 4 from wave 10 on, where Min caps it.
            l.wave_AsteroidTypes = Enumerable.Range(0, 30).Select(i => Math.Min(4, 2 + i / 5)).ToArray();
            // Caps rise by 10 a wave, from 60 to 350.
            l.wave_ResourceCap = Enumerable.Range(0, 30).Select(i => 60f + 10 * i).ToArray();
            // Specials are 1 for waves 0 to 9, 2 for waves 10 to 19, and 3 for waves 20 to 29.
            // Their range is 1 for waves 0 and 1, 2 for waves 2 to 4, and 3 after that.
            l.wave_Specials = Enumerable.Range(0, 30).Select(i => 1 + i / 10).ToArray();
            l.wave_SpecialsRange = Enumerable.Range(0, 30).Select(i => i < 2 ? 1 : i < 5 ? 2 : 3).ToArray();
            l.launcher_UpgradeCosts = new[] { 150, 250, 400 };
            l.challengeModes = challenges.Select(c => c.transform).ToArray();
            l.asteroidRangePos = spawn.transform;
            l.launcherHotSpot = launchPad.transform; l.missileLauncher = silo.transform;
            // The hit glow's radius of 13 is one more than the planet's 12.
            l.planet = planet.transform; l.planetHitGlow = Shape(hitGlow, 13);
            l.Cam = cam; l.CamT = cam.transform;
            l.asteroid = asteroids.Select(a => a.transform).ToArray();
            l.specialItems = crafts.Select(c => c.transform).ToArray();
            l.nukeIconPrefab = icons[0].transform; l.shieldIconPrefab = icons[1].transform; l.laserIconPrefab = icons[2].transform; l.uberIconPrefab = icons[3].transform;
            // Five empty entries, one for each slot transform in shieldIconPos.
            l.shieldIcon = new Transform[5]; l.shieldIconPos = slots;
            l.shield = shield; l.uberWeapon = uber.transform;
            l.rocket = rocket.transform; l.nuke = nukeRocket.transform; l.laser = laser.transform;
            // selectorMask and selectorMaskFlags both cover all four layers (3840). The no-flags
            // mask drops the hot-spot layer (1792), and the hot-spot mask holds only that layer
            // (2048).
            l.selectorMask = flagsMask; l.selectorMaskFlags = flagsMask;
            l.selectorMaskNoFlags = 1 << AsteroidLayer | 1 << PickupLayer | 1 << IconLayer; l.selectorMaskHotSpots = 1 << HotSpotLayer;
            l.bangSmall = bangSmall.transform; l.bangMushroom = bangMushroom.transform;
            l.shopPrefabs = icons.Select(i => i.transform).ToArray();
            // Costs and names follow the icon order of shopPrefabs: Disruptor Cannon is NukeIcon
            // at 50, Shield is ShieldIcon at 100, Laser Spike is LaserIcon at 150, and Mega Bomb
            // is UberIcon at 300. numShopItems starts as four zeros.
            l.costShopItems = new[] { 50, 100, 150, 300 };
            l.shopItemNames = new[] { "Disruptor Cannon", "Shield", "Laser Spike", "Mega Bomb" };
            l.numShopItems = new int[4];
            l.shopPaperBack = Tex("shop_back", 300, 300); l.shopPaperBackEmpty = Tex("shop_back_empty", 300, 300);
            l.upgradePaperBack = Tex("upgrade_back", 300, 300); l.upgradePaperBackEmpty = Tex("upgrade_back_empty", 300, 300);
        });
    }
}
