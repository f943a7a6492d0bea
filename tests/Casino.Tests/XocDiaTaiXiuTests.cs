/*
 * Plays the XocDia and TaiXiu table games against a running SmartFox server. Each test opens its
 * own client, logs in (registering a new account unless a name is given), joins a room, and sets
 * that client as the game's connection before loading the table scene. Server pushes addressed to
 * the client's user name then drive rounds, results and histories, and the tests read the
 * GameManager, buttons and modal to check the response. Every client made is kept in clients and
 * disconnected in Dispose. The cash assertions assume a new account holds 10000.
 */
using System;
using System.Collections.Generic;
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
using Xunit;
using XocDia = Casino.XocDia;
using TaiXiu = Casino.TaiXiu;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    [Collection("game")]
    public class XocDiaTaiXiuTests : IDisposable
    {
        readonly List<SmartFox> clients = new List<SmartFox>();

        public void Dispose()
        {
            foreach (SmartFox c in clients)
                c.Disconnect();
        }

        // A client logged into a zone (a new account when user is null) and joined to a room through the server.
        SmartFox Client(string user, string zone, string roomParam, string roomValue)
        {
            SmartFox sfs = new SmartFox();
            clients.Add(sfs);
            // Connects to the configured default host and TCP port, allowing 5 s.
            sfs.Connect(new ConfigData { Host = Config.SFS_DEFAULT_HOST, Port = Config.SFS_DEFAULT_TCP_PORT, Zone = zone });
            Assert.True(SpinWait.SpinUntil(() => sfs.IsConnected, 5000), "connect");
            ISFSObject login = new SFSObject();
            // type chooses registration or login. The MD5 of the password goes in the parameters,
            // while the plain one goes into the LoginRequest.
            login.PutUtfString("type", user == null ? "register" : "login");
            login.PutUtfString("pass", Util.CalculateMD5Hash("123456"));
            sfs.Send(new LoginRequest(user ?? Game.NewName(), "123456", zone, login));
            ISFSObject join = new SFSObject();
            // Random play sends a flag plus the group name; any other parameter is sent as a
            // single string.
            if (roomParam == "isplayrandom") { join.PutBool("isplayrandom", true); join.PutUtfString("randomGroupName", roomValue); }
            else join.PutUtfString(roomParam, roomValue);
            sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", join));
            // Events are processed inside the wait so that the join answer is handled here. Up to
            // 5 s are allowed.
            Assert.True(SpinWait.SpinUntil(() => { sfs.ProcessEvents(); return sfs.LastJoinedRoom != null; }, 5000), "join");
            return sfs;
        }

        // Logs in, joins the table's room and loads its scene as the game list and the lobby do.
        SmartFox Enter(string zone, string user = null)
        {
            // XocDia joins a random table of the "xocdia" group, and other zones join the room
            // named GameConfig.ROOM_PARTNER_ID.
            SmartFox sfs = zone == "Casino_XocDia" ? Client(user, zone, "isplayrandom", "xocdia") : Client(user, zone, "taiXiuRoomName", GameConfig.ROOM_PARTNER_ID);
            // Starts from the Login scene, then makes the joined client the shared connection
            // before the zone's table scene loads, so the table runs on that session.
            Game.Start("Login");
            ConnectionManager.Connection = sfs;
            Util.LoadTableGame(zone);
            return sfs;
        }

        static void Push(SmartFox sfs, string cmd, string json)
        {
            // The server sends cmd with this JSON to the user this client logged in as.
            Shell.Server.Push(sfs.MySelf.Name, cmd, json);
        }

        static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // A round opens with the four chip levels.
        static XocDia.GameManager XocDiaTable(SmartFox sfs)
        {
            Push(sfs, "GAME_START", "{\"betCashList\": [100.0, 3000.0, 20000.0, 50000.0]}");
            XocDia.GameManager gm = Find<XocDia.GameManager>();
            // Bets are only placed once the state reaches DANG_CHOI, as BetsWaitForTheRound shows.
            Game.Until(() => gm._gameState == XocDia.GameState.DANG_CHOI, "betting");
            return gm;
        }

        static void Bets(XocDia.GameManager gm, int count, string door = "CuocChan_OnClick")
        {
            // Counts on from the bets already placed, so Bets(gm, 3) after two bets places one
            // more. Each click waits until the list grows past i, so bets are confirmed one at a
            // time.
            for (int i = gm._players[0].playerBetList.Count; i < count; i++)
            {
                Game.Do("call ButtonManager." + door);
                Game.Until(() => gm._players[0].playerBetList.Count > i, "bet " + i);
            }
        }

        [Fact]
        public void TheChosenChipLevelIsHighlighted()
        {
            Enter("Casino_XocDia");
            XocDia.GameManager gm = Find<XocDia.GameManager>();
            // Tells whether the named child of chip button i is active.
            Func<int, string, bool> on = (i, child) => gm._btnMucCuoc[i].transform.Find(child).gameObject.activeSelf;
            // The max chip, index 4, marks itself with Actived and a normal level with ImgBorder.
            // Choosing the other kind clears the first one's mark.
            Game.Do("call ButtonManager.CuocMax_OnClick");
            Assert.Equal(4, gm._userBetType);
            Assert.True(on(4, "Actived"));
            Game.Do("call ButtonManager.Cuoc_OnClick 2");
            Assert.Equal(2, gm._userBetType);
            Assert.True(on(2, "ImgBorder"));
            Assert.False(on(4, "Actived"));
            Game.Do("call ButtonManager.CuocMax_OnClick");
            Assert.False(on(2, "ImgBorder"));
        }

        [Fact]
        public void BetsOnTheSixDoorsAreShownOnTheBoard()
        {
            SmartFox sfs = Enter("Casino_XocDia");
            XocDia.GameManager gm = XocDiaTable(sfs);
            // Level 1 (3000) is used for the first three doors, then level 0 (100) for the last
            // three.
            Game.Do("call ButtonManager.Cuoc_OnClick 1");
            string[] doors = { "CuocChan_OnClick", "CuocLe_OnClick", "Cuoc4Sap_OnClick", "Cuoc3Sap1Ngua_OnClick", "Cuoc1Sap3Ngua_OnClick", "Cuoc4Ngua_OnClick" };
            for (int i = 0; i < 3; i++)
                Bets(gm, i + 1, doors[i]);
            Game.Do("call ButtonManager.Cuoc_OnClick 0");
            for (int i = 3; i < 6; i++)
                Bets(gm, i + 1, doors[i]);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, gm._players[0].playerBetList.Select(d => d.KieuCuoc));
            // Each door shows its own stake. The cash drops by 3*3000 + 3*100 = 9300, leaving
            // 10000 - 9300 = 700.
            Assert.Equal(new[] { "3K", "3K", "3K", "100", "100", "100" }, gm._txtCuaCuoc.Select(t => t.text));
            Assert.Equal(10000 - 9300, gm._players[0].UserCash);
        }

        [Fact]
        public void BetsWaitForTheRound()
        {
            SmartFox sfs = Enter("Casino_XocDia");
            XocDia.GameManager gm = Find<XocDia.GameManager>();
            // A click before the round opens places nothing, so the odd door bet placed afterwards
            // is the only one.
            Game.Do("call ButtonManager.CuocChan_OnClick");
            XocDiaTable(sfs);
            Bets(gm, 1, "CuocLe_OnClick");
            Assert.Equal(1, gm._players[0].playerBetList.Single().KieuCuoc);
        }

        [Theory]
        [InlineData(0, 2, "CuocChan_OnClick", "Bạn không đủ tiền để đặt cược")]
        [InlineData(10, 0, "Cuoc4Ngua_OnClick", "Tối đa được 10 lần đặt trong 1 ván")]
        [InlineData(6, 0, "DatGapDoi_OnClick", "Tối đa được 10 lần đặt trong 1 ván")]
        [InlineData(3, 1, "DatGapDoi_OnClick", "Bạn không đủ tiền để đặt cược X2")]
        public void TheClientChecksABetBeforeSendingIt(int bets, int level, string action, string message)
        {
            SmartFox sfs = Enter("Casino_XocDia");
            XocDia.GameManager gm = XocDiaTable(sfs);
            Game.Do("call ButtonManager.Cuoc_OnClick " + level);
            Bets(gm, bets);
            Game.Do("call ButtonManager." + action);
            Assert.Equal(message, Modal());
            // After the wait the count is unchanged, since the check stopped the request.
            Game.Do("wait 0.3");
            Assert.Equal(bets, gm._players[0].playerBetList.Count);
        }

        [Fact]
        public void CancelDoubleResultAndBetAgain()
        {
            SmartFox sfs = Enter("Casino_XocDia");
            XocDia.GameManager gm = XocDiaTable(sfs);
            XocDia.Player me = gm._players[0];
            Bets(gm, 2);
            // Cancelling two bets empties the list and gives the cash back, 10000.
            Game.Do("call ButtonManager.HuyCuoc_OnClick");
            Game.Until(() => me.playerBetList.Count == 0, "cancel");
            Assert.Equal(10000, me.UserCash);
            Bets(gm, 1, "CuocLe_OnClick");
            Game.Do("call ButtonManager.DatGapDoi_OnClick");
            Game.Until(() => me.playerBetList.Count == 2, "double");
            // soSap 3 becomes the result text checked below, and the player's cash is set from its
            // userCash 10200.
            Push(sfs, "GAME_FINISH", "{\"soSap\": 3, \"players\": [{\"userName\": \"" + sfs.MySelf.Name + "\", \"userCash:double\": 10200}]}");
            Game.Until(() => gm._gameState == XocDia.GameState.TRONG_VAN, "result");
            Assert.Equal("3 sấp 1 ngửa - Lẻ", gm._txtKetQua.text);
            Assert.Equal(10200, me.UserCash);
            XocDiaTable(sfs);
            // Betting again repeats the last round's two 100 bets, taking 10200 - 200 = 10000.
            Game.Do("call ButtonManager.DatLai_OnClick");
            Game.Until(() => me.playerBetList.Count == 2, "bet again");
            Assert.Equal(10000, me.UserCash);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnlyAPlayerWithTheStakeBecomesBanker(bool rich)
        {
            // Another client sits first: admin1 when this test's player is a new account, and a
            // new account when the player is admin1.
            Client(rich ? null : "admin1", "Casino_XocDia", "isplayrandom", "xocdia");
            SmartFox sfs = Enter("Casino_XocDia", rich ? "admin1" : null);
            XocDia.GameManager gm = Find<XocDia.GameManager>();
            Game.Do("call ButtonManager.LamCai_OnClick");
            if (!rich)
            {
                // A new account is refused with the 25,000,000 minimum, and the test ends there.
                Assert.Equal(string.Format("Bạn cần tối thiểu {0:N0} để làm cái!", 25000000d), Modal());
                return;
            }
            // admin1 becomes banker under its own PlayerId, and cancelling sets the id back to 0.
            Game.Until(() => gm._playerLamCaiID == sfs.MySelf.PlayerId, "banker");
            Assert.True(gm._players[0].imgLamCai.activeSelf);
            Game.Do("call ButtonManager.HuyLamCai_OnClick");
            Game.Until(() => gm._playerLamCaiID == 0, "banker stops");
        }

        [Fact]
        public void BackWithBetsLeavesAtTheRoundsEnd()
        {
            SmartFox sfs = Enter("Casino_XocDia");
            XocDia.GameManager gm = XocDiaTable(sfs);
            Bets(gm, 1);
            // With a bet on the table, Back asks first. After confirming, the player leaves only
            // when the round's GAME_FINISH arrives, and lands in the casino lobby.
            Game.Do("call ButtonManager.Back_OnClick");
            Assert.Equal("Bạn muốn rời khỏi bàn khi hết ván?", Modal());
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Push(sfs, "GAME_FINISH", "{\"soSap\": 2}");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        [Fact]
        public void TheToolbarOpensChatSettingsAndScreenshot()
        {
            Enter("Casino_XocDia");
            // NapTien is clicked as well but not checked. The screenshot's file name starts with
            // "XocDia_".
            Game.Do("call ButtonManager.Chat_OnClick", "call ButtonManager.Setting_OnClick", "call ButtonManager.Camera_OnClick", "call ButtonManager.NapTien_OnClick");
            Assert.True(Find<ChatManager>()._panelContent.activeSelf);
            Assert.True(Find<SettingDialog>().panel.activeSelf);
            Assert.StartsWith("XocDia_", Find<CaptureScreen>().filename);
        }

        static TaiXiu.GameManager TaiXiuTable(SmartFox sfs, int gameState = 1)
        {
            // History rows '116' (8) and '456' (15) are shown with 20000 already on tai. gameState
            // is 1 unless a test passes 0.
            Push(sfs, "GAME_STATE", "{\"betCashList\": [1000.0, 5000.0, 50000.0], \"gameState\": " + gameState + ", \"taiTotalCash:double\": 20000, \"xiuTotalCash:double\": 0, " +
                "\"historyList\": [{\"phienID\": 7, \"thoiGian\": \"01/01 10:00\", \"result\": \"116\"}, {\"phienID\": 8, \"thoiGian\": \"01/01 10:01\", \"result\": \"456\"}]}");
            TaiXiu.GameManager gm = Find<TaiXiu.GameManager>();
            // The two history rows appearing show that the state has been applied.
            Game.Until(() => gm._panelHistory.transform.childCount == 2, "the history");
            return gm;
        }

        [Fact]
        public void TaiXiuBetsWithTheChosenLevelAndShowsTheTotals()
        {
            SmartFox sfs = Enter("Casino_TaiXiu");
            TaiXiu.GameManager gm = TaiXiuTable(sfs);
            // Level 1 (5000) goes on tai, then level 0 (1000) on xiu. The totals become 20000 +
            // 5000 = 25K and 1K, and the cash 10000 - 6000 = 4000.
            Game.Do("call GameManager.MucCuoc_OnClick 1", "call GameManager.CuocTai_OnClick");
            Game.Until(() => gm.TaiUserBetCash == 5000, "tài");
            Game.Do("call GameManager.MucCuoc_OnClick 0", "call GameManager.CuocXiu_OnClick");
            Game.Until(() => gm.XiuUserBetCash == 1000, "xỉu");
            Assert.Equal("25K", gm._txtTaiTotalCash.text);
            Assert.Equal("1K", gm._txtXiuTotalCash.text);
            Assert.Equal(4000, gm._player.UserCash);
            // Cancelling removes both stakes, taking tai back to 20K and the cash back to 10000.
            Game.Do("call ButtonManager.HuyCuoc_OnClick");
            Game.Until(() => gm.TaiUserBetCash == 0 && gm.XiuUserBetCash == 0, "cancel");
            Assert.Equal("20K", gm._txtTaiTotalCash.text);
            Assert.Equal(10000, gm._player.UserCash);
        }

        [Theory]
        [InlineData(0, 0, null)]
        [InlineData(1, 2, "Bạn không đủ tiền để đặt cược")]
        public void TaiXiuBetsOnlyWhileBettingAndWithTheCash(int gameState, int level, string message)
        {
            SmartFox sfs = Enter("Casino_TaiXiu");
            TaiXiu.GameManager gm = TaiXiuTable(sfs, gameState);
            Game.Do("call GameManager.MucCuoc_OnClick " + level, "call GameManager.CuocTai_OnClick", "wait 0.3");
            Assert.Equal(message, Modal());
            Assert.Equal(0, gm.TaiUserBetCash);
        }

        [Fact]
        public void TaiXiuHistoryRowsOpenTheirDetail()
        {
            SmartFox sfs = Enter("Casino_TaiXiu");
            TaiXiu.GameManager gm = TaiXiuTable(sfs);
            // '366' sums to 15. A third row appears, and the cash follows userCash 12000.
            Push(sfs, "GAME_FINISH", "{\"phienID\": 9, \"thoiGian\": \"01/01 10:02\", \"result\": \"366\", \"userCash:double\": 12000}");
            Game.Until(() => gm._panelHistory.transform.childCount == 3, "the new row");
            Assert.Equal("3-6-6 - 15 điểm - TÀI", gm._txtKetQua.text);
            Assert.Equal(12000, gm._player.UserCash);
            // Child 0 is the oldest row, phienID 7, whose '116' sums to 8.
            gm._panelHistory.transform.GetChild(0).GetComponent<TaiXiu.TaiXiuHistory>().ViewDetail_OnClick();
            TaiXiu.HistoryDetailManager detail = Find<TaiXiu.HistoryDetailManager>();
            // The wait also requires the waiting indicator to be hidden, so the detail has
            // received its answer.
            Game.Until(() => detail.goContentPanel.activeSelf && !Waiting.IsShowing, "the detail");
            Assert.Equal("Phiên #7", detail.txtPhien.text);
            Assert.Equal("8 điểm - XỈU", detail.txtScore.text);
        }

        [Fact]
        public void TaiXiuRowsDroppedByANewStateTakeNoMoreAnswers()
        {
            SmartFox sfs = Enter("Casino_TaiXiu");
            TaiXiu.GameManager gm = TaiXiuTable(sfs);
            TaiXiu.TaiXiuHistory old = gm._panelHistory.transform.GetChild(0).GetComponent<TaiXiu.TaiXiuHistory>();
            // A second identical state rebuilds the rows, and Unity's == then reports the
            // destroyed row as null.
            TaiXiuTable(sfs);
            Game.Until(() => old == null, "the new rows");
            gm._panelHistory.transform.GetChild(0).GetComponent<TaiXiu.TaiXiuHistory>().ViewDetail_OnClick();
            Game.Until(() => Find<TaiXiu.HistoryDetailManager>().goContentPanel.activeSelf && !Waiting.IsShowing, "the detail");
            // The destroyed row, still readable as a C# object, must not receive the detail answer
            // meant for the new row.
            Assert.Empty(old.xiuCuocList);
        }

        [Fact]
        public void TaiXiuRankPanelShowsTheTopWinners()
        {
            Enter("Casino_TaiXiu");
            TaiXiu.GameManager gm = Find<TaiXiu.GameManager>();
            Game.Do("call ButtonManager.GetRank_OnClick");
            // Waits until the rank panel is open and the waiting indicator is hidden.
            Game.Until(() => gm._rankPanel.goRankPanel.activeSelf && !Waiting.IsShowing, "the rank");
            Assert.Equal(2, gm._rankPanel.goRankContent.transform.GetChild(0).childCount);
        }

        [Fact]
        public void TaiXiuIsEnteredFromGamesAndBackReturnsThere()
        {
            Game.Login();
            // Enters through the Games list with the arguments shown, rather than through Enter.
            Game.Do("call CasinoGamesController.ShowGameTable Casino_TaiXiu TaiXiu 127.0.0.1 9933 1");
            // Waits for both the TaiXiu scene and the room join.
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_TAIXIU_GAME && ConnectionManager.Connection.LastJoinedRoom != null, "the table");
            Assert.Equal(GameConfig.ROOM_PARTNER_ID, ConnectionManager.Connection.LastJoinedRoom.Name);
            Game.Do("call ButtonManager.Back_OnClick");
            // Back from a table entered this way returns to the Games scene.
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_GAME, "Games");
        }
    }
}
