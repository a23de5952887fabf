/*
 * Sets the request path to "leaderboard/<userId>" with the type and callback; no caller data is
 * stored.
 */
using UnityEngine;
public class WebServiceGetLeaderboard : WebServiceObject
{
    string mMethodData = "leaderboard";

    public void GetLeaderboard(WsWebServiceType webServiceType, string userId, WebServiceDelegate callback)
	{
		mWebServiceData.mWebServiceType = webServiceType;
        mWebServiceData.mMethodData = mMethodData + "/" + userId;
		mWebServiceData.mCallback = callback;
	}
}
