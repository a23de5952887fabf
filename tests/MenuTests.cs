/*
 * Tests the main menu's buttons and the screens they open: category choice and Go, the connection
 * dialog with the network off, How to play, the ad wheel's tweens, volume settings kept across
 * restarts, and the profile and leaderboard filled from server data. The server data is seeded by
 * posting users and results to the web API through one shared HttpClient before logging in. Screen
 * text is checked with "\r" removed so multi-line rows compare on "\n".
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// One client serves every post in these tests.
    /// </summary>
    static readonly HttpClient sHttp = new HttpClient();

    static string Post(string method, Dictionary<string, string> form)
    {
        HttpResponseMessage reply = sHttp.PostAsync(Game.ApiUrl + "/" + method, new FormUrlEncodedContent(form)).Result;
        return reply.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Makes (or finds) the web API's user for that Facebook id and returns its user id.</summary>
    static string User(string fbId, string name)
    {
        // The reply is XML whose root holds a userid element.
        return XElement.Parse(Post("user", new Dictionary<string, string> { ["fb_id"] = fbId, ["name"] = name })).Element("userid").Value;
    }

    /// <summary>
    /// Every posted result has 5 questions and 40 s. Only the right count, win flag and points
    /// vary.
    /// </summary>
    static void Result(string userId, string category, bool won, int right, int points)
    {
        Post("result", new Dictionary<string, string>
        {
            ["user_id"] = userId, ["category"] = category, ["total_right_answers"] = right.ToString(),
            ["is_won"] = won ? "1" : "0", ["total_questions"] = "5", ["total_time"] = "40", ["total_points"] = points.ToString(),
        });
    }

    static UIMainMenu Menu() { return Object.FindObjectOfType<UIMainMenu>(); }

    [Fact]
    public void ChoosingACategoryAndGoOpensTheFriendsScreenForIt()
    {
        Game.Start("8001:Mia", "8002:Noa");
        Game.LogIn();
        // Go stays disabled until a category is chosen.
        Assert.Equal("Go can't be pressed (disabled)", Device.Click("Go"));

        GameObject holder = Game.Active("CategoryDescHolder");
        Game.Do("click NEUTRAL");
        Assert.Contains("[NEUTRAL] (can't press)", Game.Screen());
        Assert.Contains("CategoryDesc: Cricket the world over.", Game.Screen());
        // Scale below 0.9 shows the tween growing the description holder from 0.
        Assert.True(Game.RunUntil(() => holder.transform.localScale.y < 0.9f, 0.5f));   // the tween grows it from 0
        Game.Run(0.5f);
        // Half a second later the TweenScale is still running.
        Assert.NotNull(holder.GetComponent<TweenScale>());

        Game.Do("click IND");   // mid-tween: the old tween goes and a new one starts
        string screen = Game.Screen();
        Assert.Contains("[NEUTRAL] <", screen);
        Assert.Contains("[IND] (can't press)", screen);
        Assert.Contains("CategoryDesc: India: its cricket, places and people.", screen);
        Assert.True(Game.RunUntil(() => holder.transform.localScale.y < 0.9f, 0.5f));
        Game.Run(1.3f);   // the first tween has ended by now; the new one still swings
        Assert.True(Game.RunUntil(() => holder.transform.localScale.y != 1f, 0.5f));
        // The tween removes its component when done, leaving the scale at exactly one.
        Assert.True(Game.RunUntil(() => holder.GetComponent<TweenScale>() == null, 1.5f));
        Assert.Equal(Vector3.one, holder.transform.localScale);
        Game.Do("click Go");
        Game.Run(0.5f);
        // Go stores the category in lower case and its number. IND is 2, and its picture index
        // below is 1, one less.
        Assert.Equal("ind", PlayerPrefs.GetString("SelectedCategory"));
        Assert.Equal(2, PlayerPrefs.GetInt("CategoryNo"));
        Assert.Null(Menu());
        screen = Game.Screen();
        Assert.Contains("== PfUISelectPlayers", screen);
        Assert.Contains("Title: IND", screen);
        Assert.Contains("Description: India: its cricket, places and people.", screen);
        Assert.Contains("CategoryImg: <_Mode_Pic[1]>", screen);
    }

    [Fact]
    public void WithTheNetworkOffGoProfileAndLeaderboardShowTheConnectionDialog()
    {
        Game.Start("8011:Ada");
        Game.LogIn();
        Game.Do("click MIXED BAG");
        // The network goes off after a category is chosen, so Go is pressable and the dialog, not
        // a disabled button, is what stops it.
        Game.Do("net off");
        foreach (string button in new[] { "Go", "Profile", "Leaderboard" })
        {
            // Each button takes the click, shows the connection dialog over the menu and opens
            // nothing.
            Assert.Equal("clicked " + button, Device.Click(button));
            Game.Run(0.2f);
            string screen = Game.Screen();
            Assert.Contains("== DialogBox", screen);
            Assert.Contains("Message: Connection lost. Please check your connection and try again.", screen);
            Assert.NotNull(Menu());
            Game.Do("click OK");
            Game.Run(0.2f);
            Assert.DoesNotContain("== DialogBox", Game.Screen());
        }
        // The category was never saved, because Go never got through.
        Assert.Equal("", PlayerPrefs.GetString("SelectedCategory"));
        Assert.DoesNotContain("PfUISelectPlayers", Game.Screen());
        Assert.DoesNotContain("PfUIProfile", Game.Screen());
        Assert.DoesNotContain("PfUILeaderboard", Game.Screen());
    }

    [Fact]
    public void HowToPlayOpensOverTheMenuAndCloses()
    {
        Game.Start("8021:Bea");
        Game.LogIn();
        Game.Do("click How to play");
        Game.Run(0.2f);
        string screen = Game.Screen();
        // How to play opens over the menu rather than replacing it.
        Assert.Contains("== PfUIMainMenu", screen);
        Assert.Contains("== PfUIHowToPlay", screen);
        Assert.Contains("Answer each question before the 15 seconds run out", screen);
        Game.Do("click Close");
        Game.Run(0.2f);
        Assert.DoesNotContain("PfUIHowToPlay", Game.Screen());
        Assert.Contains("[How to play]", Game.Screen());
    }

    [Fact]
    public void TheAdWheelPlaysItsTweensAndCloses()
    {
        Game.Start("8031:Cal");
        Game.LogIn();
        GameObject art = Menu()._AdSpinA4.transform.GetChild(0).gameObject;
        // Semi-transparent red makes the colour tween visible. Green is 0 at the start and ends at
        // white's 1.
        art.GetComponent<Image>().color = new Color(1f, 0f, 0f, 0.5f);
        for (int time = 0; time < 2; time++)
        {
            Game.Do("click Ad");
            Assert.Contains("AdText: More quizzes coming soon!", Game.Screen());
            Assert.True(Game.RunUntil(() => art.activeInHierarchy && art.transform.localScale.x > 0f && art.transform.localScale.x < 0.9f, 1f));
            Assert.InRange(art.transform.eulerAngles.z, 1f, 179f);
            Color color = art.GetComponent<Image>().color;
            // Only the first pass checks the colour, since after it the image is already white.
            if (time == 0) Assert.InRange(color.g, 0.01f, 0.99f);
            Game.Run(1.5f);
            // After 1.5 s every tween has ended at scale one, no rotation and white.
            Assert.Equal(Vector3.one, art.transform.localScale);
            Assert.Equal(0f, art.transform.eulerAngles.z, 2);
            Assert.Equal(Color.white, art.GetComponent<Image>().color);
            Game.Do("click Close");
            Assert.False(Menu()._AdSpinA4.activeSelf);
            Assert.DoesNotContain("AdText", Game.Screen());
        }
    }

    static ValnorexSfx Music()
    {
        // The looping source is the music. Returns null if none loops.
        foreach (ValnorexSfx sfx in Device.All<ValnorexSfx>()) if (sfx._AudioSource.loop) return sfx;
        return null;
    }

    [Fact]
    public void SettingsSetTheVolumesAndKeepThemForTheNextStart()
    {
        // A fresh data folder, given to both starts below, holds the saved settings.
        string data = Game.NewFolder();
        Game.Start("8041:Dev", "", data);
        Game.LogIn();
        Game.Do("click Settings");
        Game.Run(0.1f);
        Assert.Contains("Music: 1 (0..1)", Game.Screen());
        Assert.Contains("Sfx: 1 (0..1)", Game.Screen());
        Game.Do("slide Music 0.25");
        Game.Do("slide Sfx 0.5");
        Assert.Equal(0.25f, AudioManager.pAudioManager.pMusicVolume);
        Assert.Equal(0.25f, Music()._AudioSource.volume);
        Assert.Equal(0.5f, AudioManager.pAudioManager.pSfxVolume);
        ValnorexSfx click = Device.All<ValnorexSfx>().Find(s => !s._AudioSource.loop);
        // A non-looping sound effect gets the Sfx volume.
        Assert.Equal(0.5f, click._AudioSource.volume);
        // Escape closes settings like Back does.
        Game.Do("key Escape");
        Game.Run(0.2f);
        Assert.NotNull(Menu());
        Assert.DoesNotContain("PfUISettings", Game.Screen());
        Game.Do("click Settings");
        Game.Run(0.1f);
        Game.Do("click Back");
        Game.Run(0.2f);
        Assert.NotNull(Menu());

        Game.Start("8041:Dev", "", data);
        // The saved music volume is applied at start, before login.
        Game.Run(0.1f);
        Assert.Equal(0.25f, Music()._AudioSource.volume);
        Game.LogIn();
        Game.Do("click Settings");
        Game.Run(0.1f);
        Assert.Contains("Music: 0.25 (0..1)", Game.Screen());
        Assert.Contains("Sfx: 0.5 (0..1)", Game.Screen());
    }

    static string Lines() { return Game.Screen().Replace("\r", ""); }

    static string Row(string category, int played, int won, int lost)
    {
        // Each profile row is the category line followed by three lines indented by two spaces.
        return "Category: " + category + "\n  Played: " + played + "\n  Won: " + won + "\n  Lost: " + lost + "\n";
    }

    [Fact]
    public void TheProfileShowsThePlayersHistoryFromTheServer()
    {
        Game.Start("8051:Eve");
        // The posted results total 8 games, NZ 5 wins, 27 right answers and 4300 points. That
        // gives level 5, with (4300 − 4000) / 999 = 30.03% progress, and the Amateur band of 3000
        // to 9999.
        string id = User("8051", "Eve");
        Result(id, "NZ", true, 4, 700);
        Result(id, "NZ", true, 5, 800);
        Result(id, "NZ", true, 3, 600);
        Result(id, "IND", false, 2, 200);
        Result(id, "NZ", true, 4, 700);
        Result(id, "NZ", true, 5, 800);
        Result(id, "NEUTRAL", true, 3, 400);
        Result(id, "MIXED BAG", false, 1, 100);
        Game.LogIn();
        Game.Do("click Profile");
        Game.Run(1.5f);
        string screen = Lines();
        Assert.Contains("== PfUIProfile", screen);
        Assert.DoesNotContain("PfUIMainMenu", screen);
        // Wins are 5 NZ plus 1 NEUTRAL, 6 in all. The three-win runs on each side of the IND loss
        // give 3 streaks. IND has no wins and so no badge.
        foreach (string line in new[] { "Name: Eve", "Level: Lv 5", "Rank: Amateur", "TotalWins: 6", "TotalStreaks: 3",
            "TotalCorrectAnswers: 27", "Points: Points 4300", "RankSlider: 4300 (3000..9999)", "LevelProgress: 30.03% filled",
            "NZ badge: <_SilverImage>", "NEUTRAL badge: <_BronzeImage>", "Battle Master badge: <_SilverGuruImage>",
            Row("BATTLE MASTER", 8, 6, 2), Row("NZ", 5, 5, 0), Row("IND", 1, 0, 1), Row("NEUTRAL", 1, 1, 0), Row("MIXED BAG", 1, 0, 1) })
            Assert.Contains(line, screen);
        Assert.DoesNotContain("IND badge: <", screen);
        Game.Do("click Back");
        Game.Run(0.2f);
        Assert.NotNull(Menu());
        Assert.DoesNotContain("PfUIProfile", Game.Screen());
    }

    [Fact]
    public void TheLeaderboardListsThePlayersByPointsWithThePlayersPlace()
    {
        Game.Start("8063:Hal");
        // Points of 900000 and −1 put one player at each end of the list.
        Result(User("8061", "Top Fay"), "NZ", true, 5, 900000);
        Result(User("8062", "Low Gus"), "IND", false, 0, -1);
        Result(User("8063", "Hal"), "NEUTRAL", true, 4, 2500);
        Game.LogIn();
        Game.Do("click Leaderboard");
        Assert.True(Game.RunUntil(() => Game.Shows("PlayerRank: "), 5f));
        List<string> names = new List<string>();
        string place = null;
        string[] lines = Lines().Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.StartsWith("Name: ")) names.Add(line.Substring(6));
            if (line.StartsWith("PlayerRank: ")) place = line.Substring(12);
            // Right after Hal's name come his points and level: 2500 points is level 3.
            if (line == "Name: Hal") Assert.Equal("Points: 2500|Level: Lv 3", lines[i + 1].Trim() + "|" + lines[i + 2].Trim());
        }
        Assert.True(names.IndexOf("Top Fay") == 0, Lines());
        Assert.True(names.IndexOf("Hal") < names.IndexOf("Low Gus"));
        // PlayerRank is the player's 1-based position among the listed names.
        Assert.Equal((names.IndexOf("Hal") + 1).ToString(), place);
        // 900000 points reads as level 901, one level per 1000 points after the first.
        Assert.Contains("Points: 900000\n  Level: Lv 901", Lines());
        Game.Do("click Back");
        Game.Run(0.2f);
        Assert.NotNull(Menu());
        Game.Do("click Leaderboard");
        Game.Run(0.5f);
        // Escape closes the leaderboard like Back does.
        Game.Do("key Escape");
        Game.Run(0.2f);
        Assert.NotNull(Menu());
        Assert.DoesNotContain("PfUILeaderboard", Game.Screen());
    }
}
