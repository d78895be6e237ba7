/*
 * Activity banner window: OpenWindow sets the title, optionally replaces the banner texture and
 * stores a key that a banner click only logs.
 */
using UnityEngine;

public class P5UI_Act : MonoBehaviour
{

	public UILabel			m_TitleMessage;
	public UITexture		m_BannerButton;

	private string			m_key;
	
	void Start()
	{
		Init();
		OpenWindow("Go To Studio",null,"http://www.studio.example/");
	}

	public void Init()
	{
		UIEventListener.Get(m_BannerButton.gameObject).onClick 	= OnBannerClick;
	}

	public void OpenWindow(string i_message,Texture i_Texture,string i_key)
	{
		gameObject.SetActive(true);
		m_TitleMessage.text 	= i_message;
		// A null texture keeps whatever the banner already shows.
		if(i_Texture != null)
		{
			m_BannerButton.mainTexture = i_Texture;
		}
		m_key = i_key;
	}


	void OnBannerClick(GameObject i_Go)
	{
		Debug.Log("P5UI_Act OnBannerClick , key = "+m_key);
	}
}
