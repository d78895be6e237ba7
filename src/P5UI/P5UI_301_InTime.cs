/*
 * Builds a carousel of four play-mode entries and starts a game from the entry that is clicked.
 * OnEnable splits a localized text on '|' into stageInfo, works out two stage levels from the
 * saved coins and wins, and fills the items. Start wires the item clicks, and Init wires the
 * centering and arrow callbacks. A click copies the item's stage and the stageInfo values into
 * MainHall statics, sets the game mode, hides the HUD and starts the game.
 */
using UnityEngine;
using System.Collections;

public class P5UI_301_InTime : MonoBehaviour
{

	public GameObject		m_BannerButton;
	public GameObject		m_RightButton;
	public GameObject		m_LeftButton;
	public UIScrollView		m_ScrollView;
	public UICenterOnChild	m_ScrollCenter;
	public InTimeItem[]		m_ItemList;
	public int				m_NowCenterIndex;

	public GameObject coinUp;
	public GameObject xpUP;

	/// <summary>
	/// Index 0 is the first item's title and index 1 is read as the difficulty. Indices 2 and 3 go
	/// to MainHall.xUp and cUp and toggle xpUP and coinUp. Index 4 is the first item's first Setup
	/// argument.
	/// </summary>
	string[] stageInfo;
	int estage;

	/// <summary>
	/// Wins needed for each stage in the first level loop, indexed by stage.
	/// </summary>
	static int[] winRequired = { 0, 0, 1, 2, 5, 8, 16, 32, 64, 128, 168, 200, 256, 512, 1028, 2048, 4198, 9888, 14088, 20188, 28888 };
	private void OnEnable()
	{
		stageInfo = TextLocalization.Language.text( "estage" ).Split( '|' );
		// With fewer than five fields, the later index reads would fail, so a fixed five-field
		// array is used instead.
		if( stageInfo.Length < 5 )
		{
			stageInfo = new string[] { "特別關卡", "19", string.Empty, string.Empty, string.Empty };
		}
		// Index 0 is always replaced with its own localized text.
		stageInfo[0] = TextLocalization.Language.text( "specialstg" );

		int estage = 0;
		// Climbs while the player has 50 times the next stage's point value in coins and at least
		// winRequired[estage] wins, up to 18. For example, with 3 wins the check fails at
		// winRequired[4], which is 5, so estage stays at 4 or below.
		for (; estage<18 && MjSave.instance.coin >= MjConfig.PointValue(estage + 1) * 50 && MjSave.instance.win >= winRequired[estage]; estage++) ;

		int eStagePoint = MjConfig.PointValue( estage );
		// The local variable hides the field, so its result is copied in here for OnItemClick.
		this.estage = estage;
		int estage5 = 0;
		// This second level checks only coins and goes up to 38, so it can exceed estage.
		for (; estage5 < 38 && MjSave.instance.coin >= MjConfig.PointValue(estage5 + 1) * 50; estage5++) ;
		
		m_ItemList[0].Setup( stageInfo[4] , stageInfo[0] , null , eStagePoint , eStagePoint * 3 , TextLocalization.Language.text( "entercondition" ) , StringFunction.MjCoinString( eStagePoint * 50 ) + TextLocalization.Language.text( "coin" ) , "estage" , estage );
		// Items 1 to 3 all share the point value and stage taken from estage5.
		eStagePoint = MjConfig.PointValue(estage5);
		m_ItemList[1].Setup( string.Empty , TextLocalization.Language.text( "godMode" ) , null , eStagePoint , eStagePoint * 3 , string.Empty , TextLocalization.Language.text("adsFree") , "estage5" , estage5 );

		m_ItemList[2].Setup( string.Empty , TextLocalization.Language.text( "singleMatch" ), null, eStagePoint, eStagePoint * 3, string.Empty, string.Empty, "singleMatch", estage5);
		m_ItemList[3].Setup( string.Empty , TextLocalization.Language.text( "fourMatch" ), null, eStagePoint, eStagePoint * 3, string.Empty, string.Empty, "fourMatch", estage5);

		// An empty field 3 or 2 hides the coinUp or xpUP marker.
		coinUp.SetActive( stageInfo[3] != string.Empty );
		xpUP.SetActive( stageInfo[2] != string.Empty );
	}

