/*
 * Exercises the main menu through a World: connection-loss dialogs on the splash screen and on the
 * menu, the saved music and sound toggles, settings and shop panels, button and drag swipes
 * between panels, saved coin and trophy labels, link buttons, and the button pulse and
 * screen-ratio scaling. Most tests start from World().ToMainScreen() and drive the scene by
 * clicking object paths and waiting game time. They then read back transforms, PlayerPrefs and
 * manager singletons.
 */
using System.Linq;
using EngineStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Both connection tests compare this cloned dialog's warning label against the same message.
    /// </summary>
    static string Warning(World w) => w.Text("InternetFailureHandler(Clone)/Panel/WarningText");

    [Fact]
    public void Connection_check_on_the_splash_screen_shows_the_dialog_without_buttons()
    {
        using var w = new World();
        PlayerPrefs.SetString("facebook", "active");
        w.Until(() => Host.ActiveScene == "SplashScreen");
        // The check is redirected to a local address the test expects to fail, and only once
        // SplashScreen is active, so the failure is caught on that screen.
        Check_Network.Instance.checkAddress = "http://127.0.0.1:1/";
        w.Until(() => Check_Network.Instance.instanceCanvas != null);
        Assert.Equal("SplashScreen", Host.ActiveScene);
        Assert.Equal("No internet connection!!", Warning(w));
        // On the splash screen the dialog must carry neither Retry nor Quit, unlike the menu case
        // below where both are shown.
        Assert.False(w.Active("Panel/RetryButton") || w.Active("Panel/QuitButton"));
    }

    [Fact]
    public void Connection_lost_on_the_menu_offers_retry_which_reloads_the_splash_screen_and_quit()
    {
        using var w = new World().ToMainScreen();
        // The working address is kept so it can be restored before Retry is pressed.
        string live = Check_Network.Instance.checkAddress;
        Check_Network.Instance.checkAddress = "http://127.0.0.1:1/";
        w.Until(() => Check_Network.Instance.instanceCanvas != null);
        Assert.Equal("No internet connection!!", Warning(w));
        Assert.True(w.Active("Panel/RetryButton") && w.Active("Panel/QuitButton"));

        Check_Network.Instance.checkAddress = live;
        // Manager references taken before Retry. After the reload each must be non-null and not
        // one of these, so the assertion shows the managers were replaced rather than carried
        // over.
        var old = new MonoBehaviour[] { GPGDemo.Instance, NotificationManager.Instance, FacebookManager.Instance };
        // Coins saved while the dialog is open must appear on CoinsButton after the reload,
        // showing the menu reads the saved value again.
        PlayerPrefs.SetInt("Coins", 600);
        w.Click("Panel/RetryButton");
        // The flag is expected to clear as soon as Retry is clicked, before the scene change.
        Assert.False(Check_Network.Instance.noConnectionDetected);
        w.Until(() => Host.ActiveScene == "SplashScreen");
        w.ToMainScreen();
        // With the live address restored, two seconds pass and the dialog must not come back.
        w.Wait(2);
        Assert.True(Check_Network.Instance.instanceCanvas == null);
        Assert.All(new MonoBehaviour[] { GPGDemo.Instance, NotificationManager.Instance, FacebookManager.Instance }, m => Assert.True(m != null && !old.Contains(m)));
        Assert.Equal("600", w.Text("CoinsButton"));

        // Breaking the address again brings the dialog back so Quit can be tried; its effect is
        // read from Host.QuitRequested.
        Check_Network.Instance.checkAddress = "http://127.0.0.1:1/";
        w.Until(() => Check_Network.Instance.instanceCanvas != null);
        w.Click("Panel/QuitButton");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Music_and_sound_buttons_are_saved_and_mute_the_sources()
    {
        using var w = new World().ToMainScreen();
        w.Click("SettingButton");
        // Music reads 1 once settings is open, so each click below flips it: 1 to 0 here, back to
        // 1 later.
        Assert.Equal(1, PlayerPrefs.GetInt("Music"));
        w.Click("MusicButton");
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Assert.True(AudioManager.Instance.audioSourceMusic.mute);
        Assert.Equal("off", w.Find("MusicButton").GetComponent<Image>().sprite.name);
        w.Click("SoundButton");
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        // Turning sound off mutes both effect sources and clears IsSound together.
        Assert.True(AudioManager.Instance.audioSource.mute && AudioManager.Instance.audioSourceSecondary.mute && !AudioManager.Instance.IsSound);
        // Clicking both again returns everything to on: Sound is 1, neither source is muted and
        // the music icon's sprite is named on.
        w.Click("SoundButton");
        w.Click("MusicButton");
        Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
        Assert.False(AudioManager.Instance.audioSource.mute || AudioManager.Instance.audioSourceMusic.mute);
        Assert.Equal("on", w.Find("MusicButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void Settings_and_shop_open_and_close()
    {
        using var w = new World().ToMainScreen();
        w.Click("SettingButton");
        Assert.True(w.Active("SettingMenu") && w.Active("SettingMenuDeActivate"));
        // While settings is open the middle screen holder is hidden; closing settings shows it
        // again.
        Assert.False(w.Active("MiddleUICanvas/ScreenHolder"));
        w.Click("SettingMenuDeActivate");
        Assert.False(w.Active("SettingMenuCanvas/SettingMenu") || w.Active("SettingMenuDeActivate"));
        Assert.True(w.Active("MiddleUICanvas/ScreenHolder"));

        w.Click("ShopButton");
        // The wait lets the move finish, so the shop panel can be compared with BattleTransform,
        // the spot the visible panel takes.
        w.Wait(0.6f);
        Assert.Equal(SwipeManager.UScreen.ShopScreen, SwipeManager.Instance.currentScreen);
        Assert.Equal(ObjectManager.Instance.BattleTransform.position, ObjectManager.Instance.ShopPanel.transform.position);
        // A click on the background closes the shop panel.
        w.Click("MainBGCanvas/Background");
        Assert.False(ObjectManager.Instance.ShopPanel.activeSelf);
    }

    [Fact]
    public void Swipe_buttons_and_the_drag_swipe_move_between_the_panels()
    {
        using var w = new World().ToMainScreen();
        w.Click("SwipeButton/ShopSwipeButton");
        // The first swipe button starts its animation at once: isProcessing is set and the
        // animation is the battle-to-shop one.
        Assert.True(SwipeManager.Instance.isProcessing);
        Assert.Equal(ObjectManager.BattleToShop, SwipeManager.Instance.swipeAnimation.AnimationName);
        // This click lands while the first swipe is still processing and is expected to be
        // ignored: a second later the shop, not the battle screen, is current.
        w.Click("SwipeButton/FBBattleSwipeButton");
        w.Wait(1);
        Assert.Equal(SwipeManager.UScreen.ShopScreen, SwipeManager.Instance.currentScreen);
        // Once the shop is shown, Tempbuttn[0] must sit at tempCheck[0].
        Assert.Equal(ObjectManager.Instance.tempCheck[0].position, ObjectManager.Instance.Tempbuttn[0].position);
        // A click made after the move has finished is honoured and returns to the FB battle panel.
        w.Click("SwipeButton/FBBattleSwipeButton");
        w.Wait(1);
        Assert.Equal(SwipeManager.UScreen.FBBattleScreen, SwipeManager.Instance.currentScreen);
        Assert.Equal(ObjectManager.Instance.BattleTransform.position, ObjectManager.Instance.FBBattlePanel.transform.position);

        var drag = w.Find("SwipeArea").GetComponent<SwipeButtonAnimation>();
        // A positive drag of 20 switches to the shop at once; after a second the holder rests at
        // anchor 2 with processing cleared.
        w.P.Swipe(drag.gameObject, 20);
        Assert.Equal(SwipeButtonAnimation.UScreen.ShopScreen, drag.currentScreen);
        w.Wait(1);
        Assert.Equal(drag.panelAnchorPos[2].position, drag.PanelHolder.position);
        Assert.False(drag.isProcessing);
        // A second positive drag from the shop leaves the screen unchanged, so the shop is the end
        // of the range in that direction.
        w.P.Swipe(drag.gameObject, 20);
        Assert.Equal(SwipeButtonAnimation.UScreen.ShopScreen, drag.currentScreen);
        // Two negative drags, each given a second to finish, must leave the FB battle screen
        // current.
        w.P.Swipe(drag.gameObject, -20);
        w.Wait(1);
        w.P.Swipe(drag.gameObject, -20);
        w.Wait(1);
        Assert.Equal(SwipeButtonAnimation.UScreen.FBBattleScreen, drag.currentScreen);
    }

    [Fact]
    public void Coins_and_trophy_labels_show_the_saved_values()
    {
        using var w = new World();
        // Saved before ToMainScreen so the labels show them on load; Trophy is stored as a string
        // while Coins is an int.
        PlayerPrefs.SetInt("Coins", 250);
        PlayerPrefs.SetString("Trophy", "7");
        w.ToMainScreen();
        Assert.Equal("250", w.Text("TopUICanvas/CoinsButton"));
        Assert.Equal("7", w.Text("TopUICanvas/TrophyButton"));
    }

    [Fact]
    public void Links_open_their_addresses()
    {
        using var w = new World().ToMainScreen();
        w.Click("SettingButton");
        // World.Printed captures the output of the clicks; each link button must log an OpenURL
        // line with its matching UIManager address.
        string printed = World.Printed(() =>
        {
            w.Click("HowToPlayButton");
            w.Click("PrivacyButton");
            w.Click("TermsButton");
        });
        Assert.Contains("OpenURL: " + UIManager.HowToPlayURL, printed);
        Assert.Contains("OpenURL: " + UIManager.PrivacyURL, printed);
        Assert.Contains("OpenURL: " + UIManager.TermOfSettingsURL, printed);
    }

    [Fact]
    public void Buttons_press_and_click_pulse_and_objects_fit_the_screen_ratio()
    {
        // A 960-wide screen is used so the scale factor checked below is not 1.
        using var w = new World(width: 960);
        w.ToMainScreen();
        GameObject button = w.Find("SettingButton");
        // Pointer events go straight to ButtonAnimation with null data. The press shrinks the
        // button to 0.9 and the release returns it to 1, each given 0.2 seconds.
        button.GetComponent<ButtonAnimation>().OnPointerDown(null);
        w.Wait(0.2f);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1), button.transform.localScale);
        button.GetComponent<ButtonAnimation>().OnPointerUp(null);
        w.Wait(0.2f);
        Assert.Equal(Vector3.one, button.transform.localScale);
        // The release also plays ButtonSFX on the main effect source.
        Assert.Same(AudioManager.Instance.ButtonSFX, AudioManager.Instance.audioSource.clip);

        Transform battle = w.Find("BattleButton").transform;
        float largest = 0, smallest = 2;
        // Over 80 frames the battle button's x scale is sampled; its pulse must reach 1.1 and fall
        // back to 1 within that span, to three places.
        for (int i = 0; i < 80; i++)
        {
            w.P.Frame();
            largest = Mathf.Max(largest, battle.localScale.x);
            smallest = Mathf.Min(smallest, battle.localScale.x);
        }
        Assert.Equal(1.1f, largest, 3);
        Assert.Equal(1f, smallest, 3);

        // (960 / 854) / (480 / 854) reduces to 960 / 480 = 2, so scaled objects must be twice as
        // wide as at the base width.
        float factor = (960f / 854f) / (480f / 854f);
        Assert.Equal(factor, w.Find("MainBGCanvas/Background").transform.localScale.x, 3);
        Assert.Equal(factor, w.Find("TopUICanvas/TopBar").transform.localScale.x, 3);
        // TopBar and SwipeButton are placed at y 4 and -4 in world units.
        Assert.Equal(4, w.Find("TopUICanvas/TopBar").transform.position.y, 3);
        Assert.Equal(-4, w.Find("SwipeButton").transform.position.y, 3);
        // ScaleAsPerScreen scales only x by the factor, leaving y and z at 1; PositionAsPerScreen
        // gives the FB battle swipe button an x of -factor, here -2.
        Assert.Equal(new Vector3(factor, 1, 1), w.Find("SwipeButton").transform.ScaleAsPerScreen());
        Assert.Equal(-factor, w.Find("SwipeButton/FBBattleSwipeButton").transform.PositionAsPerScreen().x, 3);
        // GamePlayArea is loaded by command so its board background can be checked against the
        // same factor.
        w.P.Execute("scene GamePlayArea");
        w.Wait(0.1f);
        Assert.Equal(factor, w.Find("BoardBackGround").transform.localScale.x, 3);
    }
}
