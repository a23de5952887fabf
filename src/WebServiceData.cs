/*
 * One request's settings, filled by a subclass and read by WebServiceObject.
 */
using System.Collections.Generic;
public class WebServiceData
{
	public WsWebServiceType mWebServiceType;
	public string mMethodData;
	public Dictionary<string, string> mPostData;
	public object mUserData;
	public WebServiceDelegate mCallback;
}
