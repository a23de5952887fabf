/*
 * Sets the request path to "profile/<username>" with the type and callback.
 */
using UnityEngine;

public class WebServiceGetUserProfile : WebServiceObject
{
    string mMethodData = "profile";
	public void GetProfile(WsWebServiceType webServiceType, string username, WebServiceDelegate callback)
	{
		mWebServiceData.mWebServiceType = webServiceType;
        mWebServiceData.mMethodData = mMethodData + "/" + username;

		mWebServiceData.mCallback = callback;
	}
}
