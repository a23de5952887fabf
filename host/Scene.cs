// The game's first scene and its prefabs, standing where the engine's scene and prefab files would:
// the plainest working views (objects, components, field values and button wiring). Art and sounds
// are blank placeholders named after the fields that hold them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TweenAction = global::Action;

/// <summary>
/// Builds in code the prefabs, resources and first scene that the game expects to load, then shows
/// the login screen. Each screen builder makes a prefab root, adds the screen's component and fills
/// its public fields with child objects made by the building blocks. Button clicks are wired as
/// persistent calls to handler methods named by string. Blanks fills any still-empty Sprite and
/// AudioClip fields by reflection so that screen code finds no nulls. Build needs Engine.Reset
/// first. The resources and Screens must exist before Engine.BuildScene wakes the scene objects
/// that use them.
/// </summary>
public static class Scene
{
    /// <summary>The game modes, in the order of UIMainMenu's handlers; the server uses these names.</summary>
    public static readonly string[] ModeNames = { "NZ", "IND", "NEUTRAL", "MIXED BAG" };
    /// <summary>The badge titles, as the server names them.</summary>
    public static readonly string[] BadgeTitles = { "NZ", "IND", "NEUTRAL", "MIXED BAG", "Battle Master" };

    /// <summary>
    /// Parallel to ModeNames and ModeDescriptions by index. MainMenu loops over ModeNames.Length
    /// and indexes both arrays, so all three must be the same length.
    /// </summary>
    static readonly string[] ModeHandlers = { "OnNZINDClicked", "OnINDNZClicked", "OnNEUTRALClicked", "OnMIXEDBAGClicked" };
    static readonly string[] ModeDescriptions =
    {
        "New Zealand: its cricket, places and people.",
        "India: its cricket, places and people.",
        "Cricket the world over.",
        "A mix of questions from every category.",
    };

    /// <summary>The screen prefabs ScreenManager loads by name (filled by Build).</summary>
    public static readonly List<GameObject> Screens = new List<GameObject>();

    /// <summary>Makes the prefabs and resources, loads the first scene (everything wakes once it is
    /// built) and shows the login screen. Call Engine.Reset() first.</summary>
    public static void Build()
    {
        // The GameModes asset is registered under "GameModes". It gets a copy of ModeNames, so
        // changes to the asset leave the shared array untouched. It also gets one blank picture
        // per mode.
        GameModes modes = ScriptableObject.CreateInstance<GameModes>();
        modes.name = "GameModes";
        modes._Mode_Name = (string[])ModeNames.Clone();
        modes._Mode_Pic = Sprites("_Mode_Pic", 4);
        Resources.Register("GameModes", modes);
        // The DialogBox prefab is registered as a resource, so it is available before any scene
        // object wakes.
        Resources.Register("DialogBox", DialogBoxPrefab());

        // Clearing first means a second Build replaces the screen list instead of growing it.
        Screens.Clear();
        // This order becomes ScreenManager's _ScreenList order.
        Screens.AddRange(new[] { Login(), Loading(), MainMenu(), SelectPlayers(), MatchMaking(), Gameplay(),
            GameOverScreen(), Profile(), Settings(), LeaderboardScreen(), HowToPlay() });

        // Everything made inside this callback is part of the first scene and wakes once the
        // callback returns.
        Engine.BuildScene(() =>
        {
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("Main Camera").AddComponent<Camera>();
            // ScreenManager gets its own copy of the list, so clearing Screens later leaves the
            // loaded scene's list alone.
            Obj("ScreenManager").AddComponent<ScreenManager>()._ScreenList = new List<GameObject>(Screens);

            // The template AudioManager copies for every sound: _AudioSource set, as AddSound needs.
            GameObject source = Engine.Prefab("AudioSource");
            // The AudioSource template is a prefab, not a scene object, and its sound component
            // already has its AudioSource assigned.
            source.AddComponent<ValnorexSfx>()._AudioSource = source.AddComponent<AudioSource>();
            // Blanks fills the manager's empty clip fields before the template is set, so every
            // sound it copies has a clip.
            Blanks(Obj("AudioManager").AddComponent<AudioManager>())._TemplateAudioSource = source;

            Obj("FBHandler").AddComponent<FBHandler>();
            GameObject analytics = Obj("AnalyticsHandler");
            analytics.AddComponent<AnalyticsHandler>()._GoogleAnalytics = analytics.AddComponent<GoogleAnalyticsV4>();
            Obj("ConnectivityManager").AddComponent<ConnectivityManager>();
            RateHandler rate = Obj("RateHandler").AddComponent<RateHandler>();
            // The rate prompt frequency is set to 3. The store links here are not real addresses.
            rate._RateFrequency = 3;
            rate._android_URL = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
            rate._iOS_URL = "https://apps.apple.com/app/YOUR_APP_ID";
            Obj("AdHandler").AddComponent<AdHandler>();

            // Inactive until AppWarpHandler.OnConnectDone shows it.
            GameObject friends = Obj("PlayWithFriends", null, false);
            // The friends handler gets the loading-wait popup prefab built below.
            friends.AddComponent<PlayWithFriendsHandler>()._LoadingPlayWithFriends = LoadingWaitPrefab();

            AppWarpHandler warp = Obj("WarpClient").AddComponent<AppWarpHandler>();
            // The handler receives prefabs, not scene objects, for the player, game manager and AI
            // handler, each created with its component already added.
            warp._ValnorexPlayerTemplate = PrefabWith<ValnorexPlayer>("ValnorexPlayer").gameObject;
            warp._ValnorexGameManager = PrefabWith<ValnorexGameManager>("ValnorexGameManager").gameObject;
            warp._AIHandler = PrefabWith<AIHandler>("AIHandler").gameObject;
            warp._PlayWithFriends = friends;
        });
        // This runs after BuildScene, when ScreenManager.Instance exists.
        ScreenManager.Instance.LoadScreen("PfUILogin");
    }

