/*
 * Runs the login sequence from the first screen to the main menu. Start clears the stored user and
 * initializes the Facebook SDK when online. The login button then either sends the inspector name
 * and id (in the editor) or goes through Facebook login and a Graph request for the player's
 * details. Both paths post a create-user request; WebServiceCallback chains its success into a
 * profile fetch, and that into the AppWarp connect, which registers this object on AppWarpHandler.
 * LoadMainMenu continues with achievements and the profile picture before opening PfUIMainMenu,
 * and any web failure ends in OnConnectFailed.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
//
// This class includes all logic for starting up and
// re-connect
//
public class StartUp : MonoBehaviour
{
    /// <summary>
    /// Editor-only identity. In the editor, login skips Facebook and sends this name and id, with
    /// an email built from the name and access token "0".
    /// </summary>
    public string _UserID = "ValnorexPlayer";
    public string _UserName = "Valnorex";

    public GameObject _TapTxtPanel;
    public GameObject _LoginButton;

    public string _AlvilinKey = "YOUR_CLIENT_KEY";

    /// <summary>
    /// Set only by OnInitComplete. Until then a device login runs Initialize first.
    /// </summary>
    bool mInitialize = false;
    /// <summary>
    /// Set when login is pressed before Facebook init has finished, so that OnInitComplete
    /// re-enters OnLoginBtnClicked to carry on.
    /// </summary>
    bool mCallLoginOnInitComplete = false;


    void Start()
    {
        // Cleared on start so that no identity from an earlier session reaches the next web
        // requests.
        GlobalContext.mUserId = string.Empty;
        GlobalContext.localUsername = string.Empty;

        // When offline, the SDK stays uninitialized. A later login press finds mInitialize false
        // and calls Initialize at that point.
        if (ValnorexUtility.HasInternet())
        {
            Initialize();
        }

        AnalyticsHandler.Instance.LogScreen("Login");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackBtnClicked();
        }
    }


    public void Initialize()
    {
        if (!FB.IsInitialized) 
        {
            FBHandler.Instance.InitFB(OnInitComplete);
        } 
        else 
        {
            // A null result tells OnInitComplete not to swap the login button for the tap panel.
            OnInitComplete(null);
        }
    }

    public void OnLoginBtnClicked()
    {
        AudioManager.pAudioManager.OnBtnClick ();
        if (ValnorexUtility.HasInternet())
        {

            // The editor path bypasses the Facebook SDK entirely and goes straight to CreateUser.
            if (Application.isEditor)
            {    
                GlobalContext.localUsername = _UserName;
                GlobalContext.mUserId = _UserID;
                CreateUser(_UserName, _UserName + "@facebook.com", "male", _UserID, "0");
            }
            else if (mInitialize)
            {
                // An existing Facebook session skips the login dialog.
                if (FBHandler.Instance.IsLoggedIn)
                {
                    OnLoginComplete(true);
                }
                else
                {
                    FBHandler.Instance.Login(OnLoginComplete);
                }
            }
            else
            {
                mCallLoginOnInitComplete = true;
                Initialize();
            }

            // Shown on every online path; it is removed in GetProfilePicComplete or
            // OnConnectFailed, which a failed web call also reaches.
            ValnorexUtility.ShowLoadingIcon();
        }
        else
        {
            DialogBox.Show("Connection lost. Please check your connection and try again.", "OK", string.Empty, gameObject);
        }
    }

    public void OnInitComplete(object result)
    {
         // Only a real init callback with a live session swaps the UI.
         if(FBHandler.Instance.IsLoggedIn && result != null)
        {
            _LoginButton.SetActive(false);
            _TapTxtPanel.SetActive(true);
        }

        mInitialize = true;

        if (mCallLoginOnInitComplete)
        {
            OnLoginBtnClicked();
        }
    }


    private void OnLoginComplete(object inResult)
    {
        // The callback must pass a boxed bool; any other value makes this cast throw.
        bool result = (bool)inResult;
        if (result)
        {
            FBHandler.Instance.GetPlayerDetails(GetPlayerDetailsComplete);
        }
        else
        {
            DialogBox.Show("Login failed.", "OK", string.Empty, gameObject);
            // user cancelled login
        }
    }

    private void GetFriendsListComplete(object result)
    {      
 
    }

    private void GetPlayerDetailsComplete(object result)
    {
        // fbid is stored first because the username below appends it. For example, name "Player"
        // and id "42" give "Player_42".
        GlobalContext.fbid = GetStringFromGraphResult(result, "id");
        string name = GetStringFromGraphResult(result, "name");
        GlobalContext.localUsername = GetStringFromGraphResult(result, "name") + "_"+ GlobalContext.fbid;
        string email = GetStringFromGraphResult(result, "email");
        string gender = GetStringFromGraphResult(result, "gender");

        // Users Location
        object location = GetDataFromGraphResult(result, "location");

        if (location != null)
        {
            // Location is used only when it arrives as a dictionary holding a "name" entry.
            // Otherwise localplayerLocation keeps its earlier value.
            Dictionary<string, object> dict = location as Dictionary<string, object>;

            if (dict != null && dict.ContainsKey("name"))
            {
                GlobalContext.localplayerLocation = dict["name"].ToString();
            }
        }

        CreateUser(name, email, gender, GlobalContext.fbid, FBHandler.Instance.GetAccessToken());
    }

    public string GetStringFromGraphResult(object result, string key)
    {
        // result must be an IGraphResult or this cast throws. A missing key or a null value yields
        // an empty string.
        IGraphResult graphResult = (IGraphResult)result;
        object val;
        graphResult.ResultDictionary.TryGetValue(key, out val);

        string data = string.Empty;
        if (val != null)
        {
            data = val.ToString();
        }

        return data;
    }

    public object GetDataFromGraphResult(object result, string key)
    {
        IGraphResult graphResult = (IGraphResult)result;
        object val;
        graphResult.ResultDictionary.TryGetValue(key, out val);

        return val;
    }


    private void CreateUser(string userName, string email, string gender, string fbId, string accessToken)
    {
        WebServicePostCreateUser postRequest = new WebServicePostCreateUser();
        postRequest.CreateUser(WsWebServiceType.WS_POST_CREATE_USER, userName, email, gender, 1, fbId , accessToken, WebServiceCallback);
        StartCoroutine(postRequest.DoPost());
    }

    /// <summary>
    /// Create-user success chains into the profile fetch, whose success chains into the AppWarp
    /// connect; a failure ends the login as a failed connect does.
    /// </summary>
    private void WebServiceCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
    {
        //Select Service type
        if (successType == WsWebServiceSuccessType.WS_SUCCESS)
        {
            if (type == WsWebServiceType.WS_POST_CREATE_USER)
            {
                // The profile request that follows needs the server's user id from the create
                // response.
                UserData createData = ValnorexUtility.DesrializeXML<UserData>(data);

                GlobalContext.mUserId = createData.mID;

                WebServiceGetUserProfile profileRequest = new WebServiceGetUserProfile();
                profileRequest.GetProfile(WsWebServiceType.WS_GET_USER_PROFILE, GlobalContext.mUserId, WebServiceCallback);
                StartCoroutine(profileRequest.DoGet());
            }

            if (type == WsWebServiceType.WS_GET_USER_PROFILE)
            {
                UserProfile userInfo = ValnorexUtility.DesrializeXML<UserProfile>(data);
                // The profile is flagged local and tagged with the Facebook id before
                // ProfileManager stores it.
                userInfo.mLocal = true;
                userInfo.mFBId = GlobalContext.fbid;
                ProfileManager.GetInstance().AddProfileData(userInfo);

                OnAppwarpConnect();
            }
        }
        else
        {
            OnConnectFailed();
        }
    }


    public void OnAppwarpConnect()
    {
        // Registering this object lets AppWarpHandler report back to the login. OnDestroy clears
        // the reference.
        AppWarpHandler.Instance._Login = this;
        AppWarpHandler.Instance.Connect();
    }


    public void LoadMainMenu()
    {
        AchievementManager achievementManager = AchievementManager.GetInstance();

        // The achievement manager is told by name which method to notify, so this string must stay
        // equal to OnGetAchievementCompleted.
        achievementManager.mMessage = "OnGetAchievementCompleted";
        achievementManager.mMessageObject = gameObject;
        StartCoroutine(achievementManager.GetAchievements(GlobalContext.mUserId));
    }


    public void OnGetAchievementCompleted()
    {
        InitializePlayerProfile();
    }

    private void InitializePlayerProfile()
    {
        // In the editor no picture is fetched, and the null result leaves the stored image
        // unchanged.
        if (!Application.isEditor)
        {
            FBHandler.Instance.GetProfilePic(GetProfilePicComplete);
        }
       else
        {
            GetProfilePicComplete(null);
        }
    }

    private void GetProfilePicComplete(object result)
    {
        UserProfile userProfile = ProfileManager.GetInstance().GetProfile(true);

        if (result != null)
        {
            // The sprite spans the whole returned texture and has a centred pivot.
            userProfile.mUserImage = Sprite.Create(((IGraphResult)result).Texture, (new Rect(0, 0, ((IGraphResult)result).Texture.width, ((IGraphResult)result).Texture.height)), new Vector2(0.5f, 0.5f));
        }

        ValnorexUtility.DestroyLoadingIcon();

        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        Destroy(gameObject);
    }

    public void OnBackBtnClicked()
    {
        DialogBox.Show("Are you sure you want to quit?", "Yes", "OnYesBtnClickedQuit", "No", "OnNoBtnClicked", gameObject);
    }

    void OnYesBtnClickedQuit()
    {
        Application.Quit();
    }


    public void OnConnectFailed()
    {
        ValnorexUtility.DestroyLoadingIcon();
        // Pressing OK runs OnAlreadyLoggedIn, which resets the login.
        DialogBox.Show("Connection Error! \n\n Check your internet connection.\n or\n You may be connected in some other device.", "OK", "OnAlreadyLoggedIn", gameObject);

    }

    void OnAlreadyLoggedIn()
    {

        UserProfile userProfile = ProfileManager.GetInstance().GetProfile(true);
        // The stored profile is dropped so that a retry starts with none.
        ProfileManager.GetInstance().RemoveProfileData(userProfile);

        ScreenManager.Instance.LoadScreen("PfUILogin");
        Destroy(gameObject);
        // This still runs after the Destroy above, because Unity destroys objects only at the end
        // of the frame.
        FBHandler.Instance.CallFBLogout();
    }

    void OnDestroy()
    {
        // Drops the reference set in OnAppwarpConnect so AppWarpHandler stops pointing at a
        // destroyed login.
        AppWarpHandler.Instance._Login = null;
    }
}
