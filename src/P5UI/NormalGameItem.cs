using System;
using DarkTonic.MasterAudio;
using UnityEngine;

// One stage of the normal game list; a tap on an active one calls back with its key
public class NormalGameItem : MonoBehaviour
{
	public UILabel m_TaiValue;
	public UILabel m_DeValue;
	public UILabel m_Condition;
	public UILabel m_NeedCoin;
	public UILabel m_Stage;
	public UITexture m_Back;
	public Action<string> d_OnItemClick;

	string key;
	bool active;

	public void Setup(int tai, int de, string condition, int needCoin, int stage, string i_key, bool i_active)
	{
		key = i_key;
		active = i_active;
		m_TaiValue.text = StringFunction.MjCoinString(tai);
		m_DeValue.text = StringFunction.MjCoinString(de);
		m_Condition.text = condition;
		m_NeedCoin.text = StringFunction.MjCoinString(needCoin);
		m_Stage.text = stage.ToString();
		m_Back.color = active ? Color.white : Color.grey;
	}

	void OnClick()
	{
		if (!active || d_OnItemClick == null)
			return;
		MasterAudio.PlaySoundAndForget("Click");
		d_OnItemClick(key);
	}
}
