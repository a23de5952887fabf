/*
 * XML mapping for a reply listing question IDs: a Response root with status, count and a data
 * element whose datum children each hold one integer id.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlRootAttribute(ElementName = "Response")]
public class QuestionIDS
{
	[XmlElementAttribute(ElementName="status")]
	public string mStatus;

	[XmlElementAttribute(ElementName="count")]
	public int mCount;

    [XmlElementAttribute(ElementName = "data")]
	public QuestionIDData mQuestionsData;
}

[System.Serializable]
public class QuestionIDData
{
    [XmlElementAttribute(ElementName = "datum")]
    public QuestionID[] mQuestionID;
}

[System.Serializable]
public class QuestionID
{
	[XmlElementAttribute(ElementName="id")]
	public int mID;
}
