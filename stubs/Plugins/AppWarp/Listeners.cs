// Stand-in for the multiplayer service client's listener interfaces, holding the callbacks that
// AssemblyCSharp.Listener implements.
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener
{
	public interface ConnectionRequestListener
	{
		void onConnectDone (ConnectEvent eventObj);
		void onDisconnectDone (ConnectEvent eventObj);
		void onInitUDPDone (byte resultCode);
	}

	public interface LobbyRequestListener
	{
		void onSubscribeLobbyDone (LobbyEvent eventObj);
		void onUnSubscribeLobbyDone (LobbyEvent eventObj);
		void onJoinLobbyDone (LobbyEvent eventObj);
		void onLeaveLobbyDone (LobbyEvent eventObj);
		void onGetLiveLobbyInfoDone (LiveRoomInfoEvent eventObj);
	}

	public interface ZoneRequestListener
	{
		void onCreateRoomDone (RoomEvent eventObj);
		void onDeleteRoomDone (RoomEvent eventObj);
		void onGetAllRoomsDone (AllRoomsEvent eventObj);
		void onGetOnlineUsersDone (AllUsersEvent eventObj);
		void onGetLiveUserInfoDone (LiveUserInfoEvent eventObj);
		void onSetCustomUserDataDone (LiveUserInfoEvent eventObj);
		void onGetMatchedRoomsDone (MatchedRoomsEvent matchedRoomsEvent);
	}

	public interface RoomRequestListener
	{
		void onSubscribeRoomDone (RoomEvent eventObj);
		void onUnSubscribeRoomDone (RoomEvent eventObj);
		void onJoinRoomDone (RoomEvent eventObj);
		void onLeaveRoomDone (RoomEvent eventObj);
		void onGetLiveRoomInfoDone (LiveRoomInfoEvent eventObj);
		void onSetCustomRoomDataDone (LiveRoomInfoEvent eventObj);
		void onUpdatePropertyDone (LiveRoomInfoEvent lifeLiveRoomInfoEvent);
		void onLockPropertiesDone (byte result);
		void onUnlockPropertiesDone (byte result);
	}

	public interface ChatRequestListener
	{
		void onSendChatDone (byte result);
		void onSendPrivateChatDone (byte result);
	}

	public interface UpdateRequestListener
	{
		void onSendUpdateDone (byte result);
		void onSendPrivateUpdateDone (byte result);
	}

	/// <summary>
	/// The WarpClient here raises only onChatReceived, onUserJoinedRoom, onUserLeftRoom and
	/// onPrivateUpdateReceived of these, whereas AppWarp raises the others too, such as
	/// onRoomCreated, onUserPaused and onGameStarted, when the server reports those events.
	/// </summary>
	public interface NotifyListener
	{
		void onRoomCreated (RoomData eventObj);
		void onRoomDestroyed (RoomData eventObj);
		void onUserJoinedRoom (RoomData eventObj, string username);
		void onUserLeftRoom (RoomData eventObj, string username);
		void onUserJoinedLobby (LobbyData eventObj, string username);
		void onUserLeftLobby (LobbyData eventObj, string username);
		void onChatReceived (ChatEvent eventObj);
		void onPrivateChatReceived (string sender, string message);
		void onUpdatePeersReceived (UpdateEvent eventObj);
		void onPrivateUpdateReceived (string sender, byte[] update, bool fromUdp);
		void onUserChangeRoomProperty (RoomData roomData, string sender, Dictionary<string, object> properties, Dictionary<string, string> lockedPropertiesTable);
		void onUserPaused (string locid, bool isLobby, string username);
		void onUserResumed (string locid, bool isLobby, string username);
		void onMoveCompleted (MoveEvent moveEvent);
		void onGameStarted (string sender, string roomId, string nextTurn);
		void onGameStopped (string sender, string roomId);
		void onNextTurnRequest (string lastTurn);
	}

	public interface TurnBasedRoomListener
	{
		void onSendMoveDone (byte result);
		void onStartGameDone (byte result);
		void onStopGameDone (byte result);
		void onSetNextTurnDone (byte result);
		void onGetMoveHistoryDone (byte result, MoveEvent[] moves);
	}
}
