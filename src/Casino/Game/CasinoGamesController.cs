/*
 * Drives the casino game-list screen: it takes over the shared SmartFox connection, asks the
 * server for the game catalogue and fills the game buttons. It also answers every extension
 * response the screen cares about: cash, mail and reward badges, friend events, invitations, news,
 * gift codes and zone chat. Picking a game or accepting an invitation goes through JoinOtherZone,
 * which sets up a fresh client and runs connect, OnConnection, login, OnLogin, GetUserInfo and
 * then the GET_USER_INFO reply. That reply joins a room or loads the lobby scene. Before a scene
 * change, listeners are removed and the client is stored in ConnectionManager.Connection so the
 * next scene gets it. Several popups share one pattern: a scale-in tween to open, a scale-out
 * coroutine to close, and a click-outside check against world corners.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System.Text.RegularExpressions;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using Scripts.Network;
using Casino.Utility;
using System;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;
using Sfs2X.Entities.Invitation;

namespace Casino.Game
{
    /// <summary>
    /// A MonoBehaviour that keeps its own connection in sfs. It swaps that connection in
    /// JoinOtherZone, and OnConnectionLost and BackLoginScreen read it to decide where to go.
    /// </summary>
    public class CasinoGamesController : MonoBehaviour
    {

        /// <summary>
        /// Holds the shared connection after Awake and a new client after each JoinOtherZone; every
        /// handler reads this field, so it must always point at the client whose events are
        /// registered.
        /// </summary>
        SmartFox sfs;
        /// <summary>
        /// Priority sent with GET_THONG_BAO and compared again in BindThongBao; replies carrying
        /// any other priority are ignored.
        /// </summary>
        public int newsPrirorityNotification = 1;
        SettingDialog settingDialog;
        MenuDialog menuDialog;

        public Button btnQuaTang;

        public Text txtPlayerName, txtTien1, txtTien2;
        public Button btnFreeSiling;
        public Button btnEmail;

        public Image imgEmailUnread;
        public Text txtEmailUnread;

        public Image imgFriendRequests;
        public Text txtFriendRequests;

        public Text txtVipName;
        public GameObject StarHolder;

        public Image avatarPlayer;
        public int currentGameZoom = 0;

        public bool loadingFinished = false;
        ModalPanel modalPanel;
        DisplayManager displayManager;

        public GameObject gameEntity;
        /// <summary>
        /// Built by BindGameData from the server catalogue, minus the skipped zones; its order
        /// decides which gameObj slot shows which game.
        /// </summary>
        public List<GameListItem> gameList;
        /// <summary>
        /// Fixed scene slots for game buttons: Awake hides all of them, and BindGameData shows the
        /// first gameList.Count of them and renames each to its zone so ShowGameTable can find it
        /// by name.
        /// </summary>
        public List<GameObject> gameObj;
        public RectTransform gameListPanel;

        public ScrollRect m_ScrollRect;
        public Vector3 posNormal;

        RectTransform m_RectTransform;
        RectTransform m_ContentRectTransform;
        RectTransform m_SelectedRectTransform;
        /// <summary>
        /// Set before a zone switch; while true, a lost connection does not send the player back to
        /// the login scene.
        /// </summary>
        public bool isPlayGame = false;

        /// <summary>
        /// The invitation fields are filled by OnInvitation or by a FRIEND_REQUEST_INVITE_GAME
        /// reply and read by InvitationOK, OnConnection, OnLogin and GET_USER_INFO; a non-empty
        /// invitationZone is what marks an invitation as pending.
        /// </summary>
        string invitationGameName = string.Empty;
        string invitationZone = string.Empty;
        string invitationHost = string.Empty;
        string invitationGameServerId = string.Empty;
        int invitationPort = Config.SFS_DEFAULT_TCP_PORT;
        /// <summary>
        /// -1 means no pending invitation room; it is reset to -1 whenever an invitation is joined
        /// or cancelled.
        /// </summary>
        int invitationRoomID = -1;
        string invitationRoomPassword = string.Empty;
        /// <summary>
        /// Seconds left before TryReconnect counts a failed attempt; Awake sets it to 30.
        /// </summary>
        private float _timeReconnectCountDown;
        /// <summary>
        /// Failed attempts counted by TryReconnect; at 1 or more it shows the connection-failed
        /// dialog.
        /// </summary>
        public int reconectTime = 0;
        /// <summary>
        /// Set by the first game-type reply and ends the TryReconnect loop, whether the reply
        /// succeeded or not.
        /// </summary>
        public bool isGetGameTypeSuccess = false;

        /// <summary>
        /// Set by OnLogin on a normal login (no invitation) so the GET_USER_INFO reply knows to go
        /// on to the TaiXiu room or the lobby scene.
        /// </summary>
        public bool isJoinLobbyRoom = false;

        /// <summary>
        /// Handle to the running TryReconnect so the loop can stop itself once it gives up.
        /// </summary>
        public Coroutine reconnectCoroutine;

        public GameObject freeSilingDialog;

        //cap nhat dien thoai
        public GameObject panelDialogPhone;
        public Text txtActiveAccountGuide;
        public Button btnPhoneSubmit, btnPhoneCancel;
        public Button btnWebClose;
        public InputField txtPhone;
        UserFriends userfriends;

        CasinoHopThu casinoHopThu;

        public Button btnDoiThuong;

        public TextRunnerLoop TextRunNotification;
        public GoogleAnalyticsV4 googleAnalytics;

        // thong bao
        public List<NewsItem> lstThongBao = new List<NewsItem>();
        public GameObject panelThongBao;
        public Text txtThongBaoTitle, txtThongBaoDate, txtThongBaoContent;
        public int hideNewsId = -1;
        public Toggle tlHideThongBao;
        public int countEmailUnread = 0;
        public GameObject btnThongBaoHot;
        public RectTransform RecThongBaoHotList;
        public Button btnGoto;
        public string gotoUrl;

        // login daily
        public GameObject panelLoginDaily;
        public GameObject panelGiftCode;
        public GameObject panelGiftCodeInput, panelGiftCodeList;
        public Button btnBonusLogin;
        public InputField txtGiftCode;
        public Button btnTabGiftCodeInput, btnTabGiftCodes;

        // doi thuong
        public Image imgDoiThuongUnread;
        public int countDoiThuongUnread;
        public Text txtDoiThuongUnread;
        CasinoDoiThuong casinoDoiThuong;

        // chat
        public InputField inputChat;
        public GameObject panelChat;
        public ScrollRect scrollChat;
        public RectTransform RectChatContent;

        public List<Button> lstLoginBox = new List<Button>();

        private void Awake()
        {
            // Without an initialized connection, the method loads the login scene and returns at
            // once, so none of the setup below runs and sfs stays null.
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
                // These three listeners sit on the shared connection; JoinOtherZone later adds
                // connection and login listeners only on the clients it creates.
                sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
                sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
                sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);
            }
            else
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }
            // Keeps the device screen from dimming while the list is open.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            modalPanel = ModalPanel.Instance();
            modalPanel.isCanvasOverlay = true;
            modalPanel.Opacity = 0.9f;
            modalPanel.Style = ModelStyle.DEFAULT;

            displayManager = DisplayManager.Instance();
            settingDialog = SettingDialog.Instance();
            menuDialog = MenuDialog.Instance();

            isJoinLobbyRoom = false;

            avatarPlayer.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + GameUserData.GetUserAvatar());

            Waiting.Start();

            // The daily-login panel takes priority; if it shows, the news fetch is put off until
            // AutoHideLoginDailyPanel closes it, so the two popups never open together.
            if (GameUserData.HasBonusLoginCoin())
            {
                ShowLoginDaily();
            }
            else if (GameUserData.IsLoadNotification() && !GameUserData.IsHideNewToday())
            {
                GetThongBaoNotification();
                // The load-notification flag is cleared so news is fetched once and not on every
                // return to this scene.
                GameUserData.SetLoadNotification(false);
            }
      

            // Gives the game-type request 30 seconds; TryReconnect counts this down each frame
            // until a GET_GAME_TYPE reply arrives.
            _timeReconnectCountDown = 30;
            reconnectCoroutine = StartCoroutine(TryReconnect());

            // Gift, mail and reward buttons show only when GameUserData.IsAppInfo is true, the
            // same flag that lets the game-type reply build the list.
            btnQuaTang.gameObject.SetActive(GameUserData.IsAppInfo());
            btnEmail.gameObject.SetActive(GameUserData.IsAppInfo());
            btnDoiThuong.gameObject.SetActive(GameUserData.IsAppInfo());

            casinoHopThu = (CasinoHopThu)FindObjectOfType(typeof(CasinoHopThu));
            // The mail dialog calls back through this event so the unread badge is requested again
            // after mail is read.
            casinoHopThu.updateEmailCount += CheckEmailUnread;

            casinoDoiThuong = (CasinoDoiThuong)FindObjectOfType(typeof(CasinoDoiThuong));
            casinoDoiThuong.updateDoiThuongUnreadCount += HideDoiThuongCount;
            googleAnalytics.LogScreen("CasinoGame");
            GetGameTypes();
            BindUserInfo();
            MiniGameManager.Show();

            // All game slots start hidden; BindGameData shows the filled ones once the catalogue
            // arrives.
            for (var i = 0; i < gameObj.Count; i++)
            {
                gameObj[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the friend-request badge with the number of friends in the accept-await state, and
        /// hides it when there are none. The text is set even when the image reference is missing.
        /// </summary>
        public void UpdateFriendRequest()
        {
            if (UserFriends.GetFriendsByRelationType(UserFriends.RELATION_TYPE_ACCEPT_AWAIT).Count > 0)
            {
                if (imgFriendRequests != null)
                {
                    imgFriendRequests.gameObject.SetActive(true);
                }
                txtFriendRequests.text = UserFriends.GetFriendsByRelationType(UserFriends.RELATION_TYPE_ACCEPT_AWAIT).Count.ToString();
            }
            else
            {
                if (imgFriendRequests != null)
                {
                    imgFriendRequests.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets the news ticker to scroll backward at speed 2 and loads its first text from
        /// GameUserData.
        /// </summary>
        void Start()
        {
            TextRunNotification.speed = 2f;
            TextRunNotification.runType = TextRunnerLoop.eRunType.BackWard;
            TextRunNotification.Text2Display = GameUserData.GetNotificationScreenGameList();
        }

        /// <summary>
        /// Requests the game catalogue with the user token; the reply is handled in OnResponse,
        /// which builds the list through BindGameData and stops TryReconnect.
        /// </summary>
        public void GetGameTypes()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("token", GameUserData.GetUserToken());

            ConnectionManager.SendRequest(GameConfig.SFS_CMD_GET_GAME_TYPE_DATA, param);
        }

        /// <summary>
        /// Sends the host and port stored by JoinOtherZone, so after a zone switch the server gets
        /// the new endpoint; the reply drives the next step of a join.
        /// </summary>
        public void GetUserInfo()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("token", GameUserData.GetUserToken());
            param.PutUtfString("UserID", GameUserData.GetUserID());
            param.PutUtfString("gameHost", GameUserData.GetSfsHost());
            param.PutInt("gamePort", GameUserData.GetSfsPort());

            ConnectionManager.SendRequest("GET_USER_INFO", param);
        }

        /// <summary>
        /// SmartFox clients created with ThreadSafeMode queue their events until ProcessEvents
        /// runs, so without this call none of the handlers here would fire.
        /// </summary>
        void FixedUpdate()
        {
            if (sfs != null) sfs.ProcessEvents();
        }

        /// <summary>
        /// Asks for the unread mail count; the reply comes back as GET_COUNT_EMAIL_UNREAD.
        /// </summary>
        public void CheckEmailUnread()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("emailAction", "countunread");
            ConnectionManager.SendRequest("GET_EMAIL_LIST", param);
        }

        void OnConnectionLost(BaseEvent evt)
        {
            Commons.WriteLog("OnConnectionLost " + isPlayGame);
            if (sfs == null)
                Commons.WriteLog("isNull");
            else
                Commons.WriteLog("notNull");
            // The player returns to login only when no zone switch is running or no client exists.
            // During a switch the old client's listeners were removed before it disconnected, so
            // its loss does not land here.
            if (!isPlayGame || sfs == null)
            {
                if (sfs != null)
                    sfs.RemoveAllEventListeners();
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
            }
        }

        /// <summary>
        /// Central handler: it picks a branch by the cmd string, reads params and, for each
        /// command, calls Waiting.Stop at the end, whatever the branch did. Branches with a false
        /// status mostly show the server message in the modal panel.
        /// </summary>
        void OnResponse(BaseEvent evt)
        {
            string cmd = evt.Params["cmd"] as string;
            Commons.WriteLog("Received response with command: " + cmd);
            ISFSObject pms = evt.Params["params"] as SFSObject;

            //check result of request action
            if (cmd == GameConfig.SFS_CMD_GET_GAME_TYPE_DATA)
            {
                Waiting.Stop();

                // Set before the status check, so even a failed catalogue reply ends the
                // TryReconnect loop.
                isGetGameTypeSuccess = true;

                // With IsAppInfo false, the reply is dropped and the game slots stay hidden.
                if (GameUserData.IsAppInfo())
                {
                    if (pms.GetBool("status"))
                    {
                        BindGameData(pms);
                    }
                    else
                    {
                        string message = pms.GetUtfString("message");
                        modalPanel.Show(message);
                    }
                }                
            }
            else
            if (cmd == "GET_USER_INFO")
            {
                Waiting.Stop();

                if (pms.GetBool("status"))
                {
                    // The GET_USER_INFO reply is the last step of a login. A pending invitation
                    // joins its room, a plain login joins the TaiXiu room in that zone, and any
                    // other zone hands the client to the lobby scene.
                    if (sfs.MySelf != null)
                    {
                        if (invitationZone != string.Empty)
                        {
                            InvitationJoinRoom();
                        }
                        else if (isJoinLobbyRoom)
                        {
                            if (sfs.CurrentZone == "Casino_TaiXiu")
                            {
                                JoinTaiXiuRoom();
                            }
                            else
                            {
                                // The listeners are dropped and the client is stored so the lobby
                                // scene takes over this connection and not the one from Awake.
                                sfs.RemoveAllEventListeners();
                                ConnectionManager.Connection = sfs;
                                AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
                            }
                        }
                    }
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "GET_USER_CASH")
            {

                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf != null)
                    {
                        // Cash labels come from the user variables UserCash and UserCash_S, not
                        // from the reply.
                        txtTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
                        txtTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
                    }
                }
                else
                {
                    Waiting.Stop();
                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "CASINO_NOTIFICATION")
            {
                if (pms.GetBool("status"))
                {
                    TextRunNotification.AddNewMessage(pms.GetUtfString("message"));
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    Waiting.Stop();
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "PLAYER_CHANGE_CASH")
            {
                Waiting.Stop();
                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf != null)
                    {
                        string messageChage = pms.GetUtfString("userMessageAffect");
                        if (!string.IsNullOrEmpty(messageChage))
                        {
                            modalPanel.Show(messageChage);
                        }

                        // The server may send a delay in seconds; when there is none, the labels
                        // update after 0 seconds. For example, a delay of 2.5 refreshes both cash
                        // labels 2.5 seconds after any message shown above.
                        StartCoroutine(Commons.DelayAction(pms.ContainsKey(GameConfig.SFS_RETURN_PARAM_DELAY_SECONDS) ? pms.GetFloat(GameConfig.SFS_RETURN_PARAM_DELAY_SECONDS) : 0, () =>
                        {
                            txtTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
                            txtTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
                        }));
                    }
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    Commons.WriteLog("PLAYER_CHANGE_CASH error:" + message + "-");
                    modalPanel.Show(message);
                }
            }
#region CASINO_LOBBY
            else if (cmd == "USER_JOIN_ROOM")
            {

                if (pms.GetBool("status"))
                {
                    // A successful room join hands the client to ConnectionManager and loads the
                    // table scene for the current zone.
                    sfs.RemoveAllEventListeners();
                    ConnectionManager.Connection = sfs;
                    Utility.Util.LoadTableGame(sfs.CurrentZone);
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "GET_COUNT_EMAIL_UNREAD")
            {
                if (pms.GetBool("status"))
                {
                    int emailUnread = pms.GetInt("countEmailUnread");
                    // A count of 0 or less hides the badge and resets countEmailUnread, which
                    // btnInbox_Click passes on to the mail dialog.
                    if (emailUnread > 0)
                    {
                        imgEmailUnread.gameObject.SetActive(true);
                        countEmailUnread = emailUnread;
                        txtEmailUnread.text = emailUnread.ToString();
                    }
                    else
                    {
                        imgEmailUnread.gameObject.SetActive(false);
                        countEmailUnread = 0;
                    }
                }
            }
            else if (cmd == "UPDATE_USER_INFO")
            {

                Waiting.Stop();

                if (pms.GetBool("status"))
                {
                    UpdateUserInfo_Success();
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }

            }
#region  friend
            else if (cmd == "PLAYER_CHANGE_STATE")
            {

                if (pms.GetBool("status"))
                {
                    string userId = pms.GetUtfString("userId");
                    int state = pms.GetInt("state");
                    // The friend list updates its state only; the request badge is not recounted
                    // here.
                    UserFriends.UpdateFriendState(userId, state);
                }
            }
            else if (cmd == "FRIEND_REQUEST_NOTIFY")
            {
                if (pms.GetBool("status"))
                {
                    string userId = pms.GetUtfString("userId");
                    string userName = pms.GetUtfString("username");
                    string displayName = pms.GetUtfString("displayName");
                    float star = pms.GetFloat("star");
                    string avatar = pms.GetUtfString("avatar");
                    int state = pms.GetInt("state");
                    // Adds the request and then recounts the badge; USER_RELATIONSHIP_UPDATE below
                    // recounts it the same way after a relation changes.
                    UserFriends.AddFriendRequest(userId, userName, displayName, star, avatar, state);
                    UpdateFriendRequest();
                }
            }
            else if (cmd == "USER_RELATIONSHIP_UPDATE")
            {
                if (pms.GetBool("status"))
                {
                    string userId = pms.GetUtfString("userId");
                    int action = pms.GetInt("action");

                    UserFriends.ChangeUserRelation(userId, action);
                    UpdateFriendRequest();
                }
            }
            else if (cmd == "FRIEND_REQUEST_INVITE_GAME")
            {
                if (pms.GetBool("status"))
                {
                    Waiting.Stop();
                    //show popup

                    if (!GameUserData.IsBlockInvite())
                    {
                        string message = pms.GetUtfString("msg");
                        invitationZone = pms.GetUtfString("zone_name");
                        invitationGameName = pms.GetUtfString("gameName");
                        invitationGameServerId = pms.ContainsKey("game_server_id") ? pms.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                        invitationHost = pms.ContainsKey("host") ? pms.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                        invitationPort = pms.ContainsKey("port") ? pms.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;
                        invitationRoomID = pms.GetInt("roomID");
                        invitationRoomPassword = pms.GetUtfString("password");
                        modalPanel.Show(message, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
                    }
                }
            }
#endregion
            else if (cmd == GameConfig.SFS_CMD_CHECK_JOIN_TAI_XIU)
            {
                if (pms.GetBool("status"))
                {
                    // Only the first TaiXiu entry in gameList is joined; if the catalogue holds
                    // none, nothing happens and the buttons stay disabled.
                    foreach (GameListItem game in gameList)
                    {
                        if (game.gameZone == "Casino_TaiXiu")
                        {
                            isPlayGame = true;
                            GameUserData.SetLastJoinZone(game.gameZone);
                            GameUserData.SetEnterGame(game.name);
                            JoinOtherZone(game.gameZone, game.host, game.port, game.serverId);
                            break;
                        }
                    }
                }
                else
                {
                    // On refusal, every game button is enabled again, undoing the lock that
                    // ShowGameTable set before it asked.
                    for (var i = 0; i < gameObj.Count; i++)
                    {
                        gameObj[i].gameObject.GetComponentInChildren<Button>().interactable = true;
                    }

                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "GET_THONG_BAO")
            {
                if (pms.GetBool("status"))
                {
                    // BindThongBao itself drops replies whose priority does not match
                    // newsPrirorityNotification.
                    BindThongBao(pms);
                }
            }
            else if (cmd == "CASINO_MESSAGE")
            {
                if (pms.GetBool("status"))
                {
                    string title = pms.GetUtfString("title");
                    string msg = pms.GetUtfString("message");
                    modalPanel.Show(msg, title, false, "Đóng");
                }
            }
            else if (cmd == "GET_PROMOTION")
            {
                Waiting.Stop();
                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf != null)
                    {
                        string message = pms.GetUtfString("message");

                        Commons.WriteLog("message " + message);
                        
                        if (!string.IsNullOrEmpty(message))
                        {
                            modalPanel.Show(message);
                        }

                        // Cash is refreshed from the user variables whether or not a message was
                        // shown.
                        txtTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
                        txtTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
                    }
                }
                else
                {
                    string message = pms.GetUtfString("message");
                    modalPanel.Show(message);
                }
            }
            else if (cmd == "DOI_THUONG_THE_CAO") {
                if (pms.GetBool("status"))
                {
                    string actionType = pms.GetUtfString("actionType");
                    // Only the countunread action is handled; a count of 0 hides the badge but
                    // leaves countDoiThuongUnread as it was.
                    if (actionType == "countunread")
                    {
                        Commons.WriteLog("DoiThuong unread msg " + pms.GetUtfString("message"));
                        Commons.WriteLog("DoiThuong unread " + pms.GetInt("countDoiThuongUnread"));
                        int unreadCount = pms.GetInt("countDoiThuongUnread");
                        if (unreadCount > 0)
                        {
                            imgDoiThuongUnread.gameObject.SetActive(true);
                            countDoiThuongUnread = unreadCount;
                            txtDoiThuongUnread.text = unreadCount.ToString();
                        }
                        else
                        {
                            imgDoiThuongUnread.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else if (cmd == "NHIEM_VU")
            {
                string actionType = pms.GetUtfString("actionType");
                // The server message is shown on both success and failure; only success clears the
                // code box and closes the gift-code panel.
                if (actionType == "giftcode")
                {
                    modalPanel.Show(pms.GetUtfString("message"));
                    if (pms.GetBool("status"))
                    {
                        txtGiftCode.text = string.Empty;
                        StartCoroutine(AutoHideGiftCodePanel());
                    }

                }
            }
            else if (cmd == "ZONE_INIT_CHAT")
            {
                if (pms.GetBool("status"))
                {
                    
                    // The input is cleared only when a chat reply arrives, so on a failed send the
                    // typed text stays.
                    inputChat.text = string.Empty;
                    BindChat(pms);
                }
            }
            #endregion
            // Runs for every command, including ones no branch matched, so any waiting spinner is
            // closed once a reply comes.
            Waiting.Stop();
        }

        /// <summary>
        /// Fills the header from the current user's variables and then asks for both unread counts;
        /// it does nothing when no user is logged in.
        /// </summary>
        private void BindUserInfo()
        {
            if (sfs.MySelf == null) return;

            Debug.Log("BindUserInfo: " + sfs.MySelf.GetVariable("DisplayName").GetStringValue());

            txtPlayerName.text = sfs.MySelf.GetVariable("DisplayName").GetStringValue();
            avatarPlayer.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + sfs.MySelf.GetVariable("UserAvatar").GetStringValue());

            txtTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
            txtTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());

            // A currency is chosen only when none is stored: gold if UserCash is above 0,
            // otherwise silver. For example, UserCash 0 and UserCash_S 500 gives silver.
            if (string.IsNullOrEmpty(GameUserData.GetSelectedCurrency()))
            {
                if (sfs.MySelf.GetVariable("UserCash").GetDoubleValue() > 0)
                {
                    GameUserData.SetSelectedCurrency("gold");
                }
                else
                {
                    GameUserData.SetSelectedCurrency("silver");
                }
            }

            txtVipName.text = sfs.MySelf.GetVariable("UserVipName").GetStringValue();

            CheckEmailUnread();

            CheckDoiThuongUnreadState();
        }

        /// <summary>
        /// Rebuilds gameList from parallel arrays keyed by index, then maps the entries onto the
        /// gameObj slots in order.
        /// </summary>
        private void BindGameData(ISFSObject pms)
        {
            gameList.Clear();
            string[] listZone = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_ID);
            string[] listName = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_NAME);
            string[] listIcon = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_ICON);
            string[] listServerId = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_SERVER_ID);
            string[] listHost = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_HOST);
            int[] listPort = pms.GetIntArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_PORT);

            // With lOffset at 0, j is always equal to i; the two checks wrap j back into 0 to
            // Length-1, so an offset of 2 with 5 names would map i=4 to j=1.
            int lOffset = 0;

            for (int i = 0; i < listName.Length; i++)
            {
                int j = i + lOffset;
                if (j < 0) { j = listName.Length + j; }
                if (j >= listName.Length) { j = j - listName.Length; }
                // These three zones never get an entry or a slot.
                if (listZone[j] == "Casino_Chan" || listZone[j]=="Casino_XiTo" || listZone[j] == "Casino_Lieng")
                    continue;

                GameListItem gItem = new GameListItem();
                gItem.iconActive = Resources.Load<Sprite>("Sprites/IconGames/icon_effect");
                gItem.icon = Resources.Load<Sprite>("Sprites/IconGames/" + listIcon[j]);
                gItem.name = listName[j];
                // The server id, host and port arrays may arrive empty; then every entry falls
                // back to the configured default host or TCP port.
                gItem.serverId = listServerId.Length > 0 ? listServerId[j] : Config.SFS_DEFAULT_HOST;
                gItem.host = listHost.Length > 0 ? listHost[j] : Config.SFS_DEFAULT_HOST;
                gItem.port = listPort.Length > 0 ? listPort[j] : Config.SFS_DEFAULT_TCP_PORT;
                gItem.gameZone = listZone[j];
                gItem.showTableGame = new Button.ButtonClickedEvent();
                // Inactive games keep an empty click event, so their button shows but does
                // nothing. The lambda captures the gItem declared inside this loop, so each button
                // gets its own game.
                if(!GameUserData.IsGameInactive(gItem.gameZone))
                    gItem.showTableGame.AddListener(() => { ShowGameTable(gItem.gameZone, gItem.name, gItem.host, gItem.port, gItem.serverId); });
                gameList.Add(gItem);

            }

            //show button
            for (int i = 0; i < gameObj.Count; i++)
            {
                // Slot i shows gameList[i]; if there are more slots than games, the rest are
                // hidden. The button takes the game's click event as its onClick, replacing any
                // set in the scene.
                if (gameList.Count > i)
                {
                    gameObj[i].SetActive(true);
                    GameListItem gameListItem = gameList[i];
                    GameObject objItem = gameObj[i];
                    GameEntity gameEntitys = objItem.GetComponent<GameEntity>();
                    gameEntitys.gamezone = gameListItem.gameZone;
                    gameEntitys.button = gameObj[i].GetComponent<Button>();
                    gameEntitys.button.onClick = gameListItem.showTableGame;
                    gameEntitys.icon.sprite = gameListItem.icon;
                    gameEntitys.imgBorderSelected.sprite = gameListItem.iconActive;

                    // The object is renamed to the zone so ShowGameTable and its disable loop can
                    // match the clicked game by name.
                    gameObj[i].name = gameListItem.gameZone;
                }
                else
                {
                    gameObj[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Disables the chosen game's button and enables the rest so it cannot be clicked twice
        /// while a join runs. TaiXiu first asks the server for permission, and any other game
        /// switches zones at once.
        /// </summary>
        public void ShowGameTable(string gameZone, string gameName, string host, int port, string serverId)
        {
            Waiting.Start();
            for (var i = 0; i < gameObj.Count; i++)
            {
                if (gameObj[i].name == gameZone)
                {
                    gameObj[i].gameObject.GetComponentInChildren<Button>().interactable = false;
                }
                else
                {
                    gameObj[i].gameObject.GetComponentInChildren<Button>().interactable = true;
                }
            }

            if (gameZone == "Casino_TaiXiu")
            {
                CheckJoinTaiXiuZone();
            }
            else
            {
                // isPlayGame is set before the switch so the old connection's loss does not send
                // the player to login.
                isPlayGame = true;
                JoinOtherZone(gameZone, host, port, serverId);
                GameUserData.SetLastJoinZone(gameZone);
                GameUserData.SetEnterGame(gameName);
            }
        }

        /// <summary>
        /// Runs on the client built by JoinOtherZone. On success it stores the client and logs in:
        /// into the invitation zone with extra login fields when an invitation is pending, and
        /// otherwise with a plain request that goes to the zone set in the connection config.
        /// </summary>
        void OnConnection(BaseEvent evt)
        {
            if (invitationZone != string.Empty && (bool)evt.Params["success"])
            {
                ConnectionManager.Connection = sfs;
                //join zone and login     
                string password = Util.CalculateMD5Hash(GameUserData.GetPassword());
                ISFSObject param = SFSObject.NewInstance();
                param.PutUtfString("type", GameUserData.GetLoginType());
                if (GameUserData.GetLoginType() != "login")
                {
                    param.PutUtfString("socialID", GameUserData.GetSocialID());
                    param.PutUtfString("displayName", GameUserData.GetSocialName());
                }

                param.PutUtfString("pass", password);
                // invitationZone is known to be non-empty in this branch, so zone is always the
                // invitation zone here.
                string zone = invitationZone == string.Empty ? "InitZone" : invitationZone;
                sfs.Send(new LoginRequest(GameUserData.GetUserName(), GameUserData.GetPassword(), zone, param));
            }
            else if ((bool)evt.Params["success"])
            {
                ConnectionManager.Connection = sfs;
                // Social accounts log in with their social id as the user name.
                if (GameUserData.IsLoginSocial())
                {
                    sfs.Send(new LoginRequest(GameUserData.GetSocialID(), GameUserData.GetPassword()));
                }
                else
                {
                    sfs.Send(new LoginRequest(GameUserData.GetUserName(), GameUserData.GetPassword()));
                }
            }
            else
            {
                Waiting.Stop();
                modalPanel.Show("Có lỗi chơi game, vui lòng đăng nhập lại.", "Lỗi đăng nhập", false, "Tải lại", BackLoginScreen);
            }
        }

        /// <summary>
        /// Marks which path the GET_USER_INFO reply should take, sets the friend state to online
        /// for the stored game server, and then requests user info, whose reply goes on with the
        /// join.
        /// </summary>
        private void OnLogin(BaseEvent evt)
        {
            if (invitationZone != string.Empty)
            {
                GameUserData.SetEnterGame(invitationGameName);
            }
            else
            {
                isJoinLobbyRoom = true;
            }

            StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE, GameUserData.GetGameServerId()));

            GetUserInfo();
        }

        /// <summary>
        /// Drops the new client, then offers only the reload button, which goes back to login.
        /// </summary>
        private void OnLoginError(BaseEvent evt)
        {
            sfs.Disconnect();
            Waiting.Stop();
            modalPanel.Show("Có lỗi chơi game, vui lòng đăng nhập lại.", "Lỗi đăng nhập", false, "Tải lại", BackLoginScreen);
        }

        /// <summary>
        /// Resets the gift button's animation flag and leaves for the news scene; the listeners are
        /// removed so this scene no longer handles this client's events.
        /// </summary>
        public void btnCoQua_Click()
        {
            btnQuaTang.GetComponent<Animator>().SetBool("CoQua", false);
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_THONGBAO);
        }

        /// <summary>
        /// The index argument is not read; each button opens the same top-up dialog found by tag.
        /// </summary>
        public void btnNapTien_Click(int index)
        {
            CasinoNapTien casinoNapTien = GameObject.FindGameObjectWithTag("NapTienDialog").GetComponent<CasinoNapTien>();
            casinoNapTien.isCanvasOverlay = true;
            casinoNapTien.Show();
        }

        public void btnInbox_Click()
        {
            CasinoHopThu casinoHopThu = GameObject.FindGameObjectWithTag("InboxDialog").GetComponent<CasinoHopThu>();
            casinoHopThu.isCanvasOverlay = true;
            // Passes the last unread count received, so the mail dialog opens with the same number
            // the badge shows.
            casinoHopThu.Show(countEmailUnread);
        }

        public void btnFreeSiling_Click()
        {
            CasinoNhiemVu casinoNhiemVu = GameObject.FindGameObjectWithTag("NhiemVuDialog").GetComponent<CasinoNhiemVu>();
            casinoNhiemVu.isCanvasOverlay = true;
            casinoNhiemVu.Show();
        }

        public void CloseFreeSiling()
        {
            StartCoroutine(AutoHideFreeSiling());
        }

        /// <summary>
        /// Closes the free-coin dialog only when the pointer lies outside its inner panel.
        /// GetWorldCorners gives bottom-left at index 0 and top-right at index 2, so a click at x
        /// 50 on a panel spanning 100 to 400 is outside and closes it.
        /// </summary>
        public void HideFreeSiling()
        {
            RectTransform rect = freeSilingDialog.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();

            var mousePos = (Vector2)Input.mousePosition;

            var corners = new Vector3[4];

            rect.GetWorldCorners(corners);

            if (mousePos.x < corners[0].x || mousePos.x > corners[2].x
               || mousePos.y < corners[0].y || mousePos.y > corners[2].y)
            {
                StartCoroutine(AutoHideFreeSiling());
            }
        }

        /// <summary>
        /// Shrinks the content to zero over 0.3 seconds and deactivates the dialog after 0.4, so
        /// the tween ends before the object is disabled.
        /// </summary>
        public IEnumerator AutoHideFreeSiling()
        {
            GameObject _panelContent = freeSilingDialog.transform.GetChild(0).gameObject;

            _panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);

            freeSilingDialog.SetActive(false);
        }

        public void btnSetting_Click()
        {
            settingDialog.isCanvasOverlay = true;
            settingDialog.Show();
        }

        public void btnMenu_Click()
        {
            menuDialog.Show();
        }

        /// <summary>
        /// Asks for confirmation; only modelPanelOkClick leaves, and cancelling does nothing.
        /// </summary>
        public void QuitGame()
        {
            MiniGameManager.HideMenu();
            modalPanel.Show(GameConfig.GameList_ExitGameAlert, string.Empty, false, "Đồng ý", "Hủy", modelPanelOkClick, modelPanelCancelClick);
        }

        public void profile_Click()
        {
            CasinoProfile casinoprofile = GameObject.FindGameObjectWithTag("ProfileDialog").GetComponent<CasinoProfile>();
            casinoprofile.Show();
        }

        public void btnLeaderBoard_Click()
        {
            CasinoXepHang casinoXepHang = GameObject.FindGameObjectWithTag("XepHangDialog").GetComponent<CasinoXepHang>();
            casinoXepHang.Show();
        }

        /// <summary>
        /// Drops and disconnects the client and turns off auto-login so the login scene does not
        /// sign the player straight back in.
        /// </summary>
        void modelPanelOkClick()
        {
            //exit game
            if (sfs != null)
            {
                sfs.RemoveAllEventListeners();
                sfs.Disconnect();
            }
            GameUserData.SetIsAutoLogin(false);
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        void modelPanelCancelClick()
        {

        }

        /// <summary>
        /// Same field filling as the FRIEND_REQUEST_INVITE_GAME branch, but the data comes from a
        /// SmartFox invitation event; a second invitation overwrites the first before it is
        /// answered.
        /// </summary>
        void OnInvitation(BaseEvent evt)
        {
            Waiting.Stop();

            if (!GameUserData.IsBlockInvite())
            {
                Invitation invitation = evt.Params["invitation"] as Invitation;
                string message = invitation.Params.GetUtfString("msg");
                invitationZone = invitation.Params.GetUtfString("zone_name");
                invitationGameName = invitation.Params.GetUtfString("gameName");
                invitationGameServerId = invitation.Params.ContainsKey("game_server_id") ? invitation.Params.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                invitationHost = invitation.Params.ContainsKey("host") ? invitation.Params.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                invitationPort = invitation.Params.ContainsKey("port") ? invitation.Params.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;
                invitationRoomID = invitation.Params.GetInt("roomID");
                invitationRoomPassword = invitation.Params.GetUtfString("password");
                modalPanel.Show(message, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
            }
        }

        /// <summary>
        /// Joining counts as a zone switch, so isPlayGame is set. A host that is neither the
        /// default nor the current one is replaced by the default host and port, keeping the join
        /// on known servers.
        /// </summary>
        void InvitationOK()
        {
            Waiting.Start();
            isPlayGame = true;
            if (invitationHost != Config.SFS_DEFAULT_HOST && invitationHost != GameUserData.GetSfsHost())
            {
                invitationHost = Config.SFS_DEFAULT_HOST;
                invitationPort = Config.SFS_DEFAULT_TCP_PORT;
            }
            // A different zone needs a new connection, and the room join then runs from the
            // GET_USER_INFO reply. The same zone joins the room directly.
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
        /// Sends the join for the pending room in the current zone, adding the password only if one
        /// was given, then clears the pending fields. Host, port and server id are kept for the
        /// next invitation to overwrite.
        /// </summary>
        void InvitationJoinRoom()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("zonename", sfs.CurrentZone);
            param.PutInt("roomid", invitationRoomID);
            param.PutUtfString("userID", GameUserData.GetUserID());
            if (!string.IsNullOrEmpty(invitationRoomPassword))
            {
                param.PutUtfString("password", invitationRoomPassword);
            }
            ConnectionManager.SendRequest("USER_JOIN_ROOM", param);
            modalPanel.ClosePanel();
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            // Clearing invitationZone makes later logins go the normal way in OnConnection,
            // OnLogin and the GET_USER_INFO reply.
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }

        void InvitationCancel()
        {
            modalPanel.ClosePanel();
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }

        /// <summary>
        /// Tears down the current client and connects a new one to the given endpoint. The host,
        /// port and server id are saved first, so GetUserInfo and the online-state change read the
        /// new values once login completes.
        /// </summary>
        public void JoinOtherZone(string otherZone, string host, int port, string serverId)
        {
            Commons.WriteLog("JoinOtherZone - " + otherZone);
            if (sfs != null)
            {
                // Listeners are removed before disconnecting so the old client's loss does not
                // reach OnConnectionLost.
                sfs.RemoveAllEventListeners();
                sfs.Disconnect();
            }

            sfs = new SmartFox();
            // ThreadSafeMode queues events for FixedUpdate's ProcessEvents to hand out on the main
            // thread.
            sfs.ThreadSafeMode = true;

            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
            sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);

            ConfigData cfg = new ConfigData();
            cfg.Host = host;
            cfg.Port = port;
            cfg.Zone = otherZone;
            GameUserData.SetSfsHost(host);
            GameUserData.SetSfsPort(port);
            GameUserData.SetGameServerId(serverId);

            sfs.Connect(cfg);
        }

        /// <summary>
        /// Shows the phone dialog once for a new member and clears the flag first, so it does not
        /// open again. The guide text gets the user id put in place of the [user-id] token.
        /// </summary>
        public void ShowActiveAccount()
        {
            if (GameUserData.IsNewMember())
            {
                GameUserData.SetIsNewMember(false);
                panelDialogPhone.SetActive(true);
                btnPhoneCancel.gameObject.SetActive(true);
                btnPhoneSubmit.gameObject.SetActive(true);
                btnWebClose.gameObject.SetActive(false);
                txtActiveAccountGuide.text = GameUserData.GetActiveAccountGuide().Replace("[user-id]", GameUserData.GetUserID());
                panelDialogPhone.transform.GetChild(0).localScale = Vector3.zero;
                StartCoroutine(Commons.MoveObjectToPos(panelDialogPhone.transform.GetChild(0).gameObject, panelDialogPhone.transform.GetChild(0).position, Vector3.one, 0.3f));
            }
        }

        public void CloseDialogPhone()
        {
            StartCoroutine(AutoHideDialogPhone());
        }

        /// <summary>
        /// Same click-outside check as HideFreeSiling, but on the dialog's first child.
        /// </summary>
        public void HideDialogPhone()
        {
            RectTransform rect = panelDialogPhone.transform.GetChild(0).GetComponent<RectTransform>();
            var mousePos = (Vector2)Input.mousePosition;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            if (mousePos.x < corners[0].x || mousePos.x > corners[2].x || mousePos.y < corners[0].y || mousePos.y > corners[2].y)
            {
                StartCoroutine(AutoHideDialogPhone());
            }
        }

        /// <summary>
        /// Pre-fills an SMS to the account activation number. The body template depends on whether
        /// the carrier name contains the checked string, and [user-id] is filled with the user id.
        /// </summary>
        public void SubmitActiveAccount()
        {
            QuickSMS.number = GameUserData.GetSmsActiveAccountNumber();
            if (Commons.getCarrierName().ToLower().Contains("viettel"))
            {
                QuickSMS.content = GameUserData.GetSmsActiveAccountContentVT().Replace("[user-id]", GameUserData.GetUserID());
            }
            else
            {
                QuickSMS.content = GameUserData.GetSmsActiveAccountContent().Replace("[user-id]", GameUserData.GetUserID());
            }
            QuickSMS.Send();
        }

        /// <summary>
        /// Rejects an empty or non-digit phone number with a message; "0912345678" passes and
        /// "091-234" fails. The spaces around the number are trimmed for checking, but the
        /// untrimmed text is what is sent.
        /// </summary>
        public void SubmitPhone()
        {
            if (string.IsNullOrEmpty(txtPhone.text.Trim()))
            {
                modalPanel.Show("Chưa nhập số điện thoại", "Đóng");
                return;
            }

            var match = Regex.Match(txtPhone.text.Trim(), @"^[0-9]+$",
            RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                modalPanel.Show("Số điện thoại không đúng định dạng");
                return;
            }

            Waiting.Start();
            CloseDialogPhone();
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("displayName", sfs.MySelf.GetVariable("DisplayName").GetStringValue());
            param.PutUtfString("mobile", txtPhone.text);
            param.PutUtfString("email", string.Empty);
            param.PutInt("sex", 0);

            // Sent on the client directly, with the last joined room, and not through
            // ConnectionManager. Display name is kept, email is empty and sex is 0; the reply
            // UPDATE_USER_INFO shows the success message.
            sfs.Send(new ExtensionRequest("UPDATE_USER_INFO", param, sfs.LastJoinedRoom));
        }

        public IEnumerator AutoHideDialogPhone()
        {
            panelDialogPhone.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(panelDialogPhone.transform.GetChild(0).gameObject, panelDialogPhone.transform.GetChild(0).position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);
            panelDialogPhone.SetActive(false);
        }

        public void UpdateUserInfo_Success()
        {
            modalPanel.Show("Cập nhật số điện thoại thành công");
        }

        /// <summary>
        /// Runs once per frame until a game-type reply arrives. For example, at 60 frames per
        /// second, after about 1800 frames the countdown passes 0 and reconectTime becomes 1; on
        /// the next frame the failure dialog shows and the coroutine stops itself.
        /// </summary>
        IEnumerator TryReconnect()
        {
            while (!isGetGameTypeSuccess)
            {
                _timeReconnectCountDown -= Time.deltaTime;
                if (reconectTime >= 1)
                {
                    Waiting.Stop();
                    if (reconnectCoroutine != null)
                    {
                        StopCoroutine(reconnectCoroutine);
                    }
                    modalPanel.Show("Kết nối với server thất bại. Vui lòng thử lại.", "Đăng nhập", false, "Đóng", BackLoginScreen);
                }
                else
                {
                    if (_timeReconnectCountDown <= 0)
                    {
                        reconectTime++;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Returns to login and stores the disconnected client in ConnectionManager for the login
        /// scene.
        /// </summary>
        void BackLoginScreen()
        {
            Waiting.Start();
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();
            ConnectionManager.Connection = sfs;
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        public void btnFriends_Click()
        {
            Commons.WriteLog(GameObject.FindGameObjectWithTag("FriendsDialog"));
            CasinoFriends casinoFriends = GameObject.FindGameObjectWithTag("FriendsDialog").GetComponent<CasinoFriends>();
            Commons.WriteLog(casinoFriends);
            casinoFriends.isCanvasOverlay = true;
            casinoFriends.Show();
        }

        public void btnDoiThuong_Click()
        {
            CasinoDoiThuong casinoDoiThuong = GameObject.FindGameObjectWithTag("DoiThuongDialog").GetComponent<CasinoDoiThuong>();
            casinoDoiThuong.Show();
        }

        /// <summary>
        /// Asks for the unread reward count; the reply arrives as DOI_THUONG_THE_CAO with
        /// actionType countunread.
        /// </summary>
        public void CheckDoiThuongUnreadState()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("actionType", "countunread");
            ConnectionManager.SendRequest("DOI_THUONG_THE_CAO", param);
        }

        public void HideDoiThuongCount()
        {
            imgDoiThuongUnread.gameObject.SetActive(false);
        }

        /// <summary>
        /// Asks the server whether TaiXiu may be joined; the CHECK_JOIN_TAI_XIU reply either
        /// switches zones or enables the buttons again.
        /// </summary>
        public void CheckJoinTaiXiuZone()
        {
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("taiXiuRoomName", GameConfig.ROOM_PARTNER_ID);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_CHECK_JOIN_TAI_XIU, param);
        }

        /// <summary>
        /// Asks to join the TaiXiu room in the current zone. Room id -1 leaves the choice to the
        /// server by room name, with gold as the currency.
        /// </summary>
        public void JoinTaiXiuRoom()
        {
            Waiting.Start();
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("zonename", sfs.CurrentZone);
            param.PutInt("roomid", -1);
            param.PutUtfString("taiXiuRoomName", GameConfig.ROOM_PARTNER_ID);
            param.PutUtfString("currencyCode", "gold");
            ConnectionManager.SendRequest("USER_JOIN_ROOM", param);
        }

        //notification
        public void GetThongBaoNotification()
        {
            // Type 0 and the screen's priority; the reply is handled by BindThongBao.
            ISFSObject param = SFSObject.NewInstance();
            param.PutInt(GameConfig.SFS_PARAM_NEW_TYPE, 0);
            param.PutInt(GameConfig.SFS_PARAM_NEW_PRIORITY, newsPrirorityNotification);
            ConnectionManager.SendRequest("GET_THONG_BAO", param);
        }

        /// <summary>
        /// Builds lstThongBao from parallel arrays and opens the panel on the first unread item, or
        /// on the first item when all are read. For ids [5, 8, 9] with 5 read, the item for id 8
        /// opens.
        /// </summary>
        public void BindThongBao(ISFSObject pms)
        {
            if (!pms.ContainsKey(GameConfig.SFS_PARAM_NEW_PRIORITY))
                return;
            if (pms.GetInt(GameConfig.SFS_PARAM_NEW_PRIORITY) != newsPrirorityNotification)
                return;

            lstThongBao.Clear();
            int[] listNewId = pms.GetIntArray(GameConfig.SFS_PARAM_LIST_NEW_ID);
            string[] listTitle = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_TITLE);
            string[] listDes = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_DES);
            string[] listDate = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_DATE);

            string[] listUrl = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_URL);

            // An empty id list leaves lstThongBao cleared and opens no panel.
            if (listNewId.Length == 0) return;
            int selectedNewId = -1;

            ////if any news are not read, that news will be displayed as the new item is showed
            for (int i = 0; i < listTitle.Length; i++)
            {
                NewsItem gItem = new NewsItem();
                gItem.id = listNewId[i];
                // Titles get a leading pad for the list layout; ShowNewDetail trims it for the
                // detail header.
                gItem.title = "      " + listTitle[i];
                gItem.des = listDes[i];
                gItem.date = listDate[i];
                gItem.url = listUrl[i];
                gItem.showNewDetail = new Button.ButtonClickedEvent();
                // Each list button calls ShowNewDetail with its own item, because gItem is
                // declared inside the loop.
                gItem.showNewDetail.AddListener(() => { ShowNewDetail(gItem.id, gItem.title, gItem.des, gItem.date, gItem.url); });
                lstThongBao.Add(gItem);
                if (selectedNewId == -1 && !GameUserData.IsReadNew(lstThongBao[i].id))
                {
                    selectedNewId = i;
                }
            }

            if (selectedNewId == -1) selectedNewId = 0;

             ShowNewDetail(lstThongBao[selectedNewId].id, lstThongBao[selectedNewId].title, lstThongBao[selectedNewId].des, lstThongBao[selectedNewId].date, lstThongBao[selectedNewId].url);

            ShowThongBaoPanel();

        }

        /// <summary>
        /// Marks the item read before BindThongBaoHot rebuilds the list, so the selected entry
        /// shows in normal weight and not bold. The go-to button shows only when there is a URL.
        /// </summary>
        public void ShowNewDetail(int id, string title, string des, string date, string url)
        {
            GameUserData.SetReadNew(id);
            txtThongBaoTitle.text = title.Trim();
            txtThongBaoContent.text = des;
            txtThongBaoDate.text = date;
            Commons.WriteLog("ShowNewDetail " + url);
            btnGoto.gameObject.SetActive(!string.IsNullOrEmpty(url));
            gotoUrl = url;
            BindThongBaoHot(id);
        }

        public void btnThongBaoGoto()
        {
            if (!string.IsNullOrEmpty(gotoUrl))
            {
                Application.OpenURL(gotoUrl);
            }
        }

        /// <summary>
        /// Destroys and rebuilds every list button on each selection. The selected id is drawn
        /// white and the others green, and unread ones are bold.
        /// </summary>
        private void BindThongBaoHot(int selectedNewId)
        {
            foreach (Transform child in RecThongBaoHotList.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            for (int i = 0; i < lstThongBao.Count; i++)
            {
                NewsItem gItem = lstThongBao[i];

                GameObject objItem = GameObject.Instantiate(btnThongBaoHot);

                NewsEntity newEntity = objItem.GetComponent<NewsEntity>();
                newEntity.txtTitle.text = gItem.title;
                newEntity.txtTitle.color = (selectedNewId == -1 && i == 0) || selectedNewId == gItem.id ? new Color32(255, 255, 255, 255) : new Color32(0, 255, 121, 255);
                newEntity.txtTitle.fontStyle = GameUserData.IsReadNew(gItem.id) ? FontStyle.Normal : FontStyle.Bold;
                newEntity.button = objItem.GetComponent<Button>();
                newEntity.button.onClick = gItem.showNewDetail;
                objItem.transform.SetParent(RecThongBaoHotList);
                // Z scale 0 flattens the button on the canvas plane while x and y stay at 1.
                objItem.transform.localScale = new Vector3(1f, 1f, 0f);

            }
        }

        /// <summary>
        /// Opens only when there are items, and clears the new-member flag so ShowActiveAccount
        /// will not also pop up.
        /// </summary>
        public void ShowThongBaoPanel()
        {
            if (lstThongBao.Count == 0) return;
            GameUserData.SetIsNewMember(false);
            panelThongBao.SetActive(true);
            panelThongBao.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panelThongBao.transform.GetChild(0).gameObject, panelThongBao.transform.GetChild(0).position, Vector3.one, 0.3f));
        }

        /// <summary>
        /// Sets the hide-for-today flag, which together with the load flag decides whether Awake
        /// and AutoHideLoginDailyPanel fetch news later.
        /// </summary>
        public void HideThongBaoPanel()
        {
            tlHideThongBao.isOn = false;
            GameUserData.HideNewToday();
            StartCoroutine(AutoHideThongBaoPanel());
        }
        public void CloseThongBaoPanel()
        {
            StartCoroutine(AutoHideThongBaoPanel());
        }

        /// <summary>
        /// Same shrink-then-disable timing as the other popups: a 0.3 second tween and a 0.4 second
        /// wait.
        /// </summary>
        public IEnumerator AutoHideThongBaoPanel()
        {
            panelThongBao.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(panelThongBao.transform.GetChild(0).gameObject, panelThongBao.transform.GetChild(0).position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);
            panelThongBao.SetActive(false);
        }

        // login daily
        public void ShowLoginDaily()
        {
            panelLoginDaily.SetActive(true);
            panelLoginDaily.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panelLoginDaily.transform.GetChild(0).gameObject, panelLoginDaily.transform.GetChild(0).position, Vector3.one, 0.3f));
        }

        public void CloseLoginDailyPanel()
        {
            StartCoroutine(AutoHideLoginDailyPanel());
        }

        /// <summary>
        /// After the daily panel closes, it runs the news check that Awake skipped, so news follows
        /// the daily reward.
        /// </summary>
        public IEnumerator AutoHideLoginDailyPanel()
        {
            panelLoginDaily.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(panelLoginDaily.transform.GetChild(0).gameObject, panelLoginDaily.transform.GetChild(0).position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);
            panelLoginDaily.SetActive(false);
            if (GameUserData.IsLoadNotification() && !GameUserData.IsHideNewToday())
            {
                GetThongBaoNotification();
                GameUserData.SetLoadNotification(false);
            }
        }

        /// <summary>
        /// Works only while a bonus is pending; the bonus is set to 0 at the end, so one box per
        /// bonus plays the effect and the rest do nothing.
        /// </summary>
        public void OpenLoginBox(int index)
        {
            if (GameUserData.GetBonusLoginCoin() <= 0) return;
            lstLoginBox[index].GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/icon_box_gift_open");
            GameObject playWinEffect = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"));
            // N0 formatting adds group separators with no decimals, so a bonus of 15000 shows as
            // +15,000 under a culture that uses commas.
            playWinEffect.GetComponent<Text>().text = string.Format("+{0:N0}", GameUserData.GetBonusLoginCoin());
            playWinEffect.GetComponent<Text>().fontSize = 30;
            playWinEffect.transform.position = Commons.CenterPosOfRectTransform(lstLoginBox[index].GetComponent<RectTransform>());
            GameObject targer = GameObject.FindGameObjectWithTag("MessageManager");
            playWinEffect.transform.SetParent(targer.transform);
            playWinEffect.transform.localPosition = new Vector3(playWinEffect.transform.localPosition.x, playWinEffect.transform.localPosition.y + 10f);
            // The floating text starts 10 units above the box centre and moves 80 more upward over
            // the effect's run.
            var eff2Pos = new Vector3(playWinEffect.transform.localPosition.x, playWinEffect.transform.localPosition.y + 80);

            playWinEffect.transform.localScale = new Vector3(1, 1, 1);

            StartCoroutine(Commons.MoveObjectToLocalPos(playWinEffect, eff2Pos, new Vector3(1, 1), 1, true, true, 1));

            GameUserData.SetBonusLoginCoin(0);
            btnBonusLogin.gameObject.SetActive(true);
        }

        // giftcode

        public void ShowGiftCodePanel()
        {
            // Always opens on the code-entry tab and closes the free-coin dialog, which holds the
            // button that opens this panel.
            panelGiftCode.SetActive(true);
            BtnTabGiftCodeClick(0);
            panelGiftCode.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panelGiftCode.transform.GetChild(0).gameObject, panelGiftCode.transform.GetChild(0).position, Vector3.one, 0.3f));
            CloseFreeSiling();
        }

        /// <summary>
        /// Index 0 shows the entry tab and 1 the list tab, each with its active sprite; any other
        /// value hides both panels.
        /// </summary>
        public void BtnTabGiftCodeClick(int index)
        {
            panelGiftCodeInput.SetActive(index == 0);
            panelGiftCodeList.SetActive(index == 1);

            btnTabGiftCodeInput.GetComponentInChildren<Image>().sprite = index == 0 ? Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L-active") : Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L");
            btnTabGiftCodes.GetComponentInChildren<Image>().sprite = index == 1 ? Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R-active") : Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R");
        }

        public void Close_GiftCodeOnClick()
        {
            StartCoroutine(AutoHideGiftCodePanel());
        }

        /// <summary>
        /// Closes the gift-code panel only for a click outside its inner content, using the same
        /// corner check as HideFreeSiling.
        /// </summary>
        public void HideGiftCodePanel()
        {
            RectTransform rect = panelGiftCode.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();

            var mousePos = (Vector2)Input.mousePosition;

            var corners = new Vector3[4];

            rect.GetWorldCorners(corners);

            if (mousePos.x < corners[0].x || mousePos.x > corners[2].x
               || mousePos.y < corners[0].y || mousePos.y > corners[2].y)
            {
                StartCoroutine(AutoHideGiftCodePanel());
            }
        }

        public IEnumerator AutoHideGiftCodePanel()
        {

            panelGiftCode.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(panelGiftCode.transform.GetChild(0).gameObject, panelGiftCode.transform.GetChild(0).position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);
            panelGiftCode.SetActive(false);
        }

        /// <summary>
        /// Sends the typed code as is; the NHIEM_VU reply shows the result and clears the box on
        /// success.
        /// </summary>
        public void SendGiftCode()
        {
            Waiting.Start();
            ISFSObject param = SFSObject.NewInstance();
            param.PutUtfString("actionType", "giftcode");
            param.PutUtfString("itemCode", txtGiftCode.text);
            ConnectionManager.SendRequest("NHIEM_VU", param);
        }

        public void BtnChiaSeLinkClick()
        {
            Message.Show("Đã copy link chia sẻ", 2);
            // Copies the share link from GameUserData to the system clipboard.
            GUIUtility.systemCopyBuffer = GameUserData.GetFBShareLink();
        }

        /// <summary>
        /// Shows the selected border only on the slot whose index matches; -1 or any out-of-range
        /// index hides all of them.
        /// </summary>
        public void GameOnPointerEnter(int index)
        {
            for (var i = 0; i < gameObj.Count; i++)
            {
                GameObject objItem = gameObj[i];
                GameEntity gameEntitys = objItem.GetComponent<GameEntity>();
                gameEntitys.imgBorderSelected.gameObject.SetActive(index == i);
            }
        }

        public void BtnTroGiupClick()
        {
            CasinoDaiLy casinoDaiLy = GameObject.FindGameObjectWithTag("DaiLyDialog").GetComponent<CasinoDaiLy>();
            casinoDaiLy.isCanvasOverlay = true;
            casinoDaiLy.Show();
        }

        /// <summary>
        /// Asks for confirmation before asking the server to rebuild the TaiXiu mini room.
        /// </summary>
        public void RecreateMiniGame()
        {
            modalPanel.Show("Ban co muon tao lai mini game Casino_TaiXiu", "Thong Bao", false, "OK", "Cancel", RecreateOK, RecreateCancel);
        }

        public void RecreateOK()
        {
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("gameType", "Casino_TaiXiu");
            ConnectionManager.SendRequest("RECREATE_MINIROOM", pms);
            modalPanel.Hide();
        }

        public void RecreateCancel()
        {
            modalPanel.Hide();
        }

        //chat
        public void chatEnter()
        {
            // Empty input sends nothing. Text with only spaces is still sent and arrives trimmed
            // to empty.
            if(!string.IsNullOrEmpty(inputChat.text))
            {
                Commons.WriteLog("send text chat :"+ inputChat.text);
                ISFSObject param = SFSObject.NewInstance();
                param.PutUtfString("chatText", inputChat.text.Trim());
                SmartFox client = ConnectionManager.Connection;
                client.Send(new ExtensionRequest("ZONE_INIT_CHAT", param));
            }
        }

        /// <summary>
        /// Appends one chat line: messages of 17 characters or fewer use the short prefab, and
        /// longer ones the long-text prefab.
        /// </summary>
        private void BindChat(ISFSObject pars)
        {
            string chatText = pars.GetUtfString("chatText");
            string playerName = pars.GetUtfString("playerName");
            Commons.WriteLog("BindText :" + playerName + " - " + chatText);

            GameObject chatItem = chatText.Length <= 17 ? (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItem")) : (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItemLongText"));
            ChatEntity chatEntity = chatItem.GetComponent<ChatEntity>();
            chatEntity.playerName.text = playerName;
            chatEntity.chatText.text = chatText;
            chatItem.transform.SetParent(RectChatContent);
            chatItem.transform.localScale = new Vector3(1f, 1f, 0);
            Vector3 newPos = chatItem.transform.localPosition;
            // After reparenting, z is forced to 0 so the item lies in the content's plane.
            newPos.z = 0;
            chatItem.transform.localPosition = newPos;
            // An upward velocity makes the scroll view move on its own after a new line is added.
            scrollChat.velocity = new Vector2(0, 1000);
        }
    }
}
