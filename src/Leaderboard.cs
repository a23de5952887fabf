/*
 * XML mapping for a leaderboard reply: a Response root with status, the user's rank and a data
 * element whose datum children each carry a name, points and level.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlRootAttribute(ElementName = "Response")]
public class Leaderboard
{
	[XmlElementAttribute(ElementName="status")]
    public string mStatus;

    [XmlElementAttribute(ElementName = "user_rank")]
    public int mRank;

    [XmlElementAttribute(ElementName = "data")]
	public LeaderboardInfo mLeaderboardInfo;
}

[System.Serializable]
public class LeaderboardInfo
{
    /// <summary>
    /// XmlElement on an array maps the repeated datum children directly, with no extra wrapper
    /// element.
    /// </summary>
    [XmlElementAttribute(ElementName = "datum")]
	public LeaderboardData[] mLeaderboardData;
}

[System.Serializable]
public class LeaderboardData
{
    [XmlElementAttribute(ElementName = "name")]
    public string mName;

	[XmlElementAttribute(ElementName = "points")]
    public int mPoints;

	[XmlElementAttribute(ElementName = "level")]
	public int mLevel;
}
