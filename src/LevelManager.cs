/*
 * Runs one level of a planet-defence game as a Unity MonoBehaviour reachable through a static
 * instance: it spawns asteroids wave by wave, tracks population and resources, places and fires
 * missile launchers, and runs the shop and upgrade panels, the IMGUI HUD and the end screens.
 * Awake sets tuning values and either reads the saved "saveState" record or sets new-game values.
 * The Start coroutine then builds the launcher hotspots and, for a saved game, rebuilds launchers,
 * asteroids, craft, rockets and lasers from their PlayerPrefs records. Update drives the
 * simulation by calling doUpdate on the objects held in the asteroid, rocket and laser lists, and
 * incrementWave moves between normal waves, challenge stages and the win. iTween value tweens call
 * back into UpdateShopPos, UpdateUpgradePos and UpdateCamera to slide panels and zoom. Saved
 * records are pipe-separated fields, and lists of records end each record with '='.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the running LevelManager, so it can be reached statically without a scene
	/// lookup.
	/// </summary>
	[NonSerialized]
	public static LevelManager instance;
	public SoundManager SoundManager;
	public MusicManager music;
	public Texture2D[] crosshairs;
	public AudioListener mainAudio;
	public bool showBigMessage;
	public bool showBigMessagePause;
	/// <summary>
	/// Text shown by OnGUI while showBigMessage is true; showMessage writes it and clears it again.
	/// </summary>
	private string bigMessage = string.Empty;
	/// <summary>
	/// Base GUI alpha for the whole HUD. Start raises it from 0 to 1 and exitGame lowers it back to
	/// 0 before the title scene loads.
	/// </summary>
	private float alpha;
	/// <summary>
	/// Top offset in pixels of the HUD rows; the wave bar and armed-weapon labels are placed
	/// relative to it.
	/// </summary>
	private int topY = 70;
	public Transform moon;
	public Transform moonOrbit;
	public Transform moonLookAt;
	public Transform moonCollider;
	public Texture2D[] Icons;
	public Transform spheretest;
	public Texture2D wave_Frame;
	public Texture2D wave_Left;
	public Texture2D wave_Right;
	public Texture2D wave_Mid;
	/// <summary>
	/// The wave_ arrays are indexed by wave - 1 during play, because wave is 1 for the first real
	/// wave. Awake reads wave_Asteroids[wave] while wave is still 0, which is the same first entry.
	/// </summary>
	public int[] wave_Asteroids;
	public float[] wave_Speeds;
	public int[] wave_AsteroidTypes;
	/// <summary>
	/// Per-wave budget of free resources. Update spends one unit for every resource it grants, so a
	/// cap of 50 gives at most 50 free resources in that wave.
	/// </summary>
	public float[] wave_ResourceCap;
	/// <summary>
	/// Per-wave count of special craft still to send; setupSpecialItem reduces it by one each time
	/// it schedules a craft.
	/// </summary>
	public int[] wave_Specials;
	public int[] wave_SpecialsRange;
	/// <summary>
	/// Indexed by a launcher's myLevel. A launcher whose myLevel equals the array length is treated
	/// as fully upgraded by the upgrade panel.
	/// </summary>
	public int[] launcher_UpgradeCosts;
	public int population = 1000000;
	/// <summary>
	/// Time.time at which population next grows. It is saved as the seconds remaining and rebuilt
	/// relative to Time.time on load.
	/// </summary>
	private float nextPopulation;
	public float resources = 100f;
	/// <summary>
	/// One-second countdown between free resource ticks.
	/// </summary>
	private float resourceInc = 1f;
	/// <summary>
	/// 0 until the first silo is placed, then the 1-based current wave. Reaching 30 in
	/// incrementWave wins the game.
	/// </summary>
	public int wave;
	public float gameTime;
	/// <summary>
	/// Number of hotspots around the planet. Awake sizes launchers and launcherHS from it, then
	/// Start counts it down to 0 while spawning the hotspots, so after Start launchers.Length holds
	/// the real capacity.
	/// </summary>
	public int launchPadSpots = 10;
	/// <summary>
	/// Count of launchers placed so far; spawnLauncher compares it with launchers.Length and uses
	/// it to number the names.
	/// </summary>
	public int launchPads;
	public bool gameStart;
	public bool gamePause;
	public bool gameOver;
	public bool gameWon;
	public bool challengeMode;
	/// <summary>
	/// Index of the next challenge prefab to spawn. It is incremented when a stage starts, so
	/// during and after a stage it equals the stage number used in messages and in the bonus.
	/// </summary>
	public int challengeModeNum;
	public Transform[] challengeModes;
	/// <summary>
	/// Set to 0 when a challenge stage starts and reduced by challengeKill. incrementWave pays the
	/// bonus only when it is 0 at the end of the stage.
	/// </summary>
	public int num_challenge_astroids;
	public int num_challenge_astroids_start;
	public Transform asteroidRangePos;
	public int num_asteroids;
	/// <summary>
	/// Asteroids still to spawn this wave. When it reaches 0, incrementWave is started; that
	/// coroutine then waits for the asteroid lists to empty.
	/// </summary>
	public int num_asteroids_countdown;
	/// <summary>
	/// Fraction of the wave still alive, num_asteroids_to_kill / wave_Asteroids[wave - 1], used as
	/// the width of the wave progress bar.
	/// </summary>
	private float num_asteroids_percentage = 1f;
	public int num_asteroids_to_kill;
	public int num_hits;
	public int num_launchers;
	public Transform launcherHotSpot;
	public Transform missileLauncher;
	public Transform planet;
	public Renderer planetHitGlow;
	public Camera Cam;
	public Transform CamT;
	private Vector3 CamPos;
	private Vector2 CamOffset;
	public Transform[] asteroid;
	/// <summary>
	/// Seconds until the next asteroid spawns. It is reset to a random value between
	/// asteroidTimeStep and 1.3 times that value.
	/// </summary>
	private float asteroidCountdown;
	private float asteroidTimeStep = 3f;
	/// <summary>
	/// Live asteroids that Update steps each frame. Destroyed ones compare equal to null and are
	/// pruned in the same loop. incrementWave waits for this list and asteroidsC to be empty.
	/// </summary>
	public List<Asteroid> asteroids = new List<Asteroid>();
	public List<AsteroidChallenge> asteroidsC = new List<AsteroidChallenge>();
	public Transform[] specialItems;
	/// <summary>
	/// Craft prefab chosen by setupSpecialItem and waiting for specialItemCountdown to run out;
	/// Update spawns it and clears it.
	/// </summary>
	private Transform specialItem;
	private float specialItemCountdown;
	/// <summary>
	/// Last craft chosen, kept so that setupSpecialItem avoids picking the same craft twice in a
	/// row when more than one is allowed.
	/// </summary>
	private Transform lastSpecialItem;
	private Transform tempSpecialItem;
	public Transform shieldIconPrefab;
	public Transform nukeIconPrefab;
	public Transform laserIconPrefab;
	public Transform uberIconPrefab;
	/// <summary>
	/// Inventory slots for weapon icons. Each icon is named after its slot index so that a click
	/// can find its slot again with parseInt(name). freeSpaceShield and saveGameState both assume
	/// five slots.
	/// </summary>
	public Transform[] shieldIcon;
	public Transform[] shieldIconPos;
	public Transform specialIconPos;
	public GameObject shield;
	public Transform uberWeapon;
	/// <summary>
	/// Fixed-capacity launcher table. Null entries are free; spawnLauncher fills the first null
	/// slot.
	/// </summary>
	private Launcher[] launchers;
	/// <summary>
	/// Hotspots indexed by their array number, which launchers keep as myHSArrayNum. planetHit and
	/// saveGameState read every entry.
	/// </summary>
	public HotSpotTrigger[] launcherHS;
	public List<Rocket> rockets = new List<Rocket>();
	public List<Laser> lasers = new List<Laser>();
	/// <summary>
	/// Only one of nukeArmed and laserArmed is set by a click at a time. Both are dropped by Update
	/// when no launchers remain.
	/// </summary>
	public bool nukeArmed;
	public bool laserArmed;
	public Transform rocket;
	public Transform nuke;
	public Transform laser;
	private Asteroid ast_temp;
	private Rocket rocket_temp;
	private Laser laser_temp;
	private Vector2 uc_pos;
	/// <summary>
	/// True for about 1.2 s after a planet impact. LateUpdate skips its camera follow during that
	/// time so that the camera shake is not overwritten.
	/// </summary>
	private bool planetHitTest;
	/// <summary>
	/// Mask used by doStuff for clicks. setFlags switches it between the flags and the no-flags
	/// variants depending on whether a silo can be afforded.
	/// </summary>
	public LayerMask selectorMask = -1;
	public LayerMask selectorMaskFlags = -1;
	public LayerMask selectorMaskNoFlags = -1;
	public LayerMask selectorMaskHotSpots = -1;
	private RaycastHit hit;
	private Ray ray;
	private bool exiting;
	private bool quiting;
	public Transform bangSmall;
	public Transform bangMushroom;
	public long frameCountOffset;
	private float hitArea = 3f;
	private float tapTime;
	private Texture2D helpImage;
	private Rect helpPosition;
	public bool helpPause;
	public bool shopOpen;
	public bool shopAvailable;
	public Transform[] shopPrefabs;
	public int[] costShopItems;
	public string[] shopItemNames;
	public int[] numShopItems;
	public Texture2D shopPaperBack;
	public Texture2D shopPaperBackEmpty;
	/// <summary>
	/// Screen x of the shop panel: -310 is fully hidden and 30 is fully open. iTween moves it
	/// between these values through UpdateShopPos.
	/// </summary>
	public int shopPosX = -310;
	private bool shopSell;
	private int shopSellID;
	public bool upgradeOpen;
	public Texture2D upgradePaperBack;
	public Texture2D upgradePaperBackEmpty;
	/// <summary>
	/// Screen x of the upgrade panel: Screen.width + 10 is hidden and Screen.width - 330 is open,
	/// moved through UpdateUpgradePos.
	/// </summary>
	public int upgradePosX;
	private Launcher upgradeLauncherScript;
	private bool upgradeSell;
	private int topDivider = 120;
	private Camera myCam;
	private bool okToGo;
	private bool wasFast;
	/// <summary>
	/// Game speed (1 or 2) picked in the paused menu. It is applied when the shop is closed;
	/// wasFast makes incrementWave restore double speed after a challenge stage had forced 1.
	/// </summary>
	private float newTimeSpeed = 1f;
	/// <summary>
	/// Recomputed every Update as true when any launcher can launch; OnGUI shows the "cannot fire"
	/// crosshair when it is false.
	/// </summary>
	private bool canFireTower = true;
	private float NextTouch;
	/// <summary>
	/// Real-time timestamp before which canClick returns false. Because it uses
	/// realtimeSinceStartup, it still works while timeScale is 0 in the shop.
	/// </summary>
	private float clickTime;
	private bool showLoading;
	private string textLoading = "Loading...";
	private string tempName;
	private Vector3 p3;
	private Ray rayy;
	public Vector3 menuScreenPos;
	private int shopOpenTracker;
	private int upgradeOpenTracker;
	private GUISkin skin;
	private bool purchasing;
	private bool purchaseError;
	private float oldPinch;
	private float currentPinch;
	private int zoomingIn;
	private int zoomingOut;
	private float nextZoom;
	/// <summary>
	/// Zoom bounds for the orthographic camera. Awake overrides the initial values with 90 for out
	/// and 58 for in.
	/// </summary>
	private bool amZoomed = true;
	private float zoomOutAmount = 72f;
	private float zoomInAmount = 62f;
	private float startCamZoom;
	private float camRotSpeed = 1f;
	/// <summary>
	/// Tracks whether the flag-raise sound has already played since the flags were last lowered, so
	/// raising flags every frame plays it only once.
	/// </summary>
	private bool flagUpSound = true;
	private Collider[] colls;
	private bool amMoving;
	private Vector3 DragStart;
	private Vector3 DragDelta;
	private int DragX = 12;
	private int DragY = 8;

	public virtual void Awake ()
	{
		instance = this;
		planetHitGlow.enabled = false;
		shopPosX = -310;
		// Parks the upgrade panel just past the right edge, the value OnGUI and getInputMouse
		// treat as hidden.
		upgradePosX = Screen.width + 10;
		Screen.showCursor = false;
		skin = GameManager.inst.gameSkinDesktop;
		// These desktop values replace the field initializers before the camera size and the
		// opening zoom use them.
		zoomOutAmount = 90;
		zoomInAmount = 58;
		DragX = 20;
		DragY = 14;
		Cam.orthographicSize = zoomOutAmount;
		// Opening zoom from 90 to 58 over 2 s. iTween calls UpdateCamera with each interpolated
		// size and calls endZoom when it finishes.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoomOutAmount, "to", zoomInAmount, "time", 2f, "onComplete", "endZoom", "onUpdate", "UpdateCamera", "easetype", "easeInOutCubic"));
		hitArea = 3f;
		topY = 70;
		startCamZoom = zoomInAmount;
		tempName = GameManager.playername;
		// A saved game restores scalar state here; the objects themselves are rebuilt later in
		// Start.
		if (GameManager.savedGame) {
			loadGameState ();
		} else {
			population = 1000000;
			resources = 100f;
			wave = 0;
			// Game-mode adjustments are applied after the defaults, so they replace them.
			// LimitedTowers must change launchPadSpots before the arrays below are sized.
			if (GameManager.opt_gamemode == GameModes.LimitedTowers)
				launchPadSpots = 4;else if (GameManager.opt_gamemode == GameModes.LimitedMoney)
				resources = 5000;else if (GameManager.opt_gamemode == GameModes.InstantDeath)
				population = 1;
			// wave is still 0 here, so this reads the first wave's asteroid count and speed.
			num_asteroids_countdown = wave_Asteroids [wave];
			num_asteroids_to_kill = num_asteroids_countdown;
			asteroidTimeStep = wave_Speeds [wave];
			asteroidCountdown = asteroidTimeStep;
			gameTime = 0;
			launchPads = 0;
			nextPopulation = Time.time + 2f;
		}
		// Also set here, not only in endZoom, so Start's wait loop does not hold for the 2 s
		// opening zoom.
		okToGo = true;
		frameCountOffset = Time.frameCount;
		// Sized while launchPadSpots still holds the hotspot count; Start reduces that field to 0
		// afterwards.
		launchers = new Launcher[launchPadSpots];
		launcherHS = new HotSpotTrigger[launchPadSpots];
		alpha = 0;
		// Rest position that LateUpdate pulls the camera back toward.
		CamPos = CamT.position;
		gameOver = false;
		gamePause = false;
	}

	public virtual IEnumerator Start ()
	{
		if (GameManager.opt_sound == 0)
			AudioListener.volume = 0; else
			AudioListener.volume = 1;
		// Angle step between hotspots, computed with integer division before it becomes a float:
		// 10 spots give 36 degrees and 4 spots give 90.
		float degree = 360 / launchPadSpots;
		Transform hotspot = null;
		selectorMask = selectorMaskFlags;
		myCam = Camera.main;
		while (!okToGo)
			yield return null;
		// Each pass spawns a hotspot under the planet and turns it by launchPadSpots * degree, so
		// 10 spots get 360, 324 and so on down to 36 degrees. The loop uses up the counter,
		// leaving launchPadSpots at 0.
		while (launchPadSpots > 0) {
			hotspot = (Transform)Instantiate (launcherHotSpot, Vector3.zero, Quaternion.identity);
			hotspot.parent = planet;
			Vector3 angles = hotspot.localEulerAngles;
			angles.y += launchPadSpots * degree;
			hotspot.localEulerAngles = angles;
			launchPadSpots--;
		}
		if (GameManager.savedGame) {
			int q = 0;
			Vector3 pos = default(Vector3);
			string[] spl;
			string[] ret;
			// Records end with '=', so splitting leaves an empty last piece and every loop stops
			// at Length - 1. For example "0|1|0=1|0|0=" splits into three pieces, of which two are
			// read. Fields are hotspot index | used | rubble active.
			ret = UnityEngine.PlayerPrefs.GetString ("saveStateLauncherHS").Split ("="[0]);
			for (int i = 0; i < ret.Length - 1; i++) {
				spl = ret [i].Split ("|"[0]);
				launcherHS [UnityBuiltins.parseInt (spl [0])].amUsed = spl [1] == "1";
				launcherHS [UnityBuiltins.parseInt (spl [0])].myRubble.active = spl [2] == "1";
			}
			// Launcher fields are slot | name | local x | local z | yaw | launch countdown |
			// can-launch | hotspot index | level. The launcher is stored at slot q, its position
			// in the record, and field 6 is not read back.
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateLaunchers")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateLaunchers").Split ("="[0]);
				Launcher las = null;
				q = 0;
				int index;
				string name;
				Vector3 pos2;
				while (q < ret.Length - 1) {
					spl = ret [q].Split ("|"[0]);
					index = UnityBuiltins.parseInt (spl [0]);
					name = spl [1];
					pos2 = new Vector3 (UnityBuiltins.parseFloat (spl [2]), 0, UnityBuiltins.parseFloat (spl [3]));
					hotspot = (Transform)Instantiate (missileLauncher, Vector3.zero, Quaternion.identity);
					hotspot.parent = planet;
					hotspot.name = name;
					hotspot.localPosition = pos2;
					Vector3 angles = hotspot.localEulerAngles;
					angles.y = UnityBuiltins.parseFloat (spl [4]);
					hotspot.localEulerAngles = angles;
					las = (Launcher)hotspot.GetComponent ("Launcher");
					las.launchCountdown = UnityBuiltins.parseFloat (spl [5]);
					// Called after the saved countdown is restored, so the launcher resumes its
					// reload from where it was saved.
					las.fireCountdown ();
					las.myHSArrayNum = UnityBuiltins.parseInt (spl [7]);
					las.myHotSpot = launcherHS [UnityBuiltins.parseInt (spl [7])];
					las.myLevel = UnityBuiltins.parseInt (spl [8]);
					las.myHotSpot.amUsed = true;
					las.myHotSpot.myLauncher = hotspot;
					launchers [q] = las;
					launcherHS [UnityBuiltins.parseInt (spl [7])].myLauncherScript = las;
					las.Setup ();
					q++;
				}
			}
			// Asteroid fields are x | z | image yaw | name | size | mesh | speed. The prefab is
			// chosen by size - 1, and the saved name is restored so that rockets and lasers loaded
			// below can find their targets by name.
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateAsteroids")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateAsteroids").Split ("="[0]);
				for (int i = 0; i < ret.Length - 1; i++) {
					spl = ret [i].Split ("|"[0]);
					pos = new Vector3 (UnityBuiltins.parseFloat (spl [0]), 0, UnityBuiltins.parseFloat (spl [1]));
					hotspot = (Transform)Instantiate (asteroid [UnityBuiltins.parseInt (spl [4]) - 1], pos, Quaternion.identity);
					hotspot.name = spl [3];
					ast_temp = (Asteroid)hotspot.GetComponent ("Asteroid");
					ast_temp.afterLoad (UnityBuiltins.parseFloat (spl [2]), UnityBuiltins.parseInt (spl [5]), UnityBuiltins.parseFloat (spl [6]));
				}
			}
			// The satellite record is root yaw | child local x | local z | local yaw. The root is
			// renamed to "SatelliteRoot", the name saveGameState looks up. The child is found
			// under the root, while the UFO and shuttle children below are found with a scene-wide
			// search.
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateSatellite")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateSatellite").Split ("|"[0]);
				hotspot = (Transform)Instantiate (specialItems [1], Vector3.zero, Quaternion.identity);
				Vector3 angles = hotspot.eulerAngles;
				angles.y = UnityBuiltins.parseFloat (ret [0]);
				hotspot.eulerAngles = angles;
				hotspot.name = "SatelliteRoot";
				hotspot = hotspot.Find ("Satellite");
				if (hotspot) {
					hotspot.localPosition = new Vector3 (UnityBuiltins.parseFloat (ret [1]), 0, UnityBuiltins.parseFloat (ret [2]));
					angles = hotspot.localEulerAngles;
					angles.y = UnityBuiltins.parseFloat (ret [3]);
					hotspot.localEulerAngles = angles;
				}
			}
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateUFO")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateUFO").Split ("|"[0]);
				hotspot = (Transform)Instantiate (specialItems [0], Vector3.zero, Quaternion.identity);
				Vector3 angles = hotspot.eulerAngles;
				angles.y = UnityBuiltins.parseFloat (ret [0]);
				hotspot.eulerAngles = angles;
				hotspot.name = "UFORoot";
				hotspot = GameObject.Find ("UFO").transform;
				if (hotspot) {
					hotspot.localPosition = new Vector3 (UnityBuiltins.parseFloat (ret [1]), 0, UnityBuiltins.parseFloat (ret [2]));
					angles = hotspot.localEulerAngles;
					angles.y = UnityBuiltins.parseFloat (ret [3]);
					hotspot.localEulerAngles = angles;
				}
			}
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateShuttle")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateShuttle").Split ("|"[0]);
				hotspot = (Transform)Instantiate (specialItems [2], Vector3.zero, Quaternion.identity);
				Vector3 angles = hotspot.eulerAngles;
				angles.y = UnityBuiltins.parseFloat (ret [0]);
				hotspot.eulerAngles = angles;
				hotspot.name = "ShuttleRoot";
				hotspot = GameObject.Find ("Shuttle").transform;
				if (hotspot) {
					hotspot.localPosition = new Vector3 (UnityBuiltins.parseFloat (ret [1]), 0, UnityBuiltins.parseFloat (ret [2]));
					angles = hotspot.localEulerAngles;
					angles.y = UnityBuiltins.parseFloat (ret [3]);
					hotspot.localEulerAngles = angles;
				}
			}
			// Rocket fields are x | z | yaw | target name | scale | type. Records with five or
			// fewer fields use the standard rocket. Targets are resolved with GameObject.Find
			// after the asteroids above have been renamed, and a missing target is passed as null.
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateRockets")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateRockets").Split ("="[0]);
				for (int i = 0; i < ret.Length - 1; i++) {
					spl = ret [i].Split ("|"[0]);
					pos = new Vector3 (UnityBuiltins.parseFloat (spl [0]), 0, UnityBuiltins.parseFloat (spl [1]));
					if (spl.Length > 5) {
						if (spl [5] == "Nuke")
							hotspot = (Transform)Instantiate (nuke, pos, Quaternion.identity);else if (spl [5] == "Homing")
							hotspot = (Transform)Instantiate (Resources.Load ("Rocket_Homing", typeof(Transform)), pos, Quaternion.identity);else if (spl [5] == "Medium")
							hotspot = (Transform)Instantiate (Resources.Load ("Rocket_Medium", typeof(Transform)), pos, Quaternion.identity);
							else	hotspot = (Transform)Instantiate (rocket, pos, Quaternion.identity);
					} else {
						hotspot = (Transform)Instantiate (rocket, pos, Quaternion.identity);
					}
					rocket_temp = (Rocket)hotspot.GetComponent ("Rocket");
					GameObject fd = GameObject.Find (spl [3]);
					rocket_temp.afterLoad (UnityBuiltins.parseFloat (spl [2]), (fd ? fd.transform : null), UnityBuiltins.parseFloat (spl [4]));
				}
			}
			// Laser fields follow the rocket layout, with the beam's z scale as field 5 in place
			// of a type.
			if (UnityEngine.PlayerPrefs.HasKey ("saveStateLasers")) {
				ret = UnityEngine.PlayerPrefs.GetString ("saveStateLasers").Split ("="[0]);
				for (int i = 0; i < ret.Length - 1; i++) {
					spl = ret [i].Split ("|"[0]);
					pos = new Vector3 (UnityBuiltins.parseFloat (spl [0]), 0, UnityBuiltins.parseFloat (spl [1]));
					hotspot = (Transform)Instantiate (laser, pos, Quaternion.identity);
					laser_temp = (Laser)hotspot.GetComponent ("Laser");
					GameObject fd = GameObject.Find (spl [3]);
					laser_temp.afterLoad (UnityBuiltins.parseFloat (spl [2]), (fd ? fd.transform : null), UnityBuiltins.parseFloat (spl [4]), UnityBuiltins.parseFloat (spl [5]));
				}
			}
			// A game saved after the last asteroid of a wave had spawned would never reach the
			// spawn branch that starts incrementWave, so it is started here instead.
			if (num_asteroids_countdown == 0)
				StartCoroutine (incrementWave ());
		}
		// Runs for both new and loaded games, so a saved game is used once and a later crash
		// cannot reload stale data.
		GameManager.inst.deleteSavedGameData ();
		GC.Collect ();
		SoundManager.playSound (5, 1);
		// Fades in over about one second of real time. timeScale is then forced to 1 in case the
		// previous scene left it at 0 or 2.
		while (alpha < 1) {
			alpha += Time.unscaledDeltaTime;
			yield return null;
		}
		alpha = 1;
		Time.timeScale = 1;
		// A loaded game starts running at once. A new game stays idle until spawnLauncher places
		// the first silo.
		if (GameManager.savedGame)
			gameStart = true;
		yield break;
	}

	public virtual void endZoom ()
	{
		okToGo = true;
	}

	public virtual void zoom (string dir)
	{
		// Zoom requests are throttled to one every 2 s of scaled time. Each tween lasts 0.25 s and
		// ends in endZoom.
		if (nextZoom <= Time.time) {
			nextZoom = Time.time + 2f;
			// Zooms in only when the camera is wider than the zoom-in size. Zooming out also
			// recentres the camera at x = 0, z = 0.
			if ((dir == "in") && !(Cam.orthographicSize <= zoomInAmount)) {
				iTween.ValueTo (gameObject, iTween.Hash("from", zoomOutAmount, "to", zoomInAmount, "time", 0.25f, "onComplete", "endZoom", "onUpdate", "UpdateCamera", "easetype", "easeInOutCubic"));
				amZoomed = true;
			} else if ((dir == "out") && !(Cam.orthographicSize >= zoomOutAmount)) {
				iTween.ValueTo (gameObject, iTween.Hash("from", zoomInAmount, "to", zoomOutAmount, "time", 0.25f, "onComplete", "endZoom", "onUpdate", "UpdateCamera", "easetype", "easeInOutCubic"));
				iTween.MoveTo (Cam.gameObject, iTween.Hash("x", 0f, "z", 0f, "time", 0.25f, "easetype", "easeInOutCubic"));
				amZoomed = false;
			}
		}
	}

	public virtual void Update ()
	{
		// Once save-and-exit has started, the simulation stops for good in this scene.
		if (quiting)
			return;
		// Play-time statistics are divided by the time scale clamped to 1..2, so double speed
		// still counts real seconds. For example, at timeScale 2 a 0.032 s scaled delta adds
		// 0.016. At timeScale 0 the delta is 0, so nothing is added.
		GameManager.lastTime += Time.deltaTime / Mathf.Clamp (Time.timeScale, 1, 2);
		GameManager.totalTime += Time.deltaTime / Mathf.Clamp (Time.timeScale, 1, 2);
		// Escape is read before the pause check below, so it can also end the pause.
		if (Input.GetKeyDown (KeyCode.Escape))
			gamePause = !gamePause;
		// Any pausing overlay stops input and simulation, including help images and message boxes
		// that pause.
		if (gamePause || gameOver || showBigMessagePause || gameWon || helpPause)
			return;
		getInputMouse ();
		// The moon keeps orbiting before the first silo is placed; only what follows waits for
		// gameStart.
		moonOrbit.Rotate (Vector3.up * Time.deltaTime * 10);
		moonOrbit.Rotate (Vector3.forward * Time.deltaTime * -15);
		// Looking at a point far above keeps the moon facing upward while its orbit tilts.
		moon.LookAt (new Vector3 (0f, 100000, 0f));
		Vector3 colliderPos = moonCollider.position;
		// The moon's collider is flattened onto the y = 0 plane where doStuff runs its click
		// overlap tests.
		colliderPos.y = 0;
		moonCollider.position = colliderPos;
		if (!gameStart)
			return;
		// Sets the camera size every frame from startCamZoom, which starts at the zoom-in size and
		// changes with the scroll wheel, clamped to 58..90.
		startCamZoom = Mathf.Clamp (startCamZoom + Input.GetAxis ("Mouse ScrollWheel") * camRotSpeed, zoomInAmount, zoomOutAmount);
		UpdateCamera (startCamZoom);
		if (shield.active)
			shield.transform.Rotate (Vector3.up * Time.deltaTime * 2);
		// When the countdown drops below zero, the pending craft spawns at the origin with "Root"
		// added to its prefab name, matching the root names saveGameState searches for.
		if (specialItem) if (!(specialItemCountdown >= 0)) {
			Transform craft = (Transform)Instantiate (specialItem, Vector3.zero, Quaternion.identity);
			craft.name = string.Format ("{0}Root", specialItem.name);
			specialItem = null;
		}else	specialItemCountdown -= Time.deltaTime;
		// Every 2 s the population grows by Random.Range(15, 75) + wave; the int overload excludes
		// 75, so at wave 5 the gain is 20 to 79. InstantDeath mode never grows.
		if ((GameManager.opt_gamemode != GameModes.InstantDeath) && !(nextPopulation >= Time.time)) {
			population += UnityEngine.Random.Range (15, 75) + wave;
			nextPopulation = Time.time + 2f;
		}
		if ((num_launchers == 0) && nukeArmed)
			nukeArmed = false;
		if ((num_launchers == 0) && laserArmed)
			laserArmed = false;
		if (!challengeMode) {
			// Spawning: the range pivot turns to a random yaw from 0 to 358 and an asteroid spawns
			// at the offset point. Its type is drawn from the first wave_AsteroidTypes[wave - 1]
			// prefabs. The next gap is random between asteroidTimeStep and 1.3 times it, for
			// example 3 to 3.9 s.
			if (!(asteroidCountdown >= 0) && num_asteroids_countdown > 0) {
				Vector3 angles = asteroidRangePos.parent.localEulerAngles;
				angles.y = UnityEngine.Random.Range (0, 359);
				asteroidRangePos.parent.localEulerAngles = angles;
				Instantiate (asteroid [UnityEngine.Random.Range (0, wave_AsteroidTypes [wave - 1])], asteroidRangePos.position, Quaternion.identity);
				asteroidCountdown = UnityEngine.Random.Range (asteroidTimeStep, asteroidTimeStep * 1.3f);
				num_asteroids++;
				num_asteroids_countdown--;
				if (num_asteroids_countdown == 0)
					StartCoroutine (incrementWave ());
			} else
				asteroidCountdown -= Time.deltaTime;
			// Free resources tick in at one per second while this wave's cap is above zero.
			// LimitedMoney mode gets none.
			if ((GameManager.opt_gamemode != GameModes.LimitedMoney) && !(wave_ResourceCap [wave - 1] <= 0)) {
				resourceInc -= Time.deltaTime;
				if (!(resourceInc >= 0)) {
					resourceInc = 1f;
					resources++;
					wave_ResourceCap [wave - 1] = wave_ResourceCap [wave - 1] - 1;
				}
			}
			// i-- after RemoveAt keeps the loop from skipping the element that slides into the
			// removed slot.
			for (int i = 0; i < asteroids.Count; i++)
				if (!asteroids [i])
					asteroids.RemoveAt (i--); else
					asteroids [i].doUpdate ();
		} else {
			// Challenge asteroids are counted down only by removal. The moment the list empties,
			// the next wave is started.
			for (int i = 0; i < asteroidsC.Count; i++)
				if (!asteroidsC [i]) {
					asteroidsC.RemoveAt (i--);
					if (asteroidsC.Count == 0)
						StartCoroutine (incrementWave ());
				} else
					asteroidsC [i].doUpdate ();
		}
		// 100 is the silo price that spawnLauncher checks, so flags rise whenever a silo can be
		// afforded.
		if (!(resources < 100))
			setFlags (true);
		// OR over all ready launchers; the result picks the crosshair in OnGUI and is reset every
		// frame.
		canFireTower = false;
		for (int i = 0; i < launchers.Length; i++)
			if (launchers [i]) {
				canFireTower = canFireTower || launchers [i].canLaunch;
				// Launchers advance their reload here, from the manager's Update rather than on
				// their own.
				launchers [i].fireCountdown ();
			}
		for (int i = 0; i < rockets.Count; i++)
			if (!rockets [i])
				rockets.RemoveAt (i--); else
				rockets [i].doUpdate ();
		if (lasers.Count > 0) {
			for (int i = 0; i < lasers.Count; i++)
				if (!lasers [i])
					lasers.RemoveAt (i--); else
					lasers [i].doUpdate ();
		}
	}

	public virtual void LateUpdate ()
	{
		if (planetHitTest || gamePause)
			return;
		if (gameStart && !quiting && !gameOver && !gameWon) {
			// Camera follow: the mouse offset from screen centre times 0.1, clamped to ±12 on x
			// and ±8 on z. A mouse 200 px right of centre gives 20, clamped to 12. It eases toward
			// that at 6 × smoothDeltaTime per frame.
			CamOffset.x = Input.mousePosition.x - (Screen.width / 2);
			CamOffset.y = Input.mousePosition.y - (Screen.height / 2);
			CamT.position = Vector3.Lerp (CamT.position, CamPos - new Vector3 (Mathf.Clamp (CamOffset.x * 0.1f, -12f, 12f), 0, Mathf.Clamp (CamOffset.y * 0.1f, -8f, 8f)), Time.smoothDeltaTime * 6);
		}else	CamT.position = Vector3.Lerp (CamT.position, CamPos, Time.deltaTime * 6);
		// Planet screen position, used to place the shop button and the shop help image.
		menuScreenPos = Camera.main.WorldToScreenPoint (planet.position);
	}

	public virtual void recalcWavePercentage (int amt)
	{
		// amt is a signed change. With wave_Asteroids 20, a kill count of 20 and amt -1, the
		// result is 19 and the bar fraction is 0.95.
		num_asteroids_to_kill = num_asteroids_to_kill + amt;
		num_asteroids_percentage = (float)num_asteroids_to_kill / wave_Asteroids [wave - 1];
	}

	public virtual void fireAtTarget (Transform target)
	{
		// Picks the closest launcher that can launch, measured from its fire position and limited
		// to 1000 units. If none is ready, nothing fires and no shot is counted.
		float nearestDist = 1000f;
		Launcher nearest = null;
		for (int i = 0; i < launchers.Length; i++)
			if (launchers [i] && launchers [i].canLaunch) {
				float dist = Vector3.Distance (target.position, launchers [i].myFirePos.position);
				if (!(dist >= nearestDist)) {
					nearestDist = dist;
					nearest = launchers [i];
				}
			}
		if (nearest) {
			SoundManager.playSound (0, 1);
			target.SendMessage ("flash");
			GameManager.lastShots = GameManager.lastShots + 1;
			GameManager.totalShots = GameManager.totalShots + 1;
			// The coroutine runs on the launcher itself, so it stops if that launcher is
			// destroyed.
			nearest.StartCoroutine (nearest.fire (target));
		}
	}

	public virtual void addAsteroid (Asteroid ast)
	{
		asteroids.Add (ast);
	}

	public virtual void addAsteroidC (AsteroidChallenge ast)
	{
		asteroidsC.Add (ast);
	}

	public virtual Transform spawnLauncher (Transform where, HotSpotTrigger hs)
	{
		// A silo needs a free launcher slot and at least 100 resources, although the amount
		// actually charged is the launcher's own cost.
		if ((launchPads < launchers.Length) && !(resources < 100f)) {
			Transform l = (Transform)Instantiate (missileLauncher, where.position, where.rotation);
			l.parent = planet;
			Launcher launch = (Launcher)l.GetComponent ("Launcher");
			launch.myHotSpot = hs;
			hs.myLauncherScript = launch;
			launch.myHSArrayNum = hs.myArrayNum;
			// Fills the first empty slot; setting i to 1000 ends the loop.
			for (int i = 0; i < launchers.Length; i++)
				if (launchers [i] == null) {
					launchers [i] = launch;
					i = 1000;
				}
			launchPads++;
			SoundManager.playSound (1, 0.95f);
			// Names run Launcher_01, Launcher_02 and so on; loaded games keep the saved names.
			l.name = string.Format ("Launcher_{0:00}", launchPads);
			resources = resources - launch.cost;
			num_launchers++;
			hs.amUsed = true;
			// The first silo of a new game starts play and the first wave.
			if (!gameStart && !GameManager.savedGame) {
				gameStart = true;
				StartCoroutine (incrementWave ());
				if (GameManager.firstAsteroids)
					StartCoroutine (showHelp ("asteroids"));
			}
			// Flags are lowered after every attempt. Update raises them again on the next frame if
			// 100 or more resources remain.
			setFlags (false);
			return l;
		}
		setFlags (false);
		return null;
	}

	public virtual void setFlags (bool state)
	{
		// Lowering clears flagUpSound, so the next raise plays the flag sound once. Later raises
		// are silent until the flags are lowered again.
		if (!state) {
			flagUpSound = false;
			selectorMask = selectorMaskNoFlags;
		} else
			selectorMask = selectorMaskFlags;
		for (int i = 0; i < launcherHS.Length; i++)
			if (launcherHS [i]) {
				// Every existing hotspot gets its own showFlag coroutine; null entries are
				// skipped.
				launcherHS [i].StartCoroutine (launcherHS [i].showFlag (state));
				if (!flagUpSound) 	if (state) {
					SoundManager.playSound (8, 5);
					flagUpSound = true;
				}
			}
	}

	public virtual IEnumerator showMessage (string txt, float duration, bool pause)
	{
		// Calls share one text field: a newer message replaces the older one, and whichever
		// coroutine finishes first clears it. The duration is in scaled time, so it does not run
		// down while timeScale is 0.
		bigMessage = txt;
		showBigMessage = true;
		showBigMessagePause = pause;
		yield return new WaitForSeconds(duration);
		// A pausing message stays up until any open help image is dismissed.
		while (helpPause)
			yield return null;
		showBigMessagePause = false;
		showBigMessage = false;
		bigMessage = string.Empty;
		yield break;
	}

	public virtual IEnumerator showHelp (string help)
	{
		// Only one help image at a time; a later request waits for the current one to close.
		while (helpPause) {
			yield return null;
		}
		// Each topic loads its image from Resources, pauses play and clears its first-time flag.
		// Most images are centred: a 400×300 image on a 1024×768 screen goes to 312, 234. An
		// unknown topic changes nothing but still saves the flags.
		if (help == "asteroids") {
			helpImage = (Texture2D)Resources.Load ("help/help_asteroids", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - helpImage.width / 2, Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstAsteroids = false;
		} else if (help == "rubble") {
			helpImage = (Texture2D)Resources.Load ("help/help_rubble", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - helpImage.width / 2, Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstRubble = false;
		} else if (help == "resources") {
			helpImage = (Texture2D)Resources.Load ("help/help_resources", typeof(Texture2D));
			if (Screen.height > 320)
				helpPosition = new Rect (Screen.width / 2, 90, helpImage.width, helpImage.height);
			else
				helpPosition = new Rect (Screen.width / 2, 20, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstResources = false;
		} else if (help == "satellite") {
			helpImage = (Texture2D)Resources.Load ("help/help_satellites", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - (helpImage.width / 2), Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstSatellite = false;
		} else if (help == "ufo") {
			helpImage = (Texture2D)Resources.Load ("help/help_ufos", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - helpImage.width / 2, Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstUFO = false;
		} else if (help == "shuttle") {
			helpImage = (Texture2D)Resources.Load ("help/help_shuttles", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - (helpImage.width / 2), Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstShuttle = false;
		} else if (help == "shop") {
			helpImage = (Texture2D)Resources.Load ("help/help_shop", typeof(Texture2D));
			// On larger screens the shop help sits to the left of the planet's screen position,
			// with y flipped from screen to GUI space.
			if (Screen.height > 320)
				helpPosition = new Rect (menuScreenPos.x - helpImage.width, Screen.height - menuScreenPos.y, helpImage.width, helpImage.height);
			else
				helpPosition = new Rect (Screen.width / 2 - helpImage.width / 2, Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstShop = false;
		} else if (help == "moon") {
			helpImage = (Texture2D)Resources.Load ("help/help_moon", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - (helpImage.width / 2), Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstMoon = false;
		} else if (help == "challenge") {
			helpImage = (Texture2D)Resources.Load ("help/help_challenge", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - (helpImage.width / 2), Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstChallenge = false;
		} else if (help == "upgrade") {
			helpImage = (Texture2D)Resources.Load ("help/help_upgrade", typeof(Texture2D));
			helpPosition = new Rect (Screen.width / 2 - (helpImage.width / 2), Screen.height / 2 - helpImage.height / 2, helpImage.width, helpImage.height);
			helpPause = true;
			GameManager.firstUpgrade = false;
		}
		GameManager.inst.saveFirsts ();
		// Half a second of click lockout, so the click that opened the help cannot also dismiss
		// it.
		clickTime = Time.realtimeSinceStartup + 0.5f;
		yield break;
	}

	public virtual void challengeKill ()
	{
		num_challenge_astroids--;
	}

	public virtual IEnumerator incrementWave ()
	{
		// A wave ends only when both asteroid lists are empty; Update prunes destroyed entries
		// from them.
		while ((asteroids.Count > 0) || (asteroidsC.Count > 0)) {
			yield return null;
		}
		if (challengeMode) {
			if (num_challenge_astroids == 0) {
				// challengeModeNum was already incremented when the stage began, so the first
				// stage pays 5000 and the second pays 10000.
				StartCoroutine (showMessage (string.Format ("Congratulations - {0} Bonus Score!", challengeModeNum * 5000), 3f, true));
				GameManager.lastScore += challengeModeNum * 5000;
			} else
				StartCoroutine (showMessage (string.Format ("Well Done! - You destroyed {0} out of {1} Asteroids!", num_challenge_astroids_start - num_challenge_astroids, num_challenge_astroids_start), 3f, true));
			for (int i = 0; i < shieldIcon.Length; i++)
				if (shieldIcon [i])
					shieldIcon [i].gameObject.active = true;
			// Weapon icons were hidden during the stage and are shown again before this 3 s pause.
			yield return new WaitForSeconds(3);
			challengeMode = false;
			wave++;
			num_challenge_astroids = 0;
		} else {
			// A challenge runs when leaving waves 1, 4, 9, 14, 19 and 24 ((wave + 1) is 2 or a
			// multiple of 5, except at 29), as long as challenge prefabs remain. Tracing from wave
			// 1: (1 + 1) == 2, so a stage starts, and its end moves wave to 2.
			if ((((wave + 1) % 5 == 0) && (wave != 29) || ((wave + 1) == 2)) && (challengeModeNum < challengeModes.Length)) {
				challengeMode = true;
				num_challenge_astroids = 0;
				Instantiate (challengeModes [challengeModeNum], Vector3.zero, Quaternion.identity);
				challengeModeNum++;
				for (int i = 0; i < shieldIcon.Length; i++)
					if (shieldIcon [i])
						shieldIcon [i].gameObject.active = false;
				// Challenges always run at normal speed. wasFast brings double speed back after
				// the next normal wave starts.
				Time.timeScale = 1f;
			} else {
				wave++;
				if (wasFast)
					Time.timeScale = 2f;
			}
		}
		// Leaving wave 29 makes wave 30, which wins instead of starting a wave, so 29 is the last
		// wave played.
		if (wave < 30) {
			if (!challengeMode) {
				if (wave > 1)
					SoundManager.playSound (5, 1);
				num_challenge_astroids = 0;
				StartCoroutine (showMessage (string.Format ("Wave {0} Commencing...", wave), 3f, false));
				// Resets the spawn count, kill count, bar fraction and spawn speed for the new
				// wave from its table entries.
				num_asteroids_countdown = wave_Asteroids [wave - 1];
				num_asteroids_to_kill = num_asteroids_countdown;
				num_asteroids_percentage = (float)num_asteroids_to_kill / wave_Asteroids [wave - 1];
				asteroidTimeStep = wave_Speeds [wave - 1];
				// Schedules this wave's first special craft with the long 20 to 45 s delay.
				StartCoroutine (setupSpecialItem (true));
				// First-time help images are tied to waves 2 to 5.
				if (GameManager.firstMoon && (wave == 2))
					StartCoroutine (showHelp ("moon"));
				if (GameManager.firstResources && (wave == 3))
					StartCoroutine (showHelp ("resources"));
				if (GameManager.firstShop && (wave == 4))
					StartCoroutine (showHelp ("shop"));
				if (GameManager.firstUpgrade && (wave == 5))
					StartCoroutine (showHelp ("upgrade"));
			} else {
				// The stage number shown is challengeModeNum after it was incremented, so the
				// first stage reads "Stage 1".
				StartCoroutine (showMessage (string.Format ("Challenge Stage {0} Commencing...", challengeModeNum), 3f, false));
				if (GameManager.firstChallenge && (challengeModeNum == 1))
					StartCoroutine (showHelp ("challenge"));
			}
		} else {
			gameWon = true;
			Time.timeScale = 1;
			tapTime = Time.time + 3f;
			GameManager.timesSavedPlanet++;
			GameManager.inst.EarnAchievement ("ACHIEVEMENT_ID", 100f);
			// Recorded as wave - 1, the same way planetHit records the wave reached when the game
			// is lost.
			GameManager.lastWaveNum = wave - 1;
		}
		yield break;
	}

	public virtual IEnumerator setupSpecialItem (bool longWait)
	{
		// Only schedules a craft when the wave still has specials left and at least one inventory
		// slot is free. Otherwise the wave gets no further craft.
		if ((wave_Specials [wave - 1] > 0) && freeSpaceShield ()) {
			if (longWait) specialItemCountdown = UnityEngine.Random.Range (20f, 45f); else
				specialItemCountdown = UnityEngine.Random.Range (3f, 10f);
			// With a range of 1 only index 0 can be drawn, so repeats are allowed. With larger
			// ranges, the draw is repeated once per frame until it differs from the last craft.
			if (wave_SpecialsRange [wave - 1] == 1) {
				specialItem = specialItems [UnityEngine.Random.Range (0, wave_SpecialsRange [wave - 1])];
				lastSpecialItem = specialItem;
			} else {
				tempSpecialItem = specialItems [UnityEngine.Random.Range (0, wave_SpecialsRange [wave - 1])];
				while (tempSpecialItem == lastSpecialItem) {
					yield return null;
					tempSpecialItem = specialItems [UnityEngine.Random.Range (0, wave_SpecialsRange [wave - 1])];
				}
				specialItem = tempSpecialItem;
				lastSpecialItem = specialItem;
			}
			// Spends one special from this wave's budget once the choice is made.
			wave_Specials [wave - 1] = wave_Specials [wave - 1] - 1;
		}
		yield break;
	}

	public virtual bool freeSpaceShield ()
	{
		// True if any of the five slots is empty; it reads exactly indices 0 to 4.
		bool free = !shieldIcon [0];
		free = free || !shieldIcon [1];
		free = free || !shieldIcon [2];
		free = free || !shieldIcon [3];
		free = free || !shieldIcon [4];
		return free;
	}

	public virtual IEnumerator planetHit (int asteroidSize, Vector3 pos)
	{
		planetHitTest = true;
		planetHitGlow.enabled = true;
		// Random.Range with ints excludes the max: size 2 kills 20000 to 299999. The population is
		// clamped to 0..10,000,000.
		int killed = UnityEngine.Random.Range (10000 * asteroidSize, 150000 * asteroidSize);
		population = Mathf.Clamp (population - killed, 0, 10000000);
		StartCoroutine (showMessage (string.Format (" {0} Population killed by impact!", killed), 8f, false));
		num_hits = num_hits + 1;
		iTween.ShakePosition (Camera.main.gameObject, iTween.Hash("y", 0.4f, "x", 0.4f, "time", 1.2f));
		Quaternion rot = Quaternion.LookRotation (pos, Vector3.zero);
		// A population below 1 ends the game. The pausing "Game Over!" message and gameOver both
		// stop Update. tapTime is set 3 s ahead.
		if (population < 1) {
			tapTime = Time.time + 3f;
			audio.Play ();
			Time.timeScale = 1;
			StartCoroutine (showMessage ("Game Over!", 5f, true));
			GameManager.lastWaveNum = wave - 1;
			gameOver = true;
		}
		// The explosion is moved to 14 units from the origin along the impact direction. Sizes
		// below 3 use the small bang and larger ones use the mushroom.
		pos = pos.normalized * 14;
		if (asteroidSize < 3) {
			Instantiate (bangSmall, pos, rot);
			SoundManager.playSound (6, 0.85f);
		} else {
			Instantiate (bangMushroom, pos, rot);
			SoundManager.playSound (7, 1.2f);
		}
		float nearestDist = 9999;
		float dist = 0;
		HotSpotTrigger nearest = null;
		int m = 0;
		// The hotspot nearest the impact gets rubble. Every launcherHS entry is read here, so all
		// of them must exist.
		while (m < launcherHS.Length) {
			dist = Vector3.Distance (launcherHS [m].transform.position, pos);
			if (dist < nearestDist) {
				nearest = launcherHS [m];
				nearestDist = dist;
			}
			m++;
		}
		if (nearest)
			nearest.StartCoroutine (nearest.rubbleFromAsteroid ());
		// The glow lasts 0.1 s. Camera follow stays off for another 1.1 s, 1.2 s in total,
		// matching the shake time.
		yield return new WaitForSeconds(0.1f);
		planetHitGlow.enabled = false;
		yield return new WaitForSeconds(1.1f);
		planetHitTest = false;
		yield break;
	}

	public virtual void moonHit (int asteroidSize, Vector3 pos)
	{
		// The loss is 10 × size to 25 × size - 1, clamped at 0. A moon hit never ends the game.
		int lost = UnityEngine.Random.Range (10 * asteroidSize, 25 * asteroidSize);
		resources = Mathf.Clamp (resources - lost, 0, 10000000);
		StartCoroutine (showMessage (string.Format (" {0} Resources Lost due to Moon Explosion!", lost), 8f, false));
		num_hits = num_hits + 1;
		iTween.ShakePosition (Camera.main.gameObject, iTween.Hash("y", 0.2f, "x", 0.2f, "time", 1.2f));
		Quaternion rot = Quaternion.LookRotation (pos, Vector3.zero);
		if (asteroidSize < 3) {
			Instantiate (bangSmall, pos, rot);
			SoundManager.playSound (6, 0.85f);
		} else {
			Instantiate (bangMushroom, pos, rot);
			SoundManager.playSound (7, 1.2f);
		}
	}

	public virtual IEnumerator exitGame ()
	{
		// exiting makes repeated Menu clicks run the exit only once.
		if (!exiting) {
			exiting = true;
			music.StartCoroutine (music.mainVolumeDown ());
			GameManager.inst.music.StartCoroutine (GameManager.inst.music.reStart ());
			showLoading = true;
			GameManager.totalWaves += GameManager.lastWaveNum;
			GameManager.inst.saveStats ();
			// The fade uses scaled deltaTime, so it depends on timeScale being above 0 while
			// exiting.
			while (alpha > 0) {
				alpha -= Time.deltaTime;
				yield return null;
			}
			alpha = 0;
			Application.LoadLevel ("_Title");
		}
		yield break;
	}

	public virtual void buyWeapon (int id)
	{
		// Counts empty inventory slots. With none free, the purchase does nothing except start the
		// click lockout.
		int freeSlots = shieldIcon.Length;
		for (int i = 0; i < shieldIcon.Length; i++)
			if (shieldIcon [i] != null)
				freeSlots--;
		if (freeSlots == 0) {
			clickTime = Time.realtimeSinceStartup + 0.2f;
			return;
		}
		SoundManager.playSound (0, 1);
		// The price is not checked here; OnGUI offers the buy button only above the resource
		// thresholds it shows.
		resources = resources - costShopItems [id];
		numShopItems [id] = numShopItems [id] + 1;
		// The new icon goes into the first empty slot and is named after that slot for later
		// lookup.
		for (int i = 0; i < shieldIcon.Length; i++)
			if (!shieldIcon [i]) {
				shieldIcon [i] = (Transform)Instantiate (shopPrefabs [id], shieldIconPos [i].position, Quaternion.identity);
				shieldIcon [i].name = i.ToString ();
				i = 1000;
			}
		if (!(resources >= 100))
			setFlags (false);
		clickTime = Time.realtimeSinceStartup + 0.2f;
	}

	public virtual void sellWeapon (int id)
	{
		SoundManager.playSound (0, 1);
		// The first call only records the item and switches the shop to its confirmation view. The
		// YES button there calls again with shopSellID, which completes the sale.
		if (!shopSell) {
			shopSell = true;
			shopSellID = id;
			clickTime = Time.realtimeSinceStartup + 0.2f;
			return;
		}
		// The refund is half the price using integer division, so an item costing 150 returns 75.
		resources = resources + (costShopItems [id] / 2);
		numShopItems [id] = numShopItems [id] - 1;
		string tag = string.Empty;
		// Item ids map to icon tags: 0 nuke, 1 shield, 2 laser, 3 uber. The first slot holding
		// that tag is destroyed.
		if (id == 0)
			tag = "NukeIcon";else if (id == 1)
			tag = "ShieldIcon";else if (id == 2)
			tag = "LaserIcon";else if (id == 3)
			tag = "UberIcon";
		for (int i = 0; i < shieldIcon.Length; i++)
			if (shieldIcon [i] && (shieldIcon [i].CompareTag (tag))) {
				Destroy (shieldIcon [i].gameObject);
				i = 1000;
			}
		shopSell = false;
		if (!(resources < 100))
			setFlags (true);
		clickTime = Time.realtimeSinceStartup + 0.2f;
	}

	public virtual void openUpgradePanel (Launcher l)
	{
		upgradeLauncherScript = l;
		// Slides the panel in from off-screen over 0.5 s, then DropShopTimeScale pauses the game
		// when it arrives.
		iTween.ValueTo (gameObject, iTween.Hash("from", Screen.width + 10, "to", Screen.width - 330, "time", 0.5f, "onUpdate", "UpdateUpgradePos", "onComplete", "DropShopTimeScale", "easetype", "easeInOutCubic"));
		SoundManager.playSound (0, 1);
	}

	public virtual void UpdateUpgradePos (int pos)
	{
		// Moving left (opening) marks the panel open. Moving right past the screen edge marks it
		// closed, drops any pending upgrade confirmation and rechecks flags a second later. The
		// comparisons use the previous position.
		if (pos < upgradePosX) {
			if ((upgradePosX > 25) && !upgradeOpen)
				upgradeOpen = true;
		} else if (pos > upgradePosX) if ((upgradePosX > Screen.width) && upgradeOpen) {
			upgradeOpen = false;
			upgradeSell = false;
			StartCoroutine (checkFlags ());
		}
		upgradePosX = pos;
	}

	public virtual void UpdateCamera (float size)
	{
		Cam.orthographicSize = size;
	}

	public virtual void UpdateShopPos (int pos)
	{
		// The shop opens moving right and counts as open only once its previous x is past 25, near
		// the end of the slide from -310 to 30. Buy and sell buttons need shopOpen. Closing counts
		// once the previous x is below 0.
		if (pos > shopPosX) {
			if ((shopPosX > 25) && !shopOpen)
				shopOpen = true;
		} else if (pos < shopPosX) if ((shopPosX < 0) && shopOpen) {
			shopOpen = false;
			StartCoroutine (checkFlags ());
		}
		shopPosX = pos;
	}

	public virtual IEnumerator checkFlags ()
	{
		// Waits 1 s of scaled time after a panel closes and lowers the flags if a silo is no
		// longer affordable; raising them is left to Update.
		yield return new WaitForSeconds(1);
		if (!(resources >= 100))
			setFlags (false);
		yield break;
	}

	public virtual void DropShopTimeScale ()
	{
		// Called at the end of an opening tween, so the game freezes only once the panel is fully
		// out. The close buttons restore the time scale.
		Time.timeScale = 0;
	}

	public virtual bool canClick ()
	{
		return Time.realtimeSinceStartup > clickTime;
	}

	private void setGuiAlpha (float a)
	{
		Color c = GUI.color;
		c.a = a;
		GUI.color = c;
	}

	public virtual void OnGUI ()
	{
		GUI.skin = skin;
		// While loading or quitting only the status text and crosshair are drawn.
		if (showLoading || quiting) {
			setGuiAlpha (1);
			GUI.Label (new Rect (Screen.width / 2 - 200, Screen.height / 2 + 113, 400, 40), textLoading, "BigMessage");
			GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [0]);
			return;
		}
		setGuiAlpha (alpha);
		// The shop draws whenever it is not fully hidden, including while it slides in or out. The
		// upgrade panel is drawn only when the shop is hidden.
		if ((shopPosX > -310) && !gameOver) {
			setGuiAlpha (0.8f);
			if (Screen.height > 320)
				GUI.BeginGroup (new Rect (shopPosX, Screen.height / 2 - topDivider, 300, 300));
			else
				GUI.BeginGroup (new Rect (shopPosX, 30, 300, 300));
			if (shopSell) {
				GUI.DrawTexture (new Rect (0, 0, 300, 300), shopPaperBackEmpty);
				GUI.Label (new Rect (164, 25, 100, 30), resources.ToString (), "ShopRedLeft");
				setGuiAlpha (1);
				// Wording depends on how many of the item are owned; the refund shown is half the
				// price.
				if (numShopItems [shopSellID] > 1)
					GUI.Label (new Rect (20, 85, 260, 80), string.Format ("Are you sure you\nwant to sell one of\nyour {0}s\nfor {1} Resources?", shopItemNames [shopSellID], costShopItems [shopSellID] / 2), "buttonShopMessage");
				else
					GUI.Label (new Rect (20, 85, 260, 80), string.Format ("Are you sure you\nwant to sell your\nonly {0}\nfor {1} Resources?", shopItemNames [shopSellID], costShopItems [shopSellID] / 2), "buttonShopMessage");
				if (GUI.Button (new Rect (50, 200, 60, 50), "YES", "buttonShop"))
					sellWeapon (shopSellID);
				if (GUI.Button (new Rect (190, 200, 60, 50), "NO", "buttonShop")) {
					shopSellID = 0;
					shopSell = false;
				}
				setGuiAlpha (0.8f);
			} else {
				GUI.DrawTexture (new Rect (0, 0, 300, 300), shopPaperBack);
				GUI.Label (new Rect (164, 25, 100, 30), resources.ToString (), "ShopRedLeft");
				// Invisible close button over the paper's corner. It slides the shop away and
				// resumes at the chosen speed.
				if (GUI.Button (new Rect (245, 25, 45, 45), string.Empty, "empty")) {
					iTween.ValueTo (gameObject, iTween.Hash("from", 30, "to", -310, "time", 0.5f, "onUpdate", "UpdateShopPos", "easetype", "easeInOutCubic"));
					SoundManager.playSound (0, 1);
					Time.timeScale = newTimeSpeed;
					gamePause = false;
				}
				// Each buy button is live only above its threshold (over 49, 99, 149 and 299
				// resources), only once the shop is fully open, and only outside the click
				// lockout.
				if (!(resources <= 49)) {
					if (GUI.Button (new Rect (145, 100, 50, 30), costShopItems [0].ToString (), "buttonShop") && shopOpen && canClick ())
						buyWeapon (0);
				} else
					GUI.Label (new Rect (145, 100, 50, 30), costShopItems [0].ToString (), "buttonShopOff");
				// Selling is unavailable in LimitedMoney mode, and the sell price is shown as N/A.
				if ((numShopItems [0] > 0) && (GameManager.opt_gamemode != GameModes.LimitedMoney)) {
					GUI.Label (new Rect (110, 100, 50, 30), string.Format ("x{0}", numShopItems [0]));
					if (GUI.Button (new Rect (220, 100, 50, 30), (costShopItems [0] / 2).ToString (), "buttonShop") && shopOpen && canClick ())
						sellWeapon (0);
				} else if (GameManager.opt_gamemode != GameModes.LimitedMoney)
					GUI.Label (new Rect (220, 100, 50, 30), (costShopItems [0] / 2).ToString (), "buttonShopOff");
				else
					GUI.Label (new Rect (220, 100, 50, 30), "N/A", "buttonShopOff");
				if (!(resources <= 99)) {
					if (GUI.Button (new Rect (145, 150, 50, 30), costShopItems [1].ToString (), "buttonShop") && shopOpen && canClick ())
						buyWeapon (1);
				} else
					GUI.Label (new Rect (145, 150, 50, 30), costShopItems [1].ToString (), "buttonShopOff");
				if ((numShopItems [1] > 0) && (GameManager.opt_gamemode != GameModes.LimitedMoney)) {
					GUI.Label (new Rect (110, 150, 50, 30), string.Format ("x{0}", numShopItems [1]));
					if (GUI.Button (new Rect (220, 150, 50, 30), (costShopItems [1] / 2).ToString (), "buttonShop") && shopOpen && canClick ())
						sellWeapon (1);
				} else if (GameManager.opt_gamemode != GameModes.LimitedMoney)
					GUI.Label (new Rect (220, 150, 50, 30), (costShopItems [1] / 2).ToString (), "buttonShopOff");
				else
					GUI.Label (new Rect (220, 150, 50, 30), "N/A", "buttonShopOff");
				if (!(resources <= 149)) {
					if (GUI.Button (new Rect (145, 195, 50, 30), costShopItems [2].ToString (), "buttonShop") && (shopOpen && canClick ()))
						buyWeapon (2);
				} else
					GUI.Label (new Rect (145, 195, 50, 30), costShopItems [2].ToString (), "buttonShopOff");
				if ((numShopItems [2] > 0) && (GameManager.opt_gamemode != GameModes.LimitedMoney)) {
					GUI.Label (new Rect (110, 195, 50, 30), string.Format ("x{0}", numShopItems [2]));
					if (GUI.Button (new Rect (220, 195, 50, 30), (costShopItems [2] / 2).ToString (), "buttonShop") && (shopOpen && canClick ()))
						sellWeapon (2);
				} else if (GameManager.opt_gamemode != GameModes.LimitedMoney)
					GUI.Label (new Rect (220, 195, 50, 30), (costShopItems [2] / 2).ToString (), "buttonShopOff");
				else
					GUI.Label (new Rect (220, 195, 50, 30), "N/A", "buttonShopOff");
				// The fourth item is offered only when haveMega is set; otherwise a placeholder
				// label is shown.
				if (GameManager.haveMega) {
					if (!(resources <= 299)) {
						if (GUI.Button (new Rect (145, 240, 50, 30), costShopItems [3].ToString (), "buttonShop") && shopOpen && canClick ())
							buyWeapon (3);
					} else
						GUI.Label (new Rect (145, 240, 50, 30), costShopItems [3].ToString (), "buttonShopOff");
					if ((numShopItems [3] > 0) && (GameManager.opt_gamemode != GameModes.LimitedMoney)) {
						GUI.Label (new Rect (110, 240, 50, 30), string.Format ("x{0}", numShopItems [3]));
						if (GUI.Button (new Rect (220, 240, 50, 30), (costShopItems [3] / 2).ToString (), "buttonShop") && shopOpen && canClick ())
							sellWeapon (3);
					} else if (GameManager.opt_gamemode != GameModes.LimitedMoney)
						GUI.Label (new Rect (220, 240, 50, 30), (costShopItems [3] / 2).ToString (), "buttonShopOff");
					else
						GUI.Label (new Rect (220, 240, 50, 30), "N/A", "buttonShopOff");
				} else
					GUI.Label (new Rect (145, 240, 130, 30), "mega pack", "buttonShopOff");
			}
			GUI.EndGroup ();
			setGuiAlpha (alpha);
		} else if ((upgradePosX < (Screen.width + 10)) && !gameOver) {
			setGuiAlpha (0.8f);
			if (Screen.height > 320)
				GUI.BeginGroup (new Rect (upgradePosX, Screen.height / 2 - topDivider, 300, 300));
			else
				GUI.BeginGroup (new Rect (upgradePosX, 30, 300, 300));
			// A launcher whose level equals the number of upgrade costs is fully upgraded and gets
			// only a CONTINUE button.
			if ((upgradeLauncherScript.myLevel) == launcher_UpgradeCosts.Length) {
				GUI.DrawTexture (new Rect (0, 0, 300, 300), upgradePaperBackEmpty);
				GUI.Label (new Rect (10, 50, 260, 200), "This tower is already at it's maximum level!", "buttonUpgradeMessage");
				if (GUI.Button (new Rect (90, 220, 120, 30), "CONTINUE", "buttonShop")) {
					iTween.ValueTo (gameObject, iTween.Hash("from", Screen.width - 330, "to", Screen.width + 10, "time", 0.5f, "onUpdate", "UpdateUpgradePos", "easetype", "easeInOutCubic"));
					SoundManager.playSound (0, 1);
					Time.timeScale = 1;
				}
			} else if (upgradeSell) {
				GUI.DrawTexture (new Rect (0, 0, 300, 300), upgradePaperBackEmpty);
				setGuiAlpha (1);
				// The confirmation appears only when the panel sits exactly at its open x. Levels
				// are 0-based, so myLevel 0 costs launcher_UpgradeCosts[0] and reads "LEVEL 2".
				if ((upgradePosX == (Screen.width - 330)) && (upgradeLauncherScript.myLevel < launcher_UpgradeCosts.Length)) {
					GUI.Label (new Rect (10, 50, 260, 200), string.Format ("Are you sure you want to spend {0} resources to upgrade this tower to LEVEL {1}?", launcher_UpgradeCosts [upgradeLauncherScript.myLevel], upgradeLauncherScript.myLevel + 2), "buttonUpgradeMessage");
					if (GUI.Button (new Rect (50, 230, 50, 50), "YES", "buttonShop")) {
						// After upgrading, the panel slides out and time resumes at 1 rather than
						// at newTimeSpeed.
						upgradeLauncherScript.Upgrade ();
						iTween.ValueTo (gameObject, iTween.Hash("from", Screen.width - 330, "to", Screen.width + 10, "time", 0.5f, "onUpdate", "UpdateUpgradePos", "easetype", "easeInOutCubic"));
						SoundManager.playSound (0, 1);
						Time.timeScale = 1;
					}
					if (GUI.Button (new Rect (200, 230, 50, 50), "NO", "buttonShop")) {
						iTween.ValueTo (gameObject, iTween.Hash("from", Screen.width - 330, "to", Screen.width + 10, "time", 0.5f, "onUpdate", "UpdateUpgradePos", "easetype", "easeInOutCubic"));
						SoundManager.playSound (0, 1);
						Time.timeScale = 1;
					}
				}
				setGuiAlpha (0.8f);
			} else {
				GUI.DrawTexture (new Rect (0, 0, 300, 300), upgradePaperBack);
				GUI.Label (new Rect (235, 258, 100, 30), launcher_UpgradeCosts [upgradeLauncherScript.myLevel].ToString (), "ShopRedLeft");
				// When the next upgrade costs more than the current resources, only an explanation
				// is shown and there is no UPGRADE button.
				if (!((launcher_UpgradeCosts [upgradeLauncherScript.myLevel]) <= resources))
					GUI.Label (new Rect (10, 50, 260, 200), "Sorry, you don't have enough resources to upgrade this tower!\n\nGo destroy more asteroids and come back later!", "buttonUpgradeMessage");else {
					int nextLevel = upgradeLauncherScript.myLevel + 1;
					if (nextLevel == 1)
						GUI.Label (new Rect (10, 70, 260, 150), "Upgrade this tower to LEVEL 2!\n\nNew Ability:\nFaster launch times!", "buttonUpgradeMessage");else if (nextLevel == 2)
						GUI.Label (new Rect (10, 70, 260, 150), "Upgrade this tower to LEVEL 3!\n\nNew Ability:\nNew re-targeting rockets!", "buttonUpgradeMessage");else if (nextLevel == 3)
						GUI.Label (new Rect (10, 70, 260, 160), "Upgrade this tower to LEVEL 4!\n\nNew Ability:\nShoots 2x re-targeting rockets!", "buttonUpgradeMessage");
					// This button only switches to the confirmation view; the resources are spent
					// in Upgrade.
					if (GUI.Button (new Rect (90, 210, 120, 40), "UPGRADE", "buttonShop")) {
						SoundManager.playSound (0, 1);
						upgradeSell = true;
					}
				}
				if (GUI.Button (new Rect (245, 25, 45, 45), string.Empty, "empty")) {
					iTween.ValueTo (gameObject, iTween.Hash("from", Screen.width - 330, "to", Screen.width + 10, "time", 0.5f, "onUpdate", "UpdateUpgradePos", "easetype", "easeInOutCubic"));
					SoundManager.playSound (0, 1);
					Time.timeScale = 1;
				}
			}
			GUI.EndGroup ();
			setGuiAlpha (alpha);
		}
		// The paused label takes priority over any big message, and the big message is hidden once
		// the game is won or lost.
		if (gamePause || shopOpen || upgradeOpen) {
			if (Screen.height > 320)
				GUI.Label (new Rect (Screen.width / 2 - 200, Screen.height / 2 + 113, 400, 40), "Game Paused", "BigMessage");else
				GUI.Label (new Rect (Screen.width / 2 - 200, Screen.height + 50, 400, 40), "Game Paused", "BigMessage");
		} else if (showBigMessage && (!gameWon && !gameOver)) {
			GUI.Label (new Rect (Screen.width / 2 - 200, Screen.height / 2 + 113, 400, 40), bigMessage, "BigMessage");
		}
		if (gameOver) {
			GUI.BeginGroup (new Rect (Screen.width / 2 - 400, Screen.height / 2 - 200, 800, 490));
			GUI.Label (new Rect (0, 20, 800, 30), "GAME OVER", "BigMessage");
			// The score line appears only until the player starts exiting.
			if (!exiting) if (GameManager.lastScore > GameManager.bestScore)
				GUI.Label (new Rect (0, 290, 800, 30), string.Format ("New Best Score {0}", GameManager.lastScore), "BigMessage");
			else
				GUI.Label (new Rect (0, 290, 800, 30), string.Format ("Final Score {0}", GameManager.lastScore), "BigMessage");
			GUI.Label (new Rect (0, 55, 800, 60), string.Format ("You made it to WAVE {0} before\nyour entire population was destroyed!", GameManager.lastWaveNum + 1), "game_heading");
			GUI.Label (new Rect (0, 330, 800, 40), GameManager.scoreMessage, "BigMessage");
			GUI.Label (new Rect (210, 383, 140, 40), "Score Name", "BigMessage");
			// The score name is edited in place and capped at 12 characters.
			GameManager.opt_name = GUI.TextField (new Rect (360, 380, 260, 40), GameManager.opt_name, 12);
			// Save Score is enabled only for a real name, a positive score and no pending status
			// message. SubmitHighScore clears that message when it finishes, which enables the
			// button again.
			GUI.enabled = ((GameManager.opt_name.Length > 0) && (GameManager.opt_name != "Enter Name") && (GameManager.lastScore > 0) && (GameManager.scoreMessage.Length == 0));
			if (GUI.Button (new Rect (180, 440, 190, 50), "Save Score", "MenuButton"))
				StartCoroutine (SubmitHighScore ());
			GUI.enabled = true;
			if (GUI.Button (new Rect (430, 440, 190, 50), "Menu", "MenuButton"))
				StartCoroutine (exitGame ());
			GUI.EndGroup ();
		} else if (gameWon) {
			// Two win layouts: screens taller than 320 px and screens exactly 320 px high. The 320
			// layout offers saving only when the platform binding reports an authenticated player.
			if (Screen.height > 320) {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 400, Screen.height / 2 - 200, 800, 440));
				GUI.Label (new Rect (0, 20, 800, 30), "*** CONGRATULATIONS ***", "BigMessage");
				if (GameManager.lastScore > GameManager.bestScore)
					GUI.Label (new Rect (0, 290, 800, 30), string.Format ("New Best Score {0}", GameManager.lastScore), "BigMessage");else
					GUI.Label (new Rect (0, 290, 800, 30), string.Format ("Final Score {0}", GameManager.lastScore), "BigMessage");
				GUI.Label (new Rect (0, 50, 800, 60), string.Format ("You saved the planet!!\nThe Human race is in your debt!"), "game_heading");
				GUI.Label (new Rect (0, 330, 800, 40), GameManager.scoreMessage, "BigMessage");
				if (UnityEngine.Social.localUser.authenticated) {
					if (GUI.Button (new Rect (180, 390, 190, 50), "Save Score", "MenuButton"))
						StartCoroutine (SubmitHighScore ());
				} else
					GUI.Label (new Rect (180, 395, 190, 50), "No Game Center", "game_heading");
				if (GUI.Button (new Rect (430, 390, 190, 50), "Menu", "MenuButton"))
					StartCoroutine (exitGame ());
				GUI.EndGroup ();
			} else if (Screen.height == 320) {
				GUI.Label (new Rect (0, 20, 480, 30), "*** CONGRATULATIONS ***", "BigMessage");
				if (GameManager.lastScore > GameManager.bestScore)
					GUI.Label (new Rect (0, 80, 480, 30), string.Format ("New Best Score {0}", GameManager.lastScore), "BigMessage");else
					GUI.Label (new Rect (0, 80, 480, 30), string.Format ("Final Score {0}", GameManager.lastScore), "BigMessage");
				GUI.Label (new Rect (0, 40, 480, 30), string.Format ("You saved the planet!!\nThe Human race is in your debt!"), "game_heading");
				GUI.Label (new Rect (0, 240, 480, 30), GameManager.scoreMessage, "BigMessage");
				if (GameCenterBinding.isGameCenterAvailable () && GameCenterBinding.isPlayerAuthenticated ()) {
					if (GUI.Button (new Rect (40, 280, 190, 30), "Save Score", "MenuButton"))
						StartCoroutine (SubmitHighScore ());
				} else
					GUI.Label (new Rect (40, 280, 190, 30), "No Game Center", "game_heading");
				if (GUI.Button (new Rect (250, 280, 190, 30), "Menu", "MenuButton"))
					StartCoroutine (exitGame ());
			}
		} else {
			// Before the first silo of a new game only the placement hint and the crosshair are
			// drawn.
			if (!gameStart && !GameManager.savedGame) {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 480, Screen.height - 90, 960, 104));
				GUI.Label (new Rect (0, 0, 960, 30), "Place your first Missile Silo to begin.", "BigMessage");
				GUI.Label (new Rect (0, 30, 960, 30), "Click on a yellow flag     to spawn your Silo at that location.", "BigMessage");
				GUI.DrawTexture (new Rect (380, 30, 30, 30), Icons [0]);
				GUI.EndGroup ();
				GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [0]);
				return;
			}
			// The shop button sits on the planet's screen position with y flipped into GUI space.
			// It is shown only in normal waves with both panels hidden and is disabled while help
			// is up.
			if (!gamePause && !challengeMode && upgradePosX > Screen.width && shopPosX < -300) {
				GUI.enabled = !helpPause;
				if (Screen.height > 320) {
					if (GUI.Button (new Rect (menuScreenPos.x - 15, Screen.height - (menuScreenPos.y + 15), 30, 30), string.Empty, "buttonShopIcon")) {
						// The first press shows the shop help instead. shopAvailable makes
						// dismissing that help open the shop.
						if (GameManager.firstShop) {
							SoundManager.playSound (0, 1);
							StartCoroutine (showHelp ("shop"));
							shopAvailable = true;
						} else {
							iTween.ValueTo (gameObject, iTween.Hash("from", -310, "to", 30, "time", 0.5f, "onUpdate", "UpdateShopPos", "onComplete", "DropShopTimeScale", "easetype", "easeInOutCubic"));
							SoundManager.playSound (0, 1);
						}
					}
				} else {
					if (GUI.Button (new Rect (menuScreenPos.x - 13, Screen.height - (menuScreenPos.y + 13), 26, 26), string.Empty, "buttonShopIcon")) {
						if (GameManager.firstShop) {
							SoundManager.playSound (0, 1);
							StartCoroutine (showHelp ("shop"));
							shopAvailable = true;
						} else {
							iTween.ValueTo (gameObject, iTween.Hash("from", -310, "to", 30, "time", 0.5f, "onUpdate", "UpdateShopPos", "onComplete", "DropShopTimeScale", "easetype", "easeInOutCubic"));
							SoundManager.playSound (0, 1);
						}
					}
				}
				GUI.enabled = true;
			}
			// The HUD has three layouts chosen by exact screen height: 320, 640, and everything
			// else. Each shows population, resources, score, the wave bar and the armed weapon.
			if (Screen.height == 320) {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 130, topY - 10, 260, 30));
				GUI.DrawTexture (new Rect (4, 0, 20, 20), Icons [5]);
				// Values are clamped and zero-padded for display only, so a resource count of 42
				// shows as 0042.
				GUI.Label (new Rect (24, 0, 100, 30), string.Format ("{0:0000000}", Mathf.Clamp (population, 0, 2000000)), "game_heading_left");
				GUI.DrawTexture (new Rect (103, 0, 20, 20), Icons [6]);
				GUI.Label (new Rect (125, 0, 80, 30), string.Format ("{0:0000}", Mathf.Clamp (resources, 0, 9999)), "game_heading_left");
				GUI.DrawTexture (new Rect (173, 0, 20, 20), Icons [7]);
				GUI.Label (new Rect (195, 0, 100, 30), string.Format ("{0:000000}", GameManager.lastScore), "game_heading_left");
				GUI.EndGroup ();
				if (!challengeMode && (shopPosX < 0) && upgradePosX > Screen.width) {
					setGuiAlpha (0.6f);
					GUI.BeginGroup (new Rect (Screen.width / 2 - 130, topY + 20, 260, 20));
					GUI.DrawTexture (new Rect (0, 0, 260, 26), wave_Frame);
					// The bar's middle is scaled by the remaining fraction: 0.5 on the 320 layout
					// gives a 120 px middle, with the right cap placed at 130.
					if (!(num_asteroids_percentage <= 0)) {
						setGuiAlpha (0.4f);
						GUI.DrawTexture (new Rect (0, 0, 10, 20), wave_Left);
						GUI.DrawTexture (new Rect (10, 0, 240 * num_asteroids_percentage, 20), wave_Mid);
						GUI.DrawTexture (new Rect (10 + 240 * num_asteroids_percentage, 0, 10, 20), wave_Right);
					}
					GUI.EndGroup ();
					setGuiAlpha (1);
					GUI.Label (new Rect (0, topY + 13, Screen.width, 32), string.Format ("Wave {0}/30", wave), "game_heading");
				}
				if (nukeArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 120, topY + 45, 20, 20), Icons [9]);
					GUI.Label (new Rect (Screen.width / 2 - 95, topY + 42, 90, 30), "Disruptor Cannon Armed", "game_heading_left");
				} else if (laserArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 100, topY + 45, 20, 20), Icons [11]);
					GUI.Label (new Rect (Screen.width / 2 - 75, topY + 42, 90, 30), "Laser Spike Armed", "game_heading_left");
				}
			} else if (Screen.height == 640) {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 200, topY, 400, 30));
				GUI.DrawTexture (new Rect (0, 0, 30, 30), Icons [5]);
				GUI.Label (new Rect (30, 4, 100, 30), string.Format ("{0:0000000}", Mathf.Clamp (population, 0, 2000000)), "game_heading_left");
				GUI.DrawTexture (new Rect (157, 0, 30, 30), Icons [6]);
				GUI.Label (new Rect (189, 4, 100, 30), string.Format ("{0:0000}", Mathf.Clamp (resources, 0, 9999)), "game_heading_left");
				GUI.DrawTexture (new Rect (266, 0, 30, 30), Icons [7]);
				GUI.Label (new Rect (298, 4, 100, 30), string.Format ("{0:000000}", GameManager.lastScore), "game_heading_left");
				GUI.EndGroup ();
				if (!challengeMode) {
					setGuiAlpha (0.6f);
					GUI.BeginGroup (new Rect (Screen.width / 2 - 200, topY + 35, 400, 30));
					GUI.DrawTexture (new Rect (0, 0, 400, 30), wave_Frame);
					if (!(num_asteroids_percentage <= 0)) {
						setGuiAlpha (0.4f);
						GUI.DrawTexture (new Rect (0, 0, 15, 30), wave_Left);
						GUI.DrawTexture (new Rect (15, 0, 370 * num_asteroids_percentage, 30), wave_Mid);
						GUI.DrawTexture (new Rect (15 + 370 * num_asteroids_percentage, 0, 15, 30), wave_Right);
					}
					GUI.EndGroup ();
					setGuiAlpha (1);
					GUI.Label (new Rect (0, topY + 36, Screen.width, 32), string.Format ("Wave {0}/30", wave), "game_heading");
				}
				if (nukeArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 200, topY + 70, 30, 30), Icons [9]);
					GUI.Label (new Rect (Screen.width / 2 - 165, topY + 72, 90, 30), "Disruptor Cannon Armed", "game_heading_left");
				} else if (laserArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 155, topY + 70, 30, 30), Icons [11]);
					GUI.Label (new Rect (Screen.width / 2 - 120, topY + 72, 90, 30), "Laser Spike Armed", "game_heading_left");
				}
			} else {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 180, topY, 360, 30));
				GUI.DrawTexture (new Rect (5, 0, 30, 30), Icons [5]);
				GUI.Label (new Rect (38, 4, 100, 30), string.Format ("{0:0000000}", Mathf.Clamp (population, 0, 2000000)), "game_heading_left");
				GUI.DrawTexture (new Rect (140, 0, 30, 30), Icons [6]);
				GUI.Label (new Rect (173, 4, 100, 30), string.Format ("{0:0000}", Mathf.Clamp (resources, 0, 9999)), "game_heading_left");
				GUI.DrawTexture (new Rect (240, 0, 30, 30), Icons [7]);
				GUI.Label (new Rect (273, 4, 100, 30), string.Format ("{0:000000}", GameManager.lastScore), "game_heading_left");
				GUI.EndGroup ();
				if (!challengeMode) {
					setGuiAlpha (0.6f);
					GUI.BeginGroup (new Rect (Screen.width / 2 - 193, topY + 35, 386, 26));
					GUI.DrawTexture (new Rect (0, 0, 386, 26), wave_Frame);
					if (!(num_asteroids_percentage <= 0)) {
						setGuiAlpha (0.4f);
						GUI.DrawTexture (new Rect (0, 0, 15, 26), wave_Left);
						GUI.DrawTexture (new Rect (15, 0, 356 * num_asteroids_percentage, 26), wave_Mid);
						GUI.DrawTexture (new Rect (15 + 356 * num_asteroids_percentage, 0, 15, 26), wave_Right);
					}
					GUI.EndGroup ();
					setGuiAlpha (1);
					GUI.Label (new Rect (0, topY + 34, Screen.width, 32), string.Format ("Wave {0}/30", wave), "game_heading");
				}
				if (nukeArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 175, topY + 70, 30, 30), Icons [9]);
					GUI.Label (new Rect (Screen.width / 2 - 140, topY + 72, 90, 30), "Disruptor Cannon Armed", "game_heading_left");
				} else if (laserArmed) {
					GUI.DrawTexture (new Rect (Screen.width / 2 - 140, topY + 70, 30, 30), Icons [11]);
					GUI.Label (new Rect (Screen.width / 2 - 100, topY + 72, 90, 30), "Laser Spike Armed", "game_heading_left");
				}
			}
			// Speed, sound and save-and-exit buttons appear only while the shop or upgrade panel
			// is out, outside challenges.
			if (!challengeMode) if (Screen.height == 640) {
				if ((shopPosX > 0) || (upgradePosX < (Screen.width))) {
					if (GUI.Button (new Rect (Screen.width / 2 - 190, topY + 85, 120, 60), string.Format ("speed x{0}", (int)newTimeSpeed), "buttonShop")) {
						SoundManager.playSound (0, 1);
						// Toggles between 1 and 2. The new speed takes effect when the shop
						// closes, and wasFast carries it into the next wave.
						if (newTimeSpeed == 1) {
							newTimeSpeed = 2;
							wasFast = true;
						} else {
							newTimeSpeed = 1;
							wasFast = false;
						}
					}
					if (GameManager.opt_sound != 0) {
						if (GUI.Button (new Rect (Screen.width / 2 - 60, topY + 85, 120, 60), "sound on", "buttonShop")) {
							AudioListener.volume = 0;
							GameManager.opt_sound = 0;
							GameManager.inst.saveSettings ();
						}
					} else {
						if (GUI.Button (new Rect (Screen.width / 2 - 60, topY + 85, 120, 60), "sound off", "buttonShop")) {
							AudioListener.volume = 1;
							GameManager.opt_sound = 1;
							GameManager.inst.saveSettings ();
						}
					}
					// The time scale is reset to 1 because the shop had paused it. quiting then
					// stops Update and switches OnGUI to the loading text.
					if (GUI.Button (new Rect (Screen.width / 2 + 80, topY + 85, 120, 60), "save & exit", "buttonShop")) {
						SoundManager.playSound (0, 1);
						Time.timeScale = 1;
						quiting = true;
						StartCoroutine (saveGameAndExit (true));
					}
				}
			} else if (Screen.height == 320) {
				if (shopPosX > 0) {
					if (GUI.Button (new Rect (Screen.width - 140, Screen.height - 120, 120, 30), string.Format ("speed x{0}", (int)newTimeSpeed), "buttonShop")) {
						SoundManager.playSound (0, 1);
						if (newTimeSpeed == 1) {
							newTimeSpeed = 2;
							wasFast = true;
						} else {
							newTimeSpeed = 1;
							wasFast = false;
						}
					}
					if (GameManager.opt_sound != 0) {
						if (GUI.Button (new Rect (Screen.width - 140, Screen.height - 80, 120, 30), "sound on", "buttonShop")) {
							AudioListener.volume = 0;
							GameManager.opt_sound = 0;
							GameManager.inst.saveSettings ();
						}
					} else {
						if (GUI.Button (new Rect (Screen.width - 140, Screen.height - 80, 120, 30), "sound off", "buttonShop")) {
							AudioListener.volume = 1;
							GameManager.opt_sound = 1;
							GameManager.inst.saveSettings ();
						}
					}
					if (GUI.Button (new Rect (Screen.width - 140, Screen.height - 40, 120, 30), "save & exit", "buttonShop")) {
						SoundManager.playSound (0, 1);
						Time.timeScale = 1;
						quiting = true;
						StartCoroutine (saveGameAndExit (true));
					}
				} else if (upgradePosX < Screen.width) {
					if (GUI.Button (new Rect (20, Screen.height - 120, 120, 30), string.Format ("speed x{0}", (int)newTimeSpeed), "buttonShop")) {
						SoundManager.playSound (0, 1);
						if (newTimeSpeed == 1) {
							newTimeSpeed = 2;
							wasFast = true;
						} else {
							newTimeSpeed = 1;
							wasFast = false;
						}
					}
					if (GameManager.opt_sound != 0) {
						if (GUI.Button (new Rect (20, Screen.height - 80, 120, 30), "sound on", "buttonShop")) {
							AudioListener.volume = 0;
							GameManager.opt_sound = 0;
							GameManager.inst.saveSettings ();
						}
					} else {
						if (GUI.Button (new Rect (20, Screen.height - 80, 120, 30), "sound off", "buttonShop")) {
							AudioListener.volume = 1;
							GameManager.opt_sound = 1;
							GameManager.inst.saveSettings ();
						}
					}
					if (GUI.Button (new Rect (20, Screen.height - 40, 120, 30), "save & exit", "buttonShop")) {
						SoundManager.playSound (0, 1);
						Time.timeScale = 1;
						quiting = true;
						StartCoroutine (saveGameAndExit (true));
					}
				}
			} else if ((shopPosX > 0) || (upgradePosX < (Screen.width))) {
				if (GUI.Button (new Rect (Screen.width / 2 - 190, topY + 65, 120, 40), string.Format ("speed x{0}", (int)newTimeSpeed), "buttonShop")) {
					SoundManager.playSound (0, 1);
					if (newTimeSpeed == 1) {
						newTimeSpeed = 2;
						wasFast = true;
					} else {
						newTimeSpeed = 1;
						wasFast = false;
					}
				}
				if (GameManager.opt_sound != 0) {
					if (GUI.Button (new Rect (Screen.width / 2 - 60, topY + 65, 120, 40), "sound on", "buttonShop")) {
						AudioListener.volume = 0;
						GameManager.opt_sound = 0;
						GameManager.inst.saveSettings ();
					}
				} else
				{
					if (GUI.Button (new Rect (Screen.width / 2 - 60, topY + 65, 120, 40), "sound off", "buttonShop")) {
						AudioListener.volume = 1;
						GameManager.opt_sound = 1;
						GameManager.inst.saveSettings ();
					}
				}
				if (GUI.Button (new Rect (Screen.width / 2 + 70, topY + 65, 120, 40), "save & exit", "buttonShop")) {
					SoundManager.playSound (0, 1);
					Time.timeScale = 1;
					quiting = true;
					StartCoroutine (saveGameAndExit (true));
				}
			}
			// The help image is also a button. A click after the lockout dismisses it and, if the
			// shop's first-time help was showing, slides the shop open.
			if (helpPause) {
				GUI.DrawTexture (helpPosition, helpImage);
				if (GUI.Button (helpPosition, string.Empty, "empty") && canClick ()) {
					SoundManager.playSound (0, 1);
					helpPause = false;
					if (shopAvailable) {
						shopAvailable = false;
						iTween.ValueTo (gameObject, iTween.Hash("from", -310, "to", 30, "time", 0.5f, "onUpdate", "UpdateShopPos", "onComplete", "DropShopTimeScale", "easetype", "easeInOutCubic"));
					}
				}
			}
		}
		// Crosshair priority: cannot fire, then nuke armed, then laser armed, then the normal
		// crosshair.
		if (!canFireTower)
			GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [3]);else if (nukeArmed)
			GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [1]);else if (laserArmed)
			GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [2]);else	GUI.DrawTexture (new Rect (Input.mousePosition.x - 16, Screen.height - Input.mousePosition.y - 16, 32, 32), crosshairs [0]);
	}

	public virtual IEnumerator pauseGame ()
	{
		// The pause flag is set at once, but time and sound stop only after 0.5 s of scaled time.
		gamePause = true;
		yield return new WaitForSeconds(0.5f);
		Time.timeScale = 0;
		SoundManager.setMasterVolume (0);
	}

	public virtual void OnApplicationPause (bool pause)
	{
		// Saves whenever the app is paused after play has started.
		if (pause) {
			if (gameStart) {
				saveGameState ();
			}
		}
	}

	public virtual void OnApplicationQuit ()
	{
		// Saves on quit only during an unfinished game in the "_Level" scene that has started,
		// reached a wave and scored.
		if (Application.loadedLevelName == "_Level") if (gameStart) if (wave > 0) if (GameManager.lastScore > 0)
						if (!gameWon)
					if (!gameOver)
				StartCoroutine (saveGameAndExit (false));
	}

	public virtual IEnumerator saveGameAndExit (bool title)
	{
		music.StartCoroutine (music.mainVolumeDown ());
		GameManager.inst.music.StartCoroutine (GameManager.inst.music.mainVolumeUp ());
		textLoading = "Saving Game State...";
		showLoading = true;
		// saveGameState runs synchronously when called here. Yielding its bool only delays the
		// coroutine by a frame.
		yield return saveGameState ();
		if (title) {
			yield return false;
			textLoading = "Loading...";
			// Clearing the score and wave keeps the saved run's numbers out of the title scene's
			// last-game data.
			GameManager.lastScore = 0;
			GameManager.lastWaveNum = 0;
			Application.LoadLevel ("_Title");
		}
		yield break;
	}

	public virtual void AddPickup (string pickup, Vector3 location)
	{
		SoundManager.playSound (2, 0.55f);
		// Each pickup fills the first empty slot with its icon and raises the matching item count.
		// The icon then flies from the pickup location to its slot over 1 s. When every slot is
		// full nothing is added.
		if (pickup == "UFO") {
			for (int i = 0; i < shieldIcon.Length; i++)
				if (!shieldIcon [i]) {
					shieldIcon [i] = (Transform)Instantiate (nukeIconPrefab, location, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [0] = numShopItems [0] + 1;
					iTween.MoveTo (shieldIcon [i].gameObject, iTween.Hash("position", shieldIconPos [i].position, "time", 1f, "easetype", "easeOutCubic"));
					i = 1000;
				}
		} else if (pickup == "Satellite") {
			for (int i = 0; i < shieldIcon.Length; i++)
				if (!shieldIcon [i]) {
					shieldIcon [i] = (Transform)Instantiate (shieldIconPrefab, location, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [1] = numShopItems [1] + 1;
					iTween.MoveTo (shieldIcon [i].gameObject, iTween.Hash("position", shieldIconPos [i].position, "time", 1f, "easetype", "easeOutCubic"));
					i = 1000;
				}
		} else if (pickup == "Shuttle") {
			for (int i = 0; i < shieldIcon.Length; i++)
				if (!shieldIcon [i]) {
					shieldIcon [i] = (Transform)Instantiate (laserIconPrefab, location, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [2] = numShopItems [2] + 1;
					iTween.MoveTo (shieldIcon [i].gameObject, iTween.Hash("position", shieldIconPos [i].position, "time", 1f, "easetype", "easeOutCubic"));
					i = 1000;
				}
		}
		// Another craft is scheduled whether or not an icon could be stored.
		StartCoroutine (setupSpecialItem (true));
	}

	public virtual void getInputMouse ()
	{
		// Clicks are ignored while either panel is not fully hidden.
		if (shopPosX > -310)
			return;
		if (upgradePosX < (Screen.width + 10))
			return;
			if (Input.GetMouseButtonDown(0))
			doStuff (Input.mousePosition);
	}

	public virtual void doStuff (Vector2 touchPos)
	{
		// The click ray's origin is dropped onto the y = 0 play plane and used as the centre of a
		// radius-3 overlap test with the current selector mask. Only the first collider found is
		// acted on.
		rayy = myCam.ScreenPointToRay (new Vector3 (touchPos.x, touchPos.y, 0));
		Vector3 origin = rayy.origin;
		origin.y = 0;
		rayy.origin = origin;
		colls = Physics.OverlapSphere (rayy.origin, 3, selectorMask.value);
		if (colls.Length > 0) {
			DragStart = Vector3.zero;
			amMoving = false;
			// Asteroids and pickups are fired at, hotspots get a MouseClick message, and weapon
			// icons are used up.
			if (colls [0].CompareTag ("Asteroid"))
				fireAtTarget (colls [0].transform); else if (colls [0].CompareTag ("Pickup"))
				fireAtTarget (colls [0].transform); else if (colls [0].CompareTag ("HotSpot"))
				colls [0].SendMessage ("MouseClick"); else if (colls [0].CompareTag ("ShieldIcon")) {
				// Using a shield turns it on and resets it with 6, then removes the icon through
				// its slot-index name.
				shield.active = true;
				SoundManager.playSound (3, 0.95f);
				Destroy (shieldIcon [UnityBuiltins.parseInt (colls [0].name)].gameObject);
				numShopItems [1] = numShopItems [1] - 1;
				shield.SendMessage ("Reset", 6f);
			} else if (colls [0].CompareTag ("NukeIcon"))
				if (!nukeArmed && !laserArmed) {
				SoundManager.playSound (4, 0.95f);
				Destroy (shieldIcon [UnityBuiltins.parseInt (colls [0].name)].gameObject);
				nukeArmed = true;
				numShopItems [0] = numShopItems [0] - 1;
			} else
				SoundManager.playSound (10, 1); else if (colls [0].CompareTag ("LaserIcon"))
				if (!nukeArmed && !laserArmed) {
				SoundManager.playSound (11, 0.95f);
				Destroy (shieldIcon [UnityBuiltins.parseInt (colls [0].name)].gameObject);
				laserArmed = true;
				numShopItems [2] = numShopItems [2] - 1;
			} else
				SoundManager.playSound (10, 1); else if (colls [0].CompareTag ("UberIcon")) {
				SoundManager.playSound (12, 0.95f);
				Destroy (shieldIcon [UnityBuiltins.parseInt (colls [0].name)].gameObject);
				Instantiate (uberWeapon, Vector3.zero, Quaternion.identity);
				numShopItems [3] = numShopItems [3] - 1;
			}
			return;
		} else {
			// If nothing was hit, a wider radius-5 test over hotspots alone gives flag clicks more
			// room.
			colls = Physics.OverlapSphere (rayy.origin, 5, selectorMaskHotSpots.value);
			if (colls.Length > 0) {
				DragStart = Vector3.zero;
				amMoving = false;
				if (colls [0].CompareTag ("HotSpot"))
					colls [0].SendMessage ("MouseClick");
			}
		}
	}

	public virtual void loadGameState ()
	{
		if (UnityEngine.PlayerPrefs.HasKey ("saveState")) {
			// Field layout: 0 version (not read), 1 population, 2 seconds to next growth, 3
			// resources, 4 wave, 5 game time, 6 pads, 7 to 11 counters, 12 and 13 spawn timing, 14
			// shield scale, 15 special countdown, 16 shield on, 17 score, 18 and 19 this wave's
			// budgets, 20 to 24 icon tags, 25 unused, 26 to 39 statistics, 40 challenge index, 41
			// mode.
			string[] spl = UnityEngine.PlayerPrefs.GetString ("saveState").Split ("|"[0]);
			population = UnityBuiltins.parseInt (spl [1]);
			nextPopulation = Time.time + UnityBuiltins.parseFloat (spl [2]);
			resources = UnityBuiltins.parseFloat (spl [3]);
			wave = UnityBuiltins.parseInt (spl [4]);
			gameTime = UnityBuiltins.parseFloat (spl [5]);
			launchPads = UnityBuiltins.parseInt (spl [6]);
			num_asteroids = UnityBuiltins.parseInt (spl [7]);
			num_asteroids_countdown = UnityBuiltins.parseInt (spl [8]);
			num_asteroids_to_kill = UnityBuiltins.parseInt (spl [9]);
			num_hits = UnityBuiltins.parseInt (spl [10]);
			num_launchers = UnityBuiltins.parseInt (spl [11]);
			asteroidCountdown = UnityBuiltins.parseFloat (spl [12]);
			asteroidTimeStep = UnityBuiltins.parseFloat (spl [13]);
			specialItemCountdown = UnityBuiltins.parseFloat (spl [15]);
			shield.active = spl [16] == "1";
			// The shield's saved x scale is passed to Reset only when the shield was active.
			if (shield.active)
				shield.SendMessage ("Reset", UnityBuiltins.parseFloat (spl [14]));
			GameManager.lastScore = UnityBuiltins.parseInt (spl [17]);
			// Only the current wave's budgets were saved; other waves keep their values from the
			// inspector.
			wave_Specials [wave - 1] = UnityBuiltins.parseInt (spl [18]);
			wave_ResourceCap [wave - 1] = UnityBuiltins.parseFloat (spl [19]);
			num_asteroids_percentage = (float)num_asteroids_to_kill / wave_Asteroids [wave - 1];
			// Icon slots are rebuilt from their saved tags, and item counts are raised from the
			// same data. A "null" tag leaves the slot empty.
			for (int i = 0; i < shieldIconPos.Length; i++) {
				string iconTag = spl [20 + i];
				if (iconTag == "ShieldIcon") {
					shieldIcon [i] = (Transform)Instantiate (shieldIconPrefab, shieldIconPos [i].position, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [1] = numShopItems [1] + 1;
				} else if (iconTag == "NukeIcon") {
					shieldIcon [i] = (Transform)Instantiate (nukeIconPrefab, shieldIconPos [i].position, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [0] = numShopItems [0] + 1;
				} else if (iconTag == "LaserIcon") {
					shieldIcon [i] = (Transform)Instantiate (laserIconPrefab, shieldIconPos [i].position, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [2] = numShopItems [2] + 1;
				}
                  else if   (iconTag == "UberIcon") {
					shieldIcon [i] = (Transform)Instantiate (uberIconPrefab, shieldIconPos [i].position, Quaternion.identity);
					shieldIcon [i].name = i.ToString ();
					numShopItems [3] = numShopItems [3] + 1;
				}
			}
			GameManager.lastAsteroids = UnityBuiltins.parseInt (spl [26]);
			GameManager.totalAsteroids = UnityBuiltins.parseInt (spl [27]);
			GameManager.lastHits = UnityBuiltins.parseInt (spl [28]);
			GameManager.totalHits = UnityBuiltins.parseInt (spl [29]);
			GameManager.lastSatellites = UnityBuiltins.parseInt (spl [30]);
			GameManager.totalSatellites = UnityBuiltins.parseInt (spl [31]);
			GameManager.lastShuttles = UnityBuiltins.parseInt (spl [32]);
			GameManager.totalShuttles = UnityBuiltins.parseInt (spl [33]);
			GameManager.lastUFOs = UnityBuiltins.parseInt (spl [34]);
			GameManager.totalUFOs = UnityBuiltins.parseInt (spl [35]);
			GameManager.lastShots = UnityBuiltins.parseInt (spl [36]);
			GameManager.totalShots = UnityBuiltins.parseInt (spl [37]);
			GameManager.lastTime = UnityBuiltins.parseFloat (spl [38]);
			GameManager.totalTime = UnityBuiltins.parseFloat (spl [39]);
			challengeModeNum = UnityBuiltins.parseInt (spl [40]);
			GameManager.opt_gamemode = (GameModes)UnityBuiltins.parseInt (spl [41]);
			// Set before Awake sizes the launcher arrays, so a LimitedTowers save restores with 4
			// hotspots.
			if (GameManager.opt_gamemode == GameModes.LimitedTowers)
				launchPadSpots = 4;
		}
	}

	public virtual bool saveGameState ()
	{
		if (gameOver || gameWon)
			return false; // no save if end of game
		string record = string.Empty;
		Transform craft = null;
		// Old data is deleted first. Sections written only when non-empty, and crafts that no
		// longer exist, are therefore absent afterward, and the HasKey checks in Start skip them.
		GameManager.inst.deleteSavedGameData ();
		// Each chunk ends with '|' so the four parts join into one field list. The population
		// timer is stored as seconds remaining rather than as an absolute time.
		record = string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|", GameManager.version, population, nextPopulation - Time.time, resources, wave, gameTime, launchPads, num_asteroids, num_asteroids_countdown, num_asteroids_to_kill);
		record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|", num_hits, num_launchers, asteroidCountdown, asteroidTimeStep, shield.transform.localScale.x, specialItemCountdown, !shield.active ? 0 : 1, GameManager.lastScore, wave_Specials [wave - 1], wave_ResourceCap [wave - 1]);
		record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|", !(shieldIcon [0] != null) ? "null" : shieldIcon [0].tag, !(shieldIcon [1] != null) ? "null" : shieldIcon [1].tag, !(shieldIcon [2] != null) ? "null" : shieldIcon [2].tag, !(shieldIcon [3] != null) ? "null" : shieldIcon [3].tag, !(shieldIcon [4] != null) ? "null" : shieldIcon [4].tag, 0);
		record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}", GameManager.lastAsteroids, GameManager.totalAsteroids, GameManager.lastHits, GameManager.totalHits, GameManager.lastSatellites, GameManager.totalSatellites, GameManager.lastShuttles, GameManager.totalShuttles, GameManager.lastUFOs, GameManager.totalUFOs, GameManager.lastShots, GameManager.totalShots, GameManager.lastTime, GameManager.totalTime, challengeModeNum, (int)GameManager.opt_gamemode);
		UnityEngine.PlayerPrefs.SetString ("saveState", record);
		record = string.Empty;
		// Launcher records carry their slot, but Start places them by record order.
		for (int i = 0; i < launchers.Length; i++)
			if (launchers [i])
				record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}=", i, launchers [i].transform.name, launchers [i].transform.localPosition.x, launchers [i].transform.localPosition.z, launchers [i].transform.localEulerAngles.y, launchers [i].launchCountdown, !launchers [i].canLaunch ? 0 : 1, launchers [i].myHSArrayNum, launchers [i].myLevel);
		if (record.Length > 0)
			UnityEngine.PlayerPrefs.SetString ("saveStateLaunchers", record);
		record = string.Empty;
		// Hotspot records are written for every entry, so every launcherHS slot must exist.
		for (int i = 0; i < launcherHS.Length; i++)
			record += string.Format ("{0}|{1}|{2}=", i, !launcherHS [i].amUsed ? 0 : 1, !launcherHS [i].myRubble.active ? 0 : 1);
		if (record.Length > 0)
			UnityEngine.PlayerPrefs.SetString ("saveStateLauncherHS", record);
		record = string.Empty;
		for (int i = 0; i < asteroids.Count; i++)
			if (asteroids [i]) {
				ast_temp = asteroids [i];
				// The asteroid's name is saved so that rocket and laser targets can be matched by
				// name on load.
				record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}|{6}=", ast_temp.transform.position.x, ast_temp.transform.position.z, ast_temp.myImage.transform.eulerAngles.y, ast_temp.transform.name, ast_temp.size, ast_temp.meshNum, ast_temp.mySpeed);
			}
		if (record.Length > 0)
			UnityEngine.PlayerPrefs.SetString ("saveStateAsteroids", record);
		record = string.Empty;
		string targetName = null;
		for (int i = 0; i < rockets.Count; i++)
			if (rockets [i]) {
				rocket_temp = rockets [i];
				// Projectiles without a target save the text "null"; GameObject.Find is expected
				// to return nothing for it on load.
				if (rocket_temp.myTarget)
					targetName = rocket_temp.myTarget.name; else
					targetName = "null";
				record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}=", rocket_temp.transform.position.x, rocket_temp.transform.position.z, rocket_temp.transform.eulerAngles.y, targetName, rocket_temp.transform.localScale.x, rocket_temp.myType);
			}
		if (record.Length > 0)
			UnityEngine.PlayerPrefs.SetString ("saveStateRockets", record);
		record = string.Empty;
		for (int i = 0; i < lasers.Count; i++)
			if (lasers [i]) {
				laser_temp = lasers [i];
				if (laser_temp.myTarget)
					targetName = laser_temp.myTarget.name; else
					targetName = "null";
				record += string.Format ("{0}|{1}|{2}|{3}|{4}|{5}=", laser_temp.transform.position.x, laser_temp.transform.position.z, laser_temp.transform.eulerAngles.y, targetName, laser_temp.transform.localScale.x, laser_temp.myLasers [0].transform.localScale.z);
			}
		if (record.Length > 0)
			UnityEngine.PlayerPrefs.SetString ("saveStateLasers", record);
		// Each craft saves its root's yaw, then, if the named child exists, the child's local x, z
		// and yaw. Without a child only the yaw is written.
		if (GameObject.Find ("SatelliteRoot")) {
			record = string.Empty;
			craft = GameObject.Find ("SatelliteRoot").transform;
			record += string.Format ("{0}|", craft.eulerAngles.y);
			craft = craft.Find ("Satellite");
			if (craft)
				record += string.Format ("{0}|{1}|{2}", craft.localPosition.x, craft.localPosition.z, craft.localEulerAngles.y);
			UnityEngine.PlayerPrefs.SetString ("saveStateSatellite", record);
		}
		if (GameObject.Find ("UFORoot")) {
			record = string.Empty;
			craft = GameObject.Find ("UFORoot").transform;
			record += string.Format ("{0}|", craft.eulerAngles.y);
			craft = craft.Find ("UFO");
			if (craft)
				record += string.Format ("{0}|{1}|{2}", craft.localPosition.x, craft.localPosition.z, craft.localEulerAngles.y);
			UnityEngine.PlayerPrefs.SetString ("saveStateUFO", record);
		}
		if (GameObject.Find ("ShuttleRoot")) {
			record = string.Empty;
			craft = GameObject.Find ("ShuttleRoot").transform;
			record += string.Format ("{0}|", craft.eulerAngles.y);
			craft = craft.Find ("Shuttle");
			if (craft)
				record += string.Format ("{0}|{1}|{2}", craft.localPosition.x, craft.localPosition.z, craft.localEulerAngles.y);
			UnityEngine.PlayerPrefs.SetString ("saveStateShuttle", record);
		}
		return true;
	}

	public virtual IEnumerator SubmitHighScore ()
	{
		// The name is stored before posting so it persists for later games.
		UnityEngine.PlayerPrefs.SetString ("opt_name", GameManager.opt_name);
		GameManager.scoreMessage = "Saving score, please wait...";
		Debug.Log (GameManager.scoreMessage);
		string highscore_url = "http://scores.example/dg_app/postscore_vg.php";
		// The request is abandoned after 10 s of scaled time or on completion, whichever comes
		// first.
		float timer = 10f;
		WWWForm form = new WWWForm ();
		form.AddField ("score", GameManager.lastScore);
		form.AddField ("asteroids", GameManager.lastAsteroids);
		form.AddField ("ufos", GameManager.lastUFOs);
		form.AddField ("satellites", GameManager.lastSatellites);
		form.AddField ("shuttles", GameManager.lastShuttles);
		form.AddField ("time", (int)GameManager.lastTime);
		form.AddField ("waves", GameManager.lastWaveNum);
		form.AddField ("name", GameManager.opt_name);
		form.AddField ("userid", GameManager.userid);
		form.AddField ("mode", ((int)GameManager.opt_gamemode).ToString ());
		Debug.Log ("Posting score");
		WWW www = new WWW (highscore_url, form);
		while (!(timer <= 0) && !www.isDone) {
			yield return null;
			timer -= Time.deltaTime;
			Debug.Log ("Timer: " + timer);
		}
		// Only a finished request whose body is exactly "ok" counts as success. Success shows a
		// message for 2 s and exits to the title; anything else shows an error for 2 s.
		if (!www.isDone || www.text != "ok") {
			GameManager.scoreMessage = "Error saving score!";
			yield return new WaitForSeconds(2);
		} else if (www.isDone) {
			MonoBehaviour.print (www.text);
			if (www.text == "ok") {
				GameManager.scoreMessage = "Score saved successfully";
				yield return new WaitForSeconds(2);
				StartCoroutine (exitGame ());
			}
		}
		// Clearing the message enables the Save Score button again after a failure.
		GameManager.scoreMessage = string.Empty;
		www = null;
		yield break;
	}

	public virtual void Main ()
	{
	}
}
