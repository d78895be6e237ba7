/*
 * Shows leaderboards in a scrolling list. Server board data is parsed into RankData rows, and a
 * fixed set of RankItem slots is refilled as a sliding window over those rows. Two tab groups
 * choose the scope (RankType1) and the board (RankType2). Changing the board asks the server for
 * it and rebuilds in OnBoardLoaded, while changing only the scope rebuilds at once from data
 * already loaded. Every rebuild runs in the same order: ResetDataList, reset m_Start,
 * ResetItemList, reset the scroll panel, then refresh the player's own value and rank.
 */
using UnityEngine;

public struct RankData
{
	public int		Rank;
	public Texture		Head;
	public string		PlayerName;
	public string		TitleID;
	public string		CompareValue;

	/// <summary>
	/// Converts server rows one for one. Each nick is split on '|' into a name and an optional
	/// title ID, so "abc|T1" gives name "abc" and title "T1", while "abc" alone gets the default
	/// title. Coin boards format the score with MjCoinString and the others print it as a plain
	/// number. Head is always left null here.
	/// </summary>
	public static RankData[] Parse( ZallaDexLogin.Ranking[] input , bool isCoin = false )
	{
		RankData[] result = new RankData[input.Length];
		for( int i = 0 ; i < result.Length ; i++ )
		{
			result[i].Rank			= input[i].rank;
			result[i].Head			= null;
			string[] temp			= input[i].nick.Split('|');
			result[i].PlayerName		= temp[0];
			if( temp.Length > 1 )
			{
				result[i].TitleID	= temp[1];
			}
			else
			{
				result[i].TitleID	= "TLE00000";
			}
			result[i].CompareValue	= isCoin ? StringFunction.MjCoinString( input[i].score ) : input[i].score.ToString();
		}
		return result;
	}
}

public class P5UI_220_Rank : MonoBehaviour , IRadioSwitch
{
	public UIWidget		myButton;

	public enum RankType1
	{
		World , Friend , MyRank , Dump
	}
	public enum RankType2
	{
		Gold , Level , Point , Weekly , LastWeek , WWin , WGame
	}
	public RankType1				m_NowRankType1	= RankType1.World;
	public RankType2				m_NowRankType2	= RankType2.Gold;
	/// <summary>
	/// Scope and board shown before the latest board request; OnBoardLoaded restores them if that
	/// request fails.
	/// </summary>
	RankType1						m_LastRankType1;
	RankType2						m_LastRankType2;
	public RankItem[]				m_ItemList;
	public UIPanel					m_ScrollPanel;
	/// <summary>
	/// Index in m_DataList of the row shown by the first slot of m_ItemList.
	/// </summary>
	public int						m_Start;
	/// <summary>
	/// Parsed rows of the current board and scope, read by ResetItemList and flipDown.
	/// </summary>
	RankData[]						m_DataList;

	public UILabel					m_CompareTitle;
	public UILabel					m_CompareValue;
	public UILabel					m_RankValue;
	public UILabel					m_RankTime;

	/// <summary>
	/// Enlarges the tab button and raises its depth while the panel is open. OnDisable undoes both,
	/// so the two must stay paired.
	/// </summary>
	private void OnEnable()
	{
		NguiUtil.TweenSize( myButton , 1.25f , 8f , true );
		myButton.depth++;
	}

	private void OnDisable()
	{
		NguiUtil.TweenSize( myButton , 1f , 8f , true );
		myButton.depth--;
	}
	void Start () 
	{
		Loading.Show();
		// The first board shown is always the coin board, and OnInit builds the view once it
		// arrives.
		ZallaDexLogin.GameServer.retreiveLeaderboard( "coin" , OnInit );
	}

	void OnInit( string error , string message )
	{
		Loading.Hide();
		// On failure nothing is built, and the tabs keep their current values.
		if( error != null )
		{
			return;
		}
		m_NowRankType1	= RankType1.World;
		m_NowRankType2	= RankType2.Gold;
		ResetDataList();
		m_Start			= 0;
		ResetItemList();
		m_ScrollPanel.transform.localPosition		= new Vector3( 0 , 0 , 0 );
		m_ScrollPanel.clipOffset					= new Vector2( 0 , 0 );

		SetPlayerCompareValue();
		SetPlayerRank();
	}

