// Stand-in for the multiplayer service client: the WarpClient singleton, its connection states and
// result codes. Requests go to the server stand-in (APPWARP_SERVER, "host:port", default
// 127.0.0.1:12346) as JSON lines through AppWarp.WarpConnection; replies and notices name the
// listener method to call and are posted to the SynchronizationContext captured in initialize.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using AppWarp;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;

namespace com.shephertz.app42.gaming.multiplayer.client
{
	public enum ConnectionState { CONNECTED, CONNECTING, DISCONNECTED, DISCONNECTING, RECOVERING }

	/// <summary>
	/// Only five result codes exist in this stub; AppWarp defines more, among them codes for
	/// connection recovery.
	/// </summary>
	public static class WarpResponseResultCode
	{
		public const byte SUCCESS = 0;
		public const byte AUTH_ERROR = 1;
		public const byte RESOURCE_NOT_FOUND = 2;
		public const byte BAD_REQUEST = 4;
		public const byte CONNECTION_ERROR = 5;
	}

	public class WarpClient
	{
		static WarpClient sInstance;

		SynchronizationContext mContext;
		readonly Dictionary<Type, List<object>> mListeners = new Dictionary<Type, List<object>> ();
		volatile WarpConnection mConnection;
		volatile ConnectionState mState = ConnectionState.DISCONNECTED;
		volatile bool mClosing;

		/// <summary>Call on the main thread: its SynchronizationContext receives every callback.</summary>
		public static void initialize (string apiKey, string secretKey)
		{
			// apiKey and secretKey are ignored in this stub, whereas AppWarp uses them to identify
			// the app to its cloud service.
			if (sInstance == null)
				sInstance = new WarpClient ();
			sInstance.mContext = SynchronizationContext.Current;
		}

		public static WarpClient GetInstance ()
		{
			return sInstance;
		}

		public void AddConnectionRequestListener (ConnectionRequestListener l) { Add (l); }
		public void AddRoomRequestListener (RoomRequestListener l) { Add (l); }
		public void AddZoneRequestListener (ZoneRequestListener l) { Add (l); }
		public void AddLobbyRequestListener (LobbyRequestListener l) { Add (l); }
		public void AddChatRequestListener (ChatRequestListener l) { Add (l); }
		public void AddUpdateRequestListener (UpdateRequestListener l) { Add (l); }
		public void AddNotificationListener (NotifyListener l) { Add (l); }
		public void AddTurnBasedRoomRequestListener (TurnBasedRoomListener l) { Add (l); }

