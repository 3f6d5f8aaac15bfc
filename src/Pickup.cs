/*
 * Moves a scorable pickup in along local x to 27, hovers ten seconds, then flies back out to 100,
 * spinning its pivot throughout and halting while the game or help is paused. It stays invincible
 * until eight seconds after first becoming visible, or not at all on a saved game; while
 * invincible, hits and game over leave it alive. A rocket hit scores once, and bang destroys the
 * pivot object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pickup : MonoBehaviour
{
	public Transform myT;
	public Renderer myGlow;
	public Transform myPivot;
	public AudioSource myAudio;
	public string myType = "";
	public bool keepUpright;
	private bool amInvincible = true;
	private float deltaDec = 2;
	/// <summary>
	/// Starts true so triggers before Start runs cannot score; Start clears it and the first rocket
	/// hit sets it again.
	/// </summary>
	private bool amHit = true;
	/// <summary>
	/// Only measured when checkDist is set; left at 100 it keeps doHelpStuff from showing help.
	/// </summary>
	private float pickupDist = 100;
	private bool checkDist;
	private bool haveHit;
	private float myLife;

	public IEnumerator Start ()
	{
		myLife = Time.time + 2;
		myGlow.enabled = false;
		float rndRY;
		if (!GameManager.savedGame)
		{
			rndRY = Random.Range(0, 360);
			Vector3 pivotEuler = myPivot.eulerAngles;
			pivotEuler.y = rndRY;
			myPivot.eulerAngles = pivotEuler;
		}
		else amInvincible = false;
		
		amHit = false;
		
		if (GameManager.firstSatellite || GameManager.firstUFO || GameManager.firstShuttle) checkDist = true;
		
		while (myT.localPosition.x > 27)
		{
			Vector3 pos = myT.localPosition;
			pos.x = myT.localPosition.x - Time.deltaTime * deltaDec;
			myT.localPosition = pos;
			// Inbound speed decays from 2 by 0.022 per second, floored at 0.5.
			deltaDec = Mathf.Clamp(deltaDec - Time.deltaTime * 0.022f, 0.5f, 2);
			
			myPivot.Rotate(Vector3.up * Time.deltaTime * 8);
			if (keepUpright)
			{
				Vector3 euler = myT.localEulerAngles;
				// Counter-rotates myT against the pivot's spin so it keeps the same facing.
				euler.y = -myPivot.eulerAngles.y;
				myT.localEulerAngles = euler;
			}
			yield return null;
			
			// Holds this coroutine in place during pauses, muting the audio until play resumes.
			while (LevelManager.instance.gamePause || LevelManager.instance.helpPause) 
			{
				if (!audio.mute) audio.mute = true;
				yield return null;
			}
			
			if (audio.mute) audio.mute = false;
			
			if (LevelManager.instance.gameOver) bang();
			
			if (checkDist) pickupDist = Vector3.Distance(myT.position, Vector3.zero);
		}
		
		float countdown = 10.0f;
		while (countdown > 0)
		{
			myPivot.Rotate(Vector3.up * Time.deltaTime * 8);
			if (keepUpright)
			{
				Vector3 euler = myT.localEulerAngles;
				euler.y = -myPivot.eulerAngles.y;
				myT.localEulerAngles = euler;
			}
			countdown -= Time.deltaTime;
			yield return null;
			
			while (LevelManager.instance.gamePause || LevelManager.instance.helpPause) 
			{
				if (!audio.mute) audio.mute = true;
				yield return null;
			}
			
			if (audio.mute) audio.mute = false;
			
			if (LevelManager.instance.gameOver) bang();
		}
		
		while (myT.localPosition.x < 100)
		{
			Vector3 pos = myT.localPosition;
			pos.x = myT.localPosition.x + Time.deltaTime * deltaDec;
			myT.localPosition = pos;
			deltaDec = Mathf.Clamp(deltaDec + Time.deltaTime * 0.022f, 0.5f, 2);
			
			myPivot.Rotate(Vector3.up * Time.deltaTime * 8);
			if (keepUpright)
			{
				Vector3 euler = myT.localEulerAngles;
				euler.y = -myPivot.eulerAngles.y;
				myT.localEulerAngles = euler;
			}
			yield return null;
			
			while (LevelManager.instance.gamePause || LevelManager.instance.helpPause) 
			{
				if (!audio.mute) audio.mute = true;
				yield return null;
			}
			
			if (audio.mute) audio.mute = false;
			
			if (LevelManager.instance.gameOver) bang();
		}
	}
	
	public void Update ()
	{
		// Destroys the pickup after any trigger contact once it is vulnerable, scored, and at
		// least two seconds old.
		if (!amInvincible && amHit && myLife < Time.time && haveHit) 
		{
			haveHit = false;
			bang();
		}
	}
	
	public IEnumerator flash ()
	{
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = true;
		yield return new WaitForSeconds(0.15f);
		myGlow.enabled = false;	
	}
	
	public void bang ()
	{
		if (!amInvincible) Destroy(myPivot.gameObject);
	}
	
	public void OnTriggerEnter (Collider collision)
	{
		haveHit = true;
		// Any non-rocket contact destroys a vulnerable pickup without scoring.
		if (!collision.CompareTag("Rocket") && !amInvincible) Destroy(myPivot.gameObject);
		
		// amHit lets one rocket score at most once; an invincible pickup still scores but
		// survives.
		if (!amHit && collision.CompareTag("Rocket"))
		{
			amHit = true;
			// An empty myType skips the type counters but still counts the hit and adds 500.
			if (myType == "UFO")
			{
				GameManager.lastUFOs++;
				GameManager.totalUFOs++;
			}
			else if (myType == "Satellite")
			{
				GameManager.lastSatellites++;
				GameManager.totalSatellites++;
			}
			else if (myType == "Shuttle")
			{
				GameManager.lastShuttles++;
				GameManager.totalShuttles++;
			}
			GameManager.lastHits++;
			GameManager.totalHits++;
			GameManager.lastScore += 500;
			LevelManager.instance.AddPickup(myType, myT.position);
			
			collision.SendMessage("bang", SendMessageOptions.DontRequireReceiver);	
			bang();
		}
	}
	
	public IEnumerator OnBecameVisible ()
	{
		yield return new WaitForSeconds(8);

		amInvincible = false;
		doHelpStuff();
	}
	
	public void doHelpStuff ()
	{
		// Help for a pickup type is shown once, and only if the pickup had come within 80 units of
		// the origin.
		if (pickupDist < 80 && checkDist)
		{
			checkDist = false;
			if (GameManager.firstSatellite == true && myType == "Satellite") LevelManager.instance.StartCoroutine(LevelManager.instance.showHelp("satellite"));
			else if (GameManager.firstUFO == true && myType == "UFO") LevelManager.instance.StartCoroutine(LevelManager.instance.showHelp("ufo"));
			else if (GameManager.firstShuttle == true && myType == "Shuttle") LevelManager.instance.StartCoroutine(LevelManager.instance.showHelp("shuttle"));
		}
	}
}
