/*
 * Prepares a POST to "result" that sends one game's score fields as strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebServicePostSubmitScore : WebServiceObject
{
    public string mMethodData = "result";

    public void SubmitScore(WsWebServiceType webServiceType, string userID, string category, bool hasWon, int totalQuestions, int totalTime, int totalPoints, int totalCorrectAnswers, WebServiceDelegate callBack)
    {
        mWebServiceData.mWebServiceType = webServiceType;
        Dictionary<string, string> dictPost = new Dictionary<string, string>();
        dictPost["user_id"] = userID;
        // E.g. "science" becomes "SCIENCE"; a null category throws NullReferenceException after
        // the type has already been stored.
        dictPost["category"] = category.ToUpper();
        dictPost["total_right_answers"] = totalCorrectAnswers.ToString();
        // The bool becomes "1" for a win and "0" otherwise.
        dictPost["is_won"] = hasWon == true ? "1" : "0";
        dictPost["total_questions"] = totalQuestions.ToString();
        dictPost["total_time"] = totalTime.ToString();
        dictPost["total_points"] = totalPoints.ToString();

        // Replaces any earlier fields, so each call sends only this score.
        mWebServiceData.mPostData = dictPost;
        mWebServiceData.mMethodData = mMethodData;
        mWebServiceData.mCallback = callBack;
    }
}
