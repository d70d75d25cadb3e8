/*
 * Plays whole matches between the game and a Peer that acts as the opponent over the relay,
 * checking board cells, turns, sounds, coins and screens on the game's side. AsHost and AsGuest
 * bring the game to a dealt hand of twelve cards in either role. Hand adds a card to that hand,
 * Play drags it onto a board cell, and Event waits until the peer has received the nth event with
 * a given code. Moves travel as raised events whose content is underscore-separated numbers, such
 * as row_column_card for code 0. ServerUser and Register talk to the HTTP backend directly.
 */
using System.Linq;
using System.Text.Json.Nodes;
using EngineStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameplayTests
{
    /// <summary>The game makes a room and the peer joins it: the game is the host and moves first.</summary>
    static World AsHost(Peer peer)
    {
        var w = new World().ToMainScreen();
        w.Click("BattleButton");
        w.Until(() => PhotonNetwork.inRoom);
        // The peer joins the room the game just opened and becomes the second player.
        peer.Send("joinRandom");
        // Twelve cards in the choice holder means dealing has finished.
        w.Until(() => TurnManager.Instance != null && ObjectManagerGPS.Instance.choiceCardHolder.transform.childCount == 12);
        // The game is waited on until every card's collider is enabled, because as host it plays
        // first.
        w.Until(() => Cards().All(c => c.GetComponent<BoxCollider2D>().enabled));
        return w;
    }

    /// <summary>The peer makes a room and the game joins it as the guest.</summary>
    static World AsGuest(Peer peer)
    {
        var w = new World().ToMainScreen();
        // A null room lets the relay choose the name. The peer must be inside its room before
        // Battle is pressed, so the game joins it instead of opening its own.
        peer.Send("create", new JsonObject { ["room"] = null, ["maxPlayers"] = 2, ["isOpen"] = true, ["isVisible"] = true });
        w.Until(() => peer.Got("joined") != null);
        w.Click("BattleButton");
        w.Until(() => TurnManager.Instance != null && ObjectManagerGPS.Instance.choiceCardHolder.transform.childCount == 12);
        return w;
    }

    /// <summary>
    /// Returns every card currently in the hand, including cards added by Hand.
    /// </summary>
    static GameObject[] Cards() => ObjectManagerGPS.Instance.choiceCardHolder.GetComponentsInChildren<CardProperties>().Select(c => c.gameObject).ToArray();
    /// <summary>
    /// boardCell is indexed by row first, then column.
    /// </summary>
    static CellProperties Cell(int r, int c) => ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>();

    /// <summary>A card of the given prefab index in the hand, playable when it is the game's turn.</summary>
    static GameObject Hand(int index)
    {
        ObjectManagerGPS gps = ObjectManagerGPS.Instance;
        // The copy sits at the first hand slot and is parented to the hand, so Cards includes it.
        GameObject card = Object.Instantiate(gps.cards[index], gps.choiceCell[0][0].position, gps.cards[index].transform.rotation);
        card.transform.SetParent(gps.choiceCardHolder.transform);
        // The card copies the enabled state of the first collider in the hand. It is already
        // parented at this point, so in an otherwise empty hand it copies its own prefab state.
        card.GetComponent<BoxCollider2D>().enabled = gps.choiceCardHolder.GetComponentsInChildren<BoxCollider2D>().First().enabled;
        return card;
    }

    /// <summary>
    /// The drag goes through the same input path as a player's move. A refused drop leaves the card
    /// where it started.
    /// </summary>
    static void Play(World w, GameObject card, int r, int c) => w.P.Drag(card, ObjectManagerGPS.Instance.boardCell[r][c].gameObject);

    /// <summary>
    /// nth counts from zero among events with that code, so nth 1 waits for the second such event.
    /// </summary>
    static JsonObject Event(World w, Peer peer, int code, int nth = 0)
    {
        w.Until(() => peer.All("event").Count(m => (int)m["code"] == code) > nth);
        return peer.All("event").Where(m => (int)m["code"] == code).ElementAt(nth);
    }

    [Fact]
    public void Battle_makes_a_room_as_host_and_loads_the_game_when_a_second_player_joins()
    {
        using var peer = new Peer();
        using var w = new World().ToMainScreen();
        w.Click("BattleButton");
        Assert.True(w.Active("CancelButton") && !w.Active("TopUICanvas"));
        w.Until(() => PhotonNetwork.inRoom);
        // While alone in the room the loading bar stays at 90%.
        Assert.Equal("90%", w.Text("LoadingBar/Percentage"));
        Assert.True(NetworkManager.Instance.IsHostPlayer);
        peer.Send("joinRandom");
        w.Until(() => Host.ActiveScene == "GamePlayArea");
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);
    }

    [Fact]
    public void Battle_joins_a_waiting_room_as_guest_and_under_100_coins_swipes_to_the_shop()
    {
        using var peer = new Peer();
        using (var w = AsGuest(peer))
        {
            Assert.True(NetworkManager.Instance.IsGuestPlayer);
            // With two players in, the room is closed to others.
            Assert.False(PhotonNetwork.room.IsOpen);
            // The guest sees the board turned 180 degrees and raised to y 5.4. All its cards are
            // disabled because the host moves first.
            Assert.Equal(180, ObjectManagerGPS.Instance.Board.transform.eulerAngles.z, 3);
            Assert.Equal(5.4f, ObjectManagerGPS.Instance.Board.transform.position.y, 3);
            Assert.All(Cards(), c => Assert.False(c.GetComponent<BoxCollider2D>().enabled));
        }
        using var poor = new World();
        // Coins are set before ToMainScreen so the menu starts with 99.
        PlayerPrefs.SetInt("Coins", 99);
        poor.ToMainScreen();
        poor.Click("BattleButton");
        // 99 is under 100, so Battle swipes to the shop and no room is joined.
        poor.Wait(1);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(SwipeManager.UScreen.ShopScreen, SwipeManager.Instance.currentScreen);
    }

    [Fact]
    public void Cancel_while_waiting_leaves_the_room_and_brings_the_menu_back()
    {
        using var w = new World().ToMainScreen();
        w.Click("BattleButton");
        w.Until(() => PhotonNetwork.inRoom);
        w.Click("CancelButton");
        w.Until(() => !PhotonNetwork.inRoom && PhotonNetwork.insideLobby);
        Assert.True(w.Active("TopUICanvas") && w.Active("MiddleUICanvas") && w.Active("SwipeButton"));
        Assert.False(w.Active("CancelButton") || ObjectManager.Instance.LoadingBar.activeSelf);
        // Cancelling resets both the percentage text and the fill of the loading bar to zero.
        Assert.Equal("0%", w.Text("LoadingBar/Percentage"));
        Assert.Equal(0, w.Find("LoadingBar/Fill").GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void Matchmaking_screen_shows_both_names()
    {
        using var peer = new Peer("Bob");
        // The Matchmaking scene is opened directly, without the main screen.
        using var w = new World(scene: "Matchmaking");
        w.Wait(0.1f);
        // Alice is typed into the input field through the player's command before connecting.
        w.P.Execute("type InputField Alice");
        w.Click("ConnectButton");
        w.Until(() => PhotonNetwork.inRoom);
        w.Wait(0.1f);
        Assert.Equal("waiting for opponent", w.Text("Canvas/OpponentPlayer"));
        Assert.Equal("Alice", w.Text("Canvas/LocalPlayer"));
        peer.Send("joinRandom");
        w.Until(() => w.Text("Canvas/OpponentPlayer") == "Bob");
        Assert.Equal("Lets start the game", w.Text("Canvas/ConnectionState"));
    }

    [Fact]
    public void Setup_deals_twelve_cards_the_host_moves_first_and_the_game_music_starts()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        Assert.Equal(true, PhotonNetwork.room.CustomProperties[TurnManager.GameStarted]);
        Assert.Equal(false, PhotonNetwork.room.CustomProperties[TurnManager.GameEnded]);
        Assert.Equal(0, TurnManager.Instance.Turn);
        Assert.True(ObjectManagerGPS.Instance.turnPopUp.activeSelf);
        Assert.Same(AudioManager.Instance.yourTurnSFX, AudioManager.Instance.audioSourceSecondary.clip);
        Assert.Equal(0, ObjectManagerGPS.Instance.Board.transform.eulerAngles.z, 3);
        // After 2.1 seconds the game music has replaced the turn sound on the music source.
        w.Wait(2.1f);
        Assert.Same(AudioManager.Instance.gamePlayMusic, AudioManager.Instance.audioSourceMusic.clip);
        Assert.True(AudioManager.Instance.audioSourceMusic.isPlaying);
        Assert.Equal("2", w.Text("TurnDurationText"));
    }

    [Fact]
    public void A_normal_card_is_placed_seen_in_the_same_cell_replaced_and_the_turn_passes()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        GameObject card = Hand(1);
        Play(w, card, 1, 2);
        // Content is row_column_card, so prefab 1 placed at row 1, column 2 is sent as 1_2_1.
        Assert.Equal("1_2_1", (string)Event(w, peer, 0)["content"]);
        Assert.True(Cell(1, 2).isOccupied);
        Assert.Same(card.transform, Cell(1, 2).cur_Card);
        Assert.Same(AudioManager.Instance.rabitSFX, AudioManager.Instance.audioSource.clip);
        // Turn counts placed moves from 0: one move makes it 1 and the peer's reply makes it 2.
        Assert.Equal(1, TurnManager.Instance.Turn);
        w.Wait(0.3f);
        // After the short wait the hand holds 13 cards again, the 12 dealt plus the one added by
        // Hand.
        Assert.Equal(13, Cards().Length);
        Assert.All(Cards(), c => Assert.False(c.GetComponent<BoxCollider2D>().enabled));

        // 0_3_2 puts card 2 at row 0, column 3. It arrives as a remote shark, snaps to the cell's
        // position and hands the turn back.
        peer.Raise(0, "0_3_2");
        w.Until(() => Cell(0, 3).isOccupied);
        Assert.Equal(CardName.shark, Cell(0, 3).cur_Card.GetComponent<CardProperties>().cardName);
        Assert.Equal(CardOwner.remote, Cell(0, 3).cur_Card.GetComponent<CardProperties>().cardOwner);
        Assert.Same(AudioManager.Instance.sharkSFX, AudioManager.Instance.audioSource.clip);
        Assert.Same(AudioManager.Instance.yourTurnSFX, AudioManager.Instance.audioSourceSecondary.clip);
        Assert.Equal(ObjectManagerGPS.Instance.boardCell[0][3].position, Cell(0, 3).cur_Card.position);
        Assert.Equal(2, TurnManager.Instance.Turn);
        Assert.All(Cards(), c => Assert.True(c.GetComponent<BoxCollider2D>().enabled));
    }

    static JsonNode ServerUser(string device)
    {
        using var http = new System.Net.Http.HttpClient();
        // The call blocks on Result. It returns null when no stored user has that UniqueId.
        string users = http.GetStringAsync("http://127.0.0.1:" + World.HttpPort + "/api/users").Result;
        return JsonNode.Parse(users).AsArray().FirstOrDefault(u => (string)u["UniqueId"] == device);
    }

    static void Register(World w)
    {
        using var http = new System.Net.Http.HttpClient();
        // Only UniqueId is sent, which is enough for ServerUser to find the record later.
        var body = new System.Net.Http.StringContent("{\"UniqueId\":\"" + w.S.device + "\"}");
        http.PostAsync("http://127.0.0.1:" + World.HttpPort + "/api/checkuser", body).Wait();
    }

    [Fact]
    public void Three_in_a_row_wins_for_the_placer_and_loses_for_the_other()
    {
        using (var peer = new Peer())
        using (var w = AsHost(peer))
        {
            // Registering the device lets the server's coin total be checked after the win.
            Register(w);
            // The game's chickens go to row 3, columns 0 to 2. The peer's two moves use different
            // cards on row 0, so they never form a line.
            Play(w, Hand(0), 3, 0);
            peer.Raise(0, "0_0_0");
            w.Until(() => Cell(0, 0).isOccupied);
            Play(w, Hand(0), 3, 1);
            peer.Raise(0, "0_1_1");
            w.Until(() => Cell(0, 1).isOccupied);
            Play(w, Hand(0), 3, 2);
            // The third chicken completes the line, and the room is marked as ended at once.
            Assert.Equal(true, PhotonNetwork.room.CustomProperties[TurnManager.GameEnded]);
            Assert.False(TurnManager.Instance.gameIsRunning);
            Assert.Equal(3, ObjectManagerGPS.Instance.cardHolder.GetComponentsInChildren<Transform>().Count(t => t.name == "PlayerWin_chicken(Clone)"));
            w.Wait(2.1f);
            Assert.Equal(600, GPGDemo.Instance.coinsValue);
            Assert.Equal(600, PlayerPrefs.GetInt("Coins"));
            Assert.Equal("1", PlayerPrefs.GetString("Trophy"));
            Assert.NotNull(w.P.Find("WinAnimation(Clone)"));
            Assert.False(ObjectManagerGPS.Instance.boardBackGround.activeSelf);
            w.Wait(0.1f);
            // The leaderboard report prints the device id with a score of 1.
            Assert.Contains("YOUR_LEADERBOARD_ID: " + w.S.device + " 1", World.Printed(Social.ShowLeaderboardUI));
            Assert.Equal(600, (int)ServerUser(w.S.device)["Coins"]);
            Assert.False(w.Active("GoBackToMenuButton"));
            // The menu and rematch buttons appear only after the longer wait, together with an
            // advertisement.
            w.Wait(7);
            Assert.True(w.Active("GoBackToMenuButton") && w.Active("RematchButton"));
            Assert.True(UnityEngine.Advertisements.Advertisement.isShowing);
            // Coins still read 600 after the advertisement.
            w.Wait(3.5f);
            Assert.Equal(600, GPGDemo.Instance.coinsValue);
        }
        using (var peer2 = new Peer())
        using (var w = AsHost(peer2))
        {
            // The third character of each move is the peer's column on row 1. The same digit is
            // used as the game's column on row 3 and as its card index, so the game's cards all
            // differ while the peer lays three card-3 skeletons.
            foreach (string move in new[] { "1_0_3", "1_1_3", "1_2_3" })
            {
                Play(w, Hand(move[2] - '0'), 3, move[2] - '0');
                peer2.Raise(0, move);
                w.Until(() => Cell(1, move[2] - '0').isOccupied);
            }
            Assert.Equal(3, ObjectManagerGPS.Instance.cardHolder.GetComponentsInChildren<Transform>().Count(t => t.name == "OpponentWin_skeleton(Clone)"));
            w.Wait(2.1f);
            Assert.Equal(400, GPGDemo.Instance.coinsValue);
            Assert.NotNull(w.P.Find("LoseAnimation(Clone)"));
        }
    }

    [Fact]
    public void A_bomb_blocks_the_cell_on_both_boards_until_two_turns_later()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        // The peer fills 2,2 first, so the bomb has a card to hit.
        peer.Raise(0, "2_2_0");
        w.Until(() => Cell(2, 2).isOccupied);
        Play(w, Hand(ObjectManagerGPS.Instance.bombIndex), 2, 2);
        // A bomb event carries only row_column.
        Assert.Equal("2_2", (string)Event(w, peer, 1)["content"]);
        Assert.True(Cell(2, 2).isBombAffected && Cell(2, 2).isOccupied);
        // The card under the bomb is removed, but the cell stays occupied and marked.
        Assert.Null(Cell(2, 2).cur_Card);
        w.Wait(0.4f);
        Assert.Same(AudioManager.Instance.bombSFX, AudioManager.Instance.audioSource.clip);
        Assert.Single(ObjectManagerGPS.Instance.bombAnimHolder);

        // The bomb holds through the peer's move and the game's move. It clears after the peer's
        // next move, when the game sends code 6 with content 0.
        peer.Raise(0, "0_0_1");
        w.Until(() => Cell(0, 0).isOccupied);
        Play(w, Hand(0), 3, 3);
        Assert.True(Cell(2, 2).isBombAffected);
        peer.Raise(0, "0_1_1");
        w.Until(() => !Cell(2, 2).isBombAffected);
        Assert.False(Cell(2, 2).isOccupied);
        Assert.Equal("0", (string)Event(w, peer, 6)["content"]);
        Assert.Empty(ObjectManagerGPS.Instance.bombAnimHolder);

        // In the other direction, code 1 from the peer marks 1,1 and code 6 clears it again.
        peer.Raise(1, "1_1");
        w.Until(() => Cell(1, 1).isBombAffected);
        peer.Raise(6, "0");
        w.Until(() => !Cell(1, 1).isBombAffected);
    }

    [Fact]
    public void A_box_reveals_the_same_card_on_both_boards()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        Play(w, Hand(ObjectManagerGPS.Instance.boxIndex), 1, 1);
        // Box content is row_column_card. The card index is chosen by the game and is the one
        // revealed locally.
        string[] sent = ((string)Event(w, peer, 2)["content"]).Split('_');
        Assert.Equal(new[] { "1", "1" }, sent.Take(2));
        // After the two second reveal the cell holds that card as the game's own.
        w.Wait(2);
        CardProperties revealed = Cell(1, 1).cur_Card.GetComponent<CardProperties>();
        Assert.Equal((CardName)int.Parse(sent[2]), revealed.cardName);
        Assert.Equal(CardOwner.local, revealed.cardOwner);

        // From the peer, 2_3_3 reveals card 3, a skeleton owned by the remote side.
        peer.Raise(2, "2_3_3");
        w.Until(() => Cell(2, 3).isOccupied);
        Assert.Equal(CardName.skeleton, Cell(2, 3).cur_Card.GetComponent<CardProperties>().cardName);
        Assert.Equal(CardOwner.remote, Cell(2, 3).cur_Card.GetComponent<CardProperties>().cardOwner);
    }

    [Fact]
    public void A_hole_stays_on_both_boards_and_removes_the_card_under_it()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        peer.Raise(0, "0_2_2");
        w.Until(() => Cell(0, 2).isOccupied);
        Transform under = Cell(0, 2).cur_Card;
        Play(w, Hand(ObjectManagerGPS.Instance.holeIndex), 0, 2);
        Assert.Equal("0_2", (string)Event(w, peer, 3)["content"]);
        w.Wait(0.6f);
        // Unity's overloaded == makes a destroyed Transform compare equal to null, which
        // Assert.Null would not detect.
        Assert.True(under == null);
        Assert.True(Cell(0, 2).isHole && Cell(0, 2).isOccupied);
        Assert.Same(AudioManager.Instance.holeSFX, AudioManager.Instance.audioSource.clip);

        // Turn 3 counts the peer's card, the game's hole and the peer's hole, so holes count as
        // moves.
        peer.Raise(3, "3_3");
        w.Until(() => Cell(3, 3).isHole);
        Assert.Equal(3, TurnManager.Instance.Turn);
    }

    [Fact]
    public void Thunder_strikes_the_same_three_cells_on_both_boards()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        // A hole at 0,0 is placed first so the test can check the struck cells leave it out.
        peer.Raise(3, "0_0");
        w.Until(() => Cell(0, 0).isHole);
        Play(w, Hand(ObjectManagerGPS.Instance.thunderIndex), 1, 1);
        // Content lists three row_column pairs back to back, r1_c1_r2_c2_r3_c3, which are read as
        // pairs of tuples.
        string[] cells = ((string)Event(w, peer, 4)["content"]).Split('_');
        var struck = Enumerable.Range(0, 3).Select(i => (int.Parse(cells[2 * i]), int.Parse(cells[2 * i + 1]))).ToList();
        Assert.Equal(3, struck.Distinct().Count());
        Assert.DoesNotContain((0, 0), struck);
        Assert.Same(AudioManager.Instance.thunderSFX, AudioManager.Instance.audioSource.clip);
        w.Wait(2.1f);

        foreach (var (r, c) in new[] { (2, 0), (2, 1), (2, 2) })
        {
            // The peer fills row 2, columns 0 to 2, each with the card whose index equals its
            // column.
            peer.Raise(0, r + "_" + c + "_" + c);
            w.Until(() => Cell(r, c).isOccupied);
        }
        // The peer's thunder names 2,0, 2,1 and 0,0, with a trailing underscore. Those two cards
        // go, 2,2 keeps its card and the hole at 0,0 stays.
        peer.Raise(4, "2_0_2_1_0_0_");
        w.Until(() => !Cell(2, 0).isOccupied && !Cell(2, 1).isOccupied);
        w.Wait(1.1f);
        Assert.True(Cell(2, 2).isOccupied && Cell(0, 0).isHole);
    }

    [Fact]
    public void A_full_board_with_no_special_card_left_is_a_draw_on_both()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        // DestroyImmediate empties the hand at once instead of at the end of the frame, so only
        // the card added next is left.
        foreach (GameObject card in Cards()) Host.DestroyImmediate(card);
        GameObject last = Hand(0);
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
                if (r != 3 || c != 3) peer.Raise(0, r + "_" + c + "_" + (r + 2 * c) % 4);
        // Fifteen peer moves make Turn 15 with the game still running.
        w.Until(() => TurnManager.Instance.Turn == 15);
        Assert.True(TurnManager.Instance.gameIsRunning);
        // The last card copied its own disabled state in the empty hand, so it is enabled here to
        // make it playable.
        last.GetComponent<BoxCollider2D>().enabled = true;
        Play(w, last, 3, 3);
        // Code 7 carries the draw result to the peer.
        Assert.Equal("Game Draw", (string)Event(w, peer, 7)["content"]);
        Assert.False(TurnManager.Instance.gameIsRunning);
        Assert.NotNull(w.P.Find("DrawAnimation(Clone)"));
        Assert.Same(AudioManager.Instance.draw, AudioManager.Instance.audioSource.clip);
        w.Wait(3.6f);
        Assert.True(w.Active("GoBackToMenuButton") && w.Active("RematchButton"));
    }

    [Fact]
    public void A_draw_asked_for_is_accepted_or_declined_by_the_other_player()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        w.Click("DrawButton");
        Assert.True(w.Active("DrawConfirmPanel"));
        Assert.False(w.Active("DrawButton"));
        w.Click("DrawConfirmPanel/YesButton");
        // Code 9 is the draw request. The peer answers with 11 to decline and, later, 10 to
        // accept.
        Event(w, peer, 9);
        peer.Raise(11, "request declined");
        w.Until(() => w.P.Find("RequestDeclined(Clone)") != null);
        Assert.True(w.Active("DrawButton"));

        peer.Raise(9, "Draw Requested");
        w.Until(() => w.Active("DrawRequestPanel"));
        Assert.False(w.Active("DrawButton"));
        w.Click("DrawRequestPanel/NoButton");
        Event(w, peer, 11);
        w.Wait(0.4f);
        Assert.False(w.Find("DrawRequestPanel").activeSelf);

        w.Click("DrawButton");
        w.Click("DrawConfirmPanel/YesButton");
        peer.Raise(10, "request accepted");
        w.Until(() => w.P.Find("DrawAnimation(Clone)") != null);
        Assert.False(TurnManager.Instance.gameIsRunning);
        Assert.False(TurnManager.Instance.showTurnDuration);
        // An accepted draw also writes ShowTurnDuration into the room properties, which the peer
        // receives.
        w.Until(() => peer.Got("roomProps", m => m["props"]?[TurnManager.ShowTurnDuration] != null) != null);
    }

    [Fact]
    public void Emoticons_show_on_both_and_lock_the_buttons_for_the_cooldown()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        w.Click("Emoticons/Emo_Happy");
        Assert.Equal("Emo_Happy", (string)Event(w, peer, 5)["content"]);
        Assert.NotNull(w.P.Find("HappyEmoji(Clone)"));
        Assert.All(ObjectManagerGPS.Instance.emoticonButtons, b => Assert.False(b.interactable));
        // The emoticon buttons unlock after about three seconds, and the emoji is gone by then.
        w.Wait(3.1f);
        Assert.All(ObjectManagerGPS.Instance.emoticonButtons, b => Assert.True(b.interactable));
        Assert.Null(w.P.Find("HappyEmoji(Clone)"));

        peer.Raise(5, "Emo_Angry");
        w.Until(() => w.P.Find("AngryEmoji(Clone)") != null);
        Assert.Same(AudioManager.Instance.AngryEmotiConSFX, AudioManager.Instance.audioSourceSecondary.clip);
        // An emoticon received from the peer locks the buttons as well.
        Assert.False(ObjectManagerGPS.Instance.emoticonButtons[0].interactable);
    }

    [Fact]
    public void Rematch_is_asked_for_and_declined_or_accepted()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        // Code 10 from the peer ends the match, which shows the rematch button.
        peer.Raise(10, "request accepted");
        w.Until(() => w.Active("RematchButton"));
        w.Click("RematchButton");
        Event(w, peer, 8);
        Assert.False(w.Active("RematchButton"));

        peer.Raise(8, "Rematch invitation");
        w.Until(() => w.Active("RematchPanel"));
        w.Click("RematchPanel/NoButton");
        w.Wait(0.4f);
        Assert.False(w.Find("RematchPanel").activeSelf);

        peer.Raise(8, "Rematch invitation");
        w.Until(() => w.Active("RematchPanel"));
        // The old TurnManager is held so the wait can see the reload destroy it. Unity's ==
        // reports destroyed objects as null.
        TurnManager before = TurnManager.Instance;
        w.Click("RematchPanel/YesButton");
        Event(w, peer, 12);
        w.Until(() => before == null && TurnManager.Instance != null && Cards().Length == 12);
        w.Until(() => Cards().All(c => c.GetComponent<BoxCollider2D>().enabled));
        Assert.Equal(false, PhotonNetwork.room.CustomProperties[TurnManager.GameEnded]);

        TurnManager second = TurnManager.Instance;
        // A code 12 from the peer reloads the scene a second time.
        peer.Raise(12, "reload scene for rematch");
        w.Until(() => second == null && TurnManager.Instance != null);
    }

    [Fact]
    public void Back_to_the_menu_leaves_the_room_and_starts_the_menu_managers_again()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        NetworkManager network = NetworkManager.Instance;
        peer.Raise(10, "request accepted");
        w.Until(() => w.Active("GoBackToMenuButton"));
        w.Click("GoBackToMenuButton");
        // The menu button destroys the NetworkManager at once, before the scene changes.
        Assert.True(network == null);
        w.Until(() => Host.ActiveScene == "MainScreen" && NetworkManager.Instance != null);
        w.Until(() => peer.Got("playerLeft") != null);
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(NetworkManager.Instance.IsHostPlayer);
        w.Until(() => PhotonNetwork.insideLobby);
        w.Click("BattleButton");
        w.Until(() => PhotonNetwork.inRoom);
    }

    [Fact]
    public void The_opponent_leaving_before_during_and_after_the_game()
    {
        using (var peer = new Peer())
        using (var w = AsGuest(peer))
        {
            // The opponent leaving during setup sends the guest back to the main screen.
            peer.Dispose();
            w.Until(() => Host.ActiveScene == "MainScreen");
        }
        using (var w = new World().ToMainScreen())
        {
            w.Click("BattleButton");
            w.Until(() => PhotonNetwork.inRoom);
            using (var quitter = new Peer())
            {
                quitter.Send("joinRandom");
                System.Threading.SpinWait.SpinUntil(() => quitter.Got("joined") != null, 5000);
            }
            // The guest is gone before the host's next frame, so it leaves while the host loads the game.
            System.Threading.Thread.Sleep(200);
            // The game starts loading the game scene before it notices that the guest has gone.
            w.Until(() => ObjectManagerGPS.Instance != null);
            w.Until(() => Host.ActiveScene == "MainScreen" && PhotonNetwork.insideLobby);
            // After returning, the game is neither host nor guest, so the next Battle starts from
            // a clean role.
            Assert.False(NetworkManager.Instance.IsHostPlayer || NetworkManager.Instance.IsGuestPlayer);
            using var third = new Peer();
            w.Click("BattleButton");
            w.Until(() => PhotonNetwork.inRoom);
            third.Send("joinRandom");
            w.Until(() => TurnManager.Instance != null && TurnManager.Instance.gameIsRunning);
            Assert.True(NetworkManager.Instance.IsHostPlayer && !NetworkManager.Instance.IsGuestPlayer);
            Assert.Equal(0, ObjectManagerGPS.Instance.Board.transform.eulerAngles.z, 3);
            Assert.Empty(Host.Exceptions);
        }
        using (var peer = new Peer())
        using (var w = AsHost(peer))
        {
            // A separate UniqueId is registered for the leaver. The peer announces it with 300
            // coins in its player properties.
            string leaver = "leaver-" + w.S.device;
            World.Http("api/checkuser", "{\"UniqueId\":\"" + leaver + "\"}");
            peer.Send("setPlayerProps", new JsonObject { ["props"] = new JsonObject { ["UniqueId"] = leaver, ["Coins"] = 300 } });
            peer.Raise(0, "0_0_0");
            w.Until(() => Cell(0, 0).isOccupied);
            peer.Dispose();
            w.Until(() => PhotonNetwork.room.PlayerCount == 1);
            w.Wait(2.1f);
            // Winning because the opponent left pays the same 600 coins and trophy as a normal
            // win.
            Assert.Equal(600, GPGDemo.Instance.coinsValue);
            Assert.Equal("1", PlayerPrefs.GetString("Trophy"));
            Assert.NotNull(w.P.Find("WinAnimation(Clone)"));
            w.Wait(0.1f);
            // The leaver's stored coins drop from the 300 it announced to 200.
            Assert.Equal(200, (int)ServerUser(leaver)["Coins"]);
            w.Wait(7);
            Assert.True(w.Active("GoBackToMenuButton"));
        }
        using (var peer = new Peer())
        using (var w = AsHost(peer))
        {
            peer.Raise(10, "request accepted");
            w.Until(() => w.Active("RematchButton"));
            peer.Dispose();
            // Leaving after the game shows the rematch status note and hides the rematch button.
            w.Until(() => w.Active("RematchStatusNoti"));
            Assert.False(w.Active("RematchButton"));
        }
    }

    [Fact]
    public void A_relay_disconnect_in_the_game_says_so()
    {
        // This test runs its own server on free ports, so it can stop that relay without affecting
        // the shared one.
        int relay = World.FreePort();
        var server = new StandInServer(World.FreePort(), relay, System.AppContext.BaseDirectory);
        using var peer = new Peer(port: relay);
        using var w = new World(relayPort: relay).ToMainScreen();
        w.Click("BattleButton");
        w.Until(() => PhotonNetwork.inRoom);
        peer.Send("joinRandom");
        w.Until(() => TurnManager.Instance != null);
        // Stopping the server in mid-game brings up the internet failure canvas with retry and
        // quit buttons.
        server.Stop();
        w.Until(() => Check_Network.Instance.instanceCanvas != null);
        Assert.Equal("Disconnected from Server!!", w.Text("InternetFailureHandler(Clone)/Panel/WarningText"));
        Assert.True(w.Active("Panel/RetryButton") && w.Active("Panel/QuitButton"));
    }

    [Fact]
    public void Lines_count_one_owner_and_one_animal_and_bad_moves_are_refused()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        // 9_9_1 lies off the 4 by 4 board and 1_1 has no card part. Both are ignored, so only
        // 0_0_0 counts as a turn.
        peer.Raise(0, "9_9_1");
        peer.Raise(0, "1_1");
        peer.Raise(0, "0_0_0");
        w.Until(() => Cell(0, 0).isOccupied);
        Assert.Equal(1, TurnManager.Instance.Turn);
        Assert.Single(ObjectManagerGPS.Instance.cardHolder.GetComponentsInChildren<CardProperties>());

        GameObject card = Hand(0);
        Vector3 origin = card.transform.position;
        // Dropping on the occupied 0,0 snaps the card back and leaves it playable.
        Play(w, card, 0, 0);
        Assert.Equal(origin, card.transform.position);
        Assert.True(card.GetComponent<BoxCollider2D>().enabled);
        Play(w, card, 1, 1);
        peer.Raise(0, "2_2_1");
        w.Until(() => Cell(2, 2).isOccupied);
        Assert.True(TurnManager.Instance.gameIsRunning);
        // The diagonal 0,0, 1,1, 2,2 holds the peer's card 0, the game's card 0 and the peer's
        // card 1, so it is no line.
        Assert.Empty(ResultManager.Instance.matchedPositions);

        peer.Raise(0, "2_0_0");
        w.Until(() => Cell(2, 0).isOccupied);
        Play(w, Hand(2), 3, 3);
        peer.Raise(0, "1_0_0");
        w.Until(() => !TurnManager.Instance.gameIsRunning);
        // 1_0_0 gives the peer card 0 at rows 0 to 2 of column 0, which is exactly three matched
        // cells. The game's shark at 3,3 and its chicken at 1,1 do not count.
        Assert.Equal(3, ResultManager.Instance.matchedPositions.Count);
        Assert.Contains(ObjectManagerGPS.Instance.boardCell[0][0], ResultManager.Instance.matchedPositions);
        Assert.Contains(ObjectManagerGPS.Instance.boardCell[2][0], ResultManager.Instance.matchedPositions);
    }

    [Fact]
    public void A_full_board_is_no_draw_while_a_special_card_is_in_hand()
    {
        using var peer = new Peer();
        using var w = AsHost(peer);
        foreach (GameObject card in Cards()) Host.DestroyImmediate(card);
        // A bomb is kept in the hand, so the full board must not count as a draw.
        Hand(ObjectManagerGPS.Instance.bombIndex);
        GameObject last = Hand(0);
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
                if (r != 3 || c != 3) peer.Raise(0, r + "_" + c + "_" + (r + 2 * c) % 4);
        w.Until(() => TurnManager.Instance.Turn == 15);
        Play(w, last, 3, 3);
        w.Wait(0.5f);
        Assert.True(TurnManager.Instance.gameIsRunning);
        // No code 7 event reaches the peer and no draw animation appears.
        Assert.DoesNotContain(peer.All("event"), m => (int)m["code"] == 7);
        Assert.Null(w.P.Find("DrawAnimation(Clone)"));
    }
}
