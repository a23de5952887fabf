using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Servers;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: the stub servers run once for the whole run; each test gets a fresh scene built by
/// the start, with the game's and the stand-ins' statics as they were before any game code ran.
/// </summary>
public static class Game
{
    static QuizApiServer sApi;
    static WarpServer sWarp;
    static readonly Dictionary<FieldInfo, object> sStatics = new Dictionary<FieldInfo, object>();
    public static readonly StringWriter Output = new StringWriter();
    public static readonly Device Device = new Device();

    /// <summary>With a peer process, frames run in real time so both clocks agree.</summary>
    public static bool RealTime;

    public static string ApiUrl { get { return sApi.Url; } }
    public static string WarpAddress { get { return "127.0.0.1:" + sWarp.Port; } }

    /// <summary>Starts a player on a fresh scene: FB person "id:name", friends "id:name,...".</summary>
    public static void Start(string fbUser, string friends = "", string dataDir = null)
    {
        if (sApi == null)
        {
            sApi = new QuizApiServer(0);
            sWarp = new WarpServer(0);
            Environment.SetEnvironmentVariable("QUIZ_API_URL", sApi.Url);
            Environment.SetEnvironmentVariable("APPWARP_SERVER", WarpAddress);
            foreach (Type type in typeof(StartUp).Assembly.GetTypes()) Snapshot(type);
            foreach (Type type in typeof(Facebook.Unity.FB).Assembly.GetTypes()) Snapshot(type);
        }
        RealTime = false;
        Engine.Reset();
        // The last scene's connections close in the background; what they still post is dropped.
        Thread.Sleep(200);
        Engine.Reset();
        foreach (KeyValuePair<FieldInfo, object> pair in sStatics)
            pair.Key.SetValue(null, pair.Value is Array a ? a.Clone() : pair.Value);
        Environment.SetEnvironmentVariable("FB_USER", fbUser);
        Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
        Environment.SetEnvironmentVariable("QUIZ_DATA_DIR", dataDir ?? NewFolder());
        Scene.Build();
        Run(0.5f);
    }

    static void Snapshot(Type type)
    {
        if (type.ContainsGenericParameters) return;
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!f.IsLiteral && !f.IsInitOnly) sStatics[f] = f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null);
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "quiztest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Runs frames of dt seconds for that much game time, giving the network a moment each frame.</summary>
    public static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds; t += dt) Frame(dt);
    }

    /// <summary>Runs frames until the condition holds; false when it still fails after that much game time.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 20f, float dt = 0.05f)
    {
        for (float t = 0; t < seconds; t += dt)
        {
            if (condition()) return true;
            Frame(dt);
        }
        return condition();
    }

    static void Frame(float dt)
    {
        Engine.Step(dt);
        Thread.Sleep(RealTime ? (int)(dt * 1000) : 2);
    }

    /// <summary>A device command, as the start reads it.</summary>
    public static void Do(string line) { Device.Execute(line, Output); }

    /// <summary>What `show` prints now.</summary>
    public static string Screen()
    {
        StringWriter writer = new StringWriter();
        Device.Show(writer);
        return writer.ToString();
    }

    public static bool Shows(string text) { return Screen().Contains(text); }

    /// <summary>The active object of that name, or null.</summary>
    public static GameObject Active(string name) { return GameObject.Find(name); }

    /// <summary>Logs in through the login screen and waits for the main menu.</summary>
    public static void LogIn()
    {
        RunUntil(() => Active("Login") != null, 5f);
        Do("click Login");
        if (!RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMainMenu>() != null, 30f))
            throw new Exception("no main menu:\n" + Screen() + Output);
        Run(0.5f);
    }
}

/// <summary>While it lives, the game's web requests go to a closed port, as when the API is down.</summary>
public sealed class ApiDown : WebServiceObject, IDisposable
{
    readonly string mUrl = mURL;

    public ApiDown() { mURL = "http://127.0.0.1:1/api"; }

    public void Dispose() { mURL = mUrl; }
}

/// <summary>A second player: the start in its own process, driven by device commands on its input.</summary>
public sealed class Peer : IDisposable
{
    readonly Process mProcess;
    readonly StringWriter mOutput = new StringWriter();
    int mMark;

    public Peer(string fbUser, string friends = "")
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Scene).Assembly.Location + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["FB_USER"] = fbUser;
        info.Environment["FB_FRIENDS"] = friends;
        info.Environment["QUIZ_DATA_DIR"] = Game.NewFolder();
        info.Environment["QUIZ_API_URL"] = Game.ApiUrl;
        info.Environment["APPWARP_SERVER"] = Game.WarpAddress;
        mProcess = Process.Start(info);
        mProcess.OutputDataReceived += (s, e) => { lock (mOutput) mOutput.WriteLine(e.Data); };
        mProcess.ErrorDataReceived += (s, e) => { lock (mOutput) mOutput.WriteLine(e.Data); };
        mProcess.BeginOutputReadLine();
        mProcess.BeginErrorReadLine();
    }

    public string Output { get { lock (mOutput) return mOutput.ToString(); } }

    /// <summary>A device command; WaitFor then reads only what the peer printed after it.</summary>
    public void Do(string line)
    {
        mMark = Output.Length;
        mProcess.StandardInput.WriteLine(line);
        mProcess.StandardInput.Flush();
    }

    /// <summary>Waits until the peer's output holds the text, running the in-process player meanwhile
    /// (unless hold: then it gets no frames, e.g. to keep it from answering the peer).</summary>
    public bool WaitFor(string text, float seconds = 30f, bool hold = false)
    {
        Func<bool> found = () => Output.IndexOf(text, mMark, StringComparison.Ordinal) >= 0;
        if (!hold) return Game.RunUntil(found, seconds, 0.02f);
        for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(20))
            if (found()) return true;
        return found();
    }

    /// <summary>What the peer's `show` prints now (empty if it does not answer).</summary>
    public string Screen(bool hold = false)
    {
        Do("show");
        int mark = mMark;
        mProcess.StandardInput.WriteLine("# shown");   // echoed once the screen is printed
        mProcess.StandardInput.Flush();
        if (!WaitFor("> # shown", 10f, hold)) return string.Empty;
        string text = Output.Substring(mark);
        return text.Substring(0, text.IndexOf("> # shown", StringComparison.Ordinal));
    }

    /// <summary>Asks the peer for `show` until its screen holds the text.</summary>
    public bool Shows(string text, float seconds = 10f, bool hold = false)
    {
        for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; )
            if (Screen(hold).Contains(text)) return true;
        return false;
    }

    public void Dispose()
    {
        try { Do("quit"); mProcess.WaitForExit(5000); } catch (Exception) { }
        if (!mProcess.HasExited) mProcess.Kill();
    }
}
