/*
 * Moves a rocket forward each frame, turning it toward its target or, when homing without one,
 * looking up the nearest asteroid in the level manager's lists. Awake registers the rocket with
 * the level manager. Its per-frame logic is doUpdate, which is not a Unity message, so it runs
 * only when other code calls it. Start grows the rocket from 0.2 to scale 2, and bang ends it with
 * a wave or a sound.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Rocket : MonoBehaviour {
	public Transform myTarget;
	public float mySpeed = 10;
	public float myRotSpeed = 5;
	public Transform myT;
	
	public bool amHoming = false;
	public bool findingTarget;
	public string myType;
	public Transform myWave;
	public MeshFilter myMesh;
	public Mesh[] myMeshes;
	public ParticleEmitter myParticles;
		
	private float rocketFlicker;

	private Quaternion myLook;
	
	public void Awake() {
		LevelManager.instance.rockets.Add(this);
		myT.localScale = new Vector3(0.2f, .2f, .2f);
	}
	
	//Called after loading a save game, to set the vars
	public void afterLoad(float rot, Transform targ, float sx) {
		// Only the Y angle is restored; X and Z keep their current values, and sx replaces the
		// spawn scale on all three axes.
		myT.eulerAngles = new Vector3(myT.eulerAngles.x, rot, myT.eulerAngles.z);
		myTarget = targ;
		myT.localScale = new Vector3(sx, sx, sx);
	}
	
	public IEnumerator Start() {
		// Each axis grows by deltaTime per frame, so from 0.2 it takes about 1.8 seconds to pass
		// 2; the line after the loop snaps the scale to exactly 2.
		while(myT.localScale.x < 2) {
			myT.localScale = new Vector3(myT.localScale.x + Time.deltaTime, myT.localScale.y, myT.localScale.z);
			myT.localScale = new Vector3(myT.localScale.x, myT.localScale.y + Time.deltaTime, myT.localScale.z);
			myT.localScale = new Vector3(myT.localScale.x, myT.localScale.y, myT.localScale.z + Time.deltaTime);
			yield return null;
		}
		myT.localScale = new Vector3(2f, 2f, 2f);
	}
			
	public void doUpdate () {

		if(myTarget != null) {
			myLook = Quaternion.LookRotation(myTarget.position - myT.position);
			// Lerping by deltaTime times myRotSpeed turns the rocket gradually; at speed 5 and 60
			// fps, each frame closes about 8 percent of the remaining angle.
			myT.rotation = Quaternion.Lerp(myT.rotation, myLook, Time.deltaTime * myRotSpeed);
			myT.eulerAngles = new Vector3(myT.eulerAngles.x, myT.eulerAngles.y, 0);
		} else if(amHoming)
			findTarget();
		
		//move!
		myT.Translate(Vector3.forward * mySpeed * Time.deltaTime);
		
		//flicker my mesh
		rocketFlicker += .25f;
		// The counter runs 0.25, 0.5, 0.75, 1.0, then resets, so the int cast picks mesh 0, 0, 0,
		// 1, 0 in turn; myMeshes needs at least two entries.
		if(rocketFlicker > 1)
			rocketFlicker = 0;
		
		myMesh.mesh = myMeshes[(int) rocketFlicker];
		
	}
		
	public void setTarget(Transform t) {
		myTarget = t;	
	}
	
	public void bang() {	
		//Boom
		if(myType == "Nuke") {
			Instantiate(myWave, myT.position, myT.rotation);		
		}		
		else {
			// playSound adds 0.8, so this plays at 1.8.
			LevelManager.instance.SoundManager.playSound(9, 1);						
		}
		
		if(myParticles) {
			// Detaching the emitter before Destroy keeps its existing particles alive after the
			// rocket is gone.
			myParticles.transform.parent = null;
			myParticles.emit = false;
		}
		Destroy(this.gameObject);
	}
	
	//check if Not onscreen
	public void OnBecameInvisible() {
		//destroy if so
		Destroy(this.gameObject);
	}
	
	public void findTarget() {
		// The findingTarget flag blocks a second search while one is in progress.
		if(findingTarget)
			return;
		findingTarget = true;
		float lastDist = 999.9f;
		float myDist = 0;
		Transform myFinalTarget = null;
		for (int i = 0; i < LevelManager.instance.asteroids.Count; i++) {
			// Null entries are removed in place, with i stepped back so the next element is not
			// skipped; the asteroidsC loop only skips nulls.
			if(LevelManager.instance.asteroids[i] != null) {
				myDist = Vector3.Distance(myT.position, LevelManager.instance.asteroids[i].myT.position);
				if(myDist < lastDist) {
					lastDist = myDist;
					myFinalTarget = LevelManager.instance.asteroids[i].myT;
				}
			} else
				LevelManager.instance.asteroids.RemoveAt(i--);
		}
		
		if(myFinalTarget != null) {
			myTarget = myFinalTarget;
			findingTarget = false;
		} else {
			// If no asteroid is closer than 999.9, asteroidsC is searched the same way; if both
			// fail, the target stays null and doUpdate searches again next frame.
			lastDist = 999.9f;
			for (int i = 0; i < LevelManager.instance.asteroidsC.Count; i++) {
				if(LevelManager.instance.asteroidsC[i] != null) {
					myDist = Vector3.Distance(myT.position, LevelManager.instance.asteroidsC[i].myT.position);
					if(myDist < lastDist) {
						lastDist = myDist;
						myFinalTarget = LevelManager.instance.asteroidsC[i].myT;
					}
				}
			}
			if(myFinalTarget != null) {
				myTarget = myFinalTarget;
			}
			findingTarget = false;
		}				
	}
}
