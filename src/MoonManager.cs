/*
 * Swings myMoon between local x 8 and -8 while this object bobs along a small local path; the moon
 * tween's completion calls the opposite method, so the two chain forever from Start.
 */
using UnityEngine;

public class MoonManager : MonoBehaviour
{
	public GameObject myMoon;
	private Vector3[] moonPathUp = new Vector3[]
	{
		new Vector3(0,0,0), 
		new Vector3(0,2,0), 
		new Vector3(0,0,0)
		};
	
	private Vector3[] moonPathDown = new Vector3[]
	{	
		new Vector3(0,0,0), 
		new Vector3(0,-2,0), 
		new Vector3(0,0,0)
		};
	
	public void Start ()
	{
		moveRight();
	}
	
	public void moveRight ()
	{
		iTween.MoveTo(myMoon, iTween.Hash("x", 8f, "easetype", "easeInOutQuad", "islocal", true, "time", 5f, "oncomplete", "moveLeft", "oncompletetarget", gameObject));
		// Same five-second time as the moon tween, so each bob ends with its swing.
		iTween.MoveTo(gameObject, iTween.Hash("path", moonPathUp, "easetype", "easeInOutQuad", "islocal", true, "time", 5f));		
	}
	
	public void moveLeft ()
	{		
		iTween.MoveTo(myMoon, iTween.Hash("x", -8f, "easetype", "easeInOutQuad", "islocal", true, "time", 5f, "oncomplete", "moveRight", "oncompletetarget", gameObject));
		iTween.MoveTo(gameObject, iTween.Hash("path", moonPathDown, "easetype", "easeInOutQuad", "islocal", true, "time", 5f));
	}
}
