/*
 * Drives one asteroid of a challenge wave: it moves along a named iTween path, spins, and is
 * destroyed when it reaches the end or is hit by a Rocket. Awake picks a random mesh, sets the
 * speed and registers the asteroid with LevelManager. afterLoad can then override those choices.
 * Each doUpdate call advances it along the path.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AsteroidChallenge : MonoBehaviour
{

	public MeshFilter myMesh;

	public MeshFilter myMeshGlow;

	public Mesh[] asteroidMeshes;

	public float speeds;

	private float[] colliderSizes = new float[] { 0.3f, 0.66f, 0.99f, 1.33f };

	public int meshNum;

	private Vector3 moveDir;

	public float mySpeed;

	private float myDist;

	private float myScale = 1f;

	public int score;

	public int size;

	private bool planetHit;

	public Transform myT;

	public Transform myImage;

	public Renderer myGlow;

	public SphereCollider myCollider;

	public Transform myExplosion;

	public Transform smallAsteroids;

	public bool amHit = true;

	private Vector3[] myPath;

	private float myPercentage;

	public virtual void Awake()
	{
		myT = transform;
		Vector3 startPos = myT.position;
		startPos.y = 0f;
		myT.position = startPos;
		myGlow.enabled = false;
		meshNum = UnityEngine.Random.Range(0, asteroidMeshes.Length);
		myMesh.mesh = myMeshGlow.mesh = asteroidMeshes[meshNum];
		// The current wave's speed entry is subtracted, so speeds 5 with a wave entry of 1 gives
		// 4.
		speeds -= LevelManager.instance.wave_Speeds[LevelManager.instance.wave];
		mySpeed = speeds;
		LevelManager.instance.addAsteroidC(this);
		// The name counts frames from LevelManager's offset rather than from startup.
		name = "AC_" + (Time.frameCount - LevelManager.instance.frameCountOffset);
	}

	public virtual void setPathName(string path)
	{
		myPath = iTweenPath.GetPath(path);
	}

	public virtual void capSpeed(float speed)
	{
		// The cap gets a random 0.1–0.3 added, so capSpeed(2) limits the speed to somewhere
		// between 2.1 and 2.3; it never goes below zero.
		mySpeed = Mathf.Clamp(mySpeed, 0f, speed + UnityEngine.Random.Range(0.1f, 0.3f));
	}

	/// <summary>
	/// Replaces the random mesh and the Awake speed with stored values, and sets only the image's Y
	/// rotation.
	/// </summary>
	public virtual void afterLoad(float rot, int meshn, float speed)
	{
		meshNum = meshn;
		myMesh.mesh = myMeshGlow.mesh = asteroidMeshes[meshNum];
		Vector3 angles = myImage.eulerAngles;
		angles.y = rot;
		myImage.eulerAngles = angles;
		mySpeed = speed;
	}

	public virtual IEnumerator Start()
	{
		// amHit starts true, so hits are ignored for the first 0.2 seconds.
		yield return new WaitForSeconds(0.2f);
		amHit = false;
	}

	public virtual void doUpdate()
	{
		if (myPercentage < 1 && myPath != null)
		{
			// Progress is a 0–1 path fraction: at mySpeed 5 it grows by 0.03 per second, so the
			// full path takes about 33 seconds.
			myPercentage += Time.deltaTime * mySpeed * 0.006f;
			myT.position = iTween.PointOnPath(myPath, myPercentage);
			myImage.Rotate(Vector3.up * mySpeed * 4f * Time.deltaTime);
		}
		else
		{
			// Also runs on the first call if setPathName was never called.
			Object.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Blinks the glow on twice, 0.15 seconds per step, and leaves it off.
	/// </summary>
	public virtual IEnumerator flash()
	{
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;
	}

	public virtual void OnTriggerEnter(Collider collision)
	{
		if (!amHit && collision.CompareTag("Rocket"))
		{
			// Set first, so further trigger contacts in the same or later frames are ignored.
			amHit = true;
			GameManager.lastAsteroids++;
			GameManager.totalAsteroids++;
			GameManager.lastHits++;
			GameManager.totalHits++;
			GameManager.lastScore += 100;
			LevelManager.instance.challengeKill();
			// Each milestone fires for any total in a window of five, e.g. 100 to 104 for the
			// lowest one.
			if (GameManager.totalAsteroids > 19999 && GameManager.totalAsteroids < 20005)
			{
				GameManager.inst.EarnAchievement("vg515844", 100f);
			}
			else if (GameManager.totalAsteroids > 9999 && GameManager.totalAsteroids < 10005)
			{
				GameManager.inst.EarnAchievement("vg515834", 100f);
			}
			else if (GameManager.totalAsteroids > 4999 && GameManager.totalAsteroids < 5005)
			{
				GameManager.inst.EarnAchievement("vg515824", 100f);
			}
			else if (GameManager.totalAsteroids > 1999 && GameManager.totalAsteroids < 2005)
			{
				GameManager.inst.EarnAchievement("vg515314", 100f);
			}
			else if (GameManager.totalAsteroids > 999 && GameManager.totalAsteroids < 1005)
			{
				GameManager.inst.EarnAchievement("vg515304", 100f);
			}
			else if (GameManager.totalAsteroids > 499 && GameManager.totalAsteroids < 505)
			{
				GameManager.inst.EarnAchievement("vg515294", 100f);
			}
			else if (GameManager.totalAsteroids > 249 && GameManager.totalAsteroids < 255)
			{
				GameManager.inst.EarnAchievement("vg515284", 100f);
			}
			else if (GameManager.totalAsteroids > 99 && GameManager.totalAsteroids < 105)
			{
				GameManager.inst.EarnAchievement("vg515274", 100f);
			}
			// The rocket is told "bang" if it has a receiver; otherwise nothing fails.
			collision.SendMessage("bang", SendMessageOptions.DontRequireReceiver);
			if (myExplosion && !planetHit)
			{
				// The explosion copies the asteroid's pose at 1.2 times its scale, and a random
				// explosion sound plays with a random second argument between 0.9 and 1.
				Transform explosion = (Transform)Instantiate(myExplosion, myT.position, myT.rotation);
				explosion.localScale = myT.localScale * 1.2f;
				LevelManager.instance.SoundManager.playExplosion(UnityEngine.Random.Range(0, LevelManager.instance.SoundManager.Explosions.Length), UnityEngine.Random.Range(0.9f, 1f));
			}
			Object.Destroy(gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
