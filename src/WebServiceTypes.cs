/// <summary>
/// Which web API call a reply belongs to; each WebService* class sets one before DoGet or DoPost.
/// </summary>
public enum WsWebServiceType
{
	WS_POST_CREATE_USER,
	WS_GET_USER_PROFILE,
	WS_GET_ACHIEVEMENTS,
	WS_GET_QUESTION_IDS,
	WS_GET_QUESTIONS_FROM_IDS,
	WS_POST_SUBMIT_SCORE,
	WS_GET_LEADERBOARD,
}

public enum WsWebServiceSuccessType
{
	WS_SUCCESS,
	WS_FAILED,
}

public delegate void WebServiceDelegate(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData);

public delegate void LostInternetConnectionDelegate(bool hasInternet);
