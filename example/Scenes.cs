// The engine's part of each scene: the objects and components that the scripts look up or
// reference, made in code, with blank placeholders for art and sound and templates for prefabs.
using System;
using System.Linq;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.UI;
using EngineStandIn;

/// <summary>
/// Build returns false for a name it has no builder for; the helpers below keep each builder down
/// to object-by-object wiring.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers for cards and board cells; GamePlayArea turns off collisions inside each
    /// layer, and the tutorial reuses both for its piece and slots.
    /// </summary>
    public const int CardLayer = 8, CellLayer = 9;

    /// <summary>
    /// Holds defaults until Player assigns the parsed settings before the first scene is built;
    /// SplashScreen reads the server address from it.
    /// </summary>
    public static Settings settings = new Settings();

    public static bool Build(string name)
    {
        switch (name)
        {
            case "LogoScreen": LogoScreen(); return true;
            case "SplashScreen": SplashScreen(); return true;
            case "MainScreen": MainScreen(); return true;
            case "GamePlayArea": GamePlayArea(); return true;
            case "Tutorial": Tutorial(); return true;
            case "Matchmaking": Matchmaking(); return true;
            case "SpineboySample": SpineboySample(); return true;
        }
        return false;
    }

    // ---- helpers ----

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        // Parenting with worldPositionStays false and setting localPosition afterwards makes x and
        // y relative to the parent; the active flag is set last, so an inactive object is still
        // made and placed.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static GameObject UI(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        // Same as Obj but with a RectTransform, for objects that sit on a canvas.
        var g = new GameObject(name, typeof(RectTransform));
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Returns an existing component of that type when there is one, so repeated calls share one
    /// component instead of adding more.
    /// </summary>
    static T With<T>(this GameObject g) where T : Component => g.GetComponent<T>() ?? g.AddComponent<T>();

    static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        Text t = UI(name, parent, x, y).With<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, object target, string method, object argument = null, float x = 0, float y = 0, bool active = true)
    {
        // Each button gets a blank sprite with its own name, so Show identifies it; the persistent
        // listener is added only with a target, and callers passing null add their own afterwards,
        // such as the shop packs that pass the button's transform.
        GameObject g = UI(name, parent, x, y, active);
        g.With<Image>().sprite = Blank(name);
        Button b = g.With<Button>();
        if (target != null) b.onClick.AddPersistentListener(target, method, argument);
        return b;
    }

    static Button Pressable(Button b)
    {
        // Sets the same press scale and time on each button it wraps and returns that button, so
        // it can wrap a Btn call inline.
        ButtonAnimation a = b.gameObject.With<ButtonAnimation>();
        a.scaleX = 0.9f;
        a.scaleY = 0.9f;
        a.animTime = 0.1f;
        return b;
    }

    /// <summary>
    /// A 100 by 100 rect carrying the given name, which Show prints as the sprite.
    /// </summary>
    static Sprite Blank(string name) => new Sprite { name = name, rect = new Rect(0, 0, 100, 100) };
    static AudioClip Clip(string name) => AudioClip.Create(name);

    static Camera MainCamera()
    {
        // Placed at z -10, in front of the objects built at z 0, and tagged MainCamera so
        // Camera.main, which Player uses to place the cursor, finds it.
        GameObject g = Obj("Main Camera", null, 0, 0);
        g.transform.position = new Vector3(0, 0, -10);
        g.tag = "MainCamera";
        return g.With<Camera>();
    }

    static SkeletonAnimation Skeleton(GameObject g, string animation, float timeScale = 1f)
    {
        // A timeScale of 0 is passed for cards and box animations, which start held still.
        SkeletonAnimation s = g.With<SkeletonAnimation>();
        s.AnimationName = animation;
        s.timeScale = timeScale;
        return s;
    }

    /// <summary>
    /// Host.Prefab receives a factory that makes a root object of the given name and passes it to
    /// fill before returning it.
    /// </summary>
    static GameObject Prefab(string name, Action<GameObject> fill = null) => Host.Prefab(() =>
    {
        GameObject g = Obj(name);
        fill?.Invoke(g);
        return g;
    });

    // ---- LogoScreen ----

    static void LogoScreen()
    {
        MainCamera();
        GameObject g = Obj("LogoScreenManager");
        // The logo sound starts playing while the scene is built, and the manager is handed that
        // same source.
        AudioSource sound = g.With<AudioSource>();
        sound.clip = Clip("logo");
        sound.Play();
        LogoScreenManager m = g.With<LogoScreenManager>();
        m.delayForSplash = 5;
        m.logoSoundSource = sound;
    }

    // ---- SplashScreen: the managers that live on across scenes ----

    static void SplashScreen()
    {
        MainCamera();
        // Three sources: one on the manager itself, a secondary child and a looping music child.
        GameObject audio = Obj("AudioManager");
        audio.With<AudioSource>();
        Obj("AudioSourceSecondary", audio.transform).With<AudioSource>();
        Obj("AudioSourceMusic", audio.transform).With<AudioSource>().loop = true;
        AudioManager am = audio.With<AudioManager>();
        // Every AudioClip field of AudioManager, found by reflection, gets a placeholder clip
        // named after the field, so no clip field is left empty.
        foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(am, Clip(f.Name));

        Check_Network check = Obj("Check_Network").With<Check_Network>();
        // The network check uses the server address from the settings, which ends in a slash after
        // Parse.
        check.checkAddress = settings.server;
        // Its failure handler is the dialog template below, not an object placed in the scene.
        check.InternetFailureHandler = FailureDialog();

        Obj("NetworkManager").With<NetworkManager>();
        Obj("FacebookManager").With<FacebookManager>();
        Obj("GPGDemo").With<GPGDemo>();
        Obj("NotificationManager").With<NotificationManager>().serverUrl = settings.server;
        Obj("UnityAdsManager").With<UnityAdsManager>();

        GameObject canvas = UI("LoadingCanvas");
        canvas.With<Canvas>();
        LoadingBar bar = canvas.With<LoadingBar>();
        // The bar starts hidden at y -3, with its fill at 0 and its text at 0%.
        bar.loadingBar = UI("LoadingBar", canvas.transform, 0, -3, false);
        bar.fillImage = UI("Fill", bar.loadingBar.transform).With<Image>();
        bar.fillImage.fillAmount = 0;
        bar.loadingProgressText = Label("Percentage", bar.loadingBar.transform, "0%");
    }

    /// <summary>
    /// The dialog's three buttons start hidden; the two quit buttons share one handler and differ
    /// only in position, x 1 beside Retry or x 0 in the middle.
    /// </summary>
    static GameObject FailureDialog() => Host.Prefab(() =>
    {
        GameObject root = UI("InternetFailureHandler");
        root.With<Canvas>();
        ConnectionFailUI ui = root.With<ConnectionFailUI>();
        GameObject panel = UI("Panel", root.transform);
        Btn("RetryButton", panel.transform, ui, nameof(ConnectionFailUI.OnRetryLoginClick), null, -1, -1, false);
        Btn("QuitButton", panel.transform, ui, nameof(ConnectionFailUI.OnQuitClick), null, 1, -1, false);
        Btn("QuitButton_MiddlePos", panel.transform, ui, nameof(ConnectionFailUI.OnQuitClick), null, 0, -1, false);
        Label("WarningText", panel.transform);
        Label("WarningTextShadow", panel.transform);
        return root;
    });

    // ---- MainScreen ----

    static void MainScreen()
    {
        MainCamera();
        Obj("NetworkManager").With<NetworkManager>();
        Obj("FacebookManager").With<FacebookManager>();
        // The managers are made first so the buttons below can name them as listener targets.
        ObjectManager om = Obj("ObjectManager").With<ObjectManager>();
        SwipeManager swipe = Obj("SwipeManager").With<SwipeManager>();
        swipe.AnimTime = 0.4f;
        UIManager ui = Obj("UIManager").With<UIManager>();
        FBFriendsManager friends = Obj("FBFriendsManager").With<FBFriendsManager>();
        Purchaser purchaser = Obj("Purchaser").With<Purchaser>();

        // Each sprite is named for the state its index holds, in the order given, so Show tells
        // which one an Image is using.
        om.FBStatusSprite = new[] { Blank("facebook_off"), Blank("facebook_on") };
        om.OnOffSprite = new[] { Blank("on"), Blank("off") };
        om.FriendsRequestSprites = new[] { Blank("request"), Blank("request_sent") };
        om.FriendsStatusSprites = new[] { Blank("offline"), Blank("in_room"), Blank("online") };

        GameObject bg = UI("MainBGCanvas");
        om.mainBGCanvas = bg.With<Canvas>();
        GameObject background = UI("Background", bg.transform);
        background.With<Image>();
        background.With<ScaleWithScreenSize>();
        background.With<ShopDeactive>();
        UI("MatchmakingBackground", bg.transform, 0, 0, false).With<Image>();

        // The top bar sits at y 4, with coins, trophies, settings and shop spread along x.
        GameObject top = UI("TopUICanvas", null, 0, 4);
        om.topUICanvas = top.With<Canvas>();
        UI("TopBar", top.transform).With<WidthPerScreenSize>();
        GameObject coins = UI("CoinsButton", top.transform, -1.5f, 0);
        coins.With<Image>();
        om.coinsCount = Label("CoinsText", coins.transform);
        coins.With<CoinsCount>();
        Button trophy = Pressable(Btn("TrophyButton", top.transform, ui, nameof(UIManager.OnTrophyButtonClick), null, 0, 0));
        om.trophiesCount = Label("TrophyText", trophy.transform);
        trophy.gameObject.With<TrophyButton>();
        Pressable(Btn("SettingButton", top.transform, ui, nameof(UIManager.OnSettingButtonClick), null, 1.5f, 0));
        Pressable(Btn("ShopButton", top.transform, ui, nameof(UIManager.OnShopButtonClick), null, 2.2f, 0));

        GameObject middle = UI("MiddleUICanvas");
        om.middleUICanvas = middle.With<Canvas>();
        GameObject holder = UI("ScreenHolder", middle.transform);
        // These three anchors at x -6, 0 and 6 line up with the FB battle, battle and shop panels
        // built below at the same x inside ScreenHolder.
        om.ScreenHolder = (RectTransform)holder.transform;
        om.FBBattleTransform = (RectTransform)UI("FBBattleAnchor", middle.transform, -6, 0).transform;
        om.BattleTransform = (RectTransform)UI("BattleAnchor", middle.transform, 0, 0).transform;
        om.ShopTransform = (RectTransform)UI("ShopAnchor", middle.transform, 6, 0).transform;
        // A separate set of holder anchors at x -3, 0 and 3; the swipe manager and the swipe area
        // get the same array instance.
        RectTransform[] holderAnchors = { (RectTransform)UI("HolderAnchor0", middle.transform, -3, 0).transform,
            (RectTransform)UI("HolderAnchor1", middle.transform, 0, 0).transform, (RectTransform)UI("HolderAnchor2", middle.transform, 3, 0).transform };
        swipe.panelAnchorPos = holderAnchors;

        om.BattlePanel = UI("BattlePanel", holder.transform, 0, 0);
        Button battle = Pressable(Btn("BattleButton", om.BattlePanel.transform, ui, nameof(UIManager.OnBattleClick)));
        // The battle button carries both the press animation and a pulse script.
        NewBehaviourScript pulse = battle.gameObject.With<NewBehaviourScript>();
        pulse.scaleX = 1.1f;
        pulse.scaleY = 1.1f;
        pulse.duration = 0.6f;

        om.ShopPanel = UI("ShopPanel", holder.transform, 6, 0);
        // One shop panel object under three references: ShopPanel and shopMenu on ObjectManager,
        // and shopMenu on UIManager.
        om.shopMenu = om.ShopPanel;
        ui.shopMenu = om.ShopPanel;
        // y is lowered before each use, so the packs sit at y 1, 0, -1 and -2, and the video
        // button below them at -3.
        float y = 2;
        foreach (string pack in new[] { "100Coins", "300Coins", "500Coins", "1000Coins" })
        {
            Button b = Pressable(Btn(pack, om.ShopPanel.transform, null, null, null, 0, y -= 1));
            // Each pack's listener gets the pressed button's own transform as its argument, so one
            // BuyCoins handler serves all four.
            b.onClick.AddPersistentListener(purchaser, nameof(Purchaser.BuyCoins), b.transform);
        }
        Pressable(Btn("VideoButton", om.ShopPanel.transform, purchaser, nameof(Purchaser.OnGet15Coint_videoAds), null, 0, -3));

        om.FBBattlePanel = UI("FBBattlePanel", holder.transform, -6, 0);
        Button invite = Pressable(Btn("InviteButton", om.FBBattlePanel.transform, null, null, null, 0, 3));
        // The invite button uses a runtime listener that looks up FacebookManager.Instance at
        // click time, instead of a persistent listener on a target.
        invite.onClick.AddListener(() => FacebookManager.Instance.SendAppRequest());
        Pressable(Btn("AddFriendButton", om.FBBattlePanel.transform, ui, nameof(UIManager.AddFriend), null, 1, 3));
        var content = (RectTransform)UI("FriendsContent", om.FBBattlePanel.transform, 0, 2).transform;
        // The friend list content is 400 wide and starts at zero height.
        content.sizeDelta = new Vector2(400, 0);
        friends.contentObj = content;
        ui.contentHolder = content;
        // One row template is shared by the friends manager and UIManager.
        GameObject row = FriendRow(friends);
        friends.friendsObj = row;
        ui.friendHolder = row;
        friends.defaultImage = Blank("default_profile");

        // The swipe area moves the same ScreenHolder that ObjectManager holds, using the holder
        // anchors above and the same 0.4 time as the swipe manager.
        SwipeButtonAnimation drag = UI("SwipeArea", middle.transform, 0, -1).With<SwipeButtonAnimation>();
        drag.gameObject.With<Image>();
        drag.PanelHolder = om.ScreenHolder;
        drag.panelAnchorPos = holderAnchors;
        drag.animTime = 0.4f;
        drag.setPosSpeed = 10;

        // The swipe button is a world object, not a UI one, at y -4, animated by the swipe
        // manager's skeleton.
        GameObject swipeButton = Obj("SwipeButton", null, 0, -4);
        swipe.swipeAnimation = Skeleton(swipeButton, "idle");
        swipeButton.With<PositionWithScreenSize>();
        om.SwipeButton = swipeButton;
        om.tempCheck = new Transform[3];
        om.Tempbuttn = new Transform[3];
        string[] names = { "FBBattleSwipeButton", "BattleSwipeButton", "ShopSwipeButton" };
        // Index 0, 1 and 2 are the FB battle, battle and shop buttons at x -1, 0 and 1, each with
        // a collider; Tempbuttn and tempCheck share that index order, with tempCheck holding a
        // plain slot at the same spot.
        for (int i = 0; i < 3; i++)
        {
            GameObject b = Obj(names[i], swipeButton.transform, i - 1, 0);
            b.With<BoxCollider2D>();
            if (i == 0) b.With<FBBattleSwipeButton>(); else if (i == 1) b.With<BattleSwipeButton>(); else b.With<ShopSwipeButton>();
            om.Tempbuttn[i] = b.transform;
            om.tempCheck[i] = Obj("SwipeSlot" + i, swipeButton.transform, i - 1, 0).transform;
        }

        GameObject settingsCanvas = UI("SettingMenuCanvas");
        om.settingMenuCanvas = settingsCanvas.With<Canvas>();
        // The settings menu starts hidden under its own canvas.
        GameObject menu = UI("SettingMenu", settingsCanvas.transform, 0, 0, false);
        om.settingMenu = menu;
        ui.settingMenu = menu;
        Button music = Pressable(Btn("MusicButton", menu.transform, null, null, null, 0, 2));
        // The music and sound buttons each call a handler on a status component added to the
        // button itself.
        music.onClick.AddPersistentListener(music.gameObject.With<MusicStatusButton>(), nameof(MusicStatusButton.OnClickMusicButton));
        Button sound = Pressable(Btn("SoundButton", menu.transform, null, null, null, 0, 1));
        sound.onClick.AddPersistentListener(sound.gameObject.With<SoundStatusButton>(), nameof(SoundStatusButton.OnClickSoundButton));
        Button fb = Pressable(Btn("FBStatusButton", menu.transform, null, null, null, 0, 0));
        // The Facebook status button passes itself to UIManager and is also stored as ui.fbStatus.
        fb.onClick.AddPersistentListener(ui, nameof(UIManager.OnFacebookStatusClick), fb);
        fb.gameObject.With<FBStatusButton>();
        ui.fbStatus = fb;
        Pressable(Btn("HowToPlayButton", menu.transform, ui, nameof(UIManager.OnHowToPlayButtonClick), null, 0, -1));
        Pressable(Btn("PrivacyButton", menu.transform, ui, nameof(UIManager.OnPrivacyButtonClick), null, 0, -2));
        Pressable(Btn("TermsButton", menu.transform, ui, nameof(UIManager.OnTermOfSettingButtonClick), null, 0, -3));
        // The closer panel starts hidden at the root and is shared by ObjectManager and UIManager.
        GameObject closer = UI("SettingMenuDeActivate", null, 0, 0, false);
        closer.With<Image>();
        closer.With<SettingDeactive>();
        om.settingMenuDeActivate = closer;
        ui.SettingMenuDeActivatePanel = closer;

        // The matchmaking progress bar, cancel button and status text all start hidden.
        om.LoadingBar = UI("LoadingBar", null, 0, -2, false);
        UI("Fill", om.LoadingBar.transform).With<Image>().fillAmount = 0;
        Label("Percentage", om.LoadingBar.transform, "0%");
        Label("PercentageShadow", om.LoadingBar.transform, "0%");
        om.CancelButton = Pressable(Btn("CancelButton", null, ui, nameof(UIManager.OnCancelButtonClick), null, 0, -3, false)).gameObject;
        om.ConnectionStatus = Label("ConnectionStatus", null, "Searching for opponent...", 0, -1).gameObject;
        om.ConnectionStatus.SetActive(false);

        // Origin at y 7 and destination at y 3; the panel itself starts hidden at the origin
        // position.
        om.originPosNoti = (RectTransform)UI("NotificationOrigin", null, 0, 7).transform;
        om.destinationPosNoti = (RectTransform)UI("NotificationDestination", null, 0, 3).transform;
        GameObject note = UI("NotificationPanel", null, 0, 7, false);
        om.notificationPanel = (RectTransform)note.transform;
        Label("NotificationTitleShadow", note.transform);
        Label("NotificationTitle", note.transform);
        Pressable(Btn("AcceptButton", note.transform, ui, nameof(UIManager.AcceptButtonClicked), null, -1, -1));
        Pressable(Btn("DeclineButton", note.transform, ui, nameof(UIManager.DeclineButtonClicked), null, 1, -1));

        // The no-coins panel uses the same y 7 and y 3 pair.
        om.noCoinsOriginPosNoti = (RectTransform)UI("NoCoinsOrigin", null, 0, 7).transform;
        om.noCoinsDestinationPosNoti = (RectTransform)UI("NoCoinsDestination", null, 0, 3).transform;
        GameObject noCoins = UI("NoCoinsPanel", null, 0, 7, false);
        om.noCoinsNotificationPanel = (RectTransform)noCoins.transform;
        Label("NoCoinsMessage", noCoins.transform);
        Label("NoCoinsMessageShadow", noCoins.transform);

        // These pop-ups start hidden at the centre.
        om.InviteAccepted_PopUp = UI("InviteAccepted_PopUp", null, 0, 0, false);
        om.InviteDeclined_PopUp = UI("InviteDeclined_PopUp", null, 0, 0, false);
        om.RequestSent_PopUp = UI("RequestSent_PopUp", null, 0, 0, false);
        om.RequestAccepted_PopUp = UI("RequestAccepted_PopUp", null, 0, 0, false);
        om.RequestDeclined_PopUp = UI("RequestDeclined_PopUp", null, 0, 0, false);
        om.FriendNotAvailablePopUp = UI("FriendNotAvailablePopUp", null, 0, 0, false);
        om.loadingObj = UI("LoadingObj", null, 0, 0, false);
        // The coin animation is held as a Host.Prefab template rather than placed in the scene.
        om.coinAnimation = Host.Prefab(() => UI("CoinAnimation"));
    }

    /// <summary>
    /// Each row's Battle button passes itself to SendNotificationToFrind through a persistent
    /// listener on the template.
    /// </summary>
    static GameObject FriendRow(FBFriendsManager friends) => Host.Prefab(() =>
    {
        GameObject row = UI("FriendRow");
        row.With<FriendsDetail>();
        Label("Name", row.transform);
        Label("NameShadow", row.transform);
        UI("Status", row.transform).With<Image>();
        Button battle = Btn("Battle", row.transform, null, null);
        battle.onClick.AddPersistentListener(friends, nameof(FBFriendsManager.SendNotificationToFrind), battle);
        Label("RequestStatusShadow", row.transform);
        Label("RequestStatus", row.transform);
        UI("ProfilePic", row.transform).With<Image>();
        return row;
    });

    // ---- GamePlayArea ----

    static readonly float[] colX = { -1.8f, -0.6f, 0.6f, 1.8f };

    static void GamePlayArea()
    {
        // Cards pass through each other and cells through each other, while contacts between a
        // card and a cell still count.
        Physics2D.IgnoreLayerCollision(CardLayer, CardLayer);
        Physics2D.IgnoreLayerCollision(CellLayer, CellLayer);
        MainCamera();
        ObjectManagerGPS gps = Obj("ObjectManagerGPS").With<ObjectManagerGPS>();

        gps.Board = Obj("Board");
        gps.boardBackGround = Obj("BoardBackGround", null, 0, 1.8f);
        gps.boardBackGround.With<SpriteRenderer>();
        gps.boardBackGround.With<cardrotate>();
        // A 4 by 4 board named row_column: row 0 at y 3.6 down to row 3 at y 0, columns at colX,
        // so cell 2_1 is at (-0.6, 1.2). Each cell has its own hidden highlight.
        var board = new Transform[4][];
        for (int r = 0; r < 4; r++)
        {
            board[r] = new Transform[4];
            for (int c = 0; c < 4; c++)
            {
                GameObject cell = Obj(r + "_" + c, gps.Board.transform, colX[c], 3.6f - r * 1.2f);
                cell.layer = CellLayer;
                cell.With<CellProperties>();
                cell.With<BoxCollider2D>();
                Obj("Highlight", cell.transform).With<SpriteRenderer>().enabled = false;
                board[r][c] = cell.transform;
            }
        }
        gps.row0_B = board[0]; gps.row1_B = board[1]; gps.row2_B = board[2]; gps.row3_B = board[3];

        gps.choiceCardHolder = Obj("ChoiceCardHolder");
        gps.cardHolder = Obj("CardHolder").transform;
        GameObject slots = Obj("ChoicePositions");
        // Three rows of four choice positions below the board, at y -1.5, -2.7 and -3.9, on the
        // same columns.
        var choice = new Transform[3][];
        for (int r = 0; r < 3; r++)
        {
            choice[r] = new Transform[4];
            for (int c = 0; c < 4; c++) choice[r][c] = Obj("Choice" + r + "_" + c, slots.transform, colX[c], -1.5f - r * 1.2f).transform;
        }
        gps.row0_C = choice[0]; gps.row1_C = choice[1]; gps.row2_C = choice[2];

        string[] animals = { "chicken", "rabbit", "shark", "skeleton" };
        // Slots 0 to 3 are the animals in array order, each index cast to CardName by NormalCard;
        // 4 to 7 are the specials, and the four index fields name those same slots.
        gps.cards = new GameObject[8];
        for (int i = 0; i < 4; i++) gps.cards[i] = NormalCard(i, animals[i]);
        gps.bombIndex = 4; gps.thunderIndex = 5; gps.boxIndex = 6; gps.holeIndex = 7;
        gps.cards[4] = SpecialCard(CardName.bomb);
        gps.cards[5] = SpecialCard(CardName.thunder);
        gps.cards[6] = SpecialCard(CardName.box);
        gps.cards[7] = SpecialCard(CardName.hole);

        gps.localPlayerText = Label("LocalPlayerText", null, "", 0, -4.6f).gameObject;
        gps.remotePlayerText = Label("RemotePlayerText", null, "", 0, 4.6f).gameObject;
        gps.emotiConSpawnPos = Obj("EmoticonSpawnPos", null, 0, 0).transform;
        gps.beforeStart = UI("BeforeStart", null, 0, 0, false);
        gps.OverLayBackGround = UI("OverLayBackGround", null, 0, 0, false);
        gps.turnPopUp = UI("TurnPopUp", null, 0, 0, false);
        gps.winAnimation = Prefab("WinAnimation", g => Skeleton(g, "animation"));
        gps.loseAnimation = Prefab("LoseAnimation", g => Skeleton(g, "animation"));
        gps.drawAnimation = Prefab("DrawAnimation", g => Skeleton(g, "animation"));
        gps.happyEmoji = Prefab("HappyEmoji");
        gps.angryEmoji = Prefab("AngryEmoji");
        gps.congratsEmoji = Prefab("CongratsEmoji");
        gps.emotiConCoolDown = 3;
        // One win card template per animal in each array, in the animals order.
        gps.Player_WinCards = animals.Select(a => Prefab("PlayerWin_" + a)).ToArray();
        gps.Opponent_WinCards = animals.Select(a => Prefab("OpponentWin_" + a)).ToArray();

        gps.connectionStatus = Label("ConnectionStatus", null, "Connecting...").gameObject;
        gps.connectionStatus.SetActive(false);
        gps.LoadingBar = UI("LoadingBar", null, 0, -2);
        UI("LoadingBarFill", gps.LoadingBar.transform).With<Image>().fillAmount = 0;
        Label("PercentageShadow", gps.LoadingBar.transform, "0%");
        Label("Percentage", gps.LoadingBar.transform, "0%");
        gps.RematchStatusOriginalPos = UI("RematchStatusOriginalPos", null, 0, 7);
        gps.RematchStatusDestinationPos = UI("RematchStatusDestinationPos", null, 0, 3);
        // The rematch notice starts hidden at the rematch origin, y 7.
        gps.RematchStatusNoti = Label("RematchStatusNoti", null, "Your opponent has left", 0, 7).gameObject;
        gps.RematchStatusNoti.SetActive(false);
        gps.DrawPanelOriginPos = (RectTransform)UI("DrawPanelOriginPos", null, 0, 7).transform;
        gps.DrawPanelDestPos = (RectTransform)UI("DrawPanelDestPos", null, 0, 0).transform;
        // The draw button and the three yes/no panels call ObjectManagerGPS methods; the panels
        // start hidden at y 7.
        gps.DrawButton = Pressable(Btn("DrawButton", null, gps, nameof(ObjectManagerGPS.DrawButtonClicked), null, 2.2f, -4.6f)).gameObject;
        gps.DrawConfirmPanel = UI("DrawConfirmPanel", null, 0, 7, false);
        Btn("YesButton", gps.DrawConfirmPanel.transform, gps, nameof(ObjectManagerGPS.DrawRequestConfirmed), null, -1, 0);
        Btn("NoButton", gps.DrawConfirmPanel.transform, gps, nameof(ObjectManagerGPS.DrawRequestNotConfirmed), null, 1, 0);
        gps.DrawRequestPanel = UI("DrawRequestPanel", null, 0, 7, false);
        Btn("YesButton", gps.DrawRequestPanel.transform, gps, nameof(ObjectManagerGPS.DrawRequestAcceptedButton), null, -1, 0);
        Btn("NoButton", gps.DrawRequestPanel.transform, gps, nameof(ObjectManagerGPS.DrawRequestDeclinedButton), null, 1, 0);
        gps.RematchPanel = UI("RematchPanel", null, 0, 7, false);
        Btn("YesButton", gps.RematchPanel.transform, gps, nameof(ObjectManagerGPS.OnRematchRequestAccepted), null, -1, 0);
        Btn("NoButton", gps.RematchPanel.transform, gps, nameof(ObjectManagerGPS.OnRematchRequestDeclined), null, 1, 0);
        gps.requestSent = Prefab("RequestSent");
        gps.requestAccepted = Prefab("RequestAccepted");
        gps.requestDeclined = Prefab("RequestDeclined");
        gps.RematchButton = Pressable(Btn("RematchButton", null, gps, nameof(ObjectManagerGPS.SendRematchNotification), null, 1, -3, false)).gameObject;

        GameObject emoticons = UI("Emoticons", null, -2.2f, -4.6f);
        // Emoticon buttons sit 0.5 apart, and each passes itself to EmotiConHandlerLocal, so one
        // handler receives which button was pressed.
        gps.emoticonButtons = new[] { "Emo_Happy", "Emo_Angry", "Emo_Congrats" }.Select((n, i) =>
        {
            Button b = Btn(n, emoticons.transform, null, null, null, i * 0.5f, 0);
            b.onClick.AddPersistentListener(gps, nameof(ObjectManagerGPS.EmotiConHandlerLocal), b);
            return b;
        }).ToArray();

        GameplayManager gm = Obj("GameplayManager").With<GameplayManager>();
        // GameplayManager is given the same Text components that ObjectManagerGPS holds as
        // objects.
        gm.localPlayerID = gps.localPlayerText.GetComponent<Text>();
        gm.remotePlayerID = gps.remotePlayerText.GetComponent<Text>();
        Obj("SingleCardGeneration").With<SingleCardGeneration>();
        InitialCardGeneration deal = Obj("InitialCardGeneration").With<InitialCardGeneration>();
        deal.bombChance = 12; deal.boxChance = 6; deal.holeChance = 2; deal.thunderChance = 8;
        deal.noOfCommonCards = 8; deal.noOfSpecialCards = 4;
        ResultManager result = Obj("ResultManager").With<ResultManager>();
        // max_row and max_col are 3, the last index of the 4 by 4 board.
        result.max_row = 3; result.max_col = 3;

        RaiseEventCheck events = Obj("RaiseEventCheck").With<RaiseEventCheck>();
        // Local spawn templates per animal, index i as the card name, with an Anim child and a
        // hidden Placed child; the remote ones carry a held skeleton instead.
        events.objToSpawnLocal = Enumerable.Range(0, 4).Select(i => Prefab("LocalCard_" + animals[i], g =>
        {
            Properties(g, (CardName)i, CardType.Normal, CardOwner.local);
            Obj("Anim", g.transform);
            Obj("Placed", g.transform, 0, 0, false);
        })).ToArray();
        events.objToSpawnRemote = Enumerable.Range(0, 4).Select(i => Prefab("RemoteCard_" + animals[i], g =>
        {
            Properties(g, (CardName)i, CardType.Normal, CardOwner.remote);
            Skeleton(g, "animation", 0);
        })).ToArray();
        events.bombCardAnim = Prefab("BombAnimation", g => Skeleton(g, "animation"));
        events.holeCardAnim = Prefab("HoleAnimation", g => Skeleton(g, "animation"));
        events.thunderAnim = Prefab("ThunderAnimation", g => Skeleton(g, "animation"));
        // One local and one remote box animation per animal, both held still.
        events.boxCardAnimLocal = animals.Select(a => Prefab("BoxLocal_" + a, g => Skeleton(g, "animation", 0))).ToArray();
        events.boxCardAnimRemote = animals.Select(a => Prefab("BoxRemote_" + a, g => Skeleton(g, "animation", 0))).ToArray();

        TurnManager turns = Obj("TurnManager").With<TurnManager>();
        turns.turnDurationText = Label("TurnDurationText", null, "0", 2.2f, 4.6f);
        // The back-to-menu button starts hidden and carries two persistent listeners, added
        // ResultManager first and ObjectManagerGPS second.
        gps.GoBackTOMenuButton = Pressable(Btn("GoBackToMenuButton", null, result, nameof(ResultManager.GoBackToMainMenu), null, -1, -3, false)).gameObject;
        gps.GoBackTOMenuButton.GetComponent<Button>().onClick.AddPersistentListener(gps, nameof(ObjectManagerGPS.TestDestroy));
    }

    /// <summary>
    /// A normal card's value takes its name's number, so the card made from index 1 gets CardValue
    /// 1; every special gets Val0.
    /// </summary>
    static void Properties(GameObject g, CardName name, CardType type, CardOwner owner)
    {
        CardProperties p = g.With<CardProperties>();
        p.cardName = name;
        p.cardValue = type == CardType.Normal ? (CardValue)(int)name : CardValue.Val0;
        p.cardType = type;
        p.cardOwner = owner;
    }

    /// <summary>
    /// Normal cards sit on the card layer with a disabled 0.9 collider, a held Card_rotation
    /// skeleton on an Anim child and a hidden shadow.
    /// </summary>
    static GameObject NormalCard(int index, string animal) => Prefab("Card_" + animal, g =>
    {
        g.layer = CardLayer;
        Properties(g, (CardName)index, CardType.Normal, CardOwner.local);
        BoxCollider2D box = g.With<BoxCollider2D>();
        box.size = new Vector2(0.9f, 0.9f);
        box.enabled = false;
        Skeleton(Obj("Anim", g.transform), "Card_rotation", 0);
        Obj("Shadow", g.transform, 0, 0, false);
        g.With<CardInteractionNormal>();
    });

    /// <summary>
    /// Special cards keep the held skeleton and a MeshRenderer on the root itself, with no Anim or
    /// Shadow child.
    /// </summary>
    static GameObject SpecialCard(CardName name) => Prefab("Card_" + name, g =>
    {
        g.layer = CardLayer;
        Properties(g, name, CardType.Special, CardOwner.local);
        BoxCollider2D box = g.With<BoxCollider2D>();
        box.size = new Vector2(0.9f, 0.9f);
        box.enabled = false;
        g.With<MeshRenderer>();
        Skeleton(g, "Card_rotation", 0);
        g.With<CardInteractionSpecial>();
    });

    // ---- Tutorial ----

    static void Tutorial()
    {
        MainCamera();
        TutorialManager tm = Obj("TutorialManager").With<TutorialManager>();
        GameObject steps = UI("Steps");
        // Eight step screens and eight skip screens, all hidden; twelve parts shown in a row from
        // x -6 to 5 at y 3.
        tm.Alltutorial = Enumerable.Range(0, 8).Select(i => UI("Tutorial" + i, steps.transform, 0, 0, false)).ToArray();
        tm.AllSkipScreen = Enumerable.Range(0, 8).Select(i => UI("SkipScreen" + i, steps.transform, 0, 0, false)).ToArray();
        tm.alldestory = Enumerable.Range(0, 12).Select(i => UI("Part" + i, steps.transform, i - 6, 3)).ToArray();
        // Three image targets at x -1, 0 and 1, y 2.
        tm.tutorial6 = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject t = UI("Target" + i, steps.transform, i - 1, 2);
            t.With<Image>();
            return t;
        }).ToArray();
        tm.tutorial8image = UI("Tutorial8Image", steps.transform, 0, 0, false);
        tm.all_T_Image = Enumerable.Range(0, 4).Select(i => Blank("tutorial_image" + i)).ToArray();
        tm.bombblast = Skeleton(Prefab("BombBlast"), "animation");
        tm.tutorial6particle = new[] { Skeleton(Prefab("Particle6"), "animation") };
        tm.tutorial7particle = Skeleton(Prefab("Particle7"), "animation");
        tm.tutorial8particle = Skeleton(Prefab("Particle8"), "animation");

        // Two slots on the cell layer with colliders at x -1 and 1; only the first one's image is
        // visible.
        GameObject slot1 = Slot("Slot1", -1, 0, true), slot2 = Slot("Slot2", 1, 0, false);
        GameObject piece = UI("Piece", null, 0, -3);
        // Made at the root at y -3 and then moved under Part0, so it is active in the hierarchy
        // only while Part0 is.
        piece.transform.SetParent(tm.alldestory[0].transform);
        piece.layer = CardLayer;
        piece.With<Image>();
        piece.With<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
        piece.With<Animation>();
        tutorialTouch touch = piece.With<tutorialTouch>();
        touch.slt1 = slot1;
        touch.slt2 = slot2;

        // Five control buttons in a row 1 apart at y -4.5, each wired to a TutorialManager method.
        GameObject buttons = UI("Buttons", null, 0, -4.5f);
        Btn("SkipButton", buttons.transform, tm, nameof(TutorialManager.OnSkip), null, -1.5f, 0);
        Btn("Skip6Button", buttons.transform, tm, nameof(TutorialManager.Onskip6), null, -0.5f, 0);
        Btn("Skip8Button", buttons.transform, tm, nameof(TutorialManager.Onskip8), null, 0.5f, 0);
        Btn("CloseButton", buttons.transform, tm, nameof(TutorialManager.OncloseCanvas), null, 1.5f, 0);
        Btn("OpenButton", buttons.transform, tm, nameof(TutorialManager.OnOpenCanvas), null, 2.5f, 0);
    }

    static GameObject Slot(string name, float x, float y, bool shown)
    {
        GameObject s = UI(name, null, x, y);
        s.layer = CellLayer;
        s.With<Image>().enabled = shown;
        s.With<BoxCollider2D>();
        return s;
    }

    // ---- the matchmaking test screen ----

    static void Matchmaking()
    {
        MainCamera();
        GameObject canvas = UI("Canvas");
        canvas.With<Canvas>();
        Network_Manager nm = canvas.With<Network_Manager>();
        // The two player labels start hidden; the connect button calls ConnectToPhoton on the same
        // Network_Manager.
        nm.connecionState = Label("ConnectionState", canvas.transform, "", 0, 3);
        nm.localPlayer = Label("LocalPlayer", canvas.transform, "", 0, 1).gameObject;
        nm.localPlayer.SetActive(false);
        nm.opponentPlayer = Label("OpponentPlayer", canvas.transform, "", 0, -1).gameObject;
        nm.opponentPlayer.SetActive(false);
        nm.inputField = UI("InputField", canvas.transform, 0, 0);
        nm.inputText = Label("Text", nm.inputField.transform);
        nm.connect_Button = Btn("ConnectButton", canvas.transform, nm, nameof(Network_Manager.ConnectToPhoton), null, 0, -2).gameObject;
    }

    // ---- the animation samples ----

    static void SpineboySample()
    {
        Camera camera = MainCamera();
        GameObject boy = Obj("Spineboy", null, 0, -2);
        SkeletonAnimation skeleton = Skeleton(boy, "idle");
        // Includes "crosshair", the bone the target controller is given below.
        skeleton.boneNames = new[] { "root", "hip", "crosshair" };
        SpineboyBeginnerModel model = boy.With<SpineboyBeginnerModel>();
        boy.With<SpineboyBeginnerInput>().model = model;
        SpineboyTargetController aim = boy.With<SpineboyTargetController>();
        aim.skeletonAnimation = skeleton;
        aim.boneName = "crosshair";
        aim.camera = camera;
        // The camera gets Spineboy as its target with offset (0, 2, -10), and min and max spanning
        // x -5 to 5 and y -1 to 3, both at z -10.
        ConstrainedCamera follow = camera.gameObject.With<ConstrainedCamera>();
        follow.target = boy.transform;
        follow.offset = new Vector3(0, 2, -10);
        follow.min = new Vector3(-5, -1, -10);
        follow.max = new Vector3(5, 3, -10);
    }
}
