/*
 * Exercises several game parts one at a time, each test starting from its own fresh game or engine
 * state. ApiRecorder repoints the static WebServiceObject URL at a local HttpListener and forwards
 * each request to the saved API address. It logs the method, raw path and response body of each
 * request so tests can look up what the game asked for and got back. The SQLite helper and the two
 * folder environment variables let the database test build bundled and local copies and inspect
 * them. The tween tests step the engine clock in 0.05 s ticks to reach chosen moments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

/// <summary>The smaller parts, each from its own start: LoadQuestions, TestTween, MultiKeyDictionary and
/// FBHandler's screenshot upload.</summary>
public class PartsTests
{
    /// <summary>Points the game's web requests at a recorder that passes them on to the API stand-in.</summary>
    sealed class ApiRecorder : WebServiceObject, IDisposable
    {
        readonly HttpListener mListener = new HttpListener();
        readonly HttpClient mClient = new HttpClient();
        readonly List<string> mLog = new List<string>();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the real API URL
        /// before the constructor replaces mURL; Dispose puts it back.
        /// </summary>
        readonly string mApiUrl = mURL;

        public ApiRecorder()
        {
            // Binding to port 0 lets the OS pick a free port, and stopping the probe frees that
            // port for the HttpListener to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            mURL = "http://127.0.0.1:" + port + "/api";
            // Starts the accept loop; Serve arms the next accept before handling the current
            // request.
            mListener.BeginGetContext(Serve, null);
        }

        void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;
            // Re-arming first lets a second request be accepted while this one is still being
            // forwarded; once Dispose closes the listener, EndGetContext throws and the loop ends
            // here.
            try { context = mListener.EndGetContext(ar); mListener.BeginGetContext(Serve, null); }
            catch (Exception) { return; }
            try { Forward(context); }
            catch (Exception) { context.Response.Abort(); }
        }

        void Forward(HttpListenerContext context)
        {
            HttpRequestMessage forward = new HttpRequestMessage(new System.Net.Http.HttpMethod(context.Request.HttpMethod),
                mApiUrl.Substring(0, mApiUrl.Length - 4) + context.Request.RawUrl);
            if (context.Request.HasEntityBody)
            {
                forward.Content = new ByteArrayContent(new BinaryReader(context.Request.InputStream).ReadBytes((int)context.Request.ContentLength64));
                forward.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
            }
            byte[] body = mClient.Send(forward).Content.ReadAsByteArrayAsync().Result;
            // The space after the path is why lookups end with a space, e.g. "GET /api/questions/1
            // " cannot match "/api/questions/10".
            lock (mLog) mLog.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + System.Text.Encoding.UTF8.GetString(body));
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Returns the earliest matching entry, or null while nothing matching has been forwarded
        /// yet, which is what the RunUntil conditions test for.
        /// </summary>
        public string Find(string start) { lock (mLog) return mLog.FirstOrDefault(l => l.StartsWith(start)); }

        public void Dispose() { mListener.Close(); mURL = mApiUrl; }
    }

    [Fact]
    public void LoadQuestionsStartAsksTheApiAndFetchesTheQuestionsOfTheIdsItGets()
    {
        Game.Start("2101:Ivo");
        using (ApiRecorder api = new ApiRecorder())
        {
            Engine.Reset();
            Engine.BuildScene(() => new GameObject("Loader").AddComponent<LoadQuestions>());
            // Waits until both the by-ids fetch and the user POST have gone through the recorder.
            Assert.True(Game.RunUntil(() => api.Find("GET /api/questions_by_ids/") != null && api.Find("POST /api/user") != null, 200f));

            // Pulls each <id> value from the first response, e.g. <id>7</id><id>12</id> gives
            // "7,12"; the next asserts expect five ids sent back in the same order.
            string ids = string.Join(",", Regex.Matches(api.Find("GET /api/questions/1 "), "<id>(\\d+)</id>").Select(m => m.Groups[1].Value));
            Assert.Equal(5, ids.Split(',').Length);
            Assert.StartsWith("GET /api/questions_by_ids/" + ids + " ", api.Find("GET /api/questions_by_ids/"));
            Assert.Contains("<question>", api.Find("GET /api/questions_by_ids/"));
            Assert.Contains("<userid>", api.Find("POST /api/user"));
            Assert.NotNull(api.Find("GET /api/achievements/test1 "));
            Assert.NotNull(api.Find("GET /api/profile/facebook_player1 "));
        }
    }

    [Fact]
    public void SetAndInitDBCopiesTheBundledDatabaseOnlyWhenMissingOrNewer()
    {
        Game.Start("2102:Ada");
        string bundled = Game.NewFolder(), local = Game.NewFolder();
        // The test relies on these variables to decide where the bundled database is read from and
        // where the local copy is written.
        Environment.SetEnvironmentVariable("QUIZ_STREAMING_ASSETS", bundled);
        Environment.SetEnvironmentVariable("QUIZ_DATA_DIR", local);
        try
        {
            Sql(bundled + "/Trivia.db", "CREATE TABLE q(text TEXT); INSERT INTO q VALUES('bundled')");
            Engine.Reset();
            LoadQuestions loader = null;
            Engine.BuildScene(() => loader = new GameObject("Db").AddComponent<LoadQuestions>());
            // Set to true first, so the later False assertion shows that SetAndInitDB itself
            // cleared it.
            loader.mCanExQuery = true;

            loader.SetAndInitDB("Trivia.db");                          // no local copy: copied
            Assert.Equal("bundled", Sql(local + "/Trivia.db", "SELECT group_concat(text) FROM q"));
            Assert.True(loader.mCanExQuery);

            Sql(local + "/Trivia.db", "INSERT INTO q VALUES('local')");
            // An hour ahead makes the local copy newer than the bundled one, so it must be kept
            // along with its extra "local" row.
            File.SetLastWriteTimeUtc(local + "/Trivia.db", DateTime.UtcNow.AddHours(1));
            loader.SetAndInitDB("Trivia.db");                          // local copy newer: kept
            Assert.Equal("bundled,local", Sql(local + "/Trivia.db", "SELECT group_concat(text) FROM q"));

            // Two hours ahead beats the local copy's one hour, so the bundled file is copied over
            // it and the "local" row disappears.
            File.SetLastWriteTimeUtc(bundled + "/Trivia.db", DateTime.UtcNow.AddHours(2));
            loader.SetAndInitDB("Trivia.db");                          // bundled one newer: copied again
            Assert.Equal("bundled", Sql(local + "/Trivia.db", "SELECT group_concat(text) FROM q"));
            Assert.True(loader.mCanExQuery);

            // Swallows whatever the call throws, so the flag and file checks still run.
            Record.Exception(() => loader.SetAndInitDB("Missing.db")); // nothing bundled
            Assert.False(loader.mCanExQuery);
            Assert.False(File.Exists(local + "/Missing.db"));
        }
        finally { Environment.SetEnvironmentVariable("QUIZ_STREAMING_ASSETS", null); }
    }

    static string Sql(string path, string command)
    {
        // Without pooling, the file is really closed when the connection is disposed, so the
        // loader can overwrite it and its write time can be changed.
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
        {
            connection.Open();
            SqliteCommand sql = connection.CreateCommand();
            sql.CommandText = command;
            // ExecuteScalar gives the first column of the first row; for CREATE or INSERT it
            // yields null, which Convert.ToString turns into "".
            return Convert.ToString(sql.ExecuteScalar());
        }
    }

    [Fact]
    public void TestTweenRunsItsFiveStepsOneAfterAnother()
    {
        Engine.Reset();
        GameObject box = null;
        Engine.BuildScene(() => { box = new GameObject("Box"); box.AddComponent<TestTween>(); });
        Transform t = box.transform;

        // Move to x 3 in 1-2 s; scale to 0.5 in 3-4 s; rotate to z 1145 in 7-9 s; move back to x -3 in
        // 10-11 s; the callback 5 s after that.
        RunTo(2.6f);
        Assert.Equal(new Vector3(3, 0, 0), t.position);
        Assert.Equal(Vector3.one, t.localScale);                      // the scale waits its own delay
        RunTo(6.5f);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), t.localScale);
        Assert.Equal(0f, t.eulerAngles.z);                             // the rotation waits its own delay
        RunTo(9.7f);
        // The rotation target of 1145 degrees is 3 × 360 + 65, so the finished rotation reads as
        // 65 in eulerAngles.
        Assert.Equal(65f, t.eulerAngles.z, 2);
        Assert.Equal(new Vector3(3, 0, 0), t.position);                // the move back waits its own delay
        RunTo(15.6f);
        Assert.Equal(new Vector3(-3, 0, 0), t.position);
        // The move back ends at 11 s and the callback comes 5 s later at 16 s, so at 15.6 s its
        // holder is still attached.
        Assert.NotNull(box.GetComponent<TweenFunc>());                 // the callback is still 5 s on
        RunTo(16.7f);
        // Only the original two components remain, so every tween component removed itself when it
        // finished.
        Assert.Equal(new[] { "Transform", "TestTween" }, box.GetComponents<Component>().Select(c => c.GetType().Name));
        Assert.Single(Engine.Roots());                                 // no step holder left behind
        Assert.Equal(new Vector3(-3, 0, 0), t.position);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), t.localScale);
        Assert.Equal(65f, t.eulerAngles.z, 2);
    }

    [Fact]
    public void ASecondMoveOnAMovingObjectRunsBesideTheFirstAndEachRemovesItself()
    {
        Engine.Reset();
        GameObject box = null;
        Engine.BuildScene(() => box = new GameObject("Box"));

        // The long move runs from 0 to 2 s; the second, started at 0.5 s for 0.5 s, ends around 1
        // s, well before the 1.2 s check.
        Tween.DoAction(Tween.MoveTo(box, new Vector3(4, 0, 0), 2f, 0f, TweenType.LINEAR));
        RunTo(0.5f);
        Tween.DoAction(Tween.MoveTo(box, new Vector3(0, 4, 0), 0.5f, 0f, TweenType.LINEAR));
        RunTo(1.2f);
        Assert.Single(box.GetComponents<TweenMove>());                // the short one is done and gone
        RunTo(2.5f);
        Assert.Equal(new Vector3(4, 0, 0), box.transform.position);    // the long one still got there
        Assert.Empty(box.GetComponents<TweenMove>());
    }

    /// <summary>
    /// Time can overshoot the target by up to one 0.05 s tick, which is why the checkpoints sit
    /// away from phase boundaries.
    /// </summary>
    static void RunTo(float time)
    {
        while (Time.time < time) Engine.Step(0.05f);
    }

    [Fact]
    public void MultiKeyDictionaryKeepsValuesUnderTwoKeysAndContainsKeyAddsNothing()
    {
        MultiKeyDictionary<string, int, string> scores = new MultiKeyDictionary<string, int, string>();
        // Indexing a new first key yields an inner map that can be assigned to directly, with no
        // setup step.
        scores["NZ"][1] = "one";
        scores["NZ"][2] = "two";
        scores["IND"][1] = "eins";

        Assert.Equal("two", scores["NZ"][2]);
        Assert.Equal("eins", scores["IND"][1]);
        Assert.True(scores.ContainsKey("NZ", 1));
        Assert.False(scores.ContainsKey("NZ", 3));
        Assert.False(scores.ContainsKey("MIXED BAG", 1));
        // Count is the number of first keys ("NZ" and "IND"), not the three stored values.
        Assert.Equal(2, scores.Count);
        // The failed two-key lookup on "MIXED BAG" above must not have created that first key.
        Assert.False(scores.ContainsKey("MIXED BAG"));
    }

    [Fact]
    public void TakeScreenShotAndUploadAsksForPublishingPostsTheScreenshotAndAnswersTrue()
    {
        Game.Start("2103:Mia");
        Game.LogIn();
        // The token starts without publish_actions, so the first upload has to ask for it; the
        // second call finds it already granted.
        Assert.DoesNotContain("publish_actions", AccessToken.CurrentAccessToken.Permissions);

        object first = null, second = null;
        FBHandler.Instance.TakeScreenShotAndUpload(result => first = result);
        Assert.True(Game.RunUntil(() => first != null, 5f));
        Assert.Equal(true, first);
        Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);

        FBHandler.Instance.TakeScreenShotAndUpload(result => second = result);   // already granted: no prompt
        Assert.True(Game.RunUntil(() => second != null, 5f));
        Assert.Equal(true, second);
    }
}
