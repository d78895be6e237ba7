/*
 * Popup with an icon and a localized message followed by an amount. Start wires the button and
 * opens it with "stone" and 10, and a click only logs the type and value OpenWindow stored.
 */
using UnityEngine;

public class P5UI_212_upgrade : MonoBehaviour
{
	
	public GameObject		m_UpgradeButton;

	public UISprite			m_Icon;
	public UILabel			m_message;
	
	private string			m_type;
	private int				m_value;
	
	void Start()
	{
		Init();
		OpenWindow("stone",10);
	}

	public void Init()
	{
		UIEventListener.Get(m_UpgradeButton).onClick 			= OnUpgradeClick;
	}

	public void OpenWindow(string i_type,int i_value)
	{
		gameObject.SetActive(true);
		m_type = i_type;
		m_value = i_value;
		// Types other than "coin" or "stone" keep the previous sprite.
		if(i_type=="coin")
		{
			m_Icon.spriteName = "ICNIT000";
		}
		else if(i_type=="stone")
		{
			m_Icon.spriteName = "ICNIT001";
		}
		m_Icon.MakePixelPerfect();
		m_message.text = TextLocalization.Language.text("21200")+i_value.ToString();
	}


	void OnUpgradeClick(GameObject i_Go)
	{
		Debug.Log("P5UI_212 OnUpgradeClick , type = "+m_type+" , "+m_value.ToString());
	}
}
