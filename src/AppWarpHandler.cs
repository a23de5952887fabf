using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System;

/// <summary>
/// Envelope that is serialized to XML for every message. mClassType holds Type.ToString() of the
/// sending class, which is the key format used in mValnorexMultiplayerClassHashMap.
/// </summary>
[Serializable()]
[XmlRoot("msg_data")]
public class MsgData
{
	/// <summary>
	/// Gets or sets the class type.
	/// Since, a game can be having various classes and each class can be listening to private messeages from appwarp, this field is used to identify the object of class which will be 
	/// used to decrypt the message sent from appwarp.
	/// </summary>
	/// <value>The class type.</value>
	[XmlElement("class_type")] 
	public string mClassType;

	/// <summary>
	/// Gets or sets the msg_data.
	/// 
	/// </summary>
	/// <value>The msg_data.</value>
	[XmlElement("msg_data")] 
	public string msgData;
	
	/// <summary>
	/// Gets or sets the message key.
	/// This is used if client needs to respond back to a particular message the key will be used to decide for which message the acknwoledgement is being sent.
	/// </summary>
	/// <value>The message key.</value>
	[XmlElement("msg_key")] 
	public string mMsgKey;	

	/// <summary>
	/// Gets or sets the message sender identifier.
	/// </summary>
	/// <value>The m sender I.</value>
	[XmlElement("msg_sender_id")] 
	public string mSenderID;	

	/// <summary>
	/// Gets or sets the message received identifier. i.e. the the user id of the receiver
	/// </summary>
	/// <value>The m received I.</value>
	[XmlElement("msg_receiver_id")] 
	public string mReceivedID;
	
	/// <summary>
	/// Gets or sets the type of the message.
	/// This is used to identofy if the message which is being sent is of type player specific message or any general (i.e. waiting for acknowldement from other player) machine message
	/// </summary>
	/// <value>The type.</value>
	[XmlElement("msg_type")] 
	public MsgType mType;
}
/// <summary>
/// Singleton that owns the WarpClient connection, the player list and message routing. Instance is
/// null until this Start has run.
/// </summary>
public class AppWarpHandler : MonoBehaviour {
	AssemblyCSharp.Listener listen ;
	public GameObject _ValnorexPlayerTemplate;
	public GameObject _ValnorexGameManager;
	public UIMatchMaking _MatchMaking;
	public StartUp _Login;
	private static AppWarpHandler mInstance;
	public GameObject _AIHandler;


	/// <summary>
	///the minimum number of players to start a game
	/// </summary>
	public int mMinPlayers = 2;

	/// <summary>
	/// Set in OnConnectDone. SendMessage reads it, so nothing can be sent before the connection is
	/// done.
	/// </summary>
	private ValnorexPlayer mLocalPlayer;

	/// <summary>
	/// The valnorex multiplayer class hash map.
	/// This hashmap stores the class type and its associated object
	/// This is used so that appwarp can be used to send messages via appwarp.
	/// Various classes can register themselves to appwarp by using this hashmap
	/// </summary>
	public Dictionary<string, IValnorexMultiplayer> mValnorexMultiplayerClassHashMap = new Dictionary<string, IValnorexMultiplayer>();
	
	private List<ValnorexPlayer> mValnorexPlayerList = new List<ValnorexPlayer>();

	[HideInInspector]
	public List<string> FriendsList = new List<string>();
	[HideInInspector]
	public List<string> mFBIdList = new List<string>();
	
	private bool mLoadGame= false;
	private GameObject mAIHandler;

	private bool mbBatting = false;
	
	public GameObject _UIGamePlay;
	public GameObject _UIGameOver;
	public GameObject _UISelectFriends;
	public GameObject _PlayWithFriends;

	public string _LoadSceneOnStartGame = "GamePlay";

