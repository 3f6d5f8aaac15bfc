/*
 * Runs the main menu scene. Awake sets audio, layout sizes and the list of allowed screen
 * resolutions, and starts the best-score request. Start fades the splash and formats play times.
 * OnGUI draws whichever page the show* flags select, and buttons call goPage, which fades the
 * shared alpha out, switches the flags and fades back in while canClick blocks input. Score pages
 * fill scoreList and the best-score text from HTTP coroutines that post to a scores server. Update
 * spawns and ticks background asteroids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Menu : MonoBehaviour
{
	//interface
	private bool canClick = true;
	/// <summary>
	/// At most one of these page flags is true after goPage runs. When all are false, OnGUI draws
	/// the main menu; when only showStats is set, the final else branch draws the stats page.
	/// </summary>
	private bool showStats;
	private bool showScores;
	private bool showOptions;
	private bool showPurchase;
	private bool showGameModes;
	private bool clearStats;
	/// <summary>
	/// Vertical layout cursor that each OnGUI page resets and advances as it draws rows. Its value
	/// from one frame is never read by the next.
	/// </summary>
	private int y;
	private int x;
	/// <summary>
	/// Row spacing in pixels for the score and stats lists.
	/// </summary>
	private int yy = 25;
	/// <summary>
	/// Page fade level written by Start and goPage and applied as GUI alpha in OnGUI. It can go
	/// above 1: pages fade in to 2 or 3 so that rows drawn at alpha minus an offset still show at
	/// full opacity.
	/// </summary>
	private float alpha;

	//scoring
	public List<ScoreBit> scoreList = new List<ScoreBit>();
	
	//textures
	public Texture2D[] FB_Icon;
	public Texture2D[] TW_Icon;
	public Texture2D[] GC_Icon;
	public Texture2D music_icon;
	public Texture2D TS_Icon;
	public Texture2D logoBig;
	public Texture2D logoSmall;
	public GUITexture TS_Splash;
	
	//audio
	public AudioSource ClickSound;
	public AudioListener mainAudio;
	
	private bool approvedFeint;
	
	//text
	private string fixedLastTime;
	private string fixedTotalTime;
	private bool showLoading;

	private List<GameCenterScore> allscores = new List<GameCenterScore>();
	private bool scoresRetrieving;
	private bool scoresRetrievingLocal;
	/// <summary>
	/// Display names for the score ladders, indexed by scoreID. The mode button wraps scoreID back
	/// to 0 when it reaches this array's length, 4.
	/// </summary>
	private string[] scoreTypes = new string[]{"Classic", "Silos", "Resources", "Instant Death"};
	/// <summary>
	/// Ladder IDs passed to GameCenterBinding, indexed by localScoreGrab. GetPlayerHighScores walks
	/// indices 0 to 3 in order.
	/// </summary>
	private string[] scoreLaddersGC = new string[]{"vgscore", "vgscore_limited", "vgscore_resources", "vgscore_instantdeath"};

	/// <summary>
	/// Index of the ladder shown on the scores page. It is sent as the mode field of the scores
	/// request.
	/// </summary>
	private int scoreID;
	/// <summary>
	/// One-based page sent to the server. Rank numbers on the scores page are offset by 24 per
	/// page.
	/// </summary>
	private int scorePageNum = 1;
	private string bestScoreMessage = string.Empty;
	
	private string[] bestScores = new string[]{"N/A","N/A","N/A","N/A"};
	private string[] bestRanks = new string[]{"N/A","N/A","N/A","N/A"};
	/// <summary>
	/// Index of the ladder whose player score is being requested in GetPlayerHighScores.
	/// </summary>
	private int localScoreGrab;

	/// <summary>
	/// Resolutions from Screen.resolutions that fall within 1024x600 to 1920x1200 inclusive.
	/// GameManager.opt_resolution indexes this array.
	/// </summary>
	private Resolution[] supportedResolutions;
	/// <summary>
	/// True while ChangeRes waits for the new resolution. The resolution and full-screen buttons
	/// ignore clicks while it is set.
	/// </summary>
	private bool updatingResolution;

	/// <summary>
	/// Button sizes in pixels, set for the screen in Awake and used by the game-mode, options,
	/// scores and stats pages.
	/// </summary>
	private int buttonHeight = 36;
	private int buttonRowHeight = 55;
	private int buttonMinWidth = 160;
	
	private int statWidthBuffer;
	/// <summary>
	/// X offsets of the Last, Best and Total columns on the stats page. statWidthBuffer is added to
	/// each one.
	/// </summary>
	private int[] statPadding = new int[]{300,450,600};
	private int statWidth = 700;
	private int statHeight = 494;
	private int statTop;
	
	private int scoreWidth = 700;
	private int scoreHeight = 494;
	private int[] scorePadding = new int[]{0,40,150};
	private int scoreWidthBuffer = 380;
	private int scoreTop;
	
	private int shopWidth = 600;
	private int shopHeight = 180;
	
	private GUISkin skin;

	private float logoFlasher = 1.0f;
	private float megaFlasher = 1.0f;
	
	private bool purchasing;
	private bool purchaseError;
	
	private bool restoringPurchases;
	private bool restoringPurchasesError;
	
	public Asteroid[] asteroids;
	public List<Asteroid> asteroidList = new List<Asteroid>();
	public float nextAsteroid;

	/// <summary>
	/// Runs before Start and before any OnGUI call, so skin, layout sizes and supportedResolutions
	/// are ready by the first draw.
	/// </summary>
	public virtual void Awake()
	{
		//disable gui layout - optimisation
		useGUILayout = false;
		// First background asteroid is due 10 seconds after the scene loads. Update spaces later
		// ones 5 to 10 seconds apart.
		Screen.showCursor = true;
		
		// Applies the saved sound option to the global listener. Any opt_sound other than 0 means
		// full volume.
		nextAsteroid = Time.time + 10f;
		
		//set up the music, and sounds
		if(GameManager.opt_sound == 0)
			AudioListener.volume = 0f;
		else
			AudioListener.volume = 1f;

		// Set before the coroutine starts so GetPlayerHighScores, which waits on this flag, does
		// not begin early. GetHighestScore never clears it itself.
		scoresRetrieving = true;
		StartCoroutine(GetHighestScore());
		GameManager.haveMega = true;

		// Picks a skin and sizes by screen height. A height of 320 gets the smallest set and 640
		// the larger one; any other height uses the default case.
		switch(Screen.height)
		{
			//iphone
		case 320:
			skin = GameManager.inst.gameSkinLow;
			buttonHeight = 34;
			buttonMinWidth = 140;
			buttonRowHeight = 40;
			statWidthBuffer = -100;
			statPadding[0] = 360;
			statPadding[1] = 430;
			statPadding[2] = 500;
			statWidth = 480;
			statHeight = 320;
			scoreWidth = 480;
			scoreHeight = 320;
			scoreWidthBuffer = 220;
			scoreTop = 20;
			shopWidth = 460;
			shopHeight = 190;
			yy = 18;
			break;
			//iphone retina
		case 640:
			skin = GameManager.inst.gameSkinRetina;
			buttonHeight = 50;
			buttonMinWidth = 220;
			buttonRowHeight = 70;
			statWidthBuffer = 200;
			statWidth = 900;
			statTop = 70;
			scoreWidth = 900;
			scoreHeight = 594;
			scorePadding = new int[]{0,50,330};
			scoreWidthBuffer = 440;
			scoreTop = 160;
			shopWidth = 700;
			shopHeight = 260;
			yy = 28;
			break;
		default:
			skin = GameManager.inst.gameSkiniPad;
			yy = 28;
			buttonHeight = 50;
			buttonMinWidth = 180;
			buttonRowHeight = 70;
			statWidthBuffer = 50;
			statWidth = 750;
			statTop = 70;
			statHeight = 494;
			shopWidth = 700;
			shopHeight = 260;
			scoreWidth = 900;
			scoreHeight = 650;
			scorePadding = new int[]{0,50,330};
			scoreTop = 140;
			scoreWidthBuffer = 440;
			break;
		}

		//desktop
		skin = GameManager.inst.gameSkinDesktop;
		// These lines, with the skin assignment just above, run after the switch and set every
		// field the switch sets. Their desktop values are the ones later layout code reads.
		statPadding[0] = 350;
		statPadding[1] = 450;
		statPadding[2] = 550;
		yy = 28;
		buttonHeight = 50;
		buttonMinWidth = 180;
		buttonRowHeight = 70;
		statWidthBuffer = 50;
		statWidth = 750;
		statTop = 70;
		statHeight = 494;
		shopWidth = 700;
		shopHeight = 260;
		scoreWidth = 900;
		scoreHeight = 650;
		scorePadding = new int[]{0,50,330};
		scoreTop = 140;
		scoreWidthBuffer = 440;

		// Two passes give an exactly sized array. The first counts the entries outside the range
		// and the second copies the ones inside it. For example, 6 reported modes with 2 out of
		// range give an array of 4. The two conditions are exact negations of each other and must
		// stay that way, or the copy pass overruns the array or leaves slots unset.
		var rs = Screen.resolutions;
		int tempRes = rs.Length;
		
		foreach(Resolution tempR in rs)
		{
			if(tempR.width < 1024 || tempR.height < 600 || tempR.width > 1920 || tempR.height > 1200)
				tempRes-=1;
		}
		
		supportedResolutions = new Resolution[tempRes];
		
		int i = 0;
		
		foreach(Resolution tempR in rs)
		{
			if(tempR.width >= 1024 && tempR.height >= 600 && tempR.width <= 1920 && tempR.height <= 1200)
			{
				supportedResolutions[i] = tempR;
				i++;
			}
		}
	}
	
	/// <summary>
	/// Spawns a random asteroid prefab at most once per frame when its due time has passed. It then
	/// calls doUpdate on each spawned asteroid.
	/// </summary>
	public virtual void Update ()
	{
		if(nextAsteroid < Time.time)
		{
			// The next spawn is 5 to 10 seconds from now, picked uniformly.
			nextAsteroid = Time.time + Random.Range(5f,10f);
			
			// Projects a random point on a sphere of radius 105 onto the y = 0 plane. The spawn
			// point lands at most 105 units from the origin, in any horizontal direction.
			Vector3 tPos = Random.onUnitSphere * 105f;
			tPos.y = 0f;
			Asteroid tempAst = Instantiate(asteroids[Random.Range(0,asteroids.Length)], tPos, Quaternion.identity) as Asteroid;
			asteroidList.Add(tempAst);
		}
		
		foreach(Asteroid tempA in asteroidList)
		{
			// Unity's object test skips entries whose asteroid has been destroyed. The list keeps
			// those entries.
			if(tempA)
				tempA.doUpdate();
		}
	}
	
	/// <summary>
	/// Applies the resolution at opt_resolution and keeps the current full-screen state. It holds
	/// updatingResolution for two frames so the options buttons cannot queue another change before
	/// the screen has switched.
	/// </summary>
	public virtual IEnumerator ChangeRes()
	{
		updatingResolution = true;
		
		Screen.SetResolution(supportedResolutions[GameManager.opt_resolution].width,supportedResolutions[GameManager.opt_resolution].height, Screen.fullScreen);
		
		yield return null;
		
		yield return null;
		
		updatingResolution = false;
	}
	
	/// <summary>
	/// Runs as a coroutine. The splash fade and the notice fade-in each yield once per frame, so
	/// the time strings are ready before the main menu page is reached.
	/// </summary>
	public virtual IEnumerator Start()
	{
		GameManager.savedGame = GameManager.inst.checkForSavedGame();
		
		if(GameManager.firstMenu)
		{
			// On the first menu of a session, the splash loses one alpha unit per second. From
			// full opacity it takes about a second.
			while(TS_Splash.color.a > 0)
			{
				TS_Splash.color = new Color(TS_Splash.color.r, TS_Splash.color.g, TS_Splash.color.b, TS_Splash.color.a - Time.deltaTime);
				yield return null;
			}
			GameManager.firstMenu = false;
		}
		// Hides the splash whether or not the fade ran.
		TS_Splash.gameObject.active = false;
		
		//compare mode total time and last play time
		float tempH = 0;
		float tempM = 0;
		float tempS = 0;
		
		if(GameManager.lastTime > 0)
		{
			// Splits seconds into whole hours and minutes with a remainder. For example, 3725.4 s
			// gives H = 1 and M = 2, leaving S = 5.4, which formats as "1h 2m 5s".
			tempH = Mathf.Floor(GameManager.lastTime/3600);
			tempM =  Mathf.Floor((GameManager.lastTime - (3600*tempH))/60);
			tempS = GameManager.lastTime - (3600*tempH) - (60*tempM);
		}
		else
		{
			tempH = 0;
			tempM = 0;
			tempS = 0;
		}
		
		// Formatted once here. The stats page shows these strings and does not recompute them,
		// which is why clearing stats overwrites them directly.
		fixedLastTime = string.Format("{0}h {1}m {2}s",(int)tempH,(int)tempM, Mathf.Round(tempS));
		
		if(GameManager.totalTime > 0)
		{
			tempH = Mathf.Floor(GameManager.totalTime/3600);
			tempM =  Mathf.Floor((GameManager.totalTime - (3600*tempH))/60);
			tempS = GameManager.totalTime - (3600*tempH) - (60*tempM);
		}
		else
		{
			tempH = 0;
			tempM = 0;
			tempS = 0;
		}
		
		fixedTotalTime = string.Format("{0}h {1}m {2}s",(int)tempH,(int)tempM, Mathf.Round(tempS));
		
		// Returning players go straight to the main menu. A first-time player instead gets the
		// alpha raised to 3 while OnGUI shows the data notice, whose Continue button calls goPage.
		if(!GameManager.firstPlay)
			StartCoroutine(goPage("menu"));
		else
		{
			while(alpha < 3)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Posts mode, page and userid to the scores endpoint and fills scoreList with name, score and
	/// id entries. scoresRetrieving and GameManager.scoreMessage tell OnGUI whether to draw the
	/// list or a status line. The list is emptied up front, so the old ladder never shows under a
	/// new mode label.
	/// </summary>
	public virtual IEnumerator GetHighScores(int mode)
	{
		scoresRetrieving = true;
		
		float timer = 10f;
		GameManager.scoreMessage = "Retrieving scores, please wait...";
		
		scoreList.Clear();
		
		WWWForm form = new WWWForm();
		
		form.AddField("mode", mode);
		form.AddField("page", scorePageNum);
		form.AddField("userid", GameManager.userid);
		
		WWW hiscoreURL = null;
		
		hiscoreURL = new WWW("http://www.examplegames.example/dg_app/getscores_vg.php",form);
		
		// Polls once per frame for up to 10 seconds of frame time, then stops waiting whether or
		// not the request has finished.
		while(!hiscoreURL.isDone && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		
		// A timeout, a transport error or a 404 page all produce the same connection message. A
		// non-empty scoreMessage keeps the scores page from drawing the list.
		if(!string.IsNullOrEmpty(hiscoreURL.error) || hiscoreURL.text.IndexOf("Error 404") > -1 || !hiscoreURL.isDone)
		{
			GameManager.scoreMessage = "Unable to connect to the global scores server";
		}
		else if(hiscoreURL.text.Contains("No Scores Flynn"))
		{
			GameManager.scoreMessage = "No Scores in the Global Leaderboard";
		}
		else
		{
			// The response is URL-unescaped and split into records on '|', each with fields
			// name,score,id separated by ','. The last element is skipped, so a body such as
			// "a,100,x|b,90,y|" yields two entries.
			string[] tempArray = WWW.UnEscapeURL(hiscoreURL.text).Split("|"[0]);
			
			var length = tempArray.Length - 1;
			
			for(int i = 0; i < length; i++)
			{
				var tb = tempArray[i].Split(","[0]); //our usual separator trick
				ScoreBit tempScore = new ScoreBit();
				tempScore.name = tb[0];
				tempScore.score = tb[1];
				tempScore.id = tb[2];
				scoreList.Add(tempScore);
			}
			
			GameManager.scoreMessage = string.Empty;
		}
		
		hiscoreURL = null;
		
		scoresRetrieving = false;
	}
	
	/// <summary>
	/// Waits for the main score request to finish. It then asks GameCenterBinding for the player's
	/// score on each of the four ladders in turn, but only when the network is reachable and the
	/// player is signed in.
	/// </summary>
	public virtual IEnumerator GetPlayerHighScores()
	{
		while(scoresRetrieving)
			yield return null;
		
		Debug.Log("Starting local player score pull");
		
		if(Application.internetReachability != NetworkReachability.NotReachable && GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
		{
			localScoreGrab = 0;
			scoresRetrievingLocal = true;
			GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(),scoreLaddersGC[localScoreGrab]);
			
			// Each wait lasts until scoresRetrievingLocal is set back to false, so only one ladder
			// request is in flight at a time. The fourth request is issued without waiting.
			while(scoresRetrievingLocal)
				yield return null;
			
			localScoreGrab+=1;
			scoresRetrievingLocal = true;
			GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(),scoreLaddersGC[localScoreGrab]);
			
			while(scoresRetrievingLocal)
				yield return null;
			
			localScoreGrab+=1;
			scoresRetrievingLocal = true;
			GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(),scoreLaddersGC[localScoreGrab]);
			
			while(scoresRetrievingLocal)
				yield return null;
			
			localScoreGrab+=1;
			scoresRetrievingLocal = true;
			GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(),scoreLaddersGC[localScoreGrab]);
		}
	}
	
	/// <summary>
	/// Posts the user ID and shows the server's raw reply as bestScoreMessage on the main menu.
	/// Like GetHighScores, it gives up after 10 seconds of frame time.
	/// </summary>
	public virtual IEnumerator GetHighestScore()
	{
		float timer = 10f;
		
		bestScoreMessage = "Retrieving Highest Score, please wait...";
		
		WWWForm form = new WWWForm();
		
		form.AddField("userid", GameManager.userid);
		
		WWW highscoreURL = null;
		
		highscoreURL = new WWW("http://www.examplegames.example/dg_app/gethighestscore_vg.php",form);
		
		while(!highscoreURL.isDone && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		
		if(!string.IsNullOrEmpty(highscoreURL.error) || highscoreURL.text.IndexOf("Error 404") > -1 || !highscoreURL.isDone)
		{
			bestScoreMessage = "Unable to connect to the global scores server";
		}
		else
		{
			// The body is shown as is. Its wording comes from the server.
			bestScoreMessage = highscoreURL.text;
		}
		
		highscoreURL = null;
	}
	
	/// <summary>
	/// Page transition. Input is blocked, the current page fades out at 3 alpha units per second,
	/// and every page flag is cleared. The requested page is then flagged and faded in, or the game
	/// scene load starts, and only then is input allowed again. A page name that matches no case
	/// leaves all flags false and alpha at 0.
	/// </summary>
	public virtual IEnumerator goPage(string page)
	{
		canClick = false;
		
		// Fading out from 3 takes about a second, and from 1 about a third of a second.
		while(alpha > 0)
		{
			alpha -= Time.deltaTime*3;
			yield return null;
		}
		
		// Clearing firstPlay here means the data notice is shown only until the first transition.
		showStats = false;
		showScores = false;
		showOptions = false;
		showPurchase = false;
		showGameModes = false;
		GameManager.firstPlay = false;
		
		switch(page)
		{
		case "stats":
			showStats = true;
			
			// Stats fades to 3 because its rows are drawn at alpha minus up to 1. At 3 even the
			// last row is at 2, which is still opaque.
			while(alpha < 3f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		case "scores":
			showScores = true;
			
			while(alpha < 2f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		case "options":
			showOptions = true;
			
			while(alpha < 2f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		case "gamemodes":
			showGameModes = true;
			
			while(alpha < 2f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		case "game":
			// A new game zeroes every last-game stat, including time and shuttles, and drops the
			// saved game.
			showLoading = true;
			
			GameManager.lastAsteroids = 0;
			GameManager.lastScore = 0;
			GameManager.lastSatellites = 0;
			GameManager.lastUFOs = 0;
			GameManager.lastShots = 0;
			GameManager.lastHits = 0;
			GameManager.lastWaveNum = 0;
			GameManager.lastTime = 0;
			GameManager.lastShuttles = 0;
			GameManager.savedGame = false;
			StartCoroutine(loadGame());
			break;
		case "savegame":
			// Resuming keeps lastTime, lastShuttles and savedGame. Only the counters that the
			// level presumably rebuilds are zeroed.
			showLoading = true;
			
			GameManager.lastAsteroids = 0;
			GameManager.lastScore = 0;
			GameManager.lastSatellites = 0;
			GameManager.lastUFOs = 0;
			GameManager.lastShots = 0;
			GameManager.lastHits = 0;
			GameManager.lastWaveNum = 0;
			StartCoroutine(loadGame());
			break;
		// Every return to the main menu refreshes the best-score text.
		case "menu":
			StartCoroutine(GetHighestScore());
			while(alpha < 1f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		case "purchase":
			showPurchase = true;
			
			while(alpha < 2f)
			{
				alpha += Time.deltaTime*3;
				yield return null;
			}
			break;
		}
		
		// For game and savegame this runs right after loadGame is started, without waiting for the
		// scene to load.
		canClick = true;
	}
	
	/// <summary>
	/// Starts the music object's mainVolumeDown coroutine, then loads the _Level scene
	/// asynchronously. This coroutine resumes when the load operation completes.
	/// </summary>
	public virtual IEnumerator loadGame()
	{
		GameManager.inst.music.StartCoroutine(GameManager.inst.music.mainVolumeDown());
		
		AsyncOperation async = Application.LoadLevelAsync("_Level");
		yield return async;
	}
	
	/// <summary>
	/// Runs each GUI event. The branches are checked in order: loading text, first-play notice,
	/// main menu when no page flag is set, game modes, options, scores, and finally stats. Every
	/// button checks canClick, so clicks during a goPage fade do nothing.
	/// </summary>
	public virtual void OnGUI()
	{
		GUI.skin = skin;
		int i;
		// Every element uses the page fade unless a branch overrides GUI.color.
		GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
		
		// The loading text is drawn fully opaque, because the fade is not run for the game pages.
		if(showLoading)
		{
			GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
			GUI.Label(new Rect(0,Screen.height/2 - 10,Screen.width,20),"Loading...","BigMessage");
		}
		else
		{
			GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
			
			// Recomputed each GUI event. megaFlasher swings between 0.5 and 1.25, and logoFlasher
			// flickers between 0.9 and 1.
			megaFlasher = Mathf.PingPong(Time.time, 0.75f) + 0.5f;
			
			logoFlasher = Random.Range(0.9f,1f);
			
			if(GameManager.firstPlay)
			{
				GUI.Label(new Rect(Screen.width/2 - 350,Screen.height/2 - 100,700,150), "VectorGeddon can save your scores on our global scores server.\n\nThe only data that is saved is your game results and your machine ID, so we can recognise you when we retrieve your scores.\n\nNo other information is sent or stored.\n\nYou are prompted each time you end a game to save your scores and it is not a requirement to save your score.","Message_Center");
				
				if(GUI.Button(new Rect(Screen.width/2 - 100,Screen.height/2 + 118,200,36),"Continue","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("menu"));
					}
				}
			}
			else if(!showStats && !showScores && !showOptions && !showPurchase && !showGameModes)
			{
				// The switch sets the logo placement and the starting y for the button rows for
				// each screen height. The label, logo and button code is otherwise the same in
				// each case.
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				
				switch(Screen.height)
				{
				case 320:
					GUI.Label(new Rect(0,Screen.height - 30, Screen.width, 30), string.Format("VectorGeddon {0:0.0} - © 2012 Example Games Pty Ltd",GameManager.version),"Message_Center");
				
					if(alpha > 0.9f)
						GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,logoFlasher);
					GUI.DrawTexture(new Rect(Screen.width/2-150,0,300,139),logoBig);
					y = -20;
					break;
				case 640:
					GUI.Label(new Rect(0,Screen.height - 31, Screen.width, 30), string.Format("VectorGeddon {0:0.0} - © 2012 Example Games Pty Ltd",GameManager.version),"Message_Center");
				
					if(alpha > 0.9f)
						GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,logoFlasher);
					GUI.DrawTexture(new Rect(Screen.width/2-300,25,600,278),logoBig);
					y = 5;
					break;
				default:
					GUI.Label(new Rect(0,Screen.height - 31, Screen.width, 30), string.Format("VectorGeddon {0:0.0} - © 2012 Example Games Pty Ltd",GameManager.version),"Message_Center");
				
					if(alpha > 0.9f)
						GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,logoFlasher);
					GUI.DrawTexture(new Rect(Screen.width/2-300,90,600,278),logoBig);
					y = 65;
					break;
				}
				
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				
				// Resume is greyed out unless a saved game exists. Enabling is restored at once so
				// the other buttons stay active.
				GUI.enabled = GameManager.savedGame;
				if(GUI.Button(new Rect(Screen.width/2-340,Screen.height/2+y,200,36),"Resume Game","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("savegame"));
					}
				}
				GUI.enabled = true;
				
				if(GUI.Button(new Rect(Screen.width/2-100,Screen.height/2+y,200,36),"Play","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("gamemodes"));
					}
				}
				
				if(GUI.Button(new Rect(Screen.width/2+140,Screen.height/2+y,200,36),"Options","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("options"));
					}
				}
				
				// Second button row, 49 pixels below the first.
				y += 49;
				
				if(GUI.Button(new Rect(Screen.width/2-340,Screen.height/2+y,200,36),"Stats","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("stats"));
					}
				}
				
				if(GUI.Button(new Rect(Screen.width/2-100,Screen.height/2+y,200,36),"Scores","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						// The ladder named on the mode button is requested at the same time as
						// the page fade starts. The scores page shows the retrieving message until
						// the request ends.
						StartCoroutine(GetHighScores(scoreID));
						StartCoroutine(goPage("scores"));
					}
				}
				
				if(GUI.Button(new Rect(Screen.width/2+140,Screen.height/2+y,200,36),"Quit","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						Application.Quit();
					}
				}
				
				// Taller screens put the best-score text and the icon link along the bottom. At
				// 320 pixels the icon moves to the top-left corner.
				if(Screen.height > 320)
				{
					y += 52;
					if(!showGameModes)
						GUI.Label(new Rect(Screen.width/2 - 200, Screen.height -85,400,20), bestScoreMessage,"game_heading");
					if(GUI.Button(new Rect(10f,Screen.height-90f,76f,80f),string.Empty,"3S_Icon"))
					{
						Application.OpenURL("http://www.examplegames.example");
					}
				}
				else
				{
					y += 52;
					if(!showGameModes)
						GUI.Label(new Rect(Screen.width/2 - 200, Screen.height - 50,400,20), bestScoreMessage,"game_heading");
					if(GUI.Button(new Rect(10f,10f,47,50),string.Empty,"3S_Icon"))
					{
						Application.OpenURL("http://www.examplegames.example");
					}
				}
			}
			else if(showGameModes)
			{
				// The logo size and the starting row are picked by whether the screen is taller
				// than 320 pixels.
				if(Screen.height > 320)
				{
					GUI.DrawTexture(new Rect(Screen.width/2-207,36,414,191), logoSmall);
					y = -82;
				}
				else
				{
					GUI.DrawTexture(new Rect(Screen.width/2-103,10,207,95), logoSmall);
					y = -55;
				}
				
				GameManager.haveMega = true;
				
				// Each mode row pairs a description label to the right of centre with a button to
				// the left. Every button sets opt_gamemode and then calls goPage("game").
				GUI.Label(new Rect(Screen.width/2 - buttonMinWidth*0.2f,Screen.height/2+y+2, Screen.width/2,buttonHeight),"10 silo slots\nNormal resource collection","menu_heading_left");
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y,buttonMinWidth*1.3f,buttonHeight),"Classic Mode","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						GameManager.opt_gamemode = GameModes.Classic;
						StartCoroutine(goPage("game"));
					}
				}
				// Rows are buttonRowHeight minus 8 apart, so 62 pixels with the desktop sizes from
				// Awake.
				y += buttonRowHeight-8;
				
				GUI.Label(new Rect(Screen.width/2 - buttonMinWidth*0.2f,Screen.height/2+y+2, Screen.width/2,buttonHeight),"Normal resource collection\nOnly 4 silo slots","menu_heading_left");
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y,buttonMinWidth*1.3f,buttonHeight),"Ltd. Silos","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						GameManager.opt_gamemode = GameModes.LimitedTowers;
						StartCoroutine(goPage("game"));
					}
				}
				y += buttonRowHeight-8;
				
				GUI.Label(new Rect(Screen.width/2 - buttonMinWidth*0.2f,Screen.height/2+y+2, Screen.width/2,buttonHeight),"10 silo slots, 5000 resources\nno resource collection","menu_heading_left");
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y,buttonMinWidth*1.3f,buttonHeight),"Ltd. Resources","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						GameManager.opt_gamemode = GameModes.LimitedMoney;
						StartCoroutine(goPage("game"));
					}
				}
				y += buttonRowHeight-8;
				
				GUI.Label(new Rect(Screen.width/2 - buttonMinWidth*0.2f,Screen.height/2+y+2, Screen.width/2,buttonHeight),"10 silo slots, Endless Waves\nNormal resource collection","menu_heading_left");
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y,buttonMinWidth*1.3f,buttonHeight),"Endless","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						GameManager.opt_gamemode = GameModes.Endless;
						StartCoroutine(goPage("game"));
					}
				}
				y += buttonRowHeight-8;
				
				GUI.Label(new Rect(Screen.width/2 - buttonMinWidth*0.2f,Screen.height/2+y+2, Screen.width/2,buttonHeight),"1 Population\nno population growth","menu_heading_left");
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y,buttonMinWidth*1.3f,buttonHeight),"Instant Death","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						GameManager.opt_gamemode = GameModes.InstantDeath;
						StartCoroutine(goPage("game"));
					}
				}
				
				y += buttonRowHeight-8;
				
				GUI.enabled = true;
				
				// BACK is drawn at full opacity, regardless of the page fade.
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
				
				if(GUI.Button(new Rect(Screen.width/2 - buttonMinWidth*1.6f,Screen.height/2+y, buttonMinWidth*1.3f,buttonHeight),"BACK","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						StartCoroutine(goPage("menu"));
					}
				}
			}
			else if(showOptions)
			{
				// Options page: sound toggle, resolution cycle, full-screen toggle, help reset and
				// Save & Exit. While restoringPurchases is set, a wait box or an error box
				// replaces them.
				if(Screen.height > 320)
				{
					GUI.DrawTexture(new Rect(Screen.width/2-207,36,414,191), logoSmall);
					y = -52;
				}
				else
				{
					GUI.DrawTexture(new Rect(Screen.width/2-103,10,207,95), logoSmall);
					y = -30;
				}
				
				if(restoringPurchases)
				{
					if(restoringPurchasesError)
					{
						GUI.Box(new Rect(Screen.width/2 - 150,Screen.height/2 - 70,300,140),"Error");
						GUI.Label(new Rect(Screen.width/2 - 140, Screen.height/2 - 30, 280, 70),"There was an error while trying to retstore your purchases. Please try again...","iap_description");
						if(GUI.Button(new Rect(Screen.width/2-buttonMinWidth/2,Screen.height/2+90,buttonMinWidth,buttonHeight),"Continue","MenuButton"))
						{
							if(canClick)
							{
								restoringPurchasesError = false;
								restoringPurchases = false;
							}
						}
					}
					else
					{
						GUI.Box(new Rect(Screen.width/2-100, Screen.height/2 - 20,200,40),"Please Wait...");
					}
				}
				else
				{
					// The sound toggle changes the option and the listener volume immediately.
					// Save & Exit is the button that calls saveSettings.
					if(GameManager.opt_sound != 0)
					{
						if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),"Sound is On","MenuButton"))
						{
							if(canClick)
							{
								GameManager.opt_sound = 0;
								AudioListener.volume = 0f;
							}
						}
					}
					else
					{
						if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),"Sound is Off","MenuButton"))
						{
							if(canClick)
							{
								GameManager.opt_sound = 1;
								AudioListener.volume = 1f;
							}
						}
					}
					
					y+=buttonRowHeight;
						
					// The label shows the current entry of supportedResolutions. A click moves to
					// the next entry, wrapping at the end. For example, with 3 entries index 2
					// becomes 3, equals Length, and resets to 0.
					if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),string.Format("{0}x{1}",supportedResolutions[GameManager.opt_resolution].width,supportedResolutions[GameManager.opt_resolution].height),"MenuButton"))
					{
						if(canClick && !updatingResolution)
						{
							ClickSound.Play();
	
							GameManager.opt_resolution+=1;
							
							if(GameManager.opt_resolution == supportedResolutions.Length)
								GameManager.opt_resolution = 0;
							
							StartCoroutine(ChangeRes());
						}
					}
					
					y+=buttonRowHeight;
					
					if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),string.Format("{0}",!Screen.fullScreen ? "Windowed" : "Full Screen"),"MenuButton"))
					{
						if(canClick && !updatingResolution)
						{
							ClickSound.Play();
	
							Screen.fullScreen = !Screen.fullScreen;
						}
					}
					y+=buttonRowHeight;
					// Greyed out while firstAsteroids is already true, since this button's job is
					// to set that flag with the other help flags.
					if(GameManager.firstAsteroids)
					{
						GUI.enabled = false;
						GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.5f);
					}
					if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),"Re-Enable Help","MenuButton"))
					{
						if(canClick)
						{
							// canClick is lowered and raised around synchronous code, so it blocks
							// nothing across frames.
							canClick = false;
							ClickSound.Play();
							
							GameManager.firstResources = true;
							GameManager.firstRubble = true;
							GameManager.firstSatellite = true;
							GameManager.firstUFO = true;
							GameManager.firstShuttle = true;
							GameManager.firstPulse = true;
							GameManager.firstShop = true;
							GameManager.firstAsteroids = true;
							GameManager.firstMoon = true;
							GameManager.firstChallenge = true;
							GameManager.firstUpgrade = true;
							
							GameManager.inst.saveFirsts();
							
							canClick = true;
						}
					}
					
					GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
					GUI.enabled = true;
					
					y+=buttonRowHeight;
					// Saves the settings and returns to the main menu.
					if(GUI.Button(new Rect(Screen.width/2-(buttonMinWidth/2 + 50),Screen.height/2+y,buttonMinWidth+100,buttonHeight),"Save & Exit","MenuButton"))
					{
						if(canClick)
						{
							ClickSound.Play();
	
							GameManager.inst.saveSettings();
							StartCoroutine(goPage("menu"));
						}
					}
				}
			}
			else if(showScores)
			{	
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				
				if(Screen.height > 320)
					GUI.DrawTexture(new Rect(Screen.width/2-145,20,290,120), logoSmall);
					
				// All score rows are placed in group coordinates. The group is centred and shifted
				// down by scoreTop, and scoreTop is also taken off its height.
				GUI.BeginGroup(new Rect(Screen.width/2 - scoreWidth/2, Screen.height/2 - scoreHeight/2 + scoreTop, scoreWidth,scoreHeight-scoreTop));
				
				// x starts at the left column. It moves right by scoreWidthBuffer once the first
				// 12 rows are drawn.
				y = 0;
				x = 20;
				
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				GUI.Label(new Rect(scorePadding[0] + x,y,40,30),"#","Menu_Title_Center");
				GUI.Label(new Rect(scorePadding[1] + x,y,60,30),"Name","Menu_Title");
				GUI.Label(new Rect(scorePadding[2] + x,y,60,30),"Score","Menu_Title_Center");
				
				GUI.Label(new Rect(scorePadding[0] + x + scoreWidthBuffer,y,40,30),"#","Menu_Title_Center");
				GUI.Label(new Rect(scorePadding[1] + x + scoreWidthBuffer,y,60,30),"Name","Menu_Title");
				GUI.Label(new Rect(scorePadding[2] + x + scoreWidthBuffer,y,60,30),"Score","Menu_Title_Center");
				
				y+=2;
				
				// The list is drawn only after a finished fetch with no status message.
				// GetHighScores clears the message only on a successful parse.
				if(!scoresRetrieving && GameManager.scoreMessage.Length == 0)
				{
					for(i=0;i<scoreList.Count;i++)
					{
						// Each row fades a little more: row i is drawn at alpha minus 0.03 times
						// i.
						y += yy -1;
						GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - i*0.03f);
						
						// The rank continues across pages. On page 2, i = 0 shows "25. ".
						GUI.Label(new Rect(scorePadding[0] + x,y,40,30),string.Format("{0:00}. ",(i+1)+((scorePageNum-1)*24)),"Menu_Center");
						
						// The player's own entries, matched by user ID, are prefixed with "**".
						if(GameManager.userid == scoreList[i].id)
						{
							GUI.Label(new Rect(scorePadding[1] + x, y, 160,30),string.Format("** {0}",scoreList[i].name),"Menu_Left");
						}
						else
							GUI.Label(new Rect(scorePadding[1] + x, y, 160,30),scoreList[i].name,"Menu_Left");
						
						GUI.Label(new Rect(scorePadding[2] + x,y,60,30),scoreList[i].score,"Menu_Center");
						
						// After the 12th row, y goes back to just under the header and x moves to
						// the right column. Rows 13 to 24 fill the right column.
						if(i == 11)
						{
							x+= scoreWidthBuffer;
							y = 2;
						}
					}
				}
				else
				{
					// The status message sits three rows down, centred across the group width.
					y+=yy+yy+yy;
					GUI.Label(new Rect(0,y,scoreWidth,30),GameManager.scoreMessage,"Menu_Center");
				}
				
				
				// The ladder button is greyed out and disabled while a fetch is running, so a
				// second GetHighScores cannot start alongside it.
				if(scoresRetrieving)
				{
					GUI.enabled = false;
					GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,0.8f);
				}
				else
				{
					GUI.enabled = true;
					GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1.0f);
				}
				
				if(GUI.Button(new Rect(scoreWidth/2 - buttonMinWidth - 10, scoreHeight - buttonHeight - 10 - scoreTop, buttonMinWidth+40, buttonHeight), scoreTypes[scoreID],"MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
	
						// Moves to the next ladder, wrapping after the last of the four. It goes
						// back to page 1 and starts a new fetch, which clears scoreList at once.
						scoreID += 1;
						if(scoreID == scoreTypes.Length)
							scoreID = 0;
						
						scorePageNum = 1;
						StartCoroutine(GetHighScores(scoreID));
					}
				}
					
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
				GUI.enabled = true;
				
				if(GUI.Button(new Rect(scoreWidth/2 + 40, scoreHeight - buttonHeight - 10 - scoreTop, buttonMinWidth-30, buttonHeight),"Back","MenuButton"))
				{
					if(canClick)
					{
						ClickSound.Play();
						StartCoroutine(goPage("menu"));
					}
				}
				
				GUI.EndGroup();
			}
			else
			{
				//main stats menu
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				
				// Stats page. Each row shows the last game, the best and the running total, read
				// live from GameManager every frame. Cells with no value show "-".
				GUI.DrawTexture(new Rect(Screen.width/2-120,36,240,110), logoSmall);
				
				// The group's position and size are fixed, while the buttons below are centred
				// with statWidth.
				GUI.BeginGroup(new Rect(Screen.width/2 - 350,Screen.height/2 - 180, 700, 494));
				
				y = 4;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				GUI.Label(new Rect(10,y,60,30),"STATS", "Menu_Title");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),"Last","Menu_Title_Center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"Best","Menu_Title_Center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),"Total","Menu_Title_Center");
				
				y+= yy + 2;
				
				// Each row below lowers the alpha offset by another 0.1, down to 1, which gives
				// the cascading fade as alpha rises toward 3.
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.1f);
				GUI.Label(new Rect(10,y,60,30),"Planets Saved","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.timesSavedPlanet.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.2f);
				GUI.Label(new Rect(10,y,60,30),"Waves Completed","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastWaveNum.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),GameManager.bestWaveNum.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalWaves.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.3f);
				GUI.Label(new Rect(10,y,60,30),"Score","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastScore.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),GameManager.bestScore.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),"-","Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.4f);
				GUI.Label(new Rect(10,y,60,30),"Challenge Stages Cleared","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.bestChallenge.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.4f);
				GUI.Label(new Rect(10,y,60,30),"Game Time","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),fixedLastTime,"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),fixedTotalTime,"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.5f);
				GUI.Label(new Rect(10,y,60,30),"Asteroids","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastAsteroids.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalAsteroids.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.6f);
				GUI.Label(new Rect(10,y,60,30),"Satellites","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastSatellites.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalSatellites.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.7f);
				GUI.Label(new Rect(10,y,60,30),"UFOs","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastUFOs.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalUFOs.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.8f);
				GUI.Label(new Rect(10,y,60,30),"Shuttles","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastShuttles.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalShuttles.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 0.9f);
				GUI.Label(new Rect(10,y,60,30),"Shots","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastShots.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalShots.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 1f);
				GUI.Label(new Rect(10,y,60,30),"Hits","Menu_Left");
				
				GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),GameManager.lastHits.ToString(),"Menu_center");
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),GameManager.totalHits.ToString(),"Menu_center");
				
				y+= yy;
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha - 1f);
				GUI.Label(new Rect(10,y,60,30),"Accuracy %","Menu_Left");
				
				// Accuracy is hits divided by shots, as a percentage. For example, 45 hits from 60
				// shots shows "75.00%". With zero shots "-" is shown instead of dividing.
				if(GameManager.lastShots > 0)
					GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),string.Format("{0:0.00}%",((float)GameManager.lastHits/(float)GameManager.lastShots)*100),"Menu_center");
				else
					GUI.Label(new Rect(statPadding[0] + statWidthBuffer,y,60,30),"-","Menu_center");
				
				GUI.Label(new Rect(statPadding[1] + statWidthBuffer,y,60,30),"-","Menu_center");
				
				if(GameManager.totalShots > 0)
					GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),string.Format("{0:0.00}%",((float)GameManager.totalHits/(float)GameManager.totalShots)*100),"Menu_center");	
				else
					GUI.Label(new Rect(statPadding[2] + statWidthBuffer,y,60,30),"-","Menu_center");
				
				// Leaves a gap under the last row before the buttons. The gap is smaller on
				// 320-pixel screens.
				if(Screen.height > 320)
					y+= yy + yy + yy - 30;
				else
					y+= yy + yy + yy - 17;
										
				// Clearing takes two steps: Clear sets clearStats, which swaps the buttons for a
				// Yes/No prompt. Yes or No then sets it back to false.
				if(!clearStats)
				{
					if(GUI.Button(new Rect(statWidth/2 - (buttonMinWidth+20),y,buttonMinWidth,buttonHeight),"Clear","MenuButton"))
					{
						if(canClick)
						{
							ClickSound.Play();
	
							clearStats = true;
						}
					}

					if(GUI.Button(new Rect(statWidth/2 + 20,y,buttonMinWidth,buttonHeight),"Back","MenuButton"))
					{
						if(canClick)
						{
							ClickSound.Play();
	
							StartCoroutine(goPage("menu"));
						}
					}
				}
				else
				{
					// On 320-pixel screens the prompt is raised 6 pixels and the buttons below it
					// lowered by 6, keeping them inside the short group.
					if(Screen.height == 320)
						y-=6;
					
					GUI.Label(new Rect(0,y,statWidth,30),"Are you sure you want to clear your stats?","BigMessage");
					
					y+=yy+6;
					
					if(GUI.Button(new Rect(statWidth/2 - (buttonMinWidth+20),y,buttonMinWidth,buttonHeight),"Yes","MenuButton"))
					{
						if(canClick)
						{	
							ClickSound.Play();
	
							// Clears the stored stats through GameManager. The time strings are
							// reset by hand because they were formatted only once, in Start.
							GameManager.inst.clearStats();
							
							fixedTotalTime = "0H 0M 0S";
							fixedLastTime = "0H 0M 0S";
							
							clearStats = false;
						}
					}
				
					if(GUI.Button(new Rect(statWidth/2 + 20,y,buttonMinWidth,buttonHeight),"No","MenuButton"))
					{
						if(canClick)
						{
							ClickSound.Play();
	
							clearStats = false;
						}
					}
				}
				
				GUI.EndGroup();
			}
		}
	}
}
