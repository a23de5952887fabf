// The start: plays the engine's part. It builds the first scene, runs the frames in real time (about
// 60 a second) and, between frames, passes in the device commands read from standard input, one a
// line (see Device). The input's end or "quit" ends the session, as does Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
    const double FrameSeconds = 1.0 / 60;
    const double MaxDeltaTime = 1.0 / 3;   // as the engine's maximum delta time

    static int Main()
    {
        ConcurrentQueue<string> input = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Enqueue(line);
            input.Enqueue(null);   // the input's end
        }) { IsBackground = true, Name = "stdin" }.Start();

        Engine.Reset();
        Scene.Build();

        Device device = new Device();
        bool echo = Console.IsInputRedirected;
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            float deltaTime = (float)Math.Min(now - last, MaxDeltaTime);
            last = now;
            Engine.Step(deltaTime);
            if (Engine.QuitRequested) { Engine.SendApplicationQuit(); break; }

            if (device.WaitSeconds > 0) device.WaitSeconds -= deltaTime;
            else if (input.TryDequeue(out string line))
            {
                if (line == null) { Engine.SendApplicationQuit(); break; }
                if (echo) Console.WriteLine("> " + line);
                if (!device.Execute(line, Console.Out)) break;
            }

            double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }
        Console.Out.Flush();
        return 0;
    }
}