	public void SetPlayerCompareValue()
	{
		// Coin-based boards (Gold, Weekly, LastWeek) use title text "22002" with coin formatting,
		// and the others use "22003" with plain numbers. Each board reads the player's own score
		// under the same key the board was fetched with.
		if( m_NowRankType2 == RankType2.Gold )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22002" );
			m_CompareValue.text	= StringFunction.MjCoinString( ZallaDexLogin.GameServer.readMyLongScore( "coin" ) );
		}
		if( m_NowRankType2 == RankType2.Level )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22003" );
			m_CompareValue.text	= ZallaDexLogin.GameServer.readMyLongScore( "playerLvl" ).ToString();
		}
		if( m_NowRankType2 == RankType2.Point )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22003" );
			m_CompareValue.text	= ZallaDexLogin.GameServer.readMyLongScore( "topPoint" ).ToString();
		}
		if( m_NowRankType2 == RankType2.Weekly )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22002" );
			m_CompareValue.text	= StringFunction.MjCoinString( ZallaDexLogin.GameServer.readMyLongScore( "week" ) );
		}
		if( m_NowRankType2 == RankType2.LastWeek )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22002" );
			m_CompareValue.text	= StringFunction.MjCoinString( ZallaDexLogin.GameServer.readMyLongScore( "lweek" ) );
		}
		if( m_NowRankType2 == RankType2.WWin )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22003" );
			m_CompareValue.text	= ZallaDexLogin.GameServer.readMyLongScore( "wwin" ).ToString();
		}
		if( m_NowRankType2 == RankType2.WGame )
		{
			m_CompareTitle.GetComponent<TextLocalization.LocalizedLabel>().changeText( "22003" );
			m_CompareValue.text	= ZallaDexLogin.GameServer.readMyLongScore( "wgame" ).ToString();
		}
	}

	public void SetPlayerRank()
	{
		// Uses the same board-to-key mapping as SetPlayerCompareValue, but reads the player's own
		// rank.
		if( m_NowRankType2 == RankType2.Gold )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "coin" ).ToString();
		}
		if( m_NowRankType2 == RankType2.Level )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "playerLvl" ).ToString();
		}
		if( m_NowRankType2 == RankType2.Point )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "topPoint" ).ToString();
		}
		if( m_NowRankType2 == RankType2.Weekly )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "week" ).ToString();
		}
		if( m_NowRankType2 == RankType2.LastWeek )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "lweek" ).ToString();
		}
		if( m_NowRankType2 == RankType2.WWin )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "wwin" ).ToString();
		}
		if( m_NowRankType2 == RankType2.WGame )
		{
			m_RankValue.text	= ZallaDexLogin.GameServer.readMyRank( "wgame" ).ToString();
		}
	}

	public void SetRankTime( string i_time )
	{
		m_RankTime.text	= i_time;
	}

	void ResetItemList()
	{
		// Slot i shows row m_Start + i, and slots past the end of the data are disabled. For
		// example, with 4 rows, m_Start 2 and 5 slots, slots 0 and 1 show rows 2 and 3, and slots
		// 2 to 4 are disabled.
		for( int i = 0 ; i < m_ItemList.Length ; i++ )
		{
			int showI	= m_Start + i;
			if( showI < m_DataList.Length )
			{
				RankData target	= m_DataList[showI];
				m_ItemList[i].Setup( target.Rank , target.Head , target.PlayerName , target.TitleID , target.CompareValue );
			}
			else
			{
				m_ItemList[i].Disable();
			}
		}
	}

	void Update()
	{
		// The panel's y position shows how far the list has been dragged. Past 200 the window
		// moves one row down; under 110 it moves one row up, unless it is already at the top.
		if( m_ScrollPanel.transform.localPosition.y > 200f )
		{
			flipDown();
		}
		else if( m_ScrollPanel.transform.localPosition.y < 110f && m_Start > 0 )
		{
			flipUp();
		}
	}

	void flipDown()
	{
		// Stops once m_Start + 10 reaches the row count. With 25 rows, m_Start can rise to 15 but
		// not to 16.
		if( m_Start + 10 >= m_DataList.Length )
		{
			return;
		}
		m_Start++;
		ResetItemList();
		// Moving the panel back by 60 and the clip offset forward by 60 keeps the visible rows in
		// place while the slot contents shift by one row.
		m_ScrollPanel.transform.localPosition	-= new Vector3( 0 , 60f , 0 );
		m_ScrollPanel.clipOffset				+= new Vector2( 0 , 60f );
	}

	void flipUp()
	{
		// Update calls this only while m_Start is above zero, so it never goes negative.
		m_Start--;
		ResetItemList();
		m_ScrollPanel.transform.localPosition	+= new Vector3( 0 , 60f , 0 );
		m_ScrollPanel.clipOffset				-= new Vector2( 0 , 60f );
	}

	/// <summary>
	/// idx 0 to 2 and -1 choose the scope, and idx 3 to 9 choose the board; for example, idx 7
	/// picks Point. Any other value changes nothing.
	/// </summary>
	public void SetPanel( int idx )
	{
		RankType1 next1	= m_NowRankType1;
		RankType2 next2	= m_NowRankType2;

		if( idx == 0 )
		{
			next1	= RankType1.World;
		}
		else if( idx == 1 )
		{
			next1	= RankType1.Friend;
		}
		else if( idx == 2 )
		{
			next1	= RankType1.Dump;
		}
		else if( idx == 3 )
		{
			next2	= RankType2.Gold;
		}
		else if( idx == 4 )
		{
			next2	= RankType2.Level;
		}
		else if( idx == 5 )
		{
			next2	= RankType2.Weekly;
		}
		else if( idx == 6 )
		{
			next2	= RankType2.LastWeek;
		}
		else if( idx == 7 )
		{
			next2	= RankType2.Point;
		}
		else if( idx == 8 )
		{
			next2	= RankType2.WWin;
		}
		else if( idx == 9 )
		{
			next2	= RankType2.WGame;
		}
		else if( idx == -1 )
		{
			next1	= RankType1.MyRank;
		}

		// A board change needs a server fetch and takes priority. A scope change alone re-reads
		// loaded data right away. Picking the tabs already shown does nothing.
		if( next2 != m_NowRankType2 )
		{
			m_LastRankType1	= m_NowRankType1;
			m_LastRankType2	= m_NowRankType2;
			m_NowRankType1	= next1;
			m_NowRankType2	= next2;
			Loading.Show();
			// Point has no branch of its own and uses this default key.
			string boardKey	= "topPoint";
			if( m_NowRankType2 == RankType2.Gold )
			{
				boardKey	= "coin";
			}
			else if( m_NowRankType2 == RankType2.Level )
			{
				boardKey	= "playerLvl";
			}
			else if( m_NowRankType2 == RankType2.Weekly )
			{
				boardKey	= "week";
			}
			else if( m_NowRankType2 == RankType2.LastWeek )
			{
				boardKey	= "lweek";
			}
			else if( m_NowRankType2 == RankType2.WWin )
			{
				boardKey	= "wwin";
			}
			else if( m_NowRankType2 == RankType2.WGame )
			{
				boardKey	= "wgame";
			}
			ZallaDexLogin.GameServer.retreiveLeaderboard( boardKey , OnBoardLoaded );
		}
		else if( next1 != m_NowRankType1 )
		{
			m_NowRankType1	= next1;
			m_NowRankType2	= next2;
			ResetDataList();
			m_Start			= 0;
			ResetItemList();
			m_ScrollPanel.transform.localPosition		= new Vector3( 0 , 0 , 0 );
			m_ScrollPanel.clipOffset					= new Vector2( 0 , 0 );
			SetPlayerCompareValue();
			SetPlayerRank();
		}
	}

	void OnBoardLoaded( string error , string message )
	{
		Loading.Hide();
		if( error != null )
		{
			// the list still shows the last board: back to its tabs, so the new one can be asked again
			m_NowRankType1	= m_LastRankType1;
			m_NowRankType2	= m_LastRankType2;
			return;
		}
		ResetDataList();
		m_Start						= 0;
		ResetItemList();
		m_ScrollPanel.transform.localPosition		= new Vector3( 0 , 0 , 0 );
		m_ScrollPanel.clipOffset					= new Vector2( 0 , 0 );
		SetPlayerCompareValue();
		SetPlayerRank();
	}

	void ResetDataList()
	{
		// This mapping must match the one in SetPanel, so that the data read here is the board
		// that was fetched.
		string boardKey	= "topPoint";
		if( m_NowRankType2 == RankType2.Gold )
		{
			boardKey	= "coin";
		}
		else if( m_NowRankType2 == RankType2.Level )
		{
			boardKey	= "playerLvl";
		}
		else if( m_NowRankType2 == RankType2.Weekly )
		{
			boardKey	= "week";
		}
		else if( m_NowRankType2 == RankType2.LastWeek )
		{
			boardKey	= "lweek";
		}
		else if( m_NowRankType2 == RankType2.WWin )
		{
			boardKey	= "wwin";
		}
		else if( m_NowRankType2 == RankType2.WGame )
		{
			boardKey	= "wgame";
		}
		// Gold, Weekly and LastWeek scores are coin amounts and are formatted as such.
		bool isCoin	= m_NowRankType2 == RankType2.Gold || m_NowRankType2 == RankType2.Weekly || m_NowRankType2 == RankType2.LastWeek;
		if( m_NowRankType1 == RankType1.World )
		{
			m_DataList	= RankData.Parse( ZallaDexLogin.GameServer.readLeaderboardTop( boardKey ) , isCoin );
		}
		else if( m_NowRankType1 == RankType1.Friend )
		{
			m_DataList	= RankData.Parse( ZallaDexLogin.GameServer.readLeaderboardFriends( boardKey ) , isCoin );
		}
		else
		{
			// MyRank and Dump both read this board.
			m_DataList	= RankData.Parse( ZallaDexLogin.GameServer.readLeaderboard( boardKey ) , isCoin );
		}
	}
}