	/// <summary>
	/// Counts every read of GetWarpClientWrapper, not real messages. Start alone adds 8 through
	/// listener registration.
	/// </summary>
	private int mTotalSentMsgs = 0;
	private int mTotalRecvdMsgs = 0;

	/// <summary>
	/// Seconds since the last connection-state check.
	/// </summary>
	public float mConnectionTimer=0;

	void Start()
	{
		Application.targetFrameRate = 60;

		// Must be set before the lines below, because they go through Instance.
		mInstance = this;
		
		listen = new AssemblyCSharp.Listener();
		// Must run before any GetInstance call made through GetWarpClientWrapper.
		com.shephertz.app42.gaming.multiplayer.client.WarpClient.initialize(GlobalContext.API_KEY,GlobalContext.SECRET_KEY);
		Instance.GetWarpClientWrapper.AddConnectionRequestListener(listen);
		Instance.GetWarpClientWrapper.AddRoomRequestListener(listen);
		Instance.GetWarpClientWrapper.AddZoneRequestListener(listen);
		Instance.GetWarpClientWrapper.AddLobbyRequestListener(listen);
		Instance.GetWarpClientWrapper.AddChatRequestListener(listen);
		Instance.GetWarpClientWrapper.AddUpdateRequestListener(listen);
		Instance.GetWarpClientWrapper.AddNotificationListener(listen);
		Instance.GetWarpClientWrapper.AddTurnBasedRoomRequestListener(listen);

		Instantiate(_ValnorexGameManager);
	}

	public static AppWarpHandler Instance
	{
		get 
		{
			return mInstance;
		}
	}

	/// <summary>
	/// Increments the received messages.
	/// This function is called from Listener.cs so that we can get the count of message received
	/// </summary>
	public void IncrementReceivedMessages()
	{
		mTotalRecvdMsgs++;
	}

	/// <summary>
	/// Gets the appwarp wrapper.
	/// increment total sent messages aswell
	/// </summary>
	/// <value>The get appwarp wrapper.</value>
	public com.shephertz.app42.gaming.multiplayer.client.WarpClient GetWarpClientWrapper{
		// Every property access counts here, including the connection-state polls in Update.
		get{
			mTotalSentMsgs++;
			return com.shephertz.app42.gaming.multiplayer.client.WarpClient.GetInstance();
		}	
	}

	#region public functions

	/// <summary>
	/// Registers the class.
	/// the class which needs to send messages over appwarp registers itself by calling this function
	/// Since its a hashmap, we cant register the same class object again
	/// </summary>
	/// <param name="valnorexMultiplayer">Valnorex multiplayer.</param>
	public void RegisterClass(IValnorexMultiplayer valnorexMultiplayer)
	{
		// Keyed by full type name, so only one object per class is kept. A later instance of the
		// same class is ignored and the first one stays.
		if(false == mValnorexMultiplayerClassHashMap.ContainsKey(valnorexMultiplayer.GetType().ToString()))
		{
			mValnorexMultiplayerClassHashMap.Add(valnorexMultiplayer.GetType().ToString(),valnorexMultiplayer);
		}
	}

	/// <summary>
	/// Uns the register class.
	/// class is removed from the hasmap
	/// </summary>
	/// <param name="valnorexMultiplayer">Valnorex multiplayer.</param>
	public void UnRegisterClass(IValnorexMultiplayer valnorexMultiplayer)
	{
		// Removes by type name, so calling this from a different instance of the same class still
		// removes the registered one.
		if(mValnorexMultiplayerClassHashMap.ContainsKey(valnorexMultiplayer.GetType().ToString()))
		{
			mValnorexMultiplayerClassHashMap.Remove(valnorexMultiplayer.GetType().ToString());
		}
	}

	public IValnorexMultiplayer GetMultiplayerClassObject(string classType)
	{
		// The indexer throws KeyNotFoundException if the class was never registered.
		return mValnorexMultiplayerClassHashMap[classType];
	}

