/*
 * Drives the running game client through its room lobby from start to finish. Each test logs in
 * through Enter and waits on scene and panel state with Game.Until. It then acts either by
 * invoking Unity button handlers directly or by sending text commands through Game.Do, and reads
 * the results back from the rows under the lobby's list panels. Server-side state is shaped by
 * pushing raw replies with Shell.Server.Push or by opening second SmartFox connections through
 * Client and Seated. The "game" collection makes these tests run one after another against the
 * single shared client and connection.
 */
using System.Linq;
using Casino.Game;
using Casino.Utility;
using Host;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    [Collection("game")]
    public class LobbyTests
    {
        /// <summary>
        /// Looked up again on every access rather than cached, because each Enter reloads scenes;
        /// outside the lobby scene FindObjectOfType gives null.
        /// </summary>
        static CasinoLobbyController Lobby => Object.FindObjectOfType<CasinoLobbyController>();
        /// <summary>
        /// Present only in the bet-level lobby, so only tests that call Enter with levels true read
        /// it.
        /// </summary>
        static RoomLobbyController Levels => Object.FindObjectOfType<RoomLobbyController>();

        // Logs in (a new account when user is null), chooses the game in "Games" and waits for "RoomLobby"
        // (the bet levels when the host runs with `--lobby levels`).
        static void Enter(bool levels = false, string zone = "Casino_TLMN", string user = "tester1")
        {
            // Gold is selected before logging in so the lobby opens on the gold groups that the
            // assertions below expect.
            GameUserData.SetSelectedCurrency("gold");
            // An empty array keeps the plain table list; the flag pair switches the host to the
            // bet-level lobby.
            string[] args = levels ? new[] { "--lobby", "levels" } : new string[0];
            if (user == null)
            {
                // A null user registers a fresh account; Scenes.Register then receives the lobby
                // args, which RegisterAndEnter is called without.
                Game.RegisterAndEnter();
                Scenes.Register(args);
            }
            else
            {
                Game.Start("Login", args);
                Game.Do("set GameLoginController.txtUserName " + user, "set GameLoginController.txtPassword 123456", "call GameLoginController.LoginClick");
            }
            // The null-conditional covers the moment before the games controller exists, and
            // comparing with true turns that null into false so the wait keeps polling.
            Game.Until(() => Object.FindObjectOfType<CasinoGamesController>()?.gameObj[0].activeSelf == true, "the game list");
            // The zone is matched against the game object's name, so it must equal a child's name
            // exactly or First throws.
            Object.FindObjectOfType<CasinoGamesController>().gameObj.First(g => g.name == zone).GetComponent<Button>().onClick.Invoke();
            // The wait ends only when the lobby scene is active and its first list has rows: group
            // buttons for bet levels, room rows otherwise. Tests can then index those rows at
            // once.
            Game.Until(() => Engine.ActiveScene == "RoomLobby" && (levels ? Levels.groupListPanel.childCount > 0 : Rows().Length > 0), "the lobby");
        }

        // The rows a list panel holds.
        static T[] Items<T>(Transform panel)
        {
            // Enumerating a Transform yields only its direct children, in sibling order, and a
            // child without a T component appears as null in the array.
            return panel.Cast<Transform>().Select(t => t.GetComponent<T>()).ToArray();
        }

        static RoomEntity[] Rows()
        {
            return Items<RoomEntity>(Lobby.roomListPanel);
        }

        static string[] Stakes()
        {
            // Stake labels in displayed order, for example {"5K $", "1K $"} right after Enter,
            // which is how the tests check sorting.
            return Rows().Select(r => r.roomBetMoneyString.text).ToArray();
        }

        static RoomEntity Row(string stake)
        {
            // First throws when no row shows that stake, so callers wait on Stakes() before using
            // a row that may arrive late.
            return Rows().First(r => r.roomBetMoneyString.text == stake);
        }

        static Sfs2X.Entities.Room InTable()
        {
            // Waits for the table scene, then returns the room the shared connection last joined,
            // so assertions read the server's room rather than UI text.
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_TLMN_GAME, "the table");
            return ConnectionManager.Connection.LastJoinedRoom;
        }

        // Another user's own connection to the game zone.

        [Fact]
        public void TheTableListShowsTheCurrencysGroupsAndTheirRoomsSortedByStake()
        {
            Enter();
            Assert.Equal(new[] { "BÀN VÀNG", "BÀN VIP" }, Items<GroupEntity>(Lobby.groupListPanel).Select(g => g.groupName.text));
            // The default order is descending by stake: 5K comes before 1K.
            Assert.Equal(new[] { "5K $", "1K $" }, Stakes());
            // The 5K room carries a lock; APasswordRoomAsksForItsPassword joins it with a
            // password.
            Assert.True(Row("5K $").imgLock.gameObject.activeSelf);
            // Passing false sorts ascending, which reverses the two rows.
            Lobby.SortRoomCashDes(false);
            Game.Until(() => Stakes().SequenceEqual(new[] { "1K $", "5K $" }), "ascending stakes");
            // Index 1 is the VIP group, and its list holds only the 200K room.
            Items<GroupEntity>(Lobby.groupListPanel)[1].button.onClick.Invoke();
            Game.Until(() => Stakes().SequenceEqual(new[] { "200K $" }), "the VIP group's room");
            // Silver replaces both gold groups with the single Chip group and its one room.
            Lobby.ChangeCurrencyCode("silver");
            Game.Until(() => Stakes().SequenceEqual(new[] { "1K $" }), "the Chip group's room");
            Assert.Equal(new[] { "BÀN CHIP" }, Items<GroupEntity>(Lobby.groupListPanel).Select(g => g.groupName.text));
        }

        // The server's groups answered again without a Chip group: choosing Chip shows no group.
        [Fact]
        public void ACurrencyWithoutGroupsShowsNone()
        {
            Enter();
            // Sends tester1's session a GET_ROOM_TYPES reply that lists only the gold group; the
            // returned status text starts with "pushed" when delivery worked.
            Assert.StartsWith("pushed", Shell.Server.Push("tester1", "GET_ROOM_TYPES", "{\"roomTypeID\": [\"1\"], \"roomTypeName\": [\"Bàn Vàng\"], \"roomTypeCurrency\": [\"Gold\"]}"));
            Game.Until(() => Items<GroupEntity>(Lobby.groupListPanel).Length == 1, "the gold group alone");
            // After the short wait, the group panel must be empty rather than still holding the
            // earlier groups.
            Game.Do("call CasinoLobbyController.ChangeCurrencyCode silver", "wait 0.1");
            Assert.Empty(Items<GroupEntity>(Lobby.groupListPanel));
        }

        [Fact]
        public void RoomsAppearCountTheirPlayersAndLeaveLive()
        {
            Enter();
            // A second client logged in as admin1 in the same zone, separate from the shared
            // connection the lobby uses.
            SmartFox other = Client("admin1", "Casino_TLMN");
            ISFSObject table = new SFSObject();
            table.PutUtfString("roomname", "Bàn khách");
            table.PutUtfString("groupid", "1");
            // A roomcash of 50000 is displayed as "50K $", the label the waits below look for.
            table.PutDouble("roomcash", 50000);
            table.PutInt("maxuser", 2);
            table.PutUtfString("currencyCode", "gold");
            other.Send(new ExtensionRequest(GameConfig.SFS_CMD_CREATE_TABLE, table));
            // The new table must show one player, its creator, before the test goes on.
            Game.Until(() => Stakes().Contains("50K $") && Row("50K $").roomUserCount == 1, "the new table with its player");
            // At 50K it outranks 5K and 1K, so the descending order puts it first.
            Assert.Equal("50K $", Stakes()[0]);
            // Disconnecting the table's only player empties it, and the lobby drops the row
            // without a reload.
            other.Disconnect();
            Game.Until(() => !Stakes().Contains("50K $"), "the empty table gone");
        }

        [Theory]
        [InlineData("click")]
        [InlineData("search")]
        [InlineData("random")]
        public void JoiningATableLoadsItsScene(string how)
        {
            Enter();
            if (how == "click")
                Row("1K $").button.onClick.Invoke();
            else if (how == "search")
                Game.Do("set CasinoLobbyController.ifSearch " + Row("1K $").roomID, "call CasinoLobbyController.SearchRoom");
            else
                Game.Do("call CasinoLobbyController.PlayRandom");
            Sfs2X.Entities.Room room = InTable();
            // Random play only fixes the group, so that case checks group "1"; click and search
            // target the 1K room, named "Bàn 1".
            Assert.Equal(how == "random" ? "1" : "Bàn 1", how == "random" ? room.GroupId : room.Name);
        }

        [Fact]
        public void APasswordRoomAsksForItsPassword()
        {
            Enter();
            Row("5K $").button.onClick.Invoke();
            Game.Until(() => Lobby.passwordHintPanel.activeSelf, "the password panel");
            // The password is typed into the confirm field and sent; the join then lands in "Bàn
            // 2".
            Game.Do("set CasinoLobbyController.inputPasswordConfirm 123", "call CasinoLobbyController.SendPasswordJoinRoom");
            Assert.Equal("Bàn 2", InTable().Name);
        }

        [Theory]
        [InlineData("200K $", "Số tiền của bạn không đủ để chơi bàn này", "Nạp tiền")]
        [InlineData("99999", "Phòng không tồn tại", "")]
        [InlineData("abc", "Bạn phải nhập số bàn ", "")]
        public void AFailedJoinShowsWhy(string room, string message, string topUp)
        {
            Enter();
            // Stake labels end in "$"; the other cases are typed into search, one as an unknown
            // number and one as non-numeric text.
            if (room.EndsWith("$"))
            {
                // Index 1 is the VIP group, whose 200K room needs more money than tester1 has.
                Items<GroupEntity>(Lobby.groupListPanel)[1].button.onClick.Invoke();
                Game.Until(() => Stakes().Contains(room), "the VIP room");
                Row(room).button.onClick.Invoke();
            }
            else
                Game.Do("set CasinoLobbyController.ifSearch " + room, "call CasinoLobbyController.SearchRoom");
            Game.Until(() => Modal() != null, "the message");
            Assert.Equal(message, Modal());
            // The cancel button doubles as the top-up link; when it is hidden, the expected text
            // is empty.
            Assert.Equal(topUp, ModalPanel.Instance().btnCancel.gameObject.activeSelf ? ModalPanel.Instance().txtCancel.text : "");
            // A failed join leaves the client in the lobby.
            Assert.Equal("RoomLobby", Engine.ActiveScene);
            if (topUp == "")
                return;
            // Only the case that lacks money goes on: pressing the top-up button opens the top-up
            // panel.
            ModalPanel.Instance().btnCancel.onClick.Invoke();
            Assert.True(Object.FindObjectOfType<CasinoNapTien>().PanelHolder.activeSelf);
        }

        [Fact]
        public void CreatingATableFillsTheFormThenJoinsTheNewTable()
        {
            Enter();
            Game.Do("call CasinoLobbyController.ShowCreateRoom");
            Game.Until(() => Lobby.createTablePanel.activeSelf, "the create table form");
            // The form opens with a default table name and two speed options.
            Assert.Equal("Bàn mới", Lobby.inputTableName.text);
            Assert.Equal(new[] { "Đánh nhanh", "Đánh thường" }, new[] { Lobby.tl11Text.text, Lobby.tl12Text.text });
            Assert.Equal(3, Lobby.sliderCreateTableMoney.maxValue);
            // Slider step 2 gives the 10000 stake that the room variable "cash" is checked against
            // below.
            Game.Do("set CasinoLobbyController.inputTableName Bàn của tôi", "set CasinoLobbyController.sliderCreateTableMoney 2",
                    "call CasinoLobbyController.CreateRoomClick");
            Sfs2X.Entities.Room room = InTable();
            Assert.Equal("Bàn của tôi", room.Name);
            Assert.Equal(10000, room.GetVariable("cash").GetDoubleValue());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LobbyChatShowsTheMessage(bool levels)
        {
            Enter(levels);
            // Both lobbies expose inputChat and chatEnter, so only the controller name in the
            // command changes.
            string lobby = levels ? "RoomLobbyController" : "CasinoLobbyController";
            Game.Do("set " + lobby + ".inputChat xin chào cả bàn", "call " + lobby + ".chatEnter");
            Transform list = levels ? Levels.RectChatContent : Lobby.chatListPanel;
            Game.Until(() => Items<ChatEntity>(list).Any(), "the chat line");
            ChatEntity line = Items<ChatEntity>(list)[0];
            Assert.Equal(new[] { "tester1", "xin chào cả bàn" }, new[] { line.playerName.text, line.chatText.text });
            // The input box is cleared once the message is sent.
            Assert.Equal("", levels ? Levels.inputChat.text : Lobby.inputChat.text);
        }

        [Fact]
        public void TheLeaderboardListsTheServersPlayers()
        {
            Enter();
            Game.Do("call CasinoLobbyController.OpenDialogLeaderboard");
            // Waits for exactly two entries, the server's two seeded players, listed in that
            // order.
            Game.Until(() => Items<UserLeaderBoardGameEntity>(Lobby.leaderboardItemPanel).Length == 2, "the leaderboard");
            Assert.Equal(new[] { "tester1", "admin1" }, Items<UserLeaderBoardGameEntity>(Lobby.leaderboardItemPanel).Select(e => e.txtUserName.text));
        }

        // An invitation to another zone naming a host the client does not know joins through the client's own server.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnInvitationsUnknownHostIsNotFollowed(bool levels)
        {
            // Entering Mậu Binh makes the invitation come from another zone, the TLMN table.
            Enter(levels, "Casino_MauBinh");
            ISFSObject join = SFSObject.NewInstance();
            join.PutBool("isplayrandom", true);
            join.PutUtfString("randomGroupName", "1");
            // admin1 is seated at a random table of group 1 before it sends the invitation.
            SmartFox inviter = Seated("admin1", "Casino_TLMN", join);
            Invite(inviter);
            // Accepting the invitation must join the inviter's own room.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Assert.Equal(inviter.LastJoinedRoom.Id, InTable().Id);
            // The connection stays on the configured default host instead of switching to the host
            // named in the invitation.
            Assert.Equal(Config.SFS_DEFAULT_HOST, ConnectionManager.Connection.Config.Host);
            inviter.Disconnect();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackGoesToTheGameListInInitZone(bool levels)
        {
            Enter(levels);
            Game.Do(levels ? "call RoomLobbyController.BackGameList" : "call CasinoLobbyController.BackGameList");
            Game.Until(() => Engine.ActiveScene == "Games", "Games");
            // Going back from either lobby returns the shared connection to the InitZone zone.
            Assert.Equal("InitZone", ConnectionManager.Connection.CurrentZone);
        }

        // A bet level is enabled when the cash of its currency is over 10 times the bet (30 in Mậu Binh).
        [Theory]
        [InlineData("Casino_TLMN", "gold", 10000, "Bàn Vàng table_gold_disable,Bàn VIP table_gold_disable")]
        [InlineData("Casino_TLMN", "gold", 10001, "Bàn Vàng table_gold,Bàn VIP table_gold_disable")]
        [InlineData("Casino_TLMN", "silver", 10001, "Bàn Chip table_chip")]
        [InlineData("Casino_MauBinh", "gold", 20000, "Bàn Vàng table_gold_disable,Bàn VIP table_gold_disable")]
        public void BetLevelsOfTheCurrencyAreEnabledByCash(string zone, string currency, double cash, string buttons)
        {
            // A newly registered account, so its cash is only what the push below sets.
            Enter(true, zone, null);
            // Gold cash is sent as "userCash" and silver as "userCash_S", typed double. For
            // example, 10000 is exactly 10 times a 1K bet, not over it, so Bàn Vàng stays
            // disabled, while 10001 enables it. In Mậu Binh, 20000 is below 30 times 1K.
            Assert.StartsWith("pushed", Shell.Server.Push(GameUserData.GetUserName(), "GET_USER_CASH", "{\"" + (currency == "gold" ? "userCash" : "userCash_S") + ":double\":" + cash + "}"));
            Game.Do("wait 0.3");
            // Gold is passed by its code, and silver by an empty string.
            Levels.BindGroupData(currency == "gold" ? "gold" : "");
            Game.Do("wait 0.1");
            // The enabled state is read from each button's sprite name, where the "_disable"
            // suffix marks a disabled level.
            Assert.Equal(buttons, string.Join(",", Items<RoomCashEntity>(Levels.groupListPanel)
                .Select(e => e.name + " " + e.button.GetComponentInChildren<Image>().sprite.name)));
        }

        [Fact]
        public void QuickPlayJoinsATableOfTheBetLevel()
        {
            Enter(true);
            // The first level, Bàn Vàng, is within tester1's cash and joins a table of group 1.
            Items<RoomCashEntity>(Levels.groupListPanel)[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("1", InTable().GroupId);
        }

        [Fact]
        public void QuickPlayWithoutEnoughCashShowsWhy()
        {
            Enter(true);
            // The second level needs more cash than tester1 has, so no table is joined.
            Items<RoomCashEntity>(Levels.groupListPanel)[1].GetComponent<Button>().onClick.Invoke();
            Game.Until(() => Modal() != null, "the message");
            Assert.Equal("Số tiền của bạn không đủ để chơi bàn này", Modal());
            Assert.Equal("RoomLobby", Engine.ActiveScene);
        }
    }
}
