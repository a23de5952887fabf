/*
 * XML mapping for a question reply: a Response with success flag, count and a data element whose
 * datum children each become a QuestionAndAnswer with id, question text, one correct answer, six
 * wrong answers, category and created and modified stamps.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute(TypeName = "Response")]
public class QuestionAndAnswers
{
    [XmlElementAttribute(ElementName = "success")]
    public string mSuccess;

    /// <summary>
    /// The count is kept as text here, while QuestionIDS parses its count as an int.
    /// </summary>
    [XmlElementAttribute(ElementName = "count")]
    public string mCount;

    [XmlElementAttribute(ElementName = "data")]    
    public QuestionAndAnswerData mQuestionAndAnswer;
}

[System.Serializable]
public class QuestionAndAnswerData
{
    [XmlElementAttribute(ElementName = "datum")]
    public QuestionAndAnswer[] mQuestionAndAnswer;
}

[System.Serializable]
public class QuestionAndAnswer
{
    [XmlElementAttribute(ElementName = "id")]
    public int mID;

    [XmlElementAttribute(ElementName = "question")]
    public string mQuestion;

    [XmlElementAttribute(ElementName = "correct_answer")]
    public string mCorrectAnswer;

    /// <summary>
    /// Each wrong answer is a separate element; a missing one leaves its field null.
    /// </summary>
    [XmlElementAttribute(ElementName = "wrong_answer1")]
    public string mWrongAnswer1;

    [XmlElementAttribute(ElementName = "wrong_answer2")]
    public string mWrongAnswer2;

    [XmlElementAttribute(ElementName = "wrong_answer3")]
    public string mWrongAnswer3;

    [XmlElementAttribute(ElementName = "wrong_answer4")]
    public string mWrongAnswer4;

    [XmlElementAttribute(ElementName = "wrong_answer5")]
    public string mWrongAnswer5;

    [XmlElementAttribute(ElementName = "wrong_answer6")]
    public string mWrongAnswer6;

    [XmlElementAttribute(ElementName = "category")]
    public string mCategory;

    /// <summary>
    /// Both stamps are kept as raw text and not parsed.
    /// </summary>
    [XmlElementAttribute(ElementName = "created")]
    public string mCreatedDate;

    [XmlElementAttribute(ElementName = "modified")]
    public string mModifiedDate;
}
