using UnityEngine;

// Base of the game's pooled and switchable behaviours
public class MBehaviour : MonoBehaviour
{
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	// Hands the object back to the pool
	public void Release()
	{
		gameObject.SetActive(false);
	}
}
