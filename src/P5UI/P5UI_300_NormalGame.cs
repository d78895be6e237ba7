/*
 * Stage list panel: Start hooks each item's click delegate, and OnEnable refills the first three
 * items each time the panel is enabled.
 */
using UnityEngine;

public class P5UI_300_NormalGame : MBehaviour 
{
	public NormalGameItem[]			m_ItemList;

	// Use this for initialization
	void Start () 
	{
		for( int i = 0 ; i < m_ItemList.Length ; i++ )
		{
			m_ItemList[i].d_OnItemClick			= OnItemClick;
		}
	}

	private void OnEnable()
	{
		// Requires m_ItemList to hold at least three entries, or indexing throws.
		m_ItemList[0].Setup( 1111 , 2222 , "Condition A" , 3333 , 1 , "Normal Stage One" , true );
		m_ItemList[1].Setup( 4444 , 5555 , "Condition B" , 6666 , 2 , "Normal Stage Two" , true );
		m_ItemList[2].Setup( 7777 , 8888 , "Condition C" , 9999 , 3 , "Normal Stage Three" , false );
	}

	/// <summary>
	/// The key is ignored, so every item starts the same single-player game.
	/// </summary>
	void OnItemClick( string i_key )
	{
		MjGameControl.GameMode		= GameMode.SinglePlayer;
		OpenPanelButton.Open( null );
		MjHUD.instance.SetActive( false );
		MjGameControl.instance.StartGame();
	}

}
