// Stand-in for the Unity engine's web requests: UnityWebRequest, DownloadHandlerBuffer, WWWForm and
// WWW, doing real HTTP through HttpClient. A coroutine waits on the operation Send returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string>> mFiles = new List<Tuple<string, byte[], string>>();

        public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { mFiles.Add(Tuple.Create(fieldName, contents, fileName)); }

        internal HttpContent ToContent()
        {
            if (mFiles.Count == 0) return new FormUrlEncodedContent(mFields);
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in mFields) content.Add(new StringContent(f.Value), f.Key);
            foreach (Tuple<string, byte[], string> f in mFiles) content.Add(new ByteArrayContent(f.Item2), f.Item1, f.Item3);
            return content;
        }
    }

    /// <summary>Fetches a URL (or a file:// path) in the background.</summary>
    public class WWW : IDisposable
    {
        volatile bool mDone;
        public bool isDone { get { return mDone; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : await UnityEngine.Networking.UnityWebRequest.sClient.GetByteArrayAsync(uri);
                }
                catch (Exception e) { error = e.Message; }
                mDone = true;
            });
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = string.Empty;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public sealed class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient sClient = new HttpClient();
        readonly HttpRequestMessage mRequest;
        UnityWebRequestAsyncOperation mOperation;

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isDone { get { return mOperation != null && mOperation.isDone; } }

        UnityWebRequest(HttpMethod method, string url) { mRequest = new HttpRequestMessage(method, url); }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(HttpMethod.Get, uri); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(HttpMethod.Post, uri);
            request.mRequest.Content = formData.ToContent();
            return request;
        }

        /// <summary>
        /// Unlike Unity, which accepts a Content-Type set this way, HttpClient keeps that header on
        /// the content, so TryAddWithoutValidation refuses it and the ignored result drops it
        /// silently.
        /// </summary>
        public void SetRequestHeader(string name, string value) { mRequest.Headers.TryAddWithoutValidation(name, value); }

        /// <summary>Done when the answer has come or the request failed; a failure leaves the text empty.</summary>
        public UnityWebRequestAsyncOperation Send()
        {
            mOperation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await sClient.SendAsync(mRequest))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        if (downloadHandler != null) downloadHandler.text = body;
                        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode;
                    }
                }
                catch (Exception e) { error = e.Message; }
                mOperation.mDone = true;
            });
            return mOperation;
        }

        public void Dispose() { mRequest.Dispose(); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scripts import this namespace but load no scenes.</summary>
    public static class SceneManager { }
}
