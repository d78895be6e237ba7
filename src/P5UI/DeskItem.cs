using UnityEngine;

// One wallpaper of the desk tab: its picture, the selection frame and the in-use mark
public class DeskItem : MonoBehaviour
{
	public UISprite m_Icon;
	public GameObject m_Select;
	public GameObject m_InUse;

	string key;

	public void Init()
	{
		m_InUse.SetActive(key == MjSave.instance.wallpaper);
	}

	public void Setup(string i_key, bool selected)
	{
		key = i_key;
		m_Icon.spriteName = i_key;
		SetSelect(selected);
	}

	public void SetSelect(bool selected)
	{
		m_Select.SetActive(selected);
	}

	public string GetKeyText()
	{
		return key;
	}
}
