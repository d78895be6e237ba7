/*
 * Fills one special-stage card from the given values and keeps its key and stage number for later
 * reads. Both numbers are shown with thousands separators, and a null banner leaves the texture
 * already set.
 */
using UnityEngine;

// One card of the special stages: info, title, banner, point and base, entry condition
public class InTimeItem : MonoBehaviour
{
	public UILabel m_Info;
	public UILabel m_Title;
	public UITexture m_Banner;
	public UILabel m_TaiValue;
	public UILabel m_DeValue;
	public UILabel m_Condition;
	public UILabel m_NeedCoin;
	public int stage;

	string key;

	public void Setup(string info, string title, Texture banner, int tai, int de, string condition, string needCoin, string i_key, int i_stage)
	{
		m_Info.text = info;
		m_Title.text = title;
		if (banner != null)
			m_Banner.mainTexture = banner;
		m_TaiValue.text = StringFunction.MjCoinString(tai);
		m_DeValue.text = StringFunction.MjCoinString(de);
		m_Condition.text = condition;
		m_NeedCoin.text = needCoin;
		key = i_key;
		stage = i_stage;
	}

	public string GetKeyText()
	{
		return key;
	}
}
