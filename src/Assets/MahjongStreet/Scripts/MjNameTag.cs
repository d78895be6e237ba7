/*
 * Fills in and shows a player name tag: the name, a wind icon chosen by index 0 to 3, and
 * optionally a score label and a picture toggle.
 */
using UnityEngine;

public class MjNameTag : MBehaviour
{
	public UILabel nameLabel;

	public UISprite windSprite;

	public UILabel[] otherLabels = new UILabel[0];
	public UISprite[] otherSprites = new UISprite[0];


	private static string[] sprites = new string[]{"PICmaj58","PICmaj59","PICmaj60","PICmaj61"};


	public void Setup(string name,int wind)
	{
		this.nameLabel.text = name; 
		this.windSprite.spriteName = sprites[wind];
		this.gameObject.SetActive(true);
	}
	public void Setup(string name,string score,int wind,bool showPic)
	{
		this.nameLabel.text = name; 
		this.windSprite.spriteName = sprites[wind];
		this.gameObject.SetActive(true);
		// The extra arrays start empty, so this overload needs at least one entry in each.
		this.otherLabels[0].text = score;
		this.otherSprites[0].enabled = showPic;
	}
}
