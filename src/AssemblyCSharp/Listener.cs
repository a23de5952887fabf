/*
 * Receives AppWarp multiplayer client callbacks and forwards them to the AppWarpHandler and
 * PlayWithFriendsHandler singletons. Every callback first bumps the handler's received-message
 * counter. Matchmaking runs as a chain of callbacks: a connect result is reported to the handler,
 * and a lobby subscription leads to a lobby join. That join leads to a room join or the friend
 * flow, a failed room join leads to room creation, and a created room is then joined. Room joins
 * request live room info, and once exactly two users are in the room, the opponent is recorded in
 * GlobalContext and the game is loaded. The static GlobalContext fields and the mLoaded flag are
 * the state these callbacks share.
 */
using UnityEngine;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.events;
using System;

namespace AssemblyCSharp
{
	public class Listener : ConnectionRequestListener,RoomRequestListener,ZoneRequestListener,LobbyRequestListener,ChatRequestListener,UpdateRequestListener,NotifyListener,TurnBasedRoomListener   
	{
		/// <summary>
		/// Set once the game has been loaded for the current room, so later live-room-info
		/// callbacks don't create the opponent and load a second time. It is cleared only when a
		/// room delete completes.
		/// </summary>
		public bool mLoaded;

		public Listener ()
		{

		}

		public void onGetMoveHistoryDone (byte result, MoveEvent[] moves)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSendMoveDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSetNextTurnDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onStartGameDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onStopGameDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onChatReceived (ChatEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGameStarted (string sender, string roomId, string nextTurn)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGameStopped (string sender, string roomId)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onMoveCompleted (com.shephertz.app42.gaming.multiplayer.client.events.MoveEvent moveEvent)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onNextTurnRequest (string lastTurn)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onPrivateChatReceived (string sender, string message)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onPrivateUpdateReceived (string sender, byte[] update, bool fromUdp)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
			// Of the update callbacks, only private updates have their payload passed on to the
			// handler, together with whether the update arrived over UDP.
			AppWarpHandler.Instance.OnPrivateUpdateReceived (sender, update, fromUdp);
		}

		public void onRoomCreated (RoomData eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onRoomDestroyed (RoomData eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUpdatePeersReceived (UpdateEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUserChangeRoomProperty (RoomData roomData, string sender, Dictionary<string, System.Object> properties, Dictionary<string, string> lockedPropertiesTable)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUserJoinedLobby (LobbyData eventObj, string username)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

		}

		public void onUserJoinedRoom (RoomData eventObj, string username)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
			// Each join triggers a fresh live room info request, and the two-player check in
			// onGetLiveRoomInfoDone decides whether this join completes the match.
			AppWarpHandler.Instance.GetWarpClientWrapper.GetLiveRoomInfo (eventObj.getId ());
		}

		public void onUserLeftLobby (LobbyData eventObj, string username)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUserLeftRoom (RoomData eventObj, string username)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// Only the departure of the recorded opponent is acted on. Any other user leaving is
			// only counted.
			if (username == GlobalContext.opponentName)
			{
				AppWarpHandler.Instance.OnOpponentLeftRoom ();
			}
		}

