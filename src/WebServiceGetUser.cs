/*
 * Sets the request path to "user/<userID>" with the type and callback.
 */
using UnityEngine;

public class WebServiceGetUser : WebServiceObject
{
    string mMethodData = "user";
	public void GetUserID(WsWebServiceType webServiceType, string userID, WebServiceDelegate Callback)
	{
		mWebServiceData.mWebServiceType = webServiceType;
		mWebServiceData.mMethodData = mMethodData + "/" + userID;
		mWebServiceData.mCallback = Callback;
	}
}
