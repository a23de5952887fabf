// Runs the quiz web API stand-in and the multiplayer server stand-in on 127.0.0.1 until Ctrl+C.
// Ports come from QUIZ_API_PORT (default 8080) and APPWARP_PORT (default 12346).
using System;
using System.Threading;

namespace Servers
{
	static class Program
	{
		static void Main ()
		{
			using QuizApiServer quiz = new QuizApiServer (Port ("QUIZ_API_PORT", 8080));
			using WarpServer warp = new WarpServer (Port ("APPWARP_PORT", 12346));
			Console.WriteLine ("Quiz web API on " + quiz.Url);
			Console.WriteLine ("Multiplayer server on 127.0.0.1:" + warp.Port);
			ManualResetEventSlim stop = new ManualResetEventSlim ();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set (); };
			stop.Wait ();
		}

		static int Port (string variable, int fallback)
		{
			int port;
			return int.TryParse (Environment.GetEnvironmentVariable (variable), out port) ? port : fallback;
		}
	}
}
