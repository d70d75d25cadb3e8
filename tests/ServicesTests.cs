/*
 * Covers the services and side features reached from the menu: coin packs, the rewarded video, the
 * trophy button's leaderboard and sign-in, adding friends, card sound effects, the tutorial
 * scene's steps and skip buttons, and the Spine beginner sample's input handling. Each test builds
 * its own World and checks results through singletons and PlayerPrefs. Printed output is captured
 * by World.Printed, and the user API is reached through World.Http.
 */
using System.Linq;
using EngineStandIn;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void Buying_coins_is_answered_unpaid_and_only_a_purchase_that_goes_through_adds_them()
    {
        using var w = new World().ToMainScreen();
        // Registers this device with the user API first, so the record read at the end exists.
        World.Http("api/checkuser", "{\"UniqueId\":\"" + w.S.device + "\"}");
        string printed = World.Printed(() =>
        {
            foreach (string pack in new[] { "100Coins", "300Coins", "500Coins", "1000Coins" }) w.Click(pack);
            w.Wait(0.1f);
            Purchaser.Instance.BuyCoins((RectTransform)w.Find("AddFriendButton").transform);
        });
        // Split yields one more piece than there are matches, hence the minus one; four failure
        // lines are expected, and the balance stays at the starting 500.
        Assert.Equal(4, printed.Split("OnPurchaseFailed: FAIL").Length - 1);
        Assert.Contains("Product: 'co_799', PurchaseFailureReason: PaymentDeclined", printed);
        Assert.Contains("invalid coins amount", printed);
        Assert.Equal(500, GPGDemo.Instance.coinsValue);

        // Only a completed test purchase adds coins: 500 + 300 = 800, seen in the balance,
        // PlayerPrefs, the label and the server record.
        UnityPurchasing.CompletePurchaseForTest(Purchaser.coins300);
        Assert.Equal(800, GPGDemo.Instance.coinsValue);
        Assert.Equal(800, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("800", ObjectManager.Instance.coinsCount.text);
        Assert.Same(AudioManager.Instance.coinsSFX, AudioManager.Instance.audioSource.clip);
        // The coin animation clone exists right after the purchase and is gone 2.1 seconds later.
        Assert.NotNull(w.P.Find("CoinAnimation(Clone)"));
        w.Wait(2.1f);
        Assert.Null(w.P.Find("CoinAnimation(Clone)"));
        Assert.Equal(800, (int)World.Http("api/users").AsArray().First(u => (string)u["UniqueId"] == w.S.device)["Coins"]);
    }

    [Fact]
    public void A_watched_video_pays_15_coins_once()
    {
        using var w = new World().ToMainScreen();
        w.Click("VideoButton");
        // viewVideoAds is 1 while the ad shows and is removed once the reward is paid.
        Assert.Equal(1, PlayerPrefs.GetInt("viewVideoAds"));
        Assert.True(UnityEngine.Advertisements.Advertisement.isShowing);
        w.Wait(3.1f);
        // After the ad finishes, 500 + 15 = 515 on both the balance and the label.
        Assert.Equal(515, GPGDemo.Instance.coinsValue);
        Assert.Equal("515", ObjectManager.Instance.coinsCount.text);
        Assert.False(PlayerPrefs.HasKey("viewVideoAds"));
        // Calling ShowAd directly, without the button setting viewVideoAds, pays nothing more:
        // Coins stays at 515.
        UnityAdsManager.Instance.ShowAd();
        w.Wait(3.1f);
        Assert.Equal(515, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void The_trophy_button_shows_the_leaderboard_or_signs_in()
    {
        using var w = new World().ToMainScreen();
        // A score of 4 is posted first so the button's printed leaderboard lists this device with
        // that score.
        GPGDemo.Instance.OnAddScoreToLeaderBorad(4, "YOUR_LEADERBOARD_ID");
        w.Wait(0.1f);
        string board = World.Printed(() => w.Click("TrophyButton"));
        Assert.Contains("YOUR_LEADERBOARD_ID: " + w.S.device + " 4", board);
        // A player whose sign-in did not go through is asked again by the button.
        Social.localUser.GetType().GetProperty("authenticated").SetValue(Social.localUser, false);
        w.Click("TrophyButton");
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void Add_friend_adds_a_row()
    {
        using var w = new World().ToMainScreen();
        w.Click("AddFriendButton");
        w.Click("AddFriendButton");
        // Each click adds one FriendsDetail row under FriendsContent.
        Assert.Equal(2, w.Find("FriendsContent").GetComponentsInChildren<FriendsDetail>().Length);
    }

    [Fact]
    public void Card_sounds_follow_the_card()
    {
        using var w = new World().ToMainScreen();
        AudioManager a = AudioManager.Instance;
        var normal = new[] { a.chickenSFX, a.rabitSFX, a.sharkSFX, a.skeletonSFX };
        var special = new[] { a.bombSFX, a.thunderSFX, a.boxSFX, a.holeSFX };
        // Indices 0 to 3 map in order onto the two arrays above, and each call sets and plays the
        // clip on audioSource.
        for (int i = 0; i < 4; i++)
        {
            a.NormalCardSFX(i);
            Assert.Same(normal[i], a.audioSource.clip);
            Assert.True(a.audioSource.isPlaying);
            a.SpecialCardSFX(i);
            Assert.Same(special[i], a.audioSource.clip);
        }
        // Out-of-range indices 4 and -1 print no sfx and leave the last clip, holeSFX from index
        // 3, in place.
        Assert.Contains("no sfx", World.Printed(() => { a.NormalCardSFX(4); a.SpecialCardSFX(-1); }));
        Assert.Same(a.holeSFX, a.audioSource.clip);
    }

    [Fact]
    public void The_tutorial_piece_goes_through_every_step_and_starts_again()
    {
        using var w = new World(scene: "Tutorial");
        w.Wait(0.1f);
        TutorialManager tm = TutorialManager.Instance;
        GameObject piece = w.Find("Piece");
        Assert.True(tm.Alltutorial[0].activeSelf && tm.AllSkipScreen[0].activeSelf);
        // Odd steps drop the piece on Slot2 and even steps on Slot1. Each drop advances
        // counttutorial by one, and for the first four it sets the piece sprite to
        // all_T_Image[step - 1].
        for (int step = 1; step <= 7; step++)
        {
            w.P.Drag(piece, w.Find(step % 2 == 1 ? "Slot2" : "Slot1"));
            Assert.Equal(step, tutorialTouch.counttutorial);
            if (step <= 4) Assert.Same(tm.all_T_Image[step - 1], piece.GetComponent<UnityEngine.UI.Image>().sprite);
            if (step == 1)
            {
                w.Wait(1.1f);
                // After step 1 the piece has turned to 90 degrees within 1.1 seconds.
                Assert.Equal(90, piece.transform.eulerAngles.z, 1);
            }
            if (step == 5) Assert.NotNull(tm.alldestory[4].transform.Find("BombBlast(Clone)"));
            if (step == 6)
            {
                // At step 6 a drop made 4.1 seconds later is ignored and the counter stays 6. The
                // following 2.9 seconds bring the total to 7, after which every tutorial6 image is
                // hidden.
                w.Wait(4.1f);
                w.P.Drag(piece, w.Find("Slot2"));
                Assert.Equal(6, tutorialTouch.counttutorial);
            }
            // Each step then waits for the next screen, Alltutorial[step], to become active.
            w.Wait(step == 6 ? 2.9f : 4.1f);
            if (step == 6) Assert.All(tm.tutorial6, t => Assert.False(t.GetComponent<UnityEngine.UI.Image>().enabled));
            Assert.True(tm.Alltutorial[step].activeSelf);
        }
        // The eighth drop brings the counter to 8; 3.1 seconds later it restarts at 0 with screen
        // 0 shown and screen 7 hidden.
        w.P.Drag(piece, w.Find("Slot1"));
        Assert.Equal(8, tutorialTouch.counttutorial);
        w.Wait(3.1f);
        Assert.Equal(0, tutorialTouch.counttutorial);
        Assert.True(tm.Alltutorial[0].activeSelf && !tm.Alltutorial[7].activeSelf);
        // Close hides the piece; Open shows it again with its image enabled and its y at -3.
        w.Click("Buttons/CloseButton");
        Assert.False(piece.activeInHierarchy);
        w.Click("Buttons/OpenButton");
        Assert.True(piece.activeInHierarchy && piece.GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.Equal(-3, piece.transform.position.y, 2);
    }

    [Fact]
    public void Tutorial_skip_close_and_reopen()
    {
        using var w = new World(scene: "Tutorial");
        w.Wait(0.1f);
        TutorialManager tm = TutorialManager.Instance;
        // Five skips advance the counter to 5, showing screen 5 and hiding screen 4.
        for (int i = 1; i <= 5; i++) w.Click("Buttons/SkipButton");
        Assert.Equal(5, tutorialTouch.counttutorial);
        Assert.True(tm.Alltutorial[5].activeSelf && !tm.Alltutorial[4].activeSelf);
        // Skip screen 5 is switched on by hand before Skip6 is clicked; the click sets
        // IsmoushDown, and within 5.1 seconds that screen is hidden again.
        tm.AllSkipScreen[5].SetActive(true);
        w.Click("Buttons/Skip6Button");
        Assert.True(tm.IsmoushDown);
        w.Wait(5.1f);
        Assert.False(tm.AllSkipScreen[5].activeSelf);
        w.Click("Buttons/CloseButton");
        // Close shows alldestory[3] and hides alldestory[0]; Open resets to step 0 with the
        // reverse.
        Assert.True(tm.alldestory[3].activeSelf && !tm.alldestory[0].activeSelf);
        w.Click("Buttons/OpenButton");
        Assert.Equal(0, tutorialTouch.counttutorial);
        Assert.True(tm.Alltutorial[0].activeSelf && tm.alldestory[0].activeSelf && !tm.alldestory[3].activeSelf);
        // Eight more skips go past the last step; closing afterwards must raise no exception and
        // still show alldestory[3].
        for (int i = 1; i <= 8; i++) w.Click("Buttons/SkipButton");
        w.Click("Buttons/CloseButton");
        Assert.Empty(Host.Exceptions);
        Assert.True(tm.alldestory[3].activeSelf);
    }

    [Fact]
    public void The_animation_samples_follow_the_input()
    {
        using var w = new World(scene: "SpineboySample");
        w.Wait(0.1f);
        GameObject boy = w.Find("Spineboy");
        SpineboyBeginnerModel model = boy.GetComponent<SpineboyBeginnerModel>();
        // Full right input for a second must put the model in Running and carry it past x 5.
        w.P.Execute("axis Horizontal 1");
        w.Wait(1);
        Assert.Equal(SpineBeginnerBodyState.Running, model.state);
        Assert.True(boy.transform.position.x > 5);
        Camera camera = Camera.main;
        // Two more seconds let the camera come to x 5, y 0, to one place.
        w.Wait(2);
        Assert.Equal(5, camera.transform.position.x, 1);
        Assert.Equal(0, camera.transform.position.y, 1);

        w.P.Execute("axis Horizontal -1");
        // Reversing the axis flips the facing at once.
        Assert.True(model.facingLeft);
        // Holding fire for half a second must give four or five shots.
        w.P.Execute("press Fire1");
        w.Wait(0.5f);
        w.P.Execute("release Fire1");
        Assert.InRange(model.shots, 4, 5);
        w.P.Execute("press Jump");
        Assert.Equal(SpineBeginnerBodyState.Jumping, model.state);
        w.P.Execute("release Jump");
        // With all input released the model must be back to Idle within 1.6 seconds.
        w.P.Execute("axis Horizontal 0");
        w.Wait(1.6f);
        Assert.Equal(SpineBeginnerBodyState.Idle, model.state);

        Spine.Bone bone = boy.GetComponent<SkeletonAnimation>().Skeleton.FindBone("crosshair");
        w.P.Execute("mouse 340 527");
        // The crosshair bone must follow the mouse in the skeleton's local space; flipping the
        // skeleton on X mirrors that x after one frame.
        Vector3 local = boy.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
        Assert.Equal(local.x, bone.x, 3);
        Assert.Equal(local.y, bone.y, 3);
        boy.GetComponent<SkeletonAnimation>().Skeleton.FlipX = true;
        w.P.Frame();
        Assert.Equal(-local.x, bone.x, 3);
    }
}
