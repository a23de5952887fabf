using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// A match between two players on one machine: the in-process player (Game) and a Peer process, each
/// with its own Facebook person and data folder, in real time on the stub servers.
/// </summary>
public class TwoPlayerTests
{
    const string Category = "IND";
    static readonly string NL = Environment.NewLine;

    [Fact]
    public void TwoPlayersMeetPlayAMatchAndARematchTheOpponentLeaves()
    {
        using Peer bob = Begin("10001:Ann", "10002:Bob");
        try
        {
            // Meeting: Ann finds no room and creates one, Bob joins it; each screen shows the other.
            Meet(bob, "Bob", "Ann");
            string annSees = Game.Screen();
            Assert.Contains("OpponentPic: <picture of 10002>", annSees);
            Assert.Contains("OpponentRank: Rookie", annSees);
            string bobSees = bob.Screen(hold: true);
            Assert.Contains("OpponentPic: <picture of 10001>", bobSees);
            Assert.Contains("OpponentRank: Rookie", bobSees);

            // Both enter gameplay with the same question and options (the owner's ids and seed);
            // Ann's power-ups show as used on Bob's side, and her slow one slows her clock there.
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 20f), Game.Screen());
            string question = Regex.Match(Game.Screen(), "Question: .*").Value;
            Assert.True(bob.Shows(question), bob.Output);
            Assert.Equal(Options(Game.Screen()), Options(bob.Screen()));
            Click("Slow");
            Click("Cut");
            Assert.True(bob.Shows("[Opponent slow] (OpponentSlow) (can't press) (greyed)"), bob.Output);
            Assert.True(bob.Shows("[Opponent cut] (OpponentCut) (can't press) (greyed)"), bob.Output);
            Game.Run(2f);
            bobSees = bob.Screen();
            Assert.True(Seconds(bobSees, "OpponentTime") < Seconds(bobSees, "PlayerTime") - 0.5f, bobSees);

            // Each answer reaches the other side: the choice and the score.
            string bobsChoice = Regex.Escape("[" + Answer(bob, 1).mWrongAnswer1.ToUpper() + "]") + ".*<_WrongOption>.*<picture of 10002>";
            int annScore = Num(Game.Screen(), "PlayerScore");
            Assert.True(Game.RunUntil(() => Regex.IsMatch(Game.Screen(), bobsChoice), 5f), Game.Screen());
            Assert.True(bob.Shows("<_CorrectOption> <picture of 10001>"), bob.Output);
            Assert.True(bob.Shows("OpponentScore: " + annScore + NL), bob.Output);
            for (int n = 2; n <= 5; n++) Answer(bob, n);

