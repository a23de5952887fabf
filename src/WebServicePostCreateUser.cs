/*
 * Prepares a POST to "user" whose form fields carry the name, email, gender, social-login flag and
 * Facebook id and token.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebServicePostCreateUser : WebServiceObject
{
    public string mMethodData = "user";
    public void CreateUser(WsWebServiceType webServiceType, string name, string email, string gender, int isSocialLogin, string fbid, string facebookToken, WebServiceDelegate createUserCallBack)
    {
        mWebServiceData.mWebServiceType = webServiceType;
        // A fresh dictionary each call replaces any earlier fields; null values are stored as they
        // are.
        Dictionary<string, string> dictPost = new Dictionary<string, string>();
        dictPost["name"] = name;
        dictPost["email"] = email;
        dictPost["gender"] = gender;
        // The flag is sent as decimal text, e.g. 1 becomes "1".
        dictPost["is_social_login"] = isSocialLogin.ToString();
        dictPost["fb_token"] = facebookToken;
        dictPost["fb_id"] = fbid;
        mWebServiceData.mPostData = dictPost;
        mWebServiceData.mMethodData = mMethodData;
        mWebServiceData.mCallback = createUserCallBack;
    }
}
