/*
 * Base for every request type: a subclass fills the per-instance WebServiceData, and then a
 * MonoBehaviour runs DoGet or DoPost as a coroutine. Each coroutine joins the base URL and method
 * path, sends the API-key header, waits for the response, marks the object complete and passes the
 * result type, response text and caller data to the callback. The call count and total time are
 * static, so all instances share them.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class WebServiceObject
{
    protected WebServiceData mWebServiceData = new WebServiceData();
    /// <summary>
    /// Read once when the type first initializes; the QUIZ_API_URL environment variable overrides
    /// the built-in base.
    /// </summary>
    protected static string mURL = System.Environment.GetEnvironmentVariable("QUIZ_API_URL") ?? "https://quiz-api.example/ind_nw/api";
    static string mKey = "VALNOREX-X-API-KEY";
    static string mValue = "YOUR_API_KEY";

    /// <summary>
    /// Incremented when each request starts, so requests that never finish are counted too.
    /// </summary>
    static int mCallCount;
    /// <summary>
    /// Summed in seconds of Time.time, which is scaled game time sampled per frame, not wall-clock
    /// time.
    /// </summary>
    static float mTotalTimeForAws;

    /// <summary>
    /// Set once a response arrives and never reset, so a reused object reports complete from then
    /// on.
    /// </summary>
    bool mIsCompleted = false;

	public bool pIsCompleted
	{
		get
		{
			return mIsCompleted;
		}
	}

	public IEnumerator DoPost()
	{
        mCallCount++;
        WWWForm postData = new WWWForm();
        // Requires mPostData to be set, which only the Post subclasses do.
        List<string> keys = new List<string>(mWebServiceData.mPostData.Keys);
		for (int i=0; i<keys.Count ;i++) 
		{
            string data = mWebServiceData.mPostData[keys[i]];
            postData.AddField(keys[i],data);
		}
        string strURL = mURL + "/" + mWebServiceData.mMethodData;
        // The using block disposes the request after the callback has read its text.
        using (UnityWebRequest wwwRequest = UnityWebRequest.Post(strURL, postData))
        {
            wwwRequest.SetRequestHeader(mKey, mValue);
            wwwRequest.downloadHandler = new DownloadHandlerBuffer();
            //call back

            float dStartTime = Time.time;
            yield return wwwRequest.Send();
            // A network or HTTP error is reported as WS_FAILED, with whatever text came back.
            if (wwwRequest.isDone)
            {
                float dEndTime = Time.time;
                mIsCompleted = true;
                // Success means an empty error string; on failure the callback still receives any
                // body text that came back.
                mWebServiceData.mCallback(mWebServiceData.mWebServiceType, string.IsNullOrEmpty(wwwRequest.error) ? WsWebServiceSuccessType.WS_SUCCESS : WsWebServiceSuccessType.WS_FAILED, wwwRequest.downloadHandler.text, mWebServiceData.mUserData);
                mTotalTimeForAws += (dEndTime - dStartTime);
            }
        }
	}

    public IEnumerator DoGet()
    {
        mCallCount++;
        string strURL = mURL + "/" + mWebServiceData.mMethodData;
        using (UnityWebRequest wwwRequest = UnityWebRequest.Get(strURL))
        {
            wwwRequest.SetRequestHeader(mKey, mValue);
            wwwRequest.downloadHandler = new DownloadHandlerBuffer();
            float dStartTime = Time.time;
            yield return wwwRequest.Send();
            if (wwwRequest.isDone)
            {
                float dEndTime = Time.time;
                mIsCompleted = true;
                // Unlike DoPost, a null callback is skipped here, so the request still completes
                // and its time is counted.
                if (mWebServiceData.mCallback != null)
                {
                    mWebServiceData.mCallback(mWebServiceData.mWebServiceType, string.IsNullOrEmpty(wwwRequest.error) ? WsWebServiceSuccessType.WS_SUCCESS : WsWebServiceSuccessType.WS_FAILED, wwwRequest.downloadHandler.text, mWebServiceData.mUserData);
                }
                mTotalTimeForAws += (dEndTime - dStartTime);
            }
        }
    }

    public static void PrintCallCount()
    {
    }
}
