/*
 * Plays whole matches against the computer, from Random on the friends screen to the results
 * screen and back to the main menu. The helpers find Unity components by type. They work out the
 * correct option by matching the question on screen against the game manager's question list, and
 * they wait for each question to be answerable before clicking. A Log made after login captures
 * the console, so tests can check for ads, shares, opened links and logged exceptions. A correct
 * answer scores 100 + 3 × (15 − seconds used); a wrong one scores only the time part.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Matches against the computer: from Random on the friends screen to the results screen.</summary>
public class MatchTests
{
    [Fact]
    public void ARandomMatchWithNoOneJoiningIsPlayedAgainstTheComputer()
    {
        StartMatch("9101:Mia", "NZ");
        using Log log = new Log();
        Shows("PlayerName: Mia");
        // No one joins in 24 seconds, so the computer is brought in.
        Game.Run(24f);
        Assert.Null(Find<AIHandler>());
        Assert.True(Game.RunUntil(() => Game.Shows("OpponentName: "), 5f), Game.Screen());
        // The computer opponent takes one of the matchmaking screen's _AINames.
        Assert.Contains(Find<UIMatchMaking>()._AINames, n => Game.Shows("OpponentName: " + n));
        Shows("OpponentRank: Rookie");

        int score = 0;
        for (int q = 1; q <= 5; q++)
        {
            WaitQuestion(q);
            QuestionAndAnswer qa = Question();
            // The question shows as "Q<n>." followed by the question in upper case.
            Assert.Equal("Q" + q + "." + qa.mQuestion.ToUpper(), Play()._Question.text);
            // Sorting both sides compares the four shown answers with the stored ones whatever
            // their positions.
            Assert.Equal(new[] { qa.mCorrectAnswer, qa.mWrongAnswer1, qa.mWrongAnswer2, qa.mWrongAnswer3 }.Select(a => a.ToUpper()).OrderBy(a => a),
                new[] { 1, 2, 3, 4 }.Select(Answer).OrderBy(a => a));
            // The score is computed before the click from the time already used. At 2.5 s it is
            // 100 + (int)(3 × 12.5) = 137.
            score += 100 + (int)(3 * (15 - Play()._PlayerTimer.pCurrentTime));
            Game.Do("click Option" + Correct());
            Assert.Equal(score.ToString(), Play()._PlayerScore.text);
        }
        Results();
        Game.Run(2.5f);
        // A win adds the 500 victory bonus to the running score. Rematch stays disabled against
        // the computer.
        Shows("Title: You Won", "Category: NZ", "PlayerScore: " + (score + 500), "PlayerCorrectAnswers: 5",
            "PlayerVictoryBonus: 500", "OpponentVictoryBonus: 0", "[Rematch] (can't press)");
        // A single win is not a streak, so no streak line appears.
        Assert.False(Game.Shows("Winning Streaks"));
        Assert.Contains("[Ads] interstitial", log.ToString());

        Game.Do("click New Match");
        MainMenu();
        Assert.Null(Find<AIHandler>());
        // The trailing space stops a longer number that merely starts with this one from matching.
        Shows("RankSlider: " + (score + 500) + " ");   // the win's 500 went into the submission
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    [Fact]
    public void AnswersLockAndPowerUpsWorkOnceAMatch()
    {
        StartMatch("9102:Noa", "IND");
        using Log log = new Log();
        PlayQuestions(false, 1);
        UIGamePlay g = Play();

        // Q1: cut hides one wrong answer; slow halves the player's clock only.
        Game.Do("click Cut");
        int right = Correct();
        // Exactly one option shows the cut marker, its third child image.
        Assert.Single(g._OptionList, IsCut);
        // FindIndex is 0-based, while option numbers in clicks run from 1 to 4.
        int cut = Array.FindIndex(g._OptionList, IsCut) + 1;
        Assert.NotEqual(right, cut);
        // The cut option can't be clicked, and Cut can't be pressed a second time.
        Assert.False(g._OptionList[cut - 1].GetComponent<Button>().interactable || Device.Pressable(g._PlayerPowerUpCut));
        float me = g._PlayerTimer.pCurrentTime, it = g._OpponentTimer.pCurrentTime;
        Game.Do("click Slow");
        Game.Run(2f);
        // Over two seconds the slowed player clock moves about one second, while the opponent's
        // moves about two.
        Assert.InRange(g._PlayerTimer.pCurrentTime - me, 0.9f, 1.1f);
        Assert.InRange(g._OpponentTimer.pCurrentTime - it, 1.9f, 2.1f);
        // The computer answers after 6 to 12 s; a wrong answer then scores only its time.
        Assert.True(Game.RunUntil(() => g._OpponentScore.text != "0", 12f));
        Assert.InRange(g._OpponentTimer.pCurrentTime, 5.9f, 12.1f);
        // Picks the first option that is neither the right one nor the cut one.
        int wrong = Array.Find(new[] { 1, 2, 3, 4 }, n => n != right && n != cut);
        // For example, answering wrong at 8 s gives (int)(3 × 7) = 21, with no 100 base.
        int score = (int)(3 * (15 - g._PlayerTimer.pCurrentTime));
        Game.Do("click Option" + wrong);
        Assert.Equal(score.ToString(), g._PlayerScore.text);
        // One answer locks every option.
        Assert.All(g._OptionList, o => Assert.False(o.GetComponent<Button>().interactable));
        Game.Run(0.2f);   // both answered: the right answer and both choices show
        Assert.Equal("_WrongOption", Result(wrong));
        Assert.Equal("_CorrectOption", Result(right));
        // The player's choice marker is moved under the chosen option.
        Assert.Equal(g._OptionList[wrong - 1].transform, g._PlayerChoicePic.transform.parent);
        Assert.True(g._PlayerChoicePic.activeInHierarchy && g._OpponentChoicePic.activeInHierarchy);

        // Q2: the power-ups stay used, the clock runs at full speed again and the question lasts 15 s.
        WaitQuestion(2);
        AssertUsed(g);
        right = Correct();
        Game.Run(2f);
        // The clocks match to two decimals, so the slow power-up ended with Q1.
        Assert.Equal(g._OpponentTimer.pCurrentTime, g._PlayerTimer.pCurrentTime, 2);
        // The player doesn't answer. The right option stays open until the clock nears 15 s and
        // locks about 0.3 s later.
        Assert.True(Game.RunUntil(() => g._PlayerTimer.pCurrentTime >= 14.8f, 14f));
        Assert.True(g._OptionList[right - 1].GetComponent<Button>().interactable);
        Game.Run(0.3f);
        Assert.All(g._OptionList, o => Assert.False(o.GetComponent<Button>().interactable));
        Assert.Equal("_CorrectOption", Result(right));
        Assert.False(g._PlayerChoicePic.activeInHierarchy);
        // A timed-out question adds nothing to the player's score.
        Assert.Equal(score.ToString(), g._PlayerScore.text);
        WaitQuestion(3);
        AssertUsed(g);

        // Q3: the opponent's clock runs out here, and its answer comes in only after the reveal began.
        Game.Do("click Option" + Correct());
        // Forcing the opponent clock to its maximum ends its turn, then OnOpponentOption delivers
        // a late answer (option 1 at 14 s). The match must still move on to Q4 without an
        // exception.
        g._OpponentTimer.pCurrentTime = g._OpponentTimer._MaxTimeInSeconds;
        Game.Run(0.1f);
        g.OnOpponentOption(1, 14f);
        Game.Run(2.5f);
        Assert.StartsWith("Q4.", g._Question.text);
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    [Fact]
    public void AFailedApiCallInMatchmakingOrAtTheEndLeavesTheMatchWithADialog()
    {
        StartMatch("9105:Rei", "MIXED BAG");
        using Log log = new Log();
        using (new ApiDown())   // the questions can't be fetched
        {
            // The 40 s allows for the matchmaking wait before the questions are fetched.
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Internet Connection Lost! Try Again Later."), 40f), Game.Screen());
            Game.Do("click Ok");
            MainMenu();
        }

        // The score can't be submitted.
        NewRandom("MIXED BAG");
        // Q1 to Q4 are answered normally. Only the final answer, whose end-of-match submission
        // meets the dead API, runs inside ApiDown.
        PlayQuestions(true, 4);
        WaitQuestion(5);
        using (new ApiDown())
        {
            Game.Do("click Option" + Correct());
            Assert.True(Game.RunUntil(() => Game.Shows("Message: Internet Connection Lost! Try Again Later."), 20f), Game.Screen());
            // The dialog must leave input open so Ok can be clicked.
            Assert.DoesNotContain("input blocked", Game.Screen());
            Game.Do("click Ok");
            MainMenu();
        }
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    [Fact]
    public void ForfeitAsksFirstAndTheNextMatchCanEndInATie()
    {
        StartMatch("9103:Ola", "NEUTRAL");
        using Log log = new Log();
        PlayQuestions(false, 1);
        Game.Do("key Escape");
        Game.Run(0.1f);
        Shows("Message: Do you want to forfeit?");
        Game.Do("click No");
        // After No the match resumes, so the player clock keeps running for the whole second.
        float t = Play()._PlayerTimer.pCurrentTime;
        Game.Run(1f);
        Assert.False(Game.Shows("forfeit"));
        Assert.True(Play()._PlayerTimer.pCurrentTime > t + 0.9f);
        Game.Do("key Escape");
        Game.Run(0.1f);
        Game.Do("click Yes");
        MainMenu();
        Assert.Null(Find<AIHandler>());

        // The next match starts afresh; scores made equal before the last reveal ends give a tie.
        NewRandom("NEUTRAL");
        PlayQuestions(true);
        // After the player answers Q5, this waits for the computer's answer to show before the
        // results.
        Assert.True(Game.RunUntil(() => Play()._OpponentChoicePic.activeSelf, 13f));
        ValnorexPlayer me = AppWarpHandler.Instance.GetPlayer(GlobalContext.localUsername), ai = AppWarpHandler.Instance.GetPlayer("AI");
        // Setting the computer's score and correct count equal to the player's before the results
        // gives a tie, with no bonus for either side.
        int score = ai.pScore = me.pScore;
        ai.pNoOfCorrectAnswers = me.pNoOfCorrectAnswers;
        Results();
        Game.Run(2.5f);
        // The "\n" anchors each score so it can't match just the start of a longer number.
        Shows("Title: It's a Tie", "PlayerScore: " + score + "\n", "OpponentScore: " + score + "\n", "PlayerVictoryBonus: 0", "OpponentVictoryBonus: 0");
        Game.Do("key Escape");
        MainMenu();
        Shows("RankSlider: " + score + " ");   // no bonus submitted
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    [Fact]
    public void TheResultsShowLossLevelBadgeAndStreakAndNewMatchAsksForARating()
    {
        StartMatch("9104:Pita", "NZ");
        using Log log = new Log();
        PlayerPrefs.SetInt("RateCount", 1);   // so the third New Match is the rating one

        // A loss: the player lets every question run out.
        PlayQuestions(false);
        GameOver over = Results();
        Assert.False(over._RematchBtn.IsInteractable());
        Game.Run(3f);
        Shows("Title: You Lost", "PlayerScore: 0\n", "PlayerCorrectAnswers: 0", "PlayerVictoryBonus: 0", "OpponentVictoryBonus: 500");
        Assert.True(int.Parse(over._OpponentScore.text) >= 500 + 5 * 9);   // 3 × (15 − 12) at least each
        Game.Do("key Escape");
        MainMenu();
        // The loss submitted 0 points.
        Shows("RankSlider: 0 ");
        Assert.False(Game.Shows("Rate Us"));

        // A win that lifts the level: the bar fills the old level, then shows the new one; the badge pulses.
        NewRandom("NZ");
        PlayQuestions(true);
        over = Results();
        // At 1.5 s the new level number shows while the bar is still full from the old level.
        Shows("PlayerLevel: 2");
        Assert.Equal(1f, over._PlayerLevelProgress.fillAmount);
        Game.Run(3f);
        int total = int.Parse(over._PlayerScore.text);
        // After the counters run, the bar shows progress within level 2: a total of 1300 gives
        // (1300 − 1000) / 999 = 0.3003.
        Assert.Equal((total - 1000) / 999f, over._PlayerLevelProgress.fillAmount, 3);
        Assert.Equal(total, over._RankSliderPlayer.value);
        Shows("NZ badge: <_BronzeImage>");
        // Only the first star of the player's badge, the bronze one earned by this first NZ win,
        // pulses.
        Assert.True(over._StarsDataPlayer[0]._StarsImage.GetComponent<Tweener>().enabled);
        Assert.False(over._StarsDataPlayer[1]._StarsImage.GetComponent<Tweener>().enabled);
        Assert.False(Game.Shows("Winning Streaks"));
        Game.Do("click New Match");
        MainMenu();
        Assert.False(Game.Shows("Rate Us"));

        // A second win in a row: the streak shows; Share prints the store link; New Match asks for a rating.
        NewRandom("NZ");
        PlayQuestions(true);
        Results();
        Shows("PlayerStreaks: 2 Winning Streaks");
        Game.Do("click Share");
        // Share writes the screenshot text to the console, where the log captures it.
        Assert.Contains("[Share] screenshot with text: https://play.google.com/store/apps/details?id=", log.ToString());
        Game.Do("click New Match");
        MainMenu();
        Shows("Please Rate Us");
        Game.Do("click Now");
        // Now opens the rate handler's Android address.
        Assert.Contains("[OpenURL] " + RateHandler.Instance._android_URL, log.ToString());
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    // ---- Helpers ----

    static void StartMatch(string fbUser, string category)
    {
        Game.Start(fbUser);
        Game.LogIn();
        NewRandom(category);
        // Matchmaking has begun once "Finding an opponent" shows.
        Assert.True(Game.RunUntil(() => Game.Shows("Finding an opponent"), 5f), Game.Screen());
    }

    static void NewRandom(string category)
    {
        Game.Do("click " + category);
        Game.Do("click Go");
        // Go leads to the friends screen, whose Random button starts matchmaking.
        Assert.True(Game.RunUntil(() => Game.Active("Random") != null, 10f));
        Game.Do("click Random");
    }

    /// <summary>Waits for the computer, then plays the five questions, answering each right at once, or none.</summary>
    static void PlayQuestions(bool answer, int last = 5)
    {
        // Up to 45 s covers matchmaking before the computer takes the opponent's seat.
        Assert.True(Game.RunUntil(() => Play() != null, 45f, 0.05f), Game.Screen());
        // Plays questions 1 through last. Without answer, each one just runs out.
        for (int q = 1; q <= last; q++)
        {
            WaitQuestion(q);
            if (answer) Game.Do("click Option" + Correct());
        }
    }

    /// <summary>The results screen, 1.5 s after it opens (its counters start at 2 s).</summary>
    static GameOver Results()
    {
        Assert.True(Game.RunUntil(() => Find<GameOver>() != null, 60f, 0.05f), Game.Screen());
        Game.Run(1.5f);
        return Find<GameOver>();
    }

    static void MainMenu()
    {
        Assert.True(Game.RunUntil(() => Find<UIMainMenu>() != null, 5f));
        // The extra 1.5 s lets the menu's bars fill before the caller reads them.
        Game.Run(1.5f);
    }

    static void WaitQuestion(int q)
    {
        // A question is ready when its text starts with "Q<n>." and the second option is active
        // and interactable, so the caller's next click lands on an answerable question.
        Assert.True(Game.RunUntil(() => Play() != null && Play()._Question.text.StartsWith("Q" + q + ".")
            && Play()._OptionList[1].activeInHierarchy && Play()._OptionList[1].GetComponent<Button>().interactable, 60f, 0.05f), Game.Screen());
    }

    static void AssertUsed(UIGamePlay g)
    {
        // Once used, both power-ups can't be pressed and show their inactive sprites.
        Assert.False(Device.Pressable(g._PlayerPowerUpCut) || Device.Pressable(g._PlayerPowerUpTime));
        Assert.Equal("_CutInactive", g._PlayerPowerUpCut.GetComponent<Image>().sprite.name);
        Assert.Equal("_SlowInactive", g._PlayerPowerUpTime.GetComponent<Image>().sprite.name);
    }

    static void Shows(params string[] texts)
    {
        string screen = Game.Screen();
        // The failure message names the missing text and prints the whole screen.
        foreach (string text in texts) Assert.True(screen.Contains(text), "no \"" + text + "\" in\n" + screen);
    }

    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    static UIGamePlay Play() { return Find<UIGamePlay>(); }

    /// <summary>
    /// Each option's children are the result image (0), the answer text (1) and the cut marker (2).
    /// </summary>
    static bool IsCut(GameObject option) { return option.transform.GetChild(2).GetComponent<Image>().enabled; }

    static string Answer(int n) { return Play()._OptionList[n - 1].transform.GetChild(1).GetComponent<Text>().text; }

    /// <summary>
    /// Returns an empty string while the result image is hidden; otherwise the sprite name tells
    /// correct from wrong.
    /// </summary>
    static string Result(int n)
    {
        Image image = Play()._OptionList[n - 1].transform.GetChild(0).GetComponent<Image>();
        return image.enabled ? image.sprite.name : "";
    }

    static QuestionAndAnswer Question()
    {
        string text = Play()._Question.text;
        // Matches the on-screen text after its first '.' against each upper-cased question. First
        // throws if none matches.
        return QAGameManager.pGameManager.pAllQuestionAndAnswers.mQuestionAndAnswer.mQuestionAndAnswer
            .First(x => x.mQuestion.ToUpper() == text.Substring(text.IndexOf('.') + 1));
    }

    /// <summary>
    /// Option numbers are 1-based. Array.Find gives 0 when no option holds the correct answer.
    /// </summary>
    static int Correct() { return Array.Find(new[] { 1, 2, 3, 4 }, n => Answer(n) == Question().mCorrectAnswer.ToUpper()); }

    /// <summary>Collects what the game prints (ads, share, store address, exceptions); made after the login,
    /// so the late multiplayer answers to the previous test's torn-down scene are not counted.</summary>
    sealed class Log : IDisposable
    {
        readonly TextWriter mOld = Console.Out;
        readonly StringWriter mText = new StringWriter();
        /// <summary>
        /// Console output goes to the buffer until Dispose restores the previous writer. The tests
        /// create it with using, so the console is restored even when an assertion fails.
        /// </summary>
        public Log() { Console.SetOut(mText); }
        public override string ToString() { return mText.ToString(); }
        public void Dispose() { Console.SetOut(mOld); }
    }
}
