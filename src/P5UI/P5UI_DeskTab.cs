/*
 * Lets the player pick a table wallpaper from a carousel made of the default one plus each
 * wallpaper owned. Each OnEnable rebuilds m_ItemList, reusing existing item objects and cloning
 * the first item when more are needed, then centers the selected item after a short delay.
 * Centering an item selects it, and the apply button sets and saves that item's key as the
 * wallpaper.
 */
using UnityEngine;
using System.Collections;

public class P5UI_DeskTab : MonoBehaviour
{

	public GameObject		m_RightButton;
	public GameObject		m_LeftButton;
	public GameObject		m_ApplyButton;
	public UIScrollView		m_ScrollView;
	public UICenterOnChild	m_ScrollCenter;
	public DeskItem[]		m_ItemList;
	public int				m_NowSelectIndex;
	public int				m_NowCenterIndex;

	/// <summary>
	/// Makes sure the button listeners are assigned once, although OnEnable runs on every opening.
	/// </summary>
	bool inited;
	void Init()
	{
		inited							= true;
		m_ScrollCenter.onCenter 		= OnItemCenter;
		UIEventListener.Get(m_LeftButton).onClick 			= OnLeftArrowClick;
		UIEventListener.Get(m_RightButton).onClick 			= OnRightArrowClick;
		UIEventListener.Get(m_ApplyButton).onClick			= OnApplyClick;
	}

	private void OnEnable()
	{
		if( !inited )
		{
			Init();
		}
		DeskItem		defaultItem = m_ItemList[0];
		System.Collections.Generic.List<string> canItems	= new System.Collections.Generic.List<string>();
		// The default wallpaper always comes first, whether or not it is owned.
		canItems.Add("PICITD01");
		for( int i = 0 ; i < P5UI_210_Mall.wallpaper.Count ; i++ )
		{
			// A wallpaper counts as owned when its ItemList entry exists and holds a value above
			// 0.
			if( ZallaDexLogin.GameServer.ItemList[ P5UI_210_Mall.wallpaper[ i ] ] != null && ZallaDexLogin.GameServer.ItemList[ P5UI_210_Mall.wallpaper[ i ] ].AsInt > 0 )
			{
				canItems.Add( P5UI_210_Mall.wallpaper[ i ] );
			}
		}
		int count						= canItems.Count;
		DeskItem[]		newArray		= new DeskItem[ count ];
		newArray[0]						= defaultItem;
		newArray[0].Setup( "PICITD01" , false );		
		for( int i = 1 ; i < count ; i++ )
		{
			// Slot i reuses the existing object at the same index if there is one; otherwise the
			// first item is cloned.
			GameObject cloneItem			= ( m_ItemList.Length > i ) ? m_ItemList[i].gameObject : Instantiate( defaultItem.gameObject ) as GameObject;
			cloneItem.transform.parent			= m_ScrollView.transform;
			cloneItem.transform.localScale		= Vector3.one;
			// Items sit 270 apart along x from the first one, so item 2 is at 540 plus item 0's x.
			cloneItem.transform.localPosition	= new Vector3( 270 * i , 0f , 0f ) + m_ItemList[0].transform.localPosition;
			newArray[i]							= cloneItem.GetComponent<DeskItem>();
			newArray[i].Setup( canItems[ i ] , false );
		}
		m_ItemList						= newArray;
		for( int i = 0 ; i < m_ItemList.Length ; i++ )
		{
			// Every item, reused or new, gets Init and the click listener again.
			m_ItemList[i].Init();
			UIEventListener.Get( m_ItemList[i].gameObject ).onClick			= OnItemClick;
		}
		// Centers the stored selection after 0.3 seconds, and OnItemCenter then marks it selected.
		StartCoroutine( SetItemCenter( 0.3f , m_ItemList[ m_NowSelectIndex ].transform ) );
	}

	void OnItemCenter( GameObject i_Go )
	{
		// Centering is what selects: the old selection is cleared and the centered index becomes
		// selected, so arrows and item clicks select through CenterOn.
		m_NowCenterIndex		= System.Array.IndexOf( m_ItemList , i_Go.GetComponent< DeskItem >() );
		m_ItemList[ m_NowSelectIndex ].SetSelect( false );
		m_NowSelectIndex		= m_NowCenterIndex;
		m_ItemList[ m_NowSelectIndex ].SetSelect( true );
	}

	void OnLeftArrowClick( GameObject i_Go )
	{
		if( m_NowCenterIndex < m_ItemList.Length - 1 )
		{
			m_ScrollCenter.CenterOn( m_ItemList[ m_NowCenterIndex + 1 ].transform );
		}
	}

	void OnRightArrowClick( GameObject i_Go )
	{
		if( m_NowCenterIndex > 0 )
		{
			m_ScrollCenter.CenterOn( m_ItemList[ m_NowCenterIndex - 1 ].transform );
		}
	}

	void OnItemClick( GameObject i_Go )
	{
		m_ScrollCenter.CenterOn( i_Go.transform );
	}

	void OnApplyClick( GameObject i_Go )
	{
		// The chosen wallpaper is applied first and then saved.
		MjTextureController.instance.SetWallpaper( m_ItemList[ m_NowSelectIndex ].GetKeyText() );
		MjSave.save();
	}

	System.Collections.IEnumerator SetItemCenter( float i_Time , Transform i_Tran )
	{
		yield return new WaitForSeconds( i_Time );
		m_ScrollCenter.CenterOn( i_Tran );
	}
}
