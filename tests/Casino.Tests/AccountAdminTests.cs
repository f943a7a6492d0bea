/*
 * These xUnit tests drive the game client through the shared Game helper. Each test logs in with
 * Open for the account screen (CasinoThongTinController) or OpenAdmin for the Tài Xỉu admin panel
 * (CasinoTaiXiuController). It then sends text commands through Game.Do: "set" fills a field,
 * "call" runs a handler with optional arguments, and "load", "wait" and "mouse" drive scenes, time
 * and input. Game.Until polls until a condition holds and names what it waited for. Push has the
 * test server send a command to a user. Results are read back from UI fields, the modal text
 * (Modal()) and ConnectionManager.Connection.
 */
using System.IO;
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
    /// <summary>
    /// xUnit runs the tests of one named collection one at a time, which these tests need because
    /// they all act on the same loaded scene and the same ConnectionManager.Connection.
    /// </summary>
    [Collection("game")]
    public class AccountAdminTests
    {
        /// <summary>
        /// Both properties search the scene on every access instead of caching, so after a scene
        /// load they return the newly created controller rather than the one that was replaced.
        /// </summary>
        static CasinoThongTinController ThongTin => Object.FindObjectOfType<CasinoThongTinController>();
        static CasinoTaiXiuController Admin => Object.FindObjectOfType<CasinoTaiXiuController>();

        // Logs in (a new account unless given), opens the account screen from the game list and waits for the user's info.
        static string Open(string user = null, string password = "123456")
        {
            // RegisterAndEnter's returned name is passed back to the caller, so a test can later
            // log in again as the same new account.
            if (user == null) user = Game.RegisterAndEnter();
            else Game.Login(user, password);
            // Loading the account screen is held back until the first game list entry is active,
            // which shows that the login has finished.
            Game.Until(() => Object.FindObjectOfType<CasinoGamesController>().gameObj[0].activeSelf, "the game list");
            Game.Do("load ThongTin");
            // The user name field stays empty until the server's user info has been applied, so a
            // non-empty text marks the screen as ready.
            Game.Until(() => ThongTin.UserName.text.Length > 0, "the user's info");
            return user;
        }

        /// <summary>
        /// The server reply starts with "pushed" only when it accepted the message for that user;
        /// any other reply fails the assertion, and xUnit shows that reply.
        /// </summary>
        static void Push(string user, string cmd, string json)
        {
            Assert.StartsWith("pushed", Shell.Server.Push(user, cmd, json));
        }

        // Fills a form of the screen (field value pairs), presses its button and waits for the message.
        static void Submit(string button, string message, params string[] fields)
        {
            // The fields come in pairs of a controller field name at an even index and its value
            // after it, e.g. ("txtMobile", "0912345678") becomes "set
            // CasinoThongTinController.txtMobile 0912345678"; an odd count would index past the
            // end of the array.
            for (int i = 0; i < fields.Length; i += 2)
                Game.Do("set CasinoThongTinController." + fields[i] + " " + fields[i + 1]);
            Game.Do("call CasinoThongTinController." + button);
            Game.Until(() => Modal() == message, message);
        }

        /// <summary>
        /// One form serves both the login password and the trade password; the open handler picks
        /// which, and the submit and its three fields are the same for both.
        /// </summary>
        static void Password(string open, string old, string pass, string confirm, string message)
        {
            Game.Do("call CasinoThongTinController." + open);
            Submit("btnPassSubmit_OnClick", message, "txtOldPass", old, "txtNewPass", pass, "txtNewPassConfirm", confirm);
        }

        /// <summary>
        /// TransItem values are used as child indices, so casting one to int selects that column's
        /// Text in a transaction row.
        /// </summary>
        static string Cell(Transform row, TransItem item) => row.GetChild((int)item).GetComponent<Text>().text;

        [Fact]
        public void TheScreenShowsTheUsersOwnInfo()
        {
            // The fixed account tester1 is used because the expected ID, VIP level, stars and
            // contact details belong to it.
            Open("tester1");
            CasinoThongTinController t = ThongTin;
            // Cash as the account has it now: other tests move tester1's cash.
            Sfs2X.Entities.User me = ConnectionManager.Connection.MySelf;
            Assert.Equal(new[] { "TESTER1 (ID: 1001)", "Tester Một", me.GetVariable("UserCash").GetDoubleValue().ToString("N0"), me.GetVariable("UserCash_S").GetDoubleValue().ToString("N0"), "VIP 1", "Nam", "0900000001", "tester1@example.com", "Tạo MK giao dịch" },
                new[] { t.UserName.text, t.DisplayName.text, t.UserCash.text, t.UserCash_S.text, t.VipName.text, t.Sex.text, t.Mobile.text, t.Email.text, t.btnTradePass.GetComponentInChildren<Text>().text });
            // The fill amounts of the first five stars, 1, 1, 0.5, 0, 0, are two and a half stars
            // for this account.
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f }, Enumerable.Range(0, 5).Select(i => t.StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount));
            Assert.Equal("1", t.imgAvatarInfo.sprite.name);
            // Contact and sex fields stay read-only until the update button is pressed, as the
            // update test shows.
            Assert.False(t.txtMobile.interactable || t.txtEmail.interactable || t.toggleMale.interactable);
            // A registered account has no create button; the guest test below shows it appearing
            // when the user info is empty.
            Assert.False(t.btnCreateUser.gameObject.activeSelf);
        }

        [Fact]
        public void AGuestCreatesAnAccountAndLogsInWithIt()
        {
            Open();
            // A user info message with empty userName and userID puts the screen into guest mode,
            // which shows the create button and hides the change-info, change-password and
            // transfer buttons.
            Push(GameUserData.GetUserName(), "GET_USER_INFO", "{\"userName\": \"\", \"userID\": \"\", \"displayName\": \"Khách\", \"vipName\": \"\", \"mobile\": \"\", \"email\": \"\"}");
            Game.Until(() => ThongTin.btnCreateUser.gameObject.activeSelf, "the guest's screen");
            Assert.False(ThongTin.btnChangeInfo.gameObject.activeSelf || ThongTin.btnChangePass.gameObject.activeSelf || ThongTin.btnTradeCash.gameObject.activeSelf);
            string name = Game.NewName();
            Game.Do("call CasinoThongTinController.btnCreateUser_OnClick");
            Submit("btnCreateSubmit_OnClick", "Tạo tài khoản thành công", "txtCreateUserName", name, "txtCreatePass", "abcdef", "txtCreatePassConfirm", "abcdef");
            Assert.Equal(name, ThongTin.UserName.text);
            // After a successful creation the screen switches to registered mode without being
            // reloaded.
            Assert.True(ThongTin.btnChangePass.gameObject.activeSelf && !ThongTin.btnCreateUser.gameObject.activeSelf);
            // Logging in again with the new name and password proves the account exists on the
            // server; otherwise Open's waits time out.
            Open(name, "abcdef");
        }

        /// <summary>
        /// Each row is one rejected create attempt with its expected modal: an empty name, a
        /// 3-character password, a mismatched confirmation, and the taken name tester1.
        /// </summary>
        [Theory]
        [InlineData("", "abcdef", "abcdef", "Chưa chọn tên đăng nhập!")]
        [InlineData("tester1", "abc", "abc", "Mật khẩu phải tối thiểu 6 ký tự!")]
        [InlineData("tester1", "abcdef", "abcdeg", "Mật khẩu xác nhận không khớp!")]
        [InlineData("tester1", "abcdef", "abcdef", "Tên đăng nhập đã tồn tại")]
        public void CreatingAnAccountIsChecked(string name, string pass, string confirm, string message)
        {
            // The create form is filled and submitted without pressing the create button first;
            // only the modal is checked.
            Open();
            Submit("btnCreateSubmit_OnClick", message, "txtCreateUserName", name, "txtCreatePass", pass, "txtCreatePassConfirm", confirm);
        }

        [Fact]
        public void TheRecordsTabListsTheUsersGames()
        {
            Open("tester1");
            // Argument 2 selects the records tab (panelChienCong); argument 3 selects the
            // transactions tab.
            Game.Do("call CasinoThongTinController.ChangeTab_Click 2");
            // The record rows live two levels down in the panel, under its first child's first
            // child.
            Transform rows = ThongTin.panelChienCong.transform.GetChild(0).GetChild(0);
            Game.Until(() => rows.childCount == 2, "the records");
            UserGamesRecordItem[] items = rows.Cast<Transform>().Select(r => r.GetComponent<UserGamesRecordItem>()).ToArray();
            Assert.Equal(new[] { "TIẾN LÊN MIỀN NAM", "3", "40", "22", "icon_tienlen" },
                new[] { items[0].GameName.text, items[0].Level.text, items[0].TotalPlays.text, items[0].TotalWins.text, items[0].GameIcon.sprite.name });
            Assert.Equal(new[] { "CỜ TƯỚNG", "850" }, new[] { items[1].GameName.text, items[1].Level.text }); // cờ: điểm kinh nghiệm
            // After the tab switch animation, only the selected panel has an x scale of 1 and the
            // others have 0.
            Game.Do("wait 0.5");
            Assert.Equal(new[] { 0f, 1f, 0f }, new[] { ThongTin.panelThongTin, ThongTin.panelChienCong, ThongTin.panelGiaoDich }.Select(p => p.transform.localScale.x));
        }

        [Fact]
        public void TransactionsOfEachTypeSlideIn()
        {
            Open("tester1");
            Transform body = ThongTin.TransBody.transform, header = ThongTin.TransHeader.transform;
            Game.Do("call CasinoThongTinController.ChangeTab_Click 3");
            // The transaction body has two row containers. The first type shown fills child 0 with
            // 6 rows.
            Game.Until(() => body.GetChild(0).childCount == 6, "the top-ups");
            Transform row = body.GetChild(0).GetChild(0);
            Assert.Equal(new[] { "02/01/2024 09:15", "$100,000K", "   Nạp thẻ Viettel 100.000" }, new[] { Cell(row, TransItem.DATE), Cell(row, TransItem.CASH), Cell(row, TransItem.CONTENT) });
            // In top-ups the user ID column and header child 3 are hidden; the transfer list shows
            // both.
            Assert.False(row.GetChild((int)TransItem.USERID).gameObject.activeSelf || header.GetChild(3).gameObject.activeSelf);
            // The second top-up row has an empty date in the test data.
            Assert.Equal("", Cell(body.GetChild(0).GetChild(1), TransItem.DATE));

            // Switching type fills the other container (child 1) while child 0 still holds the old
            // rows. The old rows slide out and are cleared after the animation.
            Game.Do("call CasinoThongTinController.btnChuyenTien_OnClick");
            Game.Until(() => body.GetChild(1).childCount == 6, "the transfers");
            row = body.GetChild(1).GetChild(0);
            Assert.Equal(new[] { "-$60,000K", "1002" }, new[] { Cell(row, TransItem.CASH), Cell(row, TransItem.USERID) });
            Assert.True(header.GetChild(3).gameObject.activeSelf);
            // The button of the type on show is disabled, so it cannot be pressed again.
            Assert.False(ThongTin.btnChuyenTien.interactable);
            Game.Do("wait 0.5");
            // Half a second later the old container is empty and the ScrollRect scrolls the new
            // one.
            Assert.Equal(0, body.GetChild(0).childCount);
            Assert.Equal(body.GetChild(1), ThongTin.TransBody.GetComponent<ScrollRect>().content);

            // The third type fills child 0 again, so the two containers alternate with each
            // switch.
            Game.Do("call CasinoThongTinController.btnChoiGame_OnClick");
            Game.Until(() => body.GetChild(0).childCount == 6, "the games");
            Assert.Equal(new[] { "$15,000S", "Tiến lên miền Nam", "-$5,000K", "Xóc đĩa" }, Enumerable.Range(0, 2)
                .SelectMany(i => new[] { Cell(body.GetChild(0).GetChild(i), TransItem.CASH), Cell(body.GetChild(0).GetChild(i), TransItem.GAMENAME) }));
            // Games show header child 4 as the game name column.
            Assert.True(header.GetChild(4).gameObject.activeSelf);
            Game.Do("wait 0.5");
            Assert.Equal(0, body.GetChild(1).childCount);
        }

        [Fact]
        public void UpdatedInfoIsShownAndLocked()
        {
            Open();
            // Game.Do runs its commands in order, so male is cleared before Submit turns female
            // on.
            Game.Do("call CasinoThongTinController.btnUpdateInfo_OnClick", "set CasinoThongTinController.toggleMale false");
            Submit("btnInfoSubmit_OnClick", "Lưu thông tin thành công", "txtMobile", "0912345678", "txtEmail", "ban@example.com", "toggleFemale", "true");
            Assert.Equal(new[] { "0912345678", "ban@example.com", "Nữ" }, new[] { ThongTin.Mobile.text, ThongTin.Email.text, ThongTin.Sex.text });
            // After saving, the fields are locked again and the update form is scaled to 0 once it
            // closes.
            Assert.False(ThongTin.txtMobile.interactable || ThongTin.txtEmail.interactable || ThongTin.toggleFemale.interactable);
            Game.Do("wait 0.5");
            Assert.Equal(0f, ThongTin.UpdateInfoHolder.transform.localScale.x);
            // Reloading both scenes fetches the info again from the server, so the check shows the
            // new sex was stored and not only set on screen.
            Game.Do("load Games", "load ThongTin");
            Game.Until(() => ThongTin.UserName.text.Length > 0, "the user's info again");
            Assert.Equal("Nữ", ThongTin.Sex.text);
        }

        [Fact]
        public void ABadEmailIsRefused()
        {
            Open();
            Game.Do("call CasinoThongTinController.btnUpdateInfo_OnClick");
            Submit("btnInfoSubmit_OnClick", "Email không đúng!", "txtEmail", "ban@");
            // A new account has no email, and the refused save leaves it empty.
            Assert.Equal("", ThongTin.Email.text);
        }

        [Fact]
        public void PasswordAndTradePasswordAreCreatedAndChanged()
        {
            // A new account is used so the changed passwords do not affect accounts other tests
            // log in with.
            string name = Open();
            Password("btnChangePass_OnClick", "123456", "654321", "654321", "Đổi mật khẩu thành công");
            Game.Do("call CasinoThongTinController.btnTradePass_OnClick");
            // With no trade password yet, the form asks for the login password as the old one and
            // for a trade password as the new one.
            Assert.Equal(new[] { "Mật khẩu đăng nhập", "Mật khẩu giao dịch" }, new[] { ThongTin.lblOldPass.text, ThongTin.lblNewPass.text });
            // The first trade password submit creates it, checked against the login password
            // 654321 set just before.
            Password("btnTradePass_OnClick", "654321", "111111", "111111", "Tạo mật khẩu giao dịch thành công");
            Password("btnTradePass_OnClick", "111111", "222222", "222222", "Đổi mật khẩu giao dịch thành công");
            // Once a trade password exists, the old-password label asks for the trade password
            // instead.
            Assert.Equal("Mật khẩu giao dịch", ThongTin.lblOldPass.text);
            // Logging in with 654321 proves the login password change; the button text now reads
            // change instead of create.
            Open(name, "654321");
            Assert.Equal("Đổi MK giao dịch", ThongTin.btnTradePass.GetComponentInChildren<Text>().text);
        }

        [Theory]
        [InlineData("btnChangePass_OnClick", "", "654321", "654321", "Chưa nhập mật khẩu cũ!")]
        [InlineData("btnTradePass_OnClick", "", "654321", "654321", "Chưa nhập mật khẩu đăng nhập!")]
        [InlineData("btnChangePass_OnClick", "123456", "65432", "65432", "Mật khẩu phải tối thiểu 6 ký tự!")]
        [InlineData("btnChangePass_OnClick", "123456", "654321", "654320", "Mật khẩu xác nhận không khớp với mật khẩu mới!")]
        [InlineData("btnTradePass_OnClick", "123456", "654321", "654320", "Mật khẩu xác nhận không khớp với mật khẩu giao dịch!")]
        [InlineData("btnChangePass_OnClick", "000000", "654321", "654321", "Mật khẩu cũ không đúng")]
        [InlineData("btnTradePass_OnClick", "000000", "654321", "654321", "Mật khẩu đăng nhập không đúng")]
        public void PasswordFormsAreChecked(string open, string old, string pass, string confirm, string message)
        {
            // Every row fails, so tester1's passwords never change. tester1 has no trade password,
            // so the trade rows check against its login password.
            Open("tester1");
            Password(open, old, pass, confirm, message);
        }

        [Fact]
        public void CashIsTransferredWithTheTradePassword()
        {
            // The receiver logs in first because GetUserID reads the logged-in user. The sender's
            // login then replaces it.
            string receiver = Open();
            string receiverId = GameUserData.GetUserID();
            string sender = Open();
            // The pushed cash message sets the sender to 200,000 so the amounts below are known.
            Push(sender, "GET_USER_CASH", "{\"userCash\": 200000}");
            Password("btnTradePass_OnClick", "123456", "111111", "111111", "Tạo mật khẩu giao dịch thành công");
            Game.Do("call CasinoThongTinController.btnTradeCash_OnClick");
            // The phone number check raises its modal at once, so no wait is needed.
            Assert.Equal("Phải nhập điện thoại trước khi chuyển tiền!", Modal());
            Submit("btnInfoSubmit_OnClick", "Lưu thông tin thành công", "txtMobile", "0912345678");
            // Clearing the Chip toggle leaves the transfer in Gold; the check messages below tie
            // toggleKrao to Gold and toggleSiling to Chip.
            Game.Do("call CasinoThongTinController.btnTradeCash_OnClick", "set CasinoThongTinController.toggleSiling false");
            Submit("btnTradeSubmit_OnClick", "Chuyển tiền thành công", "txtTradeToID", receiverId, "txtTradeCash", "60000", "txtTradeReason", "Quà", "txtTradePass", "111111");
            // 200,000 minus the 60,000 sent gives 140,000.
            Assert.Equal("140,000", ThongTin.UserCash.text);
            Open(receiver);
            // The expected 70,000 here and 2,510,000 in the jar test both fit a new account
            // starting at 10,000.
            Assert.Equal("70,000", ThongTin.UserCash.text);
        }

        [Fact]
        public void TransferNeedsATradePassword()
        {
            Open("tester1");
            Game.Do("call CasinoThongTinController.btnTradeCash_OnClick");
            // tester1 has no trade password, so the transfer button opens the password form in
            // trade mode instead.
            Assert.Equal("Chưa có mật khẩu giao dịch, tạo mới!", Modal());
            Assert.Equal("Mật khẩu giao dịch", ThongTin.lblNewPass.text);
        }

        /// <summary>
        /// The rows are: no currency chosen, an empty ID, an empty amount, an empty password, Gold
        /// or Chip that would leave less than 50,000, and a wrong trade password. For Chip, even 1
        /// is refused for tester1.
        /// </summary>
        [Theory]
        [InlineData(false, false, "1002", "1000", "111111", "Chưa chọn loại tiền cần chuyển!")]
        [InlineData(true, false, "", "1000", "111111", "Chưa nhập ID người được chuyển!")]
        [InlineData(true, false, "1002", "", "111111", "Chưa nhập số tiền chuyển!")]
        [InlineData(true, false, "1002", "1000", "", "Chưa nhập mật khẩu giao dịch!")]
        [InlineData(true, false, "1002", "960000", "111111", "Số Gold sau khi chuyển phải có tối thiểu 50.000 Gold!")]
        [InlineData(false, true, "1002", "1", "111111", "Số Chip sau khi chuyển phải có tối thiểu 50.000 Chip!")]
        [InlineData(true, false, "1002", "1000", "111111", "Mật khẩu giao dịch không đúng")]
        public void TransfersAreChecked(bool gold, bool chip, string to, string cash, string pass, string message)
        {
            Open("tester1");
            // bool.ToString gives "True" or "False", which becomes the set value of each toggle.
            Submit("btnTradeSubmit_OnClick", message, "toggleKrao", gold.ToString(), "toggleSiling", chip.ToString(),
                "txtTradeToID", to, "txtTradeCash", cash, "txtTradePass", pass);
        }

        [Fact]
        public void TheAvatarPickerShowsEachAvatarAndChangesIt()
        {
            Open();
            AvatarEntity[] avatars = ThongTin.panelAvatarScrollContent.Cast<Transform>().Select(t => t.GetComponent<AvatarEntity>()).ToArray();
            // The picker holds nine avatars named "1" to "9" in order, and each sprite is named
            // after its avatar.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i.ToString()), avatars.Select(a => a.avatarname));
            Assert.Equal(avatars.Select(a => a.avatarname), avatars.Select(a => a.imgAvatar.sprite.name));
            Game.Do("call CasinoThongTinController.ShowPanelAvatar");
            Assert.True(ThongTin.panelAvatar.activeSelf);
            // Index 4 is avatar "5". Clicking it changes the info image and the server user
            // variable UserAvatar.
            avatars[4].button.onClick.Invoke();
            Game.Until(() => ThongTin.imgAvatarInfo.sprite.name == "5", "the new avatar");
            Assert.Equal("5", ConnectionManager.Connection.MySelf.GetVariable("UserAvatar").GetStringValue());
            Game.Do("wait 0.5");
            Assert.False(ThongTin.panelAvatar.activeSelf);
            // The panel is opened again, clicked once, then closed through ClosePanelAvatar; it
            // ends inactive.
            Game.Do("call CasinoThongTinController.ShowPanelAvatar", "mouse 50 50", "call CasinoThongTinController.ClosePanelAvatar", "wait 0.5");
            Assert.False(ThongTin.panelAvatar.activeSelf);
        }

        [Fact]
        public void TheMenuOpensSettingsAndBackGoesToTheGameList()
        {
            Open("tester1");
            Game.Do("call CasinoThongTinController.btnMenu_Click");
            // The settings dialog is found by its tag, and its panel opens from the menu.
            Assert.True(GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>().panel.activeSelf);
            Game.Do("call CasinoThongTinController.btnBack_Click");
            Game.Until(() => Engine.ActiveScene == "Games", "Games");
            Game.Until(() => Object.FindObjectOfType<CasinoGamesController>().gameObj[0].activeSelf, "the game list");
        }

        /// <summary>
        /// The rows are a cash change notice, a broadcast where the modal shows the message and not
        /// the title, and a failed answer (status false) that shows its message.
        /// </summary>
        [Theory]
        [InlineData("PLAYER_CHANGE_CASH", "{\"userMessageAffect\": \"Bạn được cộng 5.000 Gold\"}", "Bạn được cộng 5.000 Gold")]
        [InlineData("CASINO_MESSAGE", "{\"title\": \"Bảo trì\", \"message\": \"Máy chủ bảo trì lúc 23h\"}", "Máy chủ bảo trì lúc 23h")]
        [InlineData("GET_GIAO_DICH", "{\"status\": false, \"message\": \"Lỗi máy chủ\"}", "Lỗi máy chủ")]
        public void NoticesAndFailedAnswersShowAMessage(string cmd, string json, string message)
        {
            Open("tester1");
            Push("tester1", cmd, json);
            Game.Until(() => Modal() == message, message);
        }

        // The user's info answered again once the screen is left for the top-up: the gone screen takes no part.
        [Fact]
        public void TopUpLeavesTheScreenWithoutItsListeners()
        {
            Open("tester1");
            Game.Do("call CasinoThongTinController.NapGold");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_NAPTIEN, "the top-up");
            // Standard error is captured so that an exception logged while handling the push can
            // be found. The finally block restores it even if Push fails.
            StringWriter err = new StringWriter();
            TextWriter stderr = System.Console.Error;
            System.Console.SetError(err);
            try
            {
                Push("tester1", "GET_USER_INFO", "{\"userName\": \"tester1\", \"userID\": \"1001\", \"displayName\": \"Tester Một\", \"vipName\": \"VIP 1\"}");
                // The wait gives the client time to receive and handle the pushed info before the
                // captured output is checked.
                Game.Do("wait 0.3");
            }
            finally { System.Console.SetError(stderr); }
            Assert.DoesNotContain("Exception", err.ToString());
        }

        [Fact]
        public void AnAcceptedInvitationLogsIntoTheOtherZoneAndOpensTheTable()
        {
            Open("tester1");
            // The table scene is registered so the client can load it once the invitation is
            // accepted.
            UnityEngine.SceneManagement.SceneManager.Register(GameConfig.SCENE_TLMN_GAME);
            ISFSObject join = SFSObject.NewInstance();
            join.PutBool("isplayrandom", true);
            join.PutUtfString("randomGroupName", "1");
            // Seated logs admin1 into Casino_TLMN with the join parameters and returns that
            // client. Its last joined room is the table the invitation names.
            SmartFox inviter = Seated("admin1", "Casino_TLMN", join);
            Push("tester1", "FRIEND_REQUEST_INVITE_GAME", "{\"msg\": \"Quản Trị mời bạn chơi Tiến Lên Miền Nam\", \"zone_name\": \"Casino_TLMN\", \"gameName\": \"Tiến Lên Miền Nam\", \"roomID\": "
                + inviter.LastJoinedRoom.Id + ", \"password\": \"\", \"host\": \"127.0.0.2\", \"port\": " + Config.SFS_DEFAULT_TCP_PORT + "}"); // a host the client does not know
            Game.Until(() => Modal() == "Quản Trị mời bạn chơi Tiến Lên Miền Nam", "the invitation");
            // Accepting the modal makes the client log into the invitation's zone and join the
            // room.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_TLMN_GAME, "the table");
            // The client has moved to the inviter's zone and room.
            Assert.Equal(new object[] { "Casino_TLMN", inviter.LastJoinedRoom.Id }, new object[] { ConnectionManager.Connection.CurrentZone, ConnectionManager.Connection.LastJoinedRoom.Id });
            // The admin client is disconnected so its seat does not stay on the server for later
            // tests.
            inviter.Disconnect();
        }

        // Logs the admin in; the login opens the Tài Xỉu admin panel, which loads the room's config.
        static void OpenAdmin(string user = "admin1")
        {
            // This Login overload takes the scene to expect, here the admin panel.
            Game.Login(user, "123456", GameConfig.SCENE_TAIXIU_ADMIN);
            // The bet time field is filled only once the room config has arrived.
            Game.Until(() => Admin.inputBetTime.text.Length > 0, "the room config");
        }

        [Fact]
        public void TheAdminPanelLoadsSavesAndCancelsTheRoomConfig()
        {
            OpenAdmin();
            CasinoTaiXiuController a = Admin;
            // Loaded values include the bet amounts as a comma list. While the game runs, the
            // state button reads "Tạm dừng"; the pause test sees it switch to "Bắt đầu" and back.
            Assert.Equal(new[] { "1000,5000,10000,50000", "40", "15", "Tạm dừng" },
                new[] { a.inputCashList.text, a.inputBetTime.text, a.inputResultTime.text, a.btnGameState.GetComponentInChildren<Text>().text });
            // Cancel restores the loaded 40 over the edited 99.
            Game.Do("set CasinoTaiXiuController.inputBetTime 99", "call CasinoTaiXiuController.BtnCancel_Click");
            Assert.Equal("40", a.inputBetTime.text);
            Game.Do("set CasinoTaiXiuController.inputCashList 2000,4000", "set CasinoTaiXiuController.inputBetTime 30", "set CasinoTaiXiuController.inputResultTime 10",
                "call CasinoTaiXiuController.BtnSaveConfig_Click 0");
            Game.Until(() => Modal() == "Cập nhật thành công", "the answer");
            // Going back to the login screen ends the connection. Logging in again reloads the
            // saved config from the server.
            Game.Do("call CasinoTaiXiuController.BackLoginScreen_Click");
            Game.Until(() => Engine.ActiveScene == "Login", "Login");
            Assert.False(ConnectionManager.Connection.IsConnected);
            OpenAdmin();
            // The saved values come back, so this test leaves admin1's room with the new config.
            Assert.Equal(new[] { "2000,4000", "30", "10" }, new[] { Admin.inputCashList.text, Admin.inputBetTime.text, Admin.inputResultTime.text });
        }

        /// <summary>
        /// Each row breaks one field: empty values, "5k" in the amounts, a letter O in "4O", and
        /// "1.5" where a whole number of seconds is expected.
        /// </summary>
        [Theory]
        [InlineData("", "40", "15", "Tiền cược không được trống")]
        [InlineData("1000,5k", "40", "15", "Tiền cược không đúng định dạng")]
        [InlineData("1000", "", "15", "Thời gian cược không được trống")]
        [InlineData("1000", "4O", "15", "Thời gian cược không đúng định dạng")]
        [InlineData("1000", "40", "", "Thời gian hiện kết quả không được trống")]
        [InlineData("1000", "40", "1.5", "Thời gian hiện kết quả không đúng định dạng")]
        public void TheConfigIsCheckedBeforeSaving(string cash, string betTime, string resultTime, string message)
        {
            OpenAdmin();
            Game.Do("set CasinoTaiXiuController.inputCashList " + cash, "set CasinoTaiXiuController.inputBetTime " + betTime,
                "set CasinoTaiXiuController.inputResultTime " + resultTime, "call CasinoTaiXiuController.BtnSaveConfig_Click 0");
            // The check modal is read without waiting, so it appears during the save call itself.
            Assert.Equal(message, Modal());
        }

        [Fact]
        public void TheGameIsPausedAndStarted()
        {
            OpenAdmin();
            Text label = Admin.btnGameState.GetComponentInChildren<Text>();
            // Each press toggles the state, and the label follows the server's answer.
            Game.Do("call CasinoTaiXiuController.BtnGameState_Click");
            Game.Until(() => label.text == "Bắt đầu", "paused");
            Game.Do("call CasinoTaiXiuController.BtnGameState_Click");
            Game.Until(() => label.text == "Tạm dừng", "started");
        }

        [Fact]
        public void AnInGameMessageIsSent()
        {
            OpenAdmin();
            Game.Do("call CasinoTaiXiuController.BtnThongBao_OnClick");
            Assert.True(Admin.panelMessageIngame.activeSelf);
            StringWriter log = new StringWriter();
            // The server log is wrapped with TextWriter.Synchronized because it can be written
            // from another thread while Game.Do runs.
            Shell.Server.Log = TextWriter.Synchronized(log);
            try { Game.Do("set CasinoTaiXiuController.inputMessageIngame Phiên sau tạm nghỉ", "call CasinoTaiXiuController.SendMessageIngame", "wait 0.5"); }
            finally { Shell.Server.Log = null; }
            Assert.False(Admin.panelMessageIngame.activeSelf);
            Assert.Contains("\"v\":\"Phiên sau tạm nghỉ\"", System.Text.RegularExpressions.Regex.Unescape(log.ToString()));
            // Sending the message shows no modal.
            Assert.Null(Modal());
        }

        [Fact]
        public void TheJarIsShownAndDeliveredToAUser()
        {
            // The receiver registers first so its ID is read while it is logged in. The admin
            // login then takes over the connection.
            string receiver = Game.RegisterAndEnter();
            string id = GameUserData.GetUserID();
            OpenAdmin();
            Game.Do("call CasinoTaiXiuController.BtnTraoHu_OnClick");
            Game.Until(() => Admin.panelTraoHu.activeSelf, "the jar");
            // The jar holds 2.5M before delivery.
            Assert.Equal(new[] { "2.5M", "Bạn sẽ trao 2.5M cho user ?" }, new[] { Admin.txtJarAmt.text, Admin.txtJarMessage.text });
            Game.Do("set CasinoTaiXiuController.inputJarUserID " + id, "call CasinoTaiXiuController.SendTraoHu_Click");
            Game.Until(() => Modal() == "Trao thưởng thành công", "the delivery");
            Game.Do("wait 0.5");
            Assert.False(Admin.panelTraoHu.activeSelf);
            Game.Do("call CasinoTaiXiuController.BtnTraoHu_OnClick");
            // Reopening the panel after delivery shows the jar emptied to "0".
            Game.Until(() => Admin.txtJarAmt.text == "0", "the empty jar");
            Open(receiver);
            // The receiver's cash shows the 2.5M added to its starting cash.
            Assert.Equal("2,510,000", ThongTin.UserCash.text);
        }

        [Theory]
        [InlineData("", "ID không được trống")]
        [InlineData("999999", "ID người nhận không tồn tại")]
        public void TheJarGoesOnlyToAnExistingUser(string id, string message)
        {
            OpenAdmin();
            Game.Do("set CasinoTaiXiuController.inputJarUserID " + id, "call CasinoTaiXiuController.SendTraoHu_Click");
            Game.Until(() => Modal() == message, message);
        }
    }
}
