/*
 * Plain data containers for XmlSerializer. Each public field is bound by XmlElement to a
 * lower-case, underscored element name, and [System.Serializable] also lets Unity serialize them.
 * ProfileData nests one LevelData and one RankData element, and CategoryInfo holds the
 * per-category records.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class ProfileData
{
    /// <summary>
    /// A response must match the XML element names, not the m-prefixed field names. An element with
    /// no matching field is skipped, and a field whose element is absent keeps its default of null
    /// or 0.
    /// </summary>
    [XmlElement(ElementName = "name")]
    public string mUserName;
    [XmlElement(ElementName = "user_id")]
    public string mUserId;
    [XmlElement(ElementName = "total_questions")]
    public int mTotalQuestions;
    [XmlElement(ElementName = "total_right_answers")]
    public int mTotalCorrectAnswers;
    [XmlElement(ElementName = "total_points")]
    public int mTotalPoints;
    [XmlElement(ElementName = "total_time")]
    public int mTotalPlayedTime;
    [XmlElement(ElementName = "total_game")]
    public int mTotalPlayedGames;
    [XmlElement(ElementName = "total_game_won")]
    public int mWon;
    [XmlElement(ElementName = "total_game_lost")]
    public int mLost;
    [XmlElement(ElementName = "level")]
    public int mGameLevel;
    [XmlElement(ElementName = "highest_streaks")]
    public int mStreaks;
    [XmlElement(ElementName = "leveldata")]
    public LevelData mLevelData;
    [XmlElement(ElementName = "rankdata")]
    public RankData mRankData;
}
[System.Serializable]
public class LevelData
{
    [XmlElement(ElementName = "min_level_points")]
    public int mMinLevelPoints;
    [XmlElement(ElementName = "max_level_points")]
    public int mMaxLevelPoints;
}
[System.Serializable]
public class RankData
{
    [XmlElement(ElementName = "rank")]
    public string mRank;
    [XmlElement(ElementName = "min_level")]
    public int mMinLevel;
    [XmlElement(ElementName = "max_level")]
    public int mMaxLevel;
    [XmlElement(ElementName = "min_points")]
    public int mMinPoints;
    [XmlElement(ElementName = "max_points")]
    public int mMaxPoints;
}
[System.Serializable]
public class CategoryData
{
    [XmlElement(ElementName = "category")]
    public string mCategory;
    [XmlElement(ElementName = "total_questions")]
    public int mTotalQuestions;
    [XmlElement(ElementName = "total_right_answers")]
    public int mTotalCorrectAnswers;
    [XmlElement(ElementName = "total_points")]
    public int mTotalPoints;
    [XmlElement(ElementName = "total_time")]
    public int mTotalTime;
    [XmlElement(ElementName = "total_game_won")]
    public int mTotalGamesWon;
    [XmlElement(ElementName = "total_game_lost")]
    public int mTotalGamesLost;
}
[System.Serializable]
public class CategoryInfo
{
    /// <summary>
    /// XmlElement on an array makes each CategoryData a repeated category_datum element directly
    /// under the parent, with no wrapping array element around them.
    /// </summary>
    [XmlElement(ElementName = "category_datum")]
    public CategoryData[] mCategoryData;
}
