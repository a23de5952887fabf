/*
 * Builds the local player's profile screen from the profile ProfileManager marks as local. Start
 * clones _HighScoreTemplate once per category and fills a combined row summed over all categories.
 * It then sets level, rank, totals, the rank slider, the level bar and badge images. UIHighScores
 * is the component each clone carries, and AchievementData pairs an achievement name with the Text
 * that shows it. Escape or the back button returns to the main menu and destroys this screen.
 */
using UnityEngine;
using UnityEngine.UI;
using AppWarp;
using Facebook.MiniJSON;
using Facebook;

/// <summary>
/// One row of the win and loss table; each setter writes its number as plain ToString text.
/// </summary>
public class UIHighScores : MonoBehaviour 
{
	public Text _TxtGameType;
	public Text _TxtGamesPlayed;
	public Text _TxtGamesWon;
	public Text _TxtGamesLost;
	public void SetGameType(string gameType)
	{
		_TxtGameType.text = gameType;
	}
	public void SetGamesPlayed(int gamesPlayed)
	{
		_TxtGamesPlayed.text = gamesPlayed.ToString();
	}
	public void SetGamesWon(int gamesWon)
	{
		_TxtGamesWon.text = gamesWon.ToString();
	}
	public void SetGamesLost(int gamesLost)
	{
		_TxtGamesLost.text = gamesLost.ToString();
	}
}

[System.Serializable]
public class AchievementData
{
	public int _AchievementID;
	public string _AchievementName;
	public Text _TextAchievementName;
}
public class UIProfile : MonoBehaviour 
{
	public Image _ProfilePic;
	public UIHighScores _BattleMasterCategory;
	public AchievementData[] _AchievementData;
	public Text _Level;
	public Text _Ranking;
	public Text _TotalWins;
	public Text _TotalStreaks;
	public Text _TotalCorrectAnswers;
	public Text _Points;
	public Text _Name;
	public Slider _RankSlider;
	public GameObject _HighScoreTemplate;
	public StarsTitle[] _StarsData;
	public Sprite _BronzeImage;
	public Sprite _GoldImage;
	public Sprite _SilverImage;
	public Sprite _BronzeGuruImage;
	public Sprite _GoldGuruImage;
	public Sprite _SilverGuruImage;
	public Image _LevelProgress;

	// Use this for initialization
	void Start () 
	{
		// A local profile must already be in ProfileManager; GetProfile(true) returns null
		// otherwise.
		UserProfile profile = ProfileManager.GetInstance().GetProfile(true);
		for(int i = 0; i < profile.mCategoryInfo.mCategoryData.Length; i++)
		{
			// Each clone is parented next to the template so it lands in the same layout.
			GameObject go = (GameObject)Instantiate(_HighScoreTemplate);
			go.SetActive(true);
			go.transform.SetParent(_HighScoreTemplate.transform.parent);
			// SetParent keeps world scale by default, so localScale is reset to match the layout.
			go.transform.localScale = Vector3.one;
			UIHighScores uiHighScore = go.GetComponent<UIHighScores>();
			uiHighScore.SetGameType(profile.mCategoryInfo.mCategoryData[i].mCategory);
			uiHighScore.SetGamesWon(profile.mCategoryInfo.mCategoryData[i].mTotalGamesWon);
			uiHighScore.SetGamesLost(profile.mCategoryInfo.mCategoryData[i].mTotalGamesLost);
			// Games played is derived, not stored: 7 won and 3 lost show 10.
			uiHighScore.SetGamesPlayed(profile.mCategoryInfo.mCategoryData[i].mTotalGamesWon 
			                           + profile.mCategoryInfo.mCategoryData[i].mTotalGamesLost);
		}
		SetBattleMasterSpecialCategory();
		SetProfilePic();
		SetLevel(profile.mProfileData.mGameLevel);
		SetRanking(profile.mProfileData.mRankData.mRank);
		SetTotalWins(profile.mProfileData.mWon);
		SetTotalCorrectAnswers(profile.mProfileData.mTotalCorrectAnswers);
		SetTotalPoints(profile.mProfileData.mTotalPoints);
		SetTotalStreaks(profile.mProfileData.mStreaks);
		SetName(profile.mProfileData.mUserName);
		SetRankSlider(profile.mProfileData.mRankData, profile.mProfileData.mTotalPoints);
		SetPlayerLevel(profile.mProfileData.mLevelData, profile.mProfileData.mTotalPoints);
		SetBadges();
	}

	void SetPlayerLevel(LevelData levelData, int totalScore)
	{
		// The fill is the fraction of the way through the level band: with min 100, max 300 and
		// 250 points, it is 150/200 = 0.75. The division is in float, so equal bounds give a
		// non-finite value instead of an exception.
		float fillAmount = (float)(totalScore - levelData.mMinLevelPoints)/
			(float)(levelData.mMaxLevelPoints - levelData.mMinLevelPoints);
		this._LevelProgress.fillAmount = fillAmount;
		this._LevelProgress.gameObject.GetComponent<LevelBarAnim>().InitializeAnim(0f);
	}

