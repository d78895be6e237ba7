/*
 * Shows the current mission from GameServer.LastMission with its progress and rewards, and lets
 * the player collect the reward once it is complete. Collect sends the mission ID to the server.
 * On success, the coin reward is credited and notices are shown. A query with ID 0 then reloads
 * the mission, and the panel refreshes itself through OnEnable.
 */
using UnityEngine;
using System.Text;
public class P5UI_310_Mission : MonoBehaviour
{
	public UIWidget		myButton;

	public UILabel		m_MissionInfo;
	public UILabel		CoinValue;
	public UILabel		ExpValue;
	public GameObject	m_DailyButton;
	public GameObject	m_ReceiveButton;
	
	private void OnDisable()
	{
		NguiUtil.TweenSize( myButton , 1f , 8f , true );
		myButton.depth--;
	}

	private void OnEnable()
	{
		NguiUtil.TweenSize( myButton , 1.25f , 8f , true );
		myButton.depth++;
		// A missionID of 0 means there is no mission: the text is cleared and the coin value and
		// collect button are hidden.
		if( ZallaDexLogin.GameServer.LastMission.missionID == 0 )
		{
			m_MissionInfo.text	= string.Empty;
			CoinValue.SetActive( false );
			m_ReceiveButton.SetActive( false );
		}
		else
		{
			CoinValue.SetActive( true );
			m_ReceiveButton.SetActive( true );
			ZallaDexLogin.Mission target		= ZallaDexLogin.GameServer.LastMission;
			// Shown progress is capped at count, so 7 of 5 is displayed as (5/5).
			if( target.complete > target.count )
			{
				target.complete	= target.count;
			}
			StringBuilder temp		= new StringBuilder();
			// Only the part of mName before the first '-' is used as the localization key.
			string[] nameArray		= target.mName.Split('-');
			temp.Append( TextLocalization.Language.text( nameArray[ 0 ] ) ).Append( "\n(" ).Append( target.complete ).Append( '/' ).Append( target.count ).Append( ')' );
			m_MissionInfo.text		= temp.ToString();
			CoinValue.text			= StringFunction.MjCoinString( target.coin );
			ExpValue.text			= target.xp.ToString( "N0" );
			m_ReceiveButton.SetActive( target.complete >= target.count );
		}
	}

	public void Collect()
	{
		// Repeats the no-mission and incomplete checks from OnEnable before contacting the server.
		if( ZallaDexLogin.GameServer.LastMission.missionID == 0 )
		{
			return;
		}
		if( ZallaDexLogin.GameServer.LastMission.complete < ZallaDexLogin.GameServer.LastMission.count )
		{
			return;
		}
		Loading.Show();
		ZallaDexLogin.GameServer.missionQuery( ZallaDexLogin.GameServer.LastMission.missionID , OnMissionReport );
	}

	void OnMissionReport( string error , string message )
	{
		// Loading is hidden here only on error; on success it stays up until OnMissionLoaded.
		if( error != null )
		{
			Loading.Hide();
			return;
		}
		// Coins are credited from LastMission before the reload query replaces it.
		MjSave.earnCurrency( InGameCurrency.coin , ZallaDexLogin.GameServer.LastMission.coin );
		ZallaDexLogin.Mission mission	= ZallaDexLogin.GameServer.LastMission;
		TextEffect.Notice( TextLocalization.Language.text( "earn" ) + "[0000D4]" + mission.xp.ToString( "N0" ) + " [FF0000]XP" );
		TextEffect.Notice( TextLocalization.Language.text( "earn" ) + "[0000D4]" + StringFunction.MjCoinString( mission.coin ) + "[-] " + TextLocalization.Language.text( "coin" ) );
		ZallaDexLogin.GameServer.missionQuery( 0 , OnMissionLoaded );
	}

	void OnMissionLoaded( string error , string message )
	{
		Loading.Hide();
		// the panel stays open: OnEnable refreshes it and raises the button once more
		myButton.depth--;
		OnEnable();
	}
}