    // ---- Screens ----

    static GameObject Login()
    {
        GameObject root = Engine.Prefab("PfUILogin");
        StartUp s = root.AddComponent<StartUp>();
        Txt(root, "Title", "Quiz duel");
        // Both the Login button and the Tap button (in the inactive tap panel) call
        // OnLoginBtnClicked.
        s._LoginButton = Btn(root, "Login", s, "OnLoginBtnClicked").gameObject;
        s._TapTxtPanel = Obj("TapTxtPanel", root, false);
        Btn(s._TapTxtPanel, "Tap", s, "OnLoginBtnClicked", "Tap to continue");
        return root;
    }

    static GameObject Loading()
    {
        GameObject root = Engine.Prefab("PFUILoading");
        root.AddComponent<UILoadingIcon>();
        Img(root, "Spinner");
        Txt(root, "Text", "Loading...");
        return root;
    }

    static GameObject MainMenu()
    {
        GameObject root = Engine.Prefab("PfUIMainMenu");
        // Blanks fills the menu's empty sprite and clip fields before the fields below are
        // assigned, so only art fields left unset get blanks.
        UIMainMenu m = Blanks(root.AddComponent<UIMainMenu>());
        m._ProfilePic = Btn(root, "Profile", m, "OnProfileImageClicked").gameObject;
        m._PlayerName = Txt(root, "PlayerName");
        m._Rank = Txt(root, "Rank");
        m._RankSlider = RankSlider(root, "RankSlider");
        m._GamePlayerLevel = Txt(root, "Level");
        m._LevelProgress = LevelBar(root, "LevelProgress");
        // The menu's badges get no tween, unlike the game-over badges.
        m._StarsData = Stars(Obj("Badges", root), false);

        GameObject categories = Obj("Categories", root);
        m._CategoryButtonsData = new CategoryButtonData[ModeNames.Length];
        for (int i = 0; i < ModeNames.Length; i++)
        {
            // Button i calls handler i, so ModeNames[i] is both the button's name and its label.
            Button b = Btn(categories, ModeNames[i], m, ModeHandlers[i]);   // child 0 the label
            Img(b.gameObject, "Icon");                                        // child 1 the icon
            // Each category pairs its button with the matching description by the same index.
            m._CategoryButtonsData[i] = new CategoryButtonData { _Button = b, _CategoryDesc = ModeDescriptions[i] };
        }
        m._CategoryDescHolder = Obj("CategoryDescHolder", root);
        m._CategoryDescTxt = Txt(m._CategoryDescHolder, "CategoryDesc", "Pick a category");
        m._GoButton = Btn(root, "Go", m, "OnGoBtnClicked");

        Btn(root, "Leaderboard", m, "OnLeaderboardBtnClicked");
        Btn(root, "Settings", m, "OnSettingsBtnClicked");
        Btn(root, "HowToPlay", m, "OnClickOnHowToPlay", "How to play");
        Btn(root, "Logout", m, "OnLogoutBtnClicked");
        Btn(root, "Ad", m, "OnAdBtnClicked", "Ad");

        // The ad panel starts inactive. Its art tween is enabled and scales up from zero in 0.5s,
        // turns 360 degrees about z in 1s and fades to white in 0.5s.
        m._AdSpinA4 = Obj("AdSpinA4", root, false);
        GameObject art = Img(m._AdSpinA4, "AdArt").gameObject;
        Tw(art, true, Act(ActionType.SCALEFROM, Vector3.zero, Vector3.one, 0.5f),
            Act(ActionType.ROTATEBY, Vector3.zero, new Vector3(0, 0, 360), 1f),
            new TweenAction { _ActionType = ActionType.COLORTO, _EndColor = Color.white, _Time = 0.5f });
        Txt(m._AdSpinA4, "AdText", "More quizzes coming soon!");
        Btn(m._AdSpinA4, "Close", m, "OnCloseBtnClicked");
        return root;
    }