	void SetProfilePic()
	{
		_ProfilePic.sprite = ProfileManager.GetInstance().GetProfile(true).mUserImage;
	}

	void SetAchievementData()
	{
		for(int i = 0; i < _AchievementData.Length; i++)
		{
			//to remove space
			_AchievementData[i]._AchievementName = _AchievementData[i]._AchievementName.Replace(" ", "\n");
			//to replace _ with space
			_AchievementData[i]._AchievementName = _AchievementData[i]._AchievementName.Replace("_", " ");
			_AchievementData[i]._TextAchievementName.text = _AchievementData[i]._AchievementName;
		}
	}

	//Level, ranking, total wins, total streaks, total questions, points
	public void SetLevel(int level)
	{
		_Level.text = "Lv " + level.ToString();
	}
	public void SetRanking(string ranking)
	{
		_Ranking.text = ranking;
	}
	public void SetTotalWins(int totalWins)
	{
		_TotalWins.text = totalWins.ToString();
	}
	public void SetTotalStreaks(int totalStreaks)
	{
		_TotalStreaks.text = totalStreaks.ToString();
	}
	public void SetTotalCorrectAnswers(int totalCorrectAnswers)
	{
		_TotalCorrectAnswers.text = totalCorrectAnswers.ToString();
	}
	public void SetTotalPoints(int totalPoints)
	{
		_Points.text = "Points " + totalPoints.ToString();
	}
	public void SetName(string name)
	{
		_Name.text = name;
	}
	public void SetRankSlider(RankData rankData, int totalPoints)
	{
		// Slider clamps its value into the min–max range, so points outside the rank band show a
		// full or empty bar.
		_RankSlider.maxValue = rankData.mMaxPoints;
		_RankSlider.minValue = rankData.mMinPoints;
		_RankSlider.value = totalPoints;
	}

	public void OnClickBackButton()
	{
		AudioManager.pAudioManager.OnBtnClick();
		ScreenManager.Instance.LoadScreen("PfUIMainMenu");
		// The main menu is loaded before this screen is destroyed.
		Destroy(this.gameObject);
	}

	public void SetBadges()
	{
		// Badges are looked up by GlobalContext.mUserId, not from the local profile object.
		UserAchievements achievements = AchievementManager.GetInstance().GetUserAchievements(GlobalContext.mUserId);
		for(int i=0; i<_StarsData.Length; i++)
		{
			UserBadgeData badge = AchievementManager.GetInstance().GetUserBadgeData(achievements, _StarsData[i]._StarsTitle);
			// A case-insensitive match on "battle master" picks the guru sprite set instead of the
			// normal one.
			if(badge.mCategory.ToLower() != "Battle Master".ToLower())
			{
				// Badge 1 is gold, 2 is silver and 3 is bronze; any other value leaves the sprite
				// and text colour as they were.
				if(badge.mBadge == 1)
				{
					_StarsData[i]._StarsImage.sprite = _GoldImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
				if(badge.mBadge == 2)
				{
					_StarsData[i]._StarsImage.sprite = _SilverImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
				if(badge.mBadge == 3)
				{
					_StarsData[i]._StarsImage.sprite = _BronzeImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
			}
			else
			{
				if(badge.mBadge == 1)
				{
					_StarsData[i]._StarsImage.sprite = _GoldGuruImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
				if(badge.mBadge == 2)
				{
					_StarsData[i]._StarsImage.sprite = _SilverGuruImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
				if(badge.mBadge == 3)
				{
					_StarsData[i]._StarsImage.sprite = _BronzeGuruImage;
					_StarsData[i]._StarsTitleText.color = Color.white;
				}
			}
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickBackButton();
		}
	}

	/// <summary>
	/// Sums over all categories: rows of 4 won, 1 lost and 2 won, 3 lost give 6 won, 4 lost and 10
	/// played.
	/// </summary>
	void SetBattleMasterSpecialCategory()
	{
		UserProfile profile = ProfileManager.GetInstance().GetProfile(true);
		int totalWon =0;
		int totalLost =0;
		int totalPlayed = 0;		
		
		for(int i = 0; i < profile.mCategoryInfo.mCategoryData.Length; i++)
		{
			totalLost +=profile.mCategoryInfo.mCategoryData[i].mTotalGamesLost;
			totalWon +=profile.mCategoryInfo.mCategoryData[i].mTotalGamesWon;
		}
		
		totalPlayed = totalLost+totalWon;

		_BattleMasterCategory.SetGameType("BATTLE MASTER");
		_BattleMasterCategory.SetGamesWon(totalWon);
		_BattleMasterCategory.SetGamesLost(totalLost);
		_BattleMasterCategory.SetGamesPlayed(totalPlayed);
	}
}
