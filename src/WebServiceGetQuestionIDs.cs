/*
 * Builds the path "questions/<level>", extending it with the category when one is given.
 */
using UnityEngine;

public class WebServiceGetQuestionIDs : WebServiceObject
{
    string mMethodData = "questions";
	public void GetQuestions(WsWebServiceType webServiceType, string category, string level, WebServiceDelegate GetQuestionsCallback)
	{
		mWebServiceData.mWebServiceType = webServiceType;
        mWebServiceData.mMethodData = mMethodData + "/" + level;
		// For example, level "2" and category "math" give "questions/2/math"; a null or empty
		// category keeps "questions/2".
		if (!string.IsNullOrEmpty(category))
		{
            mWebServiceData.mMethodData = mMethodData + "/" + level + "/" + category;
		}
		mWebServiceData.mCallback = GetQuestionsCallback;
	}
}
