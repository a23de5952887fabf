/*
 * Turns a set of question IDs into the path "questions_by_ids/<id>,<id>,...".
 */
using UnityEngine;

public class WebServiceGetQuestionsFromID : WebServiceObject
{
    string mMethodData = "questions_by_ids";

	public void GetQuestions(WsWebServiceType webServiceType, QuestionIDS questionIDs, WebServiceDelegate GetQuestionsCallback)
	{
		mWebServiceData.mWebServiceType = webServiceType;

        string strIDs = string.Empty;
        for (int i=0; i<questionIDs.mQuestionsData.mQuestionID.Length; i++)
        {
            strIDs += questionIDs.mQuestionsData.mQuestionID[i].mID.ToString() + ",";
        }
        // Removes the comma left after the last ID, e.g. 4, 7 and 9 give "4,7,9"; an empty ID
        // array leaves "questions_by_ids/".
        strIDs = strIDs.TrimEnd(',');
        mWebServiceData.mMethodData = mMethodData + "/" + strIDs;
		mWebServiceData.mCallback = GetQuestionsCallback;
	}
}
