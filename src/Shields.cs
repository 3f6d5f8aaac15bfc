/*
 * Animates a shield: each hit shrinks it until it is disabled, Reset grows it back, and both start
 * a fading sound.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Shields : MonoBehaviour {		
	private bool amHit = false;
	public Transform myT;
	public AudioSource myAudio;
	
	public IEnumerator Shrink() {
		if(amHit == false) {
			amHit = true;
			
			// Above 4.5 a hit takes 0.5 off X and Z, e.g. 6 to 5.5, then ignores hits for 0.4
			// seconds; otherwise the shield resets to 3 and is disabled.
			if(myT.localScale.x > 4.5f) {
				StartCoroutine(soundFXRampUp(0.2f));
				myT.localScale = new Vector3(myT.localScale.x - .5f, myT.localScale.y, myT.localScale.z - .5f);
				yield return new WaitForSeconds(0.4f);
				amHit = false;	
			} else {
				myT.localScale = new Vector3(3, 1, 3);
				gameObject.active = false;
			}
		}				
	}
	
	public IEnumerator Reset(float size) {
		amHit = true;
		StartCoroutine(soundFXRampUp(0.2f));
		float scale = 3f;
		while(myT.localScale.x < size) {
			myT.localScale = new Vector3(scale, 1, scale);
			scale += Time.deltaTime * 10;
			yield return null;			
		}
		myT.localScale = new Vector3(size, 1, size);
		amHit = false;
	}			
	
	public IEnumerator soundFXRampUp(float speed) {
		myAudio.volume = 1;
		myAudio.Play();
		while(myAudio.volume > 0) {
			// At speed 0.2, volume falls from 1 to 0 in about 5 seconds.
			myAudio.volume -= Time.deltaTime * speed;	
			yield return null;
		}
		myAudio.Stop();
	}
}