    static GameObject SelectPlayers()
    {
        GameObject root = Engine.Prefab("PfUISelectPlayers");
        UISelectFriends s = root.AddComponent<UISelectFriends>();
        s._Title = Txt(root, "Title");
        s._Description = Txt(root, "Description");
        s._CategoryImg = Img(root, "CategoryImg");
        s._SearchBar = Add<InputField>(root, "Search");
        // The search field passes itself as the argument, so the handler receives the field whose
        // text changed.
        s._SearchBar.onValueChanged.AddPersistentCall(s, "OnSearchStringChanged", s._SearchBar);
        s._NoResults = Txt(root, "NoResults", "No friend by that name");
        s._ContentPanel = Obj("Friends", root);

        // One entry per friend: the button (labelled by the friend's name) holds the picture.
        s._FriendTemplate = Obj("FriendTemplate", s._ContentPanel, false);
        UIPlayWithFriends f = s._FriendTemplate.AddComponent<UIPlayWithFriends>();
        f._PlayerBg = s._FriendTemplate.AddComponent<Image>();
        // The friend button is unlabelled, but its Name text is a child, so Device.Label treats
        // the friend's name as the button's label and "click NAME" finds it.
        Button invite = Press(s._FriendTemplate, "Invite", f, "OnBtnClicked");
        f._FBImage = Img(invite.gameObject, "FBImage");
        f._Name = Txt(invite.gameObject, "Name");
        f._Level = Txt(s._FriendTemplate, "Level");
        f._Rank = Txt(s._FriendTemplate, "Rank");

        Btn(root, "Random", s, "OnRandomOpponent");
        Btn(root, "Back", s, "OnBackBtnClicked");
        return root;
    }

    static GameObject MatchMaking()
    {
        GameObject root = Engine.Prefab("PfUIMatchMaking");
        UIMatchMaking m = Blanks(root.AddComponent<UIMatchMaking>());
        m._Title = Txt(root, "Title", "Finding an opponent...");
        m._PlayerProfilePic = Img(root, "PlayerPic");
        m._PlayerName = Txt(root, "PlayerName");
        m._PlayerLevel = Txt(root, "PlayerRank");
        m._PlayerLevelProgress = Sld(root, "PlayerRankSlider");
        m._OpponentProfilePic = Img(root, "OpponentPic");
        m._OpponentProfilePic.gameObject.AddComponent<Rotate>();
        m._OpponentName = Txt(root, "OpponentName");
        m._LevelBg = Obj("LevelBg", root, false);
        m._OpponentLevel = Txt(m._LevelBg, "OpponentRank");
        m._OpponentLevelProgress = Sld(m._LevelBg, "OpponentRankSlider");
        m._QAGameManager = PrefabWith<QAGameManager>("QAGameManager").gameObject;
        // Six names are given for AI opponents, with three blank pictures on the next line.
        m._AINames = new[] { "Aarav", "Priya", "Rohan", "Mere", "Tama", "Aroha" };
        m._AIProfilePics = Sprites("_AIProfilePics", 3);
        return root;
    }

