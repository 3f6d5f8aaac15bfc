/*
 * Swaps in the meshes from index 1 onward, one every delay seconds, then destroys itself; 4 meshes
 * at 0.2 take 0.6 seconds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Explosion : MonoBehaviour
{

	public MeshFilter myMesh;

	public Mesh[] myMeshes;

	public float delay = 0.2f;

	public virtual IEnumerator Start()
	{
		for (int i = 1; i < myMeshes.Length; i++)
		{
			yield return new WaitForSeconds(delay);
			myMesh.mesh = myMeshes[i];
		}
		Object.Destroy(gameObject);
		yield return null;
	}

	public virtual void Main()
	{
	}
}
