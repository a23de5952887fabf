/*
 * Drives the login flow end to end through the Game and Device helpers. Each test starts the game
 * as a Facebook user given as "id:Name", clicks or presses keys through the screens, and checks
 * the screen text and the client state. Tests that need stored rank, level or badges post results
 * to the web API before logging in, so the main menu reads them back. Most waits pass the current
 * screen as their failure message, so a timeout shows where the game stopped.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using com.shephertz.app42.gaming.multiplayer.client;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// "(Clone)" is the suffix Unity gives an instantiated prefab, so this is true while the
    /// loading overlay is up.
    /// </summary>
    static bool Loading() { return Game.Active("PFUILoading(Clone)") != null; }

    /// <summary>
    /// Counts overlapping matches, because the search resumes one character after each hit rather
    /// than after the whole match: Count("aaa", "aa") is 2. The test below uses it to prove only
    /// one login screen exists.
    /// </summary>
    static int Count(string text, string part)
    {
        int n = 0;
        for (int at = text.IndexOf(part); at >= 0; at = text.IndexOf(part, at + 1)) n++;
        return n;
    }

    [Fact]
    public void LoggingInShowsThePlayersMainMenu()
    {
        Game.Start("7001:Lena");
        using (new ApiDown())   // a failed call ends the login with a dialog, and OK starts it again
        {
            // With the API down, the login must stop at the error dialog, and the overlay must not
            // stay behind it, or the retry below would meet blocked input.
            Game.Do("click Login");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Connection Error!"), 10f), Game.Screen());
            Assert.False(Loading());
            Game.Do("click OK");
            Assert.True(Game.RunUntil(() => Game.Active("Login") != null, 5f), Game.Screen());
        }
        // Device.Click goes through the input path and reports what happened, so a second Login
        // click while the overlay is up is refused instead of starting another login.
        Assert.Contains("clicked Login", Device.Click("Login"));
        Game.Run(0.1f);
        Assert.True(Loading());
        Assert.StartsWith("(input blocked)", Game.Screen());
        Assert.Contains("input is blocked", Device.Click("Login"));

        Assert.True(Game.RunUntil(() => Game.Shows("PlayerName: Lena"), 30f), Game.Screen());
        // The extra half second lets the loading overlay close after the name appears.
        Game.Run(0.5f);
        string screen = Game.Screen();
        Assert.DoesNotContain("input blocked", screen);
        Assert.False(Loading());
        Assert.Contains("Rank: Rookie", screen);
        // A new player has 0 points, in the first rank band of 0 to 2999.
        Assert.Contains("RankSlider: 0 (0..2999)", screen);
        Assert.Contains("Level: 1", screen);
        Assert.Contains("LevelProgress: 0% filled", screen);
        foreach (string title in Scene.BadgeTitles) Assert.Contains("Title: " + title, screen);
        // The four modes each show their picture, indexed 0 to 3 in the same order as
        // Scene.ModeNames.
        for (int i = 0; i < 4; i++) Assert.Contains("[" + Scene.ModeNames[i] + "] <_Mode_Pic[" + i + "]>", screen);
        Sprite picture = Game.Active("Profile").GetComponent<Image>().sprite;
        Assert.Equal(240, picture.texture.width);
        // The local username joins the name and the Facebook id with an underscore.
        Assert.Equal("Lena_7001", GlobalContext.localUsername);
        Assert.Equal(ConnectionState.CONNECTED, WarpClient.GetInstance().GetConnectionState());

        // Buttons answer again.
        Assert.Contains("clicked NZ", Device.Click("NZ"));
        // Choosing a mode unlocks Go, which shows that clicks reach the menu again.
        Assert.DoesNotContain("[Go] (can't press)", Game.Screen());
    }

    /// <summary>
    /// Makes a client per call and blocks on .Result. The body is returned whatever the status
    /// code, since none is checked.
    /// </summary>
    static string Post(string path, Dictionary<string, string> form)
    {
        using HttpClient http = new HttpClient();
        return http.PostAsync(Game.ApiUrl + "/" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void MainMenuShowsRankLevelAndBadgesTheServerKeeps()
    {
        string id = XDocument.Parse(Post("user", new Dictionary<string, string> { { "name", "Rua" }, { "fb_id", "7002" } }))
            .Root.Element("userid").Value;
        // 10 NZ wins (gold), 5 IND (silver), 1 NEUTRAL (bronze), none in MIXED BAG; 16 in all (gold);
        // 5500 points: Amateur (3000..9999), level 6, half way through 5000..5999.
        foreach ((string category, int wins, int points) in new[] { ("NZ", 10, 200), ("IND", 5, 300), ("NEUTRAL", 1, 2000) })
            for (int i = 0; i < wins; i++)
                Post("result", new Dictionary<string, string>
                    { { "user_id", id }, { "category", category }, { "is_won", "1" }, { "total_points", points.ToString() } });

        Game.Start("7002:Rua");
        Game.LogIn();
        Game.Run(1f);   // the bars fill in over a second
        string screen = Game.Screen();
        Assert.Contains("PlayerName: Rua", screen);
        Assert.Contains("Rank: Amateur", screen);
        Assert.Contains("RankSlider: 5500 (3000..9999)", screen);
        Assert.Contains("Level: 6", screen);
        // Progress within level 6 is (5500 − 5000) / 999 = 0.5005, shown as 50.05%.
        Assert.Contains("LevelProgress: 50.05% filled", screen);
        Assert.Contains("NZ badge: <_GoldImage>", screen);
        Assert.Contains("IND badge: <_SilverImage>", screen);
        Assert.Contains("NEUTRAL badge: <_BronzeImage>", screen);
        Assert.DoesNotContain("MIXED BAG badge:", screen);
        Assert.Contains("Battle Master badge: <_GoldGuruImage>", screen);
    }

    [Fact]
    public void LoginMistakesAreShownToThePlayer()
    {
        // No network: told so, nothing else starts.
        Game.Start("7003:Sam");
        // The network is cut before the click, so no Facebook login starts, which the null access
        // token below confirms.
        Game.Do("net off");
        Game.Do("click Login");
        Game.Run(1f);
        string screen = Game.Screen();
        Assert.Contains("Message: Connection lost. Please check your connection and try again.", screen);
        Assert.False(Loading());
        Assert.Null(AccessToken.CurrentAccessToken);
        Game.Do("click OK");
        Game.Run(0.2f);
        Assert.DoesNotContain("Message:", Game.Screen());

        // No Facebook person: the login fails, the loading icon goes and the button answers again.
        Game.Start("");
        Game.Do("click Login");
        Assert.True(Game.RunUntil(() => Game.Shows("Message: Login failed."), 10f), Game.Screen());
        Game.Run(0.2f);
        Assert.False(Loading());
        Assert.DoesNotContain("input blocked", Game.Screen());
        Game.Do("click OK");
        Game.Run(0.2f);
        Assert.DoesNotContain("Message:", Game.Screen());
        Assert.Contains("clicked Login", Device.Click("Login"));
    }

    [Fact]
    public void SamePersonConnectedElsewhereGetsTheConnectionErrorAndAFreshLogin()
    {
        Game.Start("7004:Ned");
        Game.RealTime = true;
        // A second running instance logged in as the same user. It is disposed at the end of this
        // block, and the final login depends on that.
        using (Peer peer = new Peer("7004:Ned"))
        {
            peer.Do("wait 1");
            peer.Do("click Login");
            Assert.True(peer.WaitFor("screen MainMenu"), peer.Output);
            Assert.True(peer.Shows("PlayerName: Ned"), peer.Output);

            // This instance then logs in as the same person while the peer holds the session.
            Game.Do("click Login");
            Assert.True(Game.RunUntil(() => Game.Shows("Connection Error!"), 30f), Game.Screen());
            Assert.False(Loading());
            Game.Do("click OK");
            Game.Run(0.5f);
            string screen = Game.Screen();
            // Exactly one login screen, so OK must not stack another login screen on the old one.
            Assert.Equal(1, Count(screen, "== PfUILogin"));
            Assert.DoesNotContain("Message:", screen);
            Assert.DoesNotContain("input blocked", screen);
            Assert.Null(ProfileManager.GetInstance().GetProfile(true));
            Assert.False(FB.IsLoggedIn);
            Assert.True(peer.Shows("PlayerName: Ned"), peer.Output);   // the other start keeps its session
        }

        // Once the other start has gone, the fresh login screen logs in.
        Game.Run(1f);
        Game.LogIn();
        Assert.Contains("PlayerName: Ned", Game.Screen());
    }

    [Fact]
    public void LogoutAsksThenDropsThePlayerAndLetsTheNextOneLogIn()
    {
        Game.Start("7005:Ola");
        Game.LogIn();
        Game.Do("click Logout");
        Game.Run(0.2f);
        // Logout asks first, and No leaves the player logged in and on the menu.
        Assert.Contains("Message: Do you want to logout of Facebook?", Game.Screen());
        Game.Do("click No");
        Game.Run(0.2f);
        string screen = Game.Screen();
        Assert.DoesNotContain("Message:", screen);
        Assert.Contains("PlayerName: Ola", screen);

        Game.Do("click Logout");
        Game.Run(0.2f);
        Game.Do("click Yes");
        Game.Run(0.5f);
        screen = Game.Screen();
        Assert.Contains("[Login]", screen);
        Assert.DoesNotContain("PfUIMainMenu", screen);
        Assert.False(FB.IsLoggedIn);
        // The disconnect can lag behind the screen change, so it gets up to five seconds.
        Assert.True(Game.RunUntil(() => WarpClient.GetInstance().GetConnectionState() == ConnectionState.DISCONNECTED, 5f));

        // Another person on this phone: their own profile, under their own name.
        Environment.SetEnvironmentVariable("FB_USER", "7006:Pia");
        Game.LogIn();
        screen = Game.Screen();
        Assert.Contains("PlayerName: Pia", screen);
        Assert.DoesNotContain("Ola", screen);
        Assert.Equal("Pia_7006", GlobalContext.localUsername);
        Assert.Equal(ConnectionState.CONNECTED, WarpClient.GetInstance().GetConnectionState());
    }

    /// <summary>
    /// Shared by both screens. No must leave the quit flag unset; Yes sets it. Because Yes ends
    /// with a quit request, the caller restarts the game before calling it again.
    /// </summary>
    static void BackKeyAsksBeforeQuitting()
    {
        Game.Do("key Escape");
        Game.Run(0.2f);
        Assert.Contains("Message: Are you sure you want to quit?", Game.Screen());
        Game.Do("click No");
        Game.Run(0.2f);
        Assert.DoesNotContain("Message:", Game.Screen());
        Assert.False(Engine.QuitRequested);

        Game.Do("key Escape");
        Game.Run(0.2f);
        Game.Do("click Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BackKeyOnLoginAndMainMenuAsksBeforeQuitting()
    {
        Game.Start("7007:Tui");
        BackKeyAsksBeforeQuitting();
        Game.Start("7007:Tui");
        Game.LogIn();
        BackKeyAsksBeforeQuitting();
    }
}
