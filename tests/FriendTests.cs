/*
 * End-to-end tests of the friends screen and of invitations between two players: Ann runs in this
 * process through Game, and each friend runs as a Peer process driven by device commands. Helpers
 * bring either player into a category's friends screen and read a peer's screen by polling its
 * `show` output. Each test starts a fresh scene, with Game.RealTime on while a peer must react and
 * off to skip quickly over long timeouts.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FriendTests
{
    // The in-process player logs in, picks the category and opens the friends screen.
    static void OpenFriends(string category)
    {
        Game.LogIn();
        Game.Do("click " + category);
        Game.Run(0.5f);
        Game.Do("click Go");
        Assert.True(Game.RunUntil(() => UnityEngine.Object.FindObjectOfType<UISelectFriends>() != null, 5f), Game.Screen());
    }

    // A second player that logs in and, with a category, waits on its friends screen.
    static Peer Friend(string user, string friends, string category = null)
    {
        // Each assert carries the peer's whole output as its message; without a category the peer
        // stays on the main menu.
        Peer peer = new Peer(user, friends);
        peer.Do("wait 1");
        peer.Do("click Login");
        Assert.True(peer.WaitFor("screen MainMenu"), peer.Output);
        if (category != null) ToFriends(peer, category);
        return peer;
    }

    static void ToFriends(Peer peer, string category)
    {
        peer.Do("click " + category);
        peer.Do("wait 0.5");
        peer.Do("click Go");
        Assert.True(peer.WaitFor("screen SelectFriends"), peer.Output);
    }

    // What the peer's `show` prints now.
    static string ScreenOf(Peer peer)
    {
        // Reads from the current output length, then queues `show` and a `# shown` marker whose
        // echo follows the printed screen.
        int from = peer.Output.Length;
        peer.Do("show");
        peer.Do("# shown");
        Assert.True(peer.WaitFor("> # shown"), peer.Output);
        return peer.Output.Substring(from);
    }

    static bool PeerShows(Peer peer, string text, float seconds = 10f)
    {
        // Polls by wall-clock time, each try a full `show` round trip; the in-process player gets
        // frames during each wait.
        for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end;)
            if (ScreenOf(peer).Contains(text)) return true;
        return false;
    }

    /// <summary>
    /// Takes the first line starting at "Question: ", since `.` stops at a line break; with no
    /// match it gives an empty string.
    /// </summary>
    static string Question(string screen) { return Regex.Match(screen, "Question: .*").Value; }

    [Fact]
    public void AcceptedInvitePlaysAMatchInTheInvitersCategory()
    {
        // Ann is the local player and Bob her only friend, waiting on the NZ friends screen.
        Game.Start("3101:Ann", "3102:Bob");
        Game.RealTime = true;
        using Peer bob = Friend("3102:Bob", "3101:Ann", "NZ");
        OpenFriends("NEUTRAL");
        // Waits until an Invite button is found and can be pressed.
        Assert.True(Game.RunUntil(() => Device.Find<UnityEngine.UI.Button>("Invite")?.IsInteractable() == true, 5f), Game.Screen());

        Game.Do("click Bob");
        Assert.Contains("Invite Sent To Bob", Game.Screen());
        Assert.True(PeerShows(bob, "Ann is inviting you to play the game of neutral."), bob.Output);
        bob.Do("click Accept");

        // Bob chose NZ, yet both players must end up in Ann's NEUTRAL match showing the same
        // question.
        Assert.True(Game.RunUntil(() => Game.Shows("OpponentName: Bob"), 20f), Game.Screen());
        Assert.True(Game.RunUntil(() => Game.Shows("Question: "), 20f), Game.Screen());
        string screen = Game.Screen();
        Assert.Contains("Category: NEUTRAL", screen);
        Assert.DoesNotContain("Invite Sent", screen);
        Assert.True(PeerShows(bob, "Question: "), bob.Output);
        string bobs = ScreenOf(bob);
        Assert.Contains("Category: NEUTRAL", bobs);
        Assert.Equal(Question(screen), Question(bobs));
    }

    [Fact]
    public void FriendsScreenShowsFriendsOnlineSearchRandomAndBack()
    {
        // Bea and Cid are friends with no running process, so only Bob's Invite can be pressed.
        Game.Start("3301:Ann", "3302:Bob,3303:Bea,3304:Cid");
        // Not held by `using`, since Bob is disposed halfway through; the finally still ends the
        // process if an assert fails first.
        Peer bob = Friend("3302:Bob", "3301:Ann");
        string screen;
        try
        {
            Game.RealTime = true;
            OpenFriends("NEUTRAL");
            Assert.True(Game.RunUntil(() => Game.Shows("[Bob] (Invite) <picture"), 5f), Game.Screen());
            screen = Game.Screen();
            Assert.Contains("Title: NEUTRAL", screen);
            Assert.Contains("Description: Cricket the world over.", screen);
            Assert.Contains("[Bob] (Invite) <picture of 3302>", screen);
            Assert.Contains("[Bea] (Invite) (can't press) <picture of 3303>", screen);
            Assert.Contains("[Cid] (Invite) (can't press) <picture of 3304>", screen);
            Assert.DoesNotContain("NoResults", screen);

            // Bob leaves: the next check, 20 s after the screen opened, shows him offline.
            bob.Dispose();
            // With real time off the frames run without waiting; Bob still shows online after 14 s
            // and must turn offline within the next 15 s.
            Game.RealTime = false;
            Game.Run(14f);
            Assert.Contains("[Bob] (Invite) <picture", Game.Screen());
            Assert.True(Game.RunUntil(() => Game.Shows("[Bob] (Invite) (can't press)"), 15f), Game.Screen());
        }
        finally { bob.Dispose(); }

        // Search ignores case: "b" finds Bob and Bea, "CI" finds Cid, "Bobby" finds nobody and
        // hides every Invite, and an empty search brings the list back.
        Game.Do("type Search b");
        screen = Game.Screen();
        Assert.Contains("[Bob]", screen);
        Assert.Contains("[Bea]", screen);
        Assert.DoesNotContain("[Cid]", screen);
        Game.Do("type Search CI");
        screen = Game.Screen();
        Assert.Contains("[Cid]", screen);
        Assert.DoesNotContain("[Bob]", screen);
        Game.Do("type Search Bobby");
        screen = Game.Screen();
        Assert.Contains("NoResults: No friend by that name", screen);
        Assert.DoesNotContain("(Invite)", screen);
        Game.Do("type Search");
        screen = Game.Screen();
        Assert.DoesNotContain("NoResults", screen);
        Assert.Contains("[Bea]", screen);

        // Back closes the friends screen and returns to the main menu with Ann's name.
        Game.Do("click Back");
        Game.Run(0.5f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UISelectFriends>());
        Assert.Contains("PlayerName: Ann", Game.Screen());

        Game.Do("click NEUTRAL");
        Game.Run(0.5f);
        Game.Do("click Go");
        Game.Run(1f);
        // Random leaves the friends screen for matchmaking instead of inviting a friend.
        Game.Do("click Random");
        Game.Run(0.5f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UISelectFriends>());
        Assert.Contains("Title: Finding an opponent...", Game.Screen());
        // Once in its room, the room is deleted when the next test resets the scene.
        Assert.True(Game.RunUntil(() => !string.IsNullOrEmpty(GlobalContext.MyRoom), 10f));
    }

    [Fact]
    public void InviteRejectedTimedOutRepeatedBusyOrAcceptedTooLate()
    {
        Game.Start("3201:Ann", "3202:Bob");
        Game.RealTime = true;
        using Peer bob = Friend("3202:Bob", "3201:Ann", "NZ");
        OpenFriends("NEUTRAL");
        Assert.True(Game.RunUntil(() => Device.Find<UnityEngine.UI.Button>("Invite")?.IsInteractable() == true, 5f), Game.Screen());
        // The message the inviter sees for every kind of refusal below.
        const string Rejected = "Opponent has rejected your request.";

        // Bob rejects.
        Game.Do("click Bob");
        Assert.True(PeerShows(bob, "Ann is inviting you"), bob.Output);
        bob.Do("click Reject");
        Assert.True(Game.RunUntil(() => Game.Shows(Rejected), 10f), Game.Screen());
        Assert.DoesNotContain("Invite Sent", Game.Screen());
        Game.Do("click Ok");

        // A second press while waiting; no answer within 20 s counts as a rejection.
        Game.Do("click Bob");
        Game.Run(0.2f);
        // The second press, 0.2 s into the wait, gets a warning.
        Game.Do("click Bob");
        Assert.Contains("You have already sent a request waiting for the reply!", Game.Screen());
        Game.Do("click Ok");
        // Frames now run without waiting: at 15 s there is no rejection yet, and by 20.5 s the
        // timeout has fired.
        Game.RealTime = false;
        Game.Run(15f);
        Assert.DoesNotContain(Rejected, Game.Screen());
        Game.Run(5.5f);
        Assert.Contains(Rejected, Game.Screen());
        Assert.DoesNotContain("Invite Sent", Game.Screen());
        Game.Do("click Ok");
        Game.RealTime = true;

        // Bob still has that invitation open, so a new one is rejected by itself at once.
        Assert.Contains("Ann is inviting you", ScreenOf(bob));
        Game.Do("click Bob");
        Assert.True(Game.RunUntil(() => Game.Shows(Rejected), 5f), Game.Screen());
        Game.Do("click Ok");

        // Bob accepts the old one after Ann stopped waiting.
        bob.Do("click Accept");
        Assert.True(PeerShows(bob, "Opponent is not available anymore."), bob.Output);
        bob.Do("click OK");
        Assert.True(PeerShows(bob, "CategoryDesc: Pick a category"), bob.Output);
        // Ann stayed on her friends screen and no matchmaking panel opened for the late accept.
        Assert.Null(Game.Active("PfUIMatchMaking(Clone)"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UISelectFriends>());

        // Ann leaves Bob's invitation unanswered: after 20 s it closes and Bob hears a Reject.
        ToFriends(bob, "NEUTRAL");
        bob.Do("wait 1");
        bob.Do("click Ann");
        // Waits for the peer to confirm the click before Ann's frames look for the invitation.
        Assert.True(bob.WaitFor("clicked Ann"), bob.Output);
        Assert.True(Game.RunUntil(() => Game.Shows("Bob is inviting you to play the game of neutral."), 10f), Game.Screen());
        Game.Do("click Bob");   // while his invitation is open, none goes out and nothing waits
        Assert.DoesNotContain("Invite Sent", Game.Screen());
        Game.RealTime = false;
        Game.Run(15f);
        Assert.Contains("Bob is inviting you", Game.Screen());
        Game.Run(5.5f);
        Assert.DoesNotContain("Bob is inviting you", Game.Screen());
        Game.RealTime = true;
        // Real time is back on, so this polls for 8 s of wall-clock time for Bob's side to show
        // the rejection.
        Assert.True(PeerShows(bob, Rejected, 8f), bob.Output);
    }
}
