/*
 * Shows the end-of-hand score screen for a four-seat game and settles seat 0's coins. Setup turns
 * six bit-mask words in win into a point total and a signed coin change. It sends these as a JSON
 * report to the server and at once starts scoreSequence, which lists each scoring bit with
 * half-second pauses and then shows each seat's gain or loss. Coins, records and the play count
 * change only in OnBattleReport, after the server answers; that handler may also show an ad and
 * chains an achievement query into trophy collection. scoreSequence waits for the loading screen
 * to close before it enables the buttons, so the buttons appear only after the report is answered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using DarkTonic.MasterAudio;
using GameSecurity;
using LitJson;
using TextLocalization;
using ZallaDexAds;
using ZallaDexLogin;

public class MjScoring : MBehaviour {
	public UISyncTextList textList;
	public UITextList scoreList;
	public GameObject hand;
	/// <summary>
	/// Needs at least 17 slots, because scoreSequence copies the winner's Hand[0..16] into them one
	/// to one.
	/// </summary>
	public UI2DSprite[] handSprites = new UI2DSprite[17];
	/// <summary>
	/// Slots are ordered relative to the winner: slot i shows seat (start+i)%4, so slot 0 is always
	/// the winner when there is one.
	/// </summary>
	public MjNameTag[] nametags = new MjNameTag[4];
	public UILabel scoreLabel;
	public UILabel scoreTitle;
	public GameObject nextButton;
	public GameObject quitButton;

	/// <summary>
	/// Running total of points, added to only by AppendPoint during scoreSequence; reset to 0
	/// before the listing starts.
	/// </summary>
	int point;
	/// <summary>
	/// Both start values are overwritten in Setup, which keeps baseScore at three times pointScore.
	/// </summary>
	int baseScore = 3;
	int pointScore = 1;
	int winner;
	/// <summary>
	/// Kept after Setup so OnConfirmResend can send the same payload again and OnBattleReport can
	/// read its "point" entry.
	/// </summary>
	JSONClass result;
	/// <summary>
	/// Signed coin change for seat 0; it goes into the save only after the server accepts the
	/// report.
	/// </summary>
	int coinChange;
	/// <summary>
	/// The Dictionary indexer throws on an unknown key, so Setup clears any coinUp or xpUp code
	/// that is not in this table before the later lookups run.
	/// </summary>
	static Dictionary<string, float> multiplier = new Dictionary<string, float>(){
		{"ITC00",1.1f},
		{"ITC01",1.2f},
		{"ITC02",1.3f},
		{"ITC03",1.4f},
		{"ITC04",1.5f},
		{"ITC05",1.6f},
		{"ITC06",1.7f},
		{"ITC07",1.8f},
		{"ITC08",1.9f},
		{"ITE00",1.1f},
		{"ITE01",1.2f},
		{"ITE02",1.3f},
		{"ITE03",1.4f},
		{"ITE04",1.5f},
		{"ITE05",1.6f},
		{"ITE06",1.7f},
		{"ITE07",1.8f},
		{"ITE08",1.9f},
	};

	/// <summary>
	/// win must hold at least six masks when _winner is 0 or more; a negative _winner means no
	/// winner, and then win is not read here.
	/// </summary>
	public void Setup( int _winner, int loser, int east, int chain, int[] win)
	{
		// The extra stage takes precedence when it is 0 or more; otherwise the active stage sets
		// the coin value of one point.
		this.pointScore = MjConfig.PointValue(MainHall.extraStage < 0 ? MainHall.activeStage : MainHall.extraStage);
		this.baseScore = this.pointScore * 3;
		this.winner = _winner;

		if(MjGameControl.coinUp != null && !multiplier.ContainsKey(MjGameControl.coinUp))
		{
			MjGameControl.coinUp = null;
		}
		if(MjGameControl.xpUp != null && !multiplier.ContainsKey(MjGameControl.xpUp))
		{
			MjGameControl.xpUp = null;
		}

		// Hides the table view so the score panel is the only thing showing.
		MjDiscard.instance.SetActive(false);
		GoUtil.SetActive(MjGameControl.instance.players,false);
		MjGameControl.instance.tileLeftLabel.cachedGameObject.SetActive(false);


		this.textList.textLabel.text = string.Empty;
		this.textList.Clear();
		this.scoreList.textLabel.text = string.Empty;
		this.scoreList.Clear();
		this.scoreLabel.text = string.Empty;
		this.scoreTitle.text = string.Empty;
		this.nextButton.SetActive(false);
		this.quitButton.SetActive(false);

		this.hand.SetActive(false);

		// With no winner, rotation starts from seat 0.
		var start = winner < 0 ? 0 : winner;

		for(int i = 0;i<4;++i)
		{
			// Seat label example: start 2, i 1, east 1 gives seat 3 and label (4+3-1)%4 = 2; the
			// added 4 keeps the value non-negative before the modulo.
			nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],string.Empty,(4+start+i-east)%4,false);
		}

		this.gameObject.SetActive(true);

		// A fresh payload for each hand, so no keys carry over from the previous report.
		result = new JSONClass();
		int resultPoint = 0;
		this.coinChange = 0;
		if(winner >= 0)
		{
			for(int i = 0;i<win.Length;++i)
			{
				result["win"+i].AsInt = win[i];
			}
			// Weights per mask word are 1, 2, 4, 5, 8 and 16 per set bit; for example two bits in
			// win[0] and one in win[1] give 2 + 2 = 4.
			resultPoint = GoUtil.BitCount(win[0]) + GoUtil.BitCount(win[1])*2 + GoUtil.BitCount(win[2])*4 + GoUtil.BitCount(win[3])*5 + GoUtil.BitCount(win[4])*8 + GoUtil.BitCount(win[5])*16;

			// An east winner gets 1 more point plus 2 per chain; with chain 2 that is 1 + 4 = 5
			// more.
			if(_winner == east)
			{
				resultPoint += 1;
				if(chain > 0)
				{
					resultPoint += chain*2;
				}
			}
		}
		result["point"].AsInt = resultPoint;

		if(_winner < 0)
		{
			result["winner"].AsInt = 0;
		}
		else if(_winner == 0)
		{
			if(GoUtil.HasBit(win[0],19))//jichong
			{
				result["winner"].AsInt = 2;
				// Example: pointScore 10, baseScore 30, resultPoint 4 gives (40+30)*3 = 210; if
				// east is another seat and chain is 1, it becomes 210 + 30 = 240.
				this.coinChange = (resultPoint*this.pointScore + this.baseScore)*3;
				if(MjGameControl.east != 0)
				{
					this.coinChange += (1+MjGameControl.chain*2) * this.pointScore;
				}
			}
			else
			{
				result["winner"].AsInt = 1;
				this.coinChange = resultPoint*this.pointScore + this.baseScore;
				if(MjGameControl.east == loser)
				{
					this.coinChange += (1+MjGameControl.chain*2) * this.pointScore;
				}
			}
		}
		else
		{
			if(GoUtil.HasBit(win[0],19))//jichong
			{
				result["winner"].AsInt = 7;
				// Seat 0 loses a single share here, not the tripled amount that a winning seat 0
				// collects.
				this.coinChange = -(resultPoint*this.pointScore + this.baseScore);
				if(MjGameControl.east == 0)
				{
					this.coinChange -= (1+MjGameControl.chain*2) * this.pointScore;
				}
			}
			else if(loser == 0)
			{
				this.coinChange = -(resultPoint*this.pointScore + this.baseScore);
				result["winner"].AsInt = 5;
				if(MjGameControl.east == 0)
				{
					this.coinChange -= (1+MjGameControl.chain*2) * this.pointScore;
				}
			}
			else
			{
				// Another seat paid the winner, so seat 0's coinChange stays 0.
				result["winner"].AsInt = 6;
			}
		}

		// The bonus applies only to gains, and the cast truncates: 240 * 1.5 = 360, while 25 * 1.1
		// = 27.5 becomes 27.
		if(this.coinChange > 0 && MjGameControl.coinUp != null)
		{
			this.coinChange = (int)(this.coinChange*multiplier[MjGameControl.coinUp]);
		}

		result["coin"].AsInt = this.coinChange;
		result["map"].AsInt = MainHall.activeStage;
		if(MjGameControl.xpUp != null)
		{
			result["xpUp"].AsFloat = multiplier[MjGameControl.xpUp];
		}

		// OnBattleReport hides this loading screen; scoreSequence polls Loading.isShowing before
		// it enables the buttons.
		Loading.Show();
		GameServer.reportBattle(result,OnBattleReport);

		StartCoroutine(this.scoreSequence(_winner,loser,east,chain,win));
	}

	/// <summary>
	/// Runs when the server answers the report; coins and records are updated only on the success
	/// branch.
	/// </summary>
	void OnBattleReport(string error,string message)
	{
		Loading.Hide();
		if(error != null)
		{
			// Nothing is saved on failure; confirming sends the same result object again and comes
			// back to this handler.
			ConfirmationWindow.Create(Language.text("reportFail"),this.OnConfirmResend);
		}
		else
		{
			if(this.coinChange > 0)
			{
				MjSave.earnCurrency(InGameCurrency.coin,this.coinChange);
			}
			else if(this.coinChange < 0)
			{
				MjSave.pay(new ItemCost(InGameCurrency.coin,-this.coinChange));
			}

			// topPoint is the best point total seen on a winning hand for seat 0.
			if(this.winner == 0 && this.result["point"].AsInt > MjSave.instance.topPoint)
			{
				MjSave.instance.topPoint = this.result["point"].AsInt;
			}
			if(MjSave.instance.coin > MjSave.instance.topCoin)
			{
				MjSave.instance.topCoin = MjSave.instance.coin;
			}
			if(this.winner == 0)
			{
				MjSave.instance.win ++;
			}

			// Counts successful reports across sessions; the first one stores 1.
			int playCount = 1;
			if(PlayerPrefs.HasKey("playCount"))
			{
				playCount = PlayerPrefs.GetInt("playCount")+1;
			}
			PlayerPrefs.SetInt("playCount",playCount);

			if(!MainHall.godMode)
			{
				// Ads are skipped in god mode and once the "gemBought" achievement value reaches
				// 12000.
				if(GameServer.Achieve["gemBought"] == null || GameServer.Achieve["gemBought"].AsInt < 12000)
				{
					float playRate = 0.25f;
					float girlRate = 0.4f;
					// A localisation entry that returns its own key is taken as unset, so the
					// default rate stays; a text that does not parse sets the rate to 0, because
					// float.TryParse writes 0 on failure.
					if(Language.text("ad1") != "ad1")
					{
						float.TryParse(Language.text("ad1"),out playRate);
					}
					if(Language.text("ad2") != "ad2")
					{
						float.TryParse(Language.text("ad2"),out girlRate);
					}
					float cRate = 0.5f;
					if(Language.text("cbrate") != "cbrate")
					{
						float.TryParse(Language.text("cbrate"),out cRate);
					}
					float aRate = 0.5f;
					if(Language.text("admobRate") != "admobRate")
					{
						float.TryParse(Language.text("admobRate"),out aRate);
					}
					// Makes aRate a cumulative threshold: rn below cRate shows Chartboost, below
					// cRate+aRate shows Admob, otherwise AppLovin; with both defaults at 0.5 the
					// threshold is 1.0.
					aRate+=cRate;


					// The first 25 plays use playRate (default 0.25); later plays use girlRate
					// (default 0.4).
					if(playCount <= 25)
					{
						if(Random.value < playRate)
						{
							float rn = Random.value;
							if(rn < cRate)
							{
								AdsController.showChartboost();
							}
							else if(rn < aRate)
							{
								AdsController.showAdmob();
							}
							else
							{
								AdsController.showApplovin();
							}
						}
					}
					else
					{
						if(Random.value < girlRate)
						{
							float rn = Random.value;
							if(rn < cRate)
							{
								AdsController.showChartboost();
							}
							else if(rn < aRate)
							{
								AdsController.showAdmob();
							}
							else
							{
								AdsController.showApplovin();
							}
						}
					}
				}
			}
				

			// Runs for every accepted report, whether or not an ad was shown.
			GameServer.achieveQuery(OnAchieveUpdated);
		}
	}
	void OnAchieveUpdated(string error,string message)
	{
		// The error argument is ignored; each trophy that is achieved but not collected gets its
		// own collection request.
		for(int i = 0 ; i < GameServer.Trophy.Length; ++i)
		{
			if(GameServer.Trophy[i].achieved && !GameServer.Trophy[i].collected)
			{
				GameServer.trophyQuery(GameServer.Trophy[i].TrophyName,OnTrophyCollected);
			}
		}
	}

	/// <summary>
	/// Failed collections are dropped silently; on success the message text is placed into the
	/// notice.
	/// </summary>
	void OnTrophyCollected(string error,string message)
	{
		if(error != null)
		{
			return;
		}
		TextEffect.Notice(Language.text(new string[]{"getItem",message}));
	}
	/// <summary>
	/// Declining leaves the loading screen hidden and nothing saved, so the coroutine goes on to
	/// show the buttons.
	/// </summary>
	void OnConfirmResend(bool confirm)
	{
		if(confirm)
		{
			Loading.Show();
			GameServer.reportBattle(result,OnBattleReport);
		}
	}

	/// <summary>
	/// Parameters are the same values Setup received; each AppendPoint is followed by a 0.5 s wait
	/// so lines appear one by one.
	/// </summary>
	IEnumerator scoreSequence(int winner,int loser, int east, int chain, int[] win)
	{
		yield return new WaitForSeconds(0.5f);
		// No winner: one line, one sound, then buttons; this path does not wait for the loading
		// screen.
		if(winner < 0)
		{
			this.textList.Add("流局");
			MasterAudio.PlaySoundAndForget("x"+MjGameControl.soundID[0]);
			yield return new WaitForSeconds(0.5f);
			// SingleMatch gets only the quit button here.
			if(MjGameControl.GameMode != GameMode.SingleMatch)
			{
				this.nextButton.SetActive(true);
			}
			this.quitButton.SetActive(true);
			yield break;
		}

		List<string> strList = new List<string>();

		for(int i = 0 ; i < 17; ++i)
		{
			this.handSprites[i].sprite2D = MjGameControl.instance.players[winner].Hand[i].sprite;
		}

		var start = winner < 0 ? 0 : winner;

		// Same rotation as in Setup, now also marking the winner's and loser's tags.
		for(int i = 0;i<4;++i)
		{
			nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],string.Empty,(4+start+i-east)%4,winner==(start+i)%4 || loser == (start+i)%4);
		}

		this.hand.SetActive(true);
		this.point = 0;

		// The chain is listed twice at chain points each, which matches the chain*2 used in Setup.
		if(winner == east)//东场 有台子
		{
			AppendPoint("RESULT01","１台",1);

			strList.Add(MjGameControl.resultSound+"01");
			yield return new WaitForSeconds(0.5f);

			if(chain > 0)
			{
				AppendPoint("RESULT02",StringFunction.toFullWidthString(chain)+"台",chain);
				yield return new WaitForSeconds(0.5f);
				AppendPoint("RESULT04",StringFunction.toFullWidthString(chain)+"台",chain);
				yield return new WaitForSeconds(0.5f);
			}
		}

		// Masks are listed from the highest weight (win[5], 16 each) down to win[0] (1 each); only
		// bits 1 and up are checked in each word.
		if(win[5] != 0)
		{
			if(GoUtil.HasBit(win[5],1))
			{
				AppendPoint("RESULT41","１６台",16);

				strList.Add(MjGameControl.resultSound+"16");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[5],2))
			{
				AppendPoint("RESULT40","１６台",16);

				strList.Add(MjGameControl.resultSound+"33");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[5],3))
			{
				AppendPoint("RESULT38","１６台",16);

				strList.Add(MjGameControl.resultSound+"32");
				yield return new WaitForSeconds(0.5f);
			}
		}

		if(win[4] != 0)
		{
			if(GoUtil.HasBit(win[4],1))
			{
				AppendPoint("RESULT36","８台",8);

				strList.Add(MjGameControl.resultSound+"24");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],2))
			{
				AppendPoint("RESULT35","８台",8);

				strList.Add(MjGameControl.resultSound+"29");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],3))
			{
				AppendPoint("RESULT37","８台",8);

				strList.Add(MjGameControl.resultSound+"30");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],4))
			{
				AppendPoint("RESULT34","８台",8);

				strList.Add(MjGameControl.resultSound+"34");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],5))
			{
				AppendPoint("RESULT33","８台",8);

				strList.Add(MjGameControl.resultSound+"23");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],6))
			{
				AppendPoint("RESULT32","８台",8);

				strList.Add(MjGameControl.resultSound+"27");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],7))
			{
				AppendPoint("RESULT31","８台",8);

				strList.Add(MjGameControl.resultSound+"26");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],8))
			{
				AppendPoint("RESULT29","８台",8);

				strList.Add(MjGameControl.resultSound+"31");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[4],9))
			{
				AppendPoint("RESULT30","８台",8);

				strList.Add(MjGameControl.resultSound+"25");
				yield return new WaitForSeconds(0.5f);
			}
		}

		// Any nonzero win[3] adds a single 5-point line, however many bits are set.
		if(win[3] != 0)
		{
			AppendPoint("RESULT28","５台",5);

			strList.Add(MjGameControl.resultSound+"22");
			yield return new WaitForSeconds(0.5f);
		}

		if(win[2] != 0)
		{
			if(GoUtil.HasBit(win[2],1))
			{
				AppendPoint("RESULT24","４台",4);

				strList.Add(MjGameControl.resultSound+"28");
				yield return new WaitForSeconds(0.5f);
			}

			if(GoUtil.HasBit(win[2],2))
			{
				AppendPoint("RESULT25","４台",4);

				strList.Add(MjGameControl.resultSound+"19");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[2],3))
			{
				AppendPoint("RESULT26","４台",4);

				strList.Add(MjGameControl.resultSound+"20");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[2],4))
			{
				AppendPoint("RESULT27","４台",4);

				strList.Add(MjGameControl.resultSound+"21");
				yield return new WaitForSeconds(0.5f);
			}
		}

		if(win[1] != 0)
		{
			if(GoUtil.HasBit(win[1],1))
			{
				AppendPoint("RESULT23","２台",2);

				strList.Add(MjGameControl.resultSound+"14");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[1],2))
			{
				AppendPoint("RESULT22","２台",2);

				strList.Add(MjGameControl.resultSound+"35");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[1],3))
			{
				AppendPoint("RESULT21","２台",2);

				strList.Add(MjGameControl.resultSound+"17");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[1],4))
			{
				AppendPoint("RESULT20","２台",2);

				strList.Add(MjGameControl.resultSound+"13");
				yield return new WaitForSeconds(0.5f);
			}
		}

		if(win[0] != 0)
		{
			if(GoUtil.HasBit(win[0],1))
			{
				AppendPoint("RESULT19","１台",1);

				strList.Add(MjGameControl.resultSound+"10");
				yield return new WaitForSeconds(0.5f);
			}
			// This line adds points but queues no sound.
			if(GoUtil.HasBit(win[0],2))
			{
				AppendPoint("RESULT18","１台",1);

				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],3))
			{
				AppendPoint("RESULT17","１台",1);

				strList.Add(MjGameControl.resultSound+"11");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],4))
			{
				AppendPoint("RESULT16","１台",1);

				strList.Add(MjGameControl.resultSound+"37");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],5))
			{
				AppendPoint("RESULT15","１台",1);

				strList.Add(MjGameControl.resultSound+"09");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],6))
			{
				AppendPoint("RESULT43","１台",1);

				strList.Add(MjGameControl.resultSound+"06");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],7))
			{
				AppendPoint("RESULT44","１台",1);

				strList.Add(MjGameControl.resultSound+"06");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],8))
			{
				AppendPoint("RESULT45","１台",1);

				strList.Add(MjGameControl.resultSound+"06");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],9))
			{
				AppendPoint("RESULT50","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],10))
			{
				AppendPoint("RESULT51","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],11))
			{
				AppendPoint("RESULT52","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],12))
			{
				AppendPoint("RESULT53","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],13))
			{
				AppendPoint("RESULT46","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],14))
			{
				AppendPoint("RESULT47","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],15))
			{
				AppendPoint("RESULT48","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],16))
			{
				AppendPoint("RESULT49","１台",1);

				strList.Add(MjGameControl.resultSound+"05");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],17))
			{
				AppendPoint("RESULT09","１台",1);

				strList.Add(MjGameControl.resultSound+"04");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],18))
			{
				AppendPoint("RESULT08","１台",1);

				strList.Add(MjGameControl.resultSound+"04");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],19))
			{
				AppendPoint("RESULT06","１台",1);

				strList.Add(MjGameControl.resultSound+"02");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],20))
			{
				AppendPoint("RESULT05","１台",1);

				strList.Add(MjGameControl.resultSound+"03");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],21))
			{
				AppendPoint("RESULT07","１台",1);

				strList.Add(MjGameControl.resultSound+"38");
				yield return new WaitForSeconds(0.5f);
			}
			if(GoUtil.HasBit(win[0],22))
			{
				AppendPoint("RESULT11","１台",1);

				strList.Add(MjGameControl.resultSound+"12");
				yield return new WaitForSeconds(0.5f);
			}
		}

		// A winning hand with no listed bits still gets an explicit zero line.
		if(this.point == 0)
		{
			AppendPoint("RESULT42","０台",0);

			strList.Add(MjGameControl.resultSound+"39");
			yield return new WaitForSeconds(0.5f);
		}

		// All queued sounds are played together after the listing, in the order they were added.
		MjGameControl.playSoundList(strList);

		// Example: point 4, pointScore 10, baseScore 30 gives tScore 70; with win[0] bit 19 set,
		// the winner's gain is 210.
		int tScore = point*this.pointScore + this.baseScore;
		int scoreGain =  GoUtil.HasBit(win[0],19) ? tScore*3 : tScore;
		// && binds tighter than ||, so the east share is added either for bit 19 with a non-east
		// winner, or whenever the loser is east.
		if(GoUtil.HasBit(win[0],19) && winner != MjGameControl.east || loser == MjGameControl.east)
			scoreGain += (1+MjGameControl.chain*2)*this.pointScore;
		// Only seat 0's displayed gain gets the coin multiplier, matching the gain credited in
		// Setup.
		if(winner == 0 && MjGameControl.coinUp != null)
		{
			scoreGain = (int)(scoreGain*multiplier[MjGameControl.coinUp]);
		}
		nametags[0].Setup(MjGameControl.playerNames[winner],StringFunction.MjStringChange(scoreGain),(4+winner-east)%4,true);
		// With bit 19 all three other seats pay tScore, and the east seat also pays 1+chain*2
		// points.
		if(GoUtil.HasBit(win[0],19))
		{
			for(int i = 1;i<4;++i)
			{
				if((start+i)%4 == MjGameControl.east)
					nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],StringFunction.MjStringChange(-tScore-(1+MjGameControl.chain*2)*this.pointScore),(4+start+i-east)%4,false);
				else
					nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],StringFunction.MjStringChange(-tScore),(4+start+i-east)%4,false);
			}
		}
		else
		{
			// Otherwise only the loser shows a loss; the other seats show zero and are not
			// highlighted.
			for(int i = 1;i<4;++i)
			{
				if(loser == (start+i)%4)
					if(loser == east)
						nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],StringFunction.MjStringChange(-tScore-(1+MjGameControl.chain*2)*this.pointScore),(4+start+i-east)%4,true);
					else
						nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],StringFunction.MjStringChange(-tScore),(4+start+i-east)%4,true);
				else
					nametags[i].Setup(MjGameControl.playerNames[(start+i)%4],StringFunction.ChangeString(0),(4+start+i-east)%4,false);
			}
		}


		// Holds the buttons back until the report is answered and the loading screen has been
		// hidden.
		while(Loading.isShowing)
		{
			yield return null;
		}

		int stage = MainHall.extraStage < 0 ? MainHall.activeStage : MainHall.extraStage;

		// Below 40 points' worth of coins only quitting is offered; for example, with a point
		// value of 10 the limit is 400 coins.
		if(MjSave.instance.coin < MjConfig.PointValue(stage)*40)
		{
			this.quitButton.SetActive(true);
		}
		else
		{
			if(MjGameControl.GameMode == GameMode.SinglePlayer)
			{
				this.nextButton.SetActive(true);
			}
			else if(MjGameControl.GameMode == GameMode.FourMatch)
			{
				// In FourMatch, next is offered before game 3, or at any game where the east seat
				// won.
				if(MjGameControl.game < 3 || winner < 0 || winner == east)
				{
					this.nextButton.SetActive(true);
				}
			}	
			this.quitButton.SetActive(true);
		}
	}

	/// <summary>
	/// _point is added to the running total, and the three-line label is rebuilt as points, base
	/// and total; for example, point 5, pointScore 10 and base 30 show 50, 30 and 80.
	/// </summary>
	void AppendPoint(string txt, string score, int _point)
	{
		this.point += _point;
		this.textList.Add(Language.text(txt));
		this.scoreList.Add(score);
		this.scoreLabel.text = 
			StringFunction.MjCoinString(this.point * this.pointScore)+
				"\n" + 
					StringFunction.MjCoinString(this.baseScore)+
						"\n" +
							StringFunction.MjCoinString(this.point * this.pointScore + this.baseScore);
		this.scoreTitle.text = Language.text("MA412")+"\n"+Language.text("MA413")+"\n"+Language.text("MA414");
		// Keeps the text list scrolled to its end so the newest line stays in view.
		this.textList.scrollValue = 1;
	}
}
