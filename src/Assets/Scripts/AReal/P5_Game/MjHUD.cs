/*
 * Runs the lobby HUD as a singleton: the player's name, level, title, coin and gem counts, and the
 * flows around the lobby. Init fills the HUD and then either rolls three check-in dice or fetches
 * mail, and also queries missions and the leaderboard; ReturnToMenu refreshes the HUD after a
 * game. Each mail fetch opens the mail panel if any mail is unread. After the offerwall closes,
 * mail is polled until something unread arrives. It also schedules a local notification for when
 * the coin building is ready, and restarts the game after more than 15 minutes away.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using ZallaDexLogin;
using UnityEngine;

public class MjHUD : MBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts such as MainHall reach the HUD through it.
    /// </summary>
    public static MjHUD instance;
    public UITexture profilePic;
    public UILabel m_PlayerName;
    public UILabel m_LevelValue;
    public UISprite m_TitleBack;
    public UISprite m_TitleWord;
    public P5UI_125 titleChanger;
    public UILabel m_CoinValue;
    public UILabel m_StoneValue;
    public UILabel m_StoneValue2;
    public GameObject background;
    public GameObject menu;
    public GameObject mailPanel;
    public GameObject[] LobbyContents;

    private int mailRetry;
    private bool restartInit;
    private DateTime suspendTime;

    /// <summary>
    /// The background follows the HUD's active state.
    /// </summary>
    private void OnEnable()
    {
        background.SetActive(true);
    }

    private void OnDisable()
    {
        background.SetActive(false);
    }

    private void Awake()
    {
        instance = this;
        MjSave.SetGameSpeed(SystemSettings.SettingData.instance.sensitivity);
        OfferwallButton.SetGemCallback(OnOfferwallReward);
    }

    void OnOfferwallReward(int gem)
    {
        // Rewards below 1 gem are ignored.
        if (gem < 1)
            return;
        TextEffect.Notice(TextLocalization.Language.text("earn") + ' ' + gem.ToString("N0") + ' ' + TextLocalization.Language.text("gem"));
        MjSave.earnCurrency(InGameCurrency.gem, gem);
    }

    public void Init()
    {
        gameObject.SetActive(true);

        m_PlayerName.text = MjSave.instance.playerName;
        m_LevelValue.text = MjSave.instance.level.ToString();
        if(MjSave.instance.playerTitle != null)
            titleChanger.ChangeTitle(MjSave.instance.playerTitle);

        OfferwallButton.SetTapjoyCallback(OnTapjoyClosed);
        OfferwallButton.PreloadTapjoy();
        AndroidQuitDialog.SetActive(true);

        updateHUD();

        Texture2D p = GameServer.ProfilePic;
        if (p != null) {
            profilePic.mainTexture = p;
        }

        MjSave.instance.FetchItem();
        MjSave.save();

        // Only one of the two paths runs; the check-in path fetches mail itself in
        // OnFinishCollect.
        if(GameServer.playerInfo.canCheckin){
            StartCoroutine(checkinSequence());
        } else {
            GameServer.getMail(OnMailReceived);
        }

        GameServer.missionQuery(0, OnMissionLoaded);
        GameServer.retreiveLeaderboard("playerLvl", OnLeaderBoardLoaded);
        UpdateLocalNotifications();
    }

    void OnLeaderBoardLoaded(string error, string message) {
    }

    IEnumerator checkinSequence()
    {
        // Runs the dice and WaitForSeconds at normal speed; OnFinishCollect restores the saved
        // game speed.
        Time.timeScale = 1f;
        menu.SetActive(false);
        TextEffect.Notice(TextLocalization.Language.text("checkinReward"));

        DiceRoll dice1 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        DiceRoll dice2 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        DiceRoll dice3 = ObjectPool.instance.GetObj<DiceRoll>("dice");
        dice1.roll(new Vector3(0, 10, -4));
        dice2.roll(new Vector3(-2, 10, -7));
        dice3.roll(new Vector3(2, 10, -7));
        // Waits one frame at a time until all three dice report done.
        while(!dice1.isDone || !dice2.isDone || !dice3.isDone) {
            yield return null;
        }

        // The faces are summed, for example 3 + 5 + 6 = 14; the coins credited later come from
        // playerInfo.checkinRewardO.
        int sum = dice1.face + dice2.face + dice3.face;
        GameServer.checkInMJ(sum, OnFinishCollect);
        // The dice go back to the pool 0.4 s after the request is sent, without waiting for the
        // reply.
        yield return new WaitForSeconds(0.4f);
        dice1.Release();
        dice2.Release();
        dice3.Release();
    }

    void OnFinishCollect(string error, string message)
    {
        if(error == null) {
            TextEffect.Notice(TextLocalization.Language.text("getCoin") + StringFunction.MjCoinString(GameServer.playerInfo.checkinRewardO));
            MjSave.earnCurrency(InGameCurrency.coin, GameServer.playerInfo.checkinRewardO);
        }

        // The menu returns and mail is fetched whether or not the check-in failed.
        menu.SetActive(true);
        GameServer.getMail(OnMailReceived);
        MjSave.SetGameSpeed(SystemSettings.SettingData.instance.sensitivity);
    }

    public void updateHUD()
    {
        m_CoinValue.text = StringFunction.MjCoinString(MjSave.instance.coin);
        m_StoneValue.text = MjSave.instance.gem.ToString();
        m_StoneValue2.text = MjSave.instance.gem.ToString();
    }

    public void ReturnToMenu() 
    {
        MasterAudio.ChangePlaylistByName("menuTheme");
        // The level is taken from the server's "playerLvl" stat, which a game may have changed.
        MjSave.instance.level = GameServer.playerStats["playerLvl"].AsInt;
        m_LevelValue.text = MjSave.instance.level.ToString();
        updateHUD();
        gameObject.SetActive(true);

        GameServer.getMail(OnMailReceived);

        GameServer.missionQuery(0, OnMissionLoaded);
    }

    void OnMailReceived(string error, string message) {
        Texture2D p = GameServer.ProfilePic;
        if (p != null) {
            profilePic.mainTexture = p;
        }

        // The error argument is not checked; the panel opens once at the first unread mail.
        for (int i = 0; i < GameServer.Mail.Length; i++) {
            if (!GameServer.Mail[i].isRead) {
                OpenPanelButton.Open(mailPanel);
                break;
            }
        }
    }

    void OnMissionLoaded(string error, string message) {
    }

    void OnTapjoyClosed()
    {
        // Resets the retry count each time the offerwall closes; the first poll comes after 6 s.
        mailRetry = 0;
        OfferwallButton.PreloadTapjoy();
        Invoke("mailrefresh", 6f);
    }

    void mailrefresh()
    {
        GameServer.getMail(OnMailRefreshed);
    }

    void OnMailRefreshed(string error, string message) {
        if (error != null) {
            return;
        }
        if (GameServer.Mail.Length > 0) {
            for (int i = 0; i < GameServer.Mail.Length; i++) {
                if (!GameServer.Mail[i].isRead) {
                    TextEffect.Notice(TextLocalization.Language.text("tapjoyReward"));
                    return;
                }
            }
        }

        // Retries every 8 s. The check allows 10 retries after the first poll, 11 requests in all,
        // and an error reply stops polling at once.
        mailRetry++;
        if(mailRetry <= 10)
            Invoke("mailrefresh", 8f);
    }

    public void UpdateLocalNotifications() {
        try{
            // If cancelling throws, the two PlayerPrefs keys are deleted before a new notification
            // is scheduled.
            UM_NotificationController.instance.CancelAllLocalNotifications();
        }catch{
            if(PlayerPrefs.HasKey("AndroidNotificationManagerKey")){
                PlayerPrefs.DeleteKey("AndroidNotificationManagerKey");
            }
            if(PlayerPrefs.HasKey("AndroidNotificationManagerKey_ID")){
                PlayerPrefs.DeleteKey("AndroidNotificationManagerKey_ID");
            }
        }
        
        try{
            // A cooldown in the future caps the delay at 21600 s. A building already ready gets a
            // 1800 s delay.
            double countdown = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;
            if(countdown > 21600)
                countdown = 21600;
            else if(countdown <= 0)
                countdown = 1800;

            UM_NotificationController.instance.ScheduleLocalNotification(TextLocalization.Language.text("gameName"), TextLocalization.Language.text("comeBack"), (int)countdown);
        }catch{
        }
    }

    void OnApplicationFocus(bool pauseStatus)
    {
        // Unity passes true when focus is gained; after the flip, true means focus was lost, and
        // the time is recorded.
        pauseStatus = !pauseStatus;
        if (pauseStatus) {
            restartInit = true;
            suspendTime = DateTime.Now;
        } else {
            // Without an earlier focus loss there is no suspend time to compare, so nothing
            // happens.
            if (!restartInit)
                return;
       
            if((DateTime.Now - suspendTime).TotalMinutes > 15d)
                Restart();
        }
    }

    public void Logout()
    {
        // A googleID or fbID longer than one character selects the "confirmLogout" text; otherwise
        // "confirmLogout2" is shown.
        if(GameServer.playerInfo.googleID.Length > 1 || GameServer.playerInfo.fbID.Length > 1) {
            ConfirmationWindow.Create(TextLocalization.Language.text("confirmLogout"), OnConfirmLogout);
        } else {
            ConfirmationWindow.Create(TextLocalization.Language.text("confirmLogout2"), OnConfirmLogout);
        }
    }

    private void OnConfirmLogout(bool confirm)
    {
        if (confirm == true) {
            // The "log" key is deleted before the restart.
            if(PlayerPrefs.HasKey("log"))
                PlayerPrefs.DeleteKey("log");

            Restart();
        }
    }

    private void Restart()
    {
        // Clears text effects and the save state, then loads scene index 1.
        TextEffect.Release();
        MjSave.Reset();
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Needs instance to be set, which happens in Awake.
    /// </summary>
    public static void inLobby(bool enable)
    {
        for(int i = 0; i < instance.LobbyContents.Length; i++) {
            instance.LobbyContents[i].SetActive(enable);
        }
    }
}