		/// <summary>A phone without network loses its connection, found out when the state is asked.</summary>
		public ConnectionState GetConnectionState ()
		{
			WarpConnection connection = mConnection;
			if (connection != null && UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
				connection.Close ();
			return mState;
		}

		public void Connect (string userName)
		{
			if (mState != ConnectionState.DISCONNECTED) {
				Fail ("onConnectDone", null, WarpResponseResultCode.BAD_REQUEST);
				return;
			}
			mState = ConnectionState.CONNECTING;
			mClosing = false;
			string address = Environment.GetEnvironmentVariable ("APPWARP_SERVER");
			if (string.IsNullOrEmpty (address))
				address = "127.0.0.1:12346";
			int colon = address.LastIndexOf (':');
			WarpConnection connection = new WarpConnection (OnMessage, OnClosed);
			mConnection = connection;
			connection.Open (address.Substring (0, colon), int.Parse (address.Substring (colon + 1)),
				new JsonObject { ["op"] = "Connect", ["user"] = userName });
		}

		/// <summary>Answers onDisconnectDone once the server has dropped the user and closed.</summary>
		public void Disconnect ()
		{
			WarpConnection connection = mConnection;
			if (connection == null || mClosing) {
				Fail ("onDisconnectDone", null, WarpResponseResultCode.CONNECTION_ERROR);
				return;
			}
			mClosing = true;
			mState = ConnectionState.DISCONNECTING;
			connection.Shutdown ();
		}

		public void SubscribeLobby () { Send ("SubscribeLobby", null); }
		public void UnsubscribeLobby () { Send ("UnsubscribeLobby", null); }
		public void JoinLobby () { Send ("JoinLobby", null); }
		public void LeaveLobby () { Send ("LeaveLobby", null); }

		public void CreateRoom (string name, string owner, int maxUsers, Dictionary<string, object> tableProperties)
		{
			Send ("CreateRoom", "onCreateRoomDone", new JsonObject { ["name"] = name, ["owner"] = owner, ["max"] = maxUsers, ["props"] = Props (tableProperties) });
		}

		public void JoinRoomWithProperties (Dictionary<string, object> tableProperties)
		{
			Send ("JoinRoomWithProperties", "onJoinRoomDone", new JsonObject { ["props"] = Props (tableProperties) });
		}

		public void JoinRoom (string roomId) { SendRoom ("JoinRoom", "onJoinRoomDone", roomId); }
		public void LeaveRoom (string roomId) { SendRoom ("LeaveRoom", "onLeaveRoomDone", roomId); }
		public void SubscribeRoom (string roomId) { SendRoom ("SubscribeRoom", "onSubscribeRoomDone", roomId); }
		public void UnsubscribeRoom (string roomId) { SendRoom ("UnsubscribeRoom", "onUnSubscribeRoomDone", roomId); }
		public void DeleteRoom (string roomId) { SendRoom ("DeleteRoom", "onDeleteRoomDone", roomId); }
		public void GetLiveRoomInfo (string roomId) { SendRoom ("GetLiveRoomInfo", null, roomId); }
		public void GetAllRooms () { Send ("GetAllRooms", null); }
		public void GetOnlineUsers () { Send ("GetOnlineUsers", null); }

		public void SendChat (string message)
		{
			Send ("SendChat", "onSendChatDone", new JsonObject { ["msg"] = message });
		}

		public void sendPrivateUpdate (string userName, byte[] update)
		{
			Send ("SendPrivateUpdate", "onSendPrivateUpdateDone", new JsonObject { ["to"] = userName, ["data"] = Convert.ToBase64String (update) });
		}

		static JsonObject Props (Dictionary<string, object> properties)
		{
			JsonObject props = new JsonObject ();
			if (properties != null)
				foreach (KeyValuePair<string, object> p in properties)
					props [p.Key] = p.Value == null ? null : p.Value.ToString ();
			return props;
		}

		void SendRoom (string op, string failCallback, string roomId)
		{
			Send (op, failCallback, new JsonObject { ["id"] = roomId });
		}

		/// <summary>Sends a request; while not connected, answers failCallback (if any) with CONNECTION_ERROR.</summary>
		void Send (string op, string failCallback, JsonObject message = null)
		{
			message = message ?? new JsonObject ();
			message ["op"] = op;
			WarpConnection connection = mConnection;
			if (mState == ConnectionState.CONNECTED && connection != null && connection.Send (message))
				return;
			if (failCallback != null)
				Fail (failCallback, (string)message ["id"], WarpResponseResultCode.CONNECTION_ERROR);
		}

		void Fail (string callback, string roomId, byte result)
		{
			Deliver (new JsonObject { ["cb"] = callback, ["result"] = (int)result, ["room"] = new JsonObject { ["id"] = roomId } }, false);
		}

		void OnMessage (WarpConnection connection, JsonObject message)
		{
			if (connection != mConnection)
				return;
			if ((string)message ["cb"] == "onConnectDone") {
				if ((int)message ["result"] == WarpResponseResultCode.SUCCESS) {
					mState = ConnectionState.CONNECTED;
				} else {
					mConnection = null;
					mState = ConnectionState.DISCONNECTED;
					connection.Close ();
				}
			}
			Deliver (message, true);
		}

		void OnClosed (WarpConnection connection)
		{
			if (connection != mConnection)
				return;
			bool connecting = mState == ConnectionState.CONNECTING;
			mConnection = null;
			mState = ConnectionState.DISCONNECTED;
			Deliver (new JsonObject {
				["cb"] = connecting && !mClosing ? "onConnectDone" : "onDisconnectDone",
				["result"] = (int)(mClosing ? WarpResponseResultCode.SUCCESS : WarpResponseResultCode.CONNECTION_ERROR)
			}, true);
		}

		/// <summary>Posts to the captured context; without one, calls from the reading thread or a pool thread.</summary>
		void Deliver (JsonObject message, bool fromReader)
		{
			if (mContext != null)
				mContext.Post (_ => Dispatch (message), null);
			else if (fromReader)
				Dispatch (message);
			else
				ThreadPool.QueueUserWorkItem (_ => Dispatch (message));
		}

		void Add<T> (T listener)
		{
			List<object> list;
			if (!mListeners.TryGetValue (typeof(T), out list))
				mListeners [typeof(T)] = list = new List<object> ();
			if (!list.Contains (listener))
				list.Add (listener);
		}

		void Fire<T> (Action<T> call)
		{
			List<object> list;
			if (mListeners.TryGetValue (typeof(T), out list))
				foreach (T listener in list.ToArray ())
					call (listener);
		}

		void Dispatch (JsonObject m)
		{
			byte result = m ["result"] == null ? WarpResponseResultCode.SUCCESS : (byte)(int)m ["result"];
			JsonNode room = m ["room"];
			RoomData data = new RoomData (room == null ? null : (string)room ["id"], room == null ? null : (string)room ["owner"]);
			string[] users = m ["users"] == null ? null : m ["users"].AsArray ().Select (u => (string)u).ToArray ();
			string user = (string)m ["user"];
			switch ((string)m ["cb"]) {
			case "onConnectDone": Fire<ConnectionRequestListener> (l => l.onConnectDone (new ConnectEvent (result))); break;
			case "onDisconnectDone": Fire<ConnectionRequestListener> (l => l.onDisconnectDone (new ConnectEvent (result))); break;
			// The lobby callbacks get an empty LobbyEvent here with no result code, unlike
			// AppWarp, whose LobbyEvent reports the request's result.
			case "onSubscribeLobbyDone": Fire<LobbyRequestListener> (l => l.onSubscribeLobbyDone (new LobbyEvent ())); break;
			case "onUnSubscribeLobbyDone": Fire<LobbyRequestListener> (l => l.onUnSubscribeLobbyDone (new LobbyEvent ())); break;
			case "onJoinLobbyDone": Fire<LobbyRequestListener> (l => l.onJoinLobbyDone (new LobbyEvent ())); break;
			case "onLeaveLobbyDone": Fire<LobbyRequestListener> (l => l.onLeaveLobbyDone (new LobbyEvent ())); break;
			case "onCreateRoomDone": Fire<ZoneRequestListener> (l => l.onCreateRoomDone (new RoomEvent (result, data))); break;
			case "onDeleteRoomDone": Fire<ZoneRequestListener> (l => l.onDeleteRoomDone (new RoomEvent (result, data))); break;
			// onGetAllRoomsDone gets an AllRoomsEvent with no room list in this stub, whereas
			// AppWarp's event lists the ids of the rooms.
			case "onGetAllRoomsDone": Fire<ZoneRequestListener> (l => l.onGetAllRoomsDone (new AllRoomsEvent ())); break;
			case "onGetOnlineUsersDone": Fire<ZoneRequestListener> (l => l.onGetOnlineUsersDone (new AllUsersEvent (users))); break;
			case "onJoinRoomDone": Fire<RoomRequestListener> (l => l.onJoinRoomDone (new RoomEvent (result, data))); break;
			case "onLeaveRoomDone": Fire<RoomRequestListener> (l => l.onLeaveRoomDone (new RoomEvent (result, data))); break;
			case "onSubscribeRoomDone": Fire<RoomRequestListener> (l => l.onSubscribeRoomDone (new RoomEvent (result, data))); break;
			case "onUnSubscribeRoomDone": Fire<RoomRequestListener> (l => l.onUnSubscribeRoomDone (new RoomEvent (result, data))); break;
			case "onGetLiveRoomInfoDone": Fire<RoomRequestListener> (l => l.onGetLiveRoomInfoDone (new LiveRoomInfoEvent (data, users))); break;
			case "onSendChatDone": Fire<ChatRequestListener> (l => l.onSendChatDone (result)); break;
			case "onSendPrivateUpdateDone": Fire<UpdateRequestListener> (l => l.onSendPrivateUpdateDone (result)); break;
			case "onChatReceived": Fire<NotifyListener> (l => l.onChatReceived (new ChatEvent ())); break;
			case "onUserJoinedRoom": Fire<NotifyListener> (l => l.onUserJoinedRoom (data, user)); break;
			case "onUserLeftRoom": Fire<NotifyListener> (l => l.onUserLeftRoom (data, user)); break;
			case "onPrivateUpdateReceived":
				// fromUdp is always false in this stub, which has no UDP channel, whereas AppWarp
				// passes true for updates that arrived over UDP.
				Fire<NotifyListener> (l => l.onPrivateUpdateReceived (user, Convert.FromBase64String ((string)m ["data"]), false));
				break;
			}
		}
	}
}
