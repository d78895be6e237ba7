/*
 * Builds the whole game scene in code: art, tile and effect prefabs, the mahjong table, the lobby
 * panels with their HUD menu, and the overlay windows. Each part hangs under a root that Root
 * creates inactive. Build assigns every inspector field directly while the roots are still
 * inactive, then activates them in a fixed order at the end, so components wake with their
 * references already set. Load signs in, calls Build, and only then initialises the HUD. The
 * level-load hook calls Load again, so loading any level rebuilds this same scene.
 */
using UnityEngine;
using ZallaDexLogin;

// The game's scene built in code, with the inspector fields the Unity scene holds
public static class Scene
{
	// Signs in, builds the scene and opens the lobby, as the login scene does; Application.LoadLevel does it again
	public static void Load()
	{
		EngineHost.Reset();
		// The hook ignores the level it is given, so any Application.LoadLevel rebuilds this
		// scene.
		EngineHost.onLoadLevel = level => Load();
		GameServer.SignIn();
		Build();
		// MjHUD.instance is read only after Build has created the lobby that holds the MjHUD and
		// activated it.
		MjHUD.instance.Init();
	}

	/// <summary>
	/// Parents the new object under parent's transform, so parent must not be null; Root is the
	/// only way these helpers make top-level objects.
	/// </summary>
	static GameObject Go(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Returns the component, not the object; callers reach the object through .gameObject.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Go(parent, name).AddComponent<T>();
	}

	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		// Deactivating at once keeps components added later from waking until Build activates this
		// root.
		go.SetActive(false);
		return go;
	}

	static UILabel Label(GameObject parent, string name)
	{
		return Add<UILabel>(parent, name);
	}

	static UISprite Pic(GameObject parent, string name, string sprite)
	{
		// A null sprite name is allowed; Screen.Show skips empty sprite names.
		UISprite s = Add<UISprite>(parent, name);
		s.spriteName = sprite;
		return s;
	}

	static UITexture Tex(GameObject go, string texture)
	{
		UITexture t = go.AddComponent<UITexture>();
		// The texture is an empty Texture2D that carries only a name, which is enough for Show to
		// print.
		t.mainTexture = new Texture2D { name = texture };
		return t;
	}

	static GameObject Button(GameObject parent, string name, string sprite, UIEventListener.VoidDelegate click)
	{
		GameObject go = Pic(parent, name, sprite).gameObject;
		// With a null click no UIEventListener is attached at all.
		if (click != null)
			UIEventListener.Get(go).onClick = click;
		return go;
	}

	static Sprite Art(string name)
	{
		return new Sprite { name = name };
	}

	static Sprite[] Arts(string format, int count)
	{
		Sprite[] s = new Sprite[count];
		for (int i = 0; i < count; i++)
			s[i] = Art(string.Format(format, i + 1));
		return s;
	}

	static UISprite[] Pics(GameObject parent, string name, int count, string sprite)
	{
		UISprite[] s = new UISprite[count];
		for (int i = 0; i < count; i++)
			s[i] = Pic(parent, name + i, sprite);
		return s;
	}

	// A lobby panel: inactive until its button opens it, with a close button
	static GameObject Panel(string name)
	{
		GameObject go = Root(name);
		// The Close button is a child of the panel root and carries an OpenPanelButton plus its
		// sprite.
		Add<OpenPanelButton>(go, "Close").gameObject.AddComponent<UISprite>().spriteName = "close";
		return go;
	}

	static string TileName(int id)
	{
		// Id 0 is the tile back, which is why the tile sprite table has 145 entries and not 144.
		if (id == 0)
			return "back";
		int f = new MjTile(id).face;
		// Faces below 27 are numbered suits: the rank is f % 9 + 1 and the suit character is
		// picked by f / 9, so f = 10 gives rank 2 with the second character. Faces from 27 index
		// the fifteen-character string, so f = 27 takes its first character and f = 41 its last.
		return f < 27 ? (f % 9 + 1) + "萬筒條".Substring(f / 9, 1) : "東南西北中發白春夏秋冬梅蘭竹菊".Substring(f - 27, 1);
	}

	// A pooled tile: the face and the back (the face hidden on tiles the player does not see)
	static void TilePrefab(string name, Sprite back, bool faceShown)
	{
		// The prefab is left unparented and registered under "Tile/" plus its name.
		GameObject go = new GameObject(name);
		SpriteSet s = go.AddComponent<SpriteSet>();
		go.AddComponent<Collider>();
		// Index 0 is the face renderer and index 1 the back; MjDiscard reads them in this order
		// when it sets sorting orders.
		s.sprite = new SpriteRenderer[] { Add<SpriteRenderer>(go, "face"), Add<SpriteRenderer>(go, "back") };
		// Tiles whose face is hidden keep the face renderer disabled, so only the back draws.
		s.sprite[0].enabled = faceShown;
		// Only the back art is set here; the face sprite is filled in later, when a tile is
		// placed.
		s.sprite[1].sprite = back;
		EngineHost.RegisterPrefab("Tile/" + name, go);
	}

	static T GfxPrefab<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		T t = go.AddComponent<T>();
		// The renderer shows art named after the effect, and the prefab is registered under "GFX/"
		// plus the same name.
		go.AddComponent<SpriteRenderer>().sprite = Art(name);
		EngineHost.RegisterPrefab("GFX/" + name, go);
		// Returning the component lets the caller fill its fields, as the dice do with their
		// faces.
		return t;
	}

	static MjNameTag Tag(GameObject parent, string name, bool score)
	{
		MjNameTag t = Add<MjNameTag>(parent, name);
		t.nameLabel = Label(t.gameObject, "Name");
		t.windSprite = Add<UISprite>(t.gameObject, "Wind");
		// Score tags get an extra Score label and a Mark sprite; the table's tags are built
		// without them.
		if (score)
		{
			t.otherLabels = new UILabel[] { Label(t.gameObject, "Score") };
			t.otherSprites = new UISprite[] { Pic(t.gameObject, "Mark", "winLoseMark") };
		}
		return t;
	}

	static MeldButton Meld(GameObject parent, string name, string sprite, int faces)
	{
		MeldButton b = Add<MeldButton>(parent, name);
		b.gameObject.AddComponent<UISprite>().spriteName = sprite;
		// Buttons with no tiles to show pass 0 and get an empty faces array.
		b.faces = new UI2DSprite[faces];
		for (int i = 0; i < faces; i++)
			b.faces[i] = Add<UI2DSprite>(b.gameObject, "Face" + i);
		return b;
	}

	static CountDownLabel Counter(GameObject parent, string name)
	{
		CountDownLabel c = Add<CountDownLabel>(parent, name);
		// The counter's label sits on the counter's own object, not on a child.
		c.label = c.gameObject.AddComponent<UILabel>();
		return c;
	}

	static UIScrollView List(GameObject parent, Vector2 step)
	{
		GameObject go = Go(parent, "List");
		go.AddComponent<UIPanel>();
		// The UIPanel goes on before the scroll view. Callers space their items by the same step,
		// for example 270 on x for the InTime items placed at 270 * i.
		UIScrollView v = go.AddComponent<UIScrollView>();
		v.step = step;
		return v;
	}

	static void Build()
	{
		// Art: tile faces, wallpapers and tile backs, the desk
		GameObject desk = Root("Desk");
		TileSprite tileSprite = desk.AddComponent<TileSprite>();
		// Sprites are indexed by tile id 0 to 144, with entry 0 being the back from TileName(0).
		tileSprite.sprites = new Sprite[145];
		for (int i = 0; i < 145; i++)
			tileSprite.sprites[i] = Art(TileName(i));
		MjTextureController tex = desk.AddComponent<MjTextureController>();
		// Ten wallpapers, and twenty variants of each tile-back style below.
		tex.wallpapers = Arts("PICITD{0:00}", 10);
		tex.stand = Arts("PICITP{0:00}-stand", 20);
		tex.standLR = Arts("PICITP{0:00}-standLR", 20);
		tex.standU = Arts("PICITP{0:00}-standU", 20);
		tex.faceUp = Arts("PICITP{0:00}-faceUp", 20);
		tex.faceDown = Arts("PICITP{0:00}-faceDown", 20);
		tex.faceUpH = Arts("PICITP{0:00}-faceUpH", 20);
		tex.faceDownH = Arts("PICITP{0:00}-faceDownH", 20);
		SpriteRenderer wall = Add<SpriteRenderer>(desk, "Wallpaper");
		// The desk starts on the first wallpaper, and its renderer is added to tex.wallrenderers.
		wall.sprite = tex.wallpapers[0];
		tex.wallrenderers.Add(wall);

		// Among the standing tiles only "stand" shows its face; the left, right and upper hands
		// stand face-hidden. Left and right share the standLR back.
		TilePrefab("stand", tex.stand[0], true);
		TilePrefab("standL", tex.standLR[0], false);
		TilePrefab("standR", tex.standLR[0], false);
		TilePrefab("standU", tex.standU[0], false);
		TilePrefab("faceup", tex.faceUp[0], true);
		TilePrefab("faceupL", tex.faceUpH[0], true);
		TilePrefab("faceupR", tex.faceUpH[0], true);
		TilePrefab("faceupU", tex.faceUp[0], true);
		TilePrefab("facedown", tex.faceDown[0], false);
		TilePrefab("facedownU", tex.faceDown[0], false);
		TilePrefab("facedownLR", tex.faceDownH[0], false);
		// The die faces are named dice1 to dice6; DiceRoll picks faces[face - 1] for a roll of 1
		// to 6.
		GfxPrefab<DiceRoll>("dice").faces = Arts("dice{0}", 6);
		// Each of the seven effects gets a GFX component and a sprite named after it.
		foreach (string g in new string[] { "win", "drawWin", "lose", "pong", "chow", "kong", "reach" })
			GfxPrefab<GFX>(g);

		// The table
		GameObject table = Root("Table");
		MjGameControl gc = table.AddComponent<MjGameControl>();
		// Four seats, 0 to 3; gc.players and gc.nameTags must already hold four slots, since they
		// are filled by index.
		for (int i = 0; i < 4; i++)
		{
			MjHand h = Add<MjHand>(table, "Hand" + i);
			h.seat = i;
			h.aimode = 2;
			// Seat 0 gets aggressive 0 and seats 1 to 3 get 1; every seat gets aimode 2.
			h.aggressive = i > 0 ? 1 : 0;
			h.eastSprite = Pic(h.gameObject, "East", "eastMark").gameObject;
			h.chainSprite = Pic(h.gameObject, "Chain", "chainMark").gameObject;
			h.chainLabel = Label(h.gameObject, "ChainCount");
			h.reachSprite = Pic(h.gameObject, "Reach", "reachMark").gameObject;
			h.winThunder = Pic(h.gameObject, "Thunder", "thunder").gameObject;
			// The seat markers start hidden, even though the table root is still inactive.
			GoUtil.SetActive(new GameObject[] { h.eastSprite, h.chainSprite, h.reachSprite, h.winThunder }, false);
			gc.players[i] = h;
			gc.nameTags[i] = Tag(table, "NameTag" + i, false);
		}
		gc.roundBanner = Pic(table, "RoundBanner", "roundBanner");
		string[] winds = { "東", "南", "西", "北" };
		for (int i = 0; i < 4; i++)
		{
			// Sprite names join the wind character with a suffix character, so round and game
			// sprites share index i for the same wind.
			gc.roundSprite[i] = Pic(gc.roundBanner.gameObject, "Round" + i, winds[i] + "風").gameObject;
			gc.gameSprite[i] = Pic(gc.roundBanner.gameObject, "Game" + i, winds[i] + "局").gameObject;
		}
		for (int i = 0; i < 4; i++)
			gc.Kong[i] = Meld(table, "Kong" + i, "kong", 3);
		gc.Pong = Meld(table, "Pong", "pong", 3);
		for (int i = 0; i < 3; i++)
			gc.Chow[i] = Meld(table, "Chow" + i, "chow", 3);
		gc.CancelMeld = Meld(table, "Cancel", "cancel", 0);
		gc.ReachButton = Meld(table, "Reach", "reach", 0);
		gc.WinButton = Meld(table, "Win", "win", 0);
		gc.SelfWinButton = Meld(table, "SelfWin", "selfWin", 0);
		gc.tileLeftLabel = Label(table, "TileLeft");
		gc.godModePanel = Pic(table, "GodMode", "godModePanel").gameObject;
		// The lambdas capture gc, so the clicks call this table's controller.
		Button(gc.godModePanel, "Change", "change", g => gc.ChangeTiles());
		gc.godModeStartButton = Button(gc.godModePanel, "Start", "start", g => gc.FinishCheat());
		gc.gemCostLabel = Label(gc.godModePanel, "GemCost");
		gc.waitPlayers = Counter(table, "WaitPlayers");
		gc.waitAction = Counter(table, "WaitAction");
		P5UI_MA2_PlayerInfo info = Add<P5UI_MA2_PlayerInfo>(table, "PlayerInfo");
		info.nameLabel = Label(info.gameObject, "Name");
		info.turnLabel = Label(info.gameObject, "Round");
		info.coinLabel = Label(info.gameObject, "Coin");
		info.back = Pic(info.gameObject, "Back", "playerInfoBack");
		gc.gameHUD = info;
		GameObject discard = Go(table, "Discard");
		// MjDiscard's Awake sets MjDiscard.instance once the table is activated at the end of
		// Build.
		discard.AddComponent<MjDiscard>();

		MjScoring sc = Add<MjScoring>(table, "Scoring");
		gc.scoring = sc;
		sc.textList = Add<UISyncTextList>(sc.gameObject, "Patterns");
		sc.textList.textLabel = sc.textList.gameObject.AddComponent<UILabel>();
		sc.scoreList = Add<UITextList>(sc.gameObject, "Points");
		sc.scoreList.textLabel = sc.scoreList.gameObject.AddComponent<UILabel>();
		// The pattern list is tied to the points list through syncList.
		sc.textList.syncList = sc.scoreList;
		sc.hand = Go(sc.gameObject, "Hand");
		// gc.scoring.handSprites must have at least 17 slots.
		for (int i = 0; i < 17; i++)
			sc.handSprites[i] = Add<UI2DSprite>(sc.hand, "Tile" + i);
		for (int i = 0; i < 4; i++)
			sc.nametags[i] = Tag(sc.gameObject, "Seat" + i, true);
		sc.scoreLabel = Label(sc.gameObject, "Score");
		sc.scoreTitle = Label(sc.gameObject, "ScoreTitle");
		sc.nextButton = Button(sc.gameObject, "Next", "next", g => gc.NextMatch());
		sc.quitButton = Button(sc.gameObject, "Quit", "quit", g => gc.ReturnToMenu());

		// Lobby panels
		GameObject hallRoot = Panel("Hall");
		MainHall hall = hallRoot.AddComponent<MainHall>();
		hall.coinUp = Pic(hallRoot, "CoinUp", "coinUp").gameObject;
		hall.xpUP = Pic(hallRoot, "XpUp", "xpUp").gameObject;
		hall.m_ItemList = new MainHallButton[3];
		for (int i = 0; i < 3; i++)
		{
			MainHallButton b = Add<MainHallButton>(hallRoot, "Stage" + i);
			GameObject bo = b.gameObject;
			// Stage buttons sit 400 apart on x. Screen orders siblings by y and then x, so they
			// read Stage0, Stage1, Stage2.
			b.transform.localPosition = new Vector3(400 * i, 0, 0);
			b.buttonTexture = Tex(bo, "stageButton");
			b.m_CoinUp = Pic(bo, "CoinUp", "coinUp").gameObject;
			b.m_ExpUp = Pic(bo, "ExpUp", "xpUp").gameObject;
			// The coin and experience bonus marks start hidden on each stage button.
			b.m_CoinUp.SetActive(false);
			b.m_ExpUp.SetActive(false);
			b.m_TaiValue = Label(bo, "Point");
			b.m_DeValue = Label(bo, "Base");
			b.m_Condition = Label(bo, "Wins");
			b.m_needCoin = Label(bo, "NeedCoin");
			b.grey = Pic(bo, "Grey", "grey").gameObject;
			// The word sprites are named W0 to W3 under Word and W0 to W2 under WordEn, with no
			// sprite set yet.
			b.tw_word = Pics(Go(bo, "Word"), "W", 4, null);
			b.en_word = Pics(Go(bo, "WordEn"), "W", 3, null);
			hall.m_ItemList[i] = b;
		}

		GameObject normalRoot = Panel("NormalGame");
		P5UI_300_NormalGame normal = normalRoot.AddComponent<P5UI_300_NormalGame>();
		normal.m_ItemList = new NormalGameItem[3];
		for (int i = 0; i < 3; i++)
		{
			NormalGameItem it = Add<NormalGameItem>(normalRoot, "Item" + i);
			it.transform.localPosition = new Vector3(400 * i, 0, 0);
			it.m_Back = Tex(it.gameObject, "normalStage");
			it.m_TaiValue = Label(it.gameObject, "Point");
			it.m_DeValue = Label(it.gameObject, "Base");
			it.m_Condition = Label(it.gameObject, "Condition");
			it.m_NeedCoin = Label(it.gameObject, "NeedCoin");
			it.m_Stage = Label(it.gameObject, "Stage");
			normal.m_ItemList[i] = it;
		}

		GameObject inTimeRoot = Panel("InTime");
		P5UI_301_InTime inTime = inTimeRoot.AddComponent<P5UI_301_InTime>();
		inTime.m_BannerButton = Go(inTimeRoot, "Banner");
		Tex(inTime.m_BannerButton, "inTimeBanner");
		inTime.m_LeftButton = Button(inTimeRoot, "Left", "arrowLeft", null);
		inTime.m_RightButton = Button(inTimeRoot, "Right", "arrowRight", null);
		// A step of 270 matches the items placed at 270 * i below.
		inTime.m_ScrollView = List(inTimeRoot, new Vector2(270f, 0f));
		inTime.m_ScrollCenter = inTime.m_ScrollView.gameObject.AddComponent<UICenterOnChild>();
		inTime.coinUp = Pic(inTimeRoot, "CoinUp", "coinUp").gameObject;
		inTime.xpUP = Pic(inTimeRoot, "XpUp", "xpUp").gameObject;
		inTime.m_ItemList = new InTimeItem[4];
		for (int i = 0; i < 4; i++)
		{
			InTimeItem it = Add<InTimeItem>(inTime.m_ScrollView.gameObject, "Item" + i);
			GameObject io = it.gameObject;
			io.transform.localPosition = new Vector3(270 * i, 0, 0);
			Pic(io, "Card", "inTimeCard");
			it.m_Info = Label(io, "Info");
			it.m_Title = Label(io, "Title");
			it.m_Banner = Tex(Go(io, "Banner"), "stageBanner");
			it.m_TaiValue = Label(io, "Point");
			it.m_DeValue = Label(io, "Base");
			it.m_Condition = Label(io, "Condition");
			it.m_NeedCoin = Label(io, "NeedCoin");
			inTime.m_ItemList[i] = it;
		}

		GameObject goldRoot = Panel("GoldBox");
		P5UI_211_GoldBox gold = goldRoot.AddComponent<P5UI_211_GoldBox>();
		gold.m_NowGold = Label(goldRoot, "NowGold");
		gold.m_NowLevel = Label(goldRoot, "NowLevel");
		gold.m_NowDes = Label(goldRoot, "NowDes");
		gold.m_NextGold = Label(goldRoot, "NextGold");
		gold.m_NextLevel = Label(goldRoot, "NextLevel");
		gold.m_NextDes = Label(goldRoot, "NextDes");
		gold.m_VipButton = Button(goldRoot, "Vip", "vip", null);
		Label(gold.m_VipButton, "Label");
		gold.m_CollectButton = Button(goldRoot, "Collect", "collect", null);
		gold.m_UpgradeButton = Button(goldRoot, "Upgrade", "upgrade", null);
		// Ten coin sprites, Coin0 to Coin9, all with the same sprite name.
		gold.m_CoinList = Pics(goldRoot, "Coin", 10, "PIC21103");

		GameObject mallRoot = Panel("Mall");
		P5UI_210_Mall mall = mallRoot.AddComponent<P5UI_210_Mall>();
		mall.m_LeftArrowButton = Button(mallRoot, "Left", "arrowLeft", null);
		mall.m_RightArrowButton = Button(mallRoot, "Right", "arrowRight", null);
		mall.m_BannerButton = Go(mallRoot, "Banner");
		// The banner textures come in three names, while the banner itself starts on the first
		// one.
		mall.bannerTexture = new Texture[] { new Texture2D { name = "mallBanner" }, new Texture2D { name = "mallBannerEn" }, new Texture2D { name = "mallBannerJp" } };
		Tex(mall.m_BannerButton, "mallBanner");
		mall.m_GoldBoxButton = Add<OpenPanelButton>(mallRoot, "GoldBox").gameObject;
		// The panel is set after Add, and the button sprite is added to the same object.
		mall.m_GoldBoxButton.GetComponent<OpenPanelButton>().panel = goldRoot;
		mall.m_GoldBoxButton.AddComponent<UISprite>().spriteName = "goldBox";
		mall.m_OptionUI = Add<UIPopupList>(mallRoot, "Options");
		// OnOptionSelect is registered on the list's onChange.
		mall.m_OptionUI.onChange.Add(mall.OnOptionSelect);
		UIPopupList options = mall.m_OptionUI;
		for (int i = 0; i < 7; i++)
		{
			// The copy is needed because a C# for loop shares one i across iterations; without it,
			// every click would read i after the loop, 7, and fail on items[7].
			int idx = i;
			// Options step 40 down, so Option0 sits at y 0 and Option6 at y -240. A click needs
			// options.items to hold at least idx + 1 entries.
			Button(options.gameObject, "Option" + i, "option", g => options.value = options.items[idx]).transform.localPosition = new Vector3(0, -40 * i, 0);
		}
		mall.m_ScrollView = List(mallRoot, new Vector2(250f, 0f));
		// The scroll panel is the UIPanel that List put on the same object.
		mall.m_ScrollPanel = mall.m_ScrollView.GetComponent<UIPanel>();
		mall.m_ItemList = new MallItem[8];
		for (int i = 0; i < 8; i++)
		{
			MallItem it = Add<MallItem>(mall.m_ScrollView.gameObject, "Item" + i);
			GameObject io = it.gameObject;
			// A step of 250 matches the list step set above.
			io.transform.localPosition = new Vector3(250 * i, 0, 0);
			it.m_Icon = Pic(io, "Icon", null);
			it.m_Count = Label(io, "Count");
			it.m_CostIcon = Pic(io, "CostIcon", null);
			it.m_CostValue = Label(io, "Cost");
			it.m_Bought = Pic(io, "Bought", "bought").gameObject;
			it.m_Limit = Pic(io, "Limit", "limit10").gameObject;
			it.m_Message = Label(io, "Remark");
			mall.m_ItemList[i] = it;
		}

		GameObject upRoot = Panel("Upgrade");
		P5UI_212_upgrade up = upRoot.AddComponent<P5UI_212_upgrade>();
		up.m_UpgradeButton = Button(upRoot, "Upgrade", "upgrade", null);
		up.m_Icon = Pic(upRoot, "Icon", null);
		up.m_message = Label(upRoot, "Message");

		GameObject vipRoot = Panel("Vip");
		P5UI_213_vip vip = vipRoot.AddComponent<P5UI_213_vip>();
		vip.m_ConfirmButton = Button(vipRoot, "Confirm", "confirm", null);
		vip.m_Icon = Pic(vipRoot, "Icon", null);
		vip.m_message = Label(vipRoot, "Message");

		GameObject actRoot = Panel("Act");
		P5UI_Act act = actRoot.AddComponent<P5UI_Act>();
		act.m_TitleMessage = Label(actRoot, "Title");
		act.m_BannerButton = Tex(Go(actRoot, "Banner"), "actBanner");

		GameObject rankRoot = Panel("Rank");
		P5UI_220_Rank rank = rankRoot.AddComponent<P5UI_220_Rank>();
		GameObject tabs = Go(rankRoot, "Tabs");
		string[] tabNames = { "World", "Friends", "AroundMe", "Coin", "Level", "Weekly", "LastWeek", "Point", "Wins", "Games" };
		// Maps each tab to the index passed to SetPanel; AroundMe passes -1, and no tab passes 2.
		int[] tabIdx = { 0, 1, -1, 3, 4, 5, 6, 7, 8, 9 };
		IRadioSwitch radio = rank;
		for (int i = 0; i < tabNames.Length; i++)
		{
			// The index is copied per iteration for the same closure reason as the mall options.
			int idx = tabIdx[i];
			// SetPanel is reached through the IRadioSwitch reference. Tabs sit 100 apart, from 0
			// to 900 on x.
			Button(tabs, tabNames[i], "tab" + tabNames[i], g => radio.SetPanel(idx)).transform.localPosition = new Vector3(100 * i, 0, 0);
		}
		rank.m_CompareTitle = Label(rankRoot, "CompareTitle");
		rank.m_CompareTitle.gameObject.AddComponent<TextLocalization.LocalizedLabel>();
		rank.m_CompareValue = Label(rankRoot, "CompareValue");
		rank.m_RankValue = Label(rankRoot, "MyRank");
		rank.m_RankTime = Label(rankRoot, "RankTime");
		// A negative y step matches the rows placed at -60 * i, which Screen lists top to bottom.
		UIScrollView rankList = List(rankRoot, new Vector2(0f, -60f));
		rank.m_ScrollPanel = rankList.GetComponent<UIPanel>();
		rank.m_ItemList = new RankItem[10];
		for (int i = 0; i < 10; i++)
		{
			RankItem it = Add<RankItem>(rankList.gameObject, "Row" + i);
			GameObject io = it.gameObject;
			io.transform.localPosition = new Vector3(0, -60 * i, 0);
			it.m_Rank = Label(io, "Rank");
			it.m_Head = Go(io, "Head").AddComponent<UITexture>();
			it.m_Name = Label(io, "Name");
			it.m_Title = Pic(io, "Title", null);
			it.m_Value = Label(io, "Value");
			rank.m_ItemList[i] = it;
		}

		GameObject missionRoot = Panel("Mission");
		P5UI_310_Mission mission = missionRoot.AddComponent<P5UI_310_Mission>();
		mission.m_MissionInfo = Label(missionRoot, "Info");
		mission.CoinValue = Label(missionRoot, "Coin");
		mission.ExpValue = Label(missionRoot, "Exp");
		mission.m_DailyButton = Button(missionRoot, "Daily", "daily", null);
		mission.m_ReceiveButton = Button(missionRoot, "Collect", "collect", g => mission.Collect());

		GameObject deskRoot = Panel("DeskTab");
		P5UI_DeskTab deskTab = deskRoot.AddComponent<P5UI_DeskTab>();
		deskTab.m_LeftButton = Button(deskRoot, "Left", "arrowLeft", null);
		deskTab.m_RightButton = Button(deskRoot, "Right", "arrowRight", null);
		deskTab.m_ApplyButton = Button(deskRoot, "Apply", "apply", null);
		deskTab.m_ScrollView = List(deskRoot, new Vector2(270f, 0f));
		deskTab.m_ScrollCenter = deskTab.m_ScrollView.gameObject.AddComponent<UICenterOnChild>();
		DeskItem deskItem = Add<DeskItem>(deskTab.m_ScrollView.gameObject, "Item");
		deskItem.m_Icon = Pic(deskItem.gameObject, "Icon", null);
		deskItem.m_Select = Pic(deskItem.gameObject, "Selected", "selected").gameObject;
		deskItem.m_InUse = Pic(deskItem.gameObject, "InUse", "inUse").gameObject;
		// The desk tab list holds a single item.
		deskTab.m_ItemList = new DeskItem[] { deskItem };

		GameObject bankRoot = Panel("Bank");
		MjBank bank = bankRoot.AddComponent<MjBank>();
		bank.lvLabel = Label(bankRoot, "Level");
		bank.des = Label(bankRoot, "Production");
		bank.timerLabel = Label(bankRoot, "Timer");
		// The bank's buttons call the bank's own Upgrade and Collect.
		bank.upgradeButton = Button(bankRoot, "Upgrade", "upgrade", g => bank.Upgrade());
		Button(bankRoot, "Collect", "collect", g => bank.Collect());
		bank.coinSprites = Pics(bankRoot, "Coin", 10, "PIC21103");

		GameObject friendRoot = Panel("Friend");
		MjFriend friend = friendRoot.AddComponent<MjFriend>();
		friend.defaultPortrait = new Texture2D { name = "defaultPortrait" };

		GameObject mailRoot = Panel("Mail");
		Pic(mailRoot, "Window", "mailWindow");

		// The lobby HUD and its menu
		GameObject lobby = Root("Lobby");
		MjHUD hud = lobby.AddComponent<MjHUD>();
		hud.background = Pic(lobby, "Background", "lobbyBackground").gameObject;
		hud.profilePic = Tex(Go(lobby, "Portrait"), "portrait");
		hud.m_PlayerName = Label(lobby, "Name");
		hud.m_LevelValue = Label(lobby, "Level");
		hud.m_TitleBack = Pic(lobby, "TitleBack", null);
		hud.m_TitleWord = Pic(lobby, "Title", null);
		hud.titleChanger = hud.m_TitleWord.gameObject.AddComponent<P5UI_125>();
		hud.m_CoinValue = Label(lobby, "Coin");
		hud.m_StoneValue = Label(lobby, "Gem");
		hud.menu = Go(lobby, "Menu");
		hud.mailPanel = mailRoot;
		// The menu buttons follow this order, and 538 and 541 to 544 rely on it: index 3 is the
		// mall, 5 rank, 6 mission and 8 friend. Reordering this array rewires those buttons.
		GameObject[] panels = { hallRoot, normalRoot, inTimeRoot, mallRoot, bankRoot, rankRoot, missionRoot, deskRoot, friendRoot, goldRoot, upRoot, vipRoot, actRoot, mailRoot };
		UISprite[] menuButtons = new UISprite[panels.Length];
		for (int i = 0; i < panels.Length; i++)
		{
			// Each button is named after its panel, such as Hall, with the sprite "btn" plus that
			// name.
			OpenPanelButton b = Add<OpenPanelButton>(hud.menu, panels[i].name);
			b.transform.localPosition = new Vector3(100 * i, 0, 0);
			b.panel = panels[i];
			menuButtons[i] = b.gameObject.AddComponent<UISprite>();
			menuButtons[i].spriteName = "btn" + panels[i].name;
		}
		// The second gem label sits on the mall's menu button.
		hud.m_StoneValue2 = Label(menuButtons[3].gameObject, "Gem");
		// With 14 panels the logout button lands at x 1400, just after the last panel button at
		// 1300.
		Button(hud.menu, "Logout", "logout", g => hud.Logout()).transform.localPosition = new Vector3(100 * panels.Length, 0, 0);
		hud.LobbyContents = new GameObject[] { hud.menu };
		mall.myButton = menuButtons[3];
		rank.myButton = menuButtons[5];
		mission.myButton = menuButtons[6];
		friend.myButton = menuButtons[8];

		// Windows kept active, their window toggled
		GameObject confirmRoot = Root("Confirm");
		ConfirmationWindow confirm = confirmRoot.AddComponent<ConfirmationWindow>();
		confirm.window = Pic(confirmRoot, "Window", "confirmWindow").gameObject;
		confirm.message = Label(confirm.window, "Message");
		confirm.cost = Label(confirm.window, "Cost");
		confirm.okButton = Button(confirm.window, "OK", "ok", null);
		confirm.cancelButton = Button(confirm.window, "Cancel", "cancel", null);
		GameObject loadingRoot = Root("Loading");
		loadingRoot.AddComponent<Loading>().window = Pic(loadingRoot, "Window", "loading").gameObject;
		GameObject noticeRoot = Root("Notice");
		TextEffect notice = noticeRoot.AddComponent<TextEffect>();
		notice.window = Go(noticeRoot, "Window");
		notice.label = Label(notice.window, "Text");

		// Start: every Awake at scene load, then what the scene holds hidden
		desk.SetActive(true);
		confirmRoot.SetActive(true);
		loadingRoot.SetActive(true);
		noticeRoot.SetActive(true);
		// The table is activated so its components wake, and its parts are then hidden; the table
		// itself is the last entry of hidden.
		table.SetActive(true);
		GoUtil.SetActive(gc.Kong, false);
		GoUtil.SetActive(gc.Chow, false);
		GoUtil.SetActive(new MeldButton[] { gc.Pong, gc.CancelMeld, gc.ReachButton, gc.WinButton, gc.SelfWinButton }, false);
		GoUtil.SetActive(gc.nameTags, false);
		GameObject[] hidden = { gc.roundBanner.gameObject, gc.tileLeftLabel.gameObject, gc.godModePanel, gc.waitPlayers.gameObject, gc.waitAction.gameObject, info.gameObject, discard, sc.gameObject, table };
		GoUtil.SetActive(hidden, false);
		// Activating and then deactivating the friend panel wakes its components once, while the
		// panel stays closed.
		friendRoot.SetActive(true);
		friendRoot.SetActive(false);
		// The lobby goes last, so MjHUD has woken when Load calls Init. The other panels stay
		// inactive until a menu button opens them.
		lobby.SetActive(true);
	}
}
