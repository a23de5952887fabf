/*
 * Runs a timed quiz match between the local player and an opponent, who is either networked or the
 * local AI, from the first question to the game-over screen. Start loads the question list and
 * calls SetQuestion, which shuffles the four answers and restarts both timers. The player answers
 * through OnOptionClicked, and the opponent's answers reach OnOpponentOption, which
 * OnRecieveMessage calls for a networked opponent. When both sides are done, Update or the second
 * answer starts LoadNextQuestion, which reveals the choices and then loads the next question or
 * submits the score. A successful submission then runs through achievement and profile requests in
 * WebServiceCallback before the game-over screen loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class UIGamePlay : MonoBehaviour, IValnorexMultiplayer {

	//Public Variables
	public GameObject[] _AnimObjectList;
	public Image _PlayerProfilePic;
	public Image _OpponentProfilePic;
	public GameObject[] _OptionList;
	public Text _Question;
	public Sprite _SelectedOption;
	public Sprite _CorrectOption;
	public Sprite _WrongOption;
	public Sprite _EliminateOption;

	public Slider _PlayerSlider;
	public Slider _OpponentSlider;

	/// <summary>
	/// Question time limit. Awake copies it into both timers and both slider maxima, so a slider's
	/// value, which is the timer's elapsed time, fills from 0 up to this limit.
	/// </summary>
	public int _MaxTimeForQuestionsInSeconds = 5;
	public ObTimer _PlayerTimer;
	public ObTimer _OpponentTimer;

	public Text _CategoryTitle;
	public Image _CategoryImg;
	public Text _PlayerScore;
	public Text _OpponentScore;
	public GameObject _OpponentChoicePic;
	public GameObject _PlayerChoicePic;

	public Button _PlayerPowerUpCut;
	public Button _PlayerPowerUpTime;
	public Button _OpponentPowerUpCut;
	public Button _OpponentPowerUpTime;

	//Audio
	public AudioClip _Time1;
	/// <summary>
	/// Elapsed seconds on the player's timer at which the first warning clip starts. Update checks
	/// it every frame, and it plays at most once per question.
	/// </summary>
	public float _DelayTime1;
	private ValnorexSfx mTime1Sound;
	public AudioClip _Time2;
	public float _DelayTime2;
	private ValnorexSfx mTime2Sound;
	public AudioClip _GameStartSound;
	public AudioClip _PlayerRightAnswerSound;
	public AudioClip _PlayerWrongAnswerSound;
	public AudioClip _OpponentRightAnswerSound;
	public AudioClip _OpponentWrongAnswerSound;
	public AudioClip _SlowPowerUpSound;
	public AudioClip _CutPowerUpSound;
	public AudioClip _OpponentLeftGame;

    //Power UpImages
    public Sprite _CutActive;
    public Sprite _SlowActive;
    public Sprite _CutInactive;
    public Sprite _SlowInactive;


	//Private Variables
	private QuestionAndAnswer[] mQuestionArray;

	/// <summary>
	/// One-based number of the next question to show. SetNewQuestion increments it, so once the
	/// last question is set it is one past the array length, which LoadNextQuestion reads as the
	/// end of the match.
	/// </summary>
	private int mQuestionNumber = 1;
	/// <summary>
	/// One-based slot, 1 to 4, where the correct answer landed after shuffling.
	/// </summary>
	private int mCorrectOption;
	/// <summary>
	/// One-based slot the opponent chose, or -1 while they have not answered the current question.
	/// </summary>
	private int mOpponentOption;
	private int mPlayerOption;

	/// <summary>
	/// Answers received for the current question from both sides. Reaching 2 starts the reveal at
	/// once, without waiting for Update.
	/// </summary>
	private int mAnswerCount;

	private ValnorexPlayer mPlayer;
	private ValnorexPlayer mOpponent;

	/// <summary>
	/// Set when the player's time runs out, so that Update locks the options only once per
	/// question.
	/// </summary>
	private bool mBtnDisabled = false;
	/// <summary>
	/// True while a question is live. Whichever path starts LoadNextQuestion clears it first, so
	/// the reveal starts once per question.
	/// </summary>
	private bool mQuestionLoaded;
	/// <summary>
	/// These two flags keep each warning clip to a single play per question, and SetQuestion clears
	/// them.
	/// </summary>
	private bool mSecondAudioPlayed = false;
	private bool mFirstAudioPlayed = false;
	/// <summary>
	/// Set when the opponent leaves, which stops Update from starting the warning clips.
	/// </summary>
	private bool mOpponentDisconnected = false;
	void Awake()
	{
		AppWarpHandler.Instance.RegisterClass(this);

		// Sent before setup. Start sends READY_TO_PLAY only after the first question is already on
		// screen.
		SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(),"GameStatus",MsgType.PLAYER_MSG,this.GetType());

		//Event for internet connection
		ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate+=new LostInternetConnectionDelegate(LostInternetConnectionDelegate);

		//Initializing all timers
		_PlayerTimer._MaxTimeInSeconds = _MaxTimeForQuestionsInSeconds;
		_OpponentTimer._MaxTimeInSeconds = _MaxTimeForQuestionsInSeconds;

		_PlayerSlider.maxValue = _MaxTimeForQuestionsInSeconds;
		_OpponentSlider.maxValue = _MaxTimeForQuestionsInSeconds;

	}

	// Use this for initialization
	void Start () 
	{
		PlayerPrefs.SetInt("PlayWithFriend",0);
		mPlayer = AppWarpHandler.Instance.GetPlayer(GlobalContext.localUsername);
		mOpponent = AppWarpHandler.Instance.GetPlayer(GlobalContext.opponentName);
		
        // -1 means no answer. Update and LoadNextQuestion only treat values above 0 as a choice.
        mOpponentOption = -1;
        mPlayerOption = -1;
        //Stop the timer until new question is loaded
        _PlayerTimer.StopTimer();
		// Both timers stay stopped until SetQuestion restarts them for the first question.
		_OpponentTimer.StopTimer();

        _PlayerTimer.SlowTimer = false;
        _OpponentTimer.SlowTimer = false;

		InitializePlayerDetails();
		SendMessage(ValnorexMultiplayerGameStatus.READY_TO_PLAY.ToString(),"GameStatus",MsgType.PLAYER_MSG,this.GetType());
		AnalyticsHandler.Instance.LogScreen("GamePlay");
	}

	private void InitializePlayerDetails()
	{

		_CategoryTitle.text = PlayerPrefs.GetString("SelectedCategory").ToUpper();
		// CategoryNo is one-based, so category 1 uses the first picture in the mode list.
		_CategoryImg.sprite = GameModes.Instance._Mode_Pic[PlayerPrefs.GetInt("CategoryNo")-1];

		// With the AI as opponent, the AI handler gets a reference to this screen, and SetQuestion
		// notifies it of every new question.
		if(GlobalContext.opponentId == "AI")
		{
			AIHandler.Instance._UIGamePlay = this;
		}
		_OpponentChoicePic.SetActive(false);
		_PlayerChoicePic.SetActive(false);
		ResetOptions();

		// Scores and correct counts are reset here, and each side starts the match with one cut
		// and one slow power-up.
		mPlayer.pScore = 0;
		mOpponent.pScore = 0;
		mPlayer.pNoOfCorrectAnswers = 0;
		mOpponent.pNoOfCorrectAnswers = 0;
		mPlayer.pPowerUpCut = true;
        mPlayer.pPowerUpTime = true;
        mOpponent.pPowerUpCut = true;
        mOpponent.pPowerUpTime = true;
		//Set Profile Pic
		SetPlayerProfilePic();
		SetOpponentProfilePic();

		// SetQuestion must run after this assignment because it indexes the question array.
		mQuestionArray = QAGameManager.pGameManager.pAllQuestionAndAnswers.mQuestionAndAnswer.mQuestionAndAnswer;
		SetQuestion();
	}

	/// <summary>
	/// Clears the previous question's marks and makes every option clickable again. Child 0 of an
	/// option is its result highlight, child 1 its text and child 2 its elimination mark. Clearing
	/// the EventSystem selection first leaves no option shown as selected.
	/// </summary>
	private void ResetOptions()
	{
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
		for(int i=0;i<_OptionList.Length;i++)
		{
			_OptionList[i].GetComponent<Button>().interactable = true;
			_OptionList[i].transform.GetChild(0).GetComponent<Image>().enabled = false;
            _OptionList[i].transform.GetChild(2).GetComponent<Image>().enabled = false;
		}
	}

	/// <summary>
	/// Reveals the round. The opponent's pick gets the correct or wrong sprite, each player's
	/// picture is placed beside their pick (opponent at x +220, player at x -220), and the correct
	/// slot is always marked. After a two-second wait the exit tweens play, then the next question
	/// is set or, when none remain, the score is submitted.
	/// </summary>
	IEnumerator LoadNextQuestion()
	{
		// The warning clips for this question stop as soon as the reveal begins.
		AudioManager.pAudioManager.RemoveSound(mTime1Sound);
		AudioManager.pAudioManager.RemoveSound(mTime2Sound);

		if(mOpponentOption > 0)
		{
			_OpponentChoicePic.SetActive(true);
			// Reparenting makes the picture follow that option. The local x offset chooses the
			// side of the option it sits on.
			_OpponentChoicePic.transform.SetParent(_OptionList[mOpponentOption-1].transform);
			_OpponentChoicePic.transform.localPosition = new Vector3(220,0,0);

			if(mOpponentOption == mCorrectOption)
			{
				_OptionList[mOpponentOption-1].transform.GetChild(0).GetComponent<Image>().enabled = true;
				_OptionList[mOpponentOption-1].transform.GetChild(0).GetComponent<Image>().sprite = _CorrectOption;
				_OptionList[mOpponentOption-1].transform.GetChild(1).GetComponent<Text>().color = Color.white;
			}
			else
			{
				_OptionList[mOpponentOption-1].transform.GetChild(0).GetComponent<Image>().enabled = true;
				_OptionList[mOpponentOption-1].transform.GetChild(0).GetComponent<Image>().sprite = _WrongOption;
				_OptionList[mOpponentOption-1].transform.GetChild(1).GetComponent<Text>().color = Color.white;
			}
		}

		if(mPlayerOption > 0)
		{
			_PlayerChoicePic.SetActive(true);
			_PlayerChoicePic.transform.SetParent(_OptionList[mPlayerOption-1].transform);
			_PlayerChoicePic.transform.localPosition = new Vector3(-220,0,0);
		}

		//Show the correct option
		_OptionList[mCorrectOption-1].transform.GetChild(0).GetComponent<Image>().enabled = true;
		_OptionList[mCorrectOption-1].transform.GetChild(0).GetComponent<Image>().sprite = _CorrectOption;
		_OptionList[mCorrectOption-1].transform.GetChild(1).GetComponent<Text>().color = Color.white;


		//Wait for animation
		yield return new WaitForSeconds(2);

		//Animate out
		for(int i=0;i<_AnimObjectList.Length;i++)
		{
			// Each tweener replays its configured actions on its object.
			_AnimObjectList[i].GetComponent<Tweener>().LoadActions();
		}

        // Choices are cleared before SetQuestion runs, so Update sees no answers for the new
        // question.
        mPlayerOption = -1;
        mOpponentOption = -1;
        // Power-ups not yet used are re-enabled and shown as active. A used one was disabled after
        // its question and stays that way.
        if (mPlayer.pPowerUpCut == true)
        {
            _PlayerPowerUpCut.gameObject.GetComponent<Image>().sprite = _CutActive;
            _PlayerPowerUpCut.enabled = true;
        }
        if (mPlayer.pPowerUpTime == true)
        {
            _PlayerPowerUpTime.enabled = true;
            _PlayerPowerUpTime.gameObject.GetComponent<Image>().sprite = _SlowActive;
        }
        _OpponentChoicePic.SetActive(false);
		_PlayerChoicePic.SetActive(false);


		//If all the question is completed then show the result screen
		if(mQuestionNumber > mQuestionArray.Length)
		{
			// A tie leaves hasWon false. Example: player 320 against opponent 250 wins and submits
			// 820. The question count times 15 is passed alongside.
			int scoreToSubmit = mPlayer.pScore;
			bool hasWon = false;
			//Player has won the game
			if(mPlayer.pScore > mOpponent.pScore)
			{
				hasWon = true;
                scoreToSubmit += 500;
			}

			ValnorexUtility.ShowLoadingIcon();
            // The pre-match level and rank values are stored before the post, because the local
            // profile is replaced after it succeeds.
            SetPreviousRankAndLevel();

            WebServicePostSubmitScore webServicePost = new WebServicePostSubmitScore();
            webServicePost.SubmitScore(WsWebServiceType.WS_POST_SUBMIT_SCORE,GlobalContext.mUserId,PlayerPrefs.GetString("SelectedCategory"),hasWon,
                        mQuestionArray.Length,mQuestionArray.Length * 15,scoreToSubmit,mPlayer.pNoOfCorrectAnswers,WebServiceCallback);

			// Handling continues in WebServiceCallback when the post finishes.
			StartCoroutine(webServicePost.DoPost());

		}
		else
		{
			//Set the New Question
			SetQuestion();
		}
	}

    /// <summary>
    /// Copies the local profile's level bounds, total points and rank bounds into PlayerPrefs. It
    /// runs before any score post, so the stored values describe the profile as it stood before
    /// this match.
    /// </summary>
    private void SetPreviousRankAndLevel()
    {
        PlayerPrefs.SetInt("MinLevelPts", ProfileManager.GetInstance().GetProfile(true).mProfileData.mLevelData.mMinLevelPoints);
        PlayerPrefs.SetInt("MaxLevelPts", ProfileManager.GetInstance().GetProfile(true).mProfileData.mLevelData.mMaxLevelPoints);
        PlayerPrefs.SetInt("PlayerLevelPoints", ProfileManager.GetInstance().GetProfile(true).mProfileData.mTotalPoints);
        PlayerPrefs.SetString("PlayerRank", ProfileManager.GetInstance().GetProfile(true).mProfileData.mRankData.mRank);
        PlayerPrefs.SetInt("MinRankPts", ProfileManager.GetInstance().GetProfile(true).mProfileData.mRankData.mMinPoints);
        PlayerPrefs.SetInt("MaxRankPts", ProfileManager.GetInstance().GetProfile(true).mProfileData.mRankData.mMaxPoints);
    }

	/// <summary>
	/// Plays the leave sound, stops both timers and sets the flag that blocks the warning clips.
	/// The player is then asked to confirm, and OnOkBtnClicked submits the win.
	/// </summary>
	public void OnOpponentLeftGame()
	{
		AudioManager.pAudioManager.AddSound(_OpponentLeftGame);
        SetPreviousRankAndLevel();
        mOpponentDisconnected = true;
        _PlayerTimer.StopTimer();
        _OpponentTimer.StopTimer();
        DialogBox.Show("Opponent Got Disconnected! \n You won the game",
            new object[] { "Ok", "OnOkBtnClicked", gameObject });

	}

    public void OnOkBtnClicked()
    {
        // The opponent's score of -1 stays in place for the game-over screen. The player is
        // submitted as the winner with the same 500 bonus a normal win adds in LoadNextQuestion.
        mOpponent.pScore = -1;
        mOpponent.pNoOfCorrectAnswers = 0;

        WebServicePostSubmitScore webServicePost = new WebServicePostSubmitScore();
        webServicePost.SubmitScore(WsWebServiceType.WS_POST_SUBMIT_SCORE, GlobalContext.mUserId, PlayerPrefs.GetString("SelectedCategory"), true,
                        mQuestionArray.Length, mQuestionArray.Length * 15, mPlayer.pScore + 500, mPlayer.pNoOfCorrectAnswers, WebServiceCallback);
        StartCoroutine(webServicePost.DoPost());
    }

	/// <summary>
	/// The null checks cover questions where a warning clip never started.
	/// </summary>
	public void StopTimer()
	{
		if(mTime1Sound != null)
		{
			mTime1Sound.Stop();
		}
		if(mTime2Sound != null)
		{
			mTime2Sound.Stop();
		}

		_PlayerTimer.StopTimer();
		_OpponentTimer.StopTimer();

	}

	/// <summary>
	/// Leaves and deletes the network room, clears the opponent and the opponent's profile, and
	/// destroys any AI handler. By default it then loads the main menu and destroys this screen.
	/// OnApplicationPause passes false so that the menu waits for its dialog.
	/// </summary>
	private void QuitGame(bool showMainMenu = true)
	{
		StopTimer();

		AppWarpHandler.Instance.LeaveRoom();
		AppWarpHandler.Instance.UnsubscribeRoom();
		AppWarpHandler.Instance.UnSubscribeLobby();
		AppWarpHandler.Instance.RemoveOpponent();
		AppWarpHandler.Instance.DeleteRoom();
		GlobalContext.opponentName = string.Empty;
		GlobalContext.opponentId = string.Empty;

        // GetProfile(false) is the opponent's profile, as in SetOpponentProfilePic.
        ProfileManager.GetInstance().RemoveProfileData(ProfileManager.GetInstance().GetProfile(false));

		if(AIHandler.Instance != null)
		{
			Destroy(AIHandler.Instance.gameObject);
		}

		if(showMainMenu)
		{
			ScreenManager.Instance.LoadScreen("PfUIMainMenu");
			Destroy(gameObject);
		}
    }

    /// <summary>
    /// First step after a successful score post. The achievement manager is given the next method's
    /// name, GetOpponentAchievement, and this object, then fetches the local user's achievements.
    /// </summary>
    private void GetUserAchievement()
    {
        AchievementManager.GetInstance().mMessage = "GetOpponentAchievement";
        AchievementManager.GetInstance().mMessageObject = gameObject;
        StartCoroutine(AchievementManager.GetInstance().GetAchievements(GlobalContext.mUserId));       

    }

    /// <summary>
    /// For a networked opponent, fetches their achievements and names GetUserProfile as the next
    /// step. With the AI there is nothing to fetch, so it goes straight to the profile request.
    /// </summary>
    void GetOpponentAchievement()
    {
        if(GlobalContext.opponentId != "AI")
        {
            AchievementManager.GetInstance().mMessage = "GetUserProfile";
            AchievementManager.GetInstance().mMessageObject = gameObject;
            StartCoroutine(AchievementManager.GetInstance().GetAchievements(GlobalContext.opponentId));
        }
        else
        {
            GetUserProfile();
        }
    }

    /// <summary>
    /// Requests the local user's profile. WebServiceCallback handles the reply and then requests
    /// the opponent's.
    /// </summary>
    private void GetUserProfile()
    {
        WebServiceGetUserProfile webServiceGetUserProfile = new WebServiceGetUserProfile();
        webServiceGetUserProfile.GetProfile(WsWebServiceType.WS_GET_USER_PROFILE,GlobalContext.mUserId,WebServiceCallback);
        StartCoroutine(webServiceGetUserProfile.DoGet());
    }

    /// <summary>
    /// A failed call takes the loading icon down and ends the game as a lost connection does.
    /// </summary>
    private void WebServiceCallback(WsWebServiceType type,WsWebServiceSuccessType successType,
        string data,object userData)
    {
        if(successType == WsWebServiceSuccessType.WS_SUCCESS)
        {
            // A score result is parsed onto the game manager, and the achievement requests start
            // from here.
            if (type == WsWebServiceType.WS_POST_SUBMIT_SCORE)
            {
                ValnorexGameManager gameManager = (ValnorexGameManager)ValnorexNetworkGameManager.pInstance;

                gameManager.pScoreData = ValnorexUtility.DesrializeXML<ScoreResult>(data);

                GetUserAchievement();
            }
            else if(type == WsWebServiceType.WS_GET_USER_PROFILE)
            {
                // Profile replies are told apart by user id. The local reply replaces the local
                // profile and, for a networked opponent, requests the opponent's profile. The
                // opponent's reply, or the local reply when playing the AI, ends the sequence on
                // the game-over screen.
                UserProfile profile = ValnorexUtility.DesrializeXML<UserProfile>(data);
                if (profile.mProfileData.mUserId == GlobalContext.mUserId)
                {
                    // The picture and FB id are taken from this session rather than from the
                    // reply.
                    profile.mLocal = true;
                    profile.mUserImage = _PlayerProfilePic.sprite;
                    profile.mFBId = GlobalContext.fbid;

                    ProfileManager.GetInstance().RemoveProfileData(ProfileManager.GetInstance().GetProfile(true));
                    ProfileManager.GetInstance().AddProfileData(profile);

                    if (GlobalContext.opponentId != "AI")
                    {
                        WebServiceGetUserProfile webServiceGetUserProfile = new WebServiceGetUserProfile();
                        webServiceGetUserProfile.GetProfile(WsWebServiceType.WS_GET_USER_PROFILE, GlobalContext.opponentId, WebServiceCallback);
                        StartCoroutine(webServiceGetUserProfile.DoGet());
                    }
                    else
                    {
                        GameObject go = ScreenManager.Instance.LoadScreen("PfUIGameOver");
                        go.GetComponent<GameOver>().SetScore(mPlayer.pScore, mOpponent.pScore, mPlayer.pNoOfCorrectAnswers,
                        mOpponent.pNoOfCorrectAnswers);
                        ValnorexUtility.DestroyLoadingIcon();
                        Destroy(gameObject);
                    }
                }
                else if (profile.mProfileData.mUserId == GlobalContext.opponentId)
                {
                    profile.mLocal = false;
                    profile.mUserImage = _OpponentProfilePic.sprite;
                    profile.mFBId = GlobalContext.opponentId;
                    ProfileManager.GetInstance().RemoveProfileData(ProfileManager.GetInstance().GetProfile(false));
                    ProfileManager.GetInstance().AddProfileData(profile);

                    GameObject go = ScreenManager.Instance.LoadScreen("PfUIGameOver");
                    go.GetComponent<GameOver>().SetScore(mPlayer.pScore, mOpponent.pScore, mPlayer.pNoOfCorrectAnswers,
                    mOpponent.pNoOfCorrectAnswers);
                    ValnorexUtility.DestroyLoadingIcon();
                    Destroy(gameObject);                  
                }
               
            }
        }
        else
        {
            ValnorexUtility.DestroyLoadingIcon();
            LostInternetConnectionDelegate(false);
        }
    }

	/// <summary>
	/// Opens the current question. It resets the options, the slow state and both timers, shuffles
	/// the answers and records where the correct one landed. It sets mQuestionLoaded so that Update
	/// can start the reveal once both sides are done.
	/// </summary>
	private void SetQuestion()
	{
		mBtnDisabled = false;
		ResetOptions();

		mAnswerCount = 0;

        //Reset Slow on timers
		_PlayerTimer.SlowTimer = false;
        _OpponentTimer.SlowTimer = false;

        //Reset the timers
        _PlayerTimer.RestartTimer();
		_OpponentTimer.RestartTimer();

		mQuestionLoaded = true;
		mFirstAudioPlayed = false;
		mSecondAudioPlayed = false;
		//Set the Options and question
		string[] qArray ={mQuestionArray[mQuestionNumber-1].mCorrectAnswer,
							 mQuestionArray[mQuestionNumber-1].mWrongAnswer1,
							 mQuestionArray[mQuestionNumber-1].mWrongAnswer2,
							 mQuestionArray[mQuestionNumber-1].mWrongAnswer3};

		// The correct answer is always first before the shuffle, and its new slot is found
		// afterwards by comparing text.
		qArray = OptionShuffle(qArray);

		AudioManager.pAudioManager.AddSound(_GameStartSound);

		//Set the correct option number
		for(int i=1;i<=4;i++)
		{
			// If a wrong answer has the same text as the correct one, the last matching slot is
			// kept.
			if( mQuestionArray[mQuestionNumber-1].mCorrectAnswer == qArray[i-1])
			{
				mCorrectOption = i;
			}
		}

		SetNewQuestion(mQuestionArray[mQuestionNumber-1].mQuestion,qArray);

		//Inform AI that new question has been loaded
		if (GlobalContext.opponentId == "AI")
		{
			AIHandler.Instance.NewQuestionLoaded();
		}

	}

	/// <summary>
	/// Swaps each slot with a random slot between itself and the end, shuffling the array in place
	/// and returning it. The integer Random.Range excludes its upper bound, so with 4 options i=0
	/// draws from 0 to 3, and i=3 always swaps with itself.
	/// </summary>
	private string[] OptionShuffle(string[] optionList)
	{
		for(int i=0;i < optionList.Length;i++)
		{
			string   option = optionList[i];

			int rand = UnityEngine.Random.Range(i,optionList.Length);
			optionList[i] = optionList[rand];
			optionList[rand] = option;

		}
		return optionList;
	}

	/// <summary>
	/// Each frame, moves both sliders, checks whether the round is over, handles the player's
	/// timeout and the warning clips, and listens for the back key.
	/// </summary>
	void Update()
	{

		//Update the fill amount
		UpdateFillAmount(_PlayerSlider, _PlayerTimer);
		UpdateFillAmount(_OpponentSlider, _OpponentTimer);

		//If Both character has answered or time has run out then show the option and load new question
		if(_PlayerTimer.pCurrentTime >= _PlayerTimer._MaxTimeInSeconds || mPlayerOption > 0)
		{
			// Reached only once the player is finished, by answering or timing out. The opponent
			// must be finished too, and mQuestionLoaded keeps the reveal to a single start.
			if(_OpponentTimer.pCurrentTime >= _OpponentTimer._MaxTimeInSeconds || mOpponentOption > 0)
			{
				if(mQuestionLoaded == true)
				{
					mQuestionLoaded = false;
					StartCoroutine(LoadNextQuestion());
				}		
			}
		}


		// When the player's time runs out, the power-ups stop responding and a used one shows its
		// inactive sprite. mBtnDisabled limits this to one pass per question.
		if(_PlayerTimer.pCurrentTime >= _PlayerTimer._MaxTimeInSeconds && mBtnDisabled ==false)
		{
            if(_PlayerPowerUpCut.interactable == false)
            {
                _PlayerPowerUpCut.gameObject.GetComponent<Image>().sprite = _CutInactive;
            }
            if(_PlayerPowerUpTime.interactable == false)
            {
                _PlayerPowerUpTime.gameObject.GetComponent<Image>().sprite = _SlowInactive;
            }
            _PlayerPowerUpCut.enabled = false;
            _PlayerPowerUpTime.enabled = false;
            DisableAllBtns();
		}

		// Both delays are measured on the player's timer only.
		if(_PlayerTimer.pCurrentTime >= _DelayTime1 && mFirstAudioPlayed == false && mOpponentDisconnected == false)
		{	
			mFirstAudioPlayed = true;
			PlayTime1Audio();
		}
		if(_PlayerTimer.pCurrentTime >= _DelayTime2 && mSecondAudioPlayed == false && mOpponentDisconnected == false)
		{
			mSecondAudioPlayed = true;
			PlayTime2Audio();
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackBtnClicked();
		}
	}

    /// <summary>
    /// The dialog's array pairs each button label with the name of a handler method on this object.
    /// </summary>
    public void OnBackBtnClicked()
    {
        DialogBox.Show("Do you want to forfeit?",
           new object[] { "Yes", "OnYesBtnClicked", "No", "OnNoBtnClicked", gameObject });
    }

    private void OnYesBtnClicked()
    {
        QuitGame();
    }

    /// <summary>
    /// Choosing No does nothing further here.
    /// </summary>
    private void OnNoBtnClicked()
    {
        
    }

	/// <summary>
	/// SetQuestion clears mBtnDisabled and unlocks the options for the next question.
	/// </summary>
	private void DisableAllBtns()
	{
		mBtnDisabled = true;
		for(int i=0;i<_OptionList.Length;i++)
		{
			_OptionList[i].GetComponent<Button>().interactable = false;
		}
	}

	private void SetPlayerProfilePic()
	{
		_PlayerProfilePic.sprite = ProfileManager.GetInstance().GetProfile(true).mUserImage;
		_PlayerChoicePic.GetComponent<Image>().sprite = ProfileManager.GetInstance().GetProfile(true).mUserImage;
	}

	private void SetOpponentProfilePic()
	{
		_OpponentProfilePic.sprite = ProfileManager.GetInstance().GetProfile(false).mUserImage;
		_OpponentChoicePic.GetComponent<Image>().sprite = ProfileManager.GetInstance().GetProfile(false).mUserImage;
	}
	
	/// <summary>
	/// Writes the question as "Q", the number, a dot and the upper-cased text. It fills each option
	/// from the shuffled array and restores the option text color that the reveal turned white.
	/// optionList needs at least as many entries as _OptionList.
	/// </summary>
	public void SetNewQuestion(string question,string[] optionList)
	{
		//set new question
		_Question.text = "Q"+mQuestionNumber+"."+question.ToUpper();
		

		//Set all the options
		for(int i=0;i<_OptionList.Length;i++)
		{
			_OptionList[i].transform.GetChild(1).GetComponent<Text>().text = optionList[i].ToUpper();
			_OptionList[i].transform.GetChild(1).GetComponent<Text>().color = new Color(11f/255f,122f/255f,152f/255f);
		}

		// Incremented after the number is shown, so it now refers to the following question.
		mQuestionNumber++;
	}

	/// <summary>
	/// optionNo is one-based. All options lock, the chosen one gets the correct or wrong sprite,
	/// and the score is added. The choice is then sent as "option,seconds", the format
	/// OnRecieveMessage parses.
	/// </summary>
	public void OnOptionClicked(int optionNo)
	{
		AudioManager.pAudioManager.OnBtnClick();
		for(int i=0;i<_OptionList.Length;i++)
		{
			_OptionList[i].GetComponent<Button>().interactable = false;
		}
        
        _OptionList[optionNo-1].transform.GetChild(0).GetComponent<Image>().enabled = true;
        _OptionList[optionNo-1].transform.GetChild(1).GetComponent<Text>().color = Color.white;



        if (optionNo == mCorrectOption)
        {
			AudioManager.pAudioManager.AddSound(_PlayerRightAnswerSound);
            _OptionList[optionNo-1].transform.GetChild(0).GetComponent<Image>().sprite = _CorrectOption;
        }
        else
        {
			AudioManager.pAudioManager.AddSound(_PlayerWrongAnswerSound);
            _OptionList[optionNo-1].transform.GetChild(0).GetComponent<Image>().sprite = _WrongOption;
        }


		// Calc Score
		SetPlayerScore(optionNo);



		// Setting this lets Update count the player as finished.
		mPlayerOption = optionNo;
		//Inform other player about the choice
		SendMessage(GlobalContext.opponentName,optionNo+","+_PlayerTimer.pCurrentTime,"OptionSelected",MsgType.STRING,this.GetType());

		//Stop the timer
		_PlayerTimer.StopTimer();
        // The stopped timer keeps the elapsed time that was just scored and sent.
        _PlayerPowerUpCut.enabled = false;
        _PlayerPowerUpTime.enabled = false;
        if (_PlayerPowerUpCut.interactable == false)
        {
            _PlayerPowerUpCut.gameObject.GetComponent<Image>().sprite = _CutInactive;
        }
        if (_PlayerPowerUpTime.interactable == false)
        {
            _PlayerPowerUpTime.gameObject.GetComponent<Image>().sprite = _SlowInactive;
        }
		mAnswerCount++;

		// This is the second answer when the opponent answered first, so the reveal starts at
		// once.
		if(mAnswerCount == 2)
		{
			mQuestionLoaded = false;
			StartCoroutine(LoadNextQuestion());
		}


	}

	/// <summary>
	/// Takes the opponent's answer and their reported elapsed time. Setting their timer to that
	/// time makes the slider and the time-based score match their side. The reveal starts here only
	/// when the player has already answered and the question is still live.
	/// </summary>
	public void OnOpponentOption(int option,float fTime)
	{
		_OpponentTimer.pCurrentTime = fTime;
		_OpponentTimer.StopTimer();

		mOpponentOption = option;
		//Calc Score
		SetOpponentScore(option);

		mAnswerCount++;

		if(mAnswerCount == 2 && mQuestionLoaded)
		{
			mQuestionLoaded = false;
			StartCoroutine(LoadNextQuestion());
		}
	}

	/// <summary>
	/// The gain is 3 × (15 − elapsed seconds), truncated to an int, plus 100 for a correct answer.
	/// Example: a correct answer at 2.5 s gives (int)37.5 = 37, plus 100, for 137. A wrong answer
	/// at the same time still adds 37.
	/// </summary>
	private void SetPlayerScore(int optionNo)
	{
        //Add question point based on time
        mPlayer.pScore += (int)((3 ) * (15 - _PlayerTimer.pCurrentTime));

		if(optionNo == mCorrectOption)
		{
			mPlayer.pNoOfCorrectAnswers++;
			mPlayer.pScore += 100;
		}
		_PlayerScore.text = ""+mPlayer.pScore;

	}

	/// <summary>
	/// Same rule as SetPlayerScore, using the opponent's timer, which OnOpponentOption has already
	/// set to the reported time.
	/// </summary>
	private void SetOpponentScore(int optionNo)
	{
        //Add question point based on time
        mOpponent.pScore += (int)((3 ) * (15 - _OpponentTimer.pCurrentTime));

        if (optionNo == mCorrectOption)
		{
			AudioManager.pAudioManager.AddSound(_OpponentRightAnswerSound);
			mOpponent.pNoOfCorrectAnswers++;
			mOpponent.pScore += 100;
		}
		else
		{
			AudioManager.pAudioManager.AddSound(_OpponentWrongAnswerSound);
		}
		_OpponentScore.text = ""+mOpponent.pScore;
	}

	/// <summary>
	/// Eliminates one wrong option by drawing indexes 0 to 3 until one differs from the correct
	/// slot, then showing its mark and locking it. Example: with correct option 2 (index 1), a draw
	/// of 1 repeats and a draw of 3 eliminates the fourth option. The opponent is told, so their
	/// screen shows this cut as used.
	/// </summary>
	public void OnPowerUpCutClick()
	{
        AudioManager.pAudioManager.AddSound(_CutPowerUpSound);

		mPlayer.pPowerUpCut = false;
		_PlayerPowerUpCut.interactable = false;

		int randNo;
		do
		{
			randNo = UnityEngine.Random.Range(0,4);
		}while(randNo == mCorrectOption-1);

		_OptionList[randNo].transform.GetChild(2).GetComponent<Image>().enabled = true;
		_OptionList[randNo].GetComponent<Button>().interactable = false;

		//Send message that the player has eliminated one option
		SendMessage(GlobalContext.opponentName,"PowerUpCut","PowerUp",MsgType.STRING,this.GetType());
	}

	/// <summary>
	/// Slows the player's timer for the current question only, since SetQuestion clears SlowTimer.
	/// The opponent is told, so their copy of this timer slows as well.
	/// </summary>
	public void OnPowerUpTimeClick()
	{
        AudioManager.pAudioManager.AddSound(_SlowPowerUpSound);

        mPlayer.pPowerUpTime = false;
        _PlayerTimer.SlowTimer = true;
		_PlayerPowerUpTime.interactable = false;

		//Send Message the player has slowed time
		SendMessage(GlobalContext.opponentName,"PowerUpTime","PowerUp",MsgType.STRING,this.GetType());
	}

	/// <summary>
	/// The slider's maximum equals the timer's limit, so elapsed seconds map straight onto the
	/// slider.
	/// </summary>
	public void UpdateFillAmount(Slider slider, ObTimer timer)
	{
		slider.value = timer.pCurrentTime;
	}

	public void SendMessage(string data,string key,MsgType msgType, System.Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(data,key,msgType,type);
	}

	public void SendMessage(string receiver,string data,string key,MsgType msgType, System.Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(receiver,data,key,msgType,type);
	}

	/// <summary>
	/// Routes network messages by key. An OptionSelected payload must be "option,seconds" with an
	/// option from 1 to the option count and a time that is not NaN, or it is dropped. Example:
	/// "3,2.5" gives option 3 at 2.5 s, and a time of 9 under a 5 s limit is clamped to 5.
	/// </summary>
	public void OnRecieveMessage(string sender,MsgData msgData)
	{
		//Messages meant for the AI are ignored here
		if (msgData.mReceivedID == "AI")
		{
		}
		//To read message for opponent
		else if(msgData.mMsgKey == "OptionSelected")
		{
			string[] optionArr = msgData.msgData.Split(',');
			int option;
			float fTime;
			if(optionArr.Length >= 2
				&& int.TryParse(optionArr[0], out option)
				&& float.TryParse(optionArr[1], out fTime)
				&& option >= 1 && option <= _OptionList.Length
				&& !float.IsNaN(fTime))
			{
				OnOpponentOption(option, Mathf.Clamp(fTime, 0f, _OpponentTimer._MaxTimeInSeconds));
			}
		}
		else if(msgData.mMsgKey == "PowerUp")
		{
			string powerUpName = msgData.msgData;

			if(powerUpName == "PowerUpCut")
			{
				// The opponent's power-up button is shown but left non-interactable, marking it as
				// used.
				_OpponentPowerUpCut.enabled = true;
				_OpponentPowerUpCut.interactable = false;

				int randNo;

				// Draws as the opponent's cut did, so both sides' random sequences stay the same.
				do
				{
					randNo = UnityEngine.Random.Range(0,4);
				}while(randNo == mCorrectOption-1);
			}
			else if(powerUpName == "PowerUpTime")
			{
				_OpponentPowerUpTime.enabled = true;
				_OpponentPowerUpTime.interactable = false;

				// Applies the opponent's slow power-up to their timer on this side, and
				// SetQuestion resets it.
				_OpponentTimer.SlowTimer = true;
			}
		}
		
	}

	/// <summary>
	/// The returned sound is kept so that StopTimer can stop it and LoadNextQuestion can remove it.
	/// </summary>
	private void PlayTime1Audio()
	{
		mTime1Sound = AudioManager.pAudioManager.AddSound(_Time1,true);
	}

	private void PlayTime2Audio()
	{
		mTime2Sound = AudioManager.pAudioManager.AddSound(_Time2,true);
	}

	/// <summary>
	/// Removing a new delegate instance works because delegates with the same target and method
	/// compare equal.
	/// </summary>
	void OnDestroy()
	{
		ConnectivityManager.mConnectivityManager.mLostInternetConnectionDelegate-=new LostInternetConnectionDelegate(LostInternetConnectionDelegate);
		AppWarpHandler.Instance.UnRegisterClass(this);
	}

	/// <summary>
	/// Only a lost connection acts, and true is ignored. WebServiceCallback also calls this with
	/// false when a request fails.
	/// </summary>
	public void LostInternetConnectionDelegate(bool hasInternet)
	{
		if(!hasInternet)
		{
			DialogBox.Show("Internet Connection Lost! Try Again Later.",
				new object[] { "Ok", "ConnectionLostOk", gameObject });
		}
	}

	private void ConnectionLostOk()
	{
		QuitGame();
	}

    /// <summary>
    /// Pausing quits the match without loading the menu, unless an ad caused the pause. The menu
    /// loads when the dialog's OK calls ShowMainMenu.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if(isPaused == true && AdHandler.pAdHandler.pShowingAd == false)
        {
            QuitGame(false);
            DialogBox.Show("You have left the game!",new object[]{"OK","ShowMainMenu",gameObject});
        }
    }

    void ShowMainMenu()
    {
        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        Destroy(gameObject);
    }
}
