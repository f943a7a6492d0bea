/*
 * Drives the account screen of a SmartFox-connected Unity client: profile details, stars and
 * buttons, edit panels for info, passwords, cash transfer and quick account creation, the
 * game-record list, the transaction-history list and the avatar picker. Each user action validates
 * the form and sends an extension request on the shared connection. ResponseReceived then routes
 * the reply by its command name to a matching binding or success handler, and those handlers swap
 * panels back. A pending game invitation is held in the invitation fields. Accepting one may
 * reconnect to another zone, log in, reload user info, and only then send the join-room request.
 * On success the new connection is handed to ConnectionManager and the game table scene is loaded.
 */
using Casino.Utility;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Game
{
    /// <summary>
    /// MonoBehaviour wired to the scene through its public fields; every panel switch keeps the
    /// object at its own current position and changes only the scale argument, with Vector3.one for
    /// the panel coming in and (0, 1, 0) for the one going out.
    /// </summary>
    public class CasinoThongTinController : MonoBehaviour
    {
        // button Thông Tin
        public GameObject StarHolder;
        public Button btnChangeInfo;
        public Button btnTradeCash;
        public Button btnChangePass;
        public Button btnTradePass;
        public Button btnCreateUser;
        public Text VipName;

        // panel Thông Tin
        public GameObject UserInfoHolder;
        public Image imgAvatarInfo;
        public Text UserName, DisplayName, Sex, UserCash, UserCash_S, Mobile, Email;

        /// <summary>
        /// Mirrors the server's hasTradePass flag from GET_USER_INFO and becomes true after
        /// CREATE_TRADE_PASS succeeds. It decides whether the trade-pass button opens the create
        /// form or the change form, and whether a transfer may start.
        /// </summary>
        private bool hasTradePass = false;

        // panel Thay Đổi Mật Khẩu
        public GameObject ChangePassHolder;
        public Button btnPassSubmit;
        public Text lblOldPass, lblNewPass;
        public InputField txtOldPass, txtNewPass, txtNewPassConfirm;

        /// <summary>
        /// Selects which request btnPassSubmit_OnClick sends: 1 is CHANGE_PASS, 2 is
        /// CREATE_TRADE_PASS and 3 is CHANGE_TRADE_PASS. It is set each time the shared password
        /// panel is opened, and 0 means the panel has not been opened yet.
        /// </summary>
        int passType = 0;

        // panel Cập Nhật Thông Tin
        public GameObject UpdateInfoHolder;
        public InputField txtDisplayName, txtMobile, txtEmail;
        public Toggle toggleMale, toggleFemale;

        /// <summary>
        /// Display name as last loaded from the server; UpdateUserInfo_Success compares the edited
        /// text with it to decide whether the name field should now be locked.
        /// </summary>
        private string oldDisplayName;

        // panel Trade Cash
        public GameObject TradeCashHolder;
        public Toggle toggleKrao, toggleSiling;
        public InputField txtTradeToID, txtTradeCash, txtTradeReason, txtTradePass;

        // panel Tao Nhanh User
        public GameObject CreateUserHolder;
        public InputField txtCreateUserName, txtCreatePass, txtCreatePassConfirm;


        // vụ Giao Dịch
        public Button btnNapThe, btnChuyenTien, btnChoiGame, btnThuong;
        public GameObject TransHeader;
        public GameObject TransBody;
        /// <summary>
        /// Transaction category sent with GET_GIAO_DICH and read back by BindGiaoDich to choose
        /// which header columns and row cells are shown, so it must be set before the request goes
        /// out.
        /// </summary>
        int transType = (int)TransType.NAPTHE;
        /// <summary>
        /// Child index of the TransBody scroll holder that currently shows the list. -1 means no
        /// list has been bound yet, which makes the first BindGiaoDich fill child 0 without a slide
        /// animation.
        /// </summary>
        int transHolderActive = -1;

        /// <summary>
        /// Connection used for every direct Send. It is taken from ConnectionManager in Awake and
        /// is replaced with a fresh SmartFox instance by JoinOtherZone.
        /// </summary>
        SmartFox sfs = null;

        public Button btnThongTin, btnGiaoDich;

        public GameObject panelThongTin;
        public GameObject panelChienCong;
        public GameObject panelGiaoDich;

        public Sprite[] avatarSpriteResource = new Sprite[0];
        public GameObject panelAvatar;
        public List<AvatarItem> lstAvatar;
        public RectTransform panelAvatarScrollContent;
        public GameObject avatarEntity;

        ModalPanel modalPanel;

        // Invite game
        private string invitationGameName = string.Empty;
        private string invitationZone = string.Empty;
        private int invitationRoomID = -1;
        private string invitationRoomPassword = string.Empty;
        private string invitationGameServerId = string.Empty;
        private string invitationHost = string.Empty;
        private int invitationPort = Config.SFS_DEFAULT_TCP_PORT;

        /// <summary>
        /// Without an initialized ConnectionManager the scene falls back to Login and returns
        /// early, so no listeners are added and sfs stays null. FixedUpdate checks for that null.
        /// </summary>
        private void Awake()
        {
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
            }
            else
            {
                AutoFade.LoadLevel("Login");
                return;
            }

            // The listeners stay registered until reset or JoinOtherZone removes them. Every scene
            // change from here calls reset first so this controller stops receiving events.
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);

            modalPanel = ModalPanel.Instance();
            modalPanel.Style = ModelStyle.DEFAULT;
            modalPanel.Opacity = 0.9f;

            // Starts the GET_USER_INFO round trip; the screen's labels, toggles and buttons are
            // filled only when GetUserInfo_Success handles the reply.
            LoadUserInfo();

            // btnThuong and btnChuyenTien are both shown or both hidden by the
            // GameUserData.IsAppInfo check. The same check gates the trade-cash button in
            // GetUserInfo_Success and CreateUser_Success.
            if (GameUserData.IsAppInfo())
            {
                btnThuong.gameObject.SetActive(true);
                btnChuyenTien.gameObject.SetActive(true);
            } else
            {
                btnThuong.gameObject.SetActive(false);
                btnChuyenTien.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A pending bonus message is shown once and then cleared from ApplicationModel, so
        /// returning to this scene does not show it again. The avatar grid is then rebuilt from the
        /// sprite resources.
        /// </summary>
        void Start()
        {
            if (ApplicationModel.bonusCoin > 0)
            {
                modalPanel.Show(ApplicationModel.messageBonusCoin);
                ApplicationModel.bonusCoin = 0;
                ApplicationModel.messageBonusCoin = string.Empty;
            }
            BindAvatarTemplate();
        }

        /// <summary>
        /// SmartFox holds incoming events in a queue and dispatches them when ProcessEvents is
        /// called. Because of this, all handlers in this class run here on Unity's main thread,
        /// once per physics step.
        /// </summary>
        void FixedUpdate()
        {
            if (sfs != null)
            {
                sfs.ProcessEvents();
            }
        }

        /// <summary>
        /// Single handler for every extension response on the connection. The waiting indicator is
        /// stopped first, before the status is checked. A false status shows the server's message
        /// and skips the command switch, so no success handler runs for that reply.
        /// </summary>
        private void ResponseReceived(BaseEvent evt)
        {
            Waiting.Stop();

            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];

            // Server-pushed notifications such as PLAYER_CHANGE_STATE and CASINO_MESSAGE also pass
            // through this status check, so they are handled only when they carry status true.
            bool status = pars.GetBool("status");
            if (!status)
            {
                string message = pars.GetUtfString("message");
                modalPanel.Show(message);
            }
            else
            {
                switch (cmd)
                {
                    case "GET_GIAO_DICH":
                        BindGiaoDich(pars);
                        break;
                    case "GET_USER_GAMES_RECORD":
                        StartCoroutine(BindUserGamesRecord(pars));
                        break;
                    // The sprite is reloaded from the UserAvatar user variable rather than from
                    // the name that was sent. It shows whatever value the connection holds for
                    // that variable when the reply arrives, and then the picker is closed.
                    case "CHANGE_USER_AVATAR":
                        imgAvatarInfo.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + sfs.MySelf.GetVariable("UserAvatar").GetStringValue());
                        StartCoroutine(AvatarHide());
                        break;
                    case "GET_USER_INFO":
                        GetUserInfo_Success(pars);
                        break;
                    case "UPDATE_USER_INFO":
                        UpdateUserInfo_Success();
                        break;
                    case "TRADE_CASH":
                        TradeCash_Success(pars);
                        break;
                    case "CHANGE_PASS":
                        ChangePass_Success();
                        break;
                    case "CREATE_TRADE_PASS":
                        CreateTradePass_Success();
                        break;
                    case "CHANGE_TRADE_PASS":
                        ChangeTradePass_Success();
                        break;
                    case "CREATE_USER":
                        CreateUser_Success();
                        break;
                    case "USER_JOIN_ROOM":
                        JoinRoomSuccess(pars);
                        break;
                    // The message is shown only when a user is logged in on the connection;
                    // otherwise the notification is dropped.
                    case "PLAYER_CHANGE_CASH":
                        string userMessageAffect; // Nguoi bi anh huong
                        if (sfs.MySelf != null)
                        {
                            userMessageAffect = pars.GetUtfString("userMessageAffect");
                            modalPanel.Show(userMessageAffect);
                        }
                        break;

                    case "PLAYER_CHANGE_STATE":
                        UserFriends.UpdateFriendState(pars.GetUtfString("userId"), pars.GetInt("state"));
                        break;
                    case "FRIEND_REQUEST_NOTIFY":
                        UserFriends.AddFriendRequest(pars.GetUtfString("userId"), pars.GetUtfString("username"), pars.GetUtfString("displayName"), pars.GetFloat("star"), pars.GetUtfString("avatar"), pars.GetInt("state"));
                        break;
                    case "USER_RELATIONSHIP_UPDATE":
                        UserFriends.ChangeUserRelation(pars.GetUtfString("userId"), pars.GetInt("action"));
                        break;
                    // Same invitation data as OnInvitation but delivered as an extension response.
                    // Missing host, port or server-id keys fall back to the Config defaults, and
                    // the invitation is ignored entirely when GameUserData.IsBlockInvite is set.
                    case "FRIEND_REQUEST_INVITE_GAME":
                        Waiting.Stop();
                        if (!GameUserData.IsBlockInvite())
                        {
                            var msg = pars.GetUtfString("msg");
                            invitationZone = pars.GetUtfString("zone_name");
                            invitationGameName = pars.GetUtfString("gameName");
                            invitationGameServerId = pars.ContainsKey("game_server_id") ? pars.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                            invitationHost = pars.ContainsKey("host") ? pars.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                            invitationPort = pars.ContainsKey("port") ? pars.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;
                            invitationRoomID = pars.GetInt("roomID");
                            invitationRoomPassword = pars.GetUtfString("password");
                            modalPanel.Show(msg, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
                        }
                        break;
                    // The braces give title and message their own scope, so they do not clash with
                    // the message variable declared in the status-false branch.
                    case "CASINO_MESSAGE":
                        {
                            string title = pars.GetUtfString("title");
                            string message = pars.GetUtfString("message");
                            modalPanel.Show(message, title, false, "Đóng", null);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// After a dropped connection all listeners are removed and the player is sent back to
        /// Login.
        /// </summary>
        private void OnConnectionLost(BaseEvent evt)
        {
            reset();
            Application.LoadLevel("Login");
        }

        /**
		 * Đổi tab
		 */
        public void ChangeTab_Click(int index)
        {
            // Index 1 shows the info panel and fetches nothing, since its data comes from
            // GET_USER_INFO in Awake. Index 2 shows the record panel and requests
            // GET_USER_GAMES_RECORD. Any other index shows the transaction panel and requests the
            // list for the current transType.
            if (index == 1)
            {
                StartCoroutine(Commons.MoveObjectToPos(panelThongTin, panelThongTin.transform.position, Vector3.one, 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelChienCong, panelChienCong.transform.position, new Vector3(0, 1), 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelGiaoDich, panelGiaoDich.transform.position, new Vector3(0, 1), 0.3f));
            }
            else if (index == 2)
            {
                StartCoroutine(Commons.MoveObjectToPos(panelThongTin, panelThongTin.transform.position, new Vector3(0, 1), 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelChienCong, panelChienCong.transform.position, Vector3.one, 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelGiaoDich, panelGiaoDich.transform.position, new Vector3(0, 1), 0.3f));
                GetUserGamesRecord();
            }
            else
            {
                StartCoroutine(Commons.MoveObjectToPos(panelThongTin, panelThongTin.transform.position, new Vector3(0, 1), 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelChienCong, panelChienCong.transform.position, new Vector3(0, 1), 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(panelGiaoDich, panelGiaoDich.transform.position, Vector3.one, 0.3f));
                GetGiaoDich();
            }
        }

        /**
         * Sinh ra diaglog Setting
         */
        public void btnMenu_Click()
        {
            // Relies on exactly one scene object tagged SettingControl that carries a
            // SettingDialog component.
            SettingDialog dialog = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            dialog.Show();
        }

        /**
		 * Back dùng nút ở giữa phía dưới
		 */
        public void btnBack_Click()
        {
            // Listeners must go before the scene changes; otherwise responses arriving during the
            // fade would still reach this controller.
            reset();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
        }

        /*
         * Lay thong tin user hien tai de binding
         */
        private void LoadUserInfo()
        {
            // The user token is the only parameter sent. The same call is reused after an
            // invitation login in OnLogin, and in that case GetUserInfo_Success joins the invited
            // room instead of binding the screen.
            Waiting.Start();

            ISFSObject pars = new SFSObject();
            pars.PutUtfString("token", GameUserData.GetUserToken());

            sfs.Send(new ExtensionRequest("GET_USER_INFO", pars, sfs.LastJoinedRoom));
        }

        /**
         * Load lai thong tin user hien tai thanh cong thi binding len man hinh
         */
        void GetUserInfo_Success(SFSObject pars)
        {
            // With an invitation pending, this reply only confirms the login in the new zone. The
            // room is joined and nothing is bound to the screen.
            if (invitationZone != string.Empty)
            {
                InvitationJoinRoom();
            }
            else
            {
                string userName = pars.GetUtfString("userName");

                imgAvatarInfo.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + sfs.MySelf.GetVariable("UserAvatar").GetStringValue());
                // UserName shows the upper-cased name plus the ID. The raw userName read above is
                // kept separately, and only its emptiness is used later to choose which buttons
                // appear.
                UserName.text = string.Format("{0} (ID: {1})", pars.GetUtfString("userName").ToUpper(), pars.GetUtfString("userID"));
                DisplayName.text = pars.GetUtfString("displayName");
                UserCash.text = pars.GetDouble("userCash").ToString("N0");
                UserCash_S.text = pars.GetDouble("userCash_S").ToString("N0");
                VipName.text = pars.GetUtfString("vipName").ToUpper();

                //Star
                double star = pars.GetDouble("star");
                // Fills five star images from a fractional rating. For example, star = 3.5 gives
                // full stars at i = 0, 1 and 2; at i = 3, floor is 3 and ceiling is 4, so fill is
                // 0.5; i = 4 gets 0. For star = 3.0, i = 3 fails both tests because the ceiling is
                // 3, so it gets 0.
                for (int i = 0; i < 5; i++)
                {
                    if (i + 1 <= star)
                    {
                        StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 1; // Số nguyên sao đầy đủ
                    }
                    else if (i == Math.Floor(star) && i + 1 == Math.Ceiling(star))
                    {
                        StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = (float)(star - Math.Floor(star)); // Số sao lẻ
                    }
                    else
                    {
                        StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 0;
                    }
                }

                // Display name
                txtDisplayName.text = pars.GetUtfString("displayName");
                oldDisplayName = pars.GetUtfString("displayName");
                // Once the server reports the display name as updated, the edit field is locked,
                // so the name can only be set through this screen while the flag is false.
                if (pars.GetBool("isUpdatedDisplayName")) txtDisplayName.interactable = false;

                // Gioi tinh
                int sex = pars.GetInt("sex");
                // A sex value of 0 means not yet chosen. Both toggles stay off and editable, and
                // the label still reads "Nam". Any other value locks both toggles, but only 1 and
                // 2 change the label and toggle states.
                if (sex == 0)
                {
                    Sex.text = "Nam";
                    toggleMale.isOn = false;
                    toggleFemale.isOn = false;
                }
                else
                {
                    if (sex == 1)
                    {
                        Sex.text = "Nam";
                        toggleMale.isOn = true;
                        toggleFemale.isOn = false;
                    } else if (sex == 2)
                    {
                        Sex.text = "Nữ";
                        toggleMale.isOn = false;
                        toggleFemale.isOn = true;
                    }
                    toggleMale.interactable = false;
                    toggleFemale.interactable = false;
                }

                // Dien thoai
                Mobile.text = pars.GetUtfString("mobile");
                txtMobile.text = pars.GetUtfString("mobile");
                // Mobile and email follow a set-once rule: a non-empty value from the server locks
                // its field. btnInfoSubmit_OnClick then ignores locked fields when deciding
                // whether anything changed.
                if (txtMobile.text.Length > 0) txtMobile.interactable = false;

                // Email
                Email.text = pars.GetUtfString("email");
                txtEmail.text = pars.GetUtfString("email");
                if (txtEmail.text.Length > 0) txtEmail.interactable = false;

                // Trade pass
                hasTradePass = pars.GetBool("hasTradePass");
                if (hasTradePass == false)
                {
                    btnTradePass.GetComponentInChildren<Text>().text = "Tạo MK giao dịch";
                }
                else
                {
                    btnTradePass.GetComponentInChildren<Text>().text = "Đổi MK giao dịch";
                }

                // An empty userName leaves only the create-user button visible. In that state the
                // info, transfer, password and trade-pass forms cannot be opened from this screen
                // until CreateUser_Success shows their buttons.
                if (string.IsNullOrEmpty(userName))
                {
                    btnChangeInfo.gameObject.SetActive(false);
                    btnTradeCash.gameObject.SetActive(false);
                    btnChangePass.gameObject.SetActive(false);
                    btnTradePass.gameObject.SetActive(false);
                    btnCreateUser.gameObject.SetActive(true);

                } else
                {
                    btnChangeInfo.gameObject.SetActive(true);

                    if (GameUserData.IsAppInfo()) btnTradeCash.gameObject.SetActive(true);
                    else btnTradeCash.gameObject.SetActive(false);

                    btnChangePass.gameObject.SetActive(true);
                    btnTradePass.gameObject.SetActive(true);
                    btnCreateUser.gameObject.SetActive(false);
                }
            }
            Waiting.Stop();
        }

        /**
		 * Cap nhat xong thong tin thi dong panel update
		 */
        void UpdateUserInfo_Success()
        {
            // Applies the same set-once locks as GetUserInfo_Success to the values just saved. The
            // display name is locked only if it differs from the loaded one; each other field is
            // locked once it holds text, or for sex, once a toggle is on.
            if (txtDisplayName.text != oldDisplayName)
            {
                txtDisplayName.interactable = false;
                DisplayName.text = txtDisplayName.text;
            }
            if (toggleMale.isOn || toggleFemale.isOn)
            {
                toggleMale.interactable = false;
                toggleFemale.interactable = false;
                if (toggleMale.isOn) Sex.text = "Nam";
                else Sex.text = "Nữ";
            }
            if (txtMobile.text.Length > 0)
            {
                txtMobile.interactable = false;
                Mobile.text = txtMobile.text;
            }// Sau khi cap nhat thi khong dc thay doi nua
            if (txtEmail.text.Length > 0)
            {
                txtEmail.interactable = false;
                Email.text = txtEmail.text;
            }

            modalPanel.Show("Lưu thông tin thành công");
            UpdateInfoHide();
        }

        /// <summary>
        /// The balance labels are refreshed from the UserCash and UserCash_S user variables, not
        /// from the reply, so they show whatever those variables hold when the response is handled.
        /// </summary>
        void TradeCash_Success(SFSObject pars)
        {
            string message = pars.GetUtfString("message");
            modalPanel.Show(message);
            UserCash.text = sfs.MySelf.GetVariable("UserCash").GetDoubleValue().ToString("N0");
            UserCash_S.text = sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue().ToString("N0");
            TradeHide();
        }

        void ChangePass_Success()
        {
            modalPanel.Show("Đổi mật khẩu thành công");
            PassHide();
        }
        /// <summary>
        /// Setting hasTradePass here lets the next transfer attempt pass the trade-pass check
        /// without reloading user info.
        /// </summary>
        void CreateTradePass_Success()
        {
            modalPanel.Show("Tạo mật khẩu giao dịch thành công");
            hasTradePass = true;
            PassHide();
        }
        void ChangeTradePass_Success()
        {
            modalPanel.Show("Đổi mật khẩu giao dịch thành công");
            PassHide();
        }
        /// <summary>
        /// The username label is taken from the form rather than the reply. The button set is then
        /// switched to the same state GetUserInfo_Success uses for a named account.
        /// </summary>
        void CreateUser_Success()
        {
            modalPanel.Show("Tạo tài khoản thành công");
            UserName.text = txtCreateUserName.text;
            btnChangeInfo.gameObject.SetActive(true);
            btnTradeCash.gameObject.SetActive(GameUserData.IsAppInfo());
            btnChangePass.gameObject.SetActive(true);
            btnTradePass.gameObject.SetActive(true);
            btnCreateUser.gameObject.SetActive(false);
            CreateHide();
        }

        /**
		 * Btn Thay đổi thông tin
		 */
        public void btnUpdateInfo_OnClick()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(UpdateInfoHolder, UpdateInfoHolder.transform.position, Vector3.one, 0.3f));
        }
        /**
		* Btn Chuyển tiền
		*/
        public void btnTradeCash_OnClick()
        {
            if (!hasTradePass)
            {
                modalPanel.Show("Chưa có mật khẩu giao dịch, tạo mới!");
                btnTradePass_OnClick();
            }
            else if (Mobile.text.Length == 0)
            {
                modalPanel.Show("Phải nhập điện thoại trước khi chuyển tiền!");
                btnUpdateInfo_OnClick();
            }
            else
            {
                txtTradeToID.text = string.Empty;
                txtTradeCash.text = string.Empty;
                txtTradeReason.text = string.Empty;
                txtTradePass.text = string.Empty;

                StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(TradeCashHolder, TradeCashHolder.transform.position, Vector3.one, 0.3f));
            }
        }

        /**
        * Btn Thay đổi mật khẩu
        */
        public void btnChangePass_OnClick()
        {
            lblOldPass.text = "Mật khẩu cũ";
            lblNewPass.text = "Mật khẩu mới";
            txtOldPass.text = string.Empty;
            txtNewPass.text = string.Empty;
            txtNewPassConfirm.text = string.Empty;
            btnPassSubmit.GetComponentInChildren<Text>().text = "Đổi mật khẩu";
            // Mode 1 sends CHANGE_PASS from btnPassSubmit_OnClick. The panel is shared with the
            // trade-pass forms, so labels and button text are reset on every open.
            passType = 1;

            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(ChangePassHolder, ChangePassHolder.transform.position, Vector3.one, 0.3f));
        }

        /**
        * Btn Thay đổi mật khẩu giao dịch
        */
        public void btnTradePass_OnClick()
        {
            // The same panel serves two flows. Without a trade password it is mode 2, where the
            // first field takes the login password and the second the new trade password. With
            // one, it is mode 3, a change from the old trade password.
            if (hasTradePass)
            {
                lblOldPass.text = "Mật khẩu giao dịch";
                lblNewPass.text = "Mật khẩu mới";
                passType = 3;
                btnPassSubmit.GetComponentInChildren<Text>().text = "Đổi mật khẩu";
            }
            else
            {
                lblOldPass.text = "Mật khẩu đăng nhập";
                lblNewPass.text = "Mật khẩu giao dịch";
                passType = 2;
                btnPassSubmit.GetComponentInChildren<Text>().text = "Tạo mật khẩu";
            }
            txtOldPass.text = string.Empty;
            txtNewPass.text = string.Empty;
            txtNewPassConfirm.text = string.Empty;

            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(ChangePassHolder, ChangePassHolder.transform.position, Vector3.one, 0.3f));
        }

        /**
        * Btn Tạo nhanh user
        */
        public void btnCreateUser_OnClick()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(CreateUserHolder, CreateUserHolder.transform.position, Vector3.one, 0.3f));
        }

        /**
		 * Txt Thay đổi thông tin
		 */
        public void btnInfoSubmit_OnClick()
        {
            // Counts as a change only when a field that is still editable holds text, or the
            // gender toggles are editable and one is on. Only toggleMale's interactable flag is
            // checked, because both toggles are always locked together.
            bool hasChanged = false;
            if ((txtDisplayName.interactable == true && txtDisplayName.text.Length > 0) 
                || (txtMobile.interactable == true && txtMobile.text.Length > 0) 
                || (txtEmail.interactable == true && txtEmail.text.Length > 0) 
                || (toggleMale.interactable == true && (toggleMale.isOn || toggleFemale.isOn)))
            {
                hasChanged = true;
            }

            if (hasChanged)
            {
                // Email format is checked only when the email field is still editable and
                // non-empty; a locked email is sent as-is without validation.
                if (txtEmail.interactable == true && txtEmail.text.Length > 0 && !Commons.IsEmail(txtEmail.text))
                {
                    modalPanel.Show("Email không đúng!");
                }
                else
                {
                    Waiting.Start();
                    ISFSObject pars = new SFSObject();
                    // All three text fields and the sex value are always sent, including locked
                    // ones. Sex is encoded as 1 for male, 2 for female and 0 for neither, the same
                    // codes GetUserInfo_Success reads.
                    pars.PutUtfString("displayName", txtDisplayName.text);
                    pars.PutUtfString("mobile", txtMobile.text);
                    pars.PutUtfString("email", txtEmail.text);
                    if (toggleMale.isOn) pars.PutInt("sex", 1);
                    else if (toggleFemale.isOn) pars.PutInt("sex", 2);
                    else pars.PutInt("sex", 0);

                    sfs.Send(new ExtensionRequest("UPDATE_USER_INFO", pars, sfs.LastJoinedRoom));
                }
            }
            else
            {
                // With nothing to save, the form just closes without a request.
                UpdateInfoHide();
            }
        }

        /**
		 * Txt Hủy thay đổi thông tin
		 */
        public void btnInfoCancel_OnClick()
        {
            UpdateInfoHide();
        }

        void UpdateInfoHide()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, Vector3.one, 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(UpdateInfoHolder, UpdateInfoHolder.transform.position, new Vector3(0, 1), 0.3f));
        }

        /**
		 * Txt Trade cash
		 */
        public void btnTradeSubmit_OnClick()
        {
            if (!toggleKrao.isOn && !toggleSiling.isOn)
            {
                modalPanel.Show("Chưa chọn loại tiền cần chuyển!");
            }
            else if (txtTradeToID.text.Length == 0)
            {
                modalPanel.Show("Chưa nhập ID người được chuyển!");
            }
            else if (txtTradeCash.text.Length == 0)
            {
                modalPanel.Show("Chưa nhập số tiền chuyển!");
            }
            else if (txtTradePass.text.Length == 0)
            {
                modalPanel.Show("Chưa nhập mật khẩu giao dịch!");
            }
            else
            {
                double tradeCash = System.Convert.ToDouble(txtTradeCash.text);
                // The chosen balance must keep at least 50000 after the transfer. For example, a
                // balance of 120000 rejects a transfer of 80000 because 40000 is left, and accepts
                // 70000 because exactly 50000 is left.
                if (toggleKrao.isOn == true && sfs.MySelf.GetVariable("UserCash").GetDoubleValue() - tradeCash < 50000) // Phai con du 50k Gold
                {
                    modalPanel.Show("Số Gold sau khi chuyển phải có tối thiểu 50.000 Gold!");
                }
                else if (toggleSiling.isOn == true && sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue() - tradeCash < 50000) // Phai con du 50k Chip
                {
                    modalPanel.Show("Số Chip sau khi chuyển phải có tối thiểu 50.000 Chip!");
                }
                else
                {
                    Waiting.Start();
                    ISFSObject pars = new SFSObject();

                    // The gold toggle wins if both are on; otherwise "silver" is sent for the
                    // other toggle.
                    if (toggleKrao.isOn == true)
                    {
                        pars.PutUtfString("currencyCode", "gold");
                    }
                    else if (toggleSiling.isOn == true)
                    {
                        pars.PutUtfString("currencyCode", "silver");
                    }

                    pars.PutUtfString("userID", txtTradeToID.text);
                    pars.PutDouble("tradeCash", tradeCash);
                    pars.PutUtfString("tradeReason", txtTradeReason.text);
                    // The trade password is sent as the Util.CalculateMD5Hash of the typed text,
                    // never as the text itself.
                    pars.PutUtfString("tradePass", Util.CalculateMD5Hash(txtTradePass.text));
                    sfs.Send(new ExtensionRequest("TRADE_CASH", pars, sfs.LastJoinedRoom));
                }
            }
        }

        /**
		 * Txt Hủy trade cash
		 */
        public void btnTradeCancel_OnClick()
        {
            TradeHide();
        }

        void TradeHide()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, Vector3.one, 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(TradeCashHolder, TradeCashHolder.transform.position, new Vector3(0, 1), 0.3f));
        }

        /**
		 * Txt Mật khẩu
		 */
        public void btnPassSubmit_OnClick()
        {
            // The new password must have at least 6 characters and match its confirmation. Only
            // the error wording depends on passType; the checks are the same for all modes.
            if (txtOldPass.text.Length == 0)
            {
                if (passType == 2) modalPanel.Show("Chưa nhập mật khẩu đăng nhập!");
                else modalPanel.Show("Chưa nhập mật khẩu cũ!");
            }
            else if (txtNewPass.text.Length < 6)
            {
                modalPanel.Show("Mật khẩu phải tối thiểu 6 ký tự!");
            }
            else if (txtNewPass.text != txtNewPassConfirm.text)
            {
                if (passType == 2) modalPanel.Show("Mật khẩu xác nhận không khớp với mật khẩu giao dịch!");
                else modalPanel.Show("Mật khẩu xác nhận không khớp với mật khẩu mới!");
            }
            else
            {
                Waiting.Start();
                ISFSObject pars = new SFSObject();
                // All three fields are hashed with Util.CalculateMD5Hash before sending. The
                // confirmation hash is sent as well, even though it has already been compared as
                // plain text above.
                pars.PutUtfString("oldPass", Util.CalculateMD5Hash(txtOldPass.text));
                pars.PutUtfString("newPass", Util.CalculateMD5Hash(txtNewPass.text));
                pars.PutUtfString("newPassConfirm", Util.CalculateMD5Hash(txtNewPassConfirm.text));

                // passType picks the command, so the server decides how to read oldPass: in mode 2
                // it holds the login password, in modes 1 and 3 the current password.
                if (passType == 1) sfs.Send(new ExtensionRequest("CHANGE_PASS", pars, sfs.LastJoinedRoom));
                else if (passType == 2) sfs.Send(new ExtensionRequest("CREATE_TRADE_PASS", pars, sfs.LastJoinedRoom));
                else if (passType == 3) sfs.Send(new ExtensionRequest("CHANGE_TRADE_PASS", pars, sfs.LastJoinedRoom));
            }
        }

        /**
		 * Txt Hủy Mật khẩu
		 */
        public void btnPassCancel_OnClick()
        {
            PassHide();
        }

        void PassHide()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, Vector3.one, 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(ChangePassHolder, ChangePassHolder.transform.position, new Vector3(0, 1), 0.3f));
        }

        /**
		 * Txt Tạo nhanh user
		 */
        public void btnCreateSubmit_OnClick()
        {
            // Same rules as the password panel: a non-empty username, at least 6 password
            // characters and a matching confirmation, with both passwords sent hashed.
            if (txtCreateUserName.text.Length == 0)
            {
                modalPanel.Show("Chưa chọn tên đăng nhập!");
            }
            else if (txtCreatePass.text.Length < 6)
            {
                modalPanel.Show("Mật khẩu phải tối thiểu 6 ký tự!");
            }
            else if (txtCreatePass.text != txtCreatePassConfirm.text)
            {
                modalPanel.Show("Mật khẩu xác nhận không khớp!");
            }
            else
            {
                Waiting.Start();
                ISFSObject pars = new SFSObject();
                pars.PutUtfString("userName", txtCreateUserName.text);
                pars.PutUtfString("newPass", Util.CalculateMD5Hash(txtCreatePass.text));
                pars.PutUtfString("newPassConfirm", Util.CalculateMD5Hash(txtCreatePassConfirm.text));

                sfs.Send(new ExtensionRequest("CREATE_USER", pars, sfs.LastJoinedRoom));
            }
        }

        /**
		 * Txt Hủy tạo nhanh tài khoản
		 */
        public void btnCreateCancel_OnClick()
        {
            CreateHide();
        }

        void CreateHide()
        {
            StartCoroutine(Commons.MoveObjectToPos(UserInfoHolder, UserInfoHolder.transform.position, Vector3.one, 0.3f));
            StartCoroutine(Commons.MoveObjectToPos(CreateUserHolder, CreateUserHolder.transform.position, new Vector3(0, 1), 0.3f));
        }

        /// <summary>
        /// Removes every listener on the current connection, including those other objects may have
        /// added, so it is called just before each scene change from here.
        /// </summary>
        void reset()
        {
            sfs.RemoveAllEventListeners();
        }

        /*** Từ đây là các method dùng chung cho Chiến Công*/
        public void NapGold()
        {
            reset();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_NAPTIEN);
        }

        /// <summary>
        /// Rebuilds the avatar picker from every sprite under Sprites/Avatar except the three frame
        /// and timer sprites. Existing children are destroyed and lstAvatar is cleared first, so
        /// calling it again does not duplicate entries.
        /// </summary>
        private void BindAvatarTemplate()
        {
            avatarSpriteResource = Resources.LoadAll<Sprite>("Sprites/Avatar");

            lstAvatar.Clear();

            var endIdx = panelAvatarScrollContent.transform.childCount - 1;
            // Children are removed from the last index down so each GetChild index stays valid
            // while the loop runs.
            for (var childIdx = endIdx; childIdx >= 0; childIdx--)
            {
                Destroy(panelAvatarScrollContent.transform.GetChild(childIdx).gameObject);
            }

            for (var i = 0; i < avatarSpriteResource.Length; i++)
            {
                if (avatarSpriteResource[i].name != "avatar_vien" && avatarSpriteResource[i].name != "avatar_vien_ngoai" && avatarSpriteResource[i].name != "avatarTimer")
                {
                    // item is declared inside the loop, so each click lambda captures its own item
                    // and passes that entry's avatarName to ChangeAvatar.
                    AvatarItem item = new AvatarItem();
                    item.avatarName = avatarSpriteResource[i].name;

                    item.changeAvatar = new Button.ButtonClickedEvent();
                    item.changeAvatar.AddListener(() =>
                    {
                        ChangeAvatar(item.avatarName);
                    });

                    lstAvatar.Add(item);
                }
            }

            for (var i = 0; i < lstAvatar.Count; i++)
            {
                // Each grid cell takes its name and sprite from lstAvatar and uses the item's
                // ButtonClickedEvent as its onClick. A click on the cell therefore calls
                // ChangeAvatar with that avatar name.
                GameObject tempObj = Instantiate(avatarEntity);
                AvatarEntity tempEntity = tempObj.GetComponent<AvatarEntity>();

                tempEntity.avatarname = lstAvatar[i].avatarName;
                tempEntity.imgAvatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + lstAvatar[i].avatarName);
                tempEntity.button.onClick = lstAvatar[i].changeAvatar;

                tempObj.transform.SetParent(panelAvatarScrollContent);
                tempObj.transform.localScale = new Vector3(1, 1, 0);
            }
        }

        public void ShowPanelAvatar()
        {
            panelAvatar.SetActive(true);
            // The inner child is shrunk to zero scale first, so the coroutine grows it from
            // nothing to full size.
            panelAvatar.transform.GetChild(0).localScale = Vector3.zero;

            StartCoroutine(Commons.MoveObjectToPos(panelAvatar.transform.GetChild(0).gameObject, panelAvatar.transform.GetChild(0).position, Vector3.one, 0.3f));
        }

        /// <summary>
        /// Closes the picker only when the pointer is outside the inner panel. GetWorldCorners
        /// fills the corners in the order bottom-left, top-left, top-right, bottom-right, so v[0]
        /// and v[2] bound the rectangle, and Input.mousePosition is compared with them directly.
        /// </summary>
        public void ClosePanelAvatar()
        {
            RectTransform tempRT = panelAvatar.transform.GetChild(0).GetComponent<RectTransform>();

            Vector2 mousePos = (Vector2)Input.mousePosition;
            Vector3[] v = new Vector3[4];

            tempRT.GetWorldCorners(v);

            if (mousePos.x < v[0].x || mousePos.x > v[2].x || mousePos.y < v[0].y || mousePos.y > v[2].y)
            {
                StartCoroutine(AvatarHide());
            }
        }

        /// <summary>
        /// The panel shrinks to zero over 0.3 s. The wait of 0.4 s lets that finish before the
        /// panel is deactivated; a shorter wait would cut the animation off.
        /// </summary>
        IEnumerator AvatarHide()
        {
            StartCoroutine(Commons.MoveObjectToPos(panelAvatar.transform.GetChild(0).gameObject, panelAvatar.transform.GetChild(0).position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(.4f);
            panelAvatar.SetActive(false);
        }

        /// <summary>
        /// Goes through ConnectionManager.SendRequest with the user token. The reply comes back as
        /// CHANGE_USER_AVATAR in ResponseReceived, which updates the sprite and closes the picker.
        /// </summary>
        void ChangeAvatar(string name)
        {
            Waiting.Start();

            ISFSObject pars = new SFSObject();
            pars.PutUtfString("token", GameUserData.GetUserToken());
            pars.PutUtfString("userAvatar", name);

            ConnectionManager.SendRequest("CHANGE_USER_AVATAR", pars);
        }

        /**
         * Get danh sách giao dịch của người chơi
         */
        public void GetGiaoDich()
        {
            // Only transType is sent; the reply is bound by BindGiaoDich, which reads transType
            // again, so it must not change between request and reply.
            Waiting.Start();
            SFSObject pars = new SFSObject();
            pars.PutInt(GameConfig.PARAM_GIAODICH_TYPE, transType);
            sfs.Send(new ExtensionRequest("GET_GIAO_DICH", pars, sfs.LastJoinedRoom));
        }

        /**
         * Các button của tab Giao dịch
         */
        public void btnNapThe_OnClick()
        {
            transType = (int)TransType.NAPTHE;
            btnNapThe.GetComponentInChildren<Text>().color = new Color32(232, 182, 14, 255);
            btnChuyenTien.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChoiGame.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnThuong.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);

            btnNapThe.interactable = false;
            btnChuyenTien.interactable = true;
            btnChoiGame.interactable = true;
            btnThuong.interactable = true;

            GetGiaoDich();
        }
        public void btnChuyenTien_OnClick()
        {
            transType = (int)TransType.CHUYENTIEN;
            btnNapThe.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChuyenTien.GetComponentInChildren<Text>().color = new Color32(232, 182, 14, 255);
            btnChoiGame.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnThuong.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);

            btnNapThe.interactable = true;
            btnChuyenTien.interactable = false;
            btnChoiGame.interactable = true;
            btnThuong.interactable = true;

            GetGiaoDich();
        }
        public void btnChoiGame_OnClick()
        {
            transType = (int)TransType.TRUCHO;
            btnNapThe.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChuyenTien.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChoiGame.GetComponentInChildren<Text>().color = new Color32(232, 182, 14, 255);
            btnThuong.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);

            btnNapThe.interactable = true;
            btnChuyenTien.interactable = true;
            btnChoiGame.interactable = false;
            btnThuong.interactable = true;

            GetGiaoDich();
        }
        public void btnThuong_OnClick()
        {
            transType = (int)TransType.THUONG;
            btnNapThe.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChuyenTien.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnChoiGame.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            btnThuong.GetComponentInChildren<Text>().color = new Color32(232, 182, 14, 255);

            btnNapThe.interactable = true;
            btnChuyenTien.interactable = true;
            btnChoiGame.interactable = true;
            btnThuong.interactable = false;

            GetGiaoDich();
        }

        /// <summary>
        /// Two scroll holders take turns. The first bind fills child 0 with no animation. Each
        /// later bind fills the holder that is not showing and slides it in while the old one
        /// slides out, then TransHolderAnim empties the old one.
        /// </summary>
        public void BindGiaoDich(ISFSObject pars)
        {
            bool isAnim = false;
            // Header child 3 is shown only for CHUYENTIEN, matching rows that fill the USERID
            // cell. Child 4 is shown for TRUCHO and THUONG, matching rows that fill the GAMENAME
            // cell.
            if (transType == (int)TransType.NAPTHE)
            {
                TransHeader.transform.GetChild(3).gameObject.SetActive(false);
                TransHeader.transform.GetChild(4).gameObject.SetActive(false);
            }
            else if (transType == (int)TransType.CHUYENTIEN)
            {
                TransHeader.transform.GetChild(3).gameObject.SetActive(true);
                TransHeader.transform.GetChild(4).gameObject.SetActive(false);
            }
            else if (transType == (int)TransType.TRUCHO)
            {
                TransHeader.transform.GetChild(3).gameObject.SetActive(false);
                TransHeader.transform.GetChild(4).gameObject.SetActive(true);
            }
            else if (transType == (int)TransType.THUONG)
            {
                TransHeader.transform.GetChild(3).gameObject.SetActive(false);
                TransHeader.transform.GetChild(4).gameObject.SetActive(true);
            }

            GameObject transScrollHolder1 = null;
            GameObject transScrollHolder2 = null;

            if (transHolderActive == -1)
            {
                transHolderActive = (int)ScrollType.SCROLL_LEFT;
                transScrollHolder1 = TransBody.transform.GetChild(0).gameObject;
            }
            else
            {
                // transScrollHolder2 is the holder currently on screen and transScrollHolder1 is
                // the other one, which gets the new rows. transHolderActive then points at the new
                // one.
                transScrollHolder2 = TransBody.transform.GetChild(transHolderActive).gameObject;
                if (transHolderActive == (int)ScrollType.SCROLL_LEFT) 
                {
                    transHolderActive = (int)ScrollType.SCROLL_RIGHT;
                }
                else transHolderActive = (int)ScrollType.SCROLL_LEFT;
                transScrollHolder1 = TransBody.transform.GetChild(transHolderActive).gameObject;
                isAnim = true;
            }

            ISFSArray arrItem = pars.GetSFSArray(GameConfig.PARAM_GIAODICH_LIST);

            Transform tempParent = transScrollHolder1.transform;

            for (int i = 0; i < arrItem.Count; i++)
            {
                ISFSObject item = arrItem.GetSFSObject(i);

                GameObject temp = (GameObject)Instantiate(Resources.Load("Prefaps/Lobby/TransItem"));
                temp.transform.SetParent(tempParent);
                temp.transform.localScale = Vector3.one;

                temp.transform.GetChild((int)TransItem.DATE).GetComponent<Text>().text = item.GetUtfString(GameConfig.PARAM_GIAODICH_DATE);
                double cash = item.GetDouble(GameConfig.PARAM_GIAODICH_CASH);
                string cc = item.GetUtfString(GameConfig.PARAM_GIAODICH_CC);
                // Any currency code other than "gold" gets the suffix S, and "gold" gets K. For
                // example, a cash value of -150000 in gold becomes "-$150,000K" in a culture that
                // groups with commas: the sign is moved in front of the dollar mark.
                if (!cc.Equals("gold")) cc = "S";
                else cc = "K";
                if (cash >= 0)
                {
                    temp.transform.GetChild((int)TransItem.CASH).GetComponent<Text>().text = string.Format("${0:N0}{1}", cash, cc);
                }
                else
                {
                    cash = cash * -1;
                    temp.transform.GetChild((int)TransItem.CASH).GetComponent<Text>().text = string.Format("-${0:N0}{1}", cash, cc);
                }
                temp.transform.GetChild((int)TransItem.CONTENT).GetComponent<Text>().text = "   " + item.GetUtfString(GameConfig.PARAM_GIAODICH_REASON);

                if (transType == (int)TransType.NAPTHE)
                {
                    temp.transform.GetChild((int)TransItem.USERID).gameObject.SetActive(false);
                    temp.transform.GetChild((int)TransItem.GAMENAME).gameObject.SetActive(false);
                }
                else if (transType == (int)TransType.CHUYENTIEN)
                {
                    temp.transform.GetChild((int)TransItem.USERID).GetComponent<Text>().text = item.GetUtfString(GameConfig.PARAM_GIAODICH_USER_ID);
                    temp.transform.GetChild((int)TransItem.GAMENAME).gameObject.SetActive(false);
                }
                else if (transType == (int)TransType.TRUCHO || transType == (int)TransType.THUONG)
                {
                    temp.transform.GetChild((int)TransItem.USERID).gameObject.SetActive(false);
                    // The game code is compared case-insensitively by upper-casing both sides. A
                    // null code gives an empty cell, and any code not listed shows "Casino".
                    if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME) == null)
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = string.Empty;
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_BaCay".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Ba cây";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_Chan".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Chắn";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_CoTuong".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Cờ tướng";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_CoUp".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Cờ úp";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_Lieng".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Liêng";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_MauBinh".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Mậu binh";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_SamLoc".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Sâm lốc";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_TaLa".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Phỏm";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_TLMN".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Tiến lên miền Nam";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_XiTo".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Xì tố";
                    }
                    else if (item.GetUtfString(GameConfig.PARAM_GIAODICH_GAME).ToUpper() == "Casino_XocDia".ToUpper())
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Xóc đĩa";
                    }
                    else
                    {
                        temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "Casino";
                    }
                }
            }

            // Pads the list with blank rows up to six. For example, two records produce four empty
            // rows, and six or more records produce none.
            for (int i = arrItem.Count; i < 6; i++)
            {
                GameObject temp = (GameObject)Instantiate(Resources.Load("Prefaps/Lobby/TransItem"));
                temp.transform.SetParent(tempParent);
                temp.transform.localScale = Vector3.one;
                
                temp.transform.GetChild((int)TransItem.DATE).GetComponent<Text>().text = "";
                temp.transform.GetChild((int)TransItem.CASH).GetComponent<Text>().text = "";
                temp.transform.GetChild((int)TransItem.CONTENT).GetComponent<Text>().text = "";
                temp.transform.GetChild((int)TransItem.USERID).GetComponent<Text>().text = "";
                temp.transform.GetChild((int)TransItem.GAMENAME).GetComponent<Text>().text = "";
            }
            StartCoroutine(TransHolderAnim(transScrollHolder1, transScrollHolder2, isAnim));
        }

        /// <summary>
        /// Slides the old holder out by the distance between the two centers. For example, with the
        /// old holder centered at x = 0 and the new one at x = 800, tempPos.x = 0 − (800 − 0) =
        /// −800, so the old one moves to −800 and the new one to 0.
        /// </summary>
        IEnumerator TransHolderAnim(GameObject transScrollHolder1, GameObject transScrollHolder2, bool isAnim = true)
        {
            if (isAnim)
            {
                Vector3 pos2 = Commons.CenterPosOfRectTransform(transScrollHolder2.GetComponent<RectTransform>());
                Vector3 pos1 = Commons.CenterPosOfRectTransform(transScrollHolder1.GetComponent<RectTransform>());
                Vector3 tempPos = pos2;
                tempPos.x = tempPos.x - (pos1.x - pos2.x);

                StartCoroutine(Commons.MoveObjectToPos(transScrollHolder2, tempPos, Vector3.one, 0.3f));
                StartCoroutine(Commons.MoveObjectToPos(transScrollHolder1, pos2, Vector3.one, 0.3f));

                // The ScrollRect is pointed at the new holder right away and again after the 0.3 s
                // slide, then scrolled to the top.
                TransBody.GetComponent<ScrollRect>().content = transScrollHolder1.GetComponent<RectTransform>();
                yield return new WaitForSeconds(0.3f);
                ScrollRect sr = TransBody.GetComponent<ScrollRect>();
                sr.content = transScrollHolder1.GetComponent<RectTransform>();
                sr.ScrollToTop();
                // After the slide, the old holder is moved back to where the new one started and
                // emptied, so it is ready to be the incoming holder on the next bind.
                transScrollHolder2.transform.position = pos1;

                int endIdx = transScrollHolder2.transform.childCount - 1;
                for (int i = endIdx; i >= 0; i--)
                {
                    Destroy(transScrollHolder2.transform.GetChild(i).gameObject);
                }
            }
            else
            {
                // Without an animation the holder is already in place; the wait only delays
                // scrolling to the top until the rows have been laid out.
                yield return new WaitForSeconds(0.3f);
                ScrollRect sr = TransBody.GetComponent<ScrollRect>();
                sr.ScrollToTop();
            }
        }

        /**
         * Get danh sách lịch sử tham gia game của người chơi
         */
        private void GetUserGamesRecord()
        {
            Waiting.Start();
            SFSObject pars = new SFSObject();
            // The ID comes from the UserID user variable on the connection, not from the
            // GET_USER_INFO reply.
            pars.PutUtfString("userID", sfs.MySelf.GetVariable("UserID").GetStringValue());
            sfs.Send(new ExtensionRequest("GET_USER_GAMES_RECORD", pars, sfs.LastJoinedRoom));
        }

        private IEnumerator BindUserGamesRecord(ISFSObject pars)
        {
            // The record rows live in the first child of the first child of panelChienCong, and
            // they are all removed before the new list is added.
            Transform RecordHolder = panelChienCong.transform.GetChild(0).GetChild(0);
            int endIdx = RecordHolder.childCount - 1;
            for (int i = endIdx; i >= 0; i--)
            {
                Destroy(RecordHolder.GetChild(i).gameObject);
            }

            SimpleJSON.JSONArray jArr = new SimpleJSON.JSONArray();
            // The "result" string is parsed as a JSON array, with one object per game zone.
            jArr = SimpleJSON.JSON.Parse(pars.GetUtfString("result")).AsArray;
            for (int i = 0; i < jArr.Count; i++)
            {
                GameObject temp = (GameObject)Instantiate(Resources.Load("Prefaps/Lobby/UserGamesRecordItem"));
                temp.transform.SetParent(RecordHolder);
                temp.transform.localScale = Vector3.one;
                temp.transform.localPosition = Vector3.one;

                UserGamesRecordItem recordItem = temp.GetComponent<UserGamesRecordItem>();
                recordItem.SetIcon(jArr[i]["zone_name"].Value);
                // For Casino_CoTuong and Casino_CoUp the level column shows total_exp; every other
                // zone shows its level field.
                if (jArr[i]["zone_name"].Value == "Casino_CoTuong" || jArr[i]["zone_name"].Value == "Casino_CoUp")
                {
                    recordItem.Level.text = jArr[i]["total_exp"].Value;
                }
                else
                {
                    recordItem.Level.text = jArr[i]["level"].Value;
                }
                recordItem.GameName.text = jArr[i]["game_name"].Value.ToUpper();
                recordItem.TotalPlays.text = jArr[i]["total_game"].Value;
                recordItem.TotalWins.text = jArr[i]["total_win"].Value;
            }
            // Scrolling to the top waits 0.3 s so the new rows are in place first.
            yield return new WaitForSeconds(0.3f);
            ScrollRect sr = panelChienCong.transform.GetChild(0).GetComponent<ScrollRect>();
            sr.ScrollToTop();
        }

        #region invitation
        /**
         * Lời mời vào chơi, cả 2 có thể là các game khác nhau
         */
        private void OnInvitation(BaseEvent evt)
        {
            // Reads the same keys as the FRIEND_REQUEST_INVITE_GAME response, but from a SmartFox
            // Invitation's parameters. When GameUserData.IsBlockInvite is set, the invitation is
            // ignored and nothing is stored.
            if (!GameUserData.IsBlockInvite()) {
                Sfs2X.Entities.Invitation.Invitation invitation = evt.Params["invitation"] as Sfs2X.Entities.Invitation.Invitation;

                string msg = invitation.Params.GetUtfString("msg");
                invitationZone = invitation.Params.GetUtfString("zone_name");
                invitationGameName = invitation.Params.GetUtfString("gameName");
                invitationRoomID = invitation.Params.GetInt("roomID");
                invitationRoomPassword = invitation.Params.GetUtfString("password");
                invitationGameServerId = invitation.Params.ContainsKey("game_server_id") ? invitation.Params.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                invitationHost = invitation.Params.ContainsKey("host") ? invitation.Params.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                invitationPort = invitation.Params.ContainsKey("port") ? invitation.Params.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;
                modalPanel.Show(msg, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
            }
        }

        /// <summary>
        /// Only the default host or the host stored in GameUserData is accepted. Any other host
        /// resets host and port to the Config defaults. A different zone leads to a reconnect
        /// through JoinOtherZone; the current zone joins the room directly.
        /// </summary>
        private void InvitationOK()
        {
            if (invitationHost != Config.SFS_DEFAULT_HOST && invitationHost != GameUserData.GetSfsHost())
            {
                invitationHost = Config.SFS_DEFAULT_HOST;
                invitationPort = Config.SFS_DEFAULT_TCP_PORT;
            }
            if (invitationZone != string.Empty && invitationZone != sfs.CurrentZone)
            {
                JoinOtherZone(invitationZone, invitationHost, invitationPort, invitationGameServerId);
            }
            else
            {
                InvitationJoinRoom();
            }
        }

        /// <summary>
        /// Runs either right away or, after a zone switch, from GetUserInfo_Success. In both cases
        /// sfs.CurrentZone is the invited zone by this point. The password is added only when one
        /// was given, and the invitation fields are cleared afterward so later GET_USER_INFO
        /// replies bind the screen normally.
        /// </summary>
        private void InvitationJoinRoom()
        {
            ISFSObject pars = new SFSObject();
            pars.PutUtfString("zonename", sfs.CurrentZone);
            pars.PutInt("roomid", invitationRoomID);
            pars.PutUtfString("userID", GameUserData.GetUserID());
            if (!string.IsNullOrEmpty(invitationRoomPassword))
            {
                pars.PutUtfString("password", invitationRoomPassword);
            }
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pars);
            modalPanel.ClosePanel();
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }

        /// <summary>
        /// Clears the same invitation fields as InvitationJoinRoom, so a declined invitation leaves
        /// no pending zone behind.
        /// </summary>
        private void InvitationCancel()
        {
            modalPanel.ClosePanel();
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }
        #endregion
        #region JoinOtherZone
        /**
         * Chuyển qua game khác
         */
        public void JoinOtherZone(string otherZone, string host, int port, string gameServerId)
        {
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();
            sfs = new SmartFox();
            sfs.ThreadSafeMode = true;
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);

            Sfs2X.Util.ConfigData cfg = new Sfs2X.Util.ConfigData();
            cfg.Host = host;
            cfg.Port = port;
            cfg.Zone = otherZone;
            GameUserData.SetGameServerId(gameServerId);

            sfs.Connect(cfg);
        }

        /**
         * Join room thành công
         */
        public void JoinRoomSuccess(SFSObject pars)
        {
            bool status = pars.GetBool("status");
            if (status)
            {
                sfs.RemoveAllEventListeners();
                ConnectionManager.Connection = sfs;
                Casino.Utility.Util.LoadTableGame(sfs.CurrentZone);
            }
        }

        /**
         * Khi connect tới server thành công thì login luôn
         */
        private void OnConnection(BaseEvent evt)
        {
            if (invitationZone != string.Empty && (bool)evt.Params["success"])
            {
                ConnectionManager.Connection = sfs;
                // The password goes into the request's own password argument as stored, and into
                // the pass parameter as its Util.CalculateMD5Hash. Social logins also send the
                // social ID and display name.
                string pass = Util.CalculateMD5Hash(GameUserData.GetPassword());

                ISFSObject pars = new SFSObject();
                pars.PutUtfString("type", GameUserData.GetLoginType());
                if (GameUserData.GetLoginType() != "login")
                {
                    pars.PutUtfString("socialID", GameUserData.GetSocialID());
                    pars.PutUtfString("displayName", GameUserData.GetSocialName());
                }
                pars.PutUtfString("pass", pass);

                string zoneName = invitationZone == string.Empty ? "InitZone" : invitationZone;
                sfs.Send(new LoginRequest(GameUserData.GetUserName(), GameUserData.GetPassword(), zoneName, pars));
            }
            else
            {
                modalPanel.Show("Server đang quá tải vui lòng chờ một chút");
            }
        }

        /// <summary>
        /// After an invitation login, the entered game is recorded, the friend state is set to
        /// online for the game server ID, and user info is reloaded. The GET_USER_INFO reply then
        /// leads into InvitationJoinRoom.
        /// </summary>
        private void OnLogin(BaseEvent evt)
        {
            if (invitationZone != string.Empty)
            {
                GameUserData.SetEnterGame(invitationGameName);
                StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE, GameUserData.GetGameServerId()));
                LoadUserInfo();
            }
        }

        /// <summary>
        /// A failed login disconnects the new connection and shows the server's error message; the
        /// pending invitation fields are left as they are.
        /// </summary>
        private void OnLoginError(BaseEvent evt)
        {
            sfs.Disconnect();
            modalPanel.Show((string)evt.Params["errorMessage"]);
        }
        #endregion
    }
}
