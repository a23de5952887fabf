public class GlobalContext
{
	public static string localUsername = string.Empty;

	/// <summary>
	/// Stays "No Opponent" until a match sets it. AIHandler sets it to "AI".
	/// </summary>
	public static string opponentName = "No Opponent";

	public static string mUserId = string.Empty;

	public static string fbid = string.Empty;

	public static string opponent_fbid = string.Empty;

	public static string opponentId = string.Empty;
	
	public static string localplayerLocation = string.Empty;

	public static string opponentLocation = string.Empty;

	public static string MyRoom;

	public static string MessageToOpponent;
	
	public static string MessageFromOpponent;
	
	/// <summary>
	/// Passed to WarpClient.initialize in AppWarpHandler.Start together with SECRET_KEY.
	/// </summary>
	public static string API_KEY = "YOUR_APPWARP_API_KEY";

	public static string SECRET_KEY = "YOUR_APPWARP_SECRET_KEY";

	public static string GameRoomName = "TurnBasedRoom";

	/// <summary>
	/// Holds one empty-string element, so Length is 1, not 0.
	/// </summary>
	public static string[] GameRoomIds = {string.Empty};
	
	internal static bool IsMyTurn = false;

	public static string[] joinedUsers = {string.Empty};

	/// <summary>
    /// used for the player to keep track of the no. of coins
    /// </summary>
	public static int NoOfCoins = 0;

	/// <summary>
    /// Whether a multiplayer match has started
    /// </summary>
	public static bool GameStarted = false;
	
	/// <summary>
    /// Returns if the game is running on mobile or PC
    /// </summary>
	public static bool IsMobile = false;

    /// <summary>
    /// Is the user a room owner
    /// </summary>
	public static bool IsOwner = false;
	
	public static bool IsRematch = false;
}
