/*
 * Covers the Mậu Binh, Sâm Lốc, Tá Lả, TLMN and Xì Tố tables in two ways. In scene tests, Join
 * enters a zone and loads its table, Push plays the server's events and waits for their effect,
 * and Mouse or Tap press on card positions. Rule tests call the games' helpers (TaoChi, CanThrow,
 * XepCacPhom, CanThrowCard, CanSendCard, GuiBaiNew) directly on hands built with C. Join turns the
 * server's log off, so a test that checks outgoing requests calls Sent after joining. The class
 * does not implement IDisposable, so each Join first disconnects any connection left from the
 * previous test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Casino.Utility;
using Host;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using MB = Casino.MauBinh;
using SL = Casino.SamLoc;
using TL = Casino.TaLa;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    /// <summary>
    /// Shares the serial "game" collection with BaCayLiengTests, since both use Shell.Server and
    /// the static connection.
    /// </summary>
    [Collection("game")]
    public class CardTablesTests
    {
        // tester1 logs in; the connection handed over (as the lobby does), it goes into the game's zone, takes its free table
        // and opens the table's scene.
        static T Join<T>(string zone, string scene) where T : Component
        {
            // The log is detached, so nothing is recorded until a test calls Sent.
            Shell.Server.Log = null;
            // A connection left by an earlier test is closed before Game.Login.
            if (ConnectionManager.IsInitialized)
                ConnectionManager.Connection.Disconnect();
            Game.Login();
            SmartFox sfs = ConnectionManager.Connection;
            sfs.RemoveAllEventListeners();
            // Records the game being entered before the zone switch; Util.GetGameName takes the
            // zone name.
            GameUserData.SetEnterGame(Util.GetGameName(zone));
            sfs.Send(new LoginRequest("tester1", "", zone));
            Game.Until(() => sfs.CurrentZone == zone, zone);
            ISFSObject p = new SFSObject();
            p.PutBool("isplayrandom", true);
            p.PutUtfString("randomGroupName", "1");
            sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", p));
            // Unlike BaCayLiengTests.Enter, any joined room is enough here.
            Game.Until(() => sfs.LastJoinedRoom != null, "a table");
            SceneManager.LoadScene(scene);
            // One frame lets the scene requested by LoadScene come in before FindObjectOfType
            // looks for T.
            Engine.Frame();
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The server plays its side: an event to tester1, then the table handles it.
        static void Push(string cmd, string json, Func<bool> done)
        {
            // The reply of Shell.Server.Push must start with "pushed", so a command that did not
            // reach tester1 fails here rather than as a wait in Until.
            Assert.StartsWith("pushed", Shell.Server.Push("tester1", cmd, json));
            Game.Until(done, cmd);
        }

        // A card: rank r and k = 1..4 (suit k % 4), as the tables code them: ceil(card / 4) = r.
        static int C(int r, int k = 1)
        {
            // E.g. C(14, 1) = 53 and C(2, 2) = 6. Each game's card objects are indexed from its
            // lowest card: Mậu Binh by n - 5 (rank 2), Sâm Lốc by n - 9 (rank 3) and Tá Lả by n -
            // 1 (rank 1).
            return 4 * r - 4 + k;
        }

        // What the clients send, from now on.
        static StringWriter Sent()
        {
            // Each call replaces the server's log with a fresh synchronized writer, so only
            // requests sent after it appear; callers search its text with Contains.
            StringWriter w = new StringWriter();
            Shell.Server.Log = TextWriter.Synchronized(w);
            return w;
        }

        // A tap (or a drag to `to`) with the mouse, a frame for each step.
        static void Mouse(Vector3 at, Vector3? to = null)
        {
            // The button is held for one frame at `at`, moved to `to` for a second frame when
            // given, and released on a third. Positions are passed in the same coordinates as the
            // cards' transforms.
            Input.mousePosition = at;
            Input.SetMouseButton(true);
            Engine.Frame();
            if (to != null)
            {
                Input.mousePosition = to.Value;
                Engine.Frame();
            }
            Input.SetMouseButton(false);
            Engine.Frame();
        }

        static bool Settled(IEnumerable<GameObject> cards, Func<GameObject, Vector3> place)
        {
            // True when every card sits within 0.01 of the place the function gives it, i.e. its
            // layout animation has finished.
            return cards.All(c => Vector3.Distance(c.transform.position, place(c)) < 0.01f);
        }

        // ---------------- Mậu Binh ----------------

        static readonly int[] MauBinhHand = { C(14, 1), C(14, 2), C(14, 3), C(14, 4), C(3), C(2), C(2, 2), C(4), C(5), C(6), C(7), C(8), C(3, 2) };

        static MB.GameManager MauBinhDealt()
        {
            // Readies tester1 with argument 0 and waits until all thirteen dealt cards are in
            // _cardInHand.
            MB.GameManager gm = Join<MB.GameManager>("Casino_MauBinh", GameConfig.SCENE_MAUBINH_GAME);
            Game.Do("call ButtonManager.Ready_OnClick 0");
            Game.Until(() => gm._players[0].IsReady, "ready");
            Push("GAME_START", "{\"cardInHand\":[" + string.Join(",", MauBinhHand) + "]}", () => gm._cardInHand.Count == 13);
            return gm;
        }

        static string[] TenChi(MB.GameManager gm)
        {
            // The three chi names, in the order the table shows them.
            return gm._txtTenChi.Select(t => t.text).ToArray();
        }

        [Fact]
        public void MauBinhReadyThenDealShowsTheHandAndNamesTheChi()
        {
            MB.GameManager gm = MauBinhDealt();
            Assert.False(gm._btnReady.activeSelf);
            Assert.True(gm._btnSoBai.activeSelf);
            Assert.Equal(new[] { "Tứ quý", "Đôi", "Mậu thầu" }, TenChi(gm));
            Assert.False(gm._binhLung.activeSelf);
            // Each dealt card's object is on, looked up by n - 5: card 53 is _cards[48].
            Assert.All(MauBinhHand, n => Assert.True(gm._cards[n - 5].activeSelf));
        }

        [Fact]
        public void MauBinhDraggingACardOntoAnotherSwapsThem()
        {
            MB.GameManager gm = MauBinhDealt();
            // a and b are the cards in hand slots 0 and 5, i.e. the first card of the first and
            // second chi; from and to are where those slots settle.
            GameObject a = gm._cards[gm._cardInHand[0] - 5], b = gm._cards[gm._cardInHand[5] - 5];
            Vector3 from = new Vector3(-2.2f, -2f, 0), to = new Vector3(-2.2f, -0.5f, 0);
            Game.Until(() => Settled(new[] { a, b }, c => c == a ? from : to), "the hand laid out");
            // Dropping 0.3 off b's centre still counts as landing on it. Slot 0 then holds the 2
            // and slot 5 the ace, so the first chi is three aces with 2 and 3 (Sám cô) and the
            // second A-2-4-5-6 (Mậu thầu).
            Mouse(from, to + new Vector3(0.3f, 0.3f, 0));
            Assert.Equal(b.GetComponent<MB.Card>().cardNumber, gm._cardInHand[0]);
            Assert.Equal(a.GetComponent<MB.Card>().cardNumber, gm._cardInHand[5]);
            Assert.Equal(new[] { "Sám cô", "Mậu thầu", "Mậu thầu" }, TenChi(gm));
            Assert.False(gm._binhLung.activeSelf);
        }

        [Fact]
        public void MauBinhSwapChiShowsAMisSetHandAndAutoArrangeMendsIt()
        {
            MB.GameManager gm = MauBinhDealt();
            // DoiChi swaps the first two chi, putting the pair ahead of the four aces; that is a
            // mis-set hand and shows _binhLung. XepBai rebuilds the hand strongest chi first and
            // keeps the same thirteen cards.
            Game.Do("call ButtonManager.DoiChi_OnClick");
            Assert.Equal(new[] { "Đôi", "Tứ quý", "Mậu thầu" }, TenChi(gm));
            Assert.True(gm._binhLung.activeSelf);
            Game.Do("call ButtonManager.XepBai_OnClick");
            Assert.Equal(new[] { "Thùng phá sảnh", "Tứ quý", "Đôi" }, TenChi(gm));
            Assert.False(gm._binhLung.activeSelf);
            Assert.Equal(MauBinhHand.OrderBy(n => n), gm._cardInHand.OrderBy(n => n));
        }

        [Fact]
        public void MauBinhConfirmSendsTheThirteenCardsAndUnconfirmReopensTheHand()
        {
            MB.GameManager gm = MauBinhDealt();
            // The log is switched on only after the deal, so it holds just the confirm and
            // unconfirm traffic.
            StringWriter sent = Sent();
            // Confirming marks the seat confirmed, covers it with cardBack and sends
            // PLAYER_CONFIRM with the hand as comma-joined numbers in its current order.
            Game.Do("call ButtonManager.SoBai_OnClick");
            Assert.True(gm._players[0].IsConfirm);
            Assert.True(gm._players[0].cardBack.activeSelf);
            Game.Until(() => gm._btnXepLai.activeSelf, "Xếp lại");
            Assert.Contains("PLAYER_CONFIRM", sent.ToString());
            Assert.Contains(string.Join(",", gm._cardInHand), sent.ToString());
            Assert.False(gm._btnSoBai.activeSelf);

            // XepLai sends PLAYER_UNCONFIRM and brings back the arrange buttons and the cards.
            Game.Do("call ButtonManager.XepLai_OnClick");
            Game.Until(() => gm._btnSoBai.activeSelf, "the arrange buttons");
            Assert.Contains("PLAYER_UNCONFIRM", sent.ToString());
            Assert.False(gm._players[0].IsConfirm);
            Assert.False(gm._btnXepLai.activeSelf);
            Assert.True(gm._cards[gm._cardInHand[0] - 5].activeSelf);
        }

        // admin1 sits down at the waiting table: its seat shows no cards before the deal.
        [Fact]
        public void MauBinhASeatTakenBeforeTheDealShowsNoCards()
        {
            MB.GameManager gm = Join<MB.GameManager>("Casino_MauBinh", GameConfig.SCENE_MAUBINH_GAME);
            ISFSObject p = new SFSObject();
            p.PutBool("isplayrandom", true);
            p.PutUtfString("randomGroupName", "1");
            SmartFox other = Seated("admin1", "Casino_MauBinh", p);
            Game.Until(() => gm._players[1].gameObject.activeSelf, "admin1 seated");
            // admin1 disconnects before the check; the assertion looks only at seat 1's card
            // objects.
            other.Disconnect();
            Assert.DoesNotContain(gm._players[1].cardsArray, c => c.gameObject.activeSelf);
        }

        // A seat's card shown at the result draws only its own face: a number card its big suit, a face card its picture.
        [Fact]
        public void MauBinhAResultCardShowsOnlyItsOwnFace()
        {
            MB.GameManager gm = Join<MB.GameManager>("Casino_MauBinh", GameConfig.SCENE_MAUBINH_GAME);
            MB.Card card = gm._players[0].cardsArray[0];
            // The same card object receives a 3, a king and the 3 again, so the last pass checks
            // that the king's picture is cleared. The 3 has HoaTo "tepto" and no Anh sprite, and
            // the king the reverse.
            foreach (int n in new[] { C(3, 2), C(13, 4), C(3, 2) })
            {
                Push("GAME_RESULT", "{\"listResult\":[{\"userName\":\"tester1\",\"cardInHand\":[" + n + "]}]}", () => card.cardNumber == n);
                Assert.Equal(n == C(3, 2) ? "tepto" : null, card.HoaTo.sprite?.name);
                Assert.Equal(n == C(3, 2) ? null : "quankdo", card.Anh.sprite?.name);
            }
        }

        // Each type beats the one before it; the same type compares rank by rank; A-2-3-4-5 is the lowest straight.
        [Fact]
        public void MauBinhChiTypesRankInOrderAndTheWheelIsTheLowestStraight()
        {
            // Builds a chi with MB.GameManager.TaoChi from the listed cards.
            MB.Chi Chi(params int[] cards) => MB.GameManager.TaoChi(cards.ToList());
            // One chi per PairType in numeric order 0..8: high card, pair, two pairs, three of a
            // kind, straight, flush, full house, four of a kind, straight flush. Each must compare
            // above the one before with both > and <.
            MB.Chi[] chi =
            {
                Chi(C(14), C(12, 2), C(10, 3), C(8, 4), C(4)),
                Chi(C(9), C(9, 2), C(13), C(7, 3), C(5)),
                Chi(C(9), C(9, 2), C(5), C(5, 3), C(13)),
                Chi(C(7), C(7, 2), C(7, 3), C(13), C(2)),
                Chi(C(6), C(7, 2), C(8, 3), C(9), C(10)),
                Chi(C(2, 3), C(5, 3), C(8, 3), C(11, 3), C(13, 3)),
                Chi(C(3), C(3, 2), C(3, 3), C(6), C(6, 2)),
                Chi(C(8), C(8, 2), C(8, 3), C(8, 4), C(2)),
                Chi(C(9, 2), C(10, 2), C(11, 2), C(12, 2), C(13, 2)),
            };
            Assert.Equal(Enumerable.Range(0, 9).Select(i => (MB.PairType)i), chi.Select(c => c.pairType));
            for (int i = 1; i < chi.Length; i++)
                Assert.True(chi[i] > chi[i - 1] && chi[i - 1] < chi[i]);

            // A-2-3-4-5 counts as a straight but ranks below 2-3-4-5-6, which is below 10-J-Q-K-A.
            MB.Chi wheel = Chi(C(14), C(2, 2), C(3), C(4), C(5)), six = Chi(C(2), C(3, 2), C(4), C(5), C(6)), ace = Chi(C(10), C(11, 2), C(12), C(13), C(14));
            Assert.Equal(MB.PairType.SANH, wheel.pairType);
            Assert.True(wheel < six && six < ace);
            // With the same pair of 9s, the K kicker beats the Q.
            Assert.True(Chi(C(9), C(9, 2), C(13), C(7, 3), C(5)) > Chi(C(9), C(9, 2), C(12), C(7, 3), C(5)));
            // Two pairs compare by the higher pair first: K-K-3-3 beats Q-Q-J-J even against an
            // ace kicker.
            Assert.True(Chi(C(13), C(13, 2), C(3), C(3, 2), C(2)) > Chi(C(12), C(12, 2), C(11), C(11, 2), C(14)));
            // Equal ranks in other suits compare as 0, so suits do not decide.
            Assert.Equal(0, Chi(C(13), C(12, 2), C(9), C(7), C(4)).CompareTo(Chi(C(13, 2), C(12), C(9, 2), C(7, 2), C(4, 2))));
            // Three-card chi use the same types: trips are SAM_CO, and a pair is judged by its
            // rank before the kicker, so 5-5-A is below 6-6-2.
            Assert.Equal(MB.PairType.SAM_CO, Chi(C(5), C(5, 2), C(5, 3)).pairType);
            Assert.True(Chi(C(5), C(5, 2), C(14)) < Chi(C(6), C(6, 2), C(2)));
        }

        // ---------------- Sâm Lốc ----------------

        static readonly int[] SamLocHand = { C(3), C(3, 2), C(4), C(5, 2), C(6, 3), C(7), C(9, 2), C(9, 3), C(13, 4), C(15) };

        static SL.GameManager SamLocDealt()
        {
            // Deals without readying and waits for all ten cards in seat 0's hand.
            SL.GameManager gm = Join<SL.GameManager>("Casino_SamLoc", GameConfig.SCENE_SAMLOC_GAME);
            Push("GAME_START", "{\"cardInHand\":[" + string.Join(",", SamLocHand) + "]}", () => gm._players[0].CardInHand.Count == 10);
            return gm;
        }

        static void Tap(GameObject card)
        {
            // Half a second of game time lets the dealt cards reach their places before the click
            // lands on the card's position.
            Engine.Run(0.5f);
            Mouse(card.transform.position);
        }

        [Fact]
        public void SamLocATappedCardIsPlayedOnYourTurn()
        {
            SL.GameManager gm = SamLocDealt();
            // KhongSam declines the sâm. A NEXT_PLAYER with newTurn then shows Đánh but not Bỏ
            // lượt. The 7 is C(7) = 25, found at _cards[16].
            Game.Do("call ButtonManager.KhongSam_OnClick");
            Assert.False(gm._btnSam.activeSelf);
            Push("NEXT_PLAYER", "{\"userName\":\"tester1\",\"newTurn\":true}", () => gm._btnDanhBai.activeSelf);
            Assert.False(gm._btnBoLuot.activeSelf);
            Tap(gm._cards[C(7) - 9]);
            Assert.True(gm._cards[C(7) - 9].GetComponent<SL.Card>().wasSelected);
            Assert.True(gm._btnBoChon.activeSelf);
            Game.Do("call ButtonManager.DanhBai_OnClick");
            Game.Until(() => gm._cardsOnTable.Count == 1, "the card on the table");
            Assert.Equal(C(7), gm._cardsOnTable[0]);
            Assert.DoesNotContain(C(7), gm._players[0].CardInHand);
            Assert.False(gm._btnDanhBai.activeSelf);
        }

        [Fact]
        public void SamLocGuidesThePairAndRefusesWhatCannotBeatTheTable()
        {
            SL.GameManager gm = SamLocDealt();
            // The bot leads a pair of 3s (11 and 12). A lone 4 cannot beat it and gets the modal.
            // After BoChon clears the choice, tapping the 9 of suit 3 also selects the 9 of suit
            // 2, and the pair goes out, leaving 8 of 10 cards.
            Push("PLAYER_DANH_BAI", "{\"userName\":\"bot\",\"cardThrow\":[" + C(3, 3) + "," + C(3, 4) + "]}", () => gm._cardsOnTable.Count == 2);
            Push("NEXT_PLAYER", "{\"userName\":\"tester1\"}", () => gm._btnBoLuot.activeSelf);
            Tap(gm._cards[C(4) - 9]);
            Game.Do("call ButtonManager.DanhBai_OnClick");
            Assert.Equal("Lá bài bạn chọn không hợp lệ", Modal());
            Game.Do("call ButtonManager.BoChon_OnClick");
            Tap(gm._cards[C(9, 3) - 9]);
            Assert.True(gm._cards[C(9, 2) - 9].GetComponent<SL.Card>().wasSelected);
            Game.Do("call ButtonManager.DanhBai_OnClick");
            Game.Until(() => gm._cardsOnTable.Contains(C(9, 2)), "the pair on the table");
            Assert.Equal(8, gm._players[0].CardInHand.Count);
        }

        [Fact]
        public void SamLocReadyBaoSamAndPass()
        {
            SL.GameManager gm = Join<SL.GameManager>("Casino_SamLoc", GameConfig.SCENE_SAMLOC_GAME);
            // The log is switched on right after joining, so both PLAYER_BAO_SAM from the Sâm
            // button and PLAYER_BO_LUOT from the pass are caught; passing also hides Đánh.
            StringWriter sent = Sent();
            Game.Do("call ButtonManager.Ready_OnClick 0");
            Game.Until(() => gm._players[0].IsReady, "ready");
            Assert.False(gm._btnReady.activeSelf);
            Push("GAME_START", "{\"cardInHand\":[" + string.Join(",", SamLocHand) + "]}", () => gm._btnSam.activeSelf);
            Game.Do("call ButtonManager.Sam_OnClick");
            Assert.False(gm._btnKhongSam.activeSelf);
            Push("PLAYER_DANH_BAI", "{\"userName\":\"bot\",\"cardThrow\":[" + C(14, 2) + "]}", () => gm._cardsOnTable.Count == 1);
            Push("NEXT_PLAYER", "{\"userName\":\"tester1\"}", () => gm._btnBoLuot.activeSelf);
            Game.Do("call ButtonManager.BoLuot_OnClick");
            Assert.False(gm._btnDanhBai.activeSelf);
            Game.Until(() => sent.ToString().Contains("PLAYER_BO_LUOT"), "the pass sent");
            Assert.Contains("PLAYER_BAO_SAM", sent.ToString());
        }

        // Cards by rank (3..13, 14 = A, 15 = 2); suits do not count in Sâm.
        static List<int> Ranks(string ranks)
        {
            List<int> cards = new List<int>();
            foreach (int r in ranks.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse))
                cards.Add(C(r, 1 + cards.Count(n => (n + 3) / 4 == r)));
            return cards;
        }

        /// <summary>
        /// Singles, pairs and trips beat only a higher rank of the same size, with 2 (15) above A.
        /// Straights need equal length: A-2-3 is the lowest and A-2-3-4 may lead, while K-A-2 and
        /// 2-3-4 are no straights. Two unmatched cards are refused. Four of a kind beats a single 2
        /// but not a single A, and a higher four of a kind beats a lower one.
        /// </summary>
        [Theory]
        [InlineData("7", "", true)]
        [InlineData("7 8", "", false)]
        [InlineData("8", "7", true)]
        [InlineData("7", "7", false)]
        [InlineData("15", "14", true)]
        [InlineData("5 5", "4 4", true)]
        [InlineData("4 4", "5 5", false)]
        [InlineData("5 5", "4", false)]
        [InlineData("9 9 9", "8 8 8", true)]
        [InlineData("4 5 6", "3 4 5", true)]
        [InlineData("4 5 6", "3 4 5 6", false)]
        [InlineData("3 4 5", "14 15 3", true)]
        [InlineData("14 15 3 4", "", true)]
        [InlineData("12 13 14", "", true)]
        [InlineData("13 14 15", "", false)]
        [InlineData("15 3 4", "", false)]
        [InlineData("6 6 6 6", "15", true)]
        [InlineData("6 6 6 6", "14", false)]
        [InlineData("7 7 7 7", "6 6 6 6", true)]
        public void SamLocCanThrow(string cards, string table, bool expected)
        {
            Assert.Equal(expected, SL.GameManager.CanThrow(Ranks(cards), Ranks(table)));
        }

        // ---------------- Tá Lả ----------------

        // Mine: phỏm 3-4-5 (k 1), two 7s, and loose cards; the draw reply is 52 (K).
        static readonly int[] TaLaHand = { C(3), C(4), C(5), C(7), C(7, 2), C(9, 2), C(11, 3), C(12, 4), C(1, 2) };

        static TL.GameManager TaLaDealt()
        {
            TL.GameManager gm = Join<TL.GameManager>("Casino_TaLa", GameConfig.SCENE_TALA_GAME);
            // Server seat numbers follow listPlayer, bot 0 and tester1 1, while the table puts
            // tester1 in _players[0] and the bot in _players[1]; the later pushes rely on this
            // mapping.
            Push("GAME_START", "{\"listPlayer\":[\"bot\",\"tester1\"],\"cardInHand\":[" + string.Join(",", TaLaHand) + "]}", () => gm._players[0].CardInHand.Count == 9);
            Assert.Equal(2, gm._totalPlayer);
            Assert.Equal("bot", gm._players[1].UserName);
            return gm;
        }

        [Fact]
        public void TaLaDrawThenThrowASelectedCard()
        {
            TL.GameManager gm = TaLaDealt();
            // noPlayer 1 is tester1's turn; with nothing to eat, only Bốc is offered. The server
            // answers the draw with 52.
            Push("NEXT_PLAYER", "{\"noPlayer\":1}", () => gm._btnBocBai.activeSelf);
            Assert.False(gm._btnAnBai.activeSelf);
            Game.Do("call ButtonManager.BocBai_OnClick");
            Game.Until(() => gm._players[0].CardInHand.Contains(52), "the drawn card");
            Assert.True(gm._btnDanhBai.activeSelf);
            // Throwing with nothing selected is refused with a modal; the Q of suit 4 (48,
            // _cards[47]) is then thrown and the hand is back to nine.
            Game.Do("call ButtonManager.DanhBai_OnClick");
            Assert.Equal("Chưa chọn lá bài để đánh", Modal());
            Tap(gm._cards[C(12, 4) - 1]);
            Game.Do("call ButtonManager.DanhBai_OnClick");
            Game.Until(() => gm._players[0].CardThrow.Count == 1, "the thrown card");
            Assert.Equal(C(12, 4), gm._players[0].CardThrow[0]);
            Assert.Equal(9, gm._players[0].CardInHand.Count);
        }

        [Fact]
        public void TaLaEatThenLayDownThePhom()
        {
            TL.GameManager gm = TaLaDealt();
            // The bot (noPlayer 0) throws the 7 of suit 3 (27), which tester1's two 7s can take.
            // Once eaten, it moves from the bot's throws into CardEat and the hand. CanThrowCard
            // then returns -1 for a 7 bound to it and 0 for the free 9.
            Push("PLAYER_THROW_CARD", "{\"noPlayer\":0,\"cardInAction\":" + C(7, 3) + "}", () => gm._players[1].CardThrow.Count == 1);
            Push("NEXT_PLAYER", "{\"noPlayer\":1}", () => gm._btnAnBai.activeSelf);
            Game.Do("call ButtonManager.AnBai_OnClick");
            Game.Until(() => gm._players[0].CardEat.Contains(C(7, 3)), "the eaten card");
            Assert.Contains(C(7, 3), gm._players[0].CardInHand);
            Assert.Empty(gm._players[1].CardThrow);
            Assert.Equal(-1, gm.CanThrowCard(C(7)));
            Assert.Equal(0, gm.CanThrowCard(C(9, 2)));

            // The 9 alone is no phỏm. Tapping it again deselects it, and the two 7s are enough for
            // HaBai to lay down 7-7-7 with the eaten card.
            Tap(gm._cards[C(9, 2) - 1]);
            Game.Do("call ButtonManager.HaBai_OnClick");
            Assert.Equal("Phỏm bạn chọn không hợp lệ", Modal());
            Tap(gm._cards[C(9, 2) - 1]);
            Tap(gm._cards[C(7) - 1]);
            Tap(gm._cards[C(7, 2) - 1]);
            Game.Do("call ButtonManager.HaBai_OnClick");
            Game.Until(() => gm._players[0].CardFlip.Count == 1, "the phỏm laid down");
            Assert.Equal(new[] { C(7), C(7, 2), C(7, 3) }, gm._players[0].CardFlip[0].OrderBy(n => n));
            Assert.DoesNotContain(C(7, 3), gm._players[0].CardInHand);
        }

        [Fact]
        public void TaLaSendACardToAnotherPlayersPhom()
        {
            TL.GameManager gm = TaLaDealt();
            // The bot lays down 8-9-10 of suit 3. tester1's three throws (the 2s) and its own
            // 3-4-5 phỏm follow, then it is tester1's turn.
            Push("PLAYER_FLIP_CARD", "{\"noPlayer\":0,\"cardFlip\":[{\"cardFlipPhom\":[" + C(8, 3) + "," + C(9, 3) + "," + C(10, 3) + "]}]}", () => gm._players[1].CardFlip.Count == 1);
            foreach (int n in new[] { C(2), C(2, 2), C(2, 3) })
                Push("PLAYER_THROW_CARD", "{\"noPlayer\":1,\"cardInAction\":" + n + "}", () => gm._players[0].CardThrow.Contains(n));
            Push("PLAYER_FLIP_CARD", "{\"noPlayer\":1,\"cardFlip\":[{\"cardFlipPhom\":[" + C(3) + "," + C(4) + "," + C(5) + "]}]}", () => gm._players[0].CardFlip.Count == 1);
            Push("NEXT_PLAYER", "{\"noPlayer\":1}", () => gm._curNoPlayer == 1);
            // The Q of suit 4 fits no laid phỏm and is refused; the J of suit 3 (43) extends the
            // bot's run to four cards.
            Tap(gm._cards[C(12, 4) - 1]);
            Game.Do("call ButtonManager.GuiBai_OnClick");
            Assert.Equal("Lá bài bạn chọn không hợp lệ", Modal());
            Tap(gm._cards[C(12, 4) - 1]);
            Tap(gm._cards[C(11, 3) - 1]);
            Game.Do("call ButtonManager.GuiBai_OnClick");
            Game.Until(() => gm._players[1].CardFlip[0].Count == 4, "the card sent");
            Assert.Contains(C(11, 3), gm._players[1].CardFlip[0]);
            Assert.DoesNotContain(C(11, 3), gm._players[0].CardInHand);
        }

        [Fact]
        public void TaLaAutoSortPutsThePhomFirst()
        {
            TL.GameManager gm = TaLaDealt();
            // The hand is reversed first; XepBai then puts the 3-4-5 run first and the two 7s
            // next.
            gm._players[0].CardInHand.Reverse();
            Game.Do("call ButtonManager.XepBai_OnClick");
            Assert.Equal(new[] { C(3), C(4), C(5) }, gm._players[0].CardInHand.Take(3));
            Assert.Equal(new[] { C(7), C(7, 2) }, gm._players[0].CardInHand.Skip(3).Take(2).OrderBy(n => n));
        }

        [Fact]
        public void TaLaFindsThePhomOfAHand()
        {
            TL.GameManager gm = Join<TL.GameManager>("Casino_TaLa", GameConfig.SCENE_TALA_GAME);
            // XepCacPhom returns a list of arrangements and the test takes the last one; the eaten
            // list names cards taken from others.
            TL.CardSort Best(int[] cards, params int[] eaten) => gm.XepCacPhom(cards.ToList(), eaten.ToList()).Last();
            // Normalises phỏm to sorted strings in sorted order, so comparisons ignore order both
            // inside and between phỏm.
            IEnumerable<string> Phom(IEnumerable<IEnumerable<int>> phom) => phom.Select(f => string.Join(",", f.OrderBy(n => n))).OrderBy(x => x);

            // Run 3-4-5 and three 7s, leaving the 9 of suit 2 loose in Le.
            TL.CardSort s = Best(new[] { C(3), C(4), C(5), C(7), C(7, 2), C(7, 3), C(9, 2) });
            Assert.Equal(Phom(new[] { new[] { C(3), C(4), C(5) }, new[] { C(7), C(7, 2), C(7, 3) } }), Phom(s.Phom));
            Assert.Equal(new[] { C(9, 2) }, s.Le);
            // 7 of suit 1 goes to the run so that both phỏm hold
            s = Best(new[] { C(5), C(6), C(7), C(7, 2), C(7, 3), C(7, 4) });
            Assert.Equal(2, s.Phom.Count);
            Assert.Empty(s.Le.Concat(s.Ca.SelectMany(c => c)));
            // A-2-3 is a run, Q-K-A is not; a cạ is two cards waiting for a third
            Assert.Single(Best(new[] { C(1, 2), C(2, 2), C(3, 2) }).Phom);
            // With Q, K, A and two 8s nothing forms a phỏm, and the 8s show up among Ca.
            s = Best(new[] { C(12), C(13), C(1), C(8), C(8, 2) });
            Assert.Empty(s.Phom);
            Assert.Contains(s.Ca, c => c.OrderBy(n => n).SequenceEqual(new[] { C(8), C(8, 2) }));
            // two eaten cards may not share a phỏm
            s = Best(new[] { C(7), C(7, 2), C(7, 3) }, C(7), C(7, 2));
            Assert.Empty(s.Phom);
            // With 6 and 8 added, the two eaten 7s can be split: one completes 6-7-8 and the other
            // joins the 7s of suits 3 and 4.
            s = Best(new[] { C(7), C(7, 2), C(7, 3), C(7, 4), C(6), C(8) }, C(7), C(7, 2));
            Assert.Equal(Phom(new[] { new[] { C(6), C(7), C(8) }, new[] { C(7, 2), C(7, 3), C(7, 4) } }), Phom(s.Phom));
        }

        [Fact]
        public void TaLaThrowAndSendChecks()
        {
            // Builds state by editing the seats' lists directly, without server events. An eaten 7
            // (27) makes both it and the 7 of suit 2 unthrowable (-1), while a 3 stays throwable
            // (0); sending returns -2 while nothing is laid down.
            TL.GameManager gm = TaLaDealt();
            TL.Player me = gm._players[0], bot = gm._players[1];
            me.CardEat.Add(C(7, 3));
            me.CardInHand.Add(C(7, 3));
            Assert.Equal(-1, gm.CanThrowCard(C(7, 3)));
            Assert.Equal(-1, gm.CanThrowCard(C(7, 2)));
            Assert.Equal(0, gm.CanThrowCard(C(3)));
            Assert.Equal(-2, gm.CanSendCard(C(3)));
            // With three throws made and no phỏm laid, the 3 is refused with -2 as well.
            me.CardThrow.AddRange(new[] { C(2), C(2, 2), C(2, 3) });
            Assert.Equal(-2, gm.CanThrowCard(C(3)));

            // Laying the 7s and taking them out of the hand lets the 3 be thrown and the J of suit
            // 3 be sent, both with 0.
            me.CardFlip.Add(new List<int> { C(7), C(7, 2), C(7, 3) });
            me.CardInHand.RemoveAll(me.CardFlip[0].Contains);
            Assert.Equal(0, gm.CanThrowCard(C(3)));
            Assert.Equal(0, gm.CanSendCard(C(11, 3)));

            bot.CardFlip.Add(new List<int> { C(8, 3), C(9, 3), C(10, 3) });
            // Against the bot's 8-9-10 of suit 3, only the J and Q of suit 3 can be sent. Both go
            // to server seat 0 (the bot) and its phỏm 0, while the Q of suit 4 is left out.
            List<TL.CardSend> send = gm.GuiBaiNew(new List<int> { C(12, 3), C(11, 3), C(12, 4) });
            Assert.Equal(new[] { C(11, 3), C(12, 3) }, send.Select(x => x.CardToSend).OrderBy(n => n));
            Assert.All(send, x => Assert.True(x.SendToNoPlayer == 0 && x.IndexOfPhom == 0));
        }

        // ---------------- TLMN, Xì Tố: the seats ----------------

        [Theory]
        [InlineData("Casino_TLMN", "TLMN Game")]
        [InlineData("Casino_TLMNSoLo", "TLMNSolo Game")]
        public void TlmnSeatPassOwnerExtraInfoAndLeave(string zone, string scene)
        {
            Join<Component>(zone, scene);
            // Only the first TLMN seat found in the scene is exercised, by calling its members
            // directly.
            Casino.TLMN.Player seat = UnityEngine.Object.FindObjectsOfType<Casino.TLMN.Player>().First();
            Image Avatar() => seat.imgAvatar.transform.Find("Image").GetComponent<Image>();
            seat.IsReady = true;
            seat.CardInHand.Add(C(5));
            // SetPlayerExtraInfo(2, true, true, true) sets seat number 2, confirms the seat, shows
            // the pass and owner marks, dims the avatar to 0.5 and clears the hand.
            seat.SetPlayerExtraInfo(2, true, true, true);
            Assert.Equal(2, seat.NoPlayer);
            Assert.True(seat.IsConfirm && seat.imgBoLuot.gameObject.activeSelf && seat.imgChuPhong.gameObject.activeSelf);
            Assert.Equal(0.5f, Avatar().color.a);
            Assert.Empty(seat.CardInHand);
            // Clearing BoLuot restores full alpha and hides the pass mark. Leave then resets the
            // number to -1 and every flag, hiding the seat and its card back.
            seat.BoLuot = false;
            Assert.Equal(1f, Avatar().color.a);
            Assert.False(seat.imgBoLuot.gameObject.activeSelf);
            seat.Leave();
            Assert.Equal(-1, seat.NoPlayer);
            Assert.False(seat.IsConfirm || seat.IsReady || seat.gameObject.activeSelf || seat.cardBack.activeSelf);
        }

        [Fact]
        public void XiToSeatShowsBetActionOwnerAndCards()
        {
            Casino.XiTo.GameManager gm = Join<Casino.XiTo.GameManager>("Casino_XiTo", GameConfig.SCENE_XITO_GAME);
            // A Xì Tố table starts with GameCash 1000.
            Assert.Equal(1000, gm.GameCash);
            Casino.XiTo.Player seat = UnityEngine.Object.FindObjectsOfType<Casino.XiTo.Player>().First();
            // Seat number 3 with cards 17, 46 and 0, a 3000 bet, action TO and the owner flag. The
            // first card is dimmed, the 0 shows only a back, the unused fourth slot stays off, and
            // 46 uses the "qden" sprite.
            seat.SetPlayerExtraInfo(3, new List<int> { C(5), C(12, 2), 0 }, 3000, Casino.XiTo.ActionType.TO, true);
            Assert.True(seat.imgChuPhong.gameObject.activeSelf && seat.TotalBet.activeSelf && seat.imgAction.gameObject.activeSelf);
            Assert.Equal("tố", seat.imgAction.GetComponentInChildren<Text>().text);
            Assert.Equal(0.5f, seat.cardsArray[0].cardFront.GetChild(0).GetComponent<Image>().color.a);
            Assert.True(seat.cardsArray[2].cardBack.gameObject.activeSelf && !seat.cardsArray[2].cardFront.gameObject.activeSelf);
            Assert.False(seat.cardsArray[3].gameObject.activeSelf);
            Assert.Equal("qden", seat.cardsArray[1].cardFront.GetChild(0).GetComponent<Image>().sprite.name);
            // By 1.2 s the bet text (3000 formatted with N0 under the current culture) and its
            // chip sprite are shown; 1 s later the action label is gone.
            Engine.Run(1.2f);
            Assert.Equal(3000.ToString("N0"), seat.TotalBet.transform.GetChild(0).GetComponent<Text>().text);
            Assert.Equal("tien1", seat.TotalBet.transform.GetChild(1).GetComponent<Image>().sprite.name);
            Engine.Run(1f);
            Assert.False(seat.imgAction.gameObject.activeSelf);
            seat.Leave();
            Assert.False(seat.TotalBet.activeSelf || seat.cardsArray[0].gameObject.activeSelf || seat.gameObject.activeSelf);
        }

        // admin1 ("Quản Trị") sits down after tester1, the owner: both seats show name and cash; admin1 leaves, its seat empties.
        [Theory]
        [InlineData("Casino_TLMN", "TLMN Game")]
        [InlineData("Casino_TLMNSoLo", "TLMNSolo Game")]
        [InlineData("Casino_XiTo", "XiTo Game")]
        public void TlmnAndXiToSeatTheRoomsUsers(string zone, string scene)
        {
            Join<Component>(zone, scene);
            // All seats under the GameManager-tagged object, inactive ones included, in hierarchy
            // order; seat 0 is tester1's.
            BasePlayer[] seats = GameObject.FindGameObjectWithTag("GameManager").GetComponentsInChildren<BasePlayer>(true);
            ISFSObject p = new SFSObject();
            p.PutBool("isplayrandom", true);
            p.PutUtfString("randomGroupName", "1");
            // admin1 joins with the same random-table request. It shows as "Quản Trị" with
            // 50,000,000 in friendly format, and only tester1, who joined first, has the owner
            // mark.
            SmartFox other = Seated("admin1", zone, p);
            Game.Until(() => seats[1].gameObject.activeSelf, "admin1 seated");
            Assert.Equal(new[] { "tester1", "admin1" }, seats.Take(2).Select(x => x.UserName));
            Assert.Equal("Quản Trị", seats[1].txtName.text);
            Assert.Equal(Commons.GetFriendlyNumber(50000000), seats[1].txtCash.text);
            Assert.Equal(new[] { true, false }, seats.Take(2).Select(x => x.transform.Find("imgChuPhong").gameObject.activeSelf));
            // When admin1 disconnects, its seat must hide again.
            other.Disconnect();
            Game.Until(() => !seats[1].gameObject.activeSelf, "admin1 gone");
        }

        // ---------------- The toolbar ----------------

        [Theory]
        [InlineData("Casino_MauBinh", "MauBinh Game", "MauBinh")]
        [InlineData("Casino_SamLoc", "SamLoc Game", "SamLoc")]
        [InlineData("Casino_SamLocSoLo", "SamLocSolo Game", "SamLoc")]
        [InlineData("Casino_TaLa", "TaLa Game", "TaLa")]
        public void TheToolbarChatScreenshotTopUpSettingsAndBack(string zone, string scene, string game)
        {
            Join<Component>(zone, scene);
            // All four toolbar buttons are pressed in one Do; the SamLocSolo table saves its
            // screenshot under "SamLoc".
            Game.Do("call ButtonManager.Chat_OnClick", "call ButtonManager.Camera_OnClick", "call ButtonManager.Setting_OnClick", "call ButtonManager.NapTien_OnClick");
            Assert.True(UnityEngine.Object.FindObjectOfType<ChatManager>()._panelContent.activeSelf);
            CaptureScreen capture = UnityEngine.Object.FindObjectOfType<CaptureScreen>();
            // 0.1 s more lets the screenshot be written before its name and file are checked.
            Game.Do("wait 0.1");
            Assert.StartsWith(game + "_", capture.filename);
            Assert.True(capture.panel.activeSelf && File.Exists(Path.Combine(Application.persistentDataPath, capture.filename)));
            Assert.True(UnityEngine.Object.FindObjectOfType<SettingDialog>().panel.activeSelf);
            // With no hand running, Back goes straight to the lobby.
            Game.Do("call ButtonManager.Back_OnClick");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "RoomLobby");
        }
    }
}
