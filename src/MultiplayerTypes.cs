/// <summary>
/// PLAYER_MSG goes to the sender's ValnorexPlayer; the others to the registered class named in the
/// message.
/// </summary>
public enum MsgType
{
	PLAYER_MSG,
	STRING,
	INTEGER,
	BOOL,
}

public enum ValnorexMultiplayerGameStatus
{
	WAITING_FOR_PLAYER,
	READY_TO_PLAY,
	IN_LOBBY,
}

/// <summary>
/// A class that sends and receives messages over AppWarp; AppWarpHandler routes by its type name.
/// </summary>
public interface IValnorexMultiplayer
{
	void SendMessage(string data, string key, MsgType msgType, System.Type type);
	void SendMessage(string receiver, string data, string key, MsgType msgType, System.Type type);
	void OnRecieveMessage(string sender, MsgData msgData);
}

public interface IValnorexNetworkPlayer
{
	void SendMessage(string receiver, MsgData data);
	void OnRecieveMessage(string sender, MsgData msgData);
}

/// <summary>
/// Where the play-with-friends handshake stands.
/// </summary>
public enum GameStatus
{
	eNone,
	eInviteSent,
	eInviteReceived,
	eAcceptedInvite,
	eOpponentAcceptedInvite,
	eJoinedGame,
}
