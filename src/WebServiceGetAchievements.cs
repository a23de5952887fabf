/*
 * Sets the request path to "achievements/<username>" along with the type, callback and caller
 * data, ready for WebServiceObject to send.
 */
using UnityEngine;
public class WebServiceGetAchievements : WebServiceObject
{
    string mMethodData = "achievements";

    public void GetAchievements(WsWebServiceType webServiceType, string username, WebServiceDelegate callback, string userData)
	{
		mWebServiceData.mWebServiceType = webServiceType;
        mWebServiceData.mMethodData = mMethodData + "/" + username;
		mWebServiceData.mCallback = callback;
        mWebServiceData.mUserData = userData;
	}
}
