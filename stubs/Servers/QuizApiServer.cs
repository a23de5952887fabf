// Stand-in for the quiz game's XML web API: users, profiles, achievements, questions, match results
// and the leaderboard, kept in memory and served under http://127.0.0.1:{port}/api. The questions
// are read from questions.json; level, rank and badge rules are in the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace Servers
{
	public sealed class QuizApiServer : IDisposable
	{
		const string BattleMaster = "Battle Master";
		static readonly string[] Categories = { "NZ", "IND", "NEUTRAL", "MIXED BAG" };
		static readonly (string Name, int Min, int Max)[] Ranks = {
			("Rookie", 0, 2999), ("Amateur", 3000, 9999), ("Pro", 10000, 29999), ("Legend", 30000, 999999)
		};

		sealed record Question (int Id, string Category, string Text, string Correct, string[] Wrong);

		sealed class Stats
		{
			public int Questions, Right, Points, Time, Won, Lost;
		}

		sealed class User
		{
			public string Id, Name, FbId;
			public int Streak, HighestStreak;
			public Stats Total = new Stats ();
			public Dictionary<string, Stats> Categories = QuizApiServer.Categories.ToDictionary (c => c, c => new Stats ());
		}

		readonly HttpListener mListener = new HttpListener ();
		readonly object mLock = new object ();
		readonly List<Question> mQuestions;
		readonly List<User> mUsers = new List<User> ();
		readonly Random mRandom = new Random ();

		public int Port { get; }

		/// <summary>Base URL the game uses, e.g. http://127.0.0.1:8080/api.</summary>
		public string Url { get; }

		/// <summary>Listens on 127.0.0.1:port (0 picks a free one); questionsFile defaults to questions.json beside the program.</summary>
		public QuizApiServer (int port, string questionsFile = null)
		{
			mQuestions = JsonSerializer.Deserialize<List<Question>> (File.ReadAllText (questionsFile ?? Path.Combine (AppContext.BaseDirectory, "questions.json")),
				new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
			if (port == 0) {
				TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop ();
			}
			Port = port;
			Url = "http://127.0.0.1:" + port + "/api";
			mListener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			mListener.Start ();
			new Thread (Accept) { IsBackground = true }.Start ();
		}

		public void Dispose ()
		{
			mListener.Close ();
		}

		void Accept ()
		{
			try {
				while (true) {
					HttpListenerContext context = mListener.GetContext ();
					ThreadPool.QueueUserWorkItem (_ => Serve (context));
				}
			} catch (Exception) {
			}
		}

		void Serve (HttpListenerContext context)
		{
			try {
				HttpListenerRequest request = context.Request;
				List<string> path = request.Url.AbsolutePath.Split ('/', StringSplitOptions.RemoveEmptyEntries).Select (Uri.UnescapeDataString).ToList ();
				if (path.Count > 0 && path [0] == "api")
					path.RemoveAt (0);
				Dictionary<string, string> form = new Dictionary<string, string> ();
				if (request.HasEntityBody)
					foreach (string pair in new StreamReader (request.InputStream).ReadToEnd ().Split ('&', StringSplitOptions.RemoveEmptyEntries)) {
						string[] kv = pair.Split ('=', 2);
						form [WebUtility.UrlDecode (kv [0])] = kv.Length > 1 ? WebUtility.UrlDecode (kv [1]) : "";
					}
				XElement reply;
				lock (mLock)
					reply = Route (request.HttpMethod, path, form);
				if (reply == null) {
					context.Response.StatusCode = 404;
					reply = Error ("unknown request");
				}
				byte[] body = Encoding.UTF8.GetBytes (reply.ToString (SaveOptions.DisableFormatting));
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write (body, 0, body.Length);
			} catch (Exception) {
				context.Response.StatusCode = 500;
			} finally {
				context.Response.Close ();
			}
		}

		XElement Route (string method, List<string> path, Dictionary<string, string> form)
		{
			string route = path.Count > 0 ? method + " " + path [0] : "";
			string arg = path.Count > 1 ? path [1] : null;
			User user;
			switch (route) {
			case "POST user":
				return CreateUser (form);
			case "GET profile":
				return (user = Find (arg)) == null ? Error ("unknown user") : Profile (user);
			case "GET achievements":
				return (user = Find (arg)) == null ? Error ("unknown user") : Achievements (user);
			case "GET questions":
				return QuestionIds (path.Count > 2 ? path [2] : null);
			case "GET questions_by_ids":
				return QuestionsByIds (arg ?? "");
			case "POST result":
				return (user = Find (Field (form, "user_id"))) == null ? Error ("unknown user") : Result (user, form);
			case "GET leaderboard":
				return (user = Find (arg)) == null ? Error ("unknown user") : Leaderboard (user);
			}
			return null;
		}

		XElement CreateUser (Dictionary<string, string> form)
		{
			string fbId = Field (form, "fb_id");
			User user = fbId == "" ? null : mUsers.Find (u => u.FbId == fbId);
			if (user == null)
				mUsers.Add (user = new User { Id = (mUsers.Count + 1).ToString (), FbId = fbId });
			if (Field (form, "name") != "")
				user.Name = Field (form, "name");
			return Response ("success", E ("userid", user.Id));
		}

		XElement Profile (User user)
		{
			Stats t = user.Total;
			int level = Level (t.Points);
			var rank = Rank (t.Points);
			return Response ("success",
				E ("userdata", E ("name", user.Name ?? ""), E ("user_id", user.Id),
					E ("total_questions", t.Questions), E ("total_right_answers", t.Right), E ("total_points", t.Points),
					E ("total_time", t.Time), E ("total_game", t.Won + t.Lost), E ("total_game_won", t.Won), E ("total_game_lost", t.Lost),
					E ("level", level), E ("highest_streaks", user.HighestStreak),
					E ("leveldata", E ("min_level_points", (level - 1) * 1000), E ("max_level_points", level * 1000 - 1)),
					E ("rankdata", E ("rank", rank.Name), E ("min_level", Level (rank.Min)), E ("max_level", Level (rank.Max)),
						E ("min_points", rank.Min), E ("max_points", rank.Max))),
				E ("category_data", Categories.Select (c => {
					Stats s = user.Categories [c];
					return E ("category_datum", E ("category", c), E ("total_questions", s.Questions), E ("total_right_answers", s.Right),
						E ("total_points", s.Points), E ("total_time", s.Time), E ("total_game_won", s.Won), E ("total_game_lost", s.Lost));
				})));
		}

		XElement Achievements (User user)
		{
			IEnumerable<XElement> badges = Categories.Select (c => E ("badge", E ("title", c), E ("badge", Badge (user.Categories [c].Won))))
				.Append (E ("badge", E ("title", BattleMaster), E ("badge", Badge (user.Total.Won))));
			return Response ("success", E ("level", Level (user.Total.Points)), E ("rank", Rank (user.Total.Points).Name), E ("badges", badges));
		}

		/// <summary>Up to 5 random question ids of the category, or of all categories when none (or MIXED BAG) is given.</summary>
		XElement QuestionIds (string category)
		{
			List<Question> picked = mQuestions
				.Where (q => category == null || category.Equals ("MIXED BAG", StringComparison.OrdinalIgnoreCase) || q.Category.Equals (category, StringComparison.OrdinalIgnoreCase))
				.OrderBy (q => mRandom.Next ()).Take (5).ToList ();
			return Response ("success", E ("count", picked.Count), E ("data", picked.Select (q => E ("datum", E ("id", q.Id)))));
		}

		XElement QuestionsByIds (string ids)
		{
			List<Question> found = new List<Question> ();
			foreach (string id in ids.Split (',', StringSplitOptions.RemoveEmptyEntries)) {
				Question q = mQuestions.Find (x => x.Id.ToString () == id.Trim ());
				if (q != null)
					found.Add (q);
			}
			return Response ("success", E ("success", "true"), E ("count", found.Count),
				E ("data", found.Select (q => E ("datum", E ("id", q.Id), E ("question", q.Text), E ("correct_answer", q.Correct),
					q.Wrong.Select ((w, i) => E ("wrong_answer" + (i + 1), w)), E ("category", q.Category)))));
		}

		XElement Result (User user, Dictionary<string, string> form)
		{
			string category = Categories.FirstOrDefault (c => c.Equals (Field (form, "category"), StringComparison.OrdinalIgnoreCase));
			if (category == null)
				return Error ("unknown category");
			bool won = Field (form, "is_won") == "1";
			Stats cat = user.Categories [category];
			int level = Level (user.Total.Points), catBadge = Badge (cat.Won), masterBadge = Badge (user.Total.Won);
			string rank = Rank (user.Total.Points).Name;
			foreach (Stats s in new[] { user.Total, cat }) {
				s.Questions += Number (form, "total_questions");
				s.Right += Number (form, "total_right_answers");
				s.Points += Number (form, "total_points");
				s.Time += Number (form, "total_time");
				s.Won += won ? 1 : 0;
				s.Lost += won ? 0 : 1;
			}
			user.Streak = won ? user.Streak + 1 : 0;
			user.HighestStreak = Math.Max (user.HighestStreak, user.Streak);
			bool catChanged = Badge (cat.Won) != catBadge, masterChanged = Badge (user.Total.Won) != masterBadge;
			string title = catChanged || !masterChanged ? category : BattleMaster;
			return Response ("success", E ("Data",
				E ("is_level_changed", Level (user.Total.Points) != level ? 1 : 0),
				E ("is_rank_changed", Rank (user.Total.Points).Name != rank ? 1 : 0),
				E ("is_badge_changed", catChanged || masterChanged ? 1 : 0),
				E ("badge_title", title),
				E ("badge", title == category ? Badge (cat.Won) : Badge (user.Total.Won)),
				E ("level", Level (user.Total.Points)),
				E ("rank", Rank (user.Total.Points).Name),
				E ("current_streaks", user.Streak)));
		}

		XElement Leaderboard (User user)
		{
			List<User> ordered = mUsers.OrderByDescending (u => u.Total.Points).ToList ();
			return Response ("success", E ("user_rank", ordered.IndexOf (user) + 1),
				E ("data", ordered.Select (u => E ("datum", E ("name", u.Name ?? ""), E ("points", u.Total.Points), E ("level", Level (u.Total.Points))))));
		}

		static int Level (int points)
		{
			return 1 + Math.Max (points, 0) / 1000;
		}

		static (string Name, int Min, int Max) Rank (int points)
		{
			return Ranks.LastOrDefault (r => points >= r.Min, Ranks [0]);
		}

		static int Badge (int wins)
		{
			return wins >= 10 ? 1 : wins >= 5 ? 2 : wins >= 1 ? 3 : 0;
		}

		User Find (string id)
		{
			return mUsers.Find (u => u.Id == id);
		}

		static string Field (Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue (name, out value) ? value : "";
		}

		static int Number (Dictionary<string, string> form, string name)
		{
			int value;
			return int.TryParse (Field (form, name), out value) ? value : 0;
		}

		static XElement Response (string status, params object[] content)
		{
			return new XElement ("Response", E ("status", status), content);
		}

		static XElement Error (string message)
		{
			return Response ("error", E ("message", message));
		}

		static XElement E (string name, params object[] content)
		{
			return new XElement (name, content);
		}
	}
}
