/*
 * Drives the in-game mini-games (TaiXiu, PokerMini and VongQuayMM) through the shell. Each test
 * logs in, opens a game from the MiniGameManager menu, pushes server messages to the user tester1
 * and then reads the game's UI components to check what was shown. OpenTaiXiu and OpenPoker build
 * on Open and Run and block until the pushed state is visible, so each test starts from a known
 * round. Record replaces the server's log with a fresh writer, so only traffic after that call can
 * be inspected; for that reason the tests call it after the opening pushes.
 */
using System.IO;
using System.Linq;
using Casino.PokerMini;
using Casino.TaiXiuMini;
using Casino.VongQuayMM;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
    /// <summary>
    /// Shares the "game" collection with XocDiaTaiXiuTests, so xUnit never runs these tests in
    /// parallel with those, which act on the same scene and server.
    /// </summary>
    [Collection("game")]
    public class MiniGamesTests
    {
        /// <summary>
        /// A TaiXiu state with timeRemain 30, xiu holding 300000 from 3 users, tai holding 200000
        /// from 2, and one history row whose result '126' sums to 9. Tests build variants with
        /// string.Replace, so the exact substrings 'gold' and 'result':'126'} must stay in it.
        /// </summary>
        const string State = "{'currencyCode':'gold','betCashList:double[]':[1000,5000,10000,50000,100000,500000,1000000],'xiuTotalCash:double':300000,'taiTotalCash:double':200000,"
            + "'xiuTotalUser':3,'taiTotalUser':2,'gameStop':1,'gameState':1,'timeRemain:float':30,'timeWaiting:float':40,'historyList':[{'phienID':99,'thoiGian':'09:58','result':'126'}]}";

        // Logs in, brings the mini-game canvas (as "Games" does) and opens one game from its menu.
        static T Open<T>(string button) where T : Component
        {
            Game.Login();
            MiniGameManager.Show();
            Game.Do("call MiniGameManager." + button);
            // FindObjectOfType returns the first live component of type T, or null if the button
            // opened none, in which case the caller fails on first use.
            return Object.FindObjectOfType<T>();
        }

        static void Run(params string[] lines)
        {
            // Single quotes are turned into double quotes before Shell.Execute runs the line, so
            // the JSON here needs no escaping. A reply containing "no " fails the test at that
            // line, and the later lines are not run.
            foreach (string line in lines)
                Assert.DoesNotContain("no ", Shell.Execute(line.Replace('\'', '"')));
        }

        static TaiXiuMiniManager OpenTaiXiu()
        {
            TaiXiuMiniManager txm = Open<TaiXiuMiniManager>("TaiXiu_OnClick");
            Run("push tester1 TAIXIU_GAME_STATE " + State);
            // The xiu user count "(3)" comes from xiuTotalUser 3 in State, so this wait shows the
            // push has been applied before the test goes on.
            Game.Until(() => txm.txtXiuTotalUser.text == "(3)", "the game state");
            return txm;
        }

        // What the client sent to the server, while recording.
        static StringWriter Record()
        {
            StringWriter log = new StringWriter();
            // Synchronized makes writes from the server side and the test's reads go through one
            // lock, and only messages sent after this call reach the new writer.
            Shell.Server.Log = TextWriter.Synchronized(log);
            return log;
        }

        static string[] Texts(Transform t, int child)
        {
            // For each direct child row of t, in hierarchy order, reads the Text on that row's
            // child at index child. A row without that child throws.
            return t.Cast<Transform>().Select(r => r.GetChild(child).GetComponent<Text>().text).ToArray();
        }

        // The win/loss popups shown.
        static string[] Popups()
        {
            // Collects every active Text under the object tagged MiniMessageManager, so a test
            // that compares the whole array also proves no other popup is showing.
            return GameObject.FindGameObjectWithTag("MiniMessageManager").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        [Fact]
        public void MenuOpensClosesIgnoresADragAndOpensEachGame()
        {
            Game.Login();
            MiniGameManager.Show();
            MiniGameManager menu = Object.FindObjectOfType<MiniGameManager>();
            // Two clicks open and then close the menu, and the 0.4 s wait lets the scale settle
            // before it is read.
            Run("call MiniGameManager.Menu_OnClick", "call MiniGameManager.Menu_OnClick", "wait 0.4");
            Assert.Equal(Vector3.zero, menu.MenuDetail.transform.localScale);
            // The drag moves the menu to (120, 80), and the click that ends the drag must leave
            // the menu closed, so a drag is not taken as a tap.
            Run("call MiniGameManager.Menu_OnBeginDrag", "mouse 120 80", "call MiniGameManager.Menu_OnDrag", "call MiniGameManager.Menu_OnClick", "wait 0.4");
            Assert.Equal(new Vector3(120, 80, 0), menu.transform.position);
            Assert.Equal(Vector3.zero, menu.MenuDetail.transform.localScale);
            Run("call MiniGameManager.Menu_OnClick", "wait 0.4");
            Assert.Equal(Vector3.one, menu.MenuDetail.transform.localScale);
            // Opening every game also closes the menu, and each of the three panels ends at full
            // scale.
            Run("call MiniGameManager.TaiXiu_OnClick", "call MiniGameManager.PokerMini_OnClick", "call MiniGameManager.VQMM_OnClick", "wait 0.4");
            Assert.Equal(Vector3.zero, menu.MenuDetail.transform.localScale);
            Assert.All(new[] { menu.taiXiuMini.taiXiuMiniPanel, menu.pokerMini.pokerMiniPanel, menu.vqmmMini.vqmmPanel }, p => Assert.Equal(Vector3.one, p.transform.localScale));
        }

        [Fact]
        public void TaiXiuShowsTheRoundFromTheServer()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            // 200000 and 300000 are shown short as "200K" and "300K". The player cash line is part
            // of the wait so that it has been filled before it is compared.
            Game.Until(() => txm.txtTaiTotalCash.text == "200K" && txm.txtPlayerCash.text == "1M", "totals");
            // timeRemain 30 counts down while the test waits, so any value from 27 to 30 is
            // accepted.
            Assert.InRange(int.Parse(txm.txtTimer.text), 27, 30);
            Assert.Equal("(2)", txm.txtTaiTotalUser.text);
            Assert.Equal("300K", txm.txtXiuTotalCash.text);
            Assert.Equal("Đang đặt cược", txm.msgBox.txtMessage.text);
        }

        [Fact]
        public void TaiXiuOnSilverShowsTheSilverCash()
        {
            // Open is used directly because OpenTaiXiu would push the gold state and wait on it.
            // Here only the currency code changes, and the player cash must switch to "50K".
            TaiXiuMiniManager txm = Open<TaiXiuMiniManager>("TaiXiu_OnClick");
            Run("push tester1 TAIXIU_GAME_STATE " + State.Replace("'gold'", "'silver'"));
            Game.Until(() => txm.txtPlayerCash.text == "50K", "the silver cash");
        }

        [Fact]
        public void TaiXiuBetsOnTai()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            StringWriter log = Record();
            // Indices 1 and 0 of betCashList are 5000 and 1000, and the amount field must read
            // their sum, 6000, before anything is sent.
            Run("call TaiXiuMiniManager.Bet_OnClick 1", "call TaiXiuMiniManager.Bet_OnClick 0");
            Assert.Equal("6000", txm.txtCashBetTai.text);
            Run("call TaiXiuMiniManager.SendBet");
            // The user's tai stake of 6000 shows as "6K". The new tai total and the "(12)" user
            // count come from the server's answer.
            Game.Until(() => txm.txtTaiUserBetCash.text == "6K" && txm.txtTaiTotalCash.text == "1.5M", "the bet");
            // The logged request must carry kieuCuoc as an int 0 for this tai bet.
            Assert.Contains("\"kieuCuoc\":{\"t\":\"int\",\"v\":0}", log.ToString());
            Assert.Equal("(12)", txm.txtTaiTotalUser.text);
        }

        [Theory]
        [InlineData("call TaiXiuMiniManager.AddTextCash 5", "Cược tối thiếu là 10 Gold")]
        [InlineData("call TaiXiuMiniManager.Bet_OnClick 6", "Không đủ Gold để chơi!")]
        [InlineData("call TaiXiuMiniManager.Bet_OnClick 1|push tester1 TAIXIU_GAME_WAITING {'timeWaiting:float':20}|wait 0.3", "Chờ chơi")]
        public void TaiXiuChecksTheBetBeforeSending(string steps, string message)
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            StringWriter log = Record();
            Run(steps.Split('|'));
            Run("call TaiXiuMiniManager.SendBet", "wait 0.3");
            Assert.Equal(message, txm.msgBox.txtMessage.text);
            Assert.DoesNotContain("TAIXIU_DAT_CUOC", log.ToString());
        }

        [Fact]
        public void TaiXiuShowsTheResult()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            Run("push tester1 TAIXIU_GAME_FINISH {'phienID':100,'thoiGian':'10:00','result':'456','userCashAffect:double':5000}");
            // '456' sums to 15, which the timer shows as the result. Up to 10 s are allowed.
            Game.Until(() => txm.txtTimer.text == "15 điểm", "the result", 10);
            // The history then holds the old '126' (9, xiu) and the new '456' (15, tai), in that
            // order.
            Assert.Equal(new[] { "tx_ls_xiu", "tx_ls_tai" }, txm.panelHistoryDetail.transform.Cast<Transform>().Select(r => r.GetComponent<Image>().sprite.name));
            // userCashAffect 5000 is the first popup, formatted with the current culture's group
            // separator, so the expected text is built the same way.
            Assert.Equal(string.Format("+{0:N0}", 5000), Popups()[0]);
        }

        [Fact]
        public void DiceOfTenOrLessAreXiuAndMoreAreTai()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            // The one history row is replaced by four: '111' (3) and '334' (10) must show xiu, and
            // '335' (11) and '666' (18) must show tai.
            Run("push tester1 TAIXIU_GAME_STATE " + State.Replace("'result':'126'}", "'result':'111'},{'phienID':1,'result':'334'},{'phienID':2,'result':'335'},{'phienID':3,'result':'666'}"));
            Game.Until(() => txm.panelHistoryDetail.transform.childCount == 4, "the history");
            Assert.Equal(new[] { "tx_ls_xiu", "tx_ls_xiu", "tx_ls_tai", "tx_ls_tai" }, txm.panelHistoryDetail.transform.Cast<Transform>().Select(r => r.GetComponent<Image>().sprite.name));
        }

        [Fact]
        public void TaiXiuShowsHistoryDetailRankAndBetHistory()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            // Only one row exists, the phienID 99 row whose '126' sums to the 9 points expected
            // below.
            Run("call TaiXiuMiniHistory.ViewDetail_OnClick");
            HistoryDetailManager detail = txm.historyDetailManager;
            Game.Until(() => detail.goContentPanel.activeSelf, "the detail");
            Assert.Equal("Phiên #99", detail.txtPhien.text);
            Assert.Equal("9 điểm - XỈU", detail.txtScore.text);
            // The bettor names, the rank list and the bet history line are filled from the test
            // server's answers.
            Assert.Equal("Quản Trị", Texts(detail.goXiuContent.transform.GetChild(0), 1)[0]);
            Run("call TaiXiuMiniManager.GetRank_OnClick");
            Game.Until(() => txm.rankPanel.goRankPanel.activeSelf, "the rank");
            Assert.Equal(new[] { "Quản Trị", "Tester Một" }, Texts(txm.rankPanel.goRankContent.transform.GetChild(0), 2));
            Run("call TaiXiuMiniManager.GetBetHistory_OnClick");
            Game.Until(() => txm.betHistoryPanel.goHistoryPanel.activeSelf, "the bet history");
            Assert.Equal("Phiên #1001: đặt Tài 1.000, thắng 2.000", Texts(txm.betHistoryPanel.goHistoryContent.transform.GetChild(0), 2)[0]);
        }

        [Fact]
        public void TaiXiuRowsDroppedByANewStateTakeNoMoreAnswers()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            // Keeps the row made by the first state push.
            TaiXiuMiniHistory old = txm.panelHistoryDetail.GetComponentInChildren<TaiXiuMiniHistory>();
            Run("push tester1 TAIXIU_GAME_STATE " + State);
            // Pushing the same state again rebuilds the rows, and Unity's == then reports the
            // destroyed row as null.
            Game.Until(() => old == null, "the new rows");
            Run("call TaiXiuMiniHistory.ViewDetail_OnClick");
            Game.Until(() => txm.historyDetailManager.goContentPanel.activeSelf, "the detail");
            // The old row is destroyed but still readable as a C# object, and it must not receive
            // the detail answer meant for the new row.
            Assert.Empty(old.xiuCuocList);
        }

        [Fact]
        public void TaiXiuChat()
        {
            TaiXiuMiniManager txm = OpenTaiXiu();
            // set fills the chat field and SendChat posts it. The row must show the sender's
            // display name before the text.
            Run("set TaiXiuMiniManager.txtChat Xin chào", "call TaiXiuMiniManager.SendChat");
            Game.Until(() => txm.RectChatContent.childCount == 1, "the chat row");
            ChatEntity row = txm.RectChatContent.GetComponentInChildren<ChatEntity>();
            Assert.Equal("Tester Một: Xin chào", row.playerName.text + ": " + row.chatText.text);
        }

        static PokerMiniManager OpenPoker()
        {
            PokerMiniManager pm = Open<PokerMiniManager>("PokerMini_OnClick");
            // Six jar amounts are pushed, and the first one, 100000, is shown for the first stake.
            // It is formatted with N0 so that the expected text matches the culture.
            Run("push tester1 POKER_MINI_GOLD_BAGS {'pokerMiniGoldBags:double[]':[100000,200000,300000,400000,500000,600000]}");
            Game.Until(() => pm.txtQuyMiniPoker.text == string.Format("{0:N0}", 100000), "the jars");
            return pm;
        }

        [Fact]
        public void PokerSpinDrawsTheServersCardsAndPaysOnceAfterReopening()
        {
            PokerMiniManager pm = OpenPoker();
            // Pressing PokerMini_OnClick again while the game is open is the reopening. The single
            // popup asserted below shows the win is paid only once.
            Run("call MiniGameManager.PokerMini_OnClick", "call PokerMiniManager.Spin");
            Game.Until(() => pm.imgChoGat.gameObject.activeSelf && pm.msgTenChi.txtMessage.text == "Hai đôi", "the spin", 10);
            // Only cards resting near y = 0 form the dealt row, and sorting by x gives their order
            // from left to right.
            Card[] row = pm.panelCards.GetComponentsInChildren<Card>().Where(c => Mathf.Abs(c.transform.localPosition.y) < 0.5f).OrderBy(c => c.transform.localPosition.x).ToArray();
            Assert.Equal(new[] { 52, 49, 26, 27, 8 }, row.Select(c => c.cardNumber));
            Assert.Equal(new[] { "kdo", "kden", "7den", "7do", "2do" }, row.Select(c => c.So.sprite.name));
            Assert.Equal(new[] { string.Format("+{0:N0}", 200) }, Popups());
        }

        [Fact]
        public void PokerStakeCurrencyAndJars()
        {
            PokerMiniManager pm = OpenPoker();
            StringWriter log = Record();
            // Chooses the 10K stake and switches to silver, then pushes two jar updates. Rank 4 in
            // silver matches the new choice; rank 0 in gold must not replace it. The waits let the
            // shown values settle.
            Run("call PokerMiniManager.BtnBetChange_OnClick 10", "call PokerMiniManager.BtnCurrencyChange_OnClick",
                "push tester1 POKER_MINI_JAR_UPDATE {'pokerMiniBetRank':4,'goldUpdateAmt:double':555000,'goldUpdateCurrencyCode':'silver'}",
                "push tester1 POKER_MINI_JAR_UPDATE {'pokerMiniBetRank':0,'goldUpdateAmt:double':111000,'goldUpdateCurrencyCode':'gold'}", "wait 1.2");
            Assert.Equal("10K", pm.btnBet10.GetComponentInChildren<Text>().text);
            Assert.Equal(string.Format("{0:N0}", 555000), pm.txtQuyMiniPoker.text);
            Run("call PokerMiniManager.Spin", "wait 0.3");
            // Rank 4 is what the 10K stake is sent as.
            Assert.Contains("\"pokerMiniBetRank\":{\"t\":\"int\",\"v\":4}", log.ToString());
            Assert.Contains("\"currencyCode\":{\"t\":\"utf\",\"v\":\"silver\"}", log.ToString());
            // A fresh GOLD_BAGS push resets the stake to rank 0 with the "100" label and shows the
            // first jar again.
            Run("push tester1 POKER_MINI_GOLD_BAGS {'pokerMiniGoldBags:double[]':[100000,200000,300000,400000,500000,600000]}", "wait 1.2");
            Assert.Equal(new object[] { 0, "100", string.Format("{0:N0}", 100000) }, new object[] { pm.betRank, pm.btnBet1.GetComponentInChildren<Text>().text, pm.txtQuyMiniPoker.text });
        }

        [Fact]
        public void PokerAutoSpinRepeatsUntilAFailure()
        {
            PokerMiniManager pm = OpenPoker();
            StringWriter log = Record();
            Run("call PokerMiniManager.BtnAutoSpin_OnClick", "call PokerMiniManager.BtnBetChange_OnClick 100");
            // Splitting on the command name gives three parts once two spin requests have been
            // logged. Up to 15 s are allowed.
            Game.Until(() => log.ToString().Split("POKER_MINI_SPIN").Length == 3, "two spins", 15);
            // The stake change made during auto spin is ignored, so the rank stays 0.
            Assert.Equal(0, pm.betRank);
            // A spin answer with status false must stop auto spin and show its message.
            Run("push tester1 POKER_MINI_SPIN {'status':false,'message':'Không đủ tiền'}", "wait 0.3");
            Assert.False(pm.isAutoSpin);
            Assert.Equal("Không đủ tiền", pm.msgBox.txtMessage.text);
        }

        [Fact]
        public void PokerBetAndJackpotHistories()
        {
            PokerMiniManager pm = OpenPoker();
            Run("call PokerMiniManager.GetBetHistory_OnClick", "call PokerMiniManager.GetNoHuHistory_OnClick");
            // Both panels open together. Bet rows hold their result in child 1 and jackpot rows
            // the winner's name in child 0, all from the test server.
            Game.Until(() => pm.noHuHistoryPanel.goHistoryPanel.activeSelf && pm.betHistoryPanel.goHistoryPanel.activeSelf, "the histories");
            Assert.Equal(new[] { "Thắng 2K", "Thua -1K" }, Texts(pm.betHistoryPanel.goHistoryContent.transform.GetChild(0), 1));
            Assert.Equal(new[] { "Quản Trị" }, Texts(pm.noHuHistoryPanel.goHistoryContent.transform.GetChild(0), 0));
        }

        [Fact]
        public void WheelStopsAtTheServersItemAndShowsTheWin()
        {
            VongQuayMayManManager vq = Open<VongQuayMayManManager>("VQMM_OnClick");
            // The pushed jar of 250000 is later shown unformatted.
            Run("push tester1 VQMM_GAME_STATE {'goldBag:double':250000}", "call VongQuayMayManManager.Spin");
            Game.Until(() => vq.inAction, "the spin");
            // The centre button stays disabled while the wheels turn.
            Assert.False(vq.centerButton.interactable);
            // Both wheels, inAction and inAction2, must stop within 30 s.
            Game.Until(() => !vq.inAction && !vq.inAction2, "the stop", 30);
            // item k stops within 18 degrees of 360 - 36k, its sector lit; the second wheel's items are 11..20
            Assert.InRange(vq.wheel1.transform.localRotation.eulerAngles.z, 252 - 18, 252 + 18);
            // Wheel 1 stops at k = 3: 360 - 36*3 = 252, and only sector index 3 is lit.
            Assert.Equal(new[] { 3 }, vq.sectors.Select((s, i) => s.enabled ? i : -1).Where(i => i >= 0));
            // Wheel 2 stops at index 4: 360 - 36*4 = 216.
            Assert.InRange(vq.wheel2.transform.localRotation.eulerAngles.z, 216 - 18, 216 + 18);
            Assert.Equal(new[] { 4 }, vq.sectors2.Select((s, i) => s.enabled ? i : -1).Where(i => i >= 0));
            Assert.True(vq.centerButton.interactable);
            Assert.Equal(new[] { string.Format("+{0:N0}", 5000) }, Popups());
            Assert.Equal("250000", vq.txtQuyVQMM.text);
        }

        [Fact]
        public void WheelHistories()
        {
            VongQuayMayManManager vq = Open<VongQuayMayManManager>("VQMM_OnClick");
            Run("call VongQuayMayManManager.GetBetHistory_OnClick", "call VongQuayMayManManager.GetNoHuHistory_OnClick");
            // Bet rows hold their line in child 1 and jackpot rows the name in child 0, as in the
            // poker test.
            Game.Until(() => vq.noHuHistoryPanel.goHistoryPanel.activeSelf && vq.betHistoryPanel.goHistoryPanel.activeSelf, "the histories");
            Assert.Equal("Phiên #1001: đặt Tài 1.000, thắng 2.000", Texts(vq.betHistoryPanel.goHistoryContent.transform.GetChild(0), 1)[0]);
            Assert.Equal(new[] { "Quản Trị" }, Texts(vq.noHuHistoryPanel.goHistoryContent.transform.GetChild(0), 0));
        }
    }
}
