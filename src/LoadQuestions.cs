/*
 * Copies a question database from streaming assets into persistent storage when the copy there is
 * missing or older, then initialises it. On Start it sends four web service requests that share
 * one callback. Only the question-ID reply leads anywhere: it triggers a second request for the
 * questions themselves. QuestionsAndAnswers holds one question, its answer texts and a
 * right-answer index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class QuestionsAndAnswers
{
    public string mQuestions;
    public List<string> mAnswers;
    public int mRightAnswerIndex;
}

public class LoadQuestions : MonoBehaviour
{
    /// <summary>
    /// Set to false when SetDataBase cannot read or find the source database.
    /// </summary>
    [HideInInspector]
    public bool mCanExQuery;

    public string _PathDB = @"TriviaQuestions.db";
    string mPathDB, mSourceDB;

    /// <summary>
    /// The database must be copied into place before DataBaseHandler is initialised on the
    /// persistent path.
    /// </summary>
    public void SetAndInitDB(string dbName)
    {
        SetDataBase(dbName);
        ProbabilityEngine.DataBaseHandler.InitializeDB(mPathDB, true);
    }

    /// <summary>
    /// Copies when the persistent file is missing or its write time is older than the source's.
    /// Sources containing "://", as streaming assets are inside an Android build, are read with
    /// WWW, blocking until isDone. Local sources are copied with overwrite.
    /// </summary>
    public void SetDataBase(string dbName)
    {
        mPathDB = Application.persistentDataPath + "/" + dbName;
        mSourceDB = Application.streamingAssetsPath + "/" + dbName;
        if (!File.Exists(mPathDB) ||
            File.GetLastWriteTimeUtc(mSourceDB) > File.GetLastWriteTimeUtc(mPathDB))
            if (mSourceDB.Contains("://"))
            {
                WWW www = new WWW(mSourceDB);
                while (!www.isDone) { }
                if (string.IsNullOrEmpty(www.error))
                    File.WriteAllBytes(mPathDB, www.bytes);
                else
                    mCanExQuery = false;
                www.Dispose();
            }
            else if (File.Exists(mSourceDB))
                File.Copy(mSourceDB, mPathDB, true);
            else
                mCanExQuery = false;
    }

    void Start()
    {
        // 1. Get question ID's w.r.t level and category
        WebServiceGetQuestionIDs getIDs = new WebServiceGetQuestionIDs();
        getIDs.GetQuestions(WsWebServiceType.WS_GET_QUESTION_IDS, null, "1", WebServiceGetQuestionIDsCallback);
        StartCoroutine(getIDs.DoGet());

        // 2. Get achievements
        WebServiceGetAchievements getAchievements = new WebServiceGetAchievements();
        getAchievements.GetAchievements(WsWebServiceType.WS_GET_ACHIEVEMENTS, "test1", WebServiceGetQuestionIDsCallback, "test1");
        StartCoroutine(getAchievements.DoGet());

        // 3. Create user
        WebServicePostCreateUser createUser = new WebServicePostCreateUser();
        createUser.CreateUser(WsWebServiceType.WS_POST_CREATE_USER, "player1", "player1@mail.example", "male", 1, "facebook_player1", "12345", WebServiceGetQuestionIDsCallback);
        StartCoroutine(createUser.DoPost());

        // 4. Get user profile
        WebServiceGetUserProfile getUserProfile = new WebServiceGetUserProfile();
        getUserProfile.GetProfile(WsWebServiceType.WS_GET_USER_PROFILE, "facebook_player1", WebServiceGetQuestionIDsCallback);
        StartCoroutine(getUserProfile.DoGet());
    }

    /// <summary>
    /// Shared callback that dispatches on the service type. The question-ID reply is deserialised
    /// from XML and used to request the questions by ID, whose reply goes to
    /// WebServiceGetQuestionsFromIDsCallback.
    /// </summary>
    private void WebServiceGetQuestionIDsCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
    {
        if (type == WsWebServiceType.WS_GET_QUESTION_IDS)
        {
            QuestionIDS questionIDS = ValnorexUtility.DesrializeXML<QuestionIDS>(data);

            // 2. Get question from ID's received from server
            WebServiceGetQuestionsFromID getQuestionFromIDs = new WebServiceGetQuestionsFromID();
            getQuestionFromIDs.GetQuestions(WsWebServiceType.WS_GET_QUESTIONS_FROM_IDS, questionIDS, WebServiceGetQuestionsFromIDsCallback);
            StartCoroutine(getQuestionFromIDs.DoGet());
        }

        if (type == WsWebServiceType.WS_GET_ACHIEVEMENTS)
        {
        }

        if (type == WsWebServiceType.WS_POST_CREATE_USER)
        {
        }

        if (type == WsWebServiceType.WS_GET_USER_PROFILE)
        {
        }
    }

    private void WebServiceGetQuestionsFromIDsCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
    {
    }
}
