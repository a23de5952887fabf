/*
 * Runs the friend-invite handshake on top of AppWarpHandler messaging. Outgoing requests are
 * string messages keyed "PlayWithFriend", and OnRecieveMessage dispatches incoming ones by their
 * first comma-separated token. A single currentStatus value gates each step: an invite is sent or
 * shown only from eNone, and Accept or Reject replies count only while eInviteSent. Dialog buttons
 * call OnAccept and OnRejectBtnCliked back by name on this gameObject, and Update expires a
 * pending invite after mInviteWaitTime seconds. After an Accept the inviter sets IsCreateRoom so
 * PlayerSubscribed creates the room, while a side that receives "Join" joins the sender's room.
 */
using UnityEngine;
using System;

public class PlayWithFriendsHandler : MonoBehaviour, IValnorexMultiplayer 
{
	/// <summary>
	/// True only on the inviting side after the friend accepts; PlayerSubscribed reads it to decide
	/// whether this client creates the friend room.
	/// </summary>
	private bool IsCreateRoom = false;
	/// <summary>
	/// Assigned in Start rather than Awake, so Instance stays null until this component's Start has
	/// run.
	/// </summary>
	private static PlayWithFriendsHandler mInstance;
	private GameStatus currentStatus;
	public GameObject _LoadingPlayWithFriends;
	private GameObject mLoadingPlayWithFriends;
	private string mReceivedCategory;
	private int mReceivedCategoryNo;
	/// <summary>
	/// Peer of the current exchange; replies and room calls go to it, and each taken Invite,
	/// Accept, Reject or Join overwrites it.
	/// </summary>
	private string SenderName = "null";
	/// <summary>
	/// Seconds before Update expires a pending invite, on the sending side and on the receiving
	/// side alike.
	/// </summary>
	private float mInviteWaitTime = 20f;
	private float mInviteTimer;
	/// <summary>
	/// Arms the timer in Update; set when an invite is sent or shown, cleared when it is answered.
	/// </summary>
	private bool mInvited;
	private GameObject InvitePopUp;