            // Results: the same two scores, mirrored; each profile updated on the server.
            Assert.True(Game.RunUntil(() => Game.Shows("Title: You Won"), 30f), Game.Screen());
            Assert.True(bob.Shows("Title: You Lost", 30f), bob.Output);
            Assert.True(Game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ObCounter>() == null, 20f));
            string results = Game.Screen();
            int annTotal = Num(results, "PlayerScore"), bobTotal = Num(results, "OpponentScore");
            Assert.Contains("PlayerRankSlider: " + annTotal + " ", results);
            Assert.True(bob.Shows("PlayerScore: " + bobTotal + NL), bob.Output);
            Assert.True(bob.Shows("OpponentScore: " + annTotal + NL), bob.Output);
            Assert.True(bob.Shows("PlayerRankSlider: " + bobTotal + " "), bob.Output);

            // Rematch: Bob asks, Ann accepts; both go through matchmaking into a new game.
            PeerClick(bob, "Rematch");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Bob sent you a rematch request?"), 10f), Game.Screen());
            Click("Accept");
            Assert.True(Game.Shows("== PfUIMatchMaking"), Game.Screen());
            Assert.True(bob.WaitFor("screen MatchMaking", 10f), bob.Output);
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 20f), Game.Screen());
            Assert.True(bob.Shows("Question: Q1."), bob.Output);

            // Bob quits in the middle of the game: Ann wins, and Ok submits the win (score + 500).
            Click(QAGameManager.pGameManager.pAllQuestionAndAnswers.mQuestionAndAnswer.mQuestionAndAnswer[0].mCorrectAnswer.ToUpper());
            annScore = Num(Game.Screen(), "PlayerScore");
            bob.Do("quit");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Opponent Got Disconnected! / You won the game"), 10f), Game.Screen());
            Click("Ok");
            Assert.True(Game.RunUntil(() => Game.Shows("Title: You Won"), 20f), Game.Screen());
            Assert.True(Game.RunUntil(() => Game.Shows("[Rematch] (can't press)")
                && Num(Game.Screen(), "PlayerRankSlider") == annTotal + annScore + 500, 10f), Game.Screen());
        }
        finally { Game.Do("quit"); }
    }

    [Fact]
    public void ADeclinedRematchOrANewMatchEndsThePairing()
    {
        using Peer dan = Begin("10003:Cat", "10004:Dan");
        try
        {
            Meet(dan, "Dan", "Cat");
            PlayThrough(dan);
            Assert.True(Game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ObCounter>() == null, 20f));
            int danTotal = Num(Game.Screen(), "OpponentScore");
            Click("Rematch");
            Assert.True(dan.Shows("Message: Cat sent you a rematch request?"), dan.Output);
            PeerClick(dan, "Decline");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Dan rejected your request."), 10f), Game.Screen());
            Assert.Contains("[Rematch] (can't press)", Game.Screen());
            Assert.True(dan.Shows("[Rematch] (can't press)"), dan.Output);

            Click("OK");
            Click("NewMatch");
            PeerClick(dan, "NewMatch");
            Meet(dan, "Dan", "Cat");
            Assert.Contains("OpponentRankSlider: " + danTotal + " ", Game.Screen());   // his points, in his rank's range
            PlayThrough(dan);
            Assert.Contains("[Rematch]" + NL, Game.Screen());
            PeerClick(dan, "NewMatch");
            Assert.True(Game.RunUntil(() => Game.Shows("[Rematch] (can't press)"), 10f), Game.Screen());
        }
        finally { Game.Do("quit"); }
    }

    [Fact]
    public void LeavingInMatchmakingPausingAndLosingTheNetworkEndTheMatch()
    {
        using Peer finn = Begin("10005:Eve", "10006:Finn");
        try
        {
            // Finn leaves in matchmaking (the phone pauses) before Eve has sent the question ids.
            Meet(finn, "Finn", "Eve");
            finn.Do("pause");
            Assert.True(finn.Shows("Message: You have left the game!", 10f, hold: true), finn.Output);
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Opponent Got Disconnected!" + NL), 10f), Game.Screen());
            Click("Ok");
            PeerClick(finn, "OK");
            finn.Do("resume");
            Game.Run(3f);
            Assert.True(Game.Shows("== PfUIMainMenu"), Game.Screen());
            Assert.False(Game.Shows("== PfUIGameplay"), Game.Screen());
            Assert.True(finn.Shows("== PfUIMainMenu"), finn.Output);
            Assert.DoesNotContain("== PfUIGameplay", finn.Screen());

            // Eve's phone pauses during a game.
            Meet(finn, "Finn", "Eve");
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 20f), Game.Screen());
            Game.Do("pause");
            Assert.True(Game.Shows("Message: You have left the game!"), Game.Screen());
            Assert.True(finn.Shows("Message: Opponent Got Disconnected! / You won the game"), finn.Output);
            Click("OK");
            Game.Do("resume");
            Assert.True(Game.RunUntil(() => Game.Shows("== PfUIMainMenu"), 5f), Game.Screen());
            PeerClick(finn, "Ok");
            Assert.True(finn.Shows("[Rematch] (can't press)", 20f), finn.Output);
            PeerClick(finn, "NewMatch");

            // The network drops during a game; its return on the main menu reconnects Eve.
            Meet(finn, "Finn", "Eve");
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 20f), Game.Screen());
            Game.Do("net off");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Internet Connection Lost! Try Again Later."), 5f), Game.Screen());
            // Eve's dropped connection tells Finn she left.
            Assert.True(finn.Shows("Message: Opponent Got Disconnected! / You won the game", 10f), finn.Output);
            Click("Ok");
            Assert.True(Game.RunUntil(() => Game.Shows("== PfUIMainMenu"), 5f), Game.Screen());
            PeerClick(finn, "Ok");
            Assert.True(finn.Shows("[Rematch] (can't press)", 20f), finn.Output);
            PeerClick(finn, "NewMatch");
            Game.Do("net on");
            Game.Run(3f);
            Meet(finn, "Finn", "Eve");
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 20f), Game.Screen());

            // Eve forfeits, and her network drops while she waits alone in matchmaking; after Ok
            // and the network's return, her next match starts against the computer.
            Game.Do("key Escape");
            Click("Yes");
            Game.Run(1.5f);
            Click(Category);
            Click("Go");
            Click("Random");
            Game.Do("net off");
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Internet Connection Lost! Try Again Later."), 5f), Game.Screen());
            Click("Ok");
            Game.Do("net on");
            Game.Run(3f);
            Click(Category);
            Click("Go");
            Click("Random");
            Game.RealTime = false;
            Assert.True(Game.RunUntil(() => Game.Shows("Question: Q1."), 40f), Game.Screen());
        }
        finally { Game.Do("quit"); }
    }

    // ---- Steps ----

    /// <summary>The in-process player and a peer (each the other's friend), both on the main menu.</summary>
    static Peer Begin(string me, string other)
    {
        Game.Start(me, other);
        Game.RealTime = true;
        Peer peer = new Peer(other, me);
        Game.LogIn();
        Assert.True(peer.WaitFor("screen Login"), peer.Output);
        PeerClick(peer, "Login");
        Assert.True(peer.WaitFor("screen MainMenu"), peer.Output);
        return peer;
    }

    /// <summary>Both choose the category and press Random, the in-process player first: it finds no
    /// room and creates one, the peer joins it a moment later; each then shows the other's name.</summary>
    static void Meet(Peer peer, string peerName, string myName)
    {
        Click(Category);
        Click("Go");
        Game.Run(0.5f);   // as a player reads the screen before pressing on
        string room = GlobalContext.MyRoom;
        Click("Random");
        Assert.True(Game.RunUntil(() => GlobalContext.MyRoom != room, 10f), Game.Output.ToString());
        PeerClick(peer, Category);
        PeerClick(peer, "Go");
        peer.Do("wait 1");   // as a player reads the friends screen before pressing on
        peer.Screen();
        PeerClick(peer, "Random");
        Assert.True(Game.RunUntil(() => Game.Shows("OpponentName: " + peerName + NL), 15f), Game.Screen());
        // The owner sends the question ids only once it runs again, so the peer is still matchmaking.
        Assert.True(peer.Shows("OpponentName: " + myName + NL, 10f, hold: true), peer.Output);
    }

    /// <summary>Question n on both screens; the in-process player answers right, the peer wrong.</summary>
    static QuestionAndAnswer Answer(Peer peer, int n)
    {
        Assert.True(Game.RunUntil(() => Game.Shows("Question: Q" + n + "."), 20f), Game.Screen());
        Assert.True(peer.Shows("Question: Q" + n + "."), peer.Output);
        QuestionAndAnswer qa = QAGameManager.pGameManager.pAllQuestionAndAnswers.mQuestionAndAnswer.mQuestionAndAnswer[n - 1];
        Click(qa.mCorrectAnswer.ToUpper());
        PeerClick(peer, qa.mWrongAnswer1.ToUpper());
        return qa;
    }

    static void PlayThrough(Peer peer)
    {
        for (int n = 1; n <= 5; n++) Answer(peer, n);
        Assert.True(Game.RunUntil(() => Game.Shows("Title: You Won"), 30f), Game.Screen());
        Assert.True(peer.Shows("Title: You Lost", 30f), peer.Output);
    }

    static void Click(string name)
    {
        string answer = "";
        Assert.True(Game.RunUntil(() => (answer = Device.Click(name)).StartsWith("clicked"), 10f), answer + "\n" + Game.Screen());
    }

    static void PeerClick(Peer peer, string name)
    {
        for (int i = 0; i < 10; i++)
        {
            peer.Do("click " + name);
            if (peer.WaitFor("clicked " + name, 1f)) return;
        }
        Assert.Fail("the peer can't click " + name + "\n" + peer.Output);
    }

    static int Num(string screen, string name) => (int)Seconds(screen, name);

    static float Seconds(string screen, string name) =>
        float.Parse(Regex.Match(screen, @"\b" + name + @": (-?[\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    static string Options(string screen) => string.Join(" ", Regex.Matches(screen, @"\[[^\]]*\] \(Option\d\)"));
}
