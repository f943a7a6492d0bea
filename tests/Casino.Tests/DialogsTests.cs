/*
 * Drives the lobby dialogs of the running client. Tests log in, call dialog methods by name
 * through Game.Do or invoke their buttons, push server commands to a user through the test shell,
 * and read the dialog fields. Rows reads the list children that carry a given component, and
 * Answer records the latest extension response for one command. Errors captures standard error, so
 * a test can check that nothing threw and which URL a button opened. Enter(true) registers a fresh
 * account, so tests that change account data leave the shared test user unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Casino.ChatPopup;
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
using Object = UnityEngine.Object;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    // The dialogs of "Games": profile, mail and news, leaderboard, friends, reward exchange, agents, game rules, zone chat.
    [Collection("game")]
    public class DialogsTests
    {
        /// <summary>
        /// Looked up on every access with FindObjectOfType, so it always reflects the currently
        /// loaded controller.
        /// </summary>
        static CasinoGamesController Games => Object.FindObjectOfType<CasinoGamesController>();
        /// <summary>
        /// Returns the first loaded object of type T, and is used to reach each dialog's fields.
        /// </summary>
        static T Dialog<T>() where T : Object => Object.FindObjectOfType<T>();

        // Logs in (a new account when asked) and waits for the game list; returns the user name.
        static string Enter(bool newUser = false)
        {
            string name = "tester1";
            // RegisterAndEnter creates and logs in a new account and returns its name, which
            // replaces the default user.
            if (newUser) name = Game.RegisterAndEnter();
            else Game.Login();
            // The lobby counts as ready once the first game entry in gameObj is active.
            Game.Until(() => Games.gameObj[0].activeSelf, "the game list");
            return name;
        }

        // Opens the profile and waits for the user's info it asks for.
        static CasinoProfile OpenProfile()
        {
            CasinoProfile profile = Dialog<CasinoProfile>();
            // Clears the id first, so the wait below ends only when this opening's answer fills
            // it, not on text left from an earlier opening.
            profile.UserId.text = string.Empty;
            Game.Do("call CasinoGamesController.profile_Click");
            Game.Until(() => !string.IsNullOrEmpty(profile.UserId.text), "the profile");
            return profile;
        }

        static void Push(string cmd, string json, string user = "tester1")
        {
            // Unlike the chess helper, commands here are pushed to a user rather than a table. The
            // default target is the shared test user.
            Assert.StartsWith("pushed", Shell.Server.Push(user, cmd, json));
        }

        // The rows a list holds (those still alive).
        static T[] Rows<T>(Transform list)
        {
            // Enumerates only the direct children of the list and skips those without a T
            // component, such as headers or placeholders.
            return list.Cast<Transform>().Select(t => t.GetComponent<T>()).Where(c => c != null).ToArray();
        }

        // What the client writes to standard error while it plays (exceptions, OpenURL).
        static string Errors(Action play)
        {
            StringWriter err = new StringWriter();
            TextWriter stderr = Console.Error;
            // Console.Error is swapped for a buffer and restored in finally, so a failing play
            // doesn't leave later output captured.
            Console.SetError(err);
            try { play(); }
            finally { Console.SetError(stderr); }
            return err.ToString();
        }

        // The params of the last answer to cmd (the server echoes the request's own).
        static Func<ISFSObject> Answer(string cmd)
        {
            ISFSObject last = null;
            // Keeps the params of the newest response whose cmd matches and ignores the rest. The
            // getter returns null until one arrives, so it must be created before the request is
            // sent.
            ConnectionManager.Connection.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => last = (string)e.Params["cmd"] == cmd ? (SFSObject)e.Params["params"] : last);
            return () => last;
        }

        // Another user's own connection.

        // Profile

        [Fact]
        public void TheProfileShowsTheUsersInfo()
        {
            Enter();
            CasinoProfile profile = OpenProfile();
            Assert.True(profile.PanelHolder.activeSelf);
            // The expected values are the shared test account's stored profile, including its
            // formatted cash and VIP name.
            Assert.Equal(new[] { "TESTER1", "Tester Một", "1001", "1,000,000", "VIP 1", "3" },
                new[] { profile.UserName.text, profile.DisplayName.text, profile.UserId.text, profile.UserCash.text, profile.VipName.text, profile.Level.text });
            // A registered account is offered a password change but not account creation.
            Assert.True(profile.btnChangePass.gameObject.activeSelf);
            Assert.False(profile.btnCreateUser.gameObject.activeSelf);
        }

        [Fact]
        public void UpdatedInfoIsSavedAndKept()
        {
            // A fresh account is used because this test saves new contact info.
            string name = Enter(true);
            CasinoProfile profile = OpenProfile();
            Game.Do("call CasinoProfile.btnUpdateInfo_OnClick", "set CasinoProfile.txtMobile 0912345678", "set CasinoProfile.txtEmail ban@example.com", "call CasinoProfile.btnInfoSubmit_OnClick");
            Game.Until(() => Modal() == "Lưu thành công", "the answer");
            Assert.Equal("0912345678", profile.Mobile.text);
            // After a successful save the email field is locked.
            Assert.False(profile.txtEmail.interactable);
            // Logging in again and reopening the profile shows the email as read back from the
            // server, not the value left in the field.
            Game.Login(name);
            Assert.Equal("ban@example.com", OpenProfile().Email.text);
        }

        // Each line: a method of CasinoProfile to call, or "set <field> <value>".
        [Theory]
        [InlineData("Email không đúng!", "btnUpdateInfo_OnClick", "set txtEmail ban@", "btnInfoSubmit_OnClick")]
        [InlineData("Hãy nhập mật khẩu cũ!", "btnChangePass_OnClick", "btnPassSubmit_OnClick")]
        [InlineData("Mật khẩu phải có ít nhất 6 ký tự!", "btnChangePass_OnClick", "set txtOldPass 123456", "set txtNewPass 12345", "btnPassSubmit_OnClick")]
        [InlineData("Mật khẩu xác nhận không trùng với mật khẩu mới!", "btnChangePass_OnClick", "set txtOldPass 123456", "set txtNewPass 654321", "set txtNewPassConfirm 654320", "btnPassSubmit_OnClick")]
        [InlineData("Mật khẩu cũ không đúng", "btnChangePass_OnClick", "set txtOldPass 111111", "set txtNewPass 654321", "set txtNewPassConfirm 654321", "btnPassSubmit_OnClick")]
        [InlineData("Chưa chọn username!", "btnCreateUser_OnClick", "btnCreateSubmit_OnClick")]
        [InlineData("Mật khẩu xác nhận không trùng!", "btnCreateUser_OnClick", "set txtCreateUserName khach1", "set txtCreatePass 123456", "set txtCreatePassConfirm 123465", "btnCreateSubmit_OnClick")]
        public void InfoAndPasswordsAreChecked(string message, params string[] lines)
        {
            Enter(true);
            OpenProfile();
            // Expands each short line into a full Game.Do command. For example, "set txtEmail
            // ban@" becomes "set CasinoProfile.txtEmail ban@", and "btnInfoSubmit_OnClick" becomes
            // "call CasinoProfile.btnInfoSubmit_OnClick".
            Game.Do(lines.Select(l => l.StartsWith("set ") ? "set CasinoProfile." + l.Substring(4) : "call CasinoProfile." + l).ToArray());
            // Each validation message is awaited, because some, such as the wrong old password,
            // only come back from the server.
            Game.Until(() => Modal() == message, message);
        }

        [Fact]
        public void ThePasswordChangesAndLogsInAfter()
        {
            string name = Enter(true);
            OpenProfile();
            Game.Do("call CasinoProfile.btnChangePass_OnClick", "set CasinoProfile.txtOldPass 123456",
                "set CasinoProfile.txtNewPass 654321", "set CasinoProfile.txtNewPassConfirm 654321", "call CasinoProfile.btnPassSubmit_OnClick");
            Game.Until(() => Modal() == "Đổi mật khẩu thành công", "the answer");
            // A successful change closes the password panel.
            Assert.False(Dialog<CasinoProfile>().ChangePassHolder.activeSelf);
            // Logging in with the new password proves the server stored it.
            Game.Login(name, "654321");
        }

        [Fact]
        public void AGuestCreatesItsAccount()
        {
            Enter(true);
            string name = Game.NewName();
            CasinoProfile profile = OpenProfile();
            // Pushing info with an empty userName to the current account makes the profile treat
            // it as a guest.
            Push("GET_USER_INFO", "{\"userName\": \"\", \"displayName\": \"Khách\", \"vipName\": \"VIP 0\", \"mobile\": \"\", \"email\": \"\"}", GameUserData.GetUserName());
            Game.Until(() => !profile.btnChangePass.gameObject.activeSelf, "the guest's buttons");
            Assert.True(profile.btnCreateUser.gameObject.activeSelf);
            Game.Do("call CasinoProfile.btnCreateUser_OnClick", "set CasinoProfile.txtCreateUserName " + name,
                "set CasinoProfile.txtCreatePass 123456", "set CasinoProfile.txtCreatePassConfirm 123456", "call CasinoProfile.btnCreateSubmit_OnClick");
            Game.Until(() => Modal() == "Tạo tài khoản thành công", "the answer");
            // After creation the profile shows the chosen name and offers the password change
            // again.
            Assert.Equal(name, profile.UserName.text);
            Assert.True(profile.btnChangePass.gameObject.activeSelf);
        }

        [Fact]
        public void TheAvatarPickerShowsAndSetsEachAvatar()
        {
            Enter(true);
            CasinoProfile profile = OpenProfile();
            Game.Do("call CasinoProfile.ShowPanelAvatar");
            AvatarEntity[] avatars = Rows<AvatarEntity>(profile.panelAvatarScrollContent);
            // The picker lists avatars "1" to "9", and each entry's sprite carries its own name.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }, avatars.Select(a => a.avatarname));
            Assert.All(avatars, a => Assert.Equal(a.avatarname, a.imgAvatar.sprite.name));
            avatars[4].button.onClick.Invoke();
            // Picking the fifth entry sets the profile image and the UserAvatar user variable to
            // "5".
            Game.Until(() => profile.imgAvatarInfo.sprite?.name == "5", "the new avatar");
            Assert.Equal("5", ConnectionManager.Connection.MySelf.GetVariable("UserAvatar").GetStringValue());
            // The avatar panel closes on its own after a short delay, so the test waits before
            // checking it.
            Game.Do("wait 0.5");
            Assert.False(profile.panelAvatar.activeSelf);
        }

        [Fact]
        public void AchievementsListTheGamesPlayed()
        {
            Enter();
            CasinoProfile profile = OpenProfile();
            Game.Do("call CasinoProfile.ShowThanhTichPanel");
            // Rows are filled by a server answer, so the count is awaited before they are read.
            Game.Until(() => Rows<UserGamesRecordItem>(profile.rectThanhTich).Length == 2, "the records");
            UserGamesRecordItem[] rows = Rows<UserGamesRecordItem>(profile.rectThanhTich);
            // TLMN shows its short name; chess shows its experience as its level
            Assert.Equal(new[] { "TLMN 3 40 22", "Cờ Tướng 850 12 5" }, rows.Select(r => string.Join(" ", r.GameName.text, r.Level.text, r.TotalPlays.text, r.TotalWins.text)));
        }

        // The profile answers its own commands from the start, opened or not.
        [Theory]
        [InlineData("CHANGE_PASS")]
        [InlineData("CREATE_USER")]
        public void AFailedAnswerShowsItsMessageBeforeTheProfileIsOpened(string cmd)
        {
            Enter();
            // The answer is pushed while the profile has never been opened. Its message must still
            // appear, because the profile handles these commands from the start.
            Push(cmd, "{\"status\": false, \"message\": \"Lỗi máy chủ\"}");
            Game.Until(() => Modal() == "Lỗi máy chủ", "the message");
        }

        // Mail and news

        [Fact]
        public void NewsOpenWithTheirLink()
        {
            Enter();
            // Tab 1 of the inbox dialog holds the news list.
            Game.Do("call CasinoGamesController.btnInbox_Click", "call CasinoHopThu.BtnTab_OnClick 1");
            CasinoHopThu hopThu = Dialog<CasinoHopThu>();
            Game.Until(() => Rows<NewsEntity>(hopThu.RecThongBaoContent).Length == 1, "the news");
            Rows<NewsEntity>(hopThu.RecThongBaoContent)[0].button.onClick.Invoke();
            Assert.Equal(new[] { "Chào mừng", "Chào mừng bạn đến với sòng bài." }, new[] { hopThu.thongBaoTieuDe.text, hopThu.thongBaoNoiDung.text });
            Assert.True(hopThu.btnGoto.gameObject.activeSelf);
            // Opening the link is seen as an OpenURL line on standard error.
            Assert.Contains("OpenURL: https://example.com/tin-tuc/1", Errors(() => Game.Do("call CasinoHopThu.btnThongBaoGoto")));
        }

        [Fact]
        public void TheInboxReadsAndDeletesWithTheBadgeFollowing()
        {
            Enter(true);
            // A new account starts with two unread mails shown on the lobby badge.
            Game.Until(() => Games.imgEmailUnread.gameObject.activeSelf && Games.txtEmailUnread.text == "2", "two unread");
            Game.Do("call CasinoGamesController.btnInbox_Click");
            CasinoHopThu hopThu = Dialog<CasinoHopThu>();
            Game.Until(() => Rows<EmailEntity>(hopThu.RecInboxContent).Length == 3, "the inbox");
            Assert.Equal("HỘP THƯ", hopThu.txtTitle.text);
            // Opening the first of the three mails marks it read, so the badge drops to one.
            Rows<EmailEntity>(hopThu.RecInboxContent)[0].button.onClick.Invoke();
            Assert.Equal(new[] { "Quà đăng nhập", "Bạn nhận được 5.000 Gold." }, new[] { hopThu.emailTieuDe.text, hopThu.emailNoiDung.text });
            Game.Until(() => Games.txtEmailUnread.text == "1", "one unread");
            Game.Do("call CasinoHopThu.ConfirmDeleteEmailDetail");
            // Deleting needs the confirm button of the modal.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            // After deletion the two remaining mails stay in their original order.
            Game.Until(() => Rows<EmailEntity>(hopThu.RecInboxContent).Select(e => e.txtTitle.text).SequenceEqual(new[] { "Bảo trì máy chủ", "Chào mừng" }), "the rest");
            Game.Do("call CasinoHopThu.MarkAllEmailReadClick");
            // Marking all mails read hides the unread badge entirely.
            Game.Until(() => !Games.imgEmailUnread.gameObject.activeSelf, "none unread");
            Game.Do("call CasinoHopThu.ConfirmDeleteAllEmail");
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Game.Until(() => Rows<EmailEntity>(hopThu.RecInboxContent).Length == 0, "an empty inbox");
        }

        // Leaderboard

        [Fact]
        public void TheLeaderboardRanksTheRichest()
        {
            Enter();
            // Registered before the click, so the leaderboard's first request is recorded.
            Func<ISFSObject> asked = Answer("GET_LEADER_BOARD");
            Game.Do("call CasinoGamesController.btnLeaderBoard_Click");
            CasinoXepHang xepHang = Dialog<CasinoXepHang>();
            Game.Until(() => Rows<UserLeaderBoardEntity>(xepHang.transformUserList).Length == 3, "the board");
            UserLeaderBoardEntity[] rows = Rows<UserLeaderBoardEntity>(xepHang.transformUserList);
            Assert.Equal(new[] { "1 Quản Trị 50M", "2 Tester Một 1M", "3 Khách 0" }, rows.Select(r => string.Join(" ", r.txtStt.text, r.txtUserName.text, r.txtAmt.text)));
            // Only the first row shows a medal.
            Assert.Equal(new[] { true, false, false }, rows.Select(r => r.imgHuyChuong.gameObject.activeSelf));
            // The third row's amount is 0, and its cashHolder_K is hidden.
            Assert.False(rows[2].cashHolder_K.activeSelf);
            // The default request asks for "daigia", "gold" and "ngay".
            Assert.Equal(new[] { "daigia", "gold", "ngay" }, new[] { "type", "currencyCode", "time" }.Select(k => asked().GetUtfString(k)));
        }

        [Theory]
        [InlineData("ChangeTab_Click 3 Casino_MauBinh", "Casino_MauBinh gold ngay", "tien1")]
        [InlineData("ChangeCurrency 2", "daigia silver ngay", "tien2")]
        [InlineData("ChangeRankTime 2", "daigia gold tuan", "tien1")]
        public void TabsCurrenciesAndTimesAskTheirBoard(string call, string request, string coin)
        {
            Enter();
            Game.Do("call CasinoGamesController.btnLeaderBoard_Click");
            Game.Until(() => Rows<UserLeaderBoardEntity>(Dialog<CasinoXepHang>().transformUserList).Length == 3, "the first board");
            // Registered only after the first board has loaded, so asked() stays null until the
            // answer to the call under test arrives.
            Func<ISFSObject> asked = Answer("GET_LEADER_BOARD");
            Game.Do("call CasinoXepHang." + call);
            Game.Until(() => asked() != null, "the board");
            Assert.Equal(request, string.Join(" ", new[] { "type", "currencyCode", "time" }.Select(k => asked().GetUtfString(k))));
            // The short wait lets the rows refresh before their coin sprite is compared: "tien2"
            // for the second currency, "tien1" otherwise.
            Game.Do("wait 0.1");
            Assert.All(Rows<UserLeaderBoardEntity>(Dialog<CasinoXepHang>().transformUserList), r => Assert.Equal(coin, r.imgCoin.sprite.name));
        }

        [Fact]
        public void AFailedGameListLeavesTheGameTabsAsTheyWere()
        {
            Enter();
            string errors = Errors(() =>
            {
                // A failed GET_GAME_TYPES must show its message without any exception reaching
                // standard error.
                Push("GET_GAME_TYPES", "{\"status\": false, \"message\": \"Lỗi máy chủ\"}");
                Game.Until(() => Modal() == "Lỗi máy chủ", "the message");
            });
            Assert.DoesNotContain("Exception", errors);
            // Both dialogs keep the 10 game tabs they had before the failed answer.
            Assert.Equal(10, Dialog<CasinoXepHang>().lstButtonGameTypes.Count);
            Assert.Equal(10, Dialog<CasinoLuatChoi>().lstButtonGameTypes.Count);
        }

        // Friends

        [Fact]
        public void ARequestOpensFirstAndOnceAcceptedIsAFriend()
        {
            Enter();
            Push("FRIEND_REQUEST_NOTIFY", "{\"userId\": \"2001\", \"username\": \"ban1\", \"displayName\": \"Bạn Một\", \"star:float\": 3.5, \"avatar\": \"4\", \"state\": 1}");
            // The pushed request sets the user's relation to RELATION_TYPE_ACCEPT_AWAIT before the
            // friends dialog is opened.
            Game.Until(() => UserFriends.IsFriend("2001") == UserFriends.RELATION_TYPE_ACCEPT_AWAIT, "the request");
            Game.Do("call CasinoGamesController.btnFriends_Click");
            CasinoFriends friends = Dialog<CasinoFriends>();
            FriendEntity row = Rows<FriendEntity>(friends.RecFriendsContent).Single();
            Assert.Equal("Bạn Một", row.username.text);
            // A star value of 3.5 fills the five stars as 1, 1, 1, 0.5 and 0.
            Assert.Equal(new[] { 1f, 1f, 1f, 0.5f, 0f }, Enumerable.Range(0, 5).Select(i => row.StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount));
            Assert.True(row.btnAccept.gameObject.activeSelf);
            row.btnAccept.onClick.Invoke();
            Game.Do("wait 0.1");
            // Once accepted, the request leaves the dialog's open tab, which then shows its empty
            // panel.
            Assert.True(friends.PanelNoItem.activeSelf);
            Game.Do("call CasinoFriends.BtnTab_OnClick 0", "wait 0.1");
            row = Rows<FriendEntity>(friends.RecFriendsContent).Single();
            // On tab 0 the new friend has no accept button and shows the "banchoi-avlable" state
            // sprite.
            Assert.False(row.btnAccept.gameObject.activeSelf);
            Assert.Equal("banchoi-avlable", row.imgState.sprite.name);
        }

        // A friend is deleted, a request (received or sent) rejected; the other user hears it.
        [Theory]
        [InlineData(0, UserFriends.USERFRIEND_ACTION_DELETE)]
        [InlineData(1, UserFriends.USERFRIEND_ACTION_REJECT)]
        [InlineData(2, UserFriends.USERFRIEND_ACTION_REJECT)]
        public void RemovingTellsTheOtherUser(int tab, int action)
        {
            Enter();
            SmartFox other = Client("admin1");
            ISFSObject heard = null;
            // The second connection records the USER_RELATIONSHIP_UPDATE it is sent when the test
            // client removes the relation.
            other.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => heard = (string)e.Params["cmd"] == "USER_RELATIONSHIP_UPDATE" ? (SFSObject)e.Params["params"] : heard);
            if (tab == 1)
                UserFriends.AddFriends("1001", "tester1", "1002", "admin1", "Quản Trị", 0, "2");
            else
                Push("FRIEND_REQUEST_NOTIFY", "{\"userId\": \"1002\", \"username\": \"admin1\", \"displayName\": \"Quản Trị\", \"avatar\": \"2\", \"state\": 1}");
            if (tab == 0)
                Push("USER_RELATIONSHIP_UPDATE", "{\"userId\": \"1002\", \"action\": " + UserFriends.USERFRIEND_ACTION_ACCEPT + "}");
            Game.Until(() => UserFriends.IsFriend("1002") == tab, "the relation");
            Game.Do("call CasinoGamesController.btnFriends_Click", "call CasinoFriends.BtnTab_OnClick " + tab, "wait 0.1");
            Rows<FriendEntity>(Dialog<CasinoFriends>().RecFriendsContent).Single().btnRemove.onClick.Invoke();
            // The second connection's queued events are only dispatched when ProcessEvents is
            // called, so the wait calls it on each poll.
            Game.Until(() => { other.ProcessEvents(); return heard != null; }, "the other user");
            // Deleting a friend sends USERFRIEND_ACTION_DELETE, while rejecting either kind of
            // request sends USERFRIEND_ACTION_REJECT.
            Assert.Equal(action, heard.GetInt("action"));
            Assert.Equal(UserFriends.RELATION_TYPE_NOT_FRIEND, UserFriends.IsFriend("1002"));
            Game.Do("wait 0.1");
            Assert.True(Dialog<CasinoFriends>().PanelNoItem.activeSelf);
            other.Disconnect();
        }

        // Reward exchange

        [Fact]
        public void TheRatesListTheCardsAndAPickedOneShowsItsPrice()
        {
            Enter();
            Game.Do("call CasinoGamesController.btnDoiThuong_Click");
            CasinoDoiThuong doiThuong = Dialog<CasinoDoiThuong>();
            // The card list is filled by a server answer, so the wait holds until three rows
            // exist.
            Game.Until(() => Rows<NapTienEntity>(doiThuong.RecCardContent).Length == 3, "the cards");
            Assert.Equal(new[] { "Vietel - 100K", "Mobi - 200K", "Vina - 500K" }, Rows<NapTienEntity>(doiThuong.RecCardContent).Select(c => c.txtGiaBan.text));
            // Before any pick, the first card is shown as selected.
            Assert.Equal("Thẻ cào Viettel mệnh giá 100K", doiThuong.txtLoaiThe.text);
            Rows<NapTienEntity>(doiThuong.RecCardContent)[2].button.onClick.Invoke();
            // Picking the third card shows its description, price, minimum balance and provider
            // icon.
            Assert.Equal(new[] { "Thẻ cào Vinaphone mệnh giá 500K", "Giá bán : 600K Gold", "Tiền tối thiểu: 1.1M gcoin", "icon_vina" },
                new[] { doiThuong.txtLoaiThe.text, doiThuong.txtGiaBan.text, doiThuong.txtMinCashToExchange.text, doiThuong.iconLoaiThe.sprite.name });
        }

        // tester1 (1,000,000 gold) redeems a card when the price and what must stay are covered.
        [Theory]
        [InlineData(0, "Bạn có chắc chắn muốn đổi thẻ cào này?")]
        [InlineData(2, "Bạn không đủ tiền đổi thưởng")]
        public void RedeemingAsksWhenTheGoldCoversTheCard(int card, string message)
        {
            Enter();
            // Registered before the dialog opens, so the redeem request sent on confirm is
            // recorded.
            Func<ISFSObject> asked = Answer("DOI_THUONG_THE_CAO");
            Game.Do("call CasinoGamesController.btnDoiThuong_Click");
            CasinoDoiThuong doiThuong = Dialog<CasinoDoiThuong>();
            Game.Until(() => Rows<NapTienEntity>(doiThuong.RecCardContent).Length == 3, "the cards");
            // Card 0 is covered by the shared account's gold and gets the confirm prompt, while
            // card 2 is refused.
            Rows<NapTienEntity>(doiThuong.RecCardContent)[card].button.onClick.Invoke();
            Game.Do("call CasinoDoiThuong.SendDoiThuong");
            Assert.Equal(message, Modal());
            ModalPanel.Instance().btnOk.onClick.Invoke();
            // Only the covered card goes on to the server: OK on the refusal just closes the
            // modal.
            if (card == 0)
            {
                Game.Until(() => Modal() == "Đổi thưởng thành công, thẻ cào có trong lịch sử đổi thưởng", "the answer");
                // The request carries the action type, the provider code and the card's price as a
                // double.
                Assert.Equal(new[] { "doithuong", "VTT", "100000" }, new[] { asked().GetUtfString("actionType"), asked().GetUtfString("cardProvider"), asked().GetDouble("priceProductAmt").ToString() });
            }
        }

        [Fact]
        public void AnUnverifiedAccountIsSentToTheSmsStep()
        {
            Enter(true);
            Game.Do("call CasinoGamesController.btnDoiThuong_Click");
            Game.Until(() => Rows<NapTienEntity>(Dialog<CasinoDoiThuong>().RecCardContent).Length == 3, "the cards");
            // A new account has no verified phone, so redeeming is refused before any card check.
            Game.Do("call CasinoDoiThuong.SendDoiThuong");
            string id = GameUserData.GetUserID();
            Assert.Equal("Tài khoản " + id + " chưa xác thực số điện thoại. Soạn tin KH " + id + " gửi 8085 để xác thực.", Modal());
            Assert.Equal("Xác thực", ModalPanel.Instance().txtOk.text);
            // The modal's OK button is relabelled, and pressing it opens an SMS URL whose body
            // carries the user id.
            Assert.Contains("OpenURL: sms:8085?body=KH " + id, Errors(() => ModalPanel.Instance().btnOk.onClick.Invoke()));
        }

        [Fact]
        public void ANewMembersActivationDialogShowsTheServersGuide()
        {
            Enter(true);
            Game.Do("call CasinoGamesController.ShowActiveAccount");
            // The activation guide text carries the new account's id.
            Assert.Equal("Soạn tin KH " + GameUserData.GetUserID() + " gửi 8085 để kích hoạt tài khoản.", Games.txtActiveAccountGuide.text);
            Assert.Contains("OpenURL: sms:8085?body=KH " + GameUserData.GetUserID(), Errors(() => Game.Do("call CasinoGamesController.SubmitActiveAccount")));
        }

        [Fact]
        public void TheHistoryListsTheCardsAndClearsTheBadge()
        {
            Enter();
            // A countunread answer with a count of 1 turns on the lobby's reward badge.
            Push("DOI_THUONG_THE_CAO", "{\"actionType\": \"countunread\", \"countDoiThuongUnread\": 1}");
            Game.Until(() => Games.imgDoiThuongUnread.gameObject.activeSelf, "the badge");
            Game.Do("call CasinoGamesController.btnDoiThuong_Click", "call CasinoDoiThuong.BtnTab_OnClick 2");
            CasinoDoiThuong doiThuong = Dialog<CasinoDoiThuong>();
            // Opening the history tab (tab 2) clears the badge.
            Game.Until(() => !Games.imgDoiThuongUnread.gameObject.activeSelf, "the badge cleared");
            DoiThuongGiaoDichEntity row = Rows<DoiThuongGiaoDichEntity>(doiThuong.RecHistoryContent).Single();
            // The serial field shows two numbers on separate lines.
            Assert.Equal(new[] { "Viettel", "10001234567\n912345678901", "31/12/2025", "100K vnd" }, new[] { row.txtLoaiThe.text, row.txtSerial.text, row.txtHetHan.text, row.txtAmt.text });
            Assert.True(doiThuong.PanelHistoryHolder.activeSelf);
        }

        // Agents

        [Fact]
        public void TheAgentsAreListed()
        {
            Enter();
            Game.Do("call CasinoGamesController.BtnTroGiupClick");
            CasinoDaiLy daiLy = Dialog<CasinoDaiLy>();
            // Agents come from a server answer, so their rows are awaited.
            Game.Until(() => Rows<DaiLyEntity>(daiLy.RectDaiLyContent).Length == 2, "the agents");
            Assert.Equal(new[] { "Đại lý Hà Nội daily_hn 0911111111 12 Hàng Bạc, Hà Nội", "Đại lý Sài Gòn daily_sg 0922222222 34 Lê Lợi, TP.HCM" },
                Rows<DaiLyEntity>(daiLy.RectDaiLyContent).Select(d => string.Join(" ", d.txtName.text, d.txtUserName.text, d.txtPhone.text, d.txtAddress.text)));
        }

        // Game rules

        // The game list answered again: one rules tab and one leaderboard tab per game.
        [Fact]
        public void ASecondGameListKeepsOneRulesTabPerGame()
        {
            Enter();
            CasinoLuatChoi luatChoi = Dialog<CasinoLuatChoi>();
            // A second GET_GAME_TYPES with two games must replace the existing tabs, not add to
            // them.
            Push("GET_GAME_TYPES", "{\"gameTypeID\": [\"Casino_TLMN\", \"Casino_MauBinh\"], \"gameTypeName\": [\"Tiến Lên Miền Nam\", \"Mậu Binh\"], "
                + "\"gameTypeIcon\": [\"icon_tlmn\", \"icon_maubinh\"], \"gameServerId:utf[]\": [], \"gameHost:utf[]\": [], \"gamePort:int[]\": []}");
            Game.Until(() => luatChoi.transformBtnGameType.childCount == 2, "the two tabs");
            Assert.Equal(2, luatChoi.lstButtonGameTypes.Count);
            // The leaderboard dialog drops to the same two tabs.
            Assert.Equal(2, Dialog<CasinoXepHang>().lstButtonGameTypes.Count);
        }

        [Fact]
        public void TheRulesStartAtTheLastGameAndFollowTheTab()
        {
            // The last joined zone is set before login and cleared in finally, so later tests
            // start without it.
            GameUserData.SetLastJoinZone("Casino_SamLoc");
            try { Enter(); }
            finally { GameUserData.SetLastJoinZone(null); }
            Game.Do("call CasinoLuatChoi.Show");
            CasinoLuatChoi luatChoi = Dialog<CasinoLuatChoi>();
            // The rules open on the last joined game's text rather than the first tab's.
            Game.Until(() => luatChoi.txtLuatChoi.text.StartsWith("Sâm Lốc"), "the rules");
            // Reads the alpha of each tab's first child image. Index 0 is skipped because
            // GetComponentsInChildren also returns the button's own image.
            float[] Highlights() => luatChoi.lstButtonGameTypes.Select(b => b.GetComponentsInChildren<Image>()[1].color.a).ToArray();
            Assert.Equal(new[] { "SÂM LỐC", "TÁ LẢ" }, luatChoi.lstButtonGameTypes.Take(2).Select(b => b.GetComponentInChildren<Text>().text));
            // Only the first of the ten tabs is highlighted at first.
            Assert.Equal(new[] { 1f }.Concat(Enumerable.Repeat(0f, 9)), Highlights());
            luatChoi.lstButtonGameTypes.Last().onClick.Invoke();
            Game.Until(() => luatChoi.txtLuatChoi.text.StartsWith("Mậu Binh"), "the other rules");
            // Clicking the last tab moves the single highlight there.
            Assert.Equal(Enumerable.Repeat(0f, 9).Concat(new[] { 1f }), Highlights());
        }

        // Zone chat popup

        [Fact]
        public void TheChatPopupShowsRoomsAndMessagesAndSends()
        {
            Enter();
            // Registered before the popup opens, so the answer sent when it is hidden can be seen.
            Func<ISFSObject> closed = Answer("CHAT_DEACTIVED");
            Game.Do("call ChatPopupManager.Show");
            ChatPopupManager chat = Dialog<ChatPopupManager>();
            // Each message is listed as its clone name plus its text, so the client's own messages
            // (SmsItemOwner) can be told apart from others (SmsItem).
            string[] Lines() => chat.listMessagePanel.transform.Cast<Transform>().Select(t => t.name + " " + t.GetComponent<ChatPopup.SmsItem>().message.text).ToArray();
            Game.Until(() => Lines().Length == 2, "the messages");
            Assert.Equal(new[] { "Sảnh chung", "Tiến Lên", "Phòng VIP" }, Rows<ChatRoom>(chat.listRoomPanel.transform).Select(r => r.title.text));
            Assert.Equal(new[] { "SmsItem(Clone) Chào mọi người", "SmsItemOwner(Clone) Chào anh" }, Lines());
            Game.Do("set ChatPopupManager.txtMessage Xin chào", "call ChatPopupManager.Send_OnClick");
            Game.Until(() => Lines().Length == 3, "my message");
            Assert.Equal("SmsItemOwner(Clone) Xin chào", Lines()[2]);
            SmartFox other = Client("admin1");
            ISFSObject said = SFSObject.NewInstance();
            said.PutUtfString("room_id", "1");
            said.PutUtfString("message", "Chào cả nhà");
            // The second account sends to room "1", and the message must reach the open popup as
            // someone else's.
            other.Send(new ExtensionRequest("CHAT_SEND_MSG", said));
            Game.Until(() => Lines().Length == 4, "the other's message");
            Assert.Equal("SmsItem(Clone) Chào cả nhà", Lines()[3]);
            Assert.Equal("Quản Trị", chat.listMessagePanel.transform.GetChild(3).GetComponent<ChatPopup.SmsItem>().displayName.text);
            other.Disconnect();
            Game.Do("call ChatPopupManager.Hide");
            // Hiding the popup sends CHAT_DEACTIVED, and the test waits for its answer.
            Game.Until(() => closed() != null, "CHAT_DEACTIVED");
        }

        [Fact]
        public void ADisabledChatRoomShowsItsMessage()
        {
            Enter();
            Game.Do("call ChatPopupManager.Show");
            ChatPopupManager chat = Dialog<ChatPopupManager>();
            Game.Until(() => Rows<ChatRoom>(chat.listRoomPanel.transform).Length == 3, "the rooms");
            // The third room is the one the server marks as restricted.
            Rows<ChatRoom>(chat.listRoomPanel.transform)[2].roomClick.Invoke();
            Assert.True(chat.msgBox.panel.activeSelf);
            Assert.Equal("Phòng VIP dành cho VIP 3 trở lên", chat.msgBox.txtMessage.text);
            // Picking the restricted room leaves the two messages already shown in place.
            Assert.Equal(2, chat.listMessagePanel.transform.childCount);
        }
    }
}
