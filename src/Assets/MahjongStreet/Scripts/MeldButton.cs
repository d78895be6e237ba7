/*
 * A button showing three tile faces, either one face repeated or a set of faces. It greys while
 * held and on release runs its action, unless a drag happened after the press.
 */
using UnityEngine;

public class MeldButton:MBehaviour {
	public UI2DSprite[] faces = new UI2DSprite[3];
	UISprite mySprite;
	public GenericTrigger action;
	float origSize;
	Color origColor;
	Color greyColor;
	bool isDragged;

	void Start()
	{
		this.mySprite = GetComponent<UISprite>();
		this.origSize = this.transform.localScale.x;
		this.origColor = this.mySprite.color;
		// Half brightness of the original colour and fully opaque, so white becomes (0.5, 0.5,
		// 0.5, 1).
		this.greyColor = new Color(this.origColor.r*0.5f,this.origColor.g*0.5f,this.origColor.b*0.5f,1);
	}
	void OnDrag(Vector2 delta)
	{
		if(!this.isDragged)
		{
			this.mySprite.color = this.origColor;
		}
		this.isDragged = true;
	}
	public void OnPress(bool pressed)
	{
		if(pressed)
		{
			this.mySprite.color = this.greyColor;
			this.isDragged = false;
		}
		else if(!this.isDragged)
		{
			this.mySprite.color = this.origColor;
			this.action.Invoke();
		}
	}
	public void SetupPong(Vector3 position,Sprite _face)
	{
		this.transform.localPosition = position;
		for(int i = 0;i<this.faces.Length;++i)
		{
			this.faces[i].sprite2D = _face;
		}
		this.gameObject.SetActive(true);
	}
	public void SetupChow(Vector3 position,Sprite[] _face)
	{
		this.transform.localPosition = position;
		for(int i = 0;i<this.faces.Length;++i)
		{
			// _face needs at least as many entries as faces.
			this.faces[i].sprite2D = _face[i];
		}
		this.gameObject.SetActive(true);
	}
}
