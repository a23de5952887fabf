/*
 * The versus screen that finds an opponent for a match. It registers with AppWarpHandler so
 * network messages reach OnRecieveMessage. It then either subscribes to the lobby or, on a
 * rematch, shows the known opponent after a second. A "PlayerProfile" message from a real player
 * triggers a web service profile fetch, then a Facebook picture fetch, and then
 * SetOpponentProfile. A message from "AI" builds a made-up opponent right away. If nobody joins
 * within 25 seconds, Update switches a random match to AI, or tells a friend match the opponent is
 * gone. QAGameManager calls OnMatchMakingComplete by name when it is ready, which removes this
 * screen. QuitGame tears down the room, lobby, opponent and game manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchMaking : MonoBehaviour, IValnorexMultiplayer
{

    public Text _Title;
    public Image _PlayerProfilePic;
    public Image _OpponentProfilePic;
    public Text _PlayerName;
    public Text _OpponentName;
    public Text _PlayerLevel;
    public Text _OpponentLevel;
    public Slider _PlayerLevelProgress;
    public Slider _OpponentLevelProgress;
    public GameObject _QAGameManager;
    /// <summary>
    /// A made-up opponent's name and picture are picked at random from these arrays, so each needs
    /// at least one entry.
    /// </summary>
    public string[] _AINames;
    public Sprite[] _AIProfilePics;
    public GameObject _LevelBg;
    
    public AudioClip _VsScreenAppearSound;
    public AudioClip _OpponentJoined;

    /// <summary>
    /// Set once a real opponent's profile arrives or the AI is chosen. It stops the 25-second
    /// timeout in Update.
    /// </summary>
    private bool IsGameLoaded;
    private float mfTime;

    void Awake()
    {
        // The connectivity listener and the AppWarp registration are both undone in OnDestroy.
        ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate += LostInternetConnectionDelegate;

        AppWarpHandler.Instance.RegisterClass(this);
        // Status goes out in two steps: WAITING_FOR_PLAYER in Awake, then READY_TO_PLAY in Start.
        SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(), "GameStatus", MsgType.PLAYER_MSG, GetType());

        AudioManager.pAudioManager.AddSound(_VsScreenAppearSound, false);
    }

    void Start()
    {
        SendMessage(ValnorexMultiplayerGameStatus.READY_TO_PLAY.ToString(), "GameStatus", MsgType.PLAYER_MSG, GetType());
        mfTime = 0.0f;
        IsGameLoaded = false;
        Instantiate(_QAGameManager);

        SetPlayerProfile();
        // Random matches and friend matches both reset the opponent data and subscribe to the
        // lobby. Only a random-match rematch skips the lobby and keeps the current opponent data.
        if (PlayerPrefs.GetInt("PlayWithFriend") != 1)
        {
            if (!GlobalContext.IsRematch)
            {
                GlobalContext.IsOwner = false;
                GlobalContext.opponentName = string.Empty;
                GlobalContext.opponentId = string.Empty;
                AppWarpHandler.Instance.SubscribeLobby();
            }
            else
            {
                // Invoke finds SetOpponentProfile by name and waits one second before showing the
                // opponent.
                Invoke("SetOpponentProfile", 1);
            }

        }
        else
        {
            GlobalContext.IsOwner = false;
            GlobalContext.opponentName = string.Empty;
            GlobalContext.opponentId = string.Empty;
            AppWarpHandler.Instance.SubscribeLobby();
        }

        PlayWithFriendsHandler.Instance.SetCurrentStatus(GameStatus.eJoinedGame);
        AnalyticsHandler.Instance.LogScreen("MatchMaking");
    }

    

    public void SetRankSlider(Slider sliderLevel, RankData rankData, int totalPoints)
    {
        sliderLevel.maxValue = rankData.mMaxPoints;
        sliderLevel.minValue = rankData.mMinPoints;
        sliderLevel.value = totalPoints;
    }

    void Update()
    {
        mfTime += Time.deltaTime;
        // Checked every frame. After 25 seconds without an opponent the timer resets to 0 and the
        // fallback runs. The friend dialog can therefore reappear every 25 seconds until
        // IsGameLoaded is set.
        if (mfTime > 25.0f && !IsGameLoaded)
        {
            mfTime = 0.0f;

            // If time is exceeded and Opponent has not joined, then ai will be loaded
            if (PlayerPrefs.GetInt("PlayWithFriend") != 1)
            {
                JoinWithAI();
            }
            else
            {
                // The OK handler is looked up on the PlayWithFriendsHandler object, not on this
                // screen.
                DialogBox.Show("Opponent is not available anymore.", new object[] { "OK", "OnOpponentNotAvailable", PlayWithFriendsHandler.Instance.gameObject });
            }
        }
    }

    void JoinWithAI()
    {
        // Leaves AppWarp before the AI takes over. IsGameLoaded is set so the timeout does not
        // fire again.
        AppWarpHandler.Instance.DisconnectFromAppwarp(false);
        IsGameLoaded = true;
        AppWarpHandler.Instance.LoadAIHandler();
    }

    public void SetPlayerProfile()
    {
        UserProfile lUser = ProfileManager.GetInstance().GetProfile(true);
        _PlayerProfilePic.sprite = lUser.mUserImage;
        _PlayerName.text = lUser.mProfileData.mUserName;

        SetRankSlider(_PlayerLevelProgress, lUser.mProfileData.mRankData, lUser.mProfileData.mTotalPoints);
        _PlayerLevel.text = lUser.mProfileData.mRankData.mRank;
    }

    public void SetOpponentProfile()
    {
        _LevelBg.SetActive(true);
        _Title.text = string.Empty;
        
        UserProfile lUser = ProfileManager.GetInstance().GetProfile(false);
        _OpponentProfilePic.sprite = lUser.mUserImage;
        _OpponentName.text = lUser.mProfileData.mUserName;

        SetRankSlider(_OpponentLevelProgress, lUser.mProfileData.mRankData, lUser.mProfileData.mTotalPoints);
        _OpponentLevel.text = lUser.mProfileData.mRankData.mRank;

        // Stops the waiting spin on the opponent picture and straightens it now that an opponent
        // is known.
        _OpponentProfilePic.gameObject.GetComponent<Rotate>().enabled = false;
        _OpponentProfilePic.gameObject.transform.rotation = Quaternion.identity;

        

        // Tells QAGameManager which object and method to call by name once the questions are
        // ready. Only the room owner requests question ids.
        QAGameManager.pGameManager.mMessageObject = gameObject;
        QAGameManager.pGameManager.mMessageString = "OnMatchMakingComplete";

        if (GlobalContext.IsOwner)
        {
            QAGameManager.pGameManager.GetQuestionsIds();
        }
    }

    // Called from questionsComplete
    public void OnMatchMakingComplete()
    {
        Destroy(gameObject);
    }

    public void SendPlayerProfile()
    {
        // Sends "fbId,userId,location" to the opponent. OnRecieveMessage splits this same format
        // on commas.
        SendMessage(GlobalContext.opponentName, ProfileManager.GetInstance().GetProfile(true).mFBId + "," + GlobalContext.mUserId + "," + GlobalContext.localplayerLocation, "PlayerProfile", MsgType.STRING, GetType());
    }

    void GetProfilePicComplete(object result)
    {
        if (result != null)
        {
            // Wraps the whole Facebook picture texture in a sprite with a centred pivot.
            ProfileManager.GetInstance().GetProfile(false).mUserImage = Sprite.Create(((Facebook.Unity.IGraphResult)result).Texture,
            new Rect(0f, 0f, ((Facebook.Unity.IGraphResult)result).Texture.width, ((Facebook.Unity.IGraphResult)result).Texture.height),
            new Vector2(0.5f, 0.5f));
        }

        // Runs even when result is null, which always happens in the editor, so the opponent still
        // appears with whatever image the profile has.
        SetOpponentProfile();
    }

    /// <summary>
    /// These overloads take four or five arguments. Unity's Component.SendMessage takes at most
    /// three, so calls with four or five go to the network manager.
    /// </summary>
    public void SendMessage(string data, string key, MsgType msgType, System.Type type)
    {
        ValnorexNetworkGameManager.pInstance.SendMessage(data, key, msgType, type);
    }

    public void SendMessage(string receiver, string data, string key, MsgType msgType, System.Type type)
    {
        ValnorexNetworkGameManager.pInstance.SendMessage(receiver, data, key, msgType, type);
    }

    void WebServiceCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
    {
        if (successType == WsWebServiceSuccessType.WS_SUCCESS)
        {
            if (type == WsWebServiceType.WS_GET_USER_PROFILE)
            {
                // The opponent profile comes back as XML. It is marked non-local and given the
                // Facebook id parsed from the PlayerProfile message.
                UserProfile lUserProfile = ValnorexUtility.DesrializeXML<UserProfile>(data);
                lUserProfile.mLocal = false;
                lUserProfile.mFBId = GlobalContext.opponent_fbid;
                ProfileManager.GetInstance().AddProfileData(lUserProfile);
                if (Application.isEditor)
                {
                    GetProfilePicComplete(null);
                }
                else
                {
                    FBHandler.Instance.GetProfilePicOfId(lUserProfile.mFBId, GetProfilePicComplete);
                }
            }
        }
        else
        {
            // Any failed web service result is handled as a lost connection and shows the retry
            // dialog.
            LostInternetConnectionDelegate(false);
        }
    }

    public void OnRecieveMessage(string sender, MsgData msgData)
    {
        // An "AI" opponent gets a random name and picture plus the local player's rank and game
        // level, so both sides show the same rank.
        if (msgData.mReceivedID == "AI")
        {
            if (msgData.mMsgKey == "PlayerProfile")
            {
                UserProfile lProfile = new UserProfile();
                lProfile.mProfileData = new ProfileData();
                lProfile.mLocal = false;
                lProfile.mProfileData.mUserName = _AINames[Random.Range(0, _AINames.Length)];
                lProfile.mUserImage = _AIProfilePics[Random.Range(0, _AIProfilePics.Length)];
                lProfile.mProfileData.mRankData = new RankData();
                lProfile.mProfileData.mRankData = ProfileManager.GetInstance().GetProfile(true).mProfileData.mRankData;
                lProfile.mProfileData.mGameLevel = ProfileManager.GetInstance().GetProfile(true).mProfileData.mGameLevel;
                lProfile.mFBId = GlobalContext.opponentId;
                ProfileManager.GetInstance().AddProfileData(lProfile);
                AudioManager.pAudioManager.AddSound(_OpponentJoined, false);
                SetOpponentProfile();
            }
        }
        else if (msgData.mMsgKey == "PlayerProfile")
        {
            IsGameLoaded = true;
            // "fb,id,City" splits into 3 parts and sets the location to "City".
            // "fb,id,City,Country" gives 4 parts and rebuilds "City,Country". Any other count
            // leaves the previous location.
            string[] lData = msgData.msgData.Split(',');
            GlobalContext.opponent_fbid = lData[0];
            GlobalContext.opponentId = lData[1];

            if (lData.Length == 3)
            {
                GlobalContext.opponentLocation = lData[2];
            }
            else if (lData.Length == 4)
            {
                GlobalContext.opponentLocation = lData[2]+","+lData[3];
            }

            AudioManager.pAudioManager.AddSound(_OpponentJoined, false);

            WebServiceGetUserProfile webServiceGetUserProfile = new WebServiceGetUserProfile();
            webServiceGetUserProfile.GetProfile(WsWebServiceType.WS_GET_USER_PROFILE, GlobalContext.opponentId, WebServiceCallback);
            // The request is prepared first and only sent once the coroutine runs.
            // WebServiceCallback handles the reply.
            StartCoroutine(webServiceGetUserProfile.DoGet());
        }
    }

    void OnDestroy()
    {
        ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate -= LostInternetConnectionDelegate;
        AppWarpHandler.Instance.UnRegisterClass(this);
    }

    public void LostInternetConnectionDelegate(bool hasInternet)
    {
        if (!hasInternet)
        {
            DialogBox.Show("Internet Connection Lost! Try Again Later.", new object[] { "Ok", "ConnectionLostOk", gameObject });
        }
    }

    public void OnOpponentLeftGame()
    {
        DialogBox.Show("Opponent Got Disconnected!", new object[] { "Ok", "OnOpponentLeftRoomOkClicked", gameObject });
    }

    void OnOpponentLeftRoomOkClicked()
    {
        QuitGame();
    }

    void OnApplicationPause(bool isPaused)
    {
        // Pausing ends the match without loading the menu. The dialog's OK then calls
        // ShowMainMenu.
        if (isPaused)
        {
            QuitGame(false);
            DialogBox.Show("You have left the game!", new object[] { "OK", "ShowMainMenu", gameObject });
        }
    }

    void ShowMainMenu()
    {
        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        Destroy(gameObject);
    }

    private void QuitGame(bool showMainMenu = true)
    {
        // Undoes the network side from room to lobby and removes the opponent before the room is
        // deleted.
        AppWarpHandler.Instance.LeaveRoom();
        AppWarpHandler.Instance.UnsubscribeRoom();
        AppWarpHandler.Instance.UnSubscribeLobby();
        AppWarpHandler.Instance.RemoveOpponent();
        AppWarpHandler.Instance.DeleteRoom();
        Destroy(QAGameManager.pGameManager.gameObject);

        // The opponent profile may not exist yet if nobody joined, so it is removed only when
        // present.
        UserProfile lUserProfile = ProfileManager.GetInstance().GetProfile(false);
        if (lUserProfile != null)
        {
            ProfileManager.GetInstance().RemoveProfileData(lUserProfile);
        }

        if (showMainMenu)
        {
            ScreenManager.Instance.LoadScreen("PfUIMainMenu");
            Destroy(gameObject);
        }
    }
    void ConnectionLostOk()
    {
        // Leaves the room and ends the question loading too, as the other ways out do.
        QuitGame(false);
        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        Destroy(gameObject);
    }
}
