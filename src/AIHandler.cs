/*
 * Plays a simulated opponent: Start names the opponent "AI", registers it as a player and marks
 * the game for loading. After each NewQuestionLoaded call, Update waits a random 6–12 seconds,
 * then submits one random option from 1 to 4.
 */
using UnityEngine;

public class AIHandler : MonoBehaviour
{
	private static AIHandler mInstance;
	[HideInInspector]
	public UIGamePlay _UIGamePlay;
	private float mTimeToAnswer;
	private float mTime;
	/// <summary>
	/// Starts true so Update stays idle until the first question loads.
	/// </summary>
	private bool AnswerDone=true;

	public static AIHandler Instance
	{
		get 
		{
			return mInstance;
		}
	}

	private void Start()
	{
		mInstance = this;
		GlobalContext.opponentName = "AI";
		GlobalContext.opponentId = "AI";

		StartGame();

		AnalyticsHandler.Instance.LogScreen("AIGamePlay");
	}

	public void StartGame()
	{
		GlobalContext.IsOwner = true;

		AppWarpHandler.Instance.CreatePlayer(GlobalContext.opponentName);

		AppWarpHandler.Instance.OnLoadGame();
	}

	public void NewQuestionLoaded()
	{
		mTime = 0;
		AnswerDone = false;
		mTimeToAnswer = Random.Range(6.0f,12.0f);
	}

	private void Update()
	{
		if(!AnswerDone)
		{
			mTime += Time.deltaTime;

			if(mTime >= mTimeToAnswer)
			{
				// Set before answering so each question gets exactly one AI answer.
				AnswerDone = true;
				_UIGamePlay.OnOpponentOption(Random.Range(1,5),_UIGamePlay._OpponentTimer.pCurrentTime);
			}
		}
	}
}