	public IValnorexMultiplayer GetMultiplayerClassObject(Type type)
	{
		return mValnorexMultiplayerClassHashMap[type.ToString()];
	}

	#endregion

	#region AppWarp functions

	/// <summary>
	/// Connect to appwarp
	/// </summary>
	public void Connect()
	{
		ConnectToAppwarp();
	}

	public void ConnectToAppwarp()
	{
		//This function is used to connect to the appwarp server

		Instance.GetWarpClientWrapper.Connect (GlobalContext.localUsername);
	}
	
	public void OnConnectDone()
	{
		// Local Player register to game manager
		ValnorexPlayer localPlayer = CreatePlayer(GlobalContext.localUsername);
		// CreatePlayer returns the existing object when the id is already listed, so reconnecting
		// does not add a duplicate.
		localPlayer.pGameStatus = ValnorexMultiplayerGameStatus.IN_LOBBY;
		localPlayer.pIsLocal = true;
		mLocalPlayer = localPlayer;

		_PlayWithFriends.SetActive(true);

		if(_Login!=null)
			_Login.LoadMainMenu();

		// Keeps the client object alive across scene loads along with the player objects.
		DontDestroyOnLoad(GameObject.Find("WarpClient"));
	}

	public void OnConnectFailed ()
	{
		if(_Login!=null)
			_Login.GetComponent<StartUp>().OnConnectFailed();
	}

	public void GetConnectedFriends (List<string> fbIDList,List<string> friendList)
	{
		FriendsList = friendList;
		mFBIdList = fbIDList;

		Instance.GetWarpClientWrapper.GetOnlineUsers();
	}

	public void CheckAvailableFriends (string[] availableUsers)
	{
		List<string> OnlinefbIDList = new List<string> ();

		// FriendsList and mFBIdList are parallel lists, so mFBIdList needs at least as many
		// entries. Online users are matched as name_fbid, for example "Ann" and "123" give
		// "Ann_123".
		for(int i=0; i<FriendsList.Count; i++)
		{
			string friendName = FriendsList[i]+"_"+mFBIdList[i];

			string result = Array.Find(availableUsers, s => s.Equals(friendName));

			if(!string.IsNullOrEmpty(result))
			{
				OnlinefbIDList.Add(mFBIdList[i]);
			}
		}

		if(_UISelectFriends!=null)
			_UISelectFriends.GetComponent<UISelectFriends>().SetOnlineFriends(OnlinefbIDList);
	}

	public void Initialize()
	{
		mLoadGame = false;

		GlobalContext.GameStarted = false;
	}

	public void CreateRoom()
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		properties.Add("Category",PlayerPrefs.GetString("SelectedCategory"));

