/*
 * Spawns numAsteroids asteroids one at a time along a named path, one every spawnTime seconds, and
 * adds their count to LevelManager's challenge totals. It destroys itself after the last spawn.
 */
using UnityEngine;

[System.Serializable]
public class Challenge : MonoBehaviour
{

	public int numAsteroids = 10;

	public float spawnTime = 1f;

	public Transform[] asteroids;

	public string pathName = "Follow";

	private float spawnCountdown;

	private Transform ast;

	private Vector3[] myPath;

	public virtual void Start()
	{
		spawnCountdown = spawnTime;
		myPath = iTweenPath.GetPath(pathName);
		LevelManager.instance.num_challenge_astroids += numAsteroids;
		LevelManager.instance.num_challenge_astroids_start = LevelManager.instance.num_challenge_astroids;
	}

	public virtual void Update()
	{
		// The countdown stops while helpPause is set. With numAsteroids 0 nothing spawns and the
		// spawner is never destroyed.
		if (numAsteroids != 0 && !LevelManager.instance.helpPause)
		{
			spawnCountdown -= Time.deltaTime;
			if (spawnCountdown < 0)
			{
				ast = (Transform)Instantiate(asteroids[UnityEngine.Random.Range(0, asteroids.Length)], iTween.PointOnPath(myPath, 0f), Quaternion.identity);
				// Each asteroid is given the same path name, so it follows the route it was placed
				// on.
				ast.SendMessage("setPathName", pathName);
				numAsteroids--;
				if (numAsteroids == 0)
				{
					Object.Destroy(gameObject);
				}
				else
				{
					spawnCountdown = spawnTime;
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
