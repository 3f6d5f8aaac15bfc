/*
 * Destroys the parent object once this renderer is off every camera.
 */
using UnityEngine;

public class RenderBoundCheck : MonoBehaviour
{
	public void OnBecameInvisible ()
	{
		Destroy(transform.parent.gameObject);
	}
}
