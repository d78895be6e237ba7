using System.Collections;
using UnityEngine;

// A die thrown from a height; it falls for a second and settles on a face 1..6
public class DiceRoll : MBehaviour
{
	public bool isDone { get; private set; }
	public int face { get; private set; }
	public Sprite[] faces;	// the art of the sides 1..6, the one up shown when it settles

	public void roll(Vector3 from)
	{
		isDone = false;
		SetActive(true);
		StartCoroutine(Throw(from));
	}

	IEnumerator Throw(Vector3 from)
	{
		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			transform.position = new Vector3(from.x, from.y * (1f - t), from.z);
			yield return null;
		}
		transform.position = new Vector3(from.x, 0f, from.z);
		face = Random.Range(1, 7);
		GetComponent<SpriteRenderer>().sprite = faces[face - 1];
		isDone = true;
	}
}
