/*
 * A Unity component drives one asteroid on a flat y=0 plane. In a level scene it registers with
 * LevelManager and heads for the origin. When its hits run out from trigger contacts, it explodes
 * and may spawn children, then updates the wave percentage and destroys itself. On the "_Title"
 * scene it instead drifts to a random point and explodes there. Movement runs only when something
 * calls doUpdate, and collisions are ignored until Start clears amHit after 0.2 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Asteroid : MonoBehaviour {
	public MeshFilter myMesh;
	public MeshFilter myMeshGlow;
	public Mesh[] asteroidMeshes;
	public float speeds;
	private float[] colliderSizes= new float[]{0.3f,0.66f,0.99f,1.33f};
	public int meshNum;
	private Vector3 moveDir;
	public float mySpeed;
	private float myDist;
	private float myScale= 1f;
	public int score;
	public int size;
	public int hits= 1;
	public bool amBoss;
	public int numSmaller= 2;
	private bool planetHit;
	public Transform myT;
	public Transform myImage;
	public Renderer myGlow;
	public SphereCollider myCollider;
	public Transform myExplosion;
	public Transform smallAsteroids;
	public Transform fragmentAsteroids;
	/// <summary>
	/// Starts true so no contact counts during the first 0.2 seconds, and is set again while one
	/// contact is being handled.
	/// </summary>
	public bool amHit= true;
	private bool amLevel= true;
	private Vector3 newPosition;
	public virtual void Awake () {
		// False only on the scene named "_Title", which switches Awake and doUpdate to the
		// decorative drift-and-explode path.
		amLevel = (Application.loadedLevelName != "_Title");
		myT = transform;
		Vector3 startPos = myT.position;
		startPos.y = 0f;
		myT.position = startPos;
		myGlow.enabled = false;
		meshNum = UnityEngine.Random.Range(0,asteroidMeshes.Length);
		// The body and glow meshes always share the same randomly chosen index, which afterLoad
		// can later overwrite.
		myMesh.mesh = (myMeshGlow.mesh = asteroidMeshes[meshNum]);
		if (!amLevel)
		{
			speeds = UnityEngine.Random.Range(4f,12f);
			// Flattening a point on the 95-unit sphere gives a target in the y=0 plane at most 95
			// units from the origin.
			newPosition = (UnityEngine.Random.onUnitSphere * 95f);
			newPosition.y = 0f;
			moveDir = (newPosition - myT.position).normalized;
		}
		else
		{
			// Lowers the inspector speed by the current wave's entry before the random range below
			// is applied.
			speeds -= LevelManager.instance.wave_Speeds[LevelManager.instance.wave];
			LevelManager.instance.addAsteroid(this);
			name = "A_" + (Time.frameCount - LevelManager.instance.frameCountOffset);
			moveDir = (UnityEngine.Vector3.zero - myT.position).normalized;
		}
		// The final speed is random within a third below or half above the base, e.g. speeds 6
		// gives 4 to 9.
		mySpeed = UnityEngine.Random.Range(speeds / 1.5f,speeds * 1.5f);
	}
	public virtual void capSpeed ( float speed  )  {
		// Only the upper bound is capped, with a little random slack, e.g. speed 6 allows at most
		// 6.1 to 6.35, and a slower asteroid keeps its own speed.
		mySpeed = Mathf.Clamp(mySpeed,0f,speed + UnityEngine.Random.Range(0.1f,0.35f));
	}
	/// <summary>
	/// Restores a saved asteroid, and meshn must be a valid index into asteroidMeshes.
	/// </summary>
	public virtual void afterLoad ( float rot , int meshn , float speed  )  {
		meshNum = meshn;
		myMesh.mesh = (myMeshGlow.mesh = asteroidMeshes[meshNum]);
		Vector3 angles = myImage.eulerAngles;
		angles.y = rot;
		myImage.eulerAngles = angles;
		mySpeed = speed;
	}
	public virtual IEnumerator Start ()
	 {
		yield return new WaitForSeconds(0.2f);
		amHit = false;
		if (amBoss)
		{
			StartCoroutine(spawnTrail());
		}
	}
	public virtual void doUpdate ()
	 {
		// Off-screen asteroids move ten times faster, so they reach view quickly.
		if (myImage.renderer.isVisible)
		{
			myT.Translate(moveDir * mySpeed * Time.deltaTime);
		}
		else
		{
			myT.Translate(moveDir * mySpeed * 10f * Time.deltaTime);
		}
		myImage.Rotate(UnityEngine.Vector3.up * mySpeed * 4f * Time.deltaTime);
		if (amLevel)
		{
			myDist = UnityEngine.Vector3.Distance(myT.position,UnityEngine.Vector3.zero);
			// Reaching within 2 units of the origin removes the asteroid from the wave count
			// without an explosion.
			if (myDist < 2f)
			{
				LevelManager.instance.recalcWavePercentage(-1);
				Destroy(gameObject);
			}
		}
		else
		{
			myDist = UnityEngine.Vector3.Distance(myT.position,newPosition);
			if (myDist < 4f)
			{
				Instantiate(myExplosion,myT.position,myT.rotation);
				Destroy(gameObject);
			}
		}
	}
	/// <summary>
	/// Toggles the glow renderer on and off twice over 0.45 seconds.
	/// </summary>
	public virtual IEnumerator flash ()
	 {
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;
	}
	public virtual IEnumerator OnTriggerEnter ( Collider collision  )  {
		// HotSpot contacts are ignored entirely, and every other tag costs one hit, including
		// Asteroid contacts that do nothing else.
		if (!amHit && !collision.CompareTag("HotSpot"))
		{
			amHit = true;
			hits--;
			if (collision.CompareTag("Asteroid"))
			{
			}
			else if (collision.CompareTag("Planet"))
			{
				planetHit = true;
				LevelManager.instance.StartCoroutine(LevelManager.instance.planetHit(size,myT.position));
			}
			else if (collision.CompareTag("Moon"))
			{
				planetHit = true;
				LevelManager.instance.moonHit(size,myT.position);
			}
			else if (collision.CompareTag("Launcher"))
			{
				collision.SendMessage("bang");
			}
			else if (collision.CompareTag("Rocket"))
			{
				// Kill statistics, score and resources count only when a rocket delivers the final
				// hit.
				if (hits == 0)
				{
					GameManager.lastAsteroids++;
					GameManager.totalAsteroids++;
					GameManager.lastHits++;
					GameManager.totalHits++;
					GameManager.lastScore += score;
					if (GameManager.opt_gamemode != GameModes.LimitedMoney)
					{
						LevelManager.instance.resources += size;
					}
				}
				// Checked on every rocket contact, so each milestone fires while the total is
				// within five past it, e.g. 100 to 104.
				if (GameManager.totalAsteroids > 19999 && GameManager.totalAsteroids < 20005)
				{
					GameManager.inst.EarnAchievement("vg515844",100f);
				}
				else if (GameManager.totalAsteroids > 9999 && GameManager.totalAsteroids < 10005)
				{
					GameManager.inst.EarnAchievement("vg515834",100f);
				}
				else if (GameManager.totalAsteroids > 4999 && GameManager.totalAsteroids < 5005)
				{
					GameManager.inst.EarnAchievement("vg515824",100f);
				}
				else if (GameManager.totalAsteroids > 1999 && GameManager.totalAsteroids < 2005)
				{
					GameManager.inst.EarnAchievement("vg515314",100f);
				}
				else if (GameManager.totalAsteroids > 999 && GameManager.totalAsteroids < 1005)
				{
					GameManager.inst.EarnAchievement("vg515304",100f);
				}
				else if (GameManager.totalAsteroids > 499 && GameManager.totalAsteroids < 505)
				{
					GameManager.inst.EarnAchievement("vg515294",100f);
				}
				else if (GameManager.totalAsteroids > 249 && GameManager.totalAsteroids < 255)
				{
					GameManager.inst.EarnAchievement("vg515284",100f);
				}
				else if (GameManager.totalAsteroids > 99 && GameManager.totalAsteroids < 105)
				{
					GameManager.inst.EarnAchievement("vg515274",100f);
				}
				collision.SendMessage("bang",SendMessageOptions.DontRequireReceiver);
			}
			else if (collision.CompareTag("Shield"))
			{
				collision.SendMessage("Shrink");
			}
			else if (collision.CompareTag("Pickup"))
			{
				collision.SendMessage("bang");
				LevelManager.instance.wave_Specials[LevelManager.instance.wave - 1]++;
				LevelManager.instance.StartCoroutine(LevelManager.instance.setupSpecialItem(false));
			}
			if (hits == 0)
			{
				if (myExplosion && !planetHit)
				{
					Transform explosion = (Transform)Instantiate(myExplosion,myT.position,myT.rotation);
					explosion.localScale = myT.localScale * 1.2f;
					if (amLevel)
					{
						LevelManager.instance.SoundManager.playExplosion(UnityEngine.Random.Range(0,LevelManager.instance.SoundManager.Explosions.Length),UnityEngine.Random.Range(0.9f,1f));
					}
				}
				if (smallAsteroids && !planetHit && amLevel)
				{
					// Shrinking the collider stops further triggers during the 0.1 second wait
					// before the children are spawned.
					myCollider.radius = 0.001f;
					yield return new WaitForSeconds(0.1f);
					for (int i = 0; i < numSmaller; i++)
					{
						Vector3 pos = myT.position;
						pos.x += UnityEngine.Random.Range(-5f,5f);
						pos.z += UnityEngine.Random.Range(-5f,5f);
						Transform ast = (Transform)Instantiate(smallAsteroids,pos,UnityEngine.Quaternion.identity);
						ast.SendMessage("capSpeed",mySpeed);
						// Each child adds one to the wave percentage, and the -1 below removes
						// this asteroid, so a split into two is a net change of +1.
						LevelManager.instance.recalcWavePercentage(1);
					}
				}
				else if (fragmentAsteroids && amLevel)
				{
					Vector3 fragmentPos = myT.position;
					fragmentPos.x += UnityEngine.Random.Range(-5f,5f);
					fragmentPos.z += UnityEngine.Random.Range(-5f,5f);
					Transform fragment = (Transform)Instantiate(fragmentAsteroids,fragmentPos,UnityEngine.Quaternion.identity);
					fragment.SendMessage("capSpeed",mySpeed);
					LevelManager.instance.recalcWavePercentage(1);
				}
				if (amLevel)
				{
					LevelManager.instance.recalcWavePercentage(-1);
				}
				Destroy(gameObject);
			}
			else
			{
				// A surviving asteroid re-arms, so the next contact can take another hit.
				amHit = false;
			}
		}
	}
	public virtual IEnumerator spawnTrail ()
	 {
		while (true)
		{
			// Runs until the boss is destroyed, dropping a fragment every 1 to 3 seconds at half
			// the boss speed cap and excluding it from collision with the boss.
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f,3f));
			Vector3 pos = myT.position;
			pos.x += UnityEngine.Random.Range(-5f,5f);
			pos.z += UnityEngine.Random.Range(-5f,5f);
			Transform ast = (Transform)Instantiate(fragmentAsteroids,pos,UnityEngine.Quaternion.identity);
			ast.SendMessage("capSpeed",mySpeed / 2);
			Physics.IgnoreCollision(myCollider,ast.collider);
			LevelManager.instance.recalcWavePercentage(1);
		}
	}
}
