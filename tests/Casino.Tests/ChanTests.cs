/*
 * End-to-end xUnit tests for the Chắn table scene. Each test logs tester1 into the Chắn zone,
 * joins a table and loads the game scene through Enter. It then has the test server push table
 * messages to tester1 and checks what the scene's GameManager, seats, cards and dialogs show.
 * Playing is Enter plus a pushed in-game state, so every Push or State call must come after Enter.
 * Seat, Card and Buttons read the live scene on each call. A second client, when a test needs one,
 * is kept in the field other so that Dispose can close it.
 */
using System;
using System.IO;
using System.Linq;
using Casino.Chan;
using Casino.Utility;
using Host;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    /// <summary>
    /// xUnit runs classes that share a collection name one at a time, so these tests never overlap
    /// with other "game" tests on the one scene and connection.
    /// </summary>
    [Collection("game")]
    public class ChanTests : IDisposable
    {
        /// <summary>
        /// Stays null unless a test calls Join; Dispose disconnects it.
        /// </summary>
        SmartFox other; // a second player: another client at the same table

        /// <summary>
        /// xUnit builds a fresh instance for each test and calls Dispose after it, so every test
        /// starts from a new login with both clients closed.
        /// </summary>
        public void Dispose()
        {
            // The null check is there because most tests never seat a second player.
            other?.Disconnect();
            // Guarded, so Dispose also runs cleanly after a test that stopped before the
            // connection manager was set up.
            if (ConnectionManager.IsInitialized)
                ConnectionManager.Connection.Disconnect();
        }

        /// <summary>
        /// Looked up by tag on every use, so it always finds the GameManager of the scene that is
        /// loaded now; with no tagged object the lookup gives null and the GetComponent call
        /// throws.
        /// </summary>
        static GameManager GM => GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        /// <summary>
        /// The index is the on-screen seat, not the server's playerIndex. Your seat is 0 and the
        /// rest go round from yours: with you at index 1 of 4, seat 0 holds index 1 and seat 3
        /// holds index 0. With two players, the other one sits on seat 2.
        /// </summary>
        static Player Seat(int i) => GM.ListPlayers[i];
        /// <summary>
        /// The card id is used directly as the position in GM.ListCards.
        /// </summary>
        static Card Card(int id) => GM.ListCards[id].GetComponent<Card>();
        /// <summary>
        /// Collects the text of every root object named "Message(Clone)", the name Unity gives an
        /// instantiated copy of a "Message" object.
        /// </summary>
        static string[] Toasts() => Engine.Roots.Where(g => g.name == "Message(Clone)").Select(g => g.GetComponentInChildren<Text>().text).ToArray();

        /// <summary>
        /// Parameters for the USER_JOIN_ROOM extension request: a random table of the "chan" group.
        /// </summary>
        static ISFSObject Table()
        {
            ISFSObject p = SFSObject.NewInstance();
            p.PutBool("isplayrandom", true);
            p.PutUtfString("randomGroupName", "chan");
            return p;
        }

        // tester1 logs in, goes to the Chắn zone and sits at its table (what "RoomLobby" does), then "Chan Game" opens.
        static void Enter()
        {
            Game.Login();
            SmartFox sfs = ConnectionManager.Connection;
            // Drops every listener on the shared connection, so no handler added before this point
            // reacts to the login and join below.
            sfs.RemoveAllEventListeners();
            // Empty password; success is detected by polling CurrentZone, not through an event.
            sfs.Send(new LoginRequest("tester1", "", "Casino_Chan"));
            Game.Until(() => sfs.CurrentZone == "Casino_Chan", "the Chắn zone");
            sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", Table()));
            // The scene is loaded only after the room is joined.
            Game.Until(() => sfs.LastJoinedRoom != null, "the table");
            SceneManager.LoadScene(GameConfig.SCENE_CHAN_GAME);
            // A non-empty bet text means the scene has applied the table's state; several tests
            // then read the values from that state ("Cược: $1K") before any pushed state replaces
            // it.
            Game.Until(() => GM._txtGameCash.text != "", "the table's state");
        }

        /// <summary>
        /// Opens a separate client that asks for a table of the same group. Keep it in other so
        /// that Dispose closes it.
        /// </summary>
        static SmartFox Join(string user)
        {
            return Seated(user, "Casino_Chan", Table());
        }

        /// <summary>
        /// Has the test server send cmd with this JSON body to tester1. The reply must start with
        /// "pushed", so a failed push fails at once instead of showing up later as a wait timeout.
        /// </summary>
        static void Push(string cmd, string json)
        {
            Assert.StartsWith("pushed", Shell.Server.Push("tester1", cmd, json));
        }

        /// <summary>
        /// Builds one player's JSON with cash 100000, ready set, the left and chíu rows from the
        /// arguments and an empty right row. The more text is spliced after cardRight, so it must
        /// start with a comma, e.g. ", \"cardInHand\": [0, 4]". In the $$ raw string, single braces
        /// stay literal JSON and {{…}} interpolates.
        /// </summary>
        static string P(string name, int index, string left = "", string chiu = "", string more = "") =>
            $$"""{ "userName": "{{name}}", "playerIndex": {{index}}, "displayName": "{{name}}", "userCash:double": 100000, "isReady": true, "cardLeft": [{{left}}], "cardLeftChiu": [{{chiu}}], "cardRight": []{{more}} }""";

        // The table's state from the server; while playing, p1 (index 1) is to take or draw, the turning card is 99.
        static void State(bool playing, params string[] players)
        {
            // gameState is 4 when playing and 0 otherwise; the bet of 2000 is what the wait below
            // looks for.
            Push("GAME_STATE", $$"""
                { "gameCash:double": 2000, "HuongDan": true, "CoGa": true, "U417": true, "gopGa:double": 3000, "timeWaiting": 15, "gameState": {{(playing ? 4 : 0)}},
                  "quickChatList": ["Nhanh lên", "Xin chào"], "listCuocId": [1, 2], "listCuocTitle": ["Xuông", "Chì"], "listCuocMaxCount": [1, 2], "listCuocOrder": [2, 1],
                  "currentPlayer": 1, "turnCard": 99, "playerState": 0, "timeRemain:float": 15, "cardsRemain": 23, "listPlayer": [{{string.Join(",", players)}}] }
                """);
            // 2000 shows as "$2K", unlike the 1K of the entered table, so a change to this text
            // proves the pushed state was applied.
            Game.Until(() => GM._txtGameCash.text == "Cược: $2K", "the pushed state");
        }

        /// <summary>
        /// The hand is a comma list of card ids that goes unchanged into cardInHand.
        /// </summary>
        static void Playing(string hand = "0, 4, 8, 12, 16")
        {
            Enter();
            // You are index 0 and p1 is index 1, so p1 appears on Seat(2).
            State(true, P("tester1", 0, more: ", \"cardInHand\": [" + hand + "]"), P("p1", 1));
        }

        /// <summary>
        /// Reads each named GameManager field by reflection and keeps the ones whose object is
        /// active, in this fixed order. Tests compare the joined names, so the order counts. A name
        /// with no matching field makes GetField return null and the cast then throws.
        /// </summary>
        static string[] Buttons() => new[] { "_btnAnBai", "_btnBocBai", "_btnDuoi", "_btnDanhBai", "_btnChiu", "_btnBoChiu", "_btnU", "_btnBoU" }
            .Where(b => ((GameObject)typeof(GameManager).GetField(b).GetValue(GM)).activeSelf).ToArray();

        [Fact]
        public void EnteringShowsTheTableAndSeatsWhoComesAndGoes()
        {
            Enter();
            // The bet comes from the table state received on entry, as no state has been pushed
            // yet.
            Assert.Equal("Cược: $1K", GM._txtGameCash.text);
            // The table line carries the joined room's id.
            Assert.Equal("Bàn: " + ConnectionManager.Connection.LastJoinedRoom.Id + " [nuôi gà, gợi ý ]", GM._txtTableInf.text);
            Assert.True(GM._imgGa.gameObject.activeSelf);
            Assert.Equal("Tester Một", Seat(0).txtDisplayName.text);

            // admin1 is the second client; with two players it lands on seat 2.
            other = Join("admin1");
            Game.Until(() => Seat(2).IsActive(), "admin1 at the table");
            Assert.Equal("Quản Trị", Seat(2).txtDisplayName.text);
            // Its cash is shown shortened to "50M".
            Assert.Equal("50M", Seat(2).txtCash.text);
            // The ready button is present once a second player sits down.
            Assert.True(GM._btnReady.activeSelf);

            // Both players are marked ready; your button then reads cancel-ready instead of ready.
            Push("PLAYER_READY", """{ "userName": "admin1", "isReady": true, "playerIndex": 1 }""");
            Push("PLAYER_READY", """{ "userName": "tester1", "isReady": true, "playerIndex": 0 }""");
            Game.Until(() => GM._btnReady.GetComponentInChildren<Text>().text == "HUỶ SẴN SÀNG", "ready");
            Assert.True(Seat(2).imgReady.activeSelf);

            // Dropping the second client clears its seat and hides the ready button again.
            other.Disconnect();
            Game.Until(() => !Seat(2).IsActive() && !GM._btnReady.activeSelf, "admin1 gone");
        }

        [Theory]
        [InlineData(0, 4, "0 1 2 3")]
        [InlineData(1, 4, "1 2 3 0")]
        [InlineData(2, 4, "2 3 0 1")]
        [InlineData(3, 4, "3 0 1 2")]
        [InlineData(1, 3, "1 2 -1 0")]
        [InlineData(0, 2, "0 -1 1 -1")]
        public void SeatsGoRoundFromYoursInTheServersOrder(int mine, int count, string indexes)
        {
            // Worked case for (1, 3): the seats read "1 2 -1 0", so seat 0 holds index 1, seat 1
            // holds index 2, seat 2 stays empty and seat 3 holds index 0.
            Enter();
            // You are tester1 at index mine; every other index i is named "p" + i.
            State(false, Enumerable.Range(0, count).Select(i => P(i == mine ? "tester1" : "p" + i, i)).ToArray());
            // -1 stands for an empty seat.
            Assert.Equal(indexes, string.Join(" ", GM.ListPlayers.Select(p => p.IsActive() ? p.Index : -1)));
            Assert.All(GM.ListPlayers.Where(p => p.IsActive()), p => Assert.Equal(p.Index == mine ? "tester1" : "p" + p.Index, p.UserName));
        }

        [Fact]
        public void TheDealFansYourHandAndGivesYouTheFirstDiscard()
        {
            Enter();
            State(false, P("tester1", 0), P("p1", 1));
            // Twenty cards, ids 0 to 19.
            int[] hand = Enumerable.Range(0, 20).ToArray();
            // You are current with playerState 3, the state that brings Đánh in Throw44, so the
            // deal should end on your discard.
            Push("GAME_START", $$"""
                { "gameState": 4, "listPlayer": [{{P("tester1", 0, more: ", \"cashAffect:double\": 1000")}}, {{P("p1", 1, more: ", \"cashAffect:double\": 1000")}}],
                  "gameCash:double": 2000, "HuongDan": false, "CoGa": true, "U417": false, "gopGa:double": 5000, "timeWaiting": 15, "playerState": 3,
                  "totalPlayer": 2, "currentPlayer": 0, "lastWinner": 1, "turnCard": 99, "cardsRemain": 23, "cardInHand": [{{string.Join(",", hand)}}], "timeRemain:float": 15 }
                """);
            // The deal is given a longer limit than the default wait.
            Game.Until(() => GM._btnDanhBai.activeSelf, "your first discard", 20);
            // Every dealt card must be shown and selectable.
            Assert.All(hand, id => Assert.True(GM.ListCards[id].activeSelf && Card(id).CanSelect));
            Assert.Equal("23", GM._txtCardRemain.text);
            // The gà pot from GAME_START (5000) replaces the 3000 from the earlier state.
            Assert.Equal("$5K", GM._txtGa.text);
            Assert.False(GM._btnReady.activeSelf);
            // Rounded, because Euler angles read back with float noise.
            Assert.Equal(180, Math.Round(GM.PanelChiaBai.transform.localEulerAngles.z));
        }

        [Theory]
        [InlineData(PLAYER_STATE.GET, "_btnAnBai _btnBocBai")]
        [InlineData(PLAYER_STATE.OPEN, "_btnAnBai _btnDuoi")]
        [InlineData(PLAYER_STATE.CHIU, "_btnChiu _btnBoChiu")]
        [InlineData(PLAYER_STATE.TURN, "_btnDanhBai")]
        public void YourTurnShowsTheButtonsYourStateAllows(PLAYER_STATE state, string buttons)
        {
            Playing();
            // No buttons before your turn, since the pushed state makes p1 current.
            Assert.Empty(Buttons());
            // The enum's integer value is sent as playerState.
            Push("NEXT_PLAYER", $$"""{ "timeRemain:float": 15, "playerState": {{(int)state}}, "currentPlayer": 0 }""");
            Game.Until(() => Buttons().Length > 0, "your buttons");
            Assert.Equal(buttons, string.Join(" ", Buttons()));
        }

        [Fact]
        public void TheTurnPassesWithItsTimerAndAWrongDuoiTakesYourButtons()
        {
            Playing();
            Push("NEXT_PLAYER", """{ "timeRemain:float": 15, "playerState": 0, "currentPlayer": 1 }""");
            // NEXT_PLAYER makes p1, on seat 2, current.
            Game.Until(() => Seat(2).progressTimer.fillAmount > 0, "p1's timer");
            // The fill is read once and must then drop, which shows that the timer runs down and
            // is not just set.
            float fill = Seat(2).progressTimer.fillAmount;
            Game.Until(() => Seat(2).progressTimer.fillAmount < fill, "p1's timer running");
            Assert.Empty(Buttons());

            // An error for player 0 comes just before your turn.
            Push("PLAYER_ERROR", """{ "status": false, "errorPlayer": 0, "message": "Dưới sai" }""");
            // This is the same message that brings the eat and draw buttons in
            // AnEatsTheDiscardWithTheRaisedCard, but after the error no buttons may show.
            Push("NEXT_PLAYER", """{ "timeRemain:float": 15, "playerState": 0, "currentPlayer": 0 }""");
            Game.Until(() => Seat(0).progressTimer.fillAmount > 0, "your turn");
            Assert.Equal("Dưới sai", Seat(0).txtMessage.text);
            Assert.Empty(Buttons());
        }

        [Fact]
        public void DrawingEatingAndDiscardingMoveTheCards()
        {
            Playing();
            // A card is turned: 22 remain and 40 goes into p1's right row.
            Push("OPEN_CARD", """{ "timeRemain:float": 15, "cardsRemain": 22, "playerState": 1, "currentPlayer": 1, "turnCard": 40, "cardRight": [40] }""");
            // p1 eats it: 41 and 40 go to its left row and its right row is emptied.
            Push("PLAYER_EAT_CARD", """{ "playerState": 3, "currentPlayer": 1, "timeRemain:float": 15, "cardLeft": [41, 40], "cardLeftChiu": [], "cardRight": [], "turnCard": 40, "prePlayer": 1 }""");
            Game.Until(() => Seat(2).CardLeft.Count == 2, "p1 eats");
            Assert.Equal("22", GM._txtCardRemain.text);
            Assert.Empty(Seat(2).CardRight);
            // p1 then discards 50 into its right row.
            Push("PLAYER_THROW_CARD", """{ "currentPlayer": 1, "turnCard": 50, "cardRight": [50] }""");
            Game.Until(() => Seat(2).CardRight.SequenceEqual(new[] { 50 }), "p1 discards");
            // The newly discarded card and the card already eaten are both visible.
            Assert.True(GM.ListCards[50].activeSelf && GM.ListCards[41].activeSelf);
        }

        // A button pressed as the scene wires it (its onClick calls the table's ButtonManager).
        static void Press(GameObject button) => button.GetComponent<Button>().onClick.Invoke();

        // Your turn to discard: you tap 60, then 44 instead, and press Đánh; the data file's answer (turnCard echoed) lays it in your discard row.
        static void Throw44()
        {
            // The hand holds both 44 and 60, so the second tap must move the raised card.
            Playing("4, 8, 44, 60");
            Push("NEXT_PLAYER", """{ "timeRemain:float": 15, "playerState": 3, "currentPlayer": 0 }""");
            // Waits for both the button and a selectable card before tapping.
            Game.Until(() => GM._btnDanhBai.activeSelf && Card(44).CanSelect, "your discard");
            // Cards are clicked by object name "card_<id>"; only one card stays raised at a time,
            // so 44 ends up the selected one.
            Game.Do("click card_60", "click card_44");
            Press(GM._btnDanhBai);
            // The button is hidden as soon as it is pressed, before any answer arrives.
            Assert.False(GM._btnDanhBai.activeSelf);
            Game.Until(() => Seat(0).CardRight.Contains(44), "the throw's answer");
        }

        [Fact]
        public void DanhThrowsTheTappedCardToYourDiscardRow()
        {
            // The server log is captured; Synchronized wraps the writer so it can be used from
            // several threads.
            StringWriter sent = new StringWriter();
            Shell.Server.Log = TextWriter.Synchronized(sent);
            try { Throw44(); }
            finally { Shell.Server.Log = null; }
            // The request must carry turnCard 44, written in SmartFox's typed form with the type
            // and the value.
            Assert.Contains(sent.ToString().Split('\n'), l => l.Contains("PLAYER_THROW_CARD") && l.Contains("\"turnCard\":{\"t\":\"int\",\"v\":44}"));
            // CardHolderBackground[1] of your seat is the anchor for the discard row.
            Vector3 row = Seat(0).CardHolderBackground[1].transform.position;
            // The card is expected at the row's x and 0.5 below its y.
            Game.Until(() => GM.ListCards[44].transform.position == new Vector3(row.x, row.y - 0.5f), "44 on the row, raised as the turning card");
        }

        [Fact]
        public void AnEatsTheDiscardWithTheRaisedCard()
        {
            // 40 is the hand card the hint should pick once p1 discards 41.
            Playing("4, 8, 40, 60, 61, 62, 96");
            // p1 discards 41; then it is your turn.
            Push("PLAYER_THROW_CARD", """{ "currentPlayer": 1, "turnCard": 41, "cardRight": [41] }""");
            Push("NEXT_PLAYER", """{ "timeRemain:float": 15, "playerState": 0, "currentPlayer": 0 }""");
            Game.Until(() => GM._btnAnBai.activeSelf && Card(40).WasSelected, "the hint raising 40");
            // All buttons are hidden on the press; no push follows, so the eat shown below comes
            // from the server's answer to the request.
            Press(GM._btnAnBai);
            Assert.Empty(Buttons());
            Game.Until(() => GM._btnDanhBai.activeSelf, "your discard after eating");
            // Your left row now holds the raised 40 with the eaten 41, and p1's right row is
            // emptied.
            Assert.Equal(new[] { 40, 41 }, Seat(0).CardLeft);
            Assert.Empty(Seat(2).CardRight);
        }

        [Fact]
        public void ARefusedThrowShowsDanhAgain()
        {
            Throw44();
            // A refusal after the throw brings Đánh back and shows the message as a toast.
            Push("PLAYER_THROW_CARD", """{ "status": false, "message": "Không được đánh" }""");
            Game.Until(() => GM._btnDanhBai.activeSelf, "Đánh again");
            Assert.Contains("Không được đánh", Toasts());
        }

        [Fact]
        public void ChiuSelectsYourThreeAndLaysTheFourThenUWaitShowsItsButtons()
        {
            Playing("0, 40, 41, 42, 60");
            // A chíu wait on 43 raises exactly the three hand cards 40, 41 and 42, leaving 0 and
            // 60 down.
            Push("PLAYER_CHO_CHIU", """{ "playerState": 2, "turnCard": 43, "currentPlayer": 0 }""");
            Game.Until(() => GM._btnChiu.activeSelf && GM._btnBoChiu.activeSelf, "the chíu buttons");
            Assert.Equal(new[] { 40, 41, 42 }, new[] { 0, 40, 41, 42, 60 }.Where(id => Card(id).WasSelected));

            // The server lays 40 to 43 in your left row with 43 as the chíu card, and your hand
            // keeps 0 and 60.
            Push("PLAYER_CHIU", """{ "playerState": 3, "currentPlayer": 0, "timeRemain:float": 15, "cardInHand": [0, 60], "cardLeft": [40, 41, 42, 43], "cardLeftChiu": [43], "cardRight": [], "turnCard": 43, "prePlayer": 1 }""");
            Game.Until(() => Seat(0).CardLeft.Count == 4 && GM._btnDanhBai.activeSelf, "the chíu laid");
            // The ù wait lists you (index 0) although p1 is current; it shows the ù buttons and
            // hides Đánh.
            Push("PLAYER_CHO_U", """{ "playerState": 4, "turnCard": 61, "currentPlayer": 1, "listPlayer": [0] }""");
            Game.Until(() => GM._btnU.activeSelf && GM._btnBoU.activeSelf, "the ù buttons");
            Assert.False(GM._btnDanhBai.activeSelf);
        }

        // Eaten cards lie in pairs, 6 a row; four of a kind with a chíu card stand in one column, the board a row higher.
        [Theory]
        [InlineData("", "0,0 0,-0.68 -0.65,0 -0.65,-0.68 -1.3,0 -1.3,-0.68 -1.95,0 -1.95,-0.68")]
        [InlineData("43", "0,1.2 0,0.52 -0.65,1.2 -0.65,0.52 -0.65,-0.16 -0.65,-0.84 -1.3,1.2 -1.3,0.52")]
        public void TheBoardLaysPairsAndChiuColumns(string chiu, string positions)
        {
            Enter();
            // Eight cards go into your left row; the theory's chiu argument marks 43 or nothing.
            State(true, P("tester1", 0, "0, 1, 40, 41, 42, 43, 60, 61", chiu), P("p1", 1));
            // Runs the engine a short while so the cards reach their places before the positions
            // are read.
            Engine.Run(0.3f);
            // Positions are rounded to 2 places and formatted with the invariant culture, so a
            // culture that writes a decimal comma doesn't change the string. Without chíu, each
            // pair is a column 0.65 further left, its second card 0.68 lower. With 43 as chíu,
            // everything moves up to y 1.2, and 40 to 43 fill one column at 1.2, 0.52, -0.16 and
            // -0.84.
            Assert.Equal(positions, string.Join(" ", new[] { 0, 1, 40, 41, 42, 43, 60, 61 }.Select(id => GM.ListCards[id].transform.position).Select(p => FormattableString.Invariant($"{Math.Round(p.x, 2)},{Math.Round(p.y, 2)}"))));
        }

        // The hint raises the last hand card named as the turning card, else the first unpaired one of its value.
        [Theory]
        [InlineData("40, 44, 60, 61", "40")]
        [InlineData("44, 56, 57, 64", "44")]
        [InlineData("44, 45, 64, 65", "")]
        public void TheHintPicksTheCardThatGoesWithTheTurningOne(string hand, string picked)
        {
            Playing(hand);
            // p1's turned card, 43, is the one the hint matches against.
            Push("OPEN_CARD", """{ "timeRemain:float": 15, "cardsRemain": 22, "playerState": 1, "currentPlayer": 1, "turnCard": 43, "cardRight": [43] }""");
            Push("NEXT_PLAYER", """{ "timeRemain:float": 15, "playerState": 0, "currentPlayer": 0 }""");
            Game.Until(() => GM._btnBocBai.activeSelf, "your turn");
            // Parses the hand back into ids and lists the raised ones; the string is empty when
            // the hint raises nothing.
            Assert.Equal(picked, string.Join(" ", hand.Split(", ").Select(int.Parse).Where(id => Card(id).WasSelected)));
        }

        // Any card of a full fan can be tapped alone; a second tap lowers it.
        [Fact]
        public void TappingACardRaisesItAndLowersTheRest()
        {
            // Twenty ids: 0, 5, 10 and so on up to 95.
            int[] hand = Enumerable.Range(0, 20).Select(i => i * 5).ToArray();
            Playing(string.Join(", ", hand));
            Game.Until(() => Card(95).CanSelect, "your hand");
            // After each tap exactly that card is raised and no other.
            foreach (int id in hand)
            {
                Game.Do("click card_" + id);
                Assert.Equal(new[] { id }, hand.Where(x => Card(x).WasSelected));
            }
            // The last tapped card (95) is drawn larger than a lowered one (90): 0.175 against
            // 0.15, compared to 3 places.
            Assert.Equal(0.175f, GM.ListCards[95].transform.localScale.x, 3);
            Assert.Equal(0.15f, GM.ListCards[90].transform.localScale.x, 3);
            // Tapping the raised card again leaves none raised.
            Game.Do("click card_95");
            Assert.DoesNotContain(hand, x => Card(x).WasSelected);
        }

        [Fact]
        public void TheGaPotTakesItsSharePaysOutAndRefillsFromNothing()
        {
            Playing();
            // Your share of 500 lifts the pot from the state's 3000 to 3.5K and your cash to
            // 99.5K.
            Push("GOP_GA", """{ "message": "Góp gà", "listPlayer": [{ "userName": "tester1", "cashAffect:double": 500, "userCash:double": 99500 }] }""");
            Game.Until(() => Toasts().Contains("Góp gà"), "the gà message");
            Game.Until(() => GM._txtGa.text == "$3.5K", "the gà pot grows", 8);
            Assert.Equal("99.5K", Seat(0).txtCash.text);
            // Paying out with tienGa 0 leaves the pot at $0.
            Push("CHIA_GA", """{ "message": "Ăn gà", "cashAffect:double": 3500, "tienGa:double": 0 }""");
            Game.Until(() => GM._txtGa.text == "$0", "the gà pot paid out", 5);
            Push("GOP_GA", """{ "message": "Góp gà", "listPlayer": [{ "userName": "tester1", "cashAffect:double": 500, "userCash:double": 99000 }] }""");
            // The next share alone gives $500, so the pot restarts from the paid-out 0 and not
            // from 3.5K.
            Game.Until(() => GM._txtGa.text == "$500", "the next share alone in the pot", 8);
        }

        [Fact]
        public void AFullWinShowsItsLinesThenTheResultPerSeatAndTheFinishResetsTheTable()
        {
            Playing();
            // p1 (currentPlayer 1) claims ù with lines of chắn, cạ and ù cards, all of which must
            // then be shown.
            Push("PLAYER_FULL_WIN", """{ "currentPlayer": 1, "listNoc": [90, 91], "timeRemain:float": 15, "message": "p1 ù", "listChan": [20, 21, 24, 25], "listCa": [28], "listU": [32] }""");
            Game.Until(() => Toasts().Contains("Chờ p1 xướng cước ù!"), "the full win", 10);
            Assert.All(new[] { 20, 21, 24, 25, 28, 32 }, id => Assert.True(GM.ListCards[id].activeSelf));
            // The first card of each line is laid 1.2 lower than the one before: -0.7, -1.9, -3.1.
            Assert.Equal(new[] { -0.7, -1.9, -3.1 }, new[] { 20, 28, 32 }.Select(id => Math.Round(GM.ListCards[id].transform.position.y, 1)));

            Push("GAME_RESULT", """
                { "gameFinishType": 0, "message": "p1 thắng", "tienGa:double": 0,
                  "listPlayer": [{ "userName": "tester1", "cashAffect:double": -2000, "userCash:double": 98000 }, { "userName": "p1", "cashAffect:double": 2000, "userCash:double": 102000 }] }
                """);
            ResultDialog result = GameObject.FindGameObjectWithTag("ResultDialog").GetComponent<ResultDialog>();
            Game.Until(() => result.panel.activeSelf && result.txtMessage.text == "p1 thắng", "the result");
            // Seats are matched by userName: you lose, and p1 on seat 2 wins.
            Game.Until(() => Seat(0).txtResult.text == "Thua" && Seat(2).txtResult.text == "Thắng", "the result per seat", 10);
            Assert.Equal("98K", Seat(0).txtCash.text);

            // GAME_FINISH sends both players back and the table returns to waiting, with the ready
            // button reset.
            Push("GAME_FINISH", $$"""{ "listPlayer": [{{P("tester1", 0)}}, {{P("p1", 1)}}] }""");
            Game.Until(() => GM._btnReady.activeSelf, "the table reset");
            Assert.Equal("SẴN SÀNG", GM._btnReady.GetComponentInChildren<Text>().text);
            Assert.Equal(GameState.WAITING, GM.getGameState);

            // The rest of the deck is shown and then hidden again on its own.
            Push("XEM_NOC", """{ "listNoc": [90, 91] }""");
            Game.Until(() => GM.ListCards[90].activeSelf && GM.ListCards[91].activeSelf, "the rest of the deck");
            Game.Until(() => !GM.ListCards[91].activeSelf, "the deck hidden again", 6);
        }

        [Fact]
        public void ChatShowsAsBubblesAndIconsAtTheSendersSeat()
        {
            Enter();
            other = Join("admin1");
            Game.Until(() => Seat(2).IsActive(), "admin1 at the table");
            ChatManager chat = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            // Sets the chat input field, then calls its submit handler through Game.Do.
            Game.Do("set ChatManager._txtChatContent Chào cả bàn", "call ChatManager.ChatSubmit_OnClick");
            Game.Until(() => Seat(0).GetComponentsInChildren<Text>().Any(t => t.text == "Chào cả bàn"), "your bubble");

            // The first quick-chat entry shows as a bubble at your seat.
            chat._panelQuickChatList.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Game.Until(() => Seat(0).GetComponentsInChildren<Text>().Any(t => t.text == "Nhanh lên"), "the quick chat");

            // The third emoticon has the sprite "3_000.png" and sets the animator flag "Emo_03".
            Button emo = chat._panelEmoticonList.transform.GetChild(2).GetComponent<Button>();
            Assert.Equal("3_000.png", emo.image.sprite.name);
            emo.onClick.Invoke();
            Game.Until(() => GM._animator.GetBool("Emo_03"), "your icon");

            // admin1 sends a public message flagged isIcon, whose text names the animator flag
            // that should be set.
            ISFSObject icon = SFSObject.NewInstance();
            icon.PutBool("isIcon", true);
            other.Send(new PublicMessageRequest("Emo_05", icon));
            Game.Until(() => GM._animator.GetBool("Emo_05"), "admin1's icon");
        }

        [Fact]
        public void PlayerInfoShowsAndTheOwnerKicksAfterConfirming()
        {
            Enter();
            // Opens the info panel for admin1 with the arguments true and 1002.
            Game.Do("call GetUserInfoInGame.Show admin1 true 1002");
            GetUserInfoInGame info = GameObject.FindGameObjectWithTag("UserInfoInGame").GetComponent<GetUserInfoInGame>();
            Game.Until(() => info.txtDisplayName.text == "Quản Trị", "the info");
            Assert.Equal("UID: 1002", info.txtUserID.text);
            Assert.Equal("Nữ", info.txtSex.text);
            // The kick button is shown in this setup.
            Assert.True(info.btnKickUser.gameObject.activeSelf);

            // Kick asks for confirmation first; OK sends it, and the answer comes back as a new
            // modal text.
            Game.Do("call GetUserInfoInGame.Kick_OnClick");
            Assert.Equal("Bạn muốn kick người này?", Modal());
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Game.Until(() => Modal() == "Đã mời người chơi ra khỏi bàn", "the kick's answer");
        }

        /// <summary>
        /// Finds an invite row by object name; FirstOrDefault gives null when there is none, hence
        /// the null checks at the call sites.
        /// </summary>
        static Transform Row(GameObject list, string name) => list.GetComponentsInChildren<InviteEntity>().Select(e => e.transform).FirstOrDefault(t => t.name == name);

        [Fact]
        public void InviteListsOnlineFriendsAndPlayersAndSendsTheInvites()
        {
            Enter();
            other = Join("admin1");
            string received = null;
            // Keeps the msg parameter of the invitation the second client receives.
            other.AddEventListener(SFSEvent.INVITATION, e => received = ((Sfs2X.Entities.Invitation.Invitation)e.Params["invitation"]).Params.GetUtfString("msg"));
            InviteManager invite = GameObject.FindGameObjectWithTag("InviteManager").GetComponent<InviteManager>();
            // A friend notice followed by a relationship update makes 1002 a friend on the client.
            Push("FRIEND_REQUEST_NOTIFY", """{ "userId": "1002", "username": "admin1", "displayName": "Quản Trị", "star:float": 5, "avatar": "2", "state": 1 }""");
            Push("USER_RELATIONSHIP_UPDATE", """{ "userId": "1002", "action": 1 }""");
            Game.Until(() => UserFriends.IsFriend("1002") == UserFriends.RELATION_TYPE_FRIEND, "the new friend");
            Game.Do("call InviteManager.Show");
            // The player tab lists admin1 with its cash.
            Game.Until(() => Row(invite._panelUserList, "admin1")?.GetComponent<InviteEntity>().txtCash.text == "50M", "the players to invite");

            Game.Do("call InviteManager.ActiveTab 2");
            Transform friend = Row(invite._panelFriendList, "admin1");
            Assert.Equal("Quản Trị", friend.GetComponent<InviteEntity>().txtDisplayName.text);
            // Tapping the friend row hides its third child.
            friend.GetComponent<Button>().onClick.Invoke();
            Assert.False(friend.GetChild(2).gameObject.activeSelf);

            Game.Do("call InviteManager.ActiveTab 1");
            // Going back to the player tab, the test waits for the row again before pressing it.
            Game.Until(() => Row(invite._panelUserList, "admin1") != null, "the players to invite");
            Row(invite._panelUserList, "admin1").GetComponent<Button>().onClick.Invoke();
            // ProcessEvents is called on each poll so the second client's listener gets its queued
            // events.
            Game.Until(() => { other.ProcessEvents(); return received != null; }, "the invitation");
            // The invitation names your display name, the game and the table's bet of 1000.
            Assert.Equal("Tester Một mời bạn chơi Chắn mức cược 1000 Gold", received);
        }

        [Fact]
        public void LeavingAWaitingTableGoesBackToTheLobbyAtOnce()
        {
            Enter();
            // With no hand in play, leaving asks nothing and goes straight to the lobby.
            Game.Do("call GameManager.PlayerLeaveRoom");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        // Refused at the table, you go back to the game list and the table stops listening: a later refusal leaves the list alone.
        [Fact]
        public void ARefusedEntryGoesBackToTheGameListForGood()
        {
            Enter();
            // The first refusal sends you to the "Games" scene.
            Push("PLAYER_ENTER_ROOM", """{ "status": false }""");
            Game.Until(() => Engine.ActiveScene == "Games", "the game list");
            Casino.Game.CasinoGamesController list = UnityEngine.Object.FindObjectOfType<Casino.Game.CasinoGamesController>();
            Push("PLAYER_ENTER_ROOM", """{ "status": false }""");
            Engine.Run(1f);
            // Assert.Same compares references: the same controller instance means the second
            // refusal did not reload the list.
            Assert.Same(list, UnityEngine.Object.FindObjectOfType<Casino.Game.CasinoGamesController>());
        }

        [Fact]
        public void LeavingWhilePlayingIsAskedAndDoneWhenTheHandEnds()
        {
            Playing();
            Game.Do("call GameManager.PlayerLeaveRoom");
            // While a hand is on, leaving is asked first and then put off until the hand ends.
            Assert.Equal("Bạn muốn rời khỏi bàn khi hết ván?", Modal());
            ModalPanel.Instance().btnOk.onClick.Invoke();
            // After OK the scene stays, as the hand hasn't finished.
            Engine.Run(0.5f);
            Assert.Equal(GameConfig.SCENE_CHAN_GAME, Engine.ActiveScene);
            Push("GAME_FINISH", $$"""{ "listPlayer": [{{P("tester1", 0)}}, {{P("p1", 1)}}] }""");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        [Fact]
        public void CashAndExpChangesShow()
        {
            Enter();
            State(false, P("tester1", 0), P("p1", 1));
            // playerIndex 1 is p1 on seat 2; its cash, the message and the change ("+5K") show
            // there.
            Push("PLAYER_CHANGE_CASH", """{ "playerIndex": 1, "cashAffect:double": 5000, "userCash:double": 105000, "message": "Thưởng" }""");
            Game.Until(() => Seat(2).txtCash.text == "105K" && Seat(2).txtResult.text == "Thưởng", "p1's cash");
            Assert.Equal("+5K", Seat(2).txtCashAffect.text);
            // A level-up shows a modal, and the earned exp shows as "+20 exp" under the message
            // manager.
            Push("PLAYER_EARN_EXP", """{ "expEarn:double": 20, "isLevelUp": true, "level": 4 }""");
            Game.Until(() => Modal() == "Chúc mừng bạn đã lên level 4", "the level up", 5);
            Assert.Contains(GameObject.FindGameObjectWithTag("MessageManager").GetComponentsInChildren<Text>(), t => t.text == "+20 exp");
        }

        [Fact]
        public void LosingTheConnectionGoesToLogin()
        {
            Enter();
            // Drops the connection abruptly; the scene then has to end up at Login.
            ConnectionManager.Connection.KillConnection();
            Game.Until(() => Engine.ActiveScene == "Login", "Login");
        }

        [Theory]
        [InlineData(0, CARD_NAME.CHI_VAWN, 1)]
        [InlineData(7, CARD_NAME.NHI_VAWN, 2)]
        [InlineData(11, CARD_NAME.NHI_VAJN, 2)]
        [InlineData(62, CARD_NAME.LUC_SACH, 6)]
        [InlineData(99, CARD_NAME.CUU_SACH, 9)]
        [InlineData(100, CARD_NAME.NULL, -1)]
        public void ACardIsNamedAndValuedByItsId(int id, CARD_NAME name, int value)
        {
            // A fresh card from the Chắn card prefab, so the checks rely on nothing in the table
            // scene.
            Card card = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefaps/Chan/ChanCard"))).GetComponent<Card>();
            // Setting CardId alone must drive the name, the value and the sprite; id 100 gives
            // NULL with value -1.
            card.CardId = id;
            Assert.Equal(name, card.GetName);
            Assert.Equal(value, card.CardValue);
            // The sprite is named after the card's name in lower case.
            Assert.Equal(name.ToString().ToLower(), card.Img.sprite.name);
        }
    }
}