	void Awake()
	{
		// Paired with UnRegisterClass in OnDestroy.
		AppWarpHandler.Instance.RegisterClass(this);
		SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(), "GameStatus", MsgType.PLAYER_MSG, this.GetType());
	}

	public static PlayWithFriendsHandler Instance
	{
		get
		{
			return mInstance;
		}
	}

	// Use this for initialization
	void Start () 
	{
		mInstance = this;
		SendMessage(ValnorexMultiplayerGameStatus.READY_TO_PLAY.ToString(), "GameStatus", MsgType.PLAYER_MSG, this.GetType());
		Initialize();
	}
	
	//For Invitation
	//1)Invite sent
	//2)Invite received
	//3)Start Game or inform reject message
	public void SetCurrentStatus(GameStatus status)
	{
		currentStatus = status;
	}
	public void Initialize()
	{
		mInvited = false;
		// eNone is the only status in which Invite sends and an incoming invite is shown.
		currentStatus = GameStatus.eNone;	
		IsCreateRoom = false;
	}
	//SEND MESSAGE FUNCTIONS
	//1)Invite  2) accept, 3) Reject
	public void SendMessage(string data, string key, MsgType msgType, Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(data, key, msgType, type);
	}
	
	public void SendMessage(string receiver, string data, string key, MsgType msgType, Type type)
	{
		ValnorexNetworkGameManager.pInstance.SendMessage(receiver, data, key, msgType, type);
	}
	
	public void OnRecieveMessage(string sender, MsgData msgData)
	{
		// Messages under any other key are ignored.
		if(msgData.mMsgKey == "PlayWithFriend")
		{
			string[] data = msgData.msgData.Split(new char[]{','});
			if(data[0] == "Invite")
			{
				// An invite is only shown while idle; in every other status the else branch
				// refuses it.
				if(currentStatus == GameStatus.eNone)
				{
					currentStatus = GameStatus.eInviteReceived;
					SenderName = sender;
					mReceivedCategory = data[1];
					mReceivedCategoryNo = int.Parse(data[2]);
					// data[3] is the inviter's display name; the dialog's Accept and Reject
					// buttons name OnAccept and OnRejectBtnCliked, invoked on this gameObject.
					string name = data[3];

					//create dilog to accept or reject
					InvitePopUp = DialogBox.Show(name + " is inviting you to play the game of " + mReceivedCategory + ".", new object[] { 
					 "Accept",
					 "OnAccept", "Reject", 
					 "OnRejectBtnCliked", this.gameObject });
					mInvited = true;
					// Restarting the timer here means the receiver also auto-rejects if no button
					// is pressed within mInviteWaitTime.
					mInviteTimer = 0f;
				}
				else
				{
					//automatically reject player request if current satus is not eNone 
					//this could be if user received request from second user while playing game oe so..
					OnReject(sender);
				}
			}
			else if(data[0] == "Accept")
			{
				// An Accept arriving after this side timed out or gave up gets
				// "NotAvailableAnymore", so the other side backs out to the menu.
				if(currentStatus == GameStatus.eInviteSent)
				{
					//Now go to Game
					mInvited = false;
					currentStatus = GameStatus.eOpponentAcceptedInvite;
					SenderName = sender;
					IsCreateRoom = true;
					// Marks the session as a friend match; OnOpponentNotAvailable sets it back to
					// 0.
					PlayerPrefs.SetInt("PlayWithFriend", 1);
					GlobalContext.IsRematch = false;
				  	GameObject go = ScreenManager.Instance.LoadScreen("PfUIMatchMaking");
					AppWarpHandler.Instance._MatchMaking = go.GetComponent<UIMatchMaking>();

					RemoveLoading();
					// The friend list screen is closed because the match making screen replaces
					// it.
					UISelectFriends objFriendsList = GameObject.FindObjectOfType<UISelectFriends>();
					Destroy(objFriendsList.gameObject);

				}
				else
				{
					SendMessage(sender, "NotAvailableAnymore", "PlayWithFriend", MsgType.STRING, this.GetType());
				}
			}
			else if(data[0] == "Reject")
			{
				// A Reject arriving in any other status is ignored.
				if(currentStatus == GameStatus.eInviteSent)
				{
					mInvited = false;
					RemoveLoading();
					DialogBox.Show("Opponent has rejected your request.", new object[] { "Ok", string.Empty, this.gameObject });
					currentStatus = GameStatus.eNone;
					SenderName = sender;
				}
			}
			else if(data[0] == "Join")
			{
				currentStatus = GameStatus.eJoinedGame;
				SenderName = sender;
				IsCreateRoom = false;
				AppWarpHandler.Instance.JoinFriendRoom(SenderName, GlobalContext.localUsername);
			}
			else if(data[0] == "NotAvailableAnymore")
			{
				// The OK button calls OnOpponentNotAvailable.
				DialogBox.Show("Opponent is not available anymore.", new object[] { "OK", "OnOpponentNotAvailable", this.gameObject });
			}
		}
	}

	public void OnOpponentNotAvailable()
	{
		// Backs out to the main menu, resets status and the PlayerPrefs flag, and removes the
		// match making screen if one was registered.
		ScreenManager.Instance.LoadScreen("PfUIMainMenu");
		currentStatus = GameStatus.eNone;
		PlayerPrefs.SetInt("PlayWithFriend", 0);
		if(AppWarpHandler.Instance._MatchMaking != null)
		{
			Destroy(AppWarpHandler.Instance._MatchMaking.gameObject);
		}
	}

	public void PlayerSubscribed()
	{
		// Only the inviter creates the room; the other side reaches it through the "Join" message
		// path.
		if(IsCreateRoom)
		{
			AppWarpHandler.Instance.CreateFriendRoom(GlobalContext.localUsername, SenderName);
		}
	}

	//method to invite another user
	public void Invite(string appWarpUserName, string localFbName, string receiverfbName)
	{
		// The loading overlay shows only while an invite is out; a refused request gets a dialog.
		if(currentStatus == GameStatus.eNone)
		{
			SetLoading("Invite Sent To " + receiverfbName + "\n Waiting for reply!");
			currentStatus = GameStatus.eInviteSent;
			// Example: with SelectedCategory "Sports", CategoryNo 3 and localFbName "P1", the
			// payload is "Invite,Sports,3,P1", which the receiver splits into four fields.
			SendMessage(appWarpUserName, ("Invite," + PlayerPrefs.GetString("SelectedCategory") 
			                             + "," + PlayerPrefs.GetInt("CategoryNo")+ "," + 
			                             localFbName), "PlayWithFriend", MsgType.STRING, this.GetType());
			mInvited = true;
			mInviteTimer = 0f;
		}
		else if(currentStatus == GameStatus.eInviteSent)
		{
			DialogBox.Show("You have already sent a request waiting for the reply!", new object[] { "Ok", string.Empty, this.gameObject });
		}
	    else if(currentStatus == GameStatus.eAcceptedInvite)
		{
			DialogBox.Show("You have already accepted a request waiting to join Game", new object[] { "Ok", string.Empty, this.gameObject });
		}
	}

	public void JoinFriendRoom()
	{
		currentStatus = GameStatus.eJoinedGame;
		// The peer, on receiving "Join", sets eJoinedGame and calls AppWarpHandler.JoinFriendRoom
		// with this client's name.
		SendMessage(SenderName, "Join", "PlayWithFriend", MsgType.STRING, this.GetType());
	}

	/// <summary>
	/// The received category and number are copied into PlayerPrefs so the match uses the inviter's
	/// choice; the match making screen is set up before "Accept" goes out.
	/// </summary>
	void OnAccept()
	{
		mInvited = false;
		mInviteTimer = 0f;
		currentStatus = GameStatus.eAcceptedInvite;
		PlayerPrefs.SetInt("PlayWithFriend", 1);
		PlayerPrefs.SetString("SelectedCategory", mReceivedCategory);
		PlayerPrefs.SetInt("CategoryNo", mReceivedCategoryNo);
		GlobalContext.IsRematch = false;
		GameObject go = ScreenManager.Instance.LoadScreen("PfUIMatchMaking");
		AppWarpHandler.Instance._MatchMaking = go.GetComponent<UIMatchMaking>();
		
		SendMessage(SenderName, "Accept", "PlayWithFriend", MsgType.STRING, this.GetType());

		UISelectFriends objFriendsList = GameObject.FindObjectOfType<UISelectFriends>();
		if(objFriendsList != null)
		{
			Destroy(objFriendsList.gameObject);
		}
	}

	/// <summary>
	/// Sends only; it leaves local status to the caller, so the busy auto-reject path keeps the
	/// current status.
	/// </summary>
	void OnReject(string senderName)
	{
		SendMessage(senderName, "Reject", "PlayWithFriend", MsgType.STRING, this.GetType());
	}
	
	void OnRejectBtnCliked()
	{
		mInvited = false;
		mInviteTimer = 0f;
		currentStatus = GameStatus.eNone;
		OnReject(SenderName);
	}

	void OnDestroy()
	{	
		AppWarpHandler.Instance.UnRegisterClass(this);
	}

	void SetLoading(string msg)
	{
		// Removing first keeps at most one overlay alive.
		RemoveLoading();
		mLoadingPlayWithFriends = (GameObject) Instantiate(_LoadingPlayWithFriends);
		mLoadingPlayWithFriends.GetComponent<LoadingWait>().SetText(msg);
	}

	void RemoveLoading()
	{
		Destroy(mLoadingPlayWithFriends);
	}

	void Update()
	{
		if(mInvited)
		{
			mInviteTimer += Time.deltaTime;
			// At a frame time of 0.016 s, the 20-second limit is reached after about 1250 frames.
			if(mInviteTimer >= mInviteWaitTime)
			{
				mInviteTimer = 0f;
				//invite request timer is expired
				if(currentStatus == GameStatus.eInviteSent)
				{
					mInvited = false;
					RemoveLoading();
					DialogBox.Show("Opponent has rejected your request.", new object[] { "Ok", string.Empty, this.gameObject });
					currentStatus = GameStatus.eNone;
				}
				else if(currentStatus == GameStatus.eInviteReceived)
				{
					if(InvitePopUp != null)
					{
						Destroy(InvitePopUp);
					}
					OnReject(SenderName);
					currentStatus = GameStatus.eNone;
				}
			}
		}
	}
}