	void Start()
	{
		Init();
		for( int i = 0 ; i < m_ItemList.Length ; i++ )
		{
			UIEventListener.Get( m_ItemList[i].gameObject ).onClick			= OnItemClick;
		}
	}

	public void Init()
	{
		m_ScrollCenter.onCenter 		= OnItemCenter;

		UIEventListener.Get(m_BannerButton).onClick 		= OnBannerClick;
		UIEventListener.Get(m_LeftButton).onClick 			= OnLeftArrowClick;
		UIEventListener.Get(m_RightButton).onClick 			= OnRightArrowClick;
	}

	void OnItemCenter( GameObject i_Go )
	{
		// Records the centered item so that the arrows can step from it.
		m_NowCenterIndex		= System.Array.IndexOf( m_ItemList , i_Go.GetComponent< InTimeItem >() );
	}

	public void SetBannerTexture( Texture i_Texture )
	{
		m_BannerButton.GetComponent<UITexture>().mainTexture		= i_Texture;
	}

	void OnBannerClick( GameObject i_Go )
	{
		Debug.Log("P5UI_301 OnBannerClick");
	}

	/// <summary>
	/// The left arrow centers the next item in the array and the right arrow the previous one, and
	/// each stops at its end.
	/// </summary>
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

	/// <summary>
	/// The item's key text picks the mode. Only "estage" uses the difficulty parsed from
	/// stageInfo[1], which is 0 if it doesn't parse. The other three use a fixed value, and only
	/// "estage5" turns godMode on.
	/// </summary>
	void OnItemClick( GameObject i_Go )
	{
		InTimeItem item	= i_Go.GetComponent<InTimeItem>();
		if( item.GetKeyText() == "estage" )
		{
			MainHall.godMode		= false;
			MjGameControl.GameMode	= GameMode.SinglePlayer;
			int useStage		= item.stage;
			estage = useStage;
			int diff = 0;
			int.TryParse(stageInfo[1], out diff);
			MainHall.extraStage		= useStage;
			MainHall.eStageDiff		= diff;
			MainHall.xUp			= stageInfo[2];
			MainHall.cUp			= stageInfo[3];
			// All MainHall values and the game mode are set before StartGame runs.
			OpenPanelButton.Open( null );
			MjHUD.instance.SetActive( false );
			MjGameControl.instance.StartGame();
		}
		else if( item.GetKeyText() == "estage5" )
		{
			MjGameControl.GameMode = GameMode.SinglePlayer;
			MainHall.godMode = true;
			int useStage		= item.stage;
			this.estage = useStage;
			MainHall.extraStage = useStage;
			MainHall.eStageDiff = 19;
			MainHall.xUp			= stageInfo[2];
			MainHall.cUp			= stageInfo[3];
			OpenPanelButton.Open( null );
			MjHUD.instance.SetActive( false );
			MjGameControl.instance.StartGame();
		}
		else if( item.GetKeyText() == "singleMatch" )
		{
			MjGameControl.GameMode = GameMode.SingleMatch;
			MainHall.godMode = false;
			int useStage		= item.stage;
			this.estage = useStage;
			MainHall.extraStage = useStage;
			MainHall.eStageDiff = 19;
			MainHall.xUp			= stageInfo[2];
			MainHall.cUp			= stageInfo[3];
			OpenPanelButton.Open( null );
			MjHUD.instance.SetActive( false );
			MjGameControl.instance.StartGame();
		}
		else if( item.GetKeyText() == "fourMatch" )
		{
			MjGameControl.GameMode = GameMode.FourMatch;
			MainHall.godMode = false;
			int useStage		= item.stage;
			this.estage = useStage;
			MainHall.extraStage = useStage;
			MainHall.eStageDiff = 19;
			MainHall.xUp			= stageInfo[2];
			MainHall.cUp			= stageInfo[3];
			OpenPanelButton.Open( null );
			MjHUD.instance.SetActive( false );
			MjGameControl.instance.StartGame();
		}
	}

	System.Collections.IEnumerator SetItemCenter( float i_Time , Transform i_Tran )
	{
		// Waits i_Time seconds, then centers the given item.
		yield return new WaitForSeconds( i_Time );
		m_ScrollCenter.CenterOn( i_Tran );
	}

}
