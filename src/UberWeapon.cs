/*
 * Widens a weapon's X and Z scale by 10 units per second until X reaches 26.5, then destroys it
 * once.
 */
using UnityEngine;

[System.Serializable]
public class UberWeapon : MonoBehaviour {
	private bool amHit = false;
	public Transform myT;
	
	public void Update () {
		if(myT.localScale.x < 26.5f) {
			float val = myT.localScale.x + Time.deltaTime * 10;
			myT.localScale = new Vector3(val, myT.localScale.y, myT.localScale.z + Time.deltaTime * 10);
		}
		else
			if(amHit == false)
				killMe();
	}
	
	public void killMe() {
		amHit = true;
		Destroy(this.gameObject);
	}
}
