/*
 * Drives the Ba Cây and Liêng tables end to end against the running server. Enter logs tester1
 * into the game's zone on the shared ConnectionManager connection, joins a random table with
 * USER_JOIN_ROOM and loads the table's scene. Tests then press ButtonManager handlers through
 * Game.Do and play the server's side with Push. Outgoing requests are checked in the server's log:
 * the constructor points it at a synchronized writer, and Sent finds tester1's latest request for
 * a command there. Deal adds a fixed three-card hand, SitOther seats a second client, admin1, and
 * Dispose detaches the log and disconnects both clients.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Casino.Utility;
using Host;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BaCay = Casino.BaCay;
using Lieng = Casino.Lieng;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    /// <summary>
    /// Tests in the "game" collection, here and in CardTablesTests, run one after another rather
    /// than in parallel. They share Shell.Server, its log and the static ConnectionManager
    /// connection.
    /// </summary>
    [Collection("game")]
    public class BaCayLiengTests : IDisposable
    {
        /// <summary>
        /// The zone names also act as switches: Enter, Hand and the theories compare against
        /// BaCayZone, so any other value is treated as Liêng.
        /// </summary>
        const string BaCayZone = "Casino_BaCay", LiengZone = "Casino_Lieng";
        /// <summary>
        /// Raw text of everything the server logs during one test; it is only read through Lines.
        /// </summary>
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Server writes go through this synchronized wrapper, and Lines takes its lock on the same
        /// object before reading log.
        /// </summary>
        readonly TextWriter sent;
        /// <summary>
        /// admin1's client, set only by SitOther; it stays null in tests that never seat admin1,
        /// hence the null check in Dispose.
        /// </summary>
        SmartFox other;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with an empty log
        /// attached to the server.
        /// </summary>
        public BaCayLiengTests()
        {
            sent = TextWriter.Synchronized(log);
            Shell.Server.Log = sent;
        }

        /// <summary>
        /// Detaches the log before disconnecting, so the server stops writing into this test's
        /// buffer; both disconnects tolerate a client that was never created.
        /// </summary>
        public void Dispose()
        {
            Shell.Server.Log = null;
            other?.Disconnect();
            ConnectionManager.Connection?.Disconnect();
        }

        // tester1 logs in, joins a table of the game's zone through the server and opens the table's scene.
        static void Enter(string zone)
        {
            // After Game.Login the shared connection is reused for the zone login below rather
            // than a new one being opened.
            Game.Login();
            SmartFox sfs = ConnectionManager.Connection;
            // Listeners attached earlier to the shared connection are dropped before the zone
            // switch.
            sfs.RemoveAllEventListeners();
            sfs.Send(new LoginRequest("tester1", "", zone));
            // Game.Until blocks until the server confirms the zone; the label names what was
            // awaited.
            Game.Until(() => sfs.CurrentZone == zone, zone);
            sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", Join()));
            // Any room is not enough: the scene loads only once the joined room is a game room, so
            // the table's manager starts with the table already joined.
            Game.Until(() => sfs.LastJoinedRoom != null && sfs.LastJoinedRoom.IsGame, "the table");
            // Any zone other than BaCayZone opens the Liêng scene.
            SceneManager.LoadScene(zone == BaCayZone ? GameConfig.SCENE_BACAY_GAME : GameConfig.SCENE_LIENG_GAME);
        }

        /// <summary>
        /// Request parameters for a random seat in group "1"; Enter and SitOther send the same
        /// ones.
        /// </summary>
        static ISFSObject Join()
        {
            ISFSObject join = SFSObject.NewInstance();
            join.PutBool("isplayrandom", true);
            join.PutUtfString("randomGroupName", "1");
            return join;
        }

        // admin1 ("Quản Trị") sits at the same table; returns its player number.
        int SitOther(string zone)
        {
            // Seated logs admin1 into the zone as its own client and joins with the same
            // random-table request.
            other = Seated("admin1", zone, Join());
            // This always waits on the Ba Cây manager, so SitOther only fits BaCayZone; it returns
            // once tester1's table lists admin1 among its players.
            Game.Until(() => Find<BaCay.GameManager>()._players.Any(p => p.UserName == "admin1"), "admin1 seated");
            // The number comes from admin1's own client; tests use it as noFromPlayer in the
            // events they push.
            return other.MySelf.PlayerId;
        }

        // What tester1 last sent with cmd, as the server got it.
        ISFSObject Sent(string cmd)
        {
            // Polls the log until a line holds both "tester1 > " and the exact "cmd":"<cmd>" pair.
            // LastOrDefault picks the latest line, so a command sent twice yields its second
            // request.
            string line = null;
            Game.Until(() => (line = Lines().LastOrDefault(l => l.Contains("tester1 > ") && l.Contains("\"cmd\":\"" + cmd + "\""))) != null, cmd);
            // The JSON starts at the line's first '{' and only its params member is decoded, so
            // assertions see the request body, e.g. isReady, betRate and baiType for PLAYER_READY.
            return Wire.Decode(Wire.Parse(line.Substring(line.IndexOf('{')))["params"]);
        }

        /// <summary>
        /// Snapshot of the log split on '\n'; a trailing '\r' would stay on each line, which the
        /// Contains checks in Sent tolerate.
        /// </summary>
        string[] Lines()
        {
            lock (sent)
                return log.ToString().Split('\n');
        }

        /// <summary>
        /// Sends cmd with json as its parameters from the server to tester1; unlike
        /// CardTablesTests.Push, the reply is not checked.
        /// </summary>
        static void Push(string cmd, string json)
        {
            Shell.Server.Push("tester1", cmd, json);
        }

        /// <summary>
        /// Returns the first loaded object of type T, or null when there is none, which lets tests
        /// wait for a popup to appear or vanish.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // Enters the table and deals tester1 the ace of spades, the jack of clubs and the king of diamonds.
        static void Deal(string zone)
        {
            Enter(zone);
            Push("GAME_START", "{\"cardInHand\": [1, 42, 52]}");
            // For both games, the back of the third card becoming active marks the end of the
            // deal; Hand picks the right manager.
            Game.Until(() => Hand(zone)[2].back.gameObject.activeInHierarchy, "the deal");
        }

        /// <summary>
        /// Seat 0 is tester1's own seat. Each card is reduced to its front and back transforms so
        /// the checks read the same for both games. The flip state is read from localScale.x: back
        /// at 1 is face down, back at 0 with front at 1 is face up.
        /// </summary>
        static (Transform front, Transform back)[] Hand(string zone)
        {
            return zone == BaCayZone ? Find<BaCay.GameManager>()._players[0].cards.Select(c => (c.cardFront, c.cardBack)).ToArray()
                : Find<Lieng.GameManager>()._players[0].cards.Select(c => (c.cardFront, c.cardBack)).ToArray();
        }

        /// <summary>
        /// With no hand running, Back leaves at once: the request carries isLeave true and the
        /// lobby scene follows.
        /// </summary>
        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void BackLeavesForTheLobby(string zone)
        {
            Enter(zone);
            Game.Do("call ButtonManager.Back_OnClick");
            Assert.True(Sent("PLAYER_LEAVE").GetBool("isLeave"));
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        /// <summary>
        /// Once a hand is dealt, Back asks before leaving. Cancel still sends PLAYER_LEAVE, but
        /// with isLeave false, and the table stays.
        /// </summary>
        [Fact]
        public void LeavingDuringTheGameWaitsForItsEnd()
        {
            Enter(BaCayZone);
            Game.Do("call ButtonManager.Ready_OnClick 0");
            Game.Until(() => Find<BaCay.GameManager>()._players[0].IsReady, "ready");
            Push("GAME_START", "{\"cardInHand\": [1, 2, 3]}");
            // _btnUpBo showing marks that tester1 has been dealt into the hand.
            Game.Until(() => Find<BaCay.GameManager>()._btnUpBo.activeSelf, "the deal");
            Game.Do("call ButtonManager.Back_OnClick");
            Assert.Equal("Bạn muốn rời khỏi bàn khi hết ván?", Modal());
            ModalPanel.Instance().btnCancel.onClick.Invoke();
            Assert.False(Sent("PLAYER_LEAVE").GetBool("isLeave"));
            // 0.3 s of game time give any delayed scene change the chance to happen before the
            // scene is checked.
            Engine.Run(0.3f);
            Assert.Equal(GameConfig.SCENE_BACAY_GAME, Engine.ActiveScene);
        }

        // "Đúng vậy" during a hand: the table stays until the hand's GAME_FINISH, then the lobby.
        [Theory]
        [InlineData(BaCayZone, " 0")]
        [InlineData(LiengZone, "")]
        public void LeavingDuringTheGameLeavesAtItsFinish(string zone, string baiType)
        {
            Enter(zone);
            BasePlayer me = zone == BaCayZone ? Find<BaCay.GameManager>()._players[0] : Find<Lieng.GameManager>()._players[0];
            Game.Do("call ButtonManager.Ready_OnClick" + baiType);
            Game.Until(() => me.IsReady, "ready");
            Push("GAME_START", "{\"cardInHand\": [1, 2, 3]}");
            Game.Until(() => Hand(zone)[2].back.gameObject.activeInHierarchy, "the deal");
            Game.Do("call ButtonManager.Back_OnClick");
            // Confirming sends isLeave true, yet the scene must stay until GAME_FINISH arrives.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Assert.True(Sent("PLAYER_LEAVE").GetBool("isLeave"));
            Engine.Run(0.3f);
            Assert.NotEqual(GameConfig.SCENE_CASINO_LOBBY, Engine.ActiveScene);
            // An empty GAME_FINISH is enough to end the hand and carry out the pending leave.
            Push("GAME_FINISH", "{}");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void ChatOpensTheChatBox(string zone)
        {
            Enter(zone);
            Game.Do("call ButtonManager.Chat_OnClick");
            Assert.True(Find<ChatManager>()._panelContent.activeSelf);
        }

        [Theory]
        [InlineData(BaCayZone, "BaCay")]
        [InlineData(LiengZone, "Lieng")]
        public void CameraSavesTheScreenUnderTheGamesName(string zone, string game)
        {
            Enter(zone);
            // Console.Error is swapped for a buffer only while the click runs, and restored in
            // finally even if the click throws.
            StringWriter err = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(err);
            try { Game.Do("call ButtonManager.Camera_OnClick", "wait 0.1"); }
            finally { Console.SetError(stderr); }
            CaptureScreen capture = Find<CaptureScreen>();
            Assert.DoesNotContain("ReadPixels", err.ToString()); // read once the frame is drawn
            // The name is the game's name, an underscore, fourteen digits and ".png", e.g.
            // "BaCay_" followed by the digits; the file must exist under persistentDataPath.
            Assert.Matches("^" + game + @"_\d{14}\.png$", capture.filename);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, capture.filename)));
            Assert.True(capture.panel.activeSelf);
        }

        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void NapTienOpensTheSmsTopUp(string zone)
        {
            Enter(zone);
            // The test expects an "OpenURL: sms:" line on standard error while the click runs,
            // which is where the host records the opened link.
            StringWriter err = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(err);
            try { Game.Do("call ButtonManager.NapTien_OnClick"); }
            finally { Console.SetError(stderr); }
            Assert.Contains("OpenURL: sms:", err.ToString());
        }

        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void SettingOpensTheSettingsWithItsMenu(string zone)
        {
            Enter(zone);
            Game.Do("call ButtonManager.Setting_OnClick");
            SettingDialog setting = Find<SettingDialog>();
            // Both the settings panel and its first child, the menu, must be active.
            Assert.True(setting.panel.activeSelf && setting.transform.GetChild(0).gameObject.activeSelf);
        }

        /// <summary>
        /// Cuoc_OnClick 2 picks the third level, sent as betRate 3 (index + 1), and Ready_OnClick 1
        /// sends baiType 1. The Ready button hides at once, while IsReady waits for the server's
        /// reply.
        /// </summary>
        [Fact]
        public void BaCayReadySendsTheBetRateAndBaiType()
        {
            Enter(BaCayZone);
            BaCay.GameManager gm = Find<BaCay.GameManager>();
            Game.Do("call ButtonManager.Cuoc_OnClick 2", "call ButtonManager.Ready_OnClick 1");
            Assert.False(gm._btnReady.gameObject.activeSelf);
            ISFSObject ready = Sent("PLAYER_READY");
            Assert.True(ready.GetBool("isReady"));
            Assert.Equal(3, ready.GetInt("betRate"));
            Assert.Equal(1, ready.GetInt("baiType"));
            Game.Until(() => gm._players[0].IsReady, "the server's answer");
        }

        /// <summary>
        /// Liêng's ready request carries isReady and no other key.
        /// </summary>
        [Fact]
        public void LiengReadySendsIsReady()
        {
            Enter(LiengZone);
            Game.Do("call ButtonManager.Ready_OnClick");
            Assert.False(Find<Lieng.GameManager>()._btnReady.gameObject.activeSelf);
            ISFSObject ready = Sent("PLAYER_READY");
            Assert.Equal(new[] { "isReady" }, ready.GetKeys());
            Assert.True(ready.GetBool("isReady"));
        }

        /// <summary>
        /// Levels are indexed 0..4. Picking index i marks only that button's ImgBorder, sets
        /// defaultBetRate to i + 1 and the seat's bet to 1000 × (i + 1). For example, index 2 gives
        /// rate 3 and 3000, shown as GetFriendlyNumber(3000).
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        [InlineData(4)]
        public void DatCuocShowsTheLevelsAndALevelSetsTheBet(int index)
        {
            Enter(BaCayZone);
            BaCay.GameManager gm = Find<BaCay.GameManager>();
            Game.Do("call ButtonManager.DatCuoc_OnClick");
            Assert.False(gm._btnDatCuoc.activeSelf);
            Assert.All(gm._btnMucCuoc, b => Assert.True(b.gameObject.activeSelf));
            Game.Do("call ButtonManager.Cuoc_OnClick " + index);
            for (int i = 0; i < 5; i++)
                Assert.Equal(i == index, gm._btnMucCuoc[i].transform.Find("ImgBorder").gameObject.activeSelf);
            Assert.Equal(index + 1, gm.defaultBetRate);
            Assert.Equal(1000.0 * (index + 1), gm._players[0].totalBet);
            // A chip clone appears on the picked button straight away; the wait that follows ends
            // when the button is down to a single child again.
            Assert.NotNull(gm._btnMucCuoc[index].transform.Find("imgXuCuoc(Clone)"));
            Game.Until(() => gm._btnMucCuoc[index].transform.childCount == 1, "the chip to land");
            Game.Until(() => gm._players[0].TotalBet.GetComponentInChildren<Text>().text == Commons.GetFriendlyNumber(1000.0 * (index + 1)), "the total bet");
        }

        [Fact]
        public void BocCaiHidesTheDeckAndSends()
        {
            Enter(BaCayZone);
            // The deck is stilt's second child; it stays hidden until the server sends BOC_CAI,
            // and clicking hides it again and sends PLAYER_BOC_CAI.
            GameObject deck = Find<BaCay.GameManager>().stilt.transform.GetChild(1).gameObject;
            Assert.False(deck.activeSelf);
            Push("BOC_CAI", "{}");
            Game.Until(() => deck.activeSelf, "bốc cái");
            Game.Do("call ButtonManager.BocCai_OnClick");
            Assert.False(deck.activeSelf);
            Sent("PLAYER_BOC_CAI");
        }

        [Fact]
        public void VaoGaSends()
        {
            Enter(BaCayZone);
            Game.Do("call ButtonManager.VaoGa_OnClick");
            // Only the request is checked: Sent waits until PLAYER_VAO_GA shows in the log.
            Sent("PLAYER_VAO_GA");
        }

        [Fact]
        public void NguaBaiTurnsTheHandFaceUp()
        {
            Deal(BaCayZone);
            BaCay.GameManager gm = Find<BaCay.GameManager>();
            // Ngửa bài hides both its own button and _btnUpBo, and the cards turn face up, tracked
            // through localScale.x.
            Game.Do("call ButtonManager.NguaBai_OnClick");
            Assert.False(gm._btnNguaBai.activeSelf || gm._btnUpBo.activeSelf);
            Sent("PLAYER_NGUA_BAI");
            Game.Until(() => Hand(BaCayZone).All(c => c.back.localScale.x == 0 && c.front.localScale.x == 1), "the cards face up");
        }

        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void UpBoFoldsTheHand(string zone)
        {
            Deal(zone);
            // Folding dims every card: the first image under each front gets alpha 0.5. Liêng also
            // writes the action under the seat, while Ba Cây hides its button.
            Game.Do("call ButtonManager.UpBo_OnClick");
            Sent("PLAYER_UP_BO");
            Game.Until(() => Hand(zone).All(c => c.front.GetChild(0).GetComponent<Image>().color.a == 0.5f), "the cards see-through");
            if (zone == LiengZone)
                Assert.Equal("úp bỏ", Find<Lieng.GameManager>()._players[0].txtAction.text);
            else
                Assert.False(Find<BaCay.GameManager>()._btnUpBo.activeSelf);
        }

        [Fact]
        public void BetInfoListsTheOthersWithTheirCuocBienAndKeCua()
        {
            // admin1 first appears as "Quản Trị" with $0 in both amount columns. The pushes then
            // set its cược biên to rate 3 and kê cửa to rate 2, shown as 3K and 2K (1000 per rate
            // unit).
            Enter(BaCayZone);
            int no = SitOther(BaCayZone);
            Push("GAME_START", "{\"cardInHand\": [1, 2, 3]}");
            BaCay.BetInfo info = Find<BaCay.GameManager>().BetInfoManager;
            // cell(i) reads the i-th text of the first row: 0 is the name, 1 the cược biên, 2 the
            // kê cửa, as the assertions use them.
            Func<int, string> cell = i => info.Rows[0].transform.GetChild(i).GetComponent<Text>().text;
            Game.Until(() => cell(0) == "Quản Trị", "the rows");
            Assert.Equal("$0", cell(1));
            Assert.Equal("$0", cell(2));
            Push("PLAYER_CUOC_BIEN_CONFIRM", "{\"noFromPlayer\": " + no + ", \"betRate\": 3}");
            Push("PLAYER_KE_CUA", "{\"noFromPlayer\": " + no + ", \"betRate\": 2}");
            Game.Until(() => cell(1) == "3K" && cell(2) == "2K", "the amounts");
            Game.Do("call ButtonManager.BetInfo_OnClick");
            Assert.True(info.PanelContent.activeSelf);
        }

        [Fact]
        public void CuocBienAsksInAPopupThenInRows()
        {
            // The first PLAYER_CUOC_BIEN opens a popup, and one arriving while it is open shows as
            // a row instead. OK on the popup confirms the popup's own rate (3, not the row's 2)
            // for admin1's number. Cancelling the row then leaves neither, and the list holder
            // shrinks to scale zero.
            Enter(BaCayZone);
            int no = SitOther(BaCayZone);
            Push("PLAYER_CUOC_BIEN", "{\"noFromPlayer\": " + no + ", \"betRate\": 3}");
            BaCay.CuocBien popup = null;
            Game.Until(() => (popup = Find<BaCay.CuocBien>()) != null, "the popup");
            Assert.Equal("Quản Trị", popup.txtName.text);
            Assert.Equal("$3K", popup.txtCash.text);
            Push("PLAYER_CUOC_BIEN", "{\"noFromPlayer\": " + no + ", \"betRate\": 2}");
            BaCay.CuocBienItem row = null;
            Game.Until(() => (row = Find<BaCay.CuocBienItem>()) != null, "a row");
            Assert.Equal("$2K", row.txtCash.text);
            popup.btnOk.onClick.Invoke();
            ISFSObject confirm = Sent("PLAYER_CUOC_BIEN_CONFIRM");
            Assert.Equal(3, confirm.GetInt("betRate"));
            Assert.Equal(no, confirm.GetInt("noFromPlayer"));
            Game.Do("call CuocBienItem.Cancel_OnClick");
            Game.Until(() => Find<BaCay.CuocBien>() == null && Find<BaCay.CuocBienItem>() == null, "both gone");
            Game.Until(() => Find<BaCay.GameManager>().CuocBienHolder.transform.localScale == Vector3.zero, "the list hidden");
        }

        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void CardsShowSuitAndRankFaceDownAndFlipOnClick(string zone)
        {
            Deal(zone);
            var hand = Hand(zone);
            // Each front has four images in slots 0..3. Slot 2 holds a real sprite for card 1 and
            // "1pixel" for cards 42 and 52; slot 3 is the reverse. The ?. keeps a slot without a
            // sprite comparable as null.
            string[][] sprites =
            {
                new[] { "atden", "bichbe", "bichto", "1pixel" },
                new[] { "jden", "tepbe", "1pixel", "quanjden" },
                new[] { "kdo", "robe", "1pixel", "quankdo" },
            };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(sprites[i], Enumerable.Range(0, 4).Select(k => hand[i].front.GetChild(k).GetComponent<Image>().sprite?.name));
                Assert.Equal(1, hand[i].back.localScale.x);
            }
            // A click anywhere (mouse at 0,0) turns all three cards face up and hides the flip
            // buttons of either game.
            Game.Do("mouse 0 0");
            Assert.All(hand, c => Assert.Equal(0, c.back.localScale.x));
            if (zone == BaCayZone)
                Assert.False(Find<BaCay.GameManager>()._btnNguaBai.activeSelf);
            else
                Assert.All(Find<Lieng.GameManager>()._btnLatBai, b => Assert.False(b.activeSelf));
        }

        // The next hand deals the same cards again: they lie face down, as dealt.
        [Theory]
        [InlineData(BaCayZone)]
        [InlineData(LiengZone)]
        public void TheSameCardsDealtAgainLieFaceDown(string zone)
        {
            Deal(zone);
            Game.Do("mouse 0 0");
            Push("GAME_FINISH", "{}");
            // GAME_FINISH clears the table; the wait ends when the third card is no longer active.
            Game.Until(() => !Hand(zone)[2].back.gameObject.activeInHierarchy, "the table cleared");
            Push("GAME_START", "{\"cardInHand\": [1, 42, 52]}");
            Game.Until(() => Hand(zone)[2].back.gameObject.activeInHierarchy, "the deal");
            // Dealing the same numbers again must not keep the earlier face-up state: every back
            // is back at full scale.
            Assert.All(Hand(zone), c => Assert.Equal(1, c.back.localScale.x));
        }

        [Theory]
        [InlineData("LatLa1_OnClick", true, false, false)]
        [InlineData("LatLa2_OnClick", false, true, false)]
        [InlineData("LatLa3_OnClick", false, false, true)]
        [InlineData("Lat3La_OnClick", true, true, true)]
        public void LiengFlipsOneCardOrAll(string button, params bool[] flipped)
        {
            // flipped[i] tells whether card i ends face up. A card's flip button hides with it,
            // and the flip-all button (index 3) stays while any card is still face down; e.g.
            // LatLa2 leaves buttons 0, 2 and 3.
            Deal(LiengZone);
            Lieng.GameManager gm = Find<Lieng.GameManager>();
            Game.Do("call ButtonManager." + button);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(flipped[i], gm._players[0].cards[i]._isFlip);
                Assert.Equal(!flipped[i], gm._btnLatBai[i].activeSelf);
            }
            Assert.Equal(!flipped.All(f => f), gm._btnLatBai[3].activeSelf);
        }

        [Fact]
        public void LiengTheoOnMyTurn()
        {
            Deal(LiengZone);
            Lieng.GameManager gm = Find<Lieng.GameManager>();
            // A NEXT_PLAYER naming tester1 shows Theo, Tố and Úp bỏ. Theo hides all three at once,
            // sends PLAYER_THEO and labels the seat "theo". The turn passing to admin1 and back
            // brings the buttons back.
            Push("NEXT_PLAYER", "{\"userName\": \"tester1\"}");
            Game.Until(() => gm._btnTheo.activeSelf && gm._btnTo.activeSelf && gm._btnUpBo.activeSelf, "my turn");
            Game.Do("call ButtonManager.Theo_OnClick");
            Assert.False(gm._btnTheo.activeSelf || gm._btnTo.activeSelf || gm._btnUpBo.activeSelf);
            Sent("PLAYER_THEO");
            Game.Until(() => gm._players[0].txtAction.text == "theo", "the action");
            Push("NEXT_PLAYER", "{\"userName\": \"admin1\"}");
            Push("NEXT_PLAYER", "{\"userName\": \"tester1\"}");
            Game.Until(() => gm._btnTheo.activeSelf, "my turn again");
        }

        [Fact]
        public void LiengToShowsTheBetsAndSendsTheChosenRate()
        {
            Deal(LiengZone);
            Lieng.GameManager gm = Find<Lieng.GameManager>();
            Push("NEXT_PLAYER", "{\"userName\": \"tester1\"}");
            Game.Until(() => gm._btnTo.activeSelf, "my turn");
            // Tố swaps its button for eight bet levels labelled by rate in thousands. Button 5
            // ("10K") sends betRate 10, hides every level and labels the seat "tố".
            Game.Do("call ButtonManager.To_OnClick");
            Assert.False(gm._btnTo.activeSelf);
            Assert.Equal(new[] { "1K", "2K", "3K", "4K", "5K", "10K", "15K", "20K" }, gm._btnBet.Select(b => b.gameObject.activeSelf ? b.GetComponentInChildren<Text>().text : null));
            gm._btnBet[5].onClick.Invoke();
            Assert.Equal(10, Sent("PLAYER_TO").GetInt("betRate"));
            Assert.All(gm._btnBet, b => Assert.False(b.gameObject.activeSelf));
            Game.Until(() => gm._players[0].txtAction.text == "tố", "the action");
        }

        [Theory]
        [InlineData(1, "ảnh")]
        [InlineData(4, "sáp")]
        public void LiengResultShowsTheCardsAndThePairName(int pairType, string pair)
        {
            Deal(LiengZone);
            // GAME_RESULT replaces tester1's cards with the listed ones and shows them face up;
            // pairType picks the label, 1 as "ảnh" and 4 as "sáp".
            Push("GAME_RESULT", "{\"listPlayer\": [{\"userName\": \"tester1\", \"cardInHand\": [5, 6, 7], \"pairType\": " + pairType + "}]}");
            Lieng.GameManager gm = Find<Lieng.GameManager>();
            Game.Until(() => gm._players[0].txtPair.text == pair, "the pair");
            Assert.Equal(new[] { 5, 6, 7 }, gm._players[0].cards.Select(c => c.cardNumber));
            Game.Until(() => Hand(LiengZone).All(c => c.back.localScale.x == 0), "the cards face up");
        }
    }
}
