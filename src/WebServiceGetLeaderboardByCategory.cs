/*
 * Sets the request path to just "<username>/<category>", with no fixed prefix, plus type and
 * callback.
 */
using UnityEngine;

public class WebServiceGetLeaderboardByCategory : WebServiceObject
{
	public void GetLeaderboardByCategory(WsWebServiceType webServiceType, string username, string category, WebServiceDelegate callback)
	{
		mWebServiceData.mWebServiceType = webServiceType;
		mWebServiceData.mMethodData = username + "/" + category;
		mWebServiceData.mCallback = callback;
	}
}
