/*
 * Runs the pre-game handshake of a two-player quiz match over AppWarpHandler and
 * ValnorexNetworkGameManager messaging. The side that calls GetQuestionsIds seeds
 * UnityEngine.Random, sends that seed, fetches a question-ID list from a web service, then loads
 * the question bodies and sends the IDs on. The other side rebuilds the same list in
 * UpdateQuestionFromOpponent and fetches the same questions. Each side counts its own successful
 * load and the peer's "QuestionsLoaded" message, and on the second event opens the gameplay screen
 * and destroys itself. The XML classes at the end map a score response.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QAGameManager : MonoBehaviour, IValnorexMultiplayer
{
	/// <summary>
	/// Filled either by deserializing the web-service reply or by parsing the opponent's
	/// comma-separated list, and then passed to WebServiceGetQuestionsFromID.
	/// </summary>
	private QuestionIDS mQuestionIDs;
	private QuestionAndAnswers mAllQuestionAndAnswers;

	/// <summary>
	/// Target object for the Unity SendMessage made in LoadGamePlay, using mMessageString as the
	/// method name; it is also handed to the connection-lost dialog.
	/// </summary>
	[HideInInspector]
	public GameObject mMessageObject;
	[HideInInspector]
	public string mMessageString;

	/// <summary>
	/// Counts readiness events: one for the local load and one for the peer's report. The == 2
	/// tests load gameplay only when the second event arrives, not on any later one.
	/// </summary>
	private int mQuestionLoadedCount;

	/// <summary>
	/// Set in Start, not Awake, so pGameManager points at this instance only from Start onward.
	/// </summary>
	private static QAGameManager mGameManager;

	public static QAGameManager pGameManager
	{
		get
		{
			return mGameManager;
		}
	}
	#region Unity Functions
	void Awake()
	{
		// Registration routes incoming messages to OnRecieveMessage, and OnDestroy removes it.
		AppWarpHandler.Instance.RegisterClass(this);

		SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(),
			"GameStatus", MsgType.PLAYER_MSG,this.GetType());
	}
	// Use this for initialization
	void Start()
	{
		mGameManager = this;

		SendMessage(ValnorexMultiplayerGameStatus.READY_TO_PLAY.ToString(),
			"GameStatus", MsgType.PLAYER_MSG,this.GetType());
	}

	// Update is called once per frame
	void Update()
	{

	}
	#endregion

	#region Public Functions
	public QuestionAndAnswers pAllQuestionAndAnswers
	{
		get
		{
			return mAllQuestionAndAnswers;
		}
	}

	

	public void GetQuestionsIds()
	{
		// The integer overload of Random.Range excludes its maximum, so the seed falls between 1
		// and 999. The receiver passes the same value to Random.InitState, so both sides start
		// their Random sequence from the same state.
		int randomSeed = Random.Range(1, 1000);
		Random.InitState(randomSeed);
		SendMessage(GlobalContext.opponentName, randomSeed.ToString(), "RandomSeed", MsgType.INTEGER,this.GetType());
		UserProfile userProfile = ProfileManager.GetInstance().GetProfile(false);
		WebServiceGetQuestionIDs ws = new WebServiceGetQuestionIDs();

		// The category is upper-cased before the comparison, so any casing of "mixed bag" sends
		// null instead of a category name.
		if(PlayerPrefs.GetString( "SelectedCategory" ).ToUpper() == "MIXED BAG")
		{
			ws.GetQuestions(WsWebServiceType.WS_GET_QUESTION_IDS, null, userProfile.mProfileData.mGameLevel.ToString(), WebServiceGetQuestionIDsCallback);
		}
		else
		{
            ws.GetQuestions(WsWebServiceType.WS_GET_QUESTION_IDS, PlayerPrefs.GetString("SelectedCategory"), userProfile.mProfileData.mGameLevel.ToString(), WebServiceGetQuestionIDsCallback);
		}



		// The request starts only when this coroutine runs, and the callback fires later from it.
		StartCoroutine(ws.DoGet());
	}

	public void WebServiceGetQuestionIDsCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
	{

		if (successType == WsWebServiceSuccessType.WS_SUCCESS)
		{
			if (type == WsWebServiceType.WS_GET_QUESTION_IDS)
			{
				// GetQuestions must run first because it replaces mQuestionIDs, which the loop
				// below reads.
				GetQuestions(data);
				string qIds = string.Empty;
				for(int i = 0; i < mQuestionIDs.mQuestionsData.mQuestionID.Length; i++)
				{
					qIds += mQuestionIDs.mQuestionsData.mQuestionID[i].mID + ",";
				}
				// For example, IDs 4, 9 and 12 build "4,9,12,", and the trim gives "4,9,12", the
				// format that UpdateQuestionFromOpponent splits.
				qIds = qIds.TrimEnd(',');
				SendMessage(GlobalContext.opponentName, qIds,"QuestionIds", MsgType.STRING,this.GetType());
			}
		}
		else
		{
			// A failed fetch ends matchmaking as a lost connection does.
			DialogBox.Show("Internet Connection Lost! Try Again Later.", new object[] { "Ok", "ConnectionLostOk", mMessageObject });
		}
	}

	public void GetQuestions(string data)
	{
		mQuestionIDs = ValnorexUtility.DesrializeXML<QuestionIDS>(data);
		WebServiceGetQuestionsFromID ws = new WebServiceGetQuestionsFromID();
		ws.GetQuestions(WsWebServiceType.WS_GET_QUESTIONS_FROM_IDS,mQuestionIDs, WebServiceGetQuestionsFromIDsCallback);
		StartCoroutine(ws.DoGet());
	}

	public void UpdateQuestionFromOpponent(string data)
	{
		// Builds the same structure the web service returns, so both sides send an identical
		// questions request. int.Parse throws on any entry that is not an integer.
		mQuestionIDs = new QuestionIDS();
		string[] qIDs = data.Split(',');
		mQuestionIDs.mCount = qIDs.Length;
		mQuestionIDs.mQuestionsData = new QuestionIDData();
		mQuestionIDs.mQuestionsData.mQuestionID = new QuestionID[mQuestionIDs.mCount];
		for (int i = 0; i < mQuestionIDs.mCount; i++ )
		{
			mQuestionIDs.mQuestionsData.mQuestionID[i] = new QuestionID();
			mQuestionIDs.mQuestionsData.mQuestionID[i].mID = int.Parse( qIDs[i] );
		}

		WebServiceGetQuestionsFromID ws = new WebServiceGetQuestionsFromID();
		ws.GetQuestions(WsWebServiceType.WS_GET_QUESTIONS_FROM_IDS, mQuestionIDs, WebServiceGetQuestionsFromIDsCallback);
		StartCoroutine(ws.DoGet());
	}
	public void WebServiceGetQuestionsFromIDsCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
	{
		
		if (successType == WsWebServiceSuccessType.WS_SUCCESS)
		{
			mAllQuestionAndAnswers = ValnorexUtility.DesrializeXML<QuestionAndAnswers>(data);

			// Tells the opponent this side is ready, where the message counts toward its total,
			// before counting this side's own readiness.
			SendMessage(GlobalContext.opponentName, true.ToString(), "QuestionsLoaded", MsgType.BOOL, this.GetType());
			
			mQuestionLoadedCount++;
			if (mQuestionLoadedCount == 2)
			{
				LoadGamePlay();
			}
		}
		else
		{
			DialogBox.Show("Internet Connection Lost! Try Again Later.", new object[] { "Ok", "ConnectionLostOk", mMessageObject });
		}
	}
	#endregion

	public void SendMessage(string data, string key, MsgType msgType, System.Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(data, key, msgType, type);
	}

	public void SendMessage(string receiver, string data, string key, MsgType msgType, System.Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(receiver, data, key, msgType, type);
	}

	public void OnRecieveMessage(string sender, MsgData msgData)
	{
		// From an "AI" sender only "QuestionsLoaded" is acted on, and ID and seed messages are
		// ignored.
		if (msgData.mReceivedID == "AI")
		{
			if (msgData.mMsgKey == "QuestionsLoaded")
			{
				mQuestionLoadedCount++;
				if (mQuestionLoadedCount == 2)
				{
					LoadGamePlay();
				}
			}
			else
			{

			}
		}
		else
		{
			if (msgData.mMsgKey == "QuestionsLoaded")
			{
				mQuestionLoadedCount++;
				if (mQuestionLoadedCount == 2)
				{
					LoadGamePlay();
				}
			}
			else if (msgData.mMsgKey == "QuestionIds")
			{
				UpdateQuestionFromOpponent(msgData.msgData);
			}
			else if (msgData.mMsgKey == "RandomSeed")
			{
				int randomSeed = ValnorexUtility.GetInteger(msgData);
				Random.InitState(randomSeed);
			}
			
		}

	}

	void LoadGamePlay()
	{
		// With DontRequireReceiver, nothing fails if mMessageObject has no method named
		// mMessageString. The Destroy that follows triggers OnDestroy, which unregisters this
		// instance.
		AppWarpHandler.Instance._UIGamePlay = ScreenManager.Instance.LoadScreen("PfUIGameplay");
		mMessageObject.SendMessage(mMessageString, SendMessageOptions.DontRequireReceiver);

		Destroy(gameObject);
	}
	void OnDestroy()
	{
		AppWarpHandler.Instance.UnRegisterClass(this);
	}

}

/// <summary>
/// Maps the &lt;Data&gt; element of a score reply, where the change flags are integers.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName = "Data")]
public class ScoreData
{
	[System.Xml.Serialization.XmlElementAttribute(ElementName = "is_level_changed")]
	public int Is_level_changed { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "is_rank_changed")]
	public int Is_rank_changed { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "is_badge_changed")]
	public int Is_badge_changed { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "badge_title")]
	public string Badge_title { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "badge")]
	public int Badge { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "level")]
	public int Level { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "rank")]
	public string Rank { get; set; }
	[System.Xml.Serialization.XmlElementAttribute(ElementName = "current_streaks")]
	public string Current_Streaks { get; set; }
}


/// <summary>
/// Root &lt;Response&gt; element holding the status string and the nested Data.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName = "Response")]
public class ScoreResult
{
	[System.Xml.Serialization.XmlElementAttribute(ElementName = "status")]
	public string Status { get; set; }

	[System.Xml.Serialization.XmlElementAttribute(ElementName = "Data")]
	public ScoreData Data { get; set; }

}
