/*
 * Wraps the Facebook SDK for init, login, profile and friends queries, and posting a screenshot.
 * Each public request stores the caller's delegate in the single mFBCallback field, and the SDK
 * result handler invokes it later, so a second request started before the first finishes replaces
 * the first caller's callback. Init and login report a bool, Graph queries pass the IGraphResult
 * through, and sharing reports success as a bool. Some failure or cancel paths only remove the
 * loading icon and never call back.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using UnityEngine.Networking;

public class FBHandler : MonoBehaviour
{
    public delegate void FBCallBack(object resultValue);
    /// <summary>
    /// Set in Awake; Start keeps the object alive across scene loads.
    /// </summary>
    private static FBHandler mFBHandler;
    public FBCallBack mFBCallback;

    private void Awake()
    {
        mFBHandler = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static FBHandler Instance
    {
        get { return mFBHandler; }
    }

    //Facebook
    public void InitFB(FBCallBack callBack)
    {
        mFBCallback = callBack;

        FB.Init(this.OnInitComplete, this.OnHideUnity);
    }

    public void Login(FBCallBack callBack)
    {
        mFBCallback = callBack;

        // Only read permissions are asked here; publish permission is requested separately by
        // TakeScreenShotAndUpload.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };

        FB.LogInWithReadPermissions(perms, this.OnLoginComplete);
    }

    public void CallFBLogout()
    {
        FB.LogOut();
    }

    public bool IsLoggedIn 
    {
        get { return FB.IsLoggedIn; }
    }

    public void GetPlayerDetails(FBCallBack callBack)
    {
        mFBCallback = callBack;

        FB.API("/me?fields=id,name,email,gender", HttpMethod.GET, PlayerDetails);
    }

    public void GetProfilePic(FBCallBack callBack)
    {
        mFBCallback = callBack;

        FB.API("/me/picture?width=240&height=240", HttpMethod.GET, ProfilePhotoCallback);
    }

    public void GetProfilePicOfId(string id, FBCallBack callBack)
    {
        mFBCallback = callBack;

        FB.API("/" + id + "/picture?width=240&height=240", HttpMethod.GET, ProfilePhotoCallback);
    }

    public void GetFriendsList(FBCallBack callBack)
    {
        mFBCallback = callBack;

        FB.API("/me?fields=friends", HttpMethod.GET, PlayerFriends);
    }

    public string GetAccessToken()
    {
        // Needs a current token; CurrentAccessToken is null before login.
        return AccessToken.CurrentAccessToken.TokenString;
    }

    public void TakeScreenShotAndUpload(FBCallBack callBack)
    {
        mFBCallback = callBack;

        // With publish_actions already granted the screenshot starts at once; otherwise
        // OnPublishPermissionsCallback starts it after the permission is granted.
        if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
        {
            StartCoroutine(TakeScreenshot());
        }
        else
        {
            var perms = new List<string>() { "publish_actions" };

            FB.LogInWithPublishPermissions(perms, OnPublishPermissionsCallback);
        }
    }

    IEnumerator TakeScreenshot()
    {
        // ReadPixels has to wait until the frame has finished rendering, or it would read an
        // incomplete image.
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // Encode texture into PNG
        byte[] screenshot = tex.EncodeToPNG();
        // The texture is freed as soon as the PNG bytes exist.
        Destroy(tex);

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");

        // The PNG is sent as the multipart form field "image".
        FB.API("me/photos", HttpMethod.POST, ShareScreenCallback, wwwForm);
    }

    //Handle Results

    private void OnInitComplete()
    {
        if (mFBCallback != null)
        {
            mFBCallback(true);
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
    }

    private void OnLoginComplete(IResult result)
    {
        // An error reports false and removes the icon; a cancel removes the icon without a
        // callback; a non-empty raw result reports true and leaves the icon.
        if (!string.IsNullOrEmpty(result.Error))
        {
            if(mFBCallback != null)
            {
                mFBCallback(false);
            }

            ValnorexUtility.DestroyLoadingIcon();
        }
        else if (result.Cancelled)
        {
            ValnorexUtility.DestroyLoadingIcon();
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            if (mFBCallback != null)
            {
                mFBCallback(true);
            }
        }
    }

    public void PlayerDetails(IGraphResult result)
    {
        if (mFBCallback != null)
        {
            mFBCallback(result);
        }
    }

    public void PlayerFriends(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            if (mFBCallback != null)
            {
                // A failed friends query reaches the caller as null instead of a result.
                mFBCallback(null);
            }
        }
        else
        {
            if (mFBCallback != null)
            {
                mFBCallback(result);
            }
        }
    }

    void ProfilePhotoCallback(IGraphResult result)
    {
        // The delegate is called only when there is no error and a texture came back; otherwise
        // HandleResult only inspects the result.
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            if (mFBCallback != null)
            {
                mFBCallback(result);
            }
         }
        else
        {
            HandleResult(result);
        }
    }

    public void HandleResult(IResult result)
    {
        if (result == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
        }
        else if (result.Cancelled)
        {
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
        }
    }

    public void OnPublishPermissionsCallback(IResult result)
    {
        if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
            if (result.ResultDictionary.ContainsKey("permissions"))
            {
                // The permissions entry is turned into a string and searched for the substring
                // publish_actions.
                string permissions = result.ResultDictionary["permissions"].ToString();

                if (permissions.Contains("publish_actions"))
                {
                    StartCoroutine(TakeScreenshot());
                    return;
                }
            }

            ValnorexUtility.DestroyLoadingIcon();
        }
        else
        {
            ValnorexUtility.DestroyLoadingIcon();
        }
    }

    public void ShareScreenCallback(IResult result)
    {
        if (result == null)
        {
            ValnorexUtility.DestroyLoadingIcon();
            return;
        }

        // Error and success leave the loading icon to the callback's receiver; cancel and empty
        // results remove it here without calling back.
        if (!string.IsNullOrEmpty(result.Error))
        {
            if (mFBCallback != null)
            {
                mFBCallback(false);
            }
        }
        else if (result.Cancelled)
        {
            ValnorexUtility.DestroyLoadingIcon();
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            if (mFBCallback != null)
            {
                mFBCallback(true);
            }
        }
        else
        {
            ValnorexUtility.DestroyLoadingIcon();
        }
    }
}
