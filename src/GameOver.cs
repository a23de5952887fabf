/*
 * Drives the end-of-match results screen. It registers with AppWarpHandler so OnRecieveMessage
 * gets network messages, then fills both players' names, pictures, badges, rank sliders and level
 * bars from ProfileManager and the game manager's score data. Once SetScore receives the final
 * scores, it picks win, loss or tie visuals and starts the score counters two seconds later.
 * Rematch, new match, the back key and incoming "Rematch" or "LeftRoom" messages all end in either
 * loading another screen or CleanupAppWarp, which leaves and deletes the room and clears the
 * opponent fields in GlobalContext. A match against the AI is marked by opponentId "AI".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameOver : MonoBehaviour, IValnorexMultiplayer
{
    [SerializeField]
    public Image _PlayerProfilePic;
    public Image _OpponentProfilepic;
    public Text _PlayerName;
    public Text _OpponentName;
    public Text _PlayerScore;
    public Text _OpponentScore;
    public Text _PlayerCorrectAnswer;
    public Text _OpponentCorrectAnswer;
    public Text _PlayerTimeBonus;
    public Text _OpponentTimeBonus;
    public Text _PlayerVictoryBonus;
    public Text _OpponentVictoryBonus;
    public Text _Category;
    public Button _RematchBtn;
    public Button _ShareBtn;
    public Text _Title;
    public Image _Bg;
    public Text _TitleTextPlayer;
    public Text _GameLevelPlayer;
    public Slider _RankSliderPlayer;
    public Text _TitleTextOpponent;
    public Text _GameLevelOpponent;
    public Slider _RankSliderOpponent;
    public Text _PlayerLocation;
    public Text _OpponentLocation;
    
    public Text _PlayerStreaks;

    public Image _PlayerCup;
    public Image _OpponentCup;
    
    public Image _PlayerLevelProgress;
    public Image _OpponentLevelProgress;
    
    /// <summary>
    /// SetScore adds this to the winner's score counter and victory-bonus counter only; a tie adds
    /// it to neither side.
    /// </summary>
    public int _VictoryBonus = 500;


    /// <summary>
    /// Each entry pairs a badge title with the image that SetBadges re-sprites; the player and
    /// opponent arrays are filled by separate SetBadges calls.
    /// </summary>
    public StarsTitle[] _StarsDataPlayer;
    public StarsTitle[] _StarsDataOpponent;

    /// <summary>
    /// SetBadges picks these by badge number: 1 gold, 2 silver, 3 bronze. The Guru set is used only
    /// when the badge category is Battle Master.
    /// </summary>
    public Sprite _BronzeImage, _GoldImage, _SilverImage;
    public Sprite _BronzeGuruImage, _GoldGuruImage, _SilverGuruImage;


    /// <summary>
    /// SetScore indexes both arrays by outcome: _BgImage[0] win, [1] loss, [2] tie, and
    /// _WinnerIndicator[0] on the winning or tied cup, [1] on the losing one. So they need at least
    /// three and two entries.
    /// </summary>
    public Sprite[] _BgImage;
    public Sprite[] _WinnerIndicator;

    public AudioClip _VictorySound;
    public AudioClip _LoseSound;
    public AudioClip _TieSound;

    public AudioClip _BadgeChangeSound;
    public AudioClip _RankChangeSound;
    public AudioClip _LevelChangeSound;

    /// <summary>
    /// Registering here and unregistering in OnDestroy ties message delivery to this object's
    /// lifetime. WAITING_FOR_PLAYER is sent here and READY_TO_PLAY in Start, so the two statuses go
    /// out in that order.
    /// </summary>
    void Awake(){
        AppWarpHandler.Instance.RegisterClass(this);
        SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(), "GameStatus", MsgType.PLAYER_MSG, this.GetType());
        AdHandler.pAdHandler.ShowInterstitialAd();
    }
    
    /// <summary>
    /// Publishes this object as AppWarpHandler's _UIGameOver, fills the profile text, then sets
    /// badges, rank slider and level bar for each side. Current_Streaks is a string parsed with
    /// int.Parse, so a non-numeric value throws here; the streak text is set only at 2 or more.
    /// </summary>
    void Start()
    {
        AppWarpHandler.Instance._UIGameOver = this.gameObject;
        SendMessage(ValnorexMultiplayerGameStatus.READY_TO_PLAY.ToString(), "GameStatus", MsgType.PLAYER_MSG, this.GetType());

        InitializeGameOver();

        ValnorexGameManager gameManager = (ValnorexGameManager)ValnorexNetworkGameManager.pInstance;
        if (int.Parse(gameManager.pScoreData.Data.Current_Streaks) >= 2)
        {
            _PlayerStreaks.text = gameManager.pScoreData.Data.Current_Streaks + " Winning Streaks";
        }
        SetBadges(GlobalContext.mUserId, _StarsDataPlayer);
        UserProfile profile = ProfileManager.GetInstance().GetProfile(true);
        SetRankSliderPlayer(_RankSliderPlayer, profile.mProfileData.mRankData, profile.mProfileData.mTotalPoints);
        _GameLevelPlayer.text = profile.mProfileData.mGameLevel.ToString();

        // Starts from the stored PlayerRank preference; RankUpdatedAnimation later swaps in the
        // profile's current rank when the rank changed.
        _TitleTextPlayer.text = PlayerPrefs.GetString("PlayerRank");

        SetPlayerLevel(_PlayerLevelProgress, profile.mProfileData.mLevelData, profile.mProfileData.mTotalPoints);
        // For an AI match the opponent side is filled from the local player's id and profile
        // instead of GetProfile(false).
        if (GlobalContext.opponentId != "AI")
        {

            SetBadges(GlobalContext.opponentId, _StarsDataOpponent);
            UserProfile opponent = ProfileManager.GetInstance().GetProfile(false);
            SetRankSliderOpponent(_RankSliderOpponent, opponent.mProfileData.mRankData, opponent.mProfileData.mTotalPoints);
            SetOpponentLevel(_OpponentLevelProgress, opponent.mProfileData.mLevelData, opponent.mProfileData.mTotalPoints);
            _GameLevelOpponent.text = opponent.mProfileData.mGameLevel.ToString();
            _TitleTextOpponent.text = opponent.mProfileData.mRankData.mRank;
        }
        else
        {
            SetBadges(GlobalContext.mUserId, _StarsDataOpponent);
            SetRankSliderOpponent(_RankSliderOpponent, profile.mProfileData.mRankData, profile.mProfileData.mTotalPoints);
            SetOpponentLevel(_OpponentLevelProgress, profile.mProfileData.mLevelData, profile.mProfileData.mTotalPoints);
			_TitleTextOpponent.text = profile.mProfileData.mRankData.mRank;
            _GameLevelOpponent.text = profile.mProfileData.mGameLevel.ToString();
        }
        // For an AI match the rematch button is disabled and CleanupAppWarp runs at once, which
        // also empties opponentId.
        if (GlobalContext.opponentId == "AI")
        {
            OnOkOpponentLeft();
        }
        AnalyticsHandler.Instance.LogScreen("GameOver");
    }

    private void InitializeGameOver()
    {
        _Category.text = PlayerPrefs.GetString("SelectedCategory").ToUpper();
        SetProfile();
    }

    /// <summary>
    /// Fill amount is the fraction of the level span covered: (totalScore - min) / (max - min), so
    /// min 1000, max 2000, total 1500 gives 0.5. On a level change the bar shows full and the
    /// animation starts from the span stored in prefs (PlayerLevelPoints, MinLevelPts,
    /// MaxLevelPts). Three seconds later the coroutine applies the new level's fraction. Otherwise
    /// the animation starts from PlayerLevelPoints within the current span.
    /// </summary>
    private void SetPlayerLevel(Image levelProgress, LevelData levelData, int totalScore)
    {
        ValnorexGameManager gameManager = (ValnorexGameManager)ValnorexNetworkGameManager.pInstance;
        if (gameManager.pScoreData.Data.Is_level_changed == 1)
        {
             levelProgress.fillAmount = 1;
             levelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim((float)(PlayerPrefs.GetInt("PlayerLevelPoints") - PlayerPrefs.GetInt("MinLevelPts")) / (float)(PlayerPrefs.GetInt("MaxLevelPts") - PlayerPrefs.GetInt("MinLevelPts")));
             StartCoroutine(InvokeSetPlayerLevelAfterChange(levelProgress,levelData,totalScore));
         }
        else
        {
            float percent = (float)(totalScore - levelData.mMinLevelPoints) / (float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints);
            levelProgress.fillAmount = percent;
            levelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim((float)(PlayerPrefs.GetInt("PlayerLevelPoints") - levelData.mMinLevelPoints) / (float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints));
        }
    }

    /// <summary>
    /// Waits 3 seconds so the full bar set by SetPlayerLevel shows first, then applies the new
    /// level's fraction and restarts the animation from 0.
    /// </summary>
    IEnumerator InvokeSetPlayerLevelAfterChange(Image levelProgress, LevelData levelData, int totalScore)
    {
        yield return new WaitForSeconds(3f);
        float percent = (float)(totalScore - levelData.mMinLevelPoints) / (float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints);
        levelProgress.fillAmount = percent;
        levelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim(0);
    }

    /// <summary>
    /// Same fraction as the player's bar but with no level-change handling; the animation starts
    /// from 0.
    /// </summary>
    private void SetOpponentLevel(Image levelProgress, LevelData levelData, int totalScore)
    {
        float percent = (float)(totalScore - levelData.mMinLevelPoints) / (float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints);
        levelProgress.fillAmount = percent;
        levelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim(0);
    }

    /// <summary>
    /// GetProfile(true) is the local player and GetProfile(false) the opponent, as elsewhere in
    /// this class; locations come from GlobalContext rather than the profiles.
    /// </summary>
    void SetProfile()
    {
        UserProfile profile = ProfileManager.GetInstance().GetProfile(true);
        _PlayerProfilePic.sprite = profile.mUserImage;
        _PlayerName.text = profile.mProfileData.mUserName;
        _PlayerLocation.text = GlobalContext.localplayerLocation;
        UserProfile opponent = ProfileManager.GetInstance().GetProfile(false);
        _OpponentProfilepic.sprite = opponent.mUserImage;
        _OpponentName.text = opponent.mProfileData.mUserName;
        _OpponentLocation.text = GlobalContext.opponentLocation;
    }

    public void SetScore(int playerScore, int opponentScore, int playerCorrectAnswer, int opponentCorrectAnswer)
    {
        // A negative opponent score is treated as the opponent having left: it shows as 0 and
        // OnOkOpponentLeft runs one second later, looked up by name through Invoke.
        if (opponentScore < 0)
        {
            opponentScore = 0;
            Invoke("OnOkOpponentLeft", 1f);
        }
        // Time bonus is whatever the score holds beyond 100 points per correct answer; 850 points
        // with 7 correct gives 850 - 700 = 150.
        int playerTimeBonus = playerScore - (playerCorrectAnswer * 100);
        int opponentTimeBonus = opponentScore - (opponentCorrectAnswer * 100);

        ObCounter playerTimeBonusCounter = _PlayerTimeBonus.GetComponent<ObCounter>();
        playerTimeBonusCounter._MinScore = 0;
        playerTimeBonusCounter._AddScore = playerTimeBonus;

        ObCounter opponentTimeBonusCounter = _OpponentTimeBonus.GetComponent<ObCounter>();
        opponentTimeBonusCounter._MinScore = 0;
        opponentTimeBonusCounter._AddScore = opponentTimeBonus;

        _PlayerScore.text = playerScore.ToString();
        _OpponentScore.text = opponentScore.ToString();

        _PlayerVictoryBonus.text = "0";
        _OpponentVictoryBonus.text = "0";

        ObCounter playerScoreCounter = _PlayerScore.GetComponent<ObCounter>();
        playerScoreCounter._MinScore = 0;
        playerScoreCounter._AddScore = playerScore;

        ObCounter opponentScoreCounter = _OpponentScore.GetComponent<ObCounter>();
        opponentScoreCounter._MinScore = 0;
        opponentScoreCounter._AddScore = opponentScore;


        // The winner's score counter is set up again: _MinScore becomes its score and _AddScore
        // the victory bonus, replacing the 0 and score set just above.
        if (playerScore > opponentScore)
        {
            _OpponentVictoryBonus.text = "0";
            _Title.text = "You Won";
            _Bg.sprite = _BgImage[0];
            _PlayerCup.sprite = _WinnerIndicator[0];
            _OpponentCup.sprite = _WinnerIndicator[1];
            // Winner's score gets RGB (226,166,17) and the loser's (205,85,27); in a tie both get
            // (226,166,17).
            _PlayerScore.color = new Color(226f / 255f, 166f / 255f, 17f / 255f,1);
            _OpponentScore.color = new Color(205f / 255f, 85f / 255f, 27f / 255f,1);
            ObCounter playerVictoryBonusCounter = _PlayerVictoryBonus.GetComponent<ObCounter>();
            playerVictoryBonusCounter._MinScore = 0;
            playerVictoryBonusCounter._AddScore = _VictoryBonus;

            playerScoreCounter._MinScore = playerScore;
            playerScoreCounter._AddScore = _VictoryBonus;

            AudioManager.pAudioManager.AddSound(_VictorySound,false);
        }
        else if(playerScore < opponentScore)
        {
            _PlayerVictoryBonus.text = "0";
            _Title.text = "You Lost";
            _Bg.sprite = _BgImage[1];
            _PlayerCup.sprite = _WinnerIndicator[1];
            _OpponentCup.sprite = _WinnerIndicator[0];
            
            _PlayerScore.color = new Color(205f / 255f, 85f / 255f, 27f / 255f,1);
            _OpponentScore.color = new Color(226f / 255f, 166f / 255f, 17f / 255f,1);
            ObCounter opponentVictoryBonusCounter = _OpponentVictoryBonus.GetComponent<ObCounter>();
            opponentVictoryBonusCounter._MinScore = 0;
            opponentVictoryBonusCounter._AddScore = _VictoryBonus;

            opponentScoreCounter._MinScore = opponentScore;
            opponentScoreCounter._AddScore = _VictoryBonus;
            
            AudioManager.pAudioManager.AddSound(_LoseSound,false);
        }

        else
        {
            _Title.text = "It's a Tie";
            _Bg.sprite = _BgImage[2];
            _PlayerCup.sprite = _WinnerIndicator[0];
            _OpponentCup.sprite = _WinnerIndicator[0];
            
            // In a tie both cups use the winner sprite turned 180 degrees about Z, and nothing
            // here turns them back.
            _PlayerCup.transform.localEulerAngles = new Vector3(0,0,180);
            _OpponentCup.transform.localEulerAngles = new Vector3(0,0,180);
            
            _PlayerScore.color = new Color(226f / 255f, 166f / 255f, 17f / 255f,1);
            _OpponentScore.color = new Color(226f / 255f, 166f / 255f, 17f / 255f,1);
            
            AudioManager.pAudioManager.AddSound(_TieSound,false);
        }
        // The counters are only configured above; StartCounter starts them all together two
        // seconds later.
        Invoke("StartCounter", 2f);
        _PlayerCorrectAnswer.text = playerCorrectAnswer.ToString();
       
        _OpponentCorrectAnswer.text = opponentCorrectAnswer.ToString();
    }
    

    /// <summary>
    /// Logs the click, plays the button sound and hands the share text to NativeShare for a
    /// screenshot share.
    /// </summary>
    public void ShareScreen()
    {
        AnalyticsHandler.Instance.LogEvent("BtnClick","Clicked","Share",1);
        AudioManager.pAudioManager.OnBtnClick();
        NativeShare.Instance.ShareScreenshotWithText("https://play.google.com/store/apps/details?id=com.solnezo.spina4triviaindvsnz");
    }
    
    /// <summary>
    /// result must be a boxed bool, or the cast throws. On failure the share button is made
    /// interactable again so the user can retry.
    /// </summary>
    public void ScreenShotShareComplete(System.Object result)
    {
        ValnorexUtility.DestroyLoadingIcon();
        if ((bool)result)
        {
            DialogBox.Show("Your result has been shared successfully on your facebook timeline!", new object[]{"OK", string.Empty, this.gameObject});
        }
        else
        {
            DialogBox.Show("There was a problem in sharing your result!", new object[]{ "TryAgain", string.Empty, this.gameObject });
            _ShareBtn.interactable = true;
        }
    }
    
    

    /// <summary>
    /// AI matches reload the gameplay screen directly. Online matches only send RematchRequest
    /// under the Rematch key; the restart happens when an Accepted reply reaches OnRecieveMessage.
    /// </summary>
    public void ReMatch()
    {
        AnalyticsHandler.Instance.LogEvent("BtnClick","Clicked","Rematch",1);
        AudioManager.pAudioManager.OnBtnClick();
        if (GlobalContext.opponentId == "AI")
        {
            ScreenManager.Instance.LoadScreen("PfUIGameplay");
            Destroy(gameObject);
        }
        else
        {
            if (ValnorexUtility.HasInternet())
            {
                SendMessage(GlobalContext.opponentName, "RematchRequest", "Rematch", MsgType.STRING, this.GetType());
            }
            else
            {
                DialogBox.Show("Connection lost. Please check your connection and try again.", new object[]{"OK", string.Empty, gameObject});
            }
        }
    }

    /// <summary>
    /// Names OnOkOpponentLeft as the dialog's callback for its Ok button.
    /// </summary>
    public void OnOpponentLeftGame()
    {

        DialogBox.Show("Opponent has left the game!", new object[] { "Ok", "OnOkOpponentLeft" ,this.gameObject});

    }

    /// <summary>
    /// Disabling rematch first matters beyond the UI: NewMatch reads this button to decide whether
    /// cleanup is still needed.
    /// </summary>
    public void OnOkOpponentLeft()
    {
        _RematchBtn.interactable = false;
        CleanupAppWarp();
    }

    
    public void NewMatch()
    {
        AnalyticsHandler.Instance.LogEvent("BtnClick","Clicked","NewMatch",1);
        AudioManager.pAudioManager.OnBtnClick();

        // Start has already cleared the opponent id of a match against the AI, so the handler itself
        // tells.
        if (AIHandler.Instance != null)
        {
            AppWarpHandler.Instance.UnloadAIHandler();
        }
        // An interactable rematch button means cleanup has not run yet, because every path here
        // that calls CleanupAppWarp disables the button first. So the opponent gets a LeftRoom
        // message and the room is torn down only once.
        if(_RematchBtn.IsInteractable())
        {
            SendMessage(GlobalContext.opponentName,"LeftRoom","LeftRoom",MsgType.STRING,this.GetType());
            CleanupAppWarp();
        }
        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        
        RateHandler.Instance.CheckRate();
        
        Destroy(gameObject);
    }

    /// <summary>
    /// Leaves, unsubscribes and deletes the room, then clears the opponent name and id, the
    /// ownership flag and the opponent's stored profile. Afterwards opponentName is empty, so any
    /// message needing a receiver must be sent before this runs.
    /// </summary>
    private void CleanupAppWarp()
    {
        AppWarpHandler.Instance.LeaveRoom();
        AppWarpHandler.Instance.UnsubscribeRoom();
        AppWarpHandler.Instance.UnSubscribeLobby();
        AppWarpHandler.Instance.RemoveOpponent();
        AppWarpHandler.Instance.DeleteRoom();

        GlobalContext.opponentName = string.Empty;
        GlobalContext.opponentId = string.Empty;

        GlobalContext.IsOwner = false;

        ProfileManager.GetInstance().RemoveProfileData(ProfileManager.GetInstance().GetProfile(false));
    }

    /// <summary>
    /// Unity's Component.SendMessage has different parameter lists, so every SendMessage call in
    /// this class resolves to this overload or the five-argument one. Both forward to the network
    /// game manager.
    /// </summary>
    public void SendMessage(string data, string key, MsgType msgType, System.Type type)
    {
        ValnorexNetworkGameManager.pInstance.SendMessage(data, key, msgType, type);
    }

    public void SendMessage(string receiver, string data, string key, MsgType msgType, System.Type type)
    {
        ValnorexNetworkGameManager.pInstance.SendMessage(receiver, data, key, msgType, type);
    }

    /// <summary>
    /// Dispatches on the key. Rematch messages carry RematchRequest, Accepted or Declined, matching
    /// what ReMatch, OnRematchAccept and OnRematchDecline send, and LeftRoom is what NewMatch
    /// sends; other keys and values are ignored. The opponent profile is fetched before any
    /// cleanup, since CleanupAppWarp removes it.
    /// </summary>
    public void OnRecieveMessage(string sender, MsgData msgData)
    {
        UserProfile user = ProfileManager.GetInstance().GetProfile(false);
        if (msgData.mMsgKey == "Rematch")
        {
            
            if (msgData.msgData == "RematchRequest")
            {

                DialogBox.Show(user.mProfileData.mUserName + " sent you a rematch request?", new object[] { "Accept", "OnRematchAccept", "Decline", "OnRematchDecline" ,this.gameObject});
            }
            else if (msgData.msgData == "Accepted")
            {
                RematchStart();
            }
            else if (msgData.msgData == "Declined")
            {
                _RematchBtn.interactable = false;
                CleanupAppWarp();
                DialogBox.Show(user.mProfileData.mUserName + " rejected your request.", new object[] { "OK", "OnOkBtnClicked" ,this.gameObject});
                
            }
        }
        else if (msgData.mMsgKey == "LeftRoom")
        {
            _RematchBtn.interactable = false;
            CleanupAppWarp();
        }
    }
    /// <summary>
    /// Dialog callback; Accepted is sent so the requester also runs RematchStart.
    /// </summary>
    void OnRematchAccept()
    {
        SendMessage(GlobalContext.opponentName, "Accepted", "Rematch", MsgType.STRING, this.GetType());
        RematchStart();
    }
    /// <summary>
    /// The decline is sent before CleanupAppWarp because cleanup empties opponentName, which is the
    /// receiver.
    /// </summary>
    void OnRematchDecline()
    {
        _RematchBtn.interactable = false;
        SendMessage(GlobalContext.opponentName, "Declined", "Rematch", MsgType.STRING, this.GetType());
        CleanupAppWarp();
    }
    
    /// <summary>
    /// Flags GlobalContext.IsRematch, loads the match-making screen and destroys this one.
    /// </summary>
    void RematchStart()
    {
        GlobalContext.IsRematch=true;
        ScreenManager.Instance.LoadScreen("PfUIMatchMaking");
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Named as the OK callback of the declined-request dialog and does nothing.
    /// </summary>
    void OnOkBtnClicked()
    {
    }


    /// <summary>
    /// The Escape key, which is also the Android back button in Unity, acts as New Match, including
    /// its cleanup and destroy.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            NewMatch();    
        }
    }

    /// <summary>
    /// For each slot, looks up the user's badge data by the slot's title and sets the sprite by
    /// mBadge: 1 gold, 2 silver, 3 bronze. The Guru sprites are used when the category is Battle
    /// Master, compared case-insensitively. Other values and slots without data keep their sprite
    /// and colour. Callers pass a user id as userName.
    /// </summary>
    public void SetBadges(string userName, StarsTitle[] starsTitle)
    {
        ValnorexGameManager gameManager = (ValnorexGameManager)ValnorexNetworkGameManager.pInstance;

        UserAchievements achievements = AchievementManager.GetInstance().GetUserAchievements( userName );
        for (int i = 0; i < starsTitle.Length; i++)
		{
            UserBadgeData badgeData = AchievementManager.GetInstance().GetUserBadgeData( achievements, starsTitle[i]._StarsTitle );
            if (badgeData != null)
            {
                if (badgeData.mCategory.ToLower() != "Battle Master".ToLower())
                {
                    if (badgeData.mBadge == 1)
                    {

                        starsTitle[i]._StarsImage.sprite = _GoldImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                    if (badgeData.mBadge == 2)
                    {
                        starsTitle[i]._StarsImage.sprite = _SilverImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                    if (badgeData.mBadge == 3)
                    {
                        starsTitle[i]._StarsImage.sprite = _BronzeImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                }
                else
                {
                    if (badgeData.mBadge == 1)
                    {

                        starsTitle[i]._StarsImage.sprite = _GoldGuruImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                    if (badgeData.mBadge == 2)
                    {
                        starsTitle[i]._StarsImage.sprite = _SilverGuruImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                    if (badgeData.mBadge == 3)
                    {
                        starsTitle[i]._StarsImage.sprite = _BronzeGuruImage;
                        starsTitle[i]._StarsImage.color = Color.white;
                    }
                }
            }
            // The slot's Tweener is enabled only when this match changed a badge and Badge_title
            // matches the slot's title, ignoring case.
            if (gameManager.pScoreData.Data.Is_badge_changed == 1 && gameManager.pScoreData.Data.Badge_title.ToUpper() == starsTitle[i]._StarsTitle.ToUpper())
            {
                starsTitle[i]._StarsImage.gameObject.GetComponent<Tweener>().enabled=true;
            }
            // When the rank changed, RankUpdatedAnimation is scheduled two seconds out to reveal
            // the new rank title.
            if (gameManager.pScoreData.Data.Is_rank_changed == 1)
            {
                Invoke("RankUpdatedAnimation",2f);
            }
		}
    }

    /// <summary>
    /// Enables the title Tweener and replaces the PlayerPrefs rank set in Start with the profile's
    /// current rank.
    /// </summary>
    void RankUpdatedAnimation()
    {
        _TitleTextPlayer.GetComponent<Tweener>().enabled=true;
        _TitleTextPlayer.text = ProfileManager.GetInstance().GetProfile(true).mProfileData.mRankData.mRank;
    }


    /// <summary>
    /// On a rank change the slider first shows the stored range MinRankPts..MaxRankPts filled to
    /// its max. Three seconds later SetRankSliderPlayerAfterRankUpdate applies the new rank's range
    /// and total. Otherwise the current range and total are set at once. Both branches start the
    /// animation from PlayerLevelPoints.
    /// </summary>
    public void SetRankSliderPlayer(Slider slider, RankData rankData, int totalPoints)
    {
        ValnorexGameManager gameManager = (ValnorexGameManager)ValnorexNetworkGameManager.pInstance;
        if (gameManager.pScoreData.Data.Is_rank_changed == 1)
        {

            slider.minValue = PlayerPrefs.GetInt("MinRankPts");
            slider.maxValue = PlayerPrefs.GetInt("MaxRankPts");
            slider.value = PlayerPrefs.GetInt("MaxRankPts");
            slider.gameObject.GetComponent<RankBarAnim>().InitializeAnim(PlayerPrefs.GetInt("PlayerLevelPoints"));

            StartCoroutine(SetRankSliderPlayerAfterRankUpdate(slider, rankData, totalPoints));
        }
        else
        {
            slider.maxValue = rankData.mMaxPoints;
            slider.minValue = rankData.mMinPoints;
            slider.value = totalPoints;
            slider.gameObject.GetComponent<RankBarAnim>().InitializeAnim(PlayerPrefs.GetInt("PlayerLevelPoints"));
            
        }
    }

    /// <summary>
    /// Shows the current rank range and total with no change handling; the animation starts from
    /// the range minimum.
    /// </summary>
    public void SetRankSliderOpponent(Slider slider, RankData rankData, int totalPoints)
    {
        slider.maxValue = rankData.mMaxPoints;
        slider.minValue = rankData.mMinPoints;
        
        slider.value = totalPoints;
        slider.gameObject.GetComponent<RankBarAnim>().InitializeAnim(rankData.mMinPoints);
    }

    /// <summary>
    /// Uses the same 3 second delay as the level bar, then applies the new rank's range and total
    /// and restarts the animation from its minimum.
    /// </summary>
    IEnumerator SetRankSliderPlayerAfterRankUpdate(Slider slider, RankData rankData, int totalPoints)
    {
        yield return new WaitForSeconds(3f);
        slider.maxValue = rankData.mMaxPoints;
        slider.minValue = rankData.mMinPoints;
        slider.value = totalPoints;
        slider.gameObject.GetComponent<RankBarAnim>().InitializeAnim(rankData.mMinPoints);
    }


    /// <summary>
    /// Starts all six counters configured in SetScore, which schedules this call.
    /// </summary>
    public void StartCounter()
    {
        ObCounter playerScoreCounter = _PlayerScore.GetComponent<ObCounter>();
        playerScoreCounter.StartCounter();
        ObCounter opponentScoreCounter = _OpponentScore.GetComponent<ObCounter>();
        opponentScoreCounter.StartCounter();
        ObCounter playerTimeBonusCounter = _PlayerTimeBonus.GetComponent<ObCounter>();
        playerTimeBonusCounter.StartCounter();
        ObCounter opponentTimeBonusCounter = _OpponentTimeBonus.GetComponent<ObCounter>();
        opponentTimeBonusCounter.StartCounter();
        ObCounter opponentVictoryBonusCounter = _OpponentVictoryBonus.GetComponent<ObCounter>();
        opponentVictoryBonusCounter.StartCounter();
        ObCounter playerVictoryBonusCounter = _PlayerVictoryBonus.GetComponent<ObCounter>();
        playerVictoryBonusCounter.StartCounter();
    }
    /// <summary>
    /// Pairs with RegisterClass in Awake.
    /// </summary>
    void OnDestroy()
    {
        AppWarpHandler.Instance.UnRegisterClass(this);
    }
}
