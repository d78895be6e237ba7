/*
 * A tile sprite placed under a given parent that runs its action when tapped, ignoring presses
 * that turned into drags.
 */
using UnityEngine;

public class SpriteSet:MBehaviour {
	public SpriteRenderer[] sprite = new SpriteRenderer[2];
	public GenericTrigger action;
	bool isDragged;

	public SpriteSet SetFace( Sprite face , Transform parent,Vector3 _localposition,GenericTrigger _action )
	{
		// Setting transform.parent keeps the world transform, which can change the local scale, so
		// the scale read before reparenting is written back afterwards.
		var origscale = this.transform.localScale;
		this.sprite[0].sprite = face;
		this.transform.parent = parent;
		this.transform.localPosition = _localposition;
		this.action = _action;
		this.gameObject.SetActive(true);
		this.transform.localScale = origscale;
		return this;
	}
	public void SetAction( GenericTrigger _action)
	{
		this.action = _action;
	}
	/// <summary>
	/// Same as the other overload, but the current action stays as it is.
	/// </summary>
	public SpriteSet SetFace( Sprite face , Transform parent,Vector3 _localposition)
	{
		var origscale = this.transform.localScale;
		this.sprite[0].sprite = face;
		this.transform.parent = parent;
		this.transform.localPosition = _localposition;
		this.gameObject.SetActive(true);
		this.transform.localScale = origscale;
		return this;
	}
	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
	}
	void OnDrag(Vector2 delta)
	{
		this.isDragged = true;
	}
	public void OnPress(bool pressed)
	{
		if(pressed)
		{
			this.isDragged = false;
		}
		else if(!this.isDragged)
		{
			this.action.Invoke();
		}
	}
}
