/*
 * Runs a four-seat mahjong hand in two modes. In the local mode player 0 is the human and players
 * 1 to 3 are driven by AI calls. In the networked modes a server sends events that are replayed
 * here. One scene instance holds the static wall of tile values 1 to 144 and the shared east,
 * round, game and chain counters that hands and scoring read. StartGame binds the buttons and
 * starts either StartSequence then GameFlow, or StartMulti then MultiFlow; a hand ends through
 * endGame or a points event, then CheckHand, scoring, and NextMatch or the server's next event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZallaDexLogin;
using ZalladexConnection;
using SimpleJSON;
using DarkTonic.MasterAudio;
using GameSecurity;

/// <summary>
/// Only SinglePlayer runs the local AI turn loop; every other value takes the network path in
/// StartGame, and FourMatch also changes how NextMatch advances.
/// </summary>
public enum GameMode
{
  SinglePlayer,
  MultiPlayer,
  SingleMatch,
  FourMatch,
}



public class MjGameControl : MBehaviour 
{
  /// <summary>
  /// Set in Awake; the static wall helpers and playSoundList reach the scene object through it, so
  /// they need Awake to have run.
  /// </summary>
  public static MjGameControl instance;

  public static GameMode GameMode = GameMode.SinglePlayer;

  // Interface Elements
  public P5UI_MA2_PlayerInfo gameHUD;
  public MjScoring scoring;

  /// <summary>
  /// Index 0 is the local player; playerAt turns a wind position into an index here, and (4 + i -
  /// east) % 4 turns index i back into its wind position.
  /// </summary>
  public MjHand[] players = new MjHand[4];
  public MjNameTag[] nameTags = new MjNameTag[4];
  public UISprite roundBanner;
  public GameObject[] roundSprite = new GameObject[4];
  public GameObject[] gameSprite = new GameObject[4];


  // Ask for reach or meld button
  public MeldButton[] Kong = new MeldButton[4];
  public MeldButton Pong;
  public MeldButton[] Chow = new MeldButton[3];
  public MeldButton CancelMeld;
  public MeldButton ReachButton;
  public MeldButton WinButton;
  public MeldButton SelfWinButton;
  
  public UILabel tileLeftLabel;

  // God Mode
  public GameObject godModePanel;
  public GameObject godModeStartButton;
  public UILabel gemCostLabel;


	public CountDownLabel waitPlayers;
	public CountDownLabel waitAction;
	/// <summary>
	/// Seconds given to waitAction in networked play before the default discard, meld or reach
	/// answer is sent.
	/// </summary>
	private int actionTime = 8;

  public static int east;		// The player at the east wind
  public static GameSecurity.safeInt chain = new GameSecurity.safeInt(0);	// The chain of winning the game at east
  public static int round;	// The current round
  public static int game;		// The current game
  public static int firstEast;// The player at the east wind for the 1st round
  public static string[] playerNames = new string[4];
  /// <summary>
  /// Voice prefixes; changeSoundID copies random picks into soundID, and soundID[0] ends the name
  /// of every round announcement clip.
  /// </summary>
  private string[] soundIDs = new string[] {"a","b","c","d","e","f","g","h"};
  public static string[] soundID = new string[] {"a","b","c","d"};
  public static string resultSound = "a";
	/// <summary>
	/// 34 counters, each refilled to 4 whenever a new wall is made.
	/// </summary>
	public static  int[] TileLeft;
	// Assets used
  public UIAtlas[] UIAtlases;
  public UIAtlas[] MJAtlases;

  /// <summary>
  /// Keyed by the number of buttons shown times 10 plus the button's slot, so three options use
  /// keys 30, 31 and 32; ShowMeld and ShowReach build keys this way, and a key with no entry here
  /// throws KeyNotFoundException.
  /// </summary>
  private Dictionary<int, Vector3> meldButtonPosition = new Dictionary<int, Vector3>{
    { 10, new Vector3(142.6f,-136,0) },
    { 20, new Vector3(142.6f,-136,0) },
    { 21, new Vector3(142.6f,0,0) },
    { 30, new Vector3(142.6f,-136,0) },
    { 31, new Vector3(142.6f,0,0) },
    { 32, new Vector3(142.6f,136,0) },
    { 40, new Vector3(-117.4f,-136,0) },
    { 41, new Vector3(-117.4f,0,0) },
    { 42, new Vector3(-117.4f,136,0) },
    { 43, new Vector3(402.6f,-73,0) },
    { 50, new Vector3(-117.4f,-136,0) },
    { 51, new Vector3(-117.4f,0,0) },
    { 52, new Vector3(-117.4f,136,0) },
    { 53, new Vector3(402.6f,-73,0) },
    { 54, new Vector3(402.6f,73,0) }
  };

  /// <summary>
  /// Seat whose move comes next in GameFlow; it is advanced by adding 1 and wrapped to 0 once above
  /// 3.
  /// </summary>
  private int turn;
	/// <summary>
	/// Seat that made the last discard; it cannot meld that tile, and single-play CheckHand charges
	/// it as loser.
	/// </summary>
	private int oldTurn;
  [NonSerialized]
  public bool melding;
  [NonSerialized]
	public int lastMeld;
	private bool gameEnded;
	/// <summary>
	/// Static wall shared by all seats; TopTile, BottomTile, BadTile, CheatTile and FindTile remove
	/// from it and refresh the tiles-left label.
	/// </summary>
	private static List<int> drawPool = new List<int>();
	/// <summary>
	/// Kong options from the latest reach check; the index of the Kong button pressed selects an
	/// entry in DrawKong.
	/// </summary>
	private List<MjTile> gongFace;
	private int winner;
	private int loser;
  private bool firstRound;

	/// <summary>
	/// Suit s covers values from suitRange[s] up to but not including suitRange[s + 1], so suit 0
	/// is 1 to 36; CheatTile relies on this.
	/// </summary>
	private static int[] suitRange = new int[]{1,37,73,109,137}; // 開始指標 萬子，筒子，索子，字牌，結束指標

  // Multiplayer
  public static MjTile LastTile;
  private int[] playersID = new int[4];
  private Dictionary<int, string> nicks;
  private int pid;
  private int step = 0; // 0:對戰未開始 1:亂打完成 2:取牌結束
  /// <summary>
  /// Server events handled as soon as they arrive; any other event name is queued for MultiFlow.
  /// </summary>
  private Dictionary<string, GenericCallback<JSONClass>> methods;
  private List<JSONClass> actionQueue = new List<JSONClass>();
  private bool gameReady = false;

  /// <summary>
  /// Indexed by round and by game to build the banner text.
  /// </summary>
  private string[] direction = new string[] {"東","南","西","北"};

  public static List<string> pNames = new List<string> ();
  public static string xpUp;
	public static string coinUp;

  // God Mode
  private GameSecurity.safeInt changeCount;
  private GameSecurity.safeInt changeRound;
  private GameSecurity.safeInt gemCost;

  bool bgmFast = false;

	public MjGameControl()
	{
	}

  /// <summary>
  /// With east at 2, wind position 3 is player (3 + 2) % 4 = 1.
  /// </summary>
  private int playerAt(int pos)
  {
    return (pos + east) % 4;
  }

  /// <summary>
  /// Receives the winner as a wind position and stores it as a player index, with -1 for no winner;
  /// for example winner 1 with east 2 becomes player 3. Only single play starts CheckHand here,
  /// since networked hands get it from the points event.
  /// </summary>
  public void endGame(int _winner)
  {
    winner = _winner;
    if (winner >= 0)
      winner = (winner + east) % 4;

    gameEnded = true;
    bgmFast = false;
    step = 0;

    if (GameMode == GameMode.SinglePlayer)
      StartCoroutine(CheckHand());
  }

  /// <summary>
  /// Single-play result: effects play, a wait of up to five seconds can be cut short by a touch,
  /// then scoring.Setup gets the outcome.
  /// </summary>
  IEnumerator CheckHand()
  {
    yield return null;

    // No winner means a drawn hand: every seat plays Lose and scoring gets -1 for both winner and
    // loser.
    if (winner < 0)
    {
      yield return new WaitForSeconds(1f);
      for (int i = 0; i < 4; ++i)
      {
        if (winner != i)
          players[i].Lose();
      }

      yield return new WaitForSeconds(0.5f);
      float timer = 0f;
      // Time.unscaledDeltaTime ignores Time.timeScale, so this wait stays about five real seconds
      // whatever speed the game runs at.
      while (Input.touchCount == 0 && timer <= 5f)
      {
        timer += Time.unscaledDeltaTime;
        yield return null;
      }

      gameHUD.SetActive(false);
      loser = -1;
      scoring.Setup(-1, -1, east, chain, null);
      yield break;
    }

    // Point words come from the winner's hand; loser stays -1 when bit 19 of win[0] is set.
    int[] win = players[winner].GetPoints();
    loser = -1;
    if (GoUtil.HasBit(win[0], 19))
    {
      players[winner].PlayGFX("drawWin");
    }
    else
    {
      players[winner].PlayGFX("win");
      // With bit 3 of win[4] set, the seat whose flowerCount is exactly 1 is charged, or seat 0 if
      // none is; otherwise the last discarder is.
      if (GoUtil.HasBit(win[4], 3))
        loser = oneFlowerHolder;
      else
        loser = oldTurn;
      players[loser].PlayGFX("lose");
    }

    yield return new WaitForSeconds(1f);
    for (int i = 0; i < 4; ++i)
    {
      if (winner != i)
        players[i].Lose();
    }

    yield return new WaitForSeconds(0.5f);
    float waited = 0f;
    while (Input.touchCount == 0 && waited <= 5f)
    {
      waited += Time.unscaledDeltaTime;
      yield return null;
    }

    gameHUD.SetActive(false);
    scoring.Setup(winner, loser, east, chain, win);
  }

  /// <summary>
  /// Networked result: winner, loser and the six point words were set from the points event in
  /// MultiFlow, so no hand is read here.
  /// </summary>
  IEnumerator CheckHand(int[] win)
  {
    yield return null;

    if (winner < 0)
    {
      yield return new WaitForSeconds(1f);
      for (int i = 0; i < 4; ++i)
      {
        if (winner != i)
          players[i].Lose();
      }

      yield return new WaitForSeconds(0.5f);
      float timer = 0f;
      while (Input.touchCount == 0 && timer <= 5f)
      {
        timer += Time.unscaledDeltaTime;
        yield return null;
      }

      gameHUD.SetActive(false);
      scoring.Setup(-1, -1, east, chain, null);
      yield break;
    }

    if (GoUtil.HasBit(win[0], 19))
    {
      players[winner].PlayGFX("drawWin");
    }
    else
    {
      players[winner].PlayGFX("win");
      players[loser].PlayGFX("lose");
    }

    yield return new WaitForSeconds(1f);
    for (int i = 0; i < 4; ++i)
    {
      if (winner != i)
        players[i].Lose();
    }

    yield return new WaitForSeconds(0.5f);
    float waited = 0f;
    while (Input.touchCount == 0 && waited <= 5f)
    {
      waited += Time.unscaledDeltaTime;
      yield return null;
    }

    gameHUD.SetActive(false);
    scoring.Setup(winner, loser, east, chain, win);
  }

  /// <summary>
  /// In FourMatch the server decides the next hand: this only sends next and hides the button, and
  /// the reply runs NextMultiMatch.
  /// </summary>
  public void NextMatch()
  {
    if (GameMode == GameMode.FourMatch)
    {
      Next();
      scoring.nextButton.SetActive(false);
      return;
    }

    MasterAudio.ChangePlaylistByName("game" + UnityEngine.Random.Range(0, 2), true);

    MjDiscard.instance.SetActive(false);
    GoUtil.SetActive(players, false);
    gameEnded = false;
    bgmFast = false;
    scoring.SetActive(false);

    // A win by east or a drawn hand keeps east and raises the chain. Otherwise east passes to the
    // next player, game advances, and round advances once east is back at firstEast: with
    // firstEast 1 and east 0, east becomes 1 and round goes up.
    if (winner == east || winner == -1)
    {
      chain = chain + 1;
    }
    else
    {
      chain = 0;
      east = (east + 1) % 4;
      game = (game + 1) % 4;
      if (east == firstEast)
        round = (round + 1) % 4;
    }

    // Nonzero only when player 0 is east with a chain above 3: chain 4 gives 5.
    MjHand.winTooMuch = (east == 0 && chain > 3) ? chain + 1 : 0f;

    // A new wall, full counters and cleared hands must be ready before GameFlow deals.
    createPool();
    TileLeft = GoUtil.Populate<int>(new int[34], 4);
    MjDiscard.instance.Restart();
    for (int i = 0; i < 4; ++i)
      players[i].Clear();

    StartCoroutine(GameFlow());
  }

  /// <summary>
  /// Run directly by the server's next event. A chain of 0 from the server means east changed, so
  /// east and game each move on by one here; round is left as it is.
  /// </summary>
  void NextMultiMatch(JSONClass json)
  {
    gameEnded = false;
    chain = json["chain"].AsInt;
    if (chain == 0)
    {
      east = (east + 1) % 4;
      game = (game + 1) % 4;
    }

    MasterAudio.ChangePlaylistByName("game" + UnityEngine.Random.Range(0, 2), true);

    MjDiscard.instance.SetActive(false);
    GoUtil.SetActive(players, false);
    scoring.SetActive(false);
    MjDiscard.instance.Restart();
    for (int i = 0; i < 4; ++i)
      players[i].Clear();

    StartCoroutine(MultiFlow());
  }

  /// <summary>
  /// Puts the hand, counters and UI back to their start state so a later StartGame begins fresh;
  /// networked modes also disconnect.
  /// </summary>
  public void ReturnToMenu()
  {
    MjDiscard.instance.SetActive(false);
    GoUtil.SetActive(players, false);
    createPool();
    TileLeft = GoUtil.Populate<int>(new int[34], 4);
    MjDiscard.instance.Restart();
    for (int i = 0; i < 4; ++i)
      players[i].Clear();

    chain = 0;
    east = 0;
    round = 0;
    game = 0;
    winner = -1;
    gameEnded = false;
    bgmFast = false;

    scoring.SetActive(false);
    SetActive(false);
    gameHUD.SetActive(false);
    HideButtons();
    tileLeftLabel.SetActive(false);
    godModePanel.SetActive(false);

    if (GameMode != GameMode.SinglePlayer)
      MultiplayerNetwork.instance.Disconnect();

    MjHUD.instance.ReturnToMenu();
  }

	/// <summary>
	/// Builds a wall, registers the pooled tile sprites and effects with their preload counts, and
	/// maps the four immediate server events to their handlers.
	/// </summary>
	void Awake()
	{
		instance = this;
		createPool();

    ObjectPool.instance.RegisterObj<SpriteSet>("stand", "Tile/", 17);
    ObjectPool.instance.RegisterObj<SpriteSet>("standL", "Tile/", 17);
    ObjectPool.instance.RegisterObj<SpriteSet>("standR", "Tile/", 17);
    ObjectPool.instance.RegisterObj<SpriteSet>("standU", "Tile/", 17);
    ObjectPool.instance.RegisterObj<SpriteSet>("faceup", "Tile/", 100);
    ObjectPool.instance.RegisterObj<SpriteSet>("faceupL", "Tile/", 25);
    ObjectPool.instance.RegisterObj<SpriteSet>("faceupR", "Tile/", 25);
    ObjectPool.instance.RegisterObj<SpriteSet>("faceupU", "Tile/", 25);
    ObjectPool.instance.RegisterObj<SpriteSet>("facedown", "Tile/", 20);
    ObjectPool.instance.RegisterObj<SpriteSet>("facedownU", "Tile/", 20);
    ObjectPool.instance.RegisterObj<SpriteSet>("facedownLR", "Tile/", 40);

    ObjectPool.instance.RegisterObj<DiceRoll>("dice", "GFX/", 3);
    ObjectPool.instance.RegisterObj<GFX>("win", "GFX/", 1);
    ObjectPool.instance.RegisterObj<GFX>("drawWin", "GFX/", 1);
    ObjectPool.instance.RegisterObj<GFX>("lose", "GFX/", 1);
    ObjectPool.instance.RegisterObj<GFX>("pong", "GFX/", 4);
    ObjectPool.instance.RegisterObj<GFX>("chow", "GFX/", 4);
    ObjectPool.instance.RegisterObj<GFX>("kong", "GFX/", 4);
    ObjectPool.instance.RegisterObj<GFX>("reach", "GFX/", 4);

    TileLeft = GoUtil.Populate<int>(new int[34], 4);

    methods = new Dictionary<string,GenericCallback<JSONClass>>();
    methods.Add("nick", nick);
    methods.Add("order", order);
    methods.Add("startHand", startHand);
    methods.Add("next", NextMultiMatch);
  }

	// Use this for initialization
	public void StartGame()
	{
    // Single play resolves every button locally through Meld. Networked play sends self win and
    // reach through Reach instead, because those answers go out as raw option values rather than
    // meld bits.
    if (GameMode == GameMode.SinglePlayer)
    {
      CancelMeld.action = delegate { Meld(0); };
      Kong[0].action = delegate { Meld(1); };
      Pong.action = delegate { Meld(2); };
      Chow[0].action = delegate { Meld(3); };
      Chow[1].action = delegate { Meld(4); };
      Chow[2].action = delegate { Meld(5); };
      WinButton.action = delegate { Meld(6); };
      SelfWinButton.action = delegate { Meld(6); };
      ReachButton.action = delegate { Meld(7); };
    }
    else
    {
      CancelMeld.action = delegate { Meld(0); };
      Kong[0].action = delegate { Meld(1); };
      Pong.action = delegate { Meld(2); };
      Chow[0].action = delegate { Meld(3); };
      Chow[1].action = delegate { Meld(4); };
      Chow[2].action = delegate { Meld(5); };
      WinButton.action = delegate { Meld(6); };
      SelfWinButton.action = delegate { Reach(6); };
      ReachButton.action = delegate { Reach(7); };
      coinUp = MainHall.cUp;
      xpUp = MainHall.xUp;

      pNames.Clear();
      pNames.Add(MjSave.instance.playerName);
      // Dots are removed from the pid before int.Parse, so any other non-digit text makes parsing
      // throw.
      pid = int.Parse(GameServer.playerInfo.pid.Replace(".", string.Empty));
      nicks = new Dictionary<int, string>();
      nicks.Add(pid, MjSave.instance.playerName);
      step = 0;
      gameReady = false;

      actionQueue.Clear();

      // FourMatch asks the network layer for 4 and SingleMatch for 0; MultiPlayer joins no room
      // here.
      if (GameMode == GameMode.FourMatch)
        MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 4);
      else if (GameMode == GameMode.SingleMatch)
        MultiplayerNetwork.instance.JoinCreateRoom(RoomJoined, 0);

      // From here on, server events reach EventReceived.
      MultiplayerNetwork.RegisterEventReceiver(EventReceived);
      SetActive(true);
      StartCoroutine(StartMulti());

      MjSave.SetGameSpeed(3);
      return;
    }

    //Setup AI voice
    MasterAudio.ChangePlaylistByName ("game" + UnityEngine.Random.Range(0, 2), true);

    playerNames[0] = MjSave.instance.playerName;
    Ranking[] rank = GameServer.readLeaderboard("playerLvl");
    // The pick loop runs only when the leaderboard holds a name other than the player's, so
    // retrying on a match can end. Each entry's name is the text before the first '|'.
    if (rank != null && System.Array.Exists(rank, r => r.nick.Split(new char[]{'|'})[0] != MjSave.instance.playerName))
    {
      for(int i = 1; i < 4; ++i)
      {
        string[] ri = rank[UnityEngine.Random.Range(0, rank.Length)].nick.Split(new char[]{'|'});
        playerNames[i] = ri[0];
        if(ri[0] == MjSave.instance.playerName)
        {
          // Stepping i back redraws this seat when the random entry is the player's own name; two
          // AI seats may still get the same name.
          i--;
          continue;
        }
      }
    }
    else
    {
      for(int i = 1; i < 4; ++i)
      {
        // Random.Range with ints excludes the maximum, so numbers run from 1001 to 9998.
        playerNames[i] = "MjPlayer" + UnityEngine.Random.Range(1001, 9999);
      }
    }

		coinUp = MjSave.instance.coinUp;
		xpUp = MjSave.instance.xpUp;

    // Boost items are spent on the server only outside extra stages; inside one, the MainHall
    // values are used and the active stage is set from eStageDiff.
    if ( MainHall.extraStage < 0 )
    {
      if (coinUp != null)
        GameServer.itemQuery(new ItemQuery(ItemAction.use, coinUp, 1), OnItemConsumed);
      if (xpUp != null)
        GameServer.itemQuery(new ItemQuery(ItemAction.use, xpUp, 1), OnItemConsumed);
    }
    else
    {
      coinUp = MainHall.cUp;
      xpUp = MainHall.xUp;

      MainHall.activeStage = MainHall.eStageDiff;
    }

    // Passed to gameHUD.Setup for the first hand only, then cleared.
    firstRound = true;

    SetActive(true);
    StartCoroutine(StartSequence());
	}

  private void RoomJoined(int roomID)
  {
    MultiplayerNetwork.instance.QuickMsg("nick", MjSave.instance.playerName);
  }

  /// <summary>
  /// Events named in methods run at once, even while an animation plays. All others wait in
  /// actionQueue, so MultiFlow applies them one per frame in arrival order. Messages with no evnt
  /// field are dropped.
  /// </summary>
  private void EventReceived(JSONClass json)
  {
    if (json["evnt"] != null)
    {
      if (methods.ContainsKey(json["evnt"]))
      {
        methods[json["evnt"]](json);
      }
      else
        actionQueue.Add(json);
    }
  }

  void nick(JSONClass json)
  {
    // pNames.Count is the next free slot, so nicknames fill nameTags in arrival order, each tag at
    // wind position (4 + slot - east) % 4.
    nameTags[pNames.Count].Setup(json["nick"], (4 + pNames.Count - east) % 4);
    pNames.Add(json["nick"]);
    nicks.Add(json["pid"].AsInt, json["nick"]);
  }

  /// <summary>
  /// The server lists four pids in seat order. If the local pid is at index i, east becomes (4 - i)
  /// % 4 and playersID is rotated so index 0 is local. With i = 1, east is 3 and server seat s maps
  /// to player (s + 3) % 4, matching playerAt. Every pid must already be in nicks.
  /// </summary>
  void order(JSONClass json)
  {
    for (int i = 0; i < 4; ++i)
    {
      if (json["pid"][i].AsInt == pid)
      {
        east = (4 - i) % 4;
        for (int j = 0; j < 4; ++j)
        {
          playersID[j] = json["pid"][(i + j) % 4].AsInt;
          pNames[j] = nicks[playersID[j]];
        }
        break;
      }
    }
    for (int i = 0; i < 4; ++i)
    {
      nameTags[i].Setup(nicks[playersID[i]], (4 + i - east) % 4);
    }

    round = json["round"].AsInt;
    game = json["game"].AsInt;

    // Lets StartMulti leave its wait.
    step = 1;
  }

  void startHand(JSONClass json)
  {
    // hand[i] is dealt to the player at wind position i; step 2 then releases MultiFlow's wait.
    for (int i = 0; i < 4; ++i)
    {
      players[playerAt(i)].SetWind(i);
      players[playerAt(i)].StartingHand(json["hand"][i]);
    }
    step = 2;
  }

	void OnItemConsumed(string error, string message)
	{
		MjSave.instance.FetchItem();
	}

  /// <summary>
  /// Each of the four soundID entries is an independent random pick, so repeats can occur.
  /// resultSound follows soundID[0] in pairs: for example d gives b.
  /// </summary>
  void changeSoundID()
  {
    for (int i = 0; i < soundID.Length; ++i)
    {
      soundID[i] = soundIDs[UnityEngine.Random.Range(0, soundIDs.Length)];
    }

    if (soundID[0] == "a" || soundID[0] == "b")
      resultSound = "a";
    else if (soundID[0] == "c" || soundID[0] == "d")
      resultSound = "b";
    else if (soundID[0] == "e" || soundID[0] == "f")
      resultSound = "c";
    else if (soundID[0] == "g" || soundID[0] == "h")
      resultSound = "d";
  }

  /// <summary>
  /// Rolls three pooled dice, waits until all settle, and takes the first east from their sum: a
  /// total of 10 gives (10 - 1) % 4 = 1. firstEast keeps that seat so NextMatch can tell when a
  /// round is complete.
  /// </summary>
  IEnumerator StartSequence()
  {
    changeSoundID();

    MjDiscard.instance.SetActive(false);
    GoUtil.SetActive(players, false);
    tileLeftLabel.cachedGameObject.SetActive(false);

    DiceRoll dice1 = ObjectPool.instance.GetObj<DiceRoll>("dice");
    DiceRoll dice2 = ObjectPool.instance.GetObj<DiceRoll>("dice");
    DiceRoll dice3 = ObjectPool.instance.GetObj<DiceRoll>("dice");

    dice1.roll(new Vector3(0, 10, 2));
    dice2.roll(new Vector3(-2, 10, -1));
    dice3.roll(new Vector3(2, 10, -1));

    while (!dice1.isDone || !dice2.isDone || !dice3.isDone)
      yield return null;

    int sum = dice1.face + dice2.face + dice3.face;
    east = (sum - 1) % 4;
    firstEast = east;
    round = 0;

    yield return new WaitForSeconds(0.5f);

    dice1.Release();
    dice2.Release();
    dice3.Release();

    StartCoroutine(GameFlow());
  }

  //================================================ multiple player ================================================//
  IEnumerator StartMulti()
  {
    // Runs before the order event has arrived, so the local tag uses the current east; order and
    // MultiFlow set all four tags again once the seats are known.
    changeSoundID();

    MjDiscard.instance.SetActive(false);
    GoUtil.SetActive(players, false);
    tileLeftLabel.cachedGameObject.SetActive(false);

    nameTags[0].Setup(pNames[0], (4 - east) % 4);
    waitPlayers.SetActive(true);

    // order sets step to 1 once seats, names, round and game are known.
    while (step < 1)
      yield return null;

    waitPlayers.SetActive(false);

    StartCoroutine(MultiFlow());
  }

  /// <summary>
  /// Shows the round banner, waits for the dealt hands, then replays queued server events one per
  /// frame. Events that animate are awaited, so later events stay queued until the animation ends.
  /// A points event ends the loop and passes the result to CheckHand.
  /// </summary>
  IEnumerator MultiFlow()
  {
    // Banner text takes the direction entries for round and for game, so round 0 and game 1 use
    // entries 0 and 1.
    string turnString = direction[round];
    turnString += "風";
    turnString += direction[game];
    turnString += "局";

    for (int i = 0; i < 4; ++i)
    {
      // Copies the server-ordered names so the shared playerNames matches the rotated seats.
      playerNames[i] = pNames[i];
    }

    for (int i = 0; i < 4; ++i)
    {
      nameTags[i].Setup(playerNames[i], (4 + i - east) % 4);
    }

    GoUtil.SetActive(roundSprite, false);
    GoUtil.SetActive(gameSprite, false);

    roundSprite[round].SetActive(true);
    gameSprite[game].SetActive(true);

    yield return new WaitForSeconds(0.5f);
    List<string> strlist = new List<string>();
    // Clip names join an index or a word with the voice suffix soundID[0]; playSoundList plays
    // them one after another.
    strlist.Add(round.ToString() + soundID[0]);
    strlist.Add("wind" + soundID[0] );
    strlist.Add(game.ToString() + soundID[0]);
    strlist.Add("round" + soundID[0]);
    playSoundList(strlist);

    NguiUtil.FadeIn(roundBanner, 1);

    yield return new WaitForSeconds(2.5f);

    NguiUtil.FadeOut(roundBanner, 1);

    yield return new WaitForSeconds(1.5f);

    GoUtil.SetActive(nameTags, false);

    // Starting Game
    MjDiscard.instance.SetActive(true);
    GoUtil.SetActive(players, true);

    turn = east;
    oldTurn = 0;

    yield return null;

    // startHand sets step to 2 after dealing.
    while (step < 2)
      yield return null;

    for (int i = 0; i < 4; ++i)
    {
      players[i].Begin();
    }

    gameHUD.Setup(MjSave.instance.playerName, turnString, StringFunction.MjCoinString(MjSave.instance.coin), firstRound);
    firstRound = false;
    tileLeftLabel.cachedGameObject.SetActive(true);

    // Every hand must report started before any queued event is applied.
    while (!players[0].started || !players[1].started || !players[2].started || !players[3].started)
      yield return null;

    for(;;)
    {
      yield return null;

      if(actionQueue.Count > 0)
      {
        if ((string)actionQueue[0]["evnt"] == "throw")
        {
          waitAction.Shutdown();
          players[0].discardTurn = false;
          HideButtons();
          // Stops any pending timer and ends the local discard turn before animating the throw by
          // the player mapped from the server seat.
          yield return players[playerAt(actionQueue[0]["player"].AsInt)].Throw(actionQueue[0]["tile"].AsInt);
        }
        else if ((string)actionQueue[0]["evnt"] == "giveDiscard")
        {
          waitAction.Shutdown();
          players[0].GiveDiscardTurn();
          // If the local player does not discard within actionTime seconds, DefaultDiscard taps
          // slot 16 for them.
          waitAction.Setup(actionTime, DefaultDiscard);
        }
        else if ((string)actionQueue[0]["evnt"] == "draw")
        {
          waitAction.Shutdown();
          HideButtons();
          yield return players[playerAt(actionQueue[0]["player"].AsInt)].Draw(actionQueue[0]["tile"]);
        }
        else if ((string)actionQueue[0]["evnt"] == "giveMeld")
        {
          // LastTile is stored so ShowMeld can draw the offered tile's sprites; after the timeout,
          // DefaultMeld sends a cancel.
          LastTile = actionQueue[0]["tile"].AsInt;
          ShowMeld(actionQueue[0]["meld"].AsInt);
          waitAction.Setup(actionTime, DefaultMeld);
        }
        else if ((string)actionQueue[0]["evnt"] == "meld")
        {
          waitAction.Shutdown();
          LastTile = actionQueue[0]["tile"].AsInt;
          yield return players[playerAt(actionQueue[0]["player"].AsInt)].Meld(LastTile, actionQueue[0]["meld"].AsInt);
        }
        else if ((string)actionQueue[0]["evnt"] == "win")
        {
          waitAction.Shutdown();
          players[playerAt(actionQueue[0]["player"].AsInt)].Win();
        }
        else if ((string)actionQueue[0]["evnt"] == "giveReach")
        {
          ShowReach(actionQueue[0]["reach"].AsInt, actionQueue[0]["kong"]);
          waitAction.Setup(actionTime, DefaultReach);
        }
        else if ((string)actionQueue[0]["evnt"] == "reach")
        {
          players[playerAt(actionQueue[0]["player"].AsInt)].Reach();
        }
        else if ((string)actionQueue[0]["evnt"] == "drawKong")
        {
          players[playerAt(actionQueue[0]["player"].AsInt)].DrawKong(actionQueue[0]["kong"].AsInt);
        }
        else if ((string)actionQueue[0]["evnt"] == "points")
        {
          waitAction.Shutdown();
          // Server seats are mapped with playerAt; a negative player means a drawn hand and stays
          // negative.
          winner = actionQueue[0]["player"].AsInt;
          if(winner >= 0)
            winner = playerAt(winner);
          loser = -1;
          if(actionQueue[0]["loser"] != null)
            loser = playerAt(actionQueue[0]["loser"].AsInt);
          if (actionQueue[0]["chain"] != null)
            chain = actionQueue[0]["chain"].AsInt;

          // Point words stay zero unless exactly six arrive.
          int[] win = new int[6];
          if (actionQueue[0]["points"] != null && actionQueue[0]["points"].Count == 6)
          {
            for (int i = 0; i < 6; ++i )
            {
              win[i] = actionQueue[0]["points"][i].AsInt;
            }
          }
 
          StartCoroutine(CheckHand(win));
          // Drops any events queued behind the result and ends the loop; NextMultiMatch starts a
          // new MultiFlow.
          actionQueue.Clear();
          yield break;
        }

        // Reached only by events that do not end the flow; event names with no branch above are
        // also removed here.
        actionQueue.RemoveAt(0);
      }
    }
  }

  private void DefaultDiscard()
  {
    players[0].TapTile(16);
  }

  private void DefaultMeld()
  {
    // Timeout answers DefaultMeld and DefaultReach both send the cancel option 0.
    Meld(0);
  }

  private void DefaultReach()
  {
    Reach(0);
  }
  
  IEnumerator GameFlow()
	{
		// Local turn loop. After the banner and the deal, player 0 discards first if it is east.
		// Each new discard is then checked for a win, then AI kong or pong, then player 0's
		// choice, then the other AI melds. Finally the seat whose turn it is draws and discards.
		// The loop returns once gameEnded is set or a win is triggered.
		string turnString = direction[round];
		turnString += "風";
		turnString += direction[game];
		turnString += "局";

		for (int i = 0; i < 4; ++i) {
			nameTags [i].Setup (playerNames [i], (4 + i - east) % 4);
		}
		GoUtil.SetActive(roundSprite, false);
		GoUtil.SetActive(gameSprite, false);
		roundSprite[round].SetActive(true);
		gameSprite[game].SetActive(true);
    
    yield return new WaitForSeconds(0.5f);
    List<string> strlist = new List<string>();
    strlist.Add(round.ToString() + soundID[0]);
    strlist.Add("wind" + soundID[0] );
    strlist.Add(game.ToString() + soundID[0]);
    strlist.Add("round" + soundID[0]);
    playSoundList (strlist);
    
    NguiUtil.FadeIn(roundBanner, 1);
		
		yield return new WaitForSeconds(2.5f);
		
		NguiUtil.FadeOut(roundBanner, 1);

		yield return new WaitForSeconds(1.5f);
		
		GoUtil.SetActive(nameTags, false);

		// Starting Game
		MjDiscard.instance.SetActive(true);
		GoUtil.SetActive(players, true);
		
		turn = east;
		oldTurn = 0;

		for (int i = 0; i < 4; ++i) {
			// Each hand gets its wind position: with east 1, player 0 is position 3.
			players [i].StartingHand ((4 + i - east) % 4);
		}

    gameHUD.Setup(MjSave.instance.playerName, turnString, StringFunction.MjCoinString(MjSave.instance.coin), firstRound);
    firstRound = false;
    tileLeftLabel.cachedGameObject.SetActive(true);

    while (!players[0].started || !players[1].started || !players[2].started || !players[3].started)
      yield return null;
		
		// The wall is reshuffled once every hand has reported started.
		shufflePool();
		
		int reachCheck;
		
		// When player 0 is east it discards from the dealt hand without drawing. lastMeld 2 keeps
		// the reach check looping: a concealed kong sets it back to 2 so the new hand is checked
		// again, while cancel (0) or reach (7) ends the loop.
		if( turn == 0 ){
			lastMeld = 2;
			while(lastMeld == 2)
			{
				reachCheck = players[0].ReachCheck(out gongFace);
				if(reachCheck > 0){
					// Bit 3 of the reach check wins at once without showing buttons.
					if(GoUtil.HasBit(reachCheck, 3))
					{
						players[0].Win();
						yield break;
					}
					ShowReach(reachCheck);
					while( melding )
						yield return null;
					if(lastMeld == 6 || gameEnded)
						yield break;
				}else{
					lastMeld = 0;
				}
			}
			players[0].GiveDiscardTurn();
			while(players[0].discardTurn)
				yield return null;
			
			oldTurn = turn;
			turn = turn + 1;
		}
		int[] meldable = new int[4];
		// Remembers the discard being evaluated; if a meld leads to a new LastTile, the draw step
		// below is skipped and the loop checks that new tile first.
		MjTile lastDiscard = 0;
		
		while (true) {
			if (MjDiscard.LastTile > 0) {// If the game is still going
				//判斷牌面能不能組合
        lastDiscard = MjDiscard.LastTile;
        // The discarder gets 0; for the others, the second argument is true for every seat except
        // the one whose turn is next.
        for (int i = 0; i < 4; ++i) {
          if (i == oldTurn)
            meldable[i] = 0;
          else
            meldable[i] = players[i].MeldableCheck(MjDiscard.LastTile, i != turn);
        }

        bool selfWinnable = false;
        // Seats are checked in order after the discarder, so the nearest one with a win bit takes
        // the tile. Player 0 with a win bit stops the scan and is offered the win button, leaving
        // later AI seats unchecked; an AI seat with a win bit wins at once.
        for (int i = 1; i < 4; ++i) {
          if ( ((oldTurn+i) % 4 == 0) && (GoUtil.HasBit(meldable[(oldTurn + i) % 4],5)) )
          {
            selfWinnable = true;
            break;
          }
          if (GoUtil.HasBit(meldable[(oldTurn + i) % 4], 5)) {
            //Opponent Win
            turn = i;
            gameEnded = true;
            bgmFast = false;
            players[(oldTurn + i) % 4].Win();
            yield break;
          }
        }

				//偵測是否有碰槓吃的可能

        for (int i = 1; i < 4 && !selfWinnable; ++i)
				{
					// AI kong (bit 0) and then pong (bit 1) go to the first AI seat in index
					// order, not turn order, and are skipped when player 0 can win.
					if (GoUtil.HasBit(meldable[i], 0))
					{
						turn = i;
						yield return players[i].AiMeld(MjDiscard.LastTile, 0);
						oldTurn = turn;
						turn = turn + 1;
						meldable[0] = -1; // stop user from balance the meld and reach
						break;
					}
					if (GoUtil.HasBit(meldable[i], 1))
					{
						turn = i;
						yield return players[i].AiMeld(MjDiscard.LastTile, 1);
						oldTurn = turn;
						turn = turn + 1;
						meldable[0] = -1;
						break;
					}
				}
				// Player 0 with options sees the buttons. A choice other than cancel or win is
				// followed by a reach check and a discard, as in a normal turn. A cancel lets AI
				// melds with bits 3, 2 and 4 be tried instead.
				if (meldable[0] > 0)
				{
					ShowMeld(meldable[0]);
					while (melding)
						yield return null;
					if (lastMeld == 6 || gameEnded)
						yield break;
					else if (lastMeld != 0)
					{
						lastMeld = 2;
						while (lastMeld == 2)
						{
							reachCheck = players[0].ReachCheck(out gongFace);
							if (reachCheck > 0)
							{
								if (GoUtil.HasBit(reachCheck, 3))
								{
									players[0].Win();
									yield break;
								}
								ShowReach(reachCheck);
								while (melding)
									yield return null;
								if (lastMeld == 6 || gameEnded)
									yield break;
							}
							else
							{
								lastMeld = 0;
							}
						}
						players[0].GiveDiscardTurn();
						while (players[0].discardTurn)
							yield return null;
						
						oldTurn = turn;
						turn = turn + 1;
					}
					else
					{
						for (int i = 1; i < 4; ++i)
						{
							if (GoUtil.HasBit(meldable[i], 3))
							{
								turn = i;
								yield return players[i].AiMeld(MjDiscard.LastTile, 3);
								oldTurn = turn;
								turn = turn + 1;
								break;
							}
							if (GoUtil.HasBit(meldable[i], 2))
							{
								turn = i;
								yield return players[i].AiMeld(MjDiscard.LastTile, 2);
								oldTurn = turn;
								turn = turn + 1;
								break;
							}
							if (GoUtil.HasBit(meldable[i], 4))
							{
								turn = i;
								yield return players[i].AiMeld(MjDiscard.LastTile, 4);
								oldTurn = turn;
								turn = turn + 1;
								break;
							}
						}
					}
				}
				else if (meldable[0] > -1)
				{
					// Reached when player 0 has no option; after an AI kong or pong meldable[0] is
					// -1, so this pass is skipped.
					for (int i = 1; i < 4; ++i)
					{
						if (GoUtil.HasBit(meldable[i], 3))
						{
							turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 3);
							oldTurn = turn;
							turn = turn + 1;
							break;
						}
						if (GoUtil.HasBit(meldable[i], 2))
						{
							turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 2);
							oldTurn = turn;
							turn = turn + 1;
							break;
						}
						if (GoUtil.HasBit(meldable[i], 4))
						{
							turn = i;
							yield return players[i].AiMeld(MjDiscard.LastTile, 4);
							oldTurn = turn;
							turn = turn + 1;
							break;
						}
					}
				}
			}
			
			if (gameEnded)
				yield break;
			
			// Wraps the seat after a meld by player 3.
			if (turn > 3)
				turn = 0;
			
			// The current seat takes its turn only when no new discard appeared: AI seats after
			// half a second, player 0 by drawing, checking for reach and discarding.
			if (MjDiscard.LastTile == lastDiscard)
			{
				if (turn > 0)
				{
					yield return new WaitForSeconds(0.5f);
					yield return players[turn].AiTurn();
				}
				else
				{
					// Drawing can set gameEnded, so it is checked before any buttons appear.
					yield return players[0].Draw();
					
					if (gameEnded)
						yield break;
					
					lastMeld = 2;
					while(lastMeld == 2)
					{
						reachCheck = players[0].ReachCheck(out gongFace);
						if(reachCheck > 0)
						{
							if(GoUtil.HasBit(reachCheck, 3))
							{
								players[0].Win();
								yield break;
							}
							ShowReach(reachCheck);
							while( melding )
								yield return null;
							if(lastMeld == 6 || gameEnded)
								yield break;
						}
						else
						{
							lastMeld = 0;
						}
					}
					players[0].GiveDiscardTurn();
					while(players[0].discardTurn)
						yield return null;
				}
				
				if (gameEnded)
					yield break;
				
				oldTurn = turn;
				turn = turn + 1;
				
				if (turn > 3)
					turn = 0;
			}
		}
	}

  public void Next()
  {
    // Asks the server for the next hand; the reply arrives as the next event.
    TcpFormPlain form = new TcpFormPlain();
    form.AddField("evnt", "next");
    MultiplayerNetwork.instance.Query(form);
  }

  public void SendThrow(int t)
  {
    TcpFormPlain form = new TcpFormPlain();
    form.AddField("evnt", "throw");
    form.AddField("tile", t);
    MultiplayerNetwork.instance.Query(form);
  }

  public int RobKongCheck(int face)
  {
    // Returns the first seat after the current turn, in increasing index order, whose reachFace
    // contains the face, or -1 if none does.
    for (int i = 1; i < 4; ++i)
    {
      if (players[(turn + i) % 4].reachFace.Contains(face))
        return (turn + i) % 4;
    }
    return -1;
  }

  public void ShowRobKong()
  {
    // 32 sets only bit 5, so only the win button and cancel appear.
    ShowMeld(32);
  }

  private void ShowMeld(int meldable)
  {
    MjTile tile;
    // Bits 0 to 5 of meldable select kong, pong, three chow shapes and win, and each set bit takes
    // the next slot. For example, bits 1 and 2 give a count of 2, so pong sits at key 20 and the
    // first chow at key 21. The chows show tile to tile + 2, tile - 1 to tile + 1, and tile - 2 to
    // tile.
    if (GameMode == GameMode.SinglePlayer)
    {
      tile = MjDiscard.LastTile;
    }
    else
    {
      // Networked reach prompts rebind cancel to Reach, so it is set back to a meld cancel here.
      CancelMeld.action = delegate { Meld(0); };
      tile = LastTile;
    }

    melding = true;
    CancelMeld.SetActive(true);

    int buttonCount = GoUtil.BitCount(meldable) * 10;
    int slot = 0;
    for (int i = 0; i < 6; ++i)
    {
      if (!GoUtil.HasBit(meldable, i))
        continue;

      switch (i)
      {
        case 0:
          Kong[0].SetupPong(meldButtonPosition[buttonCount + slot], tile.sprite);
          // ShowReach rebinds Kong[0] to DrawKong, so it is reset to the kong meld here.
          Kong[0].action = delegate { Meld(1); };
          break;
        case 1:
          Pong.SetupPong(meldButtonPosition[buttonCount + slot], tile.sprite);
          break;
        case 2:
          Chow[0].SetupChow(meldButtonPosition[buttonCount + slot], new Sprite[] { tile.sprite, tile.shift(1).sprite, tile.shift(2).sprite });
          break;
        case 3:
          Chow[1].SetupChow(meldButtonPosition[buttonCount + slot], new Sprite[] { tile.shift(-1).sprite, tile.sprite, tile.shift(1).sprite });
          break;
        case 4:
          Chow[2].SetupChow(meldButtonPosition[buttonCount + slot], new Sprite[] { tile.shift(-2).sprite, tile.shift(-1).sprite, tile.sprite });
          break;
        case 5:
          WinButton.SetActive(true);
          break;
      }
      slot++;
    }
  }

  private void Meld(int option)
  {
    // Option n is sent as meld bit n - 1: option 1 sends 1 (kong) and option 6 sends 32 (win).
    // Cancel, option 0, shifts by -1, which C# masks to 31, so it sends int.MinValue.
    if (GameMode == GameMode.SinglePlayer)
    {
      StartCoroutine(MeldSequence(option));
    }
    else
    {
      HideButtons();
      TcpFormPlain form = new TcpFormPlain();
      form.AddField("evnt", "meld");
      form.AddField("meld", 1 << (option - 1));
      MultiplayerNetwork.instance.Query(form);
    }
  }

  private void Reach(int option)
  {
    // The option is sent unchanged: 0 cancel, 6 self win, 7 reach.
    HideButtons();
    TcpFormPlain form = new TcpFormPlain();
    form.AddField("evnt", "reach");
    form.AddField("meld", option);
    MultiplayerNetwork.instance.Query(form);
  }

  private void HideButtons()
  {
    CancelMeld.SetActive(false);
    GoUtil.SetActive(Kong, false);
    Pong.SetActive(false);
    GoUtil.SetActive(Chow, false);
    SelfWinButton.SetActive(false);
    WinButton.SetActive(false);
    ReachButton.SetActive(false);
  }

  IEnumerator MeldSequence(int option)
  {
    // Records the choice and clears melding so the waiting GameFlow resumes. Options 1 to 5 first
    // run the local meld with bit option - 1 and set turn to 0, so play continues after player 0.
    HideButtons();
    lastMeld = option;

    if (option == 0)
    {
      melding = false;
      yield break;
    }

    if (option == 6)
    {
      // Sets gameEnded before Win so GameFlow stops when it resumes.
      melding = false;
      gameEnded = true;
      bgmFast = false;
      players[0].Win();
      yield break;
    }

    if (option == 7)
    {
      melding = false;
      players[0].Reach();
      yield break;
    }

    turn = 0;
    yield return players[0].Meld(MjDiscard.LastTile, option - 1);
    melding = false;
  }

  private void DrawKong(int option)
  {
    // In networked play, a concealed kong is sent as a reach event with meld 8 and the chosen face
    // from gongFace.
    if (GameMode == GameMode.SinglePlayer)
    {
      StartCoroutine(DrawKongSequence(option));
    }
    else
    {
      HideButtons();
      TcpFormPlain form = new TcpFormPlain();
      form.AddField("evnt", "reach");
      Debug.Log(option + ":" + (1 << (option - 1)));
      form.AddField("meld", 8);
      form.AddField("face", gongFace[option].face);
      MultiplayerNetwork.instance.Query(form);
    }
  }

  IEnumerator DrawKongSequence(int option)
  {
    HideButtons();
    // lastMeld 2 makes GameFlow run its reach check again after the kong.
    lastMeld = 2;
    turn = 0;
    yield return players[0].DrawKong(gongFace[option]);
    melding = false;
  }

  private void ShowReach(int reachCheck)
  {
    // Bit 0 shows self win, bit 1 shows reach, and bit 2 shows one kong button per gongFace entry,
    // placed by count: two options use keys 20 and 21. All four Kong actions are rebound, so
    // gongFace can hold at most four entries.
    melding = true;
    CancelMeld.SetActive(true);

    if (GoUtil.HasBit(reachCheck, 0))
      SelfWinButton.SetActive(true);
    if (GoUtil.HasBit(reachCheck, 1))
      ReachButton.SetActive(true);

    if (GoUtil.HasBit(reachCheck, 2))
    {
      int buttonCount = gongFace.Count * 10;
      for (int i = 0; i < gongFace.Count; ++i)
      {
        Kong[i].SetupPong(meldButtonPosition[buttonCount + i], gongFace[i].sprite);
      }
      Kong[0].action = delegate { DrawKong(0); };
      Kong[1].action = delegate { DrawKong(1); };
      Kong[2].action = delegate { DrawKong(2); };
      Kong[3].action = delegate { DrawKong(3); };
    }
  }

  private void ShowReach(int reachCheck, JSONNode kong)
  {
    // Networked version: the kong faces come from the event and are stored in gongFace so DrawKong
    // can send the chosen face; cancel answers through Reach(0).
    CancelMeld.action = delegate { Reach(0); };
    melding = true;
    CancelMeld.SetActive(true);

    if (GoUtil.HasBit(reachCheck, 0))
      SelfWinButton.SetActive(true);
    if (GoUtil.HasBit(reachCheck, 1))
      ReachButton.SetActive(true);

    if (GoUtil.HasBit(reachCheck, 2))
    {
      int buttonCount = kong.Count * 10;
      gongFace = new List<MjTile>();
      for (int i = 0; i < kong.Count; ++i)
      {
        gongFace.Add(kong[i].AsInt);
        Kong[i].SetupPong(meldButtonPosition[buttonCount + i], ((MjTile)kong[i].AsInt).sprite);
      }
      Kong[0].action = delegate { DrawKong(0); };
      Kong[1].action = delegate { DrawKong(1); };
      Kong[2].action = delegate { DrawKong(2); };
      Kong[3].action = delegate { DrawKong(3); };
    }
  }

  IEnumerator sayRoundName()
  {
    // Plays the round, wind and game clips one after another, then the last clip without waiting.
    yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(round.ToString() + soundID[0]));
    yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished("wind" + soundID[0]));
    yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(game.ToString() + soundID[0]));
    MasterAudio.PlaySoundAndForget("round" + soundID[0]);
  }
	
  public static void playSoundList(List<string> strList)
  {
    // Static entry point that runs playList on the scene instance.
    instance.StartCoroutine(instance.playList(strList));

  }

  IEnumerator playList(List<string> strList)
  {
    // Consumes the list it is given: each clip is removed after it finishes, so the caller's list
    // ends empty.
    while (strList.Count > 0)
    {
      yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(strList[0]));
      strList.RemoveAt(0);
    }
  }

  public void EnableGodmode()
  {
    // Opens the swap panel with a count of 0 and a multiplier of 1; the start button stays hidden
    // until a swap is paid.
    gemCostLabel.text = "0";
    changeCount = 0;
    changeRound = 1;
    godModePanel.SetActive(true);
    godModeStartButton.SetActive(false);

    TextEffect.Notice(TextLocalization.Language.text("pickTiles"));
  }

  public void AddChangeTile(int count)
  {
    changeCount += count;
    // The cost shown is count times multiplier: 3 tiles in the second swap show 6.
    gemCostLabel.text = (changeCount * changeRound).ToString();
  }

  public void ChangeTiles()
  {
    // Nothing happens with no tiles picked; gems are checked locally before confirmation is asked.
    if (changeCount == 0)
      return;

    gemCost = changeCount * changeRound;
    if (MjSave.instance.gem < gemCost)
    {
      TextEffect.Notice(TextLocalization.Language.text("cannotAffordGem"));
    }
    else
    {
      ConfirmationWindow.Create(TextLocalization.Language.text("confirmSwap"),
        new ItemCost(InGameCurrency.gem, gemCost), OnConfirmSwap);
    }
  }

  void OnConfirmSwap(bool confirm)
  {
    if (!confirm)
      return;

    // Gems are spent on the server first; the tiles are swapped only in its callback.
    Loading.Show();
    GameServer.statsQuery(new StatsQuery(StatsAction.spend, "gem", gemCost), OnSwapCostPaid);
  }

  void OnSwapCostPaid(string error, string message)
  {
    Loading.Hide();
    // On success the tiles swap, the local gem total is reduced, and the multiplier doubles: 1, 2,
    // 4 and so on. On error the picked count and the panel stay as they were.
    if (error == null)
    {
      players[0].SwapTiles();
      MjSave.pay(new ItemCost(InGameCurrency.gem, gemCost));

      //Enable the start game button
      godModeStartButton.SetActive(true);
      changeCount = 0;
      changeRound *= 2;
      gemCostLabel.text = "0";
    }
  }

  public void FinishCheat()
  {
    // Closes the panel and lets player 0 leave its cheating state.
    godModePanel.SetActive(false);
    players[0].busyCheating = false;
  }
	
	private void createPool() {
		// Orders values 1 to 144 by random keys; each call replaces the whole wall.
		System.Random rnd = new System.Random();
		int[] nums = Enumerable.Range(1, 144).OrderBy(x => rnd.Next()).ToArray();
		drawPool = new List<int>(nums);
	}
	
	private void shufflePool() {
		System.Random rnd = new System.Random();
		drawPool = drawPool.OrderBy(x => rnd.Next()).ToList();
	}
	
	public void OutOfTile() {
		// An empty wall ends the hand with no winner.
		Debug.Log("Draw Game");
		gameEnded = true;
		bgmFast = false;
		endGame(-1);
	}
	
	// Property
	public static bool singleFlower
	{
		// True if any seat's flowerCount is exactly 1.
		get {
			for (int p = 0; p < 4; p++) {
				if (instance.players [p].flowerCount == 1)
					return true;
			}
			return false;
		}
	}
	
	public static int oneFlowerHolder
	{
		get {
			// First seat whose flowerCount is 1; 0 is also returned when no seat has one, which
			// singleFlower tells apart.
			for (int p = 0; p < 4; p++) {
				if (instance.players [p].flowerCount == 1)
					return p;
			}
			return 0;
		}
	}
	
	public static bool isPoolEmpty {
		get{
			return drawPool.Count == 0;
		}
	}
	
	// Pass a tile the player cannot meld, or no tile at all
	public static MjTile BadTile( MjHand player)
	{
		// Gives the player a tile it cannot meld where possible. Up to five times, if the front
		// tile passes MeldableCheck, it is swapped with a random later tile; after five swaps the
		// front tile is used even if it is meldable. Below 3 tiles the front tile is taken as is,
		// and an empty wall returns 0.
		if (drawPool.Count < 1) return 0;
		
		MjTile tile;
		
		if (drawPool.Count < 3) {
			// The pool is too low to swap, pass a tile
			tile = drawPool[0];
			drawPool.RemoveAt(0);
			instance.tileLeftLabel.text = drawPool.Count.ToString();
      instance.checkFastBGM();
			return tile;
		}
		
		for (int i = 0; i < 5; i++) {
			if (player.MeldableCheck(drawPool[0]) > 0) {
				// Random.Range with ints excludes the upper bound, so the partner is any index
				// from 1 to Count - 1.
				int swapIndex = UnityEngine.Random.Range(1, drawPool.Count);
				int temp = drawPool[0];
				
				drawPool[0] = drawPool[swapIndex];
				drawPool[swapIndex] = temp;
			} else {
				break;
			}
		}
		
		tile = drawPool[0];
		drawPool.RemoveAt(0);
		instance.tileLeftLabel.text = drawPool.Count.ToString();
		
		instance.checkFastBGM();
		
		return tile;
	}
	
	public static List<MjTile> SwapTiles(List<MjTile> tileToChange)
	{
		// Returns the given tiles to the wall, reshuffles, and draws the same number back,
		// skipping values above 136, which lie past suitRange's end marker.
		for(int i=0; i < tileToChange.Count; i++)
		{
			drawPool.Add(tileToChange[i]);
		}
		
		instance.shufflePool();
		
		List<MjTile> returnTiles = new List<MjTile>();
		
		//store for drawpool index
		int drawPoolIndex = 0;
		
		for(int w=0; w < tileToChange.Count; w++)
		{
			// drawPoolIndex is not reset, and removing a tile at it moves the next tile into that
			// slot, so each draw resumes where the last one stopped.
			for(;drawPool[drawPoolIndex] > 136;drawPoolIndex++) ;
			returnTiles.Add(drawPool[drawPoolIndex]);
			drawPool.RemoveAt(drawPoolIndex);
		}
		return returnTiles;
	}
	
	// Get the tile from top of the pool
	public static MjTile TopTile {
		get{
			// Each read of this property removes the front tile, so every read draws a new tile;
			// an empty wall gives 0.
			if (drawPool.Count < 1) return 0;
			
			MjTile tile = drawPool[0];
			drawPool.RemoveAt(0);
			instance.tileLeftLabel.text = drawPool.Count.ToString();
      instance.checkFastBGM();
			return tile;
		}
	}
	
	//cut for bottom card
	public static MjTile BottomTile {
		get{
			// Draws from the back of the wall in the same way.
			if (drawPool.Count < 1) return 0;
			
			MjTile tile = drawPool[drawPool.Count - 1];
			drawPool.RemoveAt(drawPool.Count - 1);
			instance.tileLeftLabel.text = drawPool.Count.ToString();
      instance.checkFastBGM();
			return tile;
		}
	}
	
	public static MjTile CheatTile(int suit)
	{
		// Takes the last tile in the wall whose value lies from suitRange[suit] up to
		// suitRange[suit + 1], so suit runs 0 to 3. If none match, t stays 0 and the front tile is
		// taken.
		if (drawPool.Count < 1) return 0;
		
		int t = 0;
    for (int i = drawPool.Count - 1; i >= 0; i--)
    {
      if (drawPool[i] >= suitRange[suit] && drawPool[i] < suitRange[suit + 1])
      {
        t = i;
        break;
      }
    }
		
		MjTile tile = drawPool[t];
    drawPool.RemoveAt(t);
    instance.tileLeftLabel.text = drawPool.Count.ToString();
    instance.checkFastBGM();
		return tile;
	}
	
	public static MjTile FindTile(List<MjTile> targets, out bool found)
	{
		// Scans the wall from the back for a tile whose face matches any target; the matched
		// target is removed from the caller's list and found is set. With no match, the front tile
		// is returned with found false.
		found = false;
		
		if (drawPool.Count < 1) return 0;
		
		int t = 0;
		MjTile tile;
		
		for (int i = drawPool.Count - 1; i >= 0; i--) {

      tile = drawPool[i];

			for (int j = 0; j < targets.Count; j++) {
				if (tile.face == targets[j].face) {
					t = i;
					targets.RemoveAt(j);
					found = true;
					break;
				}
			}
			if (t > 0) {
				break;
			}
		}

		
		tile = drawPool[t];
		drawPool.RemoveAt(t);
		instance.tileLeftLabel.text = drawPool.Count.ToString();
		instance.checkFastBGM();
		return tile;
	}

  private void checkFastBGM()
  {
    // Switches to the fast playlist once the wall drops below 20; bgmFast blocks repeats until
    // endGame, NextMatch or ReturnToMenu clears it.
    if (drawPool.Count < 20 && !bgmFast)
    {
      bgmFast = true;
      MasterAudio.ChangePlaylistByName("gameFast", true);
    }
  }
}
