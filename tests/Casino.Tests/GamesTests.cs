/*
 * Drives the game-list scene the way a user would, against the in-process server that the "game"
 * collection starts once and shares, through host shell commands, UI button clicks and the player
 * loop. Each test first logs in or registers an account. It then acts through controls or shell
 * commands, or has the server push a command with a JSON body to a named user. Finally it waits
 * with Game.Until for a scene, the dialog text or a field value. Other users are separate SmartFox
 * connections whose events arrive only when a predicate calls ProcessEvents. Static state such as
 * GameUserData, UserFriends and ConnectionManager.Connection carries over from test to test, so
 * tests run one at a time.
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
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    /// <summary>
    /// Joining this collection gives the test the ServerFixture, so Shell.Server is running and the
    /// client's default port points at it before the first test runs.
    /// </summary>
    [Collection("game")]
    public class GamesTests
    {
        /// <summary>
        /// The controller is looked up again on every read, so it follows whichever instance the
        /// current scene holds after a login or a scene reload replaces the old one.
        /// </summary>
        static CasinoGamesController Games => Object.FindObjectOfType<CasinoGamesController>();

        // Logs in (the seeded account unless given) and waits for the game list.
        static void Enter(string user = "tester1")
        {
            // Login waits only for the scene to become active, so the first game entry is also
            // awaited before any test touches the list.
            Game.Login(user);
            Game.Until(() => Games.gameObj[0].activeSelf, "the game list");
        }

        static void Push(string cmd, string json, string user = "tester1")
        {
            // Fails at once, with the server's text, when the push is not reported as done, rather
            // than later through a wait that times out.
            Assert.StartsWith("pushed", Shell.Server.Push(user, cmd, json));
        }

        [Fact]
        public void TheGameListShowsTheServersGamesAndAnInactiveOneCannotBeEntered()
        {
            Enter();
            // Only the first three active entries are compared, in order, so further active games
            // after them do not fail the test.
            Assert.Equal(new[] { "Casino_TLMN", "Casino_MauBinh", "Casino_SamLoc" }, Games.gameObj.Where(g => g.activeSelf).Select(g => g.name).Take(3));
            Assert.Equal("icon_tlmn", Games.gameObj[0].GetComponent<GameEntity>().icon.sprite.name);
            Games.gameObj.First(g => g.name == "Casino_Poker").GetComponent<Button>().onClick.Invoke();
            // After half a second of frames, the unchanged scene and zone show that the click on
            // the inactive game was ignored.
            Game.Do("wait 0.5");
            Assert.Equal("Games", Engine.ActiveScene);
            Assert.Equal("InitZone", ConnectionManager.Connection.CurrentZone);
        }

        [Fact]
        public void ChoosingAGameSwitchesZoneAndOpensTheLobby()
        {
            Enter();
            SceneManager.Register(GameConfig.SCENE_CASINO_LOBBY);
            // Clicking the first entry (Casino_TLMN) both moves the connection to that game's zone
            // and records the game's display name for the lobby.
            Games.gameObj[0].GetComponent<Button>().onClick.Invoke();
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
            Assert.Equal("Casino_TLMN", ConnectionManager.Connection.CurrentZone);
            Assert.Equal("Tiến Lên Miền Nam", GameUserData.GetEnterGame());
        }

        // A game whose server is on a host of its own is reached there, and that host is the one invitations name.
        [Fact]
        public void AGameOnAHostOfItsOwnIsReachedThere()
        {
            Enter();
            SceneManager.Register(GameConfig.SCENE_CASINO_LOBBY);
            // GameUserData keeps the host statically, so the finally puts the default back even
            // when an assertion fails, and later tests connect to the usual host.
            try
            {
                Game.Do("call CasinoGamesController.ShowGameTable Casino_TLMN TLMN localhost " + Config.SFS_DEFAULT_TCP_PORT + " 1");
                Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
                // Both the live connection's Config.Host and the stored host must be the one
                // passed in, because invitations read the stored host.
                Assert.Equal(new[] { "Casino_TLMN", "localhost", "localhost" },
                    new[] { ConnectionManager.Connection.CurrentZone, ConnectionManager.Connection.Config.Host, GameUserData.GetSfsHost() });
            }
            finally { GameUserData.SetSfsHost(Config.SFS_DEFAULT_HOST); }
        }

        [Fact]
        public void TheGiftIconOpensTheNoticesOnTheirNewsTab()
        {
            Enter();
            Game.Do("call CasinoGamesController.btnCoQua_Click");
            // Until the notices scene exists, FindObjectOfType gives null and the lifted
            // comparison null > 0 is false, so the wait keeps going instead of throwing.
            Game.Until(() => Object.FindObjectOfType<CasinoHopThu>()?.RecThongBaoContent.childCount > 0, "the news");
            Assert.Equal("ThongBao", Engine.ActiveScene);
            // Screen runs "show RecThongBaoContent", and the quoted title in that dump shows that
            // a news item was built from the server's notices.
            Assert.Contains("\"Chào mừng\"", Game.Screen("RecThongBaoContent"));
        }

        [Theory]
        [InlineData("GET_USER_CASH")]
        [InlineData("PLAYER_CHANGE_CASH")]
        [InlineData("GET_PROMOTION")]
        public void TheHeaderShowsTheUserAndFollowsCashChanges(string cmd)
        {
            // A fresh account is used so the header starts from a new user's values: 10K and 0
            // cash, VIP 0 and avatar 1.
            string name = Game.RegisterAndEnter();
            Game.Until(() => Games.txtPlayerName.text == name, "the header");
            Assert.Equal(new[] { "10K", "0", "VIP 0", "1" }, new[] { Games.txtTien1.text, Games.txtTien2.text, Games.txtVipName.text, Games.avatarPlayer.sprite.name });
            // Each of the three commands carries the same cash fields. 2500000 must show as "2.5M"
            // and 1200 as "1.2K".
            Push(cmd, "{\"userCash\": 2500000, \"userCash_S\": 1200}", name);
            Game.Until(() => Games.txtTien1.text == "2.5M" && Games.txtTien2.text == "1.2K", "the new cash");
        }

        [Theory]
        [InlineData("GET_COUNT_EMAIL_UNREAD", "{\"countEmailUnread\": 3}", "imgEmailUnread", "3")]
        [InlineData("GET_COUNT_EMAIL_UNREAD", "{\"countEmailUnread\": 0}", "imgEmailUnread", null)]
        [InlineData("DOI_THUONG_THE_CAO", "{\"actionType\": \"countunread\", \"countDoiThuongUnread\": 2}", "imgDoiThuongUnread", "2")]
        [InlineData("DOI_THUONG_THE_CAO", "{\"actionType\": \"countunread\", \"countDoiThuongUnread\": 0}", "imgDoiThuongUnread", null)]
        public void BadgesShowTheUnreadCounts(string cmd, string json, string badge, string count)
        {
            Enter();
            // The counts asked for after the game list come back first: a push must not be overwritten by them.
            Game.Until(() => Games.txtEmailUnread.text != string.Empty, "the first counts");
            // The extra wait lets any late count answers land, so only the push below can change
            // the badge afterwards.
            Game.Do("wait 0.3");
            // Reflection fetches the badge field named in the test data, so one body serves both
            // the mail badge and the reward badge.
            Image image = (Image)typeof(CasinoGamesController).GetField(badge).GetValue(Games);
            // The badge is set to the opposite of its expected end state, so the wait can only
            // pass if the push flips it. For a count of "3" the badge starts hidden and must
            // appear; for 0 it starts shown and must hide.
            image.gameObject.SetActive(count == null);
            Push(cmd, json);
            Game.Until(() => image.gameObject.activeSelf == (count != null), badge);
            if (count != null)
                Assert.Equal(count, image == Games.imgEmailUnread ? Games.txtEmailUnread.text : Games.txtDoiThuongUnread.text);
        }

        [Fact]
        public void TheNewsPopsUpAfterLoginUntilHiddenForToday()
        {
            Enter();
            Game.Until(() => Games.panelThongBao.activeSelf, "the news");
            Assert.Equal("Chào mừng", Games.txtThongBaoTitle.text);
            Assert.Equal("Chào mừng bạn đến với sòng bài.", Games.txtThongBaoContent.text);
            // Hiding the news popup is followed by half a second of frames before its state is
            // checked.
            Game.Do("call CasinoGamesController.HideThongBaoPanel", "wait 0.5");
            Assert.False(Games.panelThongBao.activeSelf);
            // A second login reloads Games. The popup staying closed shows that hiding it lasts
            // beyond the first login.
            Enter();
            Game.Do("wait 0.5");
            Assert.False(Games.panelThongBao.activeSelf);
        }

        [Fact]
        public void NoticesReachTheTickerAndThePopup()
        {
            Enter();
            // The ticker first shows the text delivered at login; the push below must then replace
            // it.
            Game.Until(() => Games.TextRunNotification.txtContent.text == "Chào mừng bạn đến với sòng bài! Nạp thẻ hôm nay được thêm 10% vàng.", "the login's text");
            Push("CASINO_NOTIFICATION", "{\"message\": \"Chúc mừng Tester Một nổ hũ 1.000.000\"}");
            Game.Until(() => Games.TextRunNotification.txtContent.text == "Chúc mừng Tester Một nổ hũ 1.000.000", "the ticker");
            Push("CASINO_MESSAGE", "{\"title\": \"Bảo trì\", \"message\": \"Máy chủ bảo trì lúc 23h\"}");
            Game.Until(() => Modal() == "Máy chủ bảo trì lúc 23h", "the popup");
            // A CASINO_MESSAGE push fills both parts of the shared dialog: the message text and
            // the title.
            Assert.Equal("Bảo trì", ModalPanel.Instance().txtTitle.text);
        }

        [Fact]
        public void AGiftCodeIsSentAndTheServersAnswerShown()
        {
            Enter();
            // The gift-code panel is opened, the code typed and sent, all as shell commands that
            // must each return an empty result.
            Game.Do("call CasinoGamesController.ShowGiftCodePanel", "set CasinoGamesController.txtGiftCode QUA2024", "call CasinoGamesController.SendGiftCode");
            Game.Until(() => Modal() == "Nhận quà thành công", "the answer");
            // On success the field is cleared, and after half a second the panel is closed.
            // AFailedGiftCodeKeepsTheCode checks the opposite.
            Assert.Equal(string.Empty, Games.txtGiftCode.text);
            Game.Do("wait 0.5");
            Assert.False(Games.panelGiftCode.activeSelf);
        }

        [Theory]
        [InlineData("", "Chưa nhập số điện thoại")]
        [InlineData("09ab", "Số điện thoại không đúng định dạng")]
        [InlineData("0912345678", "Cập nhật số điện thoại thành công")]
        public void APhoneNumberIsCheckedThenUpdated(string phone, string message)
        {
            // A new account: the update is kept by the server.
            Game.RegisterAndEnter();
            // RegisterAndEnter waits only for the Games scene, so the list is awaited separately
            // before the phone field is used.
            Game.Until(() => Games.gameObj[0].activeSelf, "the game list");
            Game.Do("set CasinoGamesController.txtPhone " + phone, "call CasinoGamesController.SubmitPhone");
            // The three cases cover an empty entry, a malformed number and a valid one, each
            // answered by its own dialog message.
            Game.Until(() => Modal() == message, message);
        }

        [Fact]
        public void ZoneChatGoesToTheZoneWithTheSendersName()
        {
            Enter();
            // admin1 logs in on a separate connection in InitZone so the zone chat can be seen
            // from the outside.
            SmartFox other = Client("admin1");
            string heard = null;
            // Replies to other commands keep the last value. Events are only raised when
            // other.ProcessEvents runs, which happens inside the later wait.
            other.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => heard = (string)e.Params["cmd"] == "ZONE_INIT_CHAT" ? ((SFSObject)e.Params["params"]).GetUtfString("chatText") : heard);
            Game.Do("set CasinoGamesController.inputChat Xin chào cả nhà", "call CasinoGamesController.chatEnter");
            Game.Until(() => Games.RectChatContent.childCount == 1, "the chat line");
            ChatEntity line = Games.RectChatContent.GetChild(0).GetComponent<ChatEntity>();
            // The sender's own line shows the display name "Tester Một" rather than the login
            // name, and the input field is emptied after sending.
            Assert.Equal(new[] { "Tester Một", "Xin chào cả nhà", "" }, new[] { line.playerName.text, line.chatText.text, Games.inputChat.text });
            Game.Until(() => { other.ProcessEvents(); return heard == "Xin chào cả nhà"; }, "the other user");
            // Closes the second connection so admin1 is not left logged in on the shared server.
            other.Disconnect();
        }

        [Fact]
        public void TheDailyBonusOpensOnce()
        {
            Enter();
            // The login bonus is stored in GameUserData before Games is loaded again. The wait
            // then shows that the reloaded scene opens the daily panel from it.
            GameUserData.SetBonusLoginCoin(5000);
            ConnectionManager.Connection.RemoveAllEventListeners();
            SceneManager.LoadScene("Games");
            Game.Until(() => Games.panelLoginDaily.activeSelf, "the daily bonus");
            Game.Do("call CasinoGamesController.OpenLoginBox 2");
            // The stored 5000 shows as "+5,000" on the last Text under the message manager, and
            // the bonus then counts as taken.
            Assert.Equal("+5,000", GameObject.FindGameObjectWithTag("MessageManager").GetComponentsInChildren<Text>().Last().text);
            Assert.False(GameUserData.HasBonusLoginCoin());
            Assert.True(Games.btnBonusLogin.gameObject.activeSelf);
            Game.Do("call CasinoGamesController.CloseLoginDailyPanel", "wait 0.5");
            Assert.False(Games.panelLoginDaily.activeSelf);
        }

        [Fact]
        public void TheShareLinkIsCopied()
        {
            Enter();
            Game.Do("call CasinoGamesController.BtnChiaSeLinkClick");
            // The link is checked in the system clipboard right after the call, before the
            // confirmation message is awaited.
            Assert.Equal("https://example.com/casino?ref=share", GUIUtility.systemCopyBuffer);
            Message message = GameObject.FindGameObjectWithTag("MessageManager").GetComponent<Message>();
            Game.Until(() => message.panel.activeSelf && message.txtMessage.text == "Đã copy link chia sẻ", "the message");
        }

        [Fact]
        public void AnAcceptedInvitationJoinsTheRoomAndOpensItsTable()
        {
            Enter();
            SceneManager.Register(GameConfig.SCENE_TLMN_GAME);
            // The inviter logs into the game's zone and joins a table through USER_JOIN_ROOM with
            // random play and group "1". Its room id is what the invitation carries.
            SmartFox inviter = Client("admin1", "Casino_TLMN");
            ISFSObject join = SFSObject.NewInstance();
            join.PutBool("isplayrandom", true);
            join.PutUtfString("randomGroupName", "1");
            inviter.Send(new ExtensionRequest("USER_JOIN_ROOM", join));
            Game.Until(() => { inviter.ProcessEvents(); return inviter.LastJoinedRoom != null; }, "the inviter's table");
            Invite(inviter); // naming a host the client does not know: it joins through its own server
            // Accepting the dialog should move the client into Casino_TLMN and the inviter's very
            // room, which the two assertions below check.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_TLMN_GAME, "the table");
            Assert.Equal("Casino_TLMN", ConnectionManager.Connection.CurrentZone);
            Assert.Equal(inviter.LastJoinedRoom.Id, ConnectionManager.Connection.LastJoinedRoom.Id);
            inviter.Disconnect();
        }

        [Fact]
        public void ACancelledInvitationClosesAndStays()
        {
            Enter();
            Push("FRIEND_REQUEST_INVITE_GAME", "{\"msg\": \"Mời chơi Mậu Binh\", \"zone_name\": \"Casino_MauBinh\", \"gameName\": \"Mậu Binh\", \"roomID\": 1, \"password\": \"\"}");
            Game.Until(() => Modal() == "Mời chơi Mậu Binh", "the invitation");
            // Cancelling must close the dialog and keep the client in InitZone, without joining
            // the invited game's zone.
            ModalPanel.Instance().btnCancel.onClick.Invoke();
            Game.Do("wait 0.5");
            Assert.Null(Modal());
            Assert.Equal("InitZone", ConnectionManager.Connection.CurrentZone);
        }

        [Fact]
        public void LogoutAsksThenGoesBackToLogin()
        {
            Enter();
            Game.Do("call CasinoGamesController.QuitGame");
            // QuitGame only asks at first. The connection is dropped, and Login shown, after OK is
            // pressed.
            Assert.Equal(GameConfig.GameList_ExitGameAlert, Modal());
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Game.Until(() => Engine.ActiveScene == "Login", "Login");
            Assert.False(ConnectionManager.Connection.IsConnected);
        }

        [Fact]
        public void ALostConnectionGoesBackToLogin()
        {
            Enter();
            // Drops the shared connection without a logout, so the return to Login must come from
            // the disconnection itself.
            ConnectionManager.Connection.KillConnection();
            Game.Until(() => Engine.ActiveScene == "Login", "Login");
        }

        [Fact]
        public void AChangeOfThisMachinesAddressGoesBackToLogin()
        {
            Enter();
            Network.address = "10.1.2.3";
            // Eight seconds are allowed here instead of the default five before the return to
            // Login must have happened.
            Game.Until(() => Engine.ActiveScene == "Login", "Login", 8);
            Assert.False(ConnectionManager.Connection.IsConnected);
        }

        [Theory]
        [InlineData("GET_GAME_TYPES")]
        [InlineData("GET_USER_INFO")]
        [InlineData("GET_USER_CASH")]
        [InlineData("PLAYER_CHANGE_CASH")]
        [InlineData("GET_PROMOTION")]
        [InlineData("CASINO_NOTIFICATION")]
        [InlineData("USER_JOIN_ROOM")]
        [InlineData("UPDATE_USER_INFO")]
        [InlineData("CHECK_JOIN_TAI_XIU")]
        public void AFailedAnswerShowsTheServersMessage(string cmd)
        {
            Enter();
            Push(cmd, "{\"status\": false, \"message\": \"Lỗi máy chủ\"}");
            Game.Until(() => Modal() == "Lỗi máy chủ", "the message");
        }

        [Fact]
        public void AFailedGiftCodeKeepsTheCode()
        {
            Enter();
            Game.Do("call CasinoGamesController.ShowGiftCodePanel", "set CasinoGamesController.txtGiftCode SAIMA");
            // The failed answer is pushed directly, so the typed code stays in the field and the
            // panel must stay open.
            Push("NHIEM_VU", "{\"actionType\": \"giftcode\", \"status\": false, \"message\": \"Mã quà tặng không đúng\"}");
            Game.Until(() => Modal() == "Mã quà tặng không đúng", "the message");
            Assert.Equal("SAIMA", Games.txtGiftCode.text);
            Assert.True(Games.panelGiftCode.activeSelf);
        }

        [Fact]
        public void FriendPushesUpdateTheFriendList()
        {
            Enter();
            // The steps depend on each other in this order: a request puts 2001 into awaiting
            // acceptance, state 0 marks it offline, accept makes a friend, and delete removes it.
            Push("FRIEND_REQUEST_NOTIFY", "{\"userId\": \"2001\", \"username\": \"ban1\", \"displayName\": \"Bạn Một\", \"star:float\": 3, \"avatar\": \"4\", \"state\": 1}");
            Game.Until(() => UserFriends.IsFriend("2001") == UserFriends.RELATION_TYPE_ACCEPT_AWAIT, "the request");
            Push("PLAYER_CHANGE_STATE", "{\"userId\": \"2001\", \"state\": 0}");
            Game.Until(() => UserFriends.USER_FRIENDS["2001"].state == UserFriends.USER_STATE_OFFLINE, "the state");
            Push("USER_RELATIONSHIP_UPDATE", "{\"userId\": \"2001\", \"action\": " + UserFriends.USERFRIEND_ACTION_ACCEPT + "}");
            Game.Until(() => UserFriends.IsFriend("2001") == UserFriends.RELATION_TYPE_FRIEND, "the friendship");
            Push("USER_RELATIONSHIP_UPDATE", "{\"userId\": \"2001\", \"action\": " + UserFriends.USERFRIEND_ACTION_DELETE + "}");
            Game.Until(() => UserFriends.IsFriend("2001") == UserFriends.RELATION_TYPE_NOT_FRIEND, "the removal");
        }

        [Fact]
        public void FriendRequestsShowTheirCountOnTheBadge()
        {
            Enter();
            foreach (string id in new[] { "3001", "3002" })
                Push("FRIEND_REQUEST_NOTIFY", "{\"userId\": \"" + id + "\", \"username\": \"ban" + id + "\", \"displayName\": \"Bạn\", \"avatar\": \"4\", \"state\": 1}");
            // Two requests from different users must bring the badge to "2" and show it; rejecting
            // one then leaves "1".
            Game.Until(() => Games.txtFriendRequests.text == "2" && Games.imgFriendRequests.gameObject.activeSelf, "two requests");
            Push("USER_RELATIONSHIP_UPDATE", "{\"userId\": \"3001\", \"action\": " + UserFriends.USERFRIEND_ACTION_REJECT + "}");
            Game.Until(() => Games.txtFriendRequests.text == "1", "one request left");
        }

        [Fact]
        public void AFriendRequestGoesToTheOtherUserAndTheAnswerComesBack()
        {
            Enter();
            SmartFox other = Client("admin1");
            ISFSObject answer = null;
            other.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => answer = (string)e.Params["cmd"] == "USER_RELATIONSHIP_UPDATE" ? (SFSObject)e.Params["params"] : answer);
            ISFSObject request = SFSObject.NewInstance();
            // The request names 1001 as the receiver and 1002 (admin1) as the sender. The answer
            // below must name 1001 back to admin1.
            request.PutUtfString("toUserID", "1001");
            request.PutUtfString("userId", "1002");
            request.PutUtfString("username", "admin1");
            request.PutUtfString("displayName", "Quản Trị");
            other.Send(new ExtensionRequest("FRIEND_REQUEST_NOTIFY", request));
            Game.Until(() => UserFriends.IsFriend("1002") == UserFriends.RELATION_TYPE_ACCEPT_AWAIT, "the request");
            // StartCoroutine runs the action up to its first yield at once, which is why the
            // relation already reads as friend on the next line.
            Games.StartCoroutine(UserFriends.FriendsAction("1001", "1002", UserFriends.USERFRIEND_ACTION_ACCEPT, null));
            Assert.Equal(UserFriends.RELATION_TYPE_FRIEND, UserFriends.IsFriend("1002"));
            Game.Until(() => { other.ProcessEvents(); return answer != null; }, "the answer");
            // admin1 receives a relationship update naming 1001 with the accept action.
            Assert.Equal(new object[] { "1001", UserFriends.USERFRIEND_ACTION_ACCEPT }, new object[] { answer.GetUtfString("userId"), answer.GetInt("action") });
            other.Disconnect();
        }
    }
}
