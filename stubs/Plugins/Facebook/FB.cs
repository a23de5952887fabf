// Stand-in for the Facebook SDK for Unity: init, sign-in with permissions, and the Graph API
// calls the scripts make, answered locally. Every answer comes on a later frame, through the
// main thread's context.
// Settings: FB_USER "id:name" is the signed-in person (unset: login answers an error);
// FB_FRIENDS "id:name,id:name" are that person's friends (unset: none).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public ICollection<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        static readonly string[] sReadPermissions = { "public_profile", "email", "user_friends" };
        static int sPhotoCount;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Later(() => { IsInitialized = true; onInitComplete(); });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            LogIn(new List<string>(sReadPermissions), callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            LogIn(new List<string>(sReadPermissions) { "publish_actions" }, callback);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
        {
            Result result = new Result();
            string[] user = User();
            if (AccessToken.CurrentAccessToken == null || user == null) result.Error = "Not logged in.";
            else if (method == HttpMethod.POST)
            {
                if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                    result.Set(new Dictionary<string, object> { { "id", user[0] + "_" + ++sPhotoCount } });
                else result.Error = "publish_actions not granted.";
            }
            else if (query.Contains("/picture"))
            {
                // Named after its person ("/me" is the signed-in one), so screens tell pictures apart.
                string id = query.Substring(1, query.IndexOf("/picture") - 1);
                result.Texture = new Texture2D(240, 240) { name = "picture " + (id == "me" ? user[0] : id) };
            }
            else if (query.Contains("fields=friends"))
            {
                List<object> friends = new List<object>();
                foreach (string entry in (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] friend = entry.Split(':', 2);
                    friends.Add(new Dictionary<string, object> { { "id", friend[0].Trim() }, { "name", friend.Length > 1 ? friend[1].Trim() : string.Empty } });
                }
                Dictionary<string, object> list = new Dictionary<string, object> { { "data", friends } };
                result.Set(new Dictionary<string, object> { { "friends", list } });
            }
            else if (query.StartsWith("/me"))
                result.Set(new Dictionary<string, object>
                {
                    { "id", user[0] }, { "name", user[1] },
                    { "email", user[1].ToLowerInvariant().Replace(' ', '.') + "@example.com" }, { "gender", "male" }
                });
            else result.Error = "Unsupported query: " + query;
            Later(() => callback(result));
        }

        // FB_USER split into id and name, or null when unset.
        static string[] User()
        {
            string value = Environment.GetEnvironmentVariable("FB_USER");
            if (string.IsNullOrEmpty(value) || !value.Contains(':')) return null;
            string[] user = value.Split(':', 2);
            return new[] { user[0].Trim(), user[1].Trim() };
        }

        static void LogIn(List<string> granted, FacebookDelegate<IResult> callback)
        {
            Result result = new Result();
            string[] user = User();
            if (user == null) result.Error = "Login failed: no account (FB_USER is not set).";
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = "token-" + user[0], Permissions = granted };
                result.Set(new Dictionary<string, object>
                {
                    { "user_id", user[0] }, { "access_token", "token-" + user[0] }, { "permissions", string.Join(",", granted) }
                });
            }
            Later(() => callback(result));
        }

        static void Later(Action action) { SynchronizationContext.Current.Post(_ => action(), null); }

        sealed class Result : IGraphResult
        {
            public string Error { get; set; }
            public bool Cancelled { get { return false; } }
            public string RawResult { get; set; } = string.Empty;
            public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
            public Texture2D Texture { get; set; }

            public void Set(Dictionary<string, object> values)
            {
                RawResult = JsonSerializer.Serialize(values);
                ResultDictionary = values;
            }
        }
    }
}