    static GameObject Gameplay()
    {
        GameObject root = Engine.Prefab("PfUIGameplay");
        UIGamePlay g = Blanks(root.AddComponent<UIGamePlay>());
        // The 15-second limit matches the 0..15 range of both time sliders below. The two delays
        // are 10 and 12.
        g._MaxTimeForQuestionsInSeconds = 15;
        g._DelayTime1 = 10;
        g._DelayTime2 = 12;
        g._CategoryTitle = Txt(root, "Category");
        g._CategoryImg = Img(root, "CategoryImg");

        g._PlayerProfilePic = Img(root, "PlayerPic");
        g._PlayerScore = Txt(root, "PlayerScore", "0");
        g._PlayerSlider = Sld(root, "PlayerTime", 0, 15);
        g._PlayerTimer = Timer(g._PlayerSlider.gameObject);
        g._OpponentProfilePic = Img(root, "OpponentPic");
        g._OpponentScore = Txt(root, "OpponentScore", "0");
        g._OpponentSlider = Sld(root, "OpponentTime", 0, 15);
        g._OpponentTimer = Timer(g._OpponentSlider.gameObject);

        GameObject question = Obj("QuestionPanel", root);
        g._Question = Txt(question, "Question");
        GameObject options = Obj("Options", root);
        g._OptionList = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Each option passes 1 to 4 as its argument. The Answer text is the option's only
            // Text, so Device.Label reads the answer as the option's label.
            Button option = Press(options, "Option" + (i + 1), g, "OnOptionClicked", i + 1);
            Img(option.gameObject, "Result").enabled = false;     // child 0
            Txt(option.gameObject, "Answer");                      // child 1
            Image cut = Img(option.gameObject, "Eliminated");       // child 2
            // _EliminateOption is already a blank from Blanks earlier in this method, so the cut
            // image has a named sprite, hidden until enabled.
            cut.sprite = g._EliminateOption;
            cut.enabled = false;
            g._OptionList[i] = option.gameObject;
        }
        g._AnimObjectList = new[] { question, options };
        // Both panels scale in from flat over 0.3s.
        foreach (GameObject go in g._AnimObjectList) Tw(go, true, Act(ActionType.SCALEFROM, new Vector3(0, 0, 1), Vector3.one, 0.3f));

