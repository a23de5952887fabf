/*
 * Fetches a user's achievements from a web service, parses the XML reply and caches it by user ID,
 * then optionally notifies a scene object. The callback stores the parsed UserAchievements under
 * the user ID that was passed as user data, then sends mMessage to mMessageObject.
 * GetUserAchievements reads that cache afterwards, and GetUserBadgeData searches a result's badges
 * by category, ignoring case. The classes below map the reply's Response, badges and badge
 * elements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AchievementManager  {

    /// <summary>
    /// Created on the first GetInstance call; the private constructor keeps other code from making
    /// a second instance.
    /// </summary>
    private static AchievementManager mAchievementManager;
    /// <summary>
    /// A later successful reply for the same user ID replaces the earlier entry.
    /// </summary>
    private Dictionary<string, UserAchievements> mAchievementsDictionary = new Dictionary<string, UserAchievements>();

    /// <summary>
    /// When set, the callback sends mMessage to this object after each reply is stored.
    /// </summary>
    public GameObject mMessageObject;
    public string mMessage;

    private AchievementManager()
    {
    }

    public static AchievementManager GetInstance()
    {
        if(mAchievementManager == null)
        {
            mAchievementManager = new AchievementManager();
        }

        return mAchievementManager; 
    }

    public IEnumerator GetAchievements(string userID)
    {
        WebServiceGetAchievements getAchievements = new WebServiceGetAchievements();
        // The user ID goes in twice: once for the request and once as user data, so the callback
        // knows which key to store under.
        getAchievements.GetAchievements(WsWebServiceType.WS_GET_ACHIEVEMENTS, userID, WebServiceGetAchievementCallback, userID);
        return getAchievements.DoGet();
    }

    public UserAchievements GetUserAchievements(string userId)
    {
        // The Dictionary indexer throws KeyNotFoundException if no reply has been stored for
        // userId yet.
        return mAchievementsDictionary[userId];
    }

    void WebServiceGetAchievementCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
    {
        // Failed replies and other request types are ignored, so the cache keeps any earlier
        // value.
        if(successType == WsWebServiceSuccessType.WS_SUCCESS)
        {
            if(type == WsWebServiceType.WS_GET_ACHIEVEMENTS)
            {
                UserAchievements userAchievements = ValnorexUtility.DesrializeXML<UserAchievements>(data);

                string userID = (string)userData;
                mAchievementsDictionary[userID] = userAchievements;

                if(mMessageObject != null)
                {
                    mMessageObject.SendMessage(mMessage);
                }
            }                
        }
    }

    public UserBadgeData GetUserBadgeData(UserAchievements achievements, string name)
    {
        if (achievements != null)
        {
            // Returns the first badge whose title matches, so "Quiz" finds a title of "QUIZ";
            // returns null when achievements is null or nothing matches.
            for (int i = 0; i < achievements.mUserBadges.mBadgeData.Length; ++i)
            {
                if (achievements.mUserBadges.mBadgeData[i].mCategory.ToLower() == name.ToLower())
                {
                    return achievements.mUserBadges.mBadgeData[i];
                }
            }
        }

        return null;
    }
} 

[System.Serializable]
public class UserAchievementData
{

}

[XmlRootAttribute(ElementName = "Response")]
public class UserAchievements
{
    [XmlElementAttribute(ElementName = "status")]
    public string mStatus;

    [XmlElementAttribute(ElementName = "level")]
    public int mLevel;

    [XmlElementAttribute(ElementName = "rank")]
    public string mRank;

    [XmlElementAttribute(ElementName = "badges")]
    public UserBadges mUserBadges;
}

[System.Serializable]
public class UserBadgeData
{
    [XmlElementAttribute(ElementName = "title")]
    public string mCategory;

    [XmlElementAttribute(ElementName = "badge")]
    public int mBadge;
}

[System.Serializable]
public class UserBadges
{
    [XmlElementAttribute(ElementName = "badge")]
    public UserBadgeData[] mBadgeData;
}