		public void onUserPaused (string locid, bool isLobby, string username)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUserResumed (string locid, bool isLobby, string username)
		{

			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSendPrivateUpdateDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSendUpdateDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSendChatDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSendPrivateChatDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGetLiveLobbyInfoDone (LiveRoomInfoEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

		}

		public void onJoinLobbyDone (LobbyEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// The PlayWithFriend preference chooses the flow. Any value other than 1, including an
			// unset key (which PlayerPrefs reads as 0), goes to room matchmaking, while 1 hands
			// control to the friends handler.
			if (PlayerPrefs.GetInt ("PlayWithFriend") != 1) {
				AppWarpHandler.Instance.JoinRoom ();
			} else {
				PlayWithFriendsHandler.Instance.PlayerSubscribed ();
			}
		}

		public void onLeaveLobbyDone (LobbyEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSubscribeLobbyDone (LobbyEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// A lobby subscription is followed at once by a lobby join, whose completion continues
			// in onJoinLobbyDone.
			AppWarpHandler.Instance.JoinLobby ();
		}

		public void onUnSubscribeLobbyDone (LobbyEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onCreateRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// The new room's id goes into the first slot of GameRoomIds before the room is joined,
			// so the join result arrives through onJoinRoomDone like any other room join.
			GlobalContext.GameRoomIds [0] = eventObj.getData ().getId ();

			AppWarpHandler.Instance.GetWarpClientWrapper.JoinRoom (eventObj.getData ().getId ());
		}

		public void onDeleteRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
			mLoaded = false;
		}

		public void onGetAllRoomsDone (AllRoomsEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGetLiveUserInfoDone (LiveUserInfoEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGetMatchedRoomsDone (MatchedRoomsEvent matchedRoomsEvent)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}


		public void onGetOnlineUsersDone (AllUsersEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			string[] usernames = eventObj.getUserNames ();

			// A null or empty name list skips the friend availability check.
			if (usernames != null && usernames.Length > 0) {
				for (int i = 0; i < usernames.Length; i++) {

					AppWarpHandler.Instance.CheckAvailableFriends (usernames);
				}
			}
		}

		public void onSetCustomUserDataDone (LiveUserInfoEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onGetLiveRoomInfoDone (LiveRoomInfoEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			if (eventObj.getJoinedUsers() != null) {
				
				for (int i = 0; i < eventObj.getJoinedUsers ().Length; i++) {				



					// The match is set up only when the local user is one of exactly two joined
					// users and no game has started. With one or three users, or after the game
					// starts, the context is left untouched.
					if (eventObj.getJoinedUsers () [i] == GlobalContext.localUsername && eventObj.getJoinedUsers ().Length == 2 && !GlobalContext.GameStarted) {

						// IsOwner is only ever set to true in this class and is never cleared
						// here.
						if (eventObj.getData ().getRoomOwner () == GlobalContext.localUsername) {
							GlobalContext.IsOwner = true;
						}

						GlobalContext.MyRoom = eventObj.getData ().getId ();

						// The opponent takes whichever of the two slots the local user isn't in.
						// For example, with joined users p1 and p2 and the local user p2 found at
						// i = 1, the opponent becomes p1.
						if (i == 0) {
							GlobalContext.opponentName = eventObj.getJoinedUsers () [1];
						} else {
							GlobalContext.opponentName = eventObj.getJoinedUsers () [0];
						}

						// Both onJoinRoomDone and onUserJoinedRoom can request info for the same
						// full room, so this flag makes sure the player is created and the game
						// loaded only once.
						if (!mLoaded) {
							mLoaded = true;
							AppWarpHandler.Instance.CreatePlayer (GlobalContext.opponentName);
							AppWarpHandler.Instance.OnLoadGame ();
						}

						// Once the local user is found, the rest of the list doesn't need
						// scanning.
						break;
					}
				}
			}
		}

		public void onJoinRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// A RESOURCE_NOT_FOUND result is answered by creating a room. Results other than this
			// and SUCCESS are only counted.
			if (eventObj.getResult () == WarpResponseResultCode.RESOURCE_NOT_FOUND) {
				AppWarpHandler.Instance.CreateRoom ();
			} else if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {
				GlobalContext.MyRoom = eventObj.getData ().getId ();

				// Only the owner requests live room info at this point. Other players rely on the
				// request made in onUserJoinedRoom.
				if (eventObj.getData().getRoomOwner() == GlobalContext.localUsername)
				{
				AppWarpHandler.Instance.GetWarpClientWrapper.GetLiveRoomInfo (eventObj.getData ().getId ());
				}

				// Every successful join is followed by a room subscription, and
				// onSubscribeRoomDone continues the friend flow from there.
				AppWarpHandler.Instance.SubscribeRoom (eventObj.getData ().getId ());
			}
		}

		public void onLeaveRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onLockPropertiesDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSetCustomRoomDataDone (LiveRoomInfoEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onSubscribeRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// Only the owner in friend mode moves on to the friend room step. For anyone else,
			// subscription completion is only counted.
			if (eventObj.getData ().getRoomOwner () == GlobalContext.localUsername &&  (PlayerPrefs.GetInt ("PlayWithFriend") == 1)) {
				PlayWithFriendsHandler.Instance.JoinFriendRoom ();
			}
		}

		public void onUnlockPropertiesDone (byte result)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUnSubscribeRoomDone (RoomEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onUpdatePropertyDone (LiveRoomInfoEvent lifeLiveRoomInfoEvent)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onConnectDone (ConnectEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();

			// Any result other than SUCCESS is reported as a connection failure.
			if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {

				AppWarpHandler.Instance.OnConnectDone ();

			} else {
				AppWarpHandler.Instance.OnConnectFailed ();
			}
		}

		public void onDisconnectDone (ConnectEvent eventObj)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}

		public void onInitUDPDone (byte resultCode)
		{
			AppWarpHandler.Instance.IncrementReceivedMessages ();
		}
	}
}
