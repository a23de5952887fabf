/*
 * The main menu screen. Start fills in the category buttons, the player profile, the rank and
 * level bars and the badges. A category click records a 1-based category number and enables Go. Go
 * stores that choice in PlayerPrefs and opens the player-selection screen. The other buttons
 * either load another screen through ScreenManager and destroy this one, or open DialogBox
 * prompts. DialogBox answers call methods of this object by name. While the screen is alive it
 * listens to ConnectivityManager and reconnects to AppWarp when internet returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour
{
    public GameObject _ProfilePic;
    public Button _GoButton;
    public Text _PlayerName;
    public Text _Rank;
    public Slider _RankSlider;
    public Text _GamePlayerLevel;
    public Image _LevelProgress;

    public StarsTitle[] _StarsData;
    public Sprite _BronzeImage;
    public Sprite _GoldImage;
    public Sprite _SilverImage;
    public Sprite _BronzeGuruImage;
    public Sprite _GoldGuruImage;
    public Sprite _SilverGuruImage;

    public CategoryButtonData[] _CategoryButtonsData;
    public Text _CategoryDescTxt;
    public GameObject _CategoryDescHolder;

    public GameObject _AdSpinA4;

    /// <summary>
    /// 1-based category number, -1 until a category is picked. Go is disabled in Start and enabled
    /// only by the four category handlers, which set this value first, so OnGoBtnClicked subtracts
    /// 1 from a valid number.
    /// </summary>
    private int mSelectedCategoryNo = -1;
    private GameModes gameModes;

    void Start()
    {
        // Paired with the removal in OnDestroy, so the connectivity manager stops calling back
        // into a destroyed screen.
        ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate += LostInternetConnectionDelegate;

        _GoButton.interactable = false;

        gameModes = GameModes.Instance;
        InitializeMenu();
        SetBadges();

        // Resets the friend flag to 0. UIMatchMaking treats any value other than 1 as a random
        // match, so a friend game has to set it again.
        PlayerPrefs.SetInt("PlayWithFriend", 0);

        if (PlayWithFriendsHandler.Instance != null)
        {
            PlayWithFriendsHandler.Instance.SetCurrentStatus(GameStatus.eNone);
        }
        AnalyticsHandler.Instance.LogScreen("MainMenu");
    }

    void LoadFriends()
    {
        GameObject screen = ScreenManager.Instance.LoadScreen("PfUISelectPlayers");

        UISelectFriends uiSelectFriends = screen.GetComponent<UISelectFriends>();
        // Category numbers are 1-based while the pictures are 0-based, so category 2 shows
        // _Mode_Pic[1].
        uiSelectFriends.SetCategoryTitle(_CategoryDescTxt.text, gameModes._Mode_Pic[mSelectedCategoryNo-1]);
        Destroy(gameObject);
    }

    void InitializeMenu()
    {
        // The loop runs over the game modes, so _CategoryButtonsData needs at least as many
        // entries. Each button's icon is the Image on its second child, index 1.
        for (int i = 0; i < gameModes._Mode_Name.Length; i++)
        {
            _CategoryButtonsData[i]._Button.GetComponentInChildren<Text>().text = gameModes._Mode_Name[i];
            _CategoryButtonsData[i]._Button.transform.GetChild(1).GetComponent<Image>().sprite = gameModes._Mode_Pic[i];

        }

        AppWarpHandler.Instance.Initialize();
        InitializePlayerProfile();
        UnselectAllBtns();
        
        // The true argument fetches the local player's profile. UIMatchMaking passes false to get
        // the opponent.
        UserProfile lUser = ProfileManager.GetInstance().GetProfile(true);
        SetRankSlider(lUser.mProfileData.mRankData, lUser.mProfileData.mTotalPoints);

        _GamePlayerLevel.text = lUser.mProfileData.mGameLevel.ToString();
        SetPlayerLevel(lUser.mProfileData.mLevelData, lUser.mProfileData.mTotalPoints);
    }

    void SetPlayerLevel(LevelData levelData,int totalScore)
    {
        // Progress within the current level band. For example, 150 points with a band of 100 to
        // 200 gives (150 - 100) / 100 = 0.5. The float cast keeps the result from being truncated
        // to 0.
        float lValue = (totalScore - levelData.mMinLevelPoints) / (float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints);

        _LevelProgress.fillAmount = lValue;
        // The bar animation is started from 0, so the fill grows up to the value just set.
        _LevelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim(0);
    }

    void InitializePlayerProfile()
    {
        UserProfile lUser = ProfileManager.GetInstance().GetProfile(true);
        _ProfilePic.GetComponent<Image>().sprite = lUser.mUserImage;
        _PlayerName.text = lUser.mProfileData.mUserName;
        _Rank.text = lUser.mProfileData.mRankData.mRank;
    }

    void UnselectAllBtns()
    {
        for (int i = 0; i < _CategoryButtonsData.Length; i++)
        {
            _CategoryButtonsData[i]._Button.interactable = true;
        }
    }

    void CategoryAnim()
    {
        // Puts the holder back to full scale so each elastic tween starts from the same end state,
        // whatever scale an earlier tween left behind.
        _CategoryDescHolder.transform.localScale = Vector3.one;
        TweenScale scale = Tween.ScaleFrom(_CategoryDescHolder, new Vector3(1, 0, 1), 2f, 0, TweenType.EASE_OUT_ELASTIC);
        Tween.DoAction(scale);
    }

    /// <summary>
    /// The four category handlers follow one pattern for category n and button index n - 1. All
    /// buttons are re-enabled, then the chosen one is disabled to mark it as selected. Its
    /// description is shown and Go is enabled. The old TweenScale is destroyed, and the new tween
    /// runs 0.05 s later through Invoke. Unity defers Destroy to the end of the frame, so the short
    /// delay keeps the old tween from still being there. Invoke finds CategoryAnim by its name
    /// string.
    /// </summary>
    public void OnNZINDClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        UnselectAllBtns();
        _CategoryButtonsData[0]._Button.interactable = false;
        _CategoryDescTxt.text = _CategoryButtonsData[0]._CategoryDesc;
        mSelectedCategoryNo = 1;
        _GoButton.interactable = true;
        Destroy(_CategoryDescHolder.GetComponent<TweenScale>());
        Invoke("CategoryAnim", 0.05f);
        // Index mSelectedCategoryNo - 1 here is the same button that was disabled above.
        _CategoryButtonsData[mSelectedCategoryNo - 1]._Button.GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnINDNZClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        UnselectAllBtns();
        _CategoryButtonsData[1]._Button.interactable = false;
        _CategoryDescTxt.text = _CategoryButtonsData[1]._CategoryDesc;
        mSelectedCategoryNo = 2;
        _GoButton.interactable = true;
        Destroy(_CategoryDescHolder.GetComponent<TweenScale>());

        Invoke("CategoryAnim", 0.05f);
        _CategoryButtonsData[mSelectedCategoryNo - 1]._Button.GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnNEUTRALClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        UnselectAllBtns();
        _CategoryButtonsData[2]._Button.interactable = false;
        _CategoryDescTxt.text = _CategoryButtonsData[2]._CategoryDesc;
        mSelectedCategoryNo = 3;
        _GoButton.interactable = true;
        Destroy(_CategoryDescHolder.GetComponent<TweenScale>());

        Invoke("CategoryAnim", 0.05f);
        _CategoryButtonsData[mSelectedCategoryNo - 1]._Button.GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnMIXEDBAGClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        UnselectAllBtns();
        _CategoryButtonsData[3]._Button.interactable = false;
        _CategoryDescTxt.text = _CategoryButtonsData[3]._CategoryDesc;
        mSelectedCategoryNo = 4;
        _GoButton.interactable = true;
        Destroy(_CategoryDescHolder.GetComponent<TweenScale>());

        Invoke("CategoryAnim", 0.05f);
        _CategoryButtonsData[mSelectedCategoryNo - 1]._Button.GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnGoBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();

        // Every branch that needs the network checks first. Without a connection the screen stays
        // and only a dialog appears.
        if (ValnorexUtility.HasInternet())
        {
            // Later screens read the lower-cased mode name and the 1-based number, for example 3
            // for the third mode.
            PlayerPrefs.SetString("SelectedCategory", gameModes._Mode_Name[mSelectedCategoryNo - 1].ToLower());
            PlayerPrefs.SetInt("CategoryNo", mSelectedCategoryNo);
            // Clears the rematch flag so UIMatchMaking goes to the lobby instead of the rematch
            // path.
            GlobalContext.IsRematch = false;
            LoadFriends();

            OnRemoveAnimationComplete();
        }
        else
        {
            // OK with an empty handler name, so the dialog just closes.
            DialogBox.Show("Connection lost. Please check your connection and try again.", new object[] { "OK", string.Empty, gameObject });
        }
    }

    public void OnAdBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        _AdSpinA4.SetActive(true);
        _AdSpinA4.GetComponentInChildren<Tweener>().LoadActions();
    }

    public void OnCloseBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        _AdSpinA4.SetActive(false);
    }

    public void OnBackBtnClicked()
    {
        // Label and method-name pairs followed by the receiving object. OnYesBtnClickedQuit and
        // OnNoBtnClicked are reached only through these strings, so renaming them breaks the
        // dialog.
        DialogBox.Show("Are you sure you want to quit?", new object[] { "Yes", "OnYesBtnClickedQuit", "No", "OnNoBtnClicked", gameObject });
    }

    public void OnLogoutBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        DialogBox.Show("Do you want to logout of Facebook?", new object[] { "Yes", "OnYesBtnClicked", "No", "OnNoBtnClicked", gameObject });
    }

    void OnYesBtnClickedQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Facebook logout is skipped in the editor. The local profile is then removed and AppWarp is
    /// disconnected before the login screen loads, so no player data from this session carries
    /// over.
    /// </summary>
    void OnYesBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        if (!Application.isEditor)
        {
            FBHandler.Instance.CallFBLogout();
        }
        UserProfile lUser = ProfileManager.GetInstance().GetProfile(true);

        ProfileManager.GetInstance().RemoveProfileData(lUser);

        AppWarpHandler.Instance.RemovePlayers();
        AppWarpHandler.Instance.DisconnectFromAppwarp(true);
        ScreenManager.Instance.LoadScreen("PfUILogin");
        Destroy(gameObject);
    }

    /// <summary>
    /// Empty on purpose: choosing No only closes the dialog.
    /// </summary>
    void OnNoBtnClicked()
    { }

    public void OnLeaderboardBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();

        if (ValnorexUtility.HasInternet())
        {
            ScreenManager.Instance.LoadScreen("PfUILeaderboard");
            Destroy(gameObject);
        }
        else
        {
            DialogBox.Show("Connection lost. Please check your connection and try again.", new object[] { "OK", string.Empty, gameObject });
        }
    }

    public void OnSettingsBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        ScreenManager.Instance.LoadScreen("PfUISettings");
        Destroy(gameObject);
    }

    public void OnProfileImageClicked()
    {
        AudioManager.pAudioManager.OnBtnClick();
        
        if (ValnorexUtility.HasInternet())
        {
            ScreenManager.Instance.LoadScreen("PfUIProfile");
            Destroy(gameObject);
        }
        else
        {
            DialogBox.Show("Connection lost. Please check your connection and try again.", new object[] { "OK", string.Empty, gameObject });
        }
    }

    public void SetRankSlider(RankData rankData, int totalPoints)
    {
        // Unity's Slider clamps value to its range. With min 500 and max 1000, 750 points sits
        // halfway, and points outside the range pin the handle to an end.
        _RankSlider.maxValue = rankData.mMaxPoints;
        _RankSlider.minValue = rankData.mMinPoints;

        _RankSlider.value = totalPoints;

        // The animation starts at the band's minimum and moves toward the value set above.
        _RankSlider.gameObject.GetComponent<RankBarAnim>().InitializeAnim(_RankSlider.minValue);
    }

    void OnRemoveAnimationComplete()
    {
        Destroy(gameObject);
    }

    public void SetBadges()
    {
        // Each star slot is looked up by its title in the achievements of GlobalContext.mUserId.
        UserAchievements lUserAch = AchievementManager.GetInstance().GetUserAchievements(GlobalContext.mUserId);

        for (int i = 0; i < _StarsData.Length; i++)
        {
            UserBadgeData lUserBadgeData = AchievementManager.GetInstance().GetUserBadgeData(lUserAch, _StarsData[i]._StarsTitle);
            
            // Compares without regard to case. The "Battle Master" category uses the guru sprite
            // set and every other category uses the plain set.
            if (lUserBadgeData.mCategory.ToLower() != "Battle Master".ToLower())
            {
                // Badge 1 is gold, 2 silver and 3 bronze. Any other value leaves the sprite and
                // colour as the scene set them. The colour is set to white so the sprite shows
                // untinted.
                if (lUserBadgeData.mBadge == 1)
                {
                    _StarsData[i]._StarsImage.sprite = _GoldImage;
                    _StarsData[i]._StarsImage.color = Color.white;
                }

                if (lUserBadgeData.mBadge == 2)
                {
                    _StarsData[i]._StarsImage.sprite = _SilverImage;
                    _StarsData[i]._StarsImage.color = Color.white;

                }

                if (lUserBadgeData.mBadge == 3)
                {
                    _StarsData[i]._StarsImage.sprite = _BronzeImage;
                    _StarsData[i]._StarsImage.color = Color.white;

                }
            }
            else
            {
                if (lUserBadgeData.mBadge == 1)
                {
                    _StarsData[i]._StarsImage.sprite = _GoldGuruImage;
                    _StarsData[i]._StarsImage.color = Color.white;
                }
                if (lUserBadgeData.mBadge == 2)
                {
                    _StarsData[i]._StarsImage.sprite = _SilverGuruImage;
                    _StarsData[i]._StarsImage.color = Color.white;
                }
                if (lUserBadgeData.mBadge == 3)
                {
                    _StarsData[i]._StarsImage.sprite = _BronzeGuruImage;
                    _StarsData[i]._StarsImage.color = Color.white;
                }

            }

        }
    }


    public void OnClickOnHowToPlay()
    {
        AudioManager.pAudioManager.OnBtnClick();
        ScreenManager.Instance.LoadScreen("PfUIHowToPlay");
    }

    void Update()
    {
        // Escape is also the Android back key, so the back button opens the quit dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackBtnClicked();
        }
        // Editor-only debug key that prints the web service call count.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                WebServiceObject.PrintCallCount();
            }
        }
    }

    void OnDestroy()
    {
        ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate -= LostInternetConnectionDelegate;
    }

    public void LostInternetConnectionDelegate(bool hasInternet)
    {
        // Only a regained connection is handled here. Losing the connection does nothing on this
        // screen.
        if (hasInternet)
        {
            AppWarpHandler.Instance.ConnectToAppwarp();
        }
    }
}
