/*
 * Each frame after Setup, shows the seconds left rounded up; at zero it shuts down, then calls
 * back once.
 */
using UnityEngine;

// Counts whole seconds down on its label and calls back at 0
public class CountDownLabel : MBehaviour
{
	public UILabel label;

	float left;
	GenericTrigger onEnd;

	public void Setup(int seconds, GenericTrigger callback)
	{
		left = seconds;
		onEnd = callback;
		label.text = seconds.ToString();
		SetActive(true);
	}

	public void Shutdown()
	{
		onEnd = null;
		SetActive(false);
	}

	void Update()
	{
		if (onEnd == null)
			return;
		left -= Time.deltaTime;
		label.text = ((int)System.Math.Ceiling(left)).ToString();
		if (left <= 0)
		{
			// Kept aside because Shutdown clears onEnd, so the callback may call Setup anew.
			GenericTrigger cb = onEnd;
			Shutdown();
			cb();
		}
	}
}
