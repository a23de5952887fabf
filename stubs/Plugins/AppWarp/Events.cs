// Stand-in for the multiplayer service client's event objects, with only the getters the scripts
// read; the rest are empty types the listener signatures name.
namespace com.shephertz.app42.gaming.multiplayer.client.events
{
	public class ConnectEvent
	{
		readonly byte mResult;
		public ConnectEvent (byte result) { mResult = result; }
		public byte getResult () { return mResult; }
	}

	public class RoomData
	{
		readonly string mId, mOwner;
		public RoomData (string id, string owner) { mId = id; mOwner = owner; }
		public string getId () { return mId; }
		public string getRoomOwner () { return mOwner; }
	}

	public class RoomEvent
	{
		readonly byte mResult;
		readonly RoomData mData;
		public RoomEvent (byte result, RoomData data) { mResult = result; mData = data; }
		public byte getResult () { return mResult; }
		public RoomData getData () { return mData; }
	}

	public class LiveRoomInfoEvent
	{
		readonly RoomData mData;
		readonly string[] mUsers;
		public LiveRoomInfoEvent (RoomData data, string[] joinedUsers) { mData = data; mUsers = joinedUsers; }
		public RoomData getData () { return mData; }
		public string[] getJoinedUsers () { return mUsers; }
	}

	public class AllUsersEvent
	{
		readonly string[] mUserNames;
		public AllUsersEvent (string[] userNames) { mUserNames = userNames; }
		public string[] getUserNames () { return mUserNames; }
	}

	public class LobbyData { }
	public class LobbyEvent { }
	public class AllRoomsEvent { }
	/// <summary>
	/// ChatEvent has no getters in this stub, unlike AppWarp's, which gives the sender and message
	/// of a chat.
	/// </summary>
	public class ChatEvent { }
	public class UpdateEvent { }
	public class MoveEvent { }
	public class LiveUserInfoEvent { }
	public class MatchedRoomsEvent { }
}
