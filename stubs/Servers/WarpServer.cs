// Stand-in for the multiplayer service's server: connected users, the lobby and rooms, in memory.
// Clients send one JSON object per line ({"op":"JoinRoom","id":"1"}, ...); it answers and notifies
// with lines naming the listener method ({"cb":"onJoinRoomDone","result":0,"room":{...}}, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
	public sealed class WarpServer : IDisposable
	{
		const int SUCCESS = 0, AUTH_ERROR = 1, RESOURCE_NOT_FOUND = 2, BAD_REQUEST = 4;

		sealed class Session
		{
			public TcpClient Client;
			public StreamWriter Writer;
			public string User;
			public bool LobbySubscribed, InLobby;
		}

		sealed class Room
		{
			public string Id, Name, Owner;
			public int Max;
			public Dictionary<string, string> Props;
			public List<string> Users = new List<string> ();
			public HashSet<Session> Subscribers = new HashSet<Session> ();
			public bool Full { get { return Max > 0 && Users.Count >= Max; } }
		}

		readonly TcpListener mListener;
		readonly object mLock = new object ();
		readonly List<Session> mSessions = new List<Session> ();
		readonly List<Room> mRooms = new List<Room> ();
		int mNextRoomId = 1;

		public int Port { get; }

		/// <summary>Listens on 127.0.0.1:port; port 0 picks a free one, reported by Port.</summary>
		public WarpServer (int port)
		{
			mListener = new TcpListener (IPAddress.Loopback, port);
			mListener.Start ();
			Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
			new Thread (Accept) { IsBackground = true }.Start ();
		}

		public void Dispose ()
		{
			mListener.Stop ();
			lock (mLock)
				foreach (Session s in mSessions)
					s.Client.Close ();
		}

		void Accept ()
		{
			try {
				while (true) {
					TcpClient client = mListener.AcceptTcpClient ();
					client.NoDelay = true;
					Session s = new Session { Client = client, Writer = new StreamWriter (client.GetStream (), new UTF8Encoding (false)) { AutoFlush = true } };
					lock (mLock)
						mSessions.Add (s);
					new Thread (() => Serve (s)) { IsBackground = true }.Start ();
				}
			} catch (Exception) {
			}
		}

		void Serve (Session s)
		{
			try {
				StreamReader reader = new StreamReader (s.Client.GetStream (), new UTF8Encoding (false));
				string line;
				while ((line = reader.ReadLine ()) != null) {
					JsonObject m = JsonNode.Parse (line).AsObject ();
					lock (mLock)
						Handle (s, m);
				}
			} catch (Exception) {
			}
			lock (mLock)
				Drop (s);
		}

		/// <summary>A closed or broken connection leaves its rooms (telling the others) and goes offline.</summary>
		void Drop (Session s)
		{
			mSessions.Remove (s);
			foreach (Room room in mRooms) {
				room.Subscribers.Remove (s);
				if (room.Users.Remove (s.User))
					Tell (room, "onUserLeftRoom", s.User);
			}
			s.Client.Close ();
		}

		void Handle (Session s, JsonObject m)
		{
			string op = (string)m ["op"], id = (string)m ["id"];
			if (op == "Connect") {
				string name = (string)m ["user"];
				int result = string.IsNullOrEmpty (name) || s.User != null ? BAD_REQUEST
					: mSessions.Any (x => x.User == name) ? AUTH_ERROR : SUCCESS;
				if (result == SUCCESS)
					s.User = name;
				Reply (s, "onConnectDone", result);
				return;
			}
			if (s.User == null)
				return;
			Room room = mRooms.Find (r => r.Id == id);
			switch (op) {
			case "SubscribeLobby":
				s.LobbySubscribed = true;
				Reply (s, "onSubscribeLobbyDone", SUCCESS);
				break;
			case "UnsubscribeLobby":
				s.LobbySubscribed = false;
				Reply (s, "onUnSubscribeLobbyDone", SUCCESS);
				break;
			case "JoinLobby":
				s.InLobby = true;
				Reply (s, "onJoinLobbyDone", SUCCESS);
				break;
			case "LeaveLobby":
				s.InLobby = false;
				Reply (s, "onLeaveLobbyDone", SUCCESS);
				break;
			case "CreateRoom":
				room = new Room { Id = (mNextRoomId++).ToString (), Name = (string)m ["name"], Owner = (string)m ["owner"], Max = m ["max"] == null ? 0 : (int)m ["max"], Props = Props (m ["props"]) };
				mRooms.Add (room);
				Reply (s, "onCreateRoomDone", SUCCESS, room);
				break;
			case "JoinRoom":
				Join (s, room, id);
				break;
			case "JoinRoomWithProperties":
				// The fullest matching room wins, so a waiting player is preferred over an empty room.
				Dictionary<string, string> wanted = Props (m ["props"]);
				Join (s, mRooms.Where (r => !r.Full && Matches (r, wanted)).OrderByDescending (r => r.Users.Count).FirstOrDefault (), null);
				break;
			case "LeaveRoom":
				if (room == null || !room.Users.Remove (s.User)) {
					Reply (s, "onLeaveRoomDone", RESOURCE_NOT_FOUND, room, id);
				} else {
					Reply (s, "onLeaveRoomDone", SUCCESS, room);
					Tell (room, "onUserLeftRoom", s.User);
				}
				break;
			case "SubscribeRoom":
				if (room != null)
					room.Subscribers.Add (s);
				Reply (s, "onSubscribeRoomDone", room == null ? RESOURCE_NOT_FOUND : SUCCESS, room, id);
				break;
			case "UnsubscribeRoom":
				if (room != null)
					room.Subscribers.Remove (s);
				Reply (s, "onUnSubscribeRoomDone", room == null ? RESOURCE_NOT_FOUND : SUCCESS, room, id);
				break;
			case "DeleteRoom":
				mRooms.Remove (room);
				Reply (s, "onDeleteRoomDone", room == null ? RESOURCE_NOT_FOUND : SUCCESS, room, id);
				break;
			case "GetAllRooms":
				Write (s, new JsonObject { ["cb"] = "onGetAllRoomsDone", ["result"] = SUCCESS, ["rooms"] = Array (mRooms.Select (r => r.Id)) });
				break;
			case "GetLiveRoomInfo":
				JsonObject info = Reply (s, "onGetLiveRoomInfoDone", room == null ? RESOURCE_NOT_FOUND : SUCCESS, room, id, false);
				if (room != null)
					info ["users"] = Array (room.Users);
				Write (s, info);
				break;
			case "GetOnlineUsers":
				Write (s, new JsonObject { ["cb"] = "onGetOnlineUsersDone", ["result"] = SUCCESS, ["users"] = Array (Online ().Select (x => x.User)) });
				break;
			case "SendChat":
				// Reaches everyone sharing a joined room with the sender, and the lobby if the sender is in it.
				foreach (Session to in Online ().Where (x => (s.InLobby && x.InLobby) || mRooms.Any (r => r.Users.Contains (s.User) && r.Users.Contains (x.User))))
					Write (to, new JsonObject { ["cb"] = "onChatReceived", ["user"] = s.User, ["msg"] = (string)m ["msg"] });
				Reply (s, "onSendChatDone", SUCCESS);
				break;
			case "SendPrivateUpdate":
				Session target = Online ().FirstOrDefault (x => x.User == (string)m ["to"]);
				if (target != null)
					Write (target, new JsonObject { ["cb"] = "onPrivateUpdateReceived", ["user"] = s.User, ["data"] = (string)m ["data"] });
				Reply (s, "onSendPrivateUpdateDone", target == null ? RESOURCE_NOT_FOUND : SUCCESS);
				break;
			}
		}

		void Join (Session s, Room room, string id)
		{
			if (room == null) {
				Reply (s, "onJoinRoomDone", RESOURCE_NOT_FOUND, null, id);
			} else if (room.Users.Contains (s.User)) {
				Reply (s, "onJoinRoomDone", SUCCESS, room);
			} else if (room.Full) {
				Reply (s, "onJoinRoomDone", BAD_REQUEST, room);
			} else {
				room.Users.Add (s.User);
				Reply (s, "onJoinRoomDone", SUCCESS, room);
				Tell (room, "onUserJoinedRoom", s.User);
			}
		}

		/// <summary>Tells a join or leave to the room's and the lobby's subscribers, each once.</summary>
		void Tell (Room room, string callback, string user)
		{
			foreach (Session to in room.Subscribers.Union (mSessions.Where (x => x.LobbySubscribed)).Where (x => x.User != null).ToList ())
				Write (to, new JsonObject { ["cb"] = callback, ["room"] = RoomJson (room, room.Id), ["user"] = user });
		}

		IEnumerable<Session> Online ()
		{
			return mSessions.Where (x => x.User != null);
		}

		static bool Matches (Room room, Dictionary<string, string> wanted)
		{
			string value;
			return wanted.All (p => room.Props.TryGetValue (p.Key, out value) && value == p.Value);
		}

		static Dictionary<string, string> Props (JsonNode node)
		{
			Dictionary<string, string> props = new Dictionary<string, string> ();
			if (node is JsonObject o)
				foreach (KeyValuePair<string, JsonNode> p in o)
					props [p.Key] = p.Value == null ? null : p.Value.ToString ();
			return props;
		}

		static JsonArray Array (IEnumerable<string> items)
		{
			return new JsonArray (items.Select (i => (JsonNode)i).ToArray ());
		}

		static JsonObject RoomJson (Room room, string id)
		{
			return room == null ? new JsonObject { ["id"] = id }
				: new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["owner"] = room.Owner, ["max"] = room.Max };
		}

		JsonObject Reply (Session s, string callback, int result, Room room = null, string id = null, bool send = true)
		{
			JsonObject m = new JsonObject { ["cb"] = callback, ["result"] = result, ["room"] = RoomJson (room, id) };
			if (send)
				Write (s, m);
			return m;
		}

		static void Write (Session s, JsonObject m)
		{
			try {
				s.Writer.WriteLine (m.ToJsonString ());
			} catch (Exception) {
			}
		}
	}
}
