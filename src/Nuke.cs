/*
 * Widens this object each frame, x and z growing 0.1 per frame from 0.1 past 6.1 (about sixty
 * frames), then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Nuke : MonoBehaviour 
{
	public Transform myT;	
	public Renderer myRenderer;
	public Collider myCollider;

	public void Awake ()
	{
		myT.localScale = new Vector3(0.1f, 1, 0.1f);
	}
	
	public IEnumerator Start ()
	{
		Color col = myRenderer.material.GetColor("_TintColor");
		while (myT.localScale.x < 6.1f)
		{
			Vector3 scaleX = myT.localScale;
			scaleX.x = myT.localScale.x + 0.1f;
			myT.localScale = scaleX;
			Vector3 scaleZ = myT.localScale;
			scaleZ.z = myT.localScale.z + 0.1f;
			myT.localScale = scaleZ;
			// Fades only after width passes 2.2, losing full alpha in one second.
			if (myT.localScale.x > 2.2f) col.a = Mathf.Clamp(col.a - Time.deltaTime, 0, 1);
			myRenderer.material.SetColor("_TintColor", col);
			yield return null;
		}
		Destroy(gameObject);
	}
	
	public void bang ()
	{
		
	}
}