        g._PlayerChoicePic = Img(root, "PlayerChoice").gameObject;
        g._OpponentChoicePic = Img(root, "OpponentChoice").gameObject;
        g._PlayerPowerUpCut = Btn(root, "Cut", g, "OnPowerUpCutClick");
        g._PlayerPowerUpTime = Btn(root, "Slow", g, "OnPowerUpTimeClick");
        // The power-up buttons show the active sprites that Blanks filled on the component.
        g._PlayerPowerUpCut.GetComponent<Image>().sprite = g._CutActive;
        g._PlayerPowerUpTime.GetComponent<Image>().sprite = g._SlowActive;
        // The opponent's power-ups only show when used.
        g._OpponentPowerUpCut = Btn(root, "OpponentCut", null, null, "Opponent cut");
        g._OpponentPowerUpTime = Btn(root, "OpponentSlow", null, null, "Opponent slow");
        // With the buttons disabled, Device lists them as "can't press" but not "greyed". Only
        // enabled, non-interactable buttons are shown as greyed.
        g._OpponentPowerUpCut.enabled = g._OpponentPowerUpTime.enabled = false;
        return root;
    }

    static GameObject GameOverScreen()
    {
        GameObject root = Engine.Prefab("PfUIGameOver");
        GameOver g = Blanks(root.AddComponent<GameOver>());
        g._Bg = Img(root, "Bg");
        g._Title = Txt(root, "Title");
        g._Category = Txt(root, "Category");

        g._PlayerProfilePic = Img(root, "PlayerPic");
        g._PlayerName = Txt(root, "PlayerName");
        g._PlayerLocation = Txt(root, "PlayerLocation");
        g._PlayerCup = Img(root, "PlayerCup");
        // Counter gives each score and bonus text a starting "0" and an ObCounter that drives it.
        g._PlayerScore = Counter(root, "PlayerScore");
        g._PlayerCorrectAnswer = Txt(root, "PlayerCorrectAnswers");
        g._PlayerTimeBonus = Counter(root, "PlayerTimeBonus");
        g._PlayerVictoryBonus = Counter(root, "PlayerVictoryBonus");
        g._PlayerStreaks = Txt(root, "PlayerStreaks");
        g._TitleTextPlayer = Txt(root, "PlayerRank");
        // The player's rank title tween starts disabled and scales up from zero over 0.5s once
        // enabled.
        Tw(g._TitleTextPlayer.gameObject, false, Act(ActionType.SCALEFROM, Vector3.zero, Vector3.one, 0.5f));
        g._GameLevelPlayer = Txt(root, "PlayerLevel");
        g._RankSliderPlayer = RankSlider(root, "PlayerRankSlider");
        g._PlayerLevelProgress = LevelBar(root, "PlayerLevelProgress");
        g._StarsDataPlayer = Stars(Obj("PlayerBadges", root), true);

        g._OpponentProfilepic = Img(root, "OpponentPic");
        g._OpponentName = Txt(root, "OpponentName");
        g._OpponentLocation = Txt(root, "OpponentLocation");
        g._OpponentCup = Img(root, "OpponentCup");
        g._OpponentScore = Counter(root, "OpponentScore");
        g._OpponentCorrectAnswer = Txt(root, "OpponentCorrectAnswers");
        g._OpponentTimeBonus = Counter(root, "OpponentTimeBonus");
        g._OpponentVictoryBonus = Counter(root, "OpponentVictoryBonus");
        g._TitleTextOpponent = Txt(root, "OpponentRank");
        g._GameLevelOpponent = Txt(root, "OpponentLevel");
        g._RankSliderOpponent = RankSlider(root, "OpponentRankSlider");
        g._OpponentLevelProgress = LevelBar(root, "OpponentLevelProgress");
        g._StarsDataOpponent = Stars(Obj("OpponentBadges", root), true);

        // Three blank backgrounds and two blank winner indicators are made for the game code to
        // choose from.
        g._BgImage = Sprites("_BgImage", 3);
        g._WinnerIndicator = Sprites("_WinnerIndicator", 2);
        g._RematchBtn = Btn(root, "Rematch", g, "ReMatch");
        Btn(root, "NewMatch", g, "NewMatch", "New Match");
        g._ShareBtn = Btn(root, "Share", g, "ShareScreen");
        return root;
    }

    static GameObject Profile()
    {
        GameObject root = Engine.Prefab("PfUIProfile");
        UIProfile u = Blanks(root.AddComponent<UIProfile>());
        u._ProfilePic = Img(root, "ProfilePic");
        u._Name = Txt(root, "Name");
        u._Level = Txt(root, "Level");
        u._LevelProgress = LevelBar(root, "LevelProgress");
        u._Ranking = Txt(root, "Rank");
        u._RankSlider = Sld(root, "RankSlider");
        u._Points = Txt(root, "Points");
        u._TotalWins = Txt(root, "TotalWins");
        u._TotalStreaks = Txt(root, "TotalStreaks");
        u._TotalCorrectAnswers = Txt(root, "TotalCorrectAnswers");
        u._StarsData = Stars(Obj("Badges", root), false);
        // The profile gets an empty achievements array, not null.
        u._AchievementData = new AchievementData[0];
        GameObject scores = Obj("HighScores", root);
        // The Battle Master row is live. The template row is built the same way but starts
        // inactive.
        u._BattleMasterCategory = HighScores(scores, "BattleMaster", true);
        u._HighScoreTemplate = HighScores(scores, "HighScoreTemplate", false).gameObject;
        Btn(root, "Back", u, "OnClickBackButton");
        return root;
    }

    static GameObject Settings()
    {
        GameObject root = Engine.Prefab("PfUISettings");
        UISettings s = root.AddComponent<UISettings>();
        Txt(root, "Title", "Settings");
        s._Music = Sld(root, "Music");
        // These slider calls pass no argument, unlike the search field's.
        s._Music.onValueChanged.AddPersistentCall(s, "OnSliderMusicValueChanged");
        s._Sfx = Sld(root, "Sfx");
        s._Sfx.onValueChanged.AddPersistentCall(s, "OnSliderSfxValueChanged");
        Btn(root, "Back", s, "OnClickBack");
        return root;
    }

    static GameObject LeaderboardScreen()
    {
        GameObject root = Engine.Prefab("PfUILeaderboard");
        UILeaderboard l = root.AddComponent<UILeaderboard>();
        Txt(root, "Title", "Leaderboard");
        l._PlayerRank = Txt(root, "PlayerRank");
        l._RowTemplate = Obj("RowTemplate", Obj("Rows", root), false);
        Txt(l._RowTemplate, "Name");
        Txt(l._RowTemplate, "Points");
        Txt(l._RowTemplate, "Level");
        Btn(root, "Back", l, "OnClickBackButton");
        return root;
    }

    static GameObject HowToPlay()
    {
        GameObject root = Engine.Prefab("PfUIHowToPlay");
        Txt(root, "Title", "How to play");
        Txt(root, "Text", "Pick a category and press Go, then play a friend or a random opponent. "
            + "Answer each question before the 15 seconds run out: a right answer scores 100 and the faster "
            + "you answer the bigger the time bonus. Cut removes a wrong answer and Slow halves your clock, "
            + "once each a match. The winner gets a 500 point victory bonus.");
        // Close has no screen component, so it deactivates this screen's own root directly.
        Btn(root, "Close", null, null).onClick.AddPersistentCall(root, "SetActive", false);
        return root;
    }

    static GameObject DialogBoxPrefab()
    {
        GameObject root = Engine.Prefab("DialogBox");
        DialogBox d = root.AddComponent<DialogBox>();
        d._PopUpText = Txt(root, "Message");
        d._ButtonPanel = Obj("Buttons", root);
        // The OK button passes its own GameObject to OnClicked and also serves as the _Button
        // template.
        Button b = Btn(d._ButtonPanel, "Button", null, null, "OK");
        b.gameObject.AddComponent<DialogBoxBtn>();
        b.onClick.AddPersistentCall(d, "OnClicked", b.gameObject);
        d._Button = b.gameObject;
        return root;
    }

    static GameObject LoadingWaitPrefab()
    {
        GameObject root = Engine.Prefab("LoadingPlayWithFriends");
        LoadingWait w = root.AddComponent<LoadingWait>();
        w._PopUpBg = Img(root, "PopUpBg");
        // The popup background image starts disabled, so Show does not list it.
        w._PopUpBg.enabled = false;
        w._Text = Txt(root, "Text");
        return root;
    }

    // ---- Parts ----

    static StarsTitle[] Stars(GameObject parent, bool tween)
    {
        // There is one badge per entry in BadgeTitles, with its title Text as a child of the badge
        // image.
        StarsTitle[] stars = new StarsTitle[BadgeTitles.Length];
        for (int i = 0; i < stars.Length; i++)
        {
            Image image = Img(parent, BadgeTitles[i] + " badge");
            // Tweened badges start disabled and shrink from double size to normal over 0.5s.
            if (tween) Tw(image.gameObject, false, Act(ActionType.SCALEFROM, new Vector3(2, 2, 1), Vector3.one, 0.5f));
            stars[i] = new StarsTitle { _StarsTitle = BadgeTitles[i], _StarsImage = image, _StarsTitleText = Txt(image.gameObject, "Title", BadgeTitles[i]) };
        }
        return stars;
    }

    static UIHighScores HighScores(GameObject parent, string name, bool active)
    {
        UIHighScores h = Obj(name, parent, active).AddComponent<UIHighScores>();
        h._TxtGameType = Txt(h.gameObject, "Category");
        h._TxtGamesPlayed = Txt(h.gameObject, "Played");
        h._TxtGamesWon = Txt(h.gameObject, "Won");
        h._TxtGamesLost = Txt(h.gameObject, "Lost");
        return h;
    }

    static Text Counter(GameObject parent, string name)
    {
        Text text = Txt(parent, name, "0");
        // The counter is given the same Text it sits on.
        Blanks(text.gameObject.AddComponent<ObCounter>())._Text = text;
        return text;
    }

    static ObTimer Timer(GameObject go) { return Blanks(go.AddComponent<ObTimer>()); }

    static Slider RankSlider(GameObject parent, string name)
    {
        Slider slider = Sld(parent, name);
        // The rank bar animation sits on the slider's own object.
        slider.gameObject.AddComponent<RankBarAnim>();
        return slider;
    }

    static Image LevelBar(GameObject parent, string name)
    {
        Image image = Img(parent, name);
        // The LevelBarAnim also makes Device.Show report this image as a fill percentage even when
        // full.
        image.gameObject.AddComponent<LevelBarAnim>();
        return image;
    }

    static Tweener Tw(GameObject go, bool enabled, params TweenAction[] actions)
    {
        Tweener t = go.AddComponent<Tweener>();
        t._ActionList = actions;
        // The enabled flag is set after the actions, and the caller decides whether the tween
        // starts running.
        t.enabled = enabled;
        return t;
    }

    static TweenAction Act(ActionType type, Vector3 start, Vector3 end, float time)
    {
        // Start and end colours default to white, so position-only actions leave colour unchanged.
        return new TweenAction { _ActionType = type, _StartPt = start, _EndPt = end, _Time = time, _StartColor = Color.white, _EndColor = Color.white };
    }

    static T PrefabWith<T>(string name) where T : Component { return Engine.Prefab(name).AddComponent<T>(); }

    // ---- Building blocks ----

    /// <summary>An object, put under its parent before any component is added (so nothing wakes early).</summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set with worldPositionStays false, so the child keeps local values.
        // Deactivation happens before the caller adds components.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component { return Obj(name, parent).AddComponent<T>(); }

    static Text Txt(GameObject parent, string name, string text = "")
    {
        Text t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    static Image Img(GameObject parent, string name) { return Add<Image>(parent, name); }

    static Slider Sld(GameObject parent, string name, float min = 0f, float max = 1f)
    {
        Slider s = Add<Slider>(parent, name);
        s.minValue = min;
        s.maxValue = max;
        return s;
    }

    /// <summary>A button with an Image and no label; method (if any) wired to target.</summary>
    static Button Press(GameObject parent, string name, Object target, string method, int? argument = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // An argument is wired only with a method. A null method leaves the button with no
        // listener.
        if (method != null && argument.HasValue) b.onClick.AddPersistentCall(target, method, argument.Value);
        else if (method != null) b.onClick.AddPersistentCall(target, method);
        return b;
    }

    /// <summary>A button with its label Text as child 0.</summary>
    static Button Btn(GameObject parent, string name, Object target, string method, string label = null)
    {
        Button b = Press(parent, name, target, method);
        // The label defaults to the object name. Press adds no children, so the label is child 0.
        Txt(b.gameObject, "Label", label ?? name);
        return b;
    }

    static Sprite Spr(string name)
    {
        // A 1x1 texture carrying the given name, wrapped in a sprite centred on it.
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    static Sprite[] Sprites(string field, int count)
    {
        Sprite[] sprites = new Sprite[count];
        // Names take the form field[index], for example "_Mode_Pic[0]".
        for (int i = 0; i < count; i++) sprites[i] = Spr(field + "[" + i + "]");
        return sprites;
    }

    /// <summary>Gives every unset public Sprite and AudioClip field a blank named after the field.</summary>
    static T Blanks<T>(T component) where T : Component
    {
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields already set are kept, so Blanks can follow explicit assignments or come
            // before them.
            if (f.GetValue(component) != null) continue;
            if (f.FieldType == typeof(Sprite)) f.SetValue(component, Spr(f.Name));
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(component, AudioClip.Create(f.Name, 44100, 1, 44100, false));
        }
        return component;
    }
}
