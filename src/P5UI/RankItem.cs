/*
 * Fills and shows one ranking row, or hides it. A missing portrait falls back to MjFriend's
 * default picture, and the title is shown by sprite name.
 */
using UnityEngine;

// One row of the ranking: place, portrait, name, title, value
public class RankItem : MonoBehaviour
{
	public UILabel m_Rank;
	public UITexture m_Head;
	public UILabel m_Name;
	public UISprite m_Title;
	public UILabel m_Value;

	public void Setup(int rank, Texture head, string playerName, string titleId, string value)
	{
		m_Rank.text = rank.ToString();
		m_Head.mainTexture = head ?? MjFriend.DefaultPortrait;
		m_Name.text = playerName;
		m_Title.spriteName = titleId;
		m_Value.text = value;
		gameObject.SetActive(true);
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
