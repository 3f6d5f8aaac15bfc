/*
 * A missile-launcher tower in Unity that reloads on a timer, shows a mesh matching its level and
 * readiness, and launches projectiles at a given target. Each call to fireCountdown drains the
 * timer and sets canLaunch. The fire coroutine sets launching so that fireCountdown stops changing
 * the mesh until the volley ends. Setup and Upgrade set launchTime, numMissiles and the projectile
 * prefab from myLevel, and Upgrade pays for each level from LevelManager.instance.resources.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Launcher : MonoBehaviour {

	public float	launchCountdown;
	public float	launchTime = 2f;
	public bool	canLaunch = false;
	public Vector3	myPos;
	public float	cost = 100;
	public int	myLevel = 0;
	
	public MeshFilter	myMesh;
	/// <summary>
	/// Every mesh array is indexed the same way: 0 is the reloading mesh, 1 the ready mesh and 2
	/// the mesh shown while firing.
	/// </summary>
	public Mesh[]	myMeshes;
	public Mesh[]	myMeshes1;
	public Mesh[]	myMeshes2;
	public Mesh[]	myMeshes3;
	public HotSpotTrigger	myHotSpot;
	public int	myHSArrayNum =99;

	public Transform	myFirePos;
	public Transform	myFirePos2;
	public ParticleEmitter  myFireParticles;
	public ParticleEmitter  myFireParticles2;

	public Transform	myMissile;
	public int	numMissiles = 1;
	public Transform	myNuke;
	public Transform 	myLaser;
	
	private bool launching = false;


	public virtual void  Awake (){
		// The countdown is copied before the level-0 case changes launchTime. With an inspector
		// value of 2, the first reload takes 2 seconds and later reloads take 2.4.
		launchCountdown	= launchTime;
		canLaunch = false;
		myPos = transform.position;
		switch(myLevel)
		{
			case 1:
				myMesh.mesh = myMeshes1[0];
				break;
			case 2:
				myMesh.mesh = myMeshes2[0];
				break;
			case 3:
				myMesh.mesh = myMeshes3[0];
				Vector3 firePosition = myFirePos.localPosition;
				firePosition.x = 0.5f;
				myFirePos.localPosition = firePosition;
				Vector3 firePosition2 = myFirePos2.localPosition;
				firePosition2.x = -0.5f;
				myFirePos2.localPosition = firePosition2;
				break;
			default:
				myMesh.mesh = myMeshes[0];
				launchTime = 2.4f;
				numMissiles = 1;
				break;
		}
	}
	
	public virtual void  fireCountdown (){
		// Clamping holds the countdown in [0, launchTime]. With 0.01 left and a deltaTime of
		// 0.016, it lands on exactly 0, which is why the equality test below is reliable. The
		// countdown keeps draining while a volley is in progress.
		launchCountdown	= Mathf.Clamp (launchCountdown - Time.deltaTime, 0, launchTime);
		
		// Returning here keeps the firing mesh in place while fire runs.
		if (launching)
			return;
		
		if (launchCountdown == 0) {
			canLaunch=true;
		} else
			canLaunch=false;
		
		    switch(myLevel)
			{
				case 1:
					myMesh.mesh = myMeshes1[canLaunch?1:0];
					break;
				case 2:
					myMesh.mesh = myMeshes2[canLaunch?1:0];
					break;
				case 3:
					myMesh.mesh = myMeshes3[canLaunch?1:0];
					break;
				default:
					myMesh.mesh = myMeshes[canLaunch?1:0];
					break;
			}

		
	}
	
	/// <summary>
	/// Sets the stats for whatever myLevel already holds. Levels 1 to 3 share a 1.2-second reload,
	/// and level 3 fires two homing rockets from fire points mirrored at x = ±0.5.
	/// </summary>
	public virtual void  Setup (){
		switch(myLevel)
		{
			case 1:
				launchTime = 1.2f;
				numMissiles = 1;
				myMesh.mesh = myMeshes1[canLaunch?1:0];
			    myMissile = Resources.Load("Rocket_Medium",typeof(Transform)) as Transform;
				break;
			case 2:
				launchTime = 1.2f;
				numMissiles = 1;
				myMissile = Resources.Load("Rocket_Homing",typeof(Transform)) as Transform;
				myMesh.mesh = myMeshes2[canLaunch?1:0];
				break;
			case 3:
				launchTime = 1.2f;
				myMissile = Resources.Load("Rocket_Homing",typeof(Transform)) as Transform;
				numMissiles = 2;
				myMesh.mesh = myMeshes3[canLaunch?1:0];
				Vector3 firePosition = myFirePos.localPosition;
				firePosition.x = 0.5f;
				myFirePos.localPosition = firePosition;
				Vector3 firePosition2 = myFirePos2.localPosition;
				firePosition2.x = -0.5f;
				myFirePos2.localPosition = firePosition2;
				break;
			default:
				launchTime = 2.4f;
				numMissiles = 1;
				myMesh.mesh = myMeshes[canLaunch?1:0];
				break;
		}

	}
	
	public virtual void  Upgrade (){
		if ((myMesh==null))
			return;

		// The cost is looked up by the level before the increment. Going from level 0 to 1 charges
		// launcher_UpgradeCosts[0], and the array's length sets the highest reachable level.
		if ((myLevel < LevelManager.instance.launcher_UpgradeCosts.Length) && (LevelManager.instance.resources >= (LevelManager.instance.launcher_UpgradeCosts[myLevel]))) {
			LevelManager.instance.resources = LevelManager.instance.resources - LevelManager.instance.launcher_UpgradeCosts[myLevel];	
			myLevel++;
			switch(myLevel)
			{
				case 1:
					launchTime = 1.2f;
					myMesh.mesh = myMeshes1[canLaunch?1:0];
					myMissile = Resources.Load("Rocket_Medium",typeof(Transform)) as Transform;
					break;
				// Only the rocket type and mesh change here. launchTime and numMissiles keep the
				// values set when the level-1 upgrade ran.
				case 2:
					myMissile = Resources.Load("Rocket_Homing",typeof(Transform)) as Transform;
					myMesh.mesh = myMeshes2[canLaunch?1:0];
					break;
				case 3:
					numMissiles = 2;
					myMesh.mesh = myMeshes3[canLaunch?1:0];
					break;
				default:
					launchTime = 2.4f;
					numMissiles = 1;
					myMesh.mesh = myMeshes[canLaunch?1:0];
					break;
			}
			
			LevelManager.instance.SoundManager.playSound(13,1);

		}
	}
	
	public virtual IEnumerator  fire ( Transform target  ){
		launching=true;
		canLaunch=false;
		switch(myLevel)
		{
			case 1:
				myMesh.mesh = myMeshes1[2];
				break;
			case 2:
				myMesh.mesh = myMeshes2[2];
				break;
			case 3:
				myMesh.mesh = myMeshes3[2];
				break;
			default:
				myMesh.mesh = myMeshes[2];
				break;
		}
		Transform missile=null;
		// The reload restarts at the moment of launch, so it runs alongside the volley's waits.
		launchCountdown	= launchTime;
		
		// An armed nuke takes priority over an armed laser. Either flag is cleared after one shot,
		// so it affects only this launch.
		if (LevelManager.instance.nukeArmed)
		{
			missile = (Transform)Instantiate(myNuke, myFirePos.position,myFirePos.rotation);
			LevelManager.instance.nukeArmed = false;
			missile.SendMessage("setTarget",target);
			myFireParticles.emit=true;
			audio.Play();
		}
		else if (LevelManager.instance.laserArmed)
		{
			missile = (Transform)Instantiate(myLaser, myFirePos.position,myFirePos.rotation);
			LevelManager.instance.laserArmed = false;
			missile.SendMessage("setTarget",target);
 			myFireParticles.emit=true;
			audio.Play();
		}
		else if (numMissiles == 1)
		{
		    missile = (Transform)Instantiate(myMissile, myFirePos.position,myFirePos.rotation);
			missile.SendMessage("setTarget",target);
 			myFireParticles.emit=true;
			audio.Play();		
		}
		else {
			missile = (Transform)Instantiate(myMissile, myFirePos.position,myFirePos.rotation);
			missile.SendMessage("setTarget",target);
 			myFireParticles.emit=true;
			audio.Play();		

			// The second rocket leaves 0.2 seconds after the first, from the mirrored fire point
			// with its own particles.
			yield return new WaitForSeconds(0.2f);

			missile = (Transform)Instantiate(myMissile, myFirePos2.position,myFirePos2.rotation);
			missile.SendMessage("setTarget",target);
 			myFireParticles2.emit=true;
			audio.Play();		
		}
		yield return new WaitForSeconds(0.1f);
		// The ready mesh is shown briefly even though canLaunch is false. fireCountdown shows the
		// reloading mesh again once launching clears.
		switch(myLevel)
		{
			case 1:
				myMesh.mesh = myMeshes1[1];
				break;
			case 2:
				myMesh.mesh = myMeshes2[1];
				break;
			case 3:
				myMesh.mesh = myMeshes3[1];
				break;
			default:
				myMesh.mesh = myMeshes[1];
				break;
		}
		canLaunch=false;
		
		yield return new WaitForSeconds(0.15f);
		launching=false;
		// Both emitters are switched off regardless of how many rockets were fired.
		myFireParticles.emit=false;
		myFireParticles2.emit=false;
		
	}
	
	/// <summary>
	/// Lowers the level's launcher count, shows a notice, frees the hotspot the tower occupied, and
	/// destroys the tower's GameObject.
	/// </summary>
	public virtual void  bang (){
		LevelManager.instance.num_launchers-=1;
		LevelManager.instance.StartCoroutine(LevelManager.instance.showMessage("Missile Silo Destroyed",5,false));
		myHotSpot.killTower();
		if(GameManager.firstRubble)
			LevelManager.instance.StartCoroutine(LevelManager.instance.showHelp("rubble"));
	
		
		Destroy(gameObject);
		
	}
	
	public virtual void  Main (){
	}
}
