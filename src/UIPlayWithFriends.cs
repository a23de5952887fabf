/*
 * Each friend row shows a Facebook friend's name and picture, switches between online and offline
 * looks, and sends a play invite through PlayWithFriendsHandler when clicked. FBPictureCallback
 * holds the row and forwards the Graph API picture result to it.
 */
using UnityEngine;
using UnityEngine.UI;
using AppWarp;
using Facebook;
using Facebook.Unity;

public class UIPlayWithFriends : MonoBehaviour 
{
	public Image _FBImage;
	public Text _Level, _Rank, _Name;
	public Image _PlayerBg;
	private string mFBID, mFBName;

	public string pFBID
    {
		get
		{
			return mFBID;
		}
		set
		{
			mFBID = value;
		}
	}

	public string pFBName
	{
		get
		{
			return mFBName;
		}
		set
		{
			mFBName = value;
		}
	}

	public void InitializeFriendProfile()
	{
		_Name.text = pFBName;
		GetPicture();
		// The row button starts disabled and only becomes clickable when SetAvailableOnline runs.
		_FBImage.transform.parent.gameObject.GetComponent<Button>().interactable = false;
	}

	public void SetAvailableOnline()
	{
		_FBImage.color = Color.white;
		_FBImage.transform.parent.gameObject.GetComponent<Button>().interactable = true;
		_PlayerBg.color = Color.green;
	}

	public void SetAvailableOffline()
	{
		_FBImage.color = Color.gray;
		_FBImage.transform.parent.gameObject.GetComponent<Button>().interactable = false;
		_PlayerBg.color = Color.red;
	}

	void GetPicture()
	{
		FBPictureCallback callbackObj = new FBPictureCallback();
		callbackObj.mPlayWithFriends = this;
		// Requests a 240x240 picture; FBPictureCallback drops the result when its row compares to
		// null, which in Unity also covers a destroyed row.
		FB.API("/"+mFBID+"/picture?width=240&height=240",  HttpMethod.GET,  new FacebookDelegate<IGraphResult>(callbackObj.OnGetPictureCallback), null);
	}

	public void OnGetPictureCallback(IGraphResult result) 
	{
		// On an error or a missing texture, the current sprite is kept.
		if (result != null && string.IsNullOrEmpty(result.Error) && result.Texture != null)
		{
			_FBImage.sprite = Sprite.Create(result.Texture,new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	public void OnBtnClicked()
	{
	    AudioManager.pAudioManager.OnBtnClick();
		UserProfile profile = ProfileManager.GetInstance().GetProfile(true);
		// The receiver's multiplayer name is built as name + "_" + ID, so name N and ID 42 give
		// "N_42"; the sender name comes from the local profile.
		PlayWithFriendsHandler.Instance.Invite(mFBName + "_" + mFBID, profile.mProfileData.mUserName, mFBName);
		AnalyticsHandler.Instance.LogEvent("BtnClick", "Clicked", "FriendIcon", 1);
	}
}

public class FBPictureCallback
{
	public UIPlayWithFriends mPlayWithFriends;
	public void OnGetPictureCallback(IGraphResult result) 
	{
		if(mPlayWithFriends != null)
		{
			mPlayWithFriends.OnGetPictureCallback(result);
		}
	}
}
