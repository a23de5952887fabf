/*
 * Friend selection screen. Start asks FBHandler for the Facebook friend list, builds a
 * UIPlayWithFriends row per friend, and asks AppWarpHandler which of them are connected;
 * SetOnlineFriends then recolours the rows. Update repeats that query every
 * _OnlineFriendsPollTimer seconds, lifts the content panel while the on-screen keyboard shows, and
 * handles Escape. The search box filters rows by name prefix, and Random or Back leave for other
 * screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook;
using Facebook.Unity;
using Facebook.MiniJSON;
using AppWarp;
using System;

public class UISelectFriends : MonoBehaviour 
{
	public GameObject _FriendTemplate;
	public Image _CategoryImg;
	public Text _Title, _Description, _NoResults;
	public GameObject _ContentPanel;
	public InputField _SearchBar;
	public float _OnlineFriendsPollTimer = 20f;
	/// <summary>
	/// Parallel to friendNamesFromFB: the same index holds one friend's ID and name, and both lists
	/// feed each online poll.
	/// </summary>
	private List<string> friendIDsFromFB =new List<string>();
	private List<string> friendNamesFromFB = new List<string>();
	private List<GameObject> mFriendsList = new List<GameObject>();
	private float mOnlinePollTime;
	private bool IsKeyBoardVisible = false;

	// Use this for initialization
	void Start () 
	{
		// Registers this screen with AppWarpHandler.
		AppWarpHandler.Instance._UISelectFriends = this.gameObject;
		FBHandler.Instance.GetFriendsList(GetFriendsListComplete);
		// The icon is removed at the end of GetFriendsListComplete in every branch.
		ValnorexUtility.ShowLoadingIcon();
		_NoResults.enabled = false;
		// Resetting the handler to eNone lets Invite work from this screen.
		PlayWithFriendsHandler.Instance.Initialize();

		_SearchBar.interactable = false;
		// The search bar stays disabled for the first 1.8 seconds, then SearchBarActive is called
		// by name.
		Invoke("SearchBarActive", 1.8f);
		AnalyticsHandler.Instance.LogScreen("SelectFriends");
	}

	void SearchBarActive()
	{
		_SearchBar.interactable = true;
	}

	void Update()
	{
		mOnlinePollTime += Time.deltaTime;
		if(mOnlinePollTime >= _OnlineFriendsPollTimer)
		{
			mOnlinePollTime = 0f;
			AppWarpHandler.Instance.GetConnectedFriends(friendIDsFromFB, friendNamesFromFB);
		}

		// Escape is ignored while a loading object exists.
		if( Input.GetKeyDown(KeyCode.Escape) && ValnorexUtility.mLoadingObject == null)
		{
			OnBackBtnClicked();
		}

		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			_ContentPanel.transform.localPosition = new Vector3(0f, 520f, 0f);
		}

		if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			_ContentPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		// IsKeyBoardVisible holds the last seen state, so the panel moves once per show or hide
		// rather than every frame.
		if(TouchScreenKeyboard.visible && IsKeyBoardVisible == false)
		{
			IsKeyBoardVisible = true;
			_ContentPanel.transform.localPosition = new Vector3(0f, 520f, 0f);
		}

		if(TouchScreenKeyboard.visible == false && IsKeyBoardVisible == true)
		{
			IsKeyBoardVisible = false;
			_ContentPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	public void SetCategoryTitle(string categoryDesc, Sprite categorySprite)
	{
		_Title.text = PlayerPrefs.GetString("SelectedCategory").ToUpper();
		_Description.text = categoryDesc;
		_CategoryImg.sprite = categorySprite;
	}

	void GetFriendsListComplete(object result)
	{
		if(result != null)
		{
			object datalist;
			List<object> friendsList = new List<object>();
			
			// Parses the raw Graph JSON; rows are built only from a "friends" object holding a
			// "data" array of entries with "id" and "name".
			string rawData =((IGraphResult)result).RawResult.ToString();
			Dictionary<string, object> dict  = Json.Deserialize(rawData) as Dictionary<string, object>;	
			if(dict.TryGetValue ("friends", out datalist))
			{
				friendsList = (List<object>)(((Dictionary<string,object>)datalist)["data"]);
				int count = friendsList.Count;
				for(int i=0; i<count; i++)
				{
					string fbId = getDataValueForKey((Dictionary<string, object>)friendsList[i], "id");
					string fbNames = getDataValueForKey((Dictionary<string, object>)friendsList[i], "name");
					// Entries are appended without clearing the lists.
					friendIDsFromFB.Add(fbId);
					friendNamesFromFB.Add(fbNames);
				}
				CreateFriendList(friendIDsFromFB, friendNamesFromFB);
			}
			
		}
		else if(Application.isEditor)
		{
			// In the editor, with no result, five entries share one fixed ID and get names with a
			// random 1 to 49 prefix.
			List<string> friendIDsList = new List<string>();
			List<string> friendNameList = new List<string>();
			for(int i = 0; i < 5; i++)
			{
				string id = "12312214454566";
				string username = UnityEngine.Random.Range(1, 50) + "bfnmsbdm";
				friendIDsList.Add(id);
				friendNameList.Add(username);
			}
			CreateFriendList(friendIDsList, friendNameList);
		}
		ValnorexUtility.DestroyLoadingIcon();
	}
	
	/// <summary>
	/// A missing key yields an empty string; a present value is cast to string.
	/// </summary>
	string getDataValueForKey(Dictionary<string, object> dict, string key)
	{	
		object retval;
		if( dict.TryGetValue(key, out retval) )
		{
			return (string)retval;
		}
		return string.Empty;
	}

	public void CreateFriendList(List<string> fbIDList, List<string> fbNameList)
	{
		for(int i = 0; i < fbIDList.Count; i++)
		{
			GameObject friendGo = (GameObject) Instantiate(_FriendTemplate);
			friendGo.SetActive(true);
			friendGo.transform.SetParent(_FriendTemplate.transform.parent);
			friendGo.transform.localScale = Vector3.one;
			UIPlayWithFriends playWithFriends = friendGo.GetComponent<UIPlayWithFriends>();
			playWithFriends.pFBID = fbIDList[i];
			playWithFriends.pFBName = fbNameList[i];
			playWithFriends.InitializeFriendProfile();
			mFriendsList.Add(friendGo);
		}

		// The online check runs as soon as the rows exist, before the first poll interval passes.
		AppWarpHandler.Instance.GetConnectedFriends(fbIDList, fbNameList);
	}

	public void SetOnlineFriends(List<string> fbIDList)
	{
		// Every row is reset to offline first, so a friend missing from the latest list turns gray
		// on that update.
		for(int i = 0; i < mFriendsList.Count; i++)
		{
			mFriendsList[i].GetComponent<UIPlayWithFriends>().SetAvailableOffline();
		}

		for(int j = 0; j < fbIDList.Count; j++)
		{
			for(int i = 0; i < mFriendsList.Count; i++)
			{
				if(mFriendsList[i].GetComponent<UIPlayWithFriends>().pFBID == fbIDList[j])
				{
					mFriendsList[i].GetComponent<UIPlayWithFriends>().SetAvailableOnline();
				}
			}
		}
	}

	public void OnRandomOpponent()
	{
		AnalyticsHandler.Instance.LogEvent("BtnClick", "Clicked", "Random", 1);
		AudioManager.pAudioManager.OnBtnClick();
		GameObject go = ScreenManager.Instance.LoadScreen("PfUIMatchMaking");
		AppWarpHandler.Instance._MatchMaking = go.GetComponent<UIMatchMaking>();
		Destroy(this.gameObject);
	}

	public void OnSearchStringChanged(InputField searchField)
	{
		string typedString = searchField.text;
		int foundCnt = 0;
		
		for(int i = 0; i < mFriendsList.Count; i++)
		{
			// The prefix compare is case-insensitive: typing "jo" keeps "John" and "Joanna". Empty
			// text matches every row, and text longer than a name can never match it.
			int len = typedString.Length;
			if(len > mFriendsList[i].GetComponent<UIPlayWithFriends>().pFBName.Length)
			{
				len = mFriendsList[i].GetComponent<UIPlayWithFriends>().pFBName.Length;
			}

			if(mFriendsList[i].GetComponent<UIPlayWithFriends>().pFBName.Substring(0, len).ToLower()
			   == typedString.ToLower())
			{
				foundCnt += 1;
				mFriendsList[i].SetActive(true);
			}
			else
			{
				mFriendsList[i].SetActive(false);
			}
		}
  
		// The no-results label also shows when there are no rows at all.
		if(foundCnt == 0)
		{
			_NoResults.enabled = true;
		}
		else
		{ 
			_NoResults.enabled = false;
		}
	}

	public void OnBackBtnClicked()
	{
		ScreenManager.Instance.LoadScreen("PfUIMainMenu");
		Destroy(this.gameObject);
	}
}
