using System.Collections;
using UnityEngine;

// An effect shown at a place; it releases itself after it has played
public class GFX : MBehaviour
{
	public void Setup(Vector3 position)
	{
		transform.position = position;
		SetActive(true);
		StartCoroutine(Play());
	}

	IEnumerator Play()
	{
		yield return new WaitForSeconds(1f);
		Release();
	}
}