		// Room capacity is 2, matching mMinPlayers.
		Instance.GetWarpClientWrapper.CreateRoom (GlobalContext.GameRoomName,GlobalContext.localUsername,2,properties);
	}

	public void CreateFriendRoom (string owner, string opponent)
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		properties.Add("Category",PlayerPrefs.GetString("SelectedCategory"));
		properties.Add("Owner",owner);
		properties.Add("Opponent",opponent);

		Instance.GetWarpClientWrapper.CreateRoom (GlobalContext.GameRoomName,GlobalContext.localUsername,2,properties);
	}

	public void JoinRoom()
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		
		properties.Add("Category",PlayerPrefs.GetString("SelectedCategory"));

		// Matches only on Category. JoinFriendRoom adds Owner and Opponent so that only the
		// invited pair's room matches.
		Instance.GetWarpClientWrapper.JoinRoomWithProperties (properties);
	}

	public void JoinFriendRoom (string owner, string opponent)
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		
		properties.Add("Category",PlayerPrefs.GetString("SelectedCategory"));
		properties.Add("Owner",owner);
		properties.Add("Opponent",opponent);

		Instance.GetWarpClientWrapper.JoinRoomWithProperties (properties);
	}

	public void OnOpponentLeftRoom ()
	{
		if(_UIGamePlay!=null)
			_UIGamePlay.GetComponent<UIGamePlay>().OnOpponentLeftGame();

		if(_UIGameOver!=null)
			_UIGameOver.GetComponent<GameOver>().OnOpponentLeftGame();

		if(_MatchMaking!=null)
			_MatchMaking.GetComponent<UIMatchMaking>().OnOpponentLeftGame();
	}
	
	public void LeaveRoom()
	{
		Instance.GetWarpClientWrapper.LeaveRoom (GlobalContext.MyRoom);
	}
	
	public void SubscribeRoom(string strRoomId)
	{	
		Instance.GetWarpClientWrapper.SubscribeRoom(strRoomId); 
	}

	public void UnsubscribeRoom()
	{
		Instance.GetWarpClientWrapper.UnsubscribeRoom (GlobalContext.MyRoom);
	}

	public void SubscribeLobby()
	{
		Instance.GetWarpClientWrapper.SubscribeLobby ();
	}
	
	public void UnSubscribeLobby()
	{
		GlobalContext.GameStarted= false;
		Instance.GetWarpClientWrapper.UnsubscribeLobby ();
	}

	public void JoinLobby()
	{
		Instance.GetWarpClientWrapper.JoinLobby ();
	}

	public void GetAllRooms()
	{
		Instance.GetWarpClientWrapper.GetAllRooms ();
	}

	public void AvailableRooms(string[] RoomIds)
	{
		if(RoomIds != null)
			for (int i=0;i<RoomIds.Length;i++)
			{
				// One live-info request per room id. A null array sends none.
				Instance.GetWarpClientWrapper.GetLiveRoomInfo(RoomIds[i]);
			}	
	}

	public void PropertiesOfAvailableRoom(com.shephertz.app42.gaming.multiplayer.client.events.LiveRoomInfoEvent roomInfo)
	{

	}
	
	//call this when lobby chat is received
	public void OnLobbyChatReceived(string strMsg, string userName)
	{
	}		
	
	//call this to send global chat
	public void SendChat(string strMsg)
	{
		Instance.GetWarpClientWrapper.SendChat(strMsg); 
	}

	public void DeleteRoom()
	{
		Instance.GetWarpClientWrapper.DeleteRoom (GlobalContext.MyRoom);
	}

	void OnDestroy()
	{
		// Uses GlobalContext.MyRoom as it stands, whether or not a room was joined.
		Instance.GetWarpClientWrapper.LeaveRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.DeleteRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.LeaveLobby();
		Instance.GetWarpClientWrapper.Disconnect();
	}

	void OnApplicationQuit()
	{
		Instance.GetWarpClientWrapper.LeaveRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.DeleteRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.LeaveLobby();
		Instance.GetWarpClientWrapper.Disconnect();
	}

	public void DisconnectFromAppwarp (bool disconnect = true)
	{
		Instance.GetWarpClientWrapper.LeaveRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.DeleteRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.LeaveLobby();
		Instance.GetWarpClientWrapper.UnsubscribeLobby();
		// Passing false leaves the room and lobby but keeps the connection open.
		if(disconnect)
		{
			Instance.GetWarpClientWrapper.Disconnect();
		}
	}

	public void LeaveGameFromAppwarp()
	{
		Instance.GetWarpClientWrapper.LeaveRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.DeleteRoom(GlobalContext.MyRoom);
		Instance.GetWarpClientWrapper.LeaveLobby();
		Instance.GetWarpClientWrapper.UnsubscribeLobby();
	}

	public void OnLoadGame()
	{
		mLoadGame = true;
	}

    public void LoadAIHandler()
    {
		mAIHandler = (GameObject)Instantiate(_AIHandler);
    }

    public void UnloadAIHandler()
    {
        if (mAIHandler != null)
            Destroy(mAIHandler);
    }

	public void StartGame()
	{
		// Runs once per match. Initialize and UnSubscribeLobby clear GameStarted so the next match
		// can start.
		if(!GlobalContext.GameStarted)
		{
			for (int i =0; i<mValnorexPlayerList.Count; i++) {
				mValnorexPlayerList[i].pGameStatus = ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER;
			}

			//send player profile to the opponent
			_MatchMaking.SendPlayerProfile ();

			GlobalContext.GameStarted = true;
		}
	}

	#endregion

	#region Message Handling

	/// <summary>
	/// Sends the message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="key">Key.</param>
	public void SendMessage(string receiver, string message,string key, MsgType msgType,Type type)
	{
		MsgData objMsgData = new MsgData();
		objMsgData.msgData = message;
		objMsgData.mType = msgType;
		objMsgData.mSenderID = mLocalPlayer.pUserID;
		objMsgData.mReceivedID = receiver;
		objMsgData.mMsgKey = key;
		objMsgData.mClassType = type.ToString();

		// Messages to the local player or to "AI" skip the network and go through the same
		// deserialize-and-route path locally. Here the receiver id is passed as the sender.
		if(mLocalPlayer.pUserID == receiver)
		{
			OnPrivateUpdateReceived(receiver ,  SerializeObject<MsgData>(objMsgData), false);
		}
        else if (receiver == "AI")
        {
            OnPrivateUpdateReceived(receiver, SerializeObject<MsgData>(objMsgData), false);
        }
		else
		{
			Instance.GetWarpClientWrapper.sendPrivateUpdate (receiver, SerializeObject<MsgData>(objMsgData));
		}
	}

	public void SendMessage(string message,string key, MsgType msgType,Type type)
	{
		// Broadcasts to every listed player, including the local one, who receives the message
		// through the local path.
		for (int i =0; i<mValnorexPlayerList.Count;i++)
		{
			SendMessage(mValnorexPlayerList[i].pUserID,message,key, msgType, type);
		}
	}

	/// <summary>
	/// Ons the send update done.
	/// this is not used
	/// </summary>
	/// <param name="result">Result.</param>
	public void onSendUpdateDone (byte result)
	{
	}

	public void Update()
	{
		//start the game once the required number of players have joined
		if(mLoadGame && mValnorexPlayerList.Count==mMinPlayers)
		{
			StartGame();
			mLoadGame = false;
		}

		// Debug key that works in the editor only.
		if(Application.isEditor)
		{
			if(Input.GetKeyDown(KeyCode.D))
			{
				PrintAppwarpMessagesCount();
			}
		}

		//check the connection state every 5s
		if(mConnectionTimer >= 5)
		{
			mConnectionTimer = 0;
			
			if(GetWarpClientWrapper.GetConnectionState() == com.shephertz.app42.gaming.multiplayer.client.ConnectionState.CONNECTED)
			{
			}
			
			if(GetWarpClientWrapper.GetConnectionState() ==  com.shephertz.app42.gaming.multiplayer.client.ConnectionState.DISCONNECTING)
			{
			}
			
			if(GetWarpClientWrapper.GetConnectionState() ==  com.shephertz.app42.gaming.multiplayer.client.ConnectionState.DISCONNECTED)
			{
			}
			
			if(GetWarpClientWrapper.GetConnectionState() == com.shephertz.app42.gaming.multiplayer.client.ConnectionState.RECOVERING)
			{
			}
		}

		mConnectionTimer += Time.deltaTime;
	}

	public void PrintAppwarpMessagesCount()
	{
	}

	/// <summary>
	/// Ons the private update received. Implemented from listener.cs
	/// This is from where the control comes when a message is recieved from appwarp
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="update">Update.</param>
	/// <param name="fromUdp">If set to <c>true</c> from UDP</param>
	public void OnPrivateUpdateReceived(string sender, byte[] update, bool fromUdp)
	{ 
		//check the message type
		//if message is for player specific data, then send it to player object
		//else send it to game manager
		MsgData msgData = DeserializeObject<MsgData>(update);
		
		if(msgData.mType == MsgType.PLAYER_MSG)
		{
			// PLAYER_MSG goes to the ValnorexPlayer whose id equals sender; one from a sender no
			// longer in mValnorexPlayerList is dropped.
			ValnorexPlayer player = GetPlayer(sender);
			if(player != null)
			{
				player.OnRecieveMessage(sender,msgData);
			}
		}
		else
		{
			ValnorexNetworkGameManager.pInstance.OnRecieveMessage(sender,msgData);
		}
	}
	#endregion

	public void DestroyAppWarp()
	{
		Destroy(gameObject);
	}

	#region Serilization Code
	public static byte[] SerializeObject<T>(T serializableObject)
	{
		using(MemoryStream memoryStream = new MemoryStream())
		{
			// A new serializer is built on each call. T must be XML-serializable with a public
			// parameterless constructor.
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			serializer.Serialize(memoryStream, serializableObject);
		
			return memoryStream.ToArray();
		}
	}
	
	public static T DeserializeObject<T>(byte[] serilizedBytes)
	{
		System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
		
		using (MemoryStream memoryStream = new MemoryStream(serilizedBytes))
		{
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(memoryStream);
			// Only significant whitespace is kept, and with a null XmlResolver no external
			// resources are fetched while parsing.
			reader.WhitespaceHandling = System.Xml.WhitespaceHandling.Significant;
			reader.Normalization = true;
			reader.XmlResolver = null;
			return (T)serializer.Deserialize(reader);
		}
	}

	#endregion
	#region ValnorexPlayer Management Code

	/// <summary>
	/// Creates the player.
	/// The current player is local player
	/// Default is not local
	/// </summary>
	/// <param name="userID">User I.</param>
	public ValnorexPlayer CreatePlayer(string userID)
	{
		ValnorexPlayer valnorex_player = GetPlayer(userID);
		if(valnorex_player == null)
		{
			// Player objects survive scene loads and are destroyed only by RemoveOpponent or
			// RemovePlayers.
			GameObject player_object = (GameObject)Instantiate(_ValnorexPlayerTemplate);
			DontDestroyOnLoad(player_object);
			valnorex_player = player_object.GetComponent<ValnorexPlayer>();
			valnorex_player.pUserID = userID;
			mValnorexPlayerList.Add(valnorex_player);
		}

		return valnorex_player;
	}

	public void RemoveOpponent ()
	{
		for (int i =0; i < mValnorexPlayerList.Count; i++)
		{
			// Matches on GlobalContext.opponentName, which is "AI" in computer games.
			if(mValnorexPlayerList[i].pUserID == GlobalContext.opponentName)
			{
				GameObject player_object = mValnorexPlayerList[i].gameObject;
				mValnorexPlayerList.RemoveAt(i);
				Destroy(player_object);
			}
		}
	}

	/// <summary>
	/// Removes the players.
	/// destroy the valnorex player objects
	/// </summary>
	public void RemovePlayers()
	{
		for (int i =0; i < mValnorexPlayerList.Count; i++)
		{
			GameObject player_object = mValnorexPlayerList[i].gameObject;
			Destroy(player_object);
		}

		// Destroy takes effect at the end of the frame, but the list is emptied at once, so
		// GetPlayer stops finding these players immediately.
		mValnorexPlayerList.Clear();
	}

	/// <summary>
	/// Gets the player.
	/// </summary>
	/// <returns>The player.</returns>
	/// <param name="username">Username.</param>
	public ValnorexPlayer GetPlayer(string username)
	{
		// Returns the first match by exact string comparison, or null if there is none.
		for (int i =0; i < mValnorexPlayerList.Count; i++)
		{
			if(mValnorexPlayerList[i].pUserID == username)
			{
				return mValnorexPlayerList[i];
			}
		}
		
		return null;
	}
	#endregion
}
