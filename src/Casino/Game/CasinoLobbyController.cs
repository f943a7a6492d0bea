/*
 * Runs a game lobby screen on a SmartFoxServer connection. Awake takes the shared connection from
 * ConnectionManager, registers room, chat, invitation and extension handlers, and sends requests
 * for the room-type groups, a lobby-room join and the unread-email count. Replies arrive in
 * OnResponse, which branches on the "cmd" string. Picking a group unsubscribes the old room group
 * and subscribes the new one, and the subscribe event rebuilds roomList from the client
 * RoomManager. Room events then patch single rows, found by GameObject name. Joining a table,
 * going back to the game list, or accepting an invitation for another zone removes this
 * controller's listeners, hands the connection back to ConnectionManager, and loads another scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Casino.Utility;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Game
{
    #region Class CasinoLobbyController

    /// <summary>
    /// Lobby MonoBehaviour. Scene references are assigned in the Inspector, and lobby state
    /// (selected group, currency, sort order, pending invitation) is held in fields shared by the
    /// network handlers and the UI callbacks below.
    /// </summary>
    public class CasinoLobbyController : MonoBehaviour
    {
        /// <summary>
        /// Connection used for every request and event here. It starts as
        /// ConnectionManager.Connection, is replaced by a fresh SmartFox in JoinOtherZone, and is
        /// written back to ConnectionManager before any scene change so the next scene keeps the
        /// same socket.
        /// </summary>
        private SmartFox sfs;

        public Sprite[] spriteResource = new Sprite[] { };
        /// <summary>
        /// Stays -1 until Start copies ApplicationModel.gameTypeSelected into it.
        /// </summary>
        public int gameType = -1;
        public Text txtGameName;
        private ModalPanel modalPanel;
        private DisplayManager displayManager;
        public SettingDialog settingDialog;
        public Text txtPlayerName;
        public Text txtPlayerGold;
        public InputField inputChat;
        public Image avatarPlayer;
        public GameObject gameRoomEntity;
        public GameObject gameGroupEntity;
        public GameObject chatEntity;
        /// <summary>
        /// Holds every group sent by GET_ROOM_TYPE_DATA, of both currencies. BindGroupData filters
        /// it by currency when drawing tabs, and RefreshClick treats an empty list as "groups not
        /// loaded yet".
        /// </summary>
        public List<GameGroupItem> groupList;
        /// <summary>
        /// Rows for the group in groupIDSelected, filled by AddRoom in the order LoadRoomByGroupId
        /// sorted the RoomManager rooms, and drawn in that order by BindRoomData.
        /// </summary>
        public List<GameRoomItem> roomList;
        public List<ChatItem> chatItemList;
        public Transform roomListPanel;
        public Transform groupListPanel;
        public Transform chatListPanel;
        public Slider sliderChat;
        public Slider sliderTableList;
        public ScrollRect scrollTableList;
        public ScrollRect scrollChat;

        /// <summary>
        /// Id of the room group currently shown and subscribed. It is overwritten from the user
        /// variable UserSubscribeGroupId whenever that exists, and room add, remove, join and
        /// variable events are ignored unless Room.GroupId equals it.
        /// </summary>
        public string groupIDSelected = "1";
        /// <summary>
        /// Room id returned with a "passwordrequire" failure. SendPasswordJoinRoom reuses it, so it
        /// must be set before the password panel is submitted.
        /// </summary>
        public int roomIDSelected = 0;

        public GameObject panelTableName;
        public GameObject panelTableCash;
        public GameObject panelTablePlayer;
        public GameObject panelTablePassword;
        public GameObject panelExt;
        public GameObject createTablePanel;
        public GameObject createTableBackgroundPanel;
        public GameObject passwordHintPanel;
        public GameObject searchRoomPanel;

        public Text txtCreateTableMoneyVal;
        public Text txtCreateTablePersonVal;

        public InputField inputTableName;
        public InputField inputPassword;
        public InputField inputPasswordConfirm;
        public Slider sliderCreateTableMoney;
        public Slider sliderCreateTablePerson;

        /// <summary>
        /// Stake options from the create-table prepare reply. The money slider value is used
        /// directly as an index into this list, so the slider range is set to 0 .. Count-1.
        /// </summary>
        public List<double> lstMoneyCash;
        public List<String> lstTableName;

        public Toggle tl11;
        public Toggle tl12;
        public Toggle tl13;
        public Text tl11Text;
        public Text tl12Text;
        public Text tl13Text;

        public GameObject panelCreateTBToggleExt;
        public Toggle tl3;
        public Toggle tl4;
        public Text tl3Text;
        public Text tl4Text;
        public Text lblPanelExt1;
        public Text lblPanelExt2;
        /// <summary>
        /// Label texts for the create-table option toggles, index-matched with
        /// arrCreateTableExtKey, which is sent back with the toggle states.
        /// </summary>
        public String[] arrCreateTableExtName;
        public String[] arrCreateTableExtKey;
        public InputField ifSearch;

        /// <summary>
        /// "gold" selects groups whose currency is "Gold"; any other value selects "Chip" groups.
        /// It is also sent with every join, create and leaderboard request.
        /// </summary>
        public string currencyCode = "gold";

        /// <summary>
        /// Set by BackGameList. When the reconnect to InitZone finishes and GET_USER_INFO succeeds,
        /// this makes the handler load the casino game-list scene instead of joining the lobby
        /// room.
        /// </summary>
        public bool isBackCasinoGame = false;
        public string loadOtherScreen = String.Empty;
        /// <summary>
        /// TryReconnect keeps counting down only while this is false. Awake and the
        /// GET_ROOM_TYPE_DATA reply set it to true.
        /// </summary>
        public bool isLoadRoomTypeSuccess = false;
        /// <summary>
        /// Stops the GET_USER_INFO branch from sending a second lobby-room join after one has
        /// already been made from there.
        /// </summary>
        public bool isJoinedLobbyRoom = false;

        /// <summary>
        /// Index in groupList of the first "Gold" group and of the first "Chip" group, or -1 when
        /// none exists. ChangeCurrencyCode falls back to these when the selected group is not of
        /// the chosen currency.
        /// </summary>
        private int firstGroupIndexKrao = -1;
        private int firstGroupIndexSiling = -1;

        public GameObject leaderboardDialog;
        public Transform leaderboardItemPanel;
        public GameObject leaderboardItem;
        public List<LeaderboardGameItem> lstLeaderboardItem;
        public Button btnLeaderboardTypeDay;
        public Button btnLeaderboardTypeWeek;
        public Button btnLeaderboardTypeMonth;
        public Button btnLeaderboardTypeSyrevia;

        /// <summary>
        /// Seconds left before TryReconnect retries GET_USER_INFO. Start sets it to 20 and each
        /// frame subtracts Time.deltaTime.
        /// </summary>
        private float _timeReconnectCountDown = 0;

        /// <summary>
        /// Number of GET_USER_INFO retries TryReconnect has made. Once it reaches 1, the next pass
        /// of the loop shows the connection error instead of retrying.
        /// </summary>
        public int reconectTime = 0;
        public bool isGetUserInfoSuccess = false;
        public Coroutine reconnectCoroutine;

        public GameObject PanelHolderUserInfo;
        public Image imgAvatarInfo;
        public GameObject StarHolderUserInfo;
        public Text txtVipNameUserInfo;
        public Text txtUserIDUserInfo;
        public Text txtDisplayNameUserInfo;
        public Text txtLevelUserInfo;
        public Text txtSexUserInfo;
        public Text txtUserCashUserInfo;
        public Text txtWinRateUserInfo;
        public Text txtTotalPlayUserInfo;
        public Text txtUserCashKrao;
        public Text txtUserCashSiling;
        public Button btnBack;
        public Button btnKrao;
        public Button btnSiling;

        /// <summary>
        /// Sort direction for table stakes: true puts higher cash first. SortRoomCashDes changes it
        /// and refreshes.
        /// </summary>
        public bool isSortDesc = true;
        public Button btnSortDesc;
        public Button btnSortAsc;
        public Button btnSearchRoom;
        public Button btnCreateRoom;

        /// <summary>
        /// Allows a single automatic refresh when the subscribed group has no rooms. It is set and
        /// never cleared here, so later empty results draw an empty list instead.
        /// </summary>
        public bool isReloadRoom = false;

        public Button btnEmail;
        public Image imgEmailUnread;
        public Text txtEmailUnread;
        private CasinoHopThu king7HopThu;

        public GoogleAnalyticsV4 googleAnalytics;

        /// <summary>
        /// Pending-invitation state, filled by OnInvitation or FRIEND_REQUEST_INVITE_GAME. A
        /// non-empty invitationZone means an invitation is waiting to be joined after login.
        /// InvitationJoinRoom and InvitationCancel clear the zone, name, room and password, but not
        /// host, port or server id, which the next invitation overwrites.
        /// </summary>
        string invitationGameName = string.Empty;
        string invitationZone = string.Empty;
        int invitationRoomID = -1;
        string invitationRoomPassword = string.Empty;
        string invitationGameServerId = string.Empty;
        string invitationHost = string.Empty;
        int invitationPort = Config.SFS_DEFAULT_TCP_PORT;
        /// <summary>
        /// Last unread count received. It is handed to the inbox dialog when it opens; zero means
        /// none.
        /// </summary>
        public int countEmailUnread = 0;

        //---------------------------------------
        //     Function Unity Build-in
        //---------------------------------------

        private void Awake()
        {
            // Without an initialized connection the scene goes back to login and none of the setup
            // below runs. This leaves sfs null, which is why Start and FixedUpdate check it.
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
                // These listeners are on the shared connection and stay until
                // RemoveAllEventListeners is called before a scene change or reconnect.
                sfs.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdd);
                sfs.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemove);
                sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
                sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
                sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
                sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
                sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
                sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);
                sfs.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, OnRoomGroupSubscribe);
            }
            else
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }

            // Marks the room types as loaded straight away, so when Start launches TryReconnect
            // its loop condition is already met.
            isLoadRoomTypeSuccess = true;

            isBackCasinoGame = false;

            // Read before BindData so the first group list is filtered by the saved currency.
            currencyCode = GameUserData.GetSelectedCurrency();

            modalPanel = ModalPanel.Instance();
            modalPanel.Opacity = 0.9f;
            // Shared modal instance, configured once here and reused for every error and prompt in
            // this controller.
            modalPanel.Style = ModelStyle.DEFAULT;

            displayManager = DisplayManager.Instance();
            settingDialog = SettingDialog.Instance();

            txtGameName.text = GameUserData.GetEnterGame().ToUpper();
            isSortDesc = true;

            // Sends three requests (groups, lobby join, email count). Their replies are handled in
            // OnResponse, so nothing is drawn until they come back.
            BindData();

            btnEmail.gameObject.SetActive(GameUserData.IsAppInfo());

            // The inbox component must already be in the scene. Its updateEmailCount event is
            // hooked so that the inbox can trigger a new unread-count request.
            king7HopThu = (CasinoHopThu)FindObjectOfType(typeof(CasinoHopThu));

            king7HopThu.updateEmailCount += CheckEmailUnread;

            // Screen name is the current zone with "_Waiting" appended.
            googleAnalytics.LogScreen(String.Format("{0}_Waiting", sfs.CurrentZone));


        }



        private void Start()
        {
            gameType = ApplicationModel.gameTypeSelected;
            // Number pad keyboard, because SearchRoom accepts only an integer table number.
            ifSearch.keyboardType = TouchScreenKeyboardType.NumberPad;

            _timeReconnectCountDown = 20 ;
            // Coroutine handle kept so TryReconnect can stop itself.
            reconnectCoroutine = StartCoroutine(TryReconnect());

            if (sfs != null)
            {
                // Balances come from the user variables UserCash and UserCash_S and are shown in
                // the two currency labels.
                txtUserCashKrao.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
                txtUserCashSiling.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
            }

        }

        private void FixedUpdate()
        {
            if (sfs != null)
            {
                // Dispatches the queued SmartFox events on Unity's main thread. After
                // JoinOtherZone swaps sfs, the new connection is pumped here too.
                sfs.ProcessEvents();
            }
        }

        //---------------------------------------
        // Network Message
        //---------------------------------------

        private void OnResponse(BaseEvent evt)
        {
            // Single handler for every extension reply. "cmd" names the request and "params"
            // carries its result; most branches test the "status" flag and show "message" on
            // failure.
            string cmd = evt.Params["cmd"] as string;
            ISFSObject pms = evt.Params["params"] as SFSObject;
            if (cmd == GameConfig.SFS_CMD_GET_ROOM_TYPE_DATA)
            {
                isLoadRoomTypeSuccess = true;
                // On success the group tabs are rebuilt. The server-held subscribed group is read
                // first so the old selection is restored.
                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
                    {
                        groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
                    }

                    AddGroupData(pms);
                }
                else
                {
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == GameConfig.SFS_CMD_CREATE_TABLE_PREPARE)
            {
                if (pms.GetBool("status"))
                {
                    // Fills and opens the create-table dialog with the server's stake list and
                    // limits.
                    BindCreateRoom(pms);
                }
                else
                {
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == GameConfig.SFS_CMD_CREATE_TABLE)
            {
                if (pms.GetBool("status"))
                {
                    // A created table is joined right away with the returned password. The
                    // USER_JOIN_ROOM reply then takes the normal table path and leaves the lobby
                    // through LoadRoom.
                    int roomId = pms.GetInt("roomID");
                    String password = pms.GetUtfString("password");

                    ISFSObject xms = SFSObject.NewInstance();
                    xms.PutUtfString("zonename", sfs.CurrentZone);
                    xms.PutInt("roomid", roomId);
                    xms.PutUtfString("password", password);
                    xms.PutUtfString("userID", GameUserData.GetUserID());
                    xms.PutUtfString("currencyCode", currencyCode);
                    ConnectionManager.SendRequest("USER_JOIN_ROOM", xms);
                }
                else
                {
                    Waiting.Stop();
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == "GET_USER_INFO")
            {
                // Reply to GetUserInfo, which is sent after a login in JoinOtherZone's flow and by
                // TryReconnect. It ends the spinner and refreshes both balances from the reply,
                // not from user variables.
                Waiting.Stop();
                isGetUserInfoSuccess = true;
                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf != null)
                    {
                        if (sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
                        {
                            groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
                        }

                        txtUserCashKrao.text = Commons.GetFriendlyNumber(pms.GetDouble("userCash"));
                        txtUserCashSiling.text = Commons.GetFriendlyNumber(pms.GetDouble("userCash_S"));

                        // Priority after login: a pending invitation is joined first; otherwise a
                        // back-to-game-list reconnect loads that scene; otherwise the lobby room
                        // is joined once.
                        if (invitationZone != string.Empty)
                        {
                            InvitationJoinRoom();
                        }
                        else if (isBackCasinoGame)
                        {
                            // Listeners are stripped before the connection is handed over, so this
                            // controller stops receiving events once the next scene uses it.
                            sfs.RemoveAllEventListeners();
                            ConnectionManager.Connection = sfs;

                            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
                        }
                        else if (!isJoinedLobbyRoom)
                        {
                            JoinLobbyRoom();
                            isJoinedLobbyRoom = true;
                        }
                    }
                }
                else
                {
                    // On failure the back button is disabled, so no further zone switch can be
                    // started from this screen.
                    btnBack.interactable = false;
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == "USER_JOIN_ROOM")
            {
                if (pms.GetBool("status"))
                {
                    // USER_JOIN_ROOM serves lobby joins (islobby), direct table joins and random
                    // play. A lobby join only checks for a force-leave notice; a table join leaves
                    // for the table scene through LoadRoom.
                    if (pms.GetBool("islobby"))
                    {
                        Waiting.Stop();
                        JoinRoomLobbySuccess(pms);
                    }
                    else if (pms.ContainsKey("isplayrandom") && pms.GetBool("isplayrandom") == true)
                    {
                        LoadRoom();
                    }
                    else
                    {
                        LoadRoom();
                    }
                }
                else
                {
                    Waiting.Stop();
                    // Failure cases, in order of checking: a password-protected room remembers its
                    // id and opens the password panel; a random-play failure shows the message
                    // with a single close button; statusCode 1 offers close or the top-up dialog;
                    // anything else shows the message and may reload the room list.
                    if (pms.ContainsKey("passwordrequire"))
                    {
                        if (pms.GetBool("passwordrequire"))
                        {
                            roomIDSelected = pms.GetInt("roomID");
                            ShowPasswordHintPanel();
                        }
                        else
                        {
                            string errorCode = pms.GetUtfString("message");
                            modalPanel.Show(errorCode);
                        }
                    }
                    else if (pms.ContainsKey("isplayrandom"))
                    {
                        string errorCode = pms.GetUtfString("message");
                        modalPanel.Show(errorCode, "Thông báo", false, "Đóng", null);
                    }
                    else
                    {
                        string errorCode = pms.GetUtfString("message");
                        if (pms.GetInt("statusCode") == 1)
                        {
                            modalPanel.Show(errorCode, "Thông báo", false,
                                "Đóng", "Nạp tiền", ForceLeaveModalClose, ForceLeaveModalNapTien);
                        }
                        else
                        {
                            modalPanel.Show(errorCode);
                            // The server can ask for a reload with isReloadRoom, and RefreshClick
                            // then resubscribes the current group to fetch the latest tables.
                            if (pms.ContainsKey("isReloadRoom") && pms.GetBool("isReloadRoom") == true)
                            {
                                RefreshClick();
                            }
                        }


                    }
                }
            }
            else if (cmd == GameConfig.SFS_CMD_USER_JOIN_ROOM_LOBBY)
            {
                if (pms.GetBool("status"))
                {
                    // Same force-leave handling as the lobby branch of USER_JOIN_ROOM.
                    JoinRoomLobbySuccess(pms);
                }
                else
                {
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == GameConfig.SFS_CMD_GET_LEADER_BOARD)
            {
                if (pms.GetBool("status"))
                {
                    BindLeaderBoard(pms);
                }
                else
                {
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == "PLAYER_CHANGE_CASH")
            {
                if (pms.GetBool("status"))
                {
                    if (sfs.MySelf != null)
                    {
                        // The server's notice text is shown, and the balances are re-read from the
                        // user variables, not from this reply.
                        string userMessageAffect = pms.GetUtfString("userMessageAffect");
                        modalPanel.Show(userMessageAffect);
                        txtUserCashKrao.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
                        txtUserCashSiling.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
                    }

                }
                else
                {
                    string errorCode = pms.GetUtfString("message");
                    modalPanel.Show(errorCode);
                }
            }
            else if (cmd == "PLAYER_CHANGE_STATE")
            {
                if (pms.GetBool("status"))
                {
                    string id = pms.GetUtfString("userId");
                    int state = pms.GetInt("state");
                    // Friend presence and relationship changes are passed to UserFriends by user
                    // id. Nothing on this screen redraws from them.
                    UserFriends.UpdateFriendState(id, state);
                }
            }
            else if (cmd == "FRIEND_REQUEST_NOTIFY")
            {
                if (pms.GetBool("status"))
                {
                    string id = pms.GetUtfString("userId");
                    string username = pms.GetUtfString("username");
                    string displayName = pms.GetUtfString("displayName");
                    float star = pms.GetFloat("star");
                    string avatar = pms.GetUtfString("avatar");
                    int state = pms.GetInt("state");

                    UserFriends.AddFriendRequest(id, username, displayName, star, avatar, state);
                }
            }
            else if (cmd == "USER_RELATIONSHIP_UPDATE")
            {
                if (pms.GetBool("status"))
                {
                    string id = pms.GetUtfString("userId");
                    int action = pms.GetInt("action");

                    UserFriends.ChangeUserRelation(id, action);
                }
            }
            else if (cmd == "FRIEND_REQUEST_INVITE_GAME")
            {
                if (pms.GetBool("status"))
                {
                    // Server-relayed game invitation. It carries the same fields as OnInvitation
                    // and falls back to the default host and port when the keys are missing. A
                    // missing game_server_id also falls back to SFS_DEFAULT_HOST.
                    Waiting.Stop();
                    // With invites blocked, the reply is dropped, but the spinner has already been
                    // stopped.
                    if (!GameUserData.IsBlockInvite())
                    {
                        string msg = pms.GetUtfString("msg");

                        invitationZone = pms.GetUtfString("zone_name");
                        invitationGameName = pms.GetUtfString("gameName");
                        invitationGameServerId = pms.ContainsKey("game_server_id") ? pms.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                        invitationHost = pms.ContainsKey("host") ? pms.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                        invitationPort = pms.ContainsKey("port") ? pms.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;

                        invitationRoomID = pms.GetInt("roomID");
                        invitationRoomPassword = pms.GetUtfString("password");

                        modalPanel.Show(msg, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
                    }
                }
            }
            else if (cmd == "USER_SUBSCRIBE_GROUP_ID")
            {
                if (pms.GetBool("status"))
                {
                    // Confirms the subscription sent by SubscribeGroupId by re-reading the user
                    // variable into groupIDSelected.
                    if (sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
                    {
                        groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
                    }
                }
            }
            else if (cmd == "GET_COUNT_EMAIL_UNREAD")
            {
                if (pms.GetBool("status"))
                {
                    // This local hides the field of the same name, so the field is written through
                    // this.countEmailUnread. A count of zero or less hides the badge and stores 0.
                    int countEmailUnread = pms.GetInt("countEmailUnread");
                    if (countEmailUnread > 0)
                    {
                        imgEmailUnread.gameObject.SetActive(true);
                        txtEmailUnread.text = countEmailUnread.ToString();

                        this.countEmailUnread = countEmailUnread;
                    }
                    else
                    {
                        imgEmailUnread.gameObject.SetActive(false);
                        this.countEmailUnread = 0;
                    }
                }
            }
            else if (cmd == "CASINO_MESSAGE")
            {
                if (pms.GetBool("status"))
                {
                    string title = pms.GetUtfString("title");
                    string msg = pms.GetUtfString("message");
                    // Server broadcast shown with its own title and a single close button.
                    modalPanel.Show(msg, title, false, "Đóng", null);
                }
            }

            // Runs at the end of OnResponse whatever the command, so a spinner started by a
            // request is cleared by the next reply of any kind.
            Waiting.Stop();
        }

        private void BindAssetBundle()
        {
			// Both downloads start as separate coroutines and run at the same time.
			StartCoroutine (AssetBundleManager.DownloadAssetBundle (AssetBundleType.BUNDLE_AVATAR));

			StartCoroutine (AssetBundleManager.DownloadAssetBundle (AssetBundleType.BUNDLE_EMOTICON));
        }

        private void OnDisable()
        {
        }

        public void UserInfo_OnClick()
        {
            PanelHolderUserInfo.SetActive(true);
            // The panel's first child is the animated content. It is scaled from zero to one over
            // 0.3 s to pop in.
            var current = PanelHolderUserInfo.transform.GetChild(0).gameObject;

            current.transform.localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(current, current.transform.position, Vector3.one, 0.3f, true, false));
        }

        public void UserInfo_Close()
        {
            StartCoroutine(Hide());
        }

        public IEnumerator Hide()
        {
            // Reverse of UserInfo_OnClick: shrinks the content to zero over 0.3 s.
            GameObject _panelContent = PanelHolderUserInfo.transform.GetChild(0).gameObject;

            _panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f, true, false));

            // Waits 0.4 s, longer than the 0.3 s shrink, so the panel is turned off only after the
            // animation ends.
            yield return new WaitForSeconds(.4f);
            PanelHolderUserInfo.SetActive(false);
        }


        //---------------------------------------
        // Bind Data Function
        //---------------------------------------

        public void ChangeCurrencyCode(string newCurrencyCode)
        {
            // Saves the choice, swaps the two currency button sprites, and picks the group to
            // load. The start value is the first group of that currency, and it is replaced when
            // groupIDSelected belongs to that currency. Example: Gold groups "1","2", Chip groups
            // "3","4", selected "3", switching to gold: "3" is not a Gold group, so the index
            // stays at firstGroupIndexKrao (0) and group "1" is loaded.
            Commons.WriteLog("ChangeCurrencyCode " + newCurrencyCode);
            currencyCode = newCurrencyCode;
            GameUserData.SetSelectedCurrency(currencyCode);
            btnKrao.image.sprite = currencyCode == "gold" ? Resources.Load<Sprite>("Sprites/Lobby/banchoi-krao-active") : Resources.Load<Sprite>("Sprites/Lobby/banchoi-krao");
            btnSiling.image.sprite = currencyCode == "gold" ? Resources.Load<Sprite>("Sprites/Lobby/banchoi-siling") : Resources.Load<Sprite>("Sprites/Lobby/banchoi-siling-active");

            string typeToFind = currencyCode == "gold" ? "Gold" : "Chip";
            int groupIndexSelected = currencyCode == "gold" ? firstGroupIndexKrao : firstGroupIndexSiling;
            bool isFoundGroupIdSelected = false;
            for (int i = 0; i < groupList.Count; i++)
            {
                if (groupList[i].currency == typeToFind)
                {
                    if (groupIDSelected == groupList[i].groupID)
                    {
                        isFoundGroupIdSelected = true;
                        groupIndexSelected = i;
                    }
                }
            }
            // Tabs are drawn here with the old selection. LoadRoomData redraws them when the
            // chosen id differs.
            BindGroupData();
            Commons.WriteLog("groupIndexSelected " + groupIndexSelected);
            // -1 means no group of this currency exists, so no subscription is made and the room
            // list stays as it was.
            if (groupIndexSelected >= 0)
                LoadRoomData(groupList[groupIndexSelected].groupName, groupList[groupIndexSelected].groupID);
        }

        private void BindData()
        {
            // Order of requests: groups, then lobby-room join, then unread count. RefreshClick
            // also uses this to start over when no groups have loaded.
            LoadGroupData();
            JoinLobbyRoom();
            CheckEmailUnread();
        }

        private void LoadGroupData()
        {
            // Asks for the room-type groups of the current zone. The reply is handled in the
            // GET_ROOM_TYPE_DATA branch.
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_GET_ROOM_TYPE_DATA, pms);
        }

        private void AddGroupData(ISFSObject pms)
        {
            // Rebuilds groupList from scratch and resets the first-index markers so a later reply
            // replaces earlier data.
            groupList.Clear();
            firstGroupIndexKrao = -1;
            firstGroupIndexSiling = -1;
            // The three arrays are index-matched: entry i of each describes one group, so currency
            // and name must be at least as long as groupId.
            String[] groupId = pms.GetUtfStringArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_TYPE_ID);
            String[] groupName = pms.GetUtfStringArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_TYPE_NAME);
            String[] currency = pms.GetUtfStringArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_TYPE_CURRENCY);
            for (int i = 0; i < groupId.Length; i++)
            {
                if (firstGroupIndexKrao < 0 && currency[i] == "Gold")
                {
                    firstGroupIndexKrao = i;
                }
                if (firstGroupIndexSiling < 0 && currency[i] == "Chip")
                {
                    firstGroupIndexSiling = i;
                }

                // gItem is declared inside the loop, so each click listener captures its own item
                // and loads its own group.
                GameGroupItem gItem = new GameGroupItem();
                gItem.groupName = groupName[i];
                Commons.WriteLog("gItem.groupName " + gItem.groupName);
                gItem.groupID = groupId[i];
                gItem.currency = currency[i];
                gItem.enterRoom = new Button.ButtonClickedEvent();
                gItem.enterRoom.AddListener(() =>
                {
                    LoadRoomData(gItem.groupName, gItem.groupID);
                });
                groupList.Add(gItem);
            }
            // Restores the server-held selection before ChangeCurrencyCode decides which group to
            // load.
            if (sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
            {
                groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
            }
            // Called with the current code to draw the tabs, then subscribe and load rooms for the
            // chosen group.
            ChangeCurrencyCode(currencyCode);
        }

        private void BindGroupData()
        {
            // Old tabs are destroyed before new ones are created. Unity removes destroyed objects
            // at the end of the frame.
            foreach (Transform child in groupListPanel.transform)
            {
                Destroy(child.gameObject);
            }
            int countIndex = 0;
            List<GameGroupItem> groupListFiltered = new List<GameGroupItem>();
            string typeToFind = currencyCode == "gold" ? "Gold" : "Chip";

            foreach (GameGroupItem entry in groupList)
            {
                if (entry.currency == typeToFind)
                    groupListFiltered.Add(entry);
            }
            foreach (GameGroupItem entry in groupListFiltered)
            {
                GameObject entityObj = Instantiate(gameGroupEntity) as GameObject;
                GroupEntity entity = entityObj.GetComponent<GroupEntity>();
                entity.groupID = entry.groupID;
                entity.groupName.text = entry.groupName.ToUpper();
                entity.button = entityObj.GetComponent<Button>();
                entity.button.onClick = entry.enterRoom;

                // Tab sprite by position: first is L, last is R, others C, each with an -active
                // variant when the tab is selected. Example: three tabs give L, C, R; a single tab
                // gets L because the first check wins.
                var buttonImage = groupIDSelected == entry.groupID ? "Sprites/Game/ppu-tab3-C-active" : "Sprites/Game/ppu-tab3-C";

                if (countIndex == 0)
                {
                    buttonImage = groupIDSelected == entry.groupID ? "Sprites/Game/ppu-tab3-L-active" : "Sprites/Game/ppu-tab3-L";
                }
                else if (countIndex + 1 == groupListFiltered.Count)
                {
                    buttonImage = groupIDSelected == entry.groupID ? "Sprites/Game/ppu-tab3-R-active" : "Sprites/Game/ppu-tab3-R";
                }

                entity.button.image.sprite = Resources.Load<Sprite>(buttonImage);
                entityObj.transform.SetParent(groupListPanel);
                // Scale is fixed after reparenting, with z set to 0, to match the other rows added
                // here.
                entityObj.transform.localScale = new Vector3(1, 1, 0);
                countIndex++;
            }
        }

        private void BindRoomData()
        {
            // Clears every row and redraws roomList in its current order inside a spinner.
            Waiting.Start();
            foreach (Transform child in roomListPanel.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (GameRoomItem entry in roomList)
            {
                InsertRoomInScreen(entry, false);
            }
            Waiting.Stop();
        }

        public void LoadRoomData(string groupName, string groupId)
        {
            // The previous group is unsubscribed even when the same id is chosen again.
            // Re-subscribing then makes the room group subscribe event fire and the list reload.
            sfs.Send(new UnsubscribeRoomGroupRequest(groupIDSelected));
            if (groupId != groupIDSelected)
            {
                groupIDSelected = groupId;
                // Tabs are redrawn only when the selection actually changes.
                BindGroupData();
            }
            // Stores the choice on the server through USER_SUBSCRIBE_GROUP_ID, then subscribes.
            // The subscribe event leads to OnRoomGroupSubscribe.
            SubscribeGroupId(groupId);
            sfs.Send(new SubscribeRoomGroupRequest(groupId));
        }

        //---------------------------------------
        // Function Room List
        //---------------------------------------

        private void OnRoomGroupSubscribe(BaseEvent evt)
        {
            List<Room> lstRoom = (List<Room>)evt.Params["newRooms"];
            // The list is read from RoomManager for groupIDSelected, not taken from the event.
            LoadRoomByGroupId(groupIDSelected);
        }

        public void SubscribeGroupId(string groupId)
        {
            // The spinner started here is stopped by OnResponse when the USER_SUBSCRIBE_GROUP_ID
            // reply arrives.
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("userSubscribeGroupId", groupId);
            ConnectionManager.SendRequest("USER_SUBSCRIBE_GROUP_ID", pms);
        }

        public void LoadRoomByGroupId(String groupId)
        {
            roomList.Clear();

            List<Room> lstRoom = sfs.RoomManager.GetRoomListFromGroup(groupId);
            // An empty group triggers a single RefreshClick, which unsubscribes and resubscribes.
            // After that, an empty result is drawn as an empty list.
            if (lstRoom.Count == 0 && !isReloadRoom)
            {
                isReloadRoom = true;
                RefreshClick();
                return;
            }

            roomList.Sort(delegate (GameRoomItem p1, GameRoomItem p2)
            {
                if (isSortDesc)
                    return p2.roomBetMoneyVal.CompareTo(p1.roomBetMoneyVal);
                else
                    return p1.roomBetMoneyVal.CompareTo(p2.roomBetMoneyVal);
            });

            // Ordering rule: full tables (user count equal to MaxUsers) go after tables with free
            // seats. Within each side, tables are ordered by cash in the isSortDesc direction, and
            // non-full tables with equal cash put more players first. Example, descending: A 100/1
            // of 4, B 100/3 of 4, C 500/4 of 4 gives B, A, C.
            lstRoom.Sort(delegate (Room r1, Room r2)
            {
                // totalUser and cash are read from every room without a ContainsVariable check, so
                // rooms in the group are expected to carry both variables.
                int r1RoomUserCount = r1.GetVariable("totalUser").GetIntValue();
                int r1RoomMaxUser = r1.MaxUsers;
                double r1Cash = r1.GetVariable("cash").GetDoubleValue();

                int r2RoomUserCount = r2.GetVariable("totalUser").GetIntValue();
                int r2RoomMaxUser = r2.MaxUsers;
                double r2Cash = r2.GetVariable("cash").GetDoubleValue();
                if (r1RoomUserCount == r1RoomMaxUser && r2RoomUserCount < r2.MaxUsers)
                    return 1;
                if (r1RoomUserCount < r1RoomMaxUser && r2RoomUserCount == r2.MaxUsers)
                    return -1;
                if (r1RoomUserCount == r1RoomMaxUser && r2RoomUserCount == r2.MaxUsers)
                {
                    if (isSortDesc)
                        return r2Cash.CompareTo(r1Cash);
                    else
                        return r1Cash.CompareTo(r2Cash);
                }

                if (r1Cash == r2Cash)
                    return r2RoomUserCount.CompareTo(r1RoomUserCount);
                else
                {
                    if (isSortDesc)
                        return r2Cash.CompareTo(r1Cash);
                    else
                        return r1Cash.CompareTo(r2Cash);
                }
            });
            int countIndex = 0;
            foreach (Room item in lstRoom)
            {
                // Rows are appended in sorted order, which BindRoomData keeps on screen.
                AddRoom(item);
                countIndex = countIndex + 1;
            }

            BindRoomData();
            Waiting.Stop();

        }

        public void RemoveRoom(int roomId)
        {
            // Finds the item by id, removes it, and destroys the row whose name is the id.
            foreach (GameRoomItem entry in roomList)
            {
                if (roomId == entry.roomID)
                {
                    roomList.Remove(entry);
                    foreach (Transform child in roomListPanel.transform)
                    {
                        if (child.transform.name == roomId.ToString())
                        {
                            Destroy(child.gameObject);
                            break;
                        }
                    }
                    // Returning straight after Remove stops the foreach before it would step over
                    // the changed list.
                    return;
                }
            }
        }

        public GameRoomItem CreateRoomItem(Room item)
        {
            GameRoomItem rItem = new GameRoomItem();
            rItem.roomID = item.Id;
            // The displayed table number is the SmartFox room id.
            rItem.roomNo = item.Id.ToString();
            if ((item.ContainsVariable("roomname")))
                rItem.roomName = item.GetVariable("roomname").GetStringValue();
            else
                rItem.roomName = "Unknow table";
            rItem.isPasswordProtected = item.IsPasswordProtected;
            rItem.maxUser = item.MaxUsers;
            // The player count comes from Room.UserCount in Casino_XocDia and from the totalUser
            // room variable in other zones.
            rItem.roomUserCount = sfs.CurrentZone == "Casino_XocDia" ? item.UserCount : item.GetVariable("totalUser").GetIntValue();
            if (sfs.CurrentZone == "Casino_CoTuong" || sfs.CurrentZone == "Casino_CoUp")
            {
                // In the two chess zones the count is capped at 2, so the two-seat table image
                // shows at most two taken seats. Example: totalUser 5 shows as 2.
                if (rItem.roomUserCount > 2)
                {
                    rItem.roomUserCount = 2;
                }
            }
            if ((item.ContainsVariable("cash")))
            {
                rItem.roomBetMoneyVal = item.GetVariable("cash").GetDoubleValue();
                rItem.roomBetMoneyString = string.Format("{0} $", Commons.GetFriendlyNumber(rItem.roomBetMoneyVal));
            }
            else
            {
                rItem.roomBetMoneyString = "-";
                rItem.roomBetMoneyVal = 0;
            }
            rItem.playGame = new Button.ButtonClickedEvent();
            // rItem is local to this call, so each table's click joins its own room id.
            rItem.playGame.AddListener(() =>
            {
                PlayGame(rItem.roomID);
            });
            return rItem;
        }

        public GameRoomItem AddRoom(Room item)
        {
            // Adds to roomList only; callers draw the row themselves.
            GameRoomItem rItem = CreateRoomItem(item);
            roomList.Add(rItem);
            return rItem;
        }

        public GameObject CreateRoomObject(GameRoomItem item)
        {
            GameObject entityObj = Instantiate(gameRoomEntity) as GameObject;
            RoomEntity entity = entityObj.GetComponent<RoomEntity>();
            entity.roomID = item.roomID;
            entity.roomNo.text = item.roomNo;
            entity.imgLock.gameObject.SetActive(item.isPasswordProtected);
            entity.roomUserCount = item.roomUserCount;
            entity.roomBetMoneyString.text = item.roomBetMoneyString;
            entity.roomBetMoneyVal = item.roomBetMoneyVal;
            entity.button = entityObj.GetComponent<Button>();
            entity.button.onClick = item.playGame;

            // Seat images start as imgTable2's children and are replaced by the layout matching
            // maxUser 3 to 9. For any other maxUser, the sprites below are written into imgTable2,
            // which is shown only for maxUser 2 or the chess zones.
            var images = entity.imgTable2.GetComponentsInChildren<Image>();
            if (item.maxUser == 2)
            {
                images = entity.imgTable2.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 3)
            {
                images = entity.imgTable3.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 4)
            {
                images = entity.imgTable4.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 5)
            {
                images = entity.imgTable5.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 6)
            {
                images = entity.imgTable6.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 7)
            {
                images = entity.imgTable7.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 8)
            {
                images = entity.imgTable8.GetComponentsInChildren<Image>();
            }
            else if (item.maxUser == 9)
            {
                images = entity.imgTable9.GetComponentsInChildren<Image>();
            }

            // Chess zones always use the two-seat layout, whatever MaxUsers says.
            entity.imgTable2.gameObject.SetActive(item.maxUser == 2 || sfs.CurrentZone == "Casino_CoTuong" || sfs.CurrentZone == "Casino_CoUp");
            entity.imgTable3.gameObject.SetActive(item.maxUser == 3);
            entity.imgTable4.gameObject.SetActive(item.maxUser == 4);
            entity.imgTable5.gameObject.SetActive(item.maxUser == 5);
            entity.imgTable6.gameObject.SetActive(item.maxUser == 6);
            entity.imgTable7.gameObject.SetActive(item.maxUser == 7);
            entity.imgTable8.gameObject.SetActive(item.maxUser == 8);
            entity.imgTable9.gameObject.SetActive(item.maxUser == 9);


            // Image 0 is skipped, and seats are images 1 onward. A seat shows empty when
            // roomUserCount is below its index, otherwise taken, and all seats show full when the
            // table is full. Example: maxUser 4 with 2 players gives taken, taken, empty, empty
            // for images 1 to 4.
            for (int i = 1; i < images.Length; i++)
            {
                var imageName = item.roomUserCount < i ? "banchoi-emptyslot" : "banchoi-avlable";
                if (item.roomUserCount == item.maxUser)
                {
                    imageName = "banchoi-full";
                }
                images[i].sprite = Resources.Load<Sprite>("Sprites/Lobby/" + imageName);
            }
            // The row is named by room id, which is how RemoveRoom and UpdateRoomInSceen find it
            // later.
            entityObj.transform.name = item.roomID.ToString();
            if (sfs.CurrentZone == "Casino_XocDia")
            {
                // Casino_XocDia tables hide the stake text.
                entity.roomBetMoneyString.gameObject.SetActive(false);
            }

            return entityObj;
        }

        public void InsertRoomInScreen(GameRoomItem item, bool isNewRoom)
        {
            GameObject entityObj = CreateRoomObject(item);
            entityObj.transform.localScale = new Vector3(1, 1, 0);
            // worldPositionStays is false, so the row takes the layout's local position and keeps
            // the scale just set.
            entityObj.transform.SetParent(roomListPanel, false);

            if (isNewRoom)
            {
                // Rows for newly added rooms go to the top of the list. Rows from a full rebuild
                // are appended.
                entityObj.transform.SetSiblingIndex(0);
            }
        }

        /// <summary>
        /// Replaces the row for item.roomID in place, keeping its sibling index so the list order
        /// does not jump. Only the on-screen row is rebuilt; the entry in roomList stays as built
        /// before.
        /// </summary>
        public void UpdateRoomInSceen(GameRoomItem item)
        {
            foreach (Transform child in roomListPanel.transform)
            {
                if (child.transform.name == item.roomID.ToString())
                {
                    int preSiblingIndex = child.GetSiblingIndex();
                    Vector3 preLocalPosition = child.transform.localPosition;
                    Vector3 prePosition = child.transform.position;

                    Destroy(child.gameObject);
                    GameObject entityObj = CreateRoomObject(item);
                    entityObj.transform.localPosition = preLocalPosition;
                    entityObj.transform.position = prePosition;
                    // Parenting with worldPositionStays false overrides the positions copied above
                    // with the layout's local placement, and SetSiblingIndex restores the slot.
                    entityObj.transform.SetParent(roomListPanel, false);
                    entityObj.transform.SetSiblingIndex(preSiblingIndex);
                    break;
                }
            }
        }

        public void SortRoomCashDes(bool isDesc)
        {
            isSortDesc = isDesc;

            // The active sort button is shown at full alpha and the other at zero, using the same
            // base colour for both.
            Color buttonColor = btnSortDesc.image.color;
            buttonColor.a = isSortDesc ? 1 : 0;
            btnSortDesc.image.color = buttonColor;

            buttonColor.a = isSortDesc ? 0 : 1;
            btnSortAsc.image.color = buttonColor;

            // Refreshing resubscribes the group, and LoadRoomByGroupId sorts with the new
            // direction.
            RefreshClick();
        }

        //---------------------------------------
        // Function User Game Event
        //---------------------------------------

        public void BackGameList()
        {
            Waiting.Start();
            btnBack.interactable = false;
            // These flags make the GET_USER_INFO reply after the reconnect load the casino
            // game-list scene.
            isBackCasinoGame = true;
            loadOtherScreen = GameConfig.SCENE_CASINO_GAME;
            // Reconnects to InitZone on the default host and port, with the default host also used
            // as game server id.
            JoinOtherZone("InitZone", Config.SFS_DEFAULT_HOST, Config.SFS_DEFAULT_TCP_PORT, Config.SFS_DEFAULT_HOST);
        }

        public void JoinOtherZone(String otherZone, String host, int port, String gameServerId)
        {
            // The old connection loses its listeners before Disconnect so its lost-connection
            // event does not reach this controller.
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();

            sfs = new SmartFox();
            // ThreadSafeMode queues events until ProcessEvents, which FixedUpdate calls.
            sfs.ThreadSafeMode = true;
            // The new connection gets the connect and login listeners plus variable, extension,
            // chat and invitation listeners. Room add, remove, join and group-subscribe listeners
            // are not registered on it.
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);

            sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);

            ConfigData cfg = new ConfigData();
            cfg.Host = host;
            cfg.Port = port;
            cfg.Zone = otherZone;
            // Stored before connecting so OnLogin can report the online state with this server id.
            GameUserData.SetGameServerId(gameServerId);

            sfs.Connect(cfg);
        }

        private void OnConnection(BaseEvent evt)
        {
            if ((bool)evt.Params["success"])
            {
                // Published at once so ConnectionManager.SendRequest goes through the new socket
                // from the login onward.
                ConnectionManager.Connection = sfs;
                // The extension parameters carry the MD5 of the stored password, and social logins
                // add the social id and name.
                string md5Password = Util.CalculateMD5Hash(GameUserData.GetPassword());

                ISFSObject parameters = SFSObject.NewInstance();
                parameters.PutUtfString("type", GameUserData.GetLoginType());
                parameters.PutInt("version", GameConfig.CLIENT_VERSION);
                if (GameUserData.GetLoginType() != "login")
                {
                    parameters.PutUtfString("socialID", GameUserData.GetSocialID());
                    parameters.PutUtfString("displayName", GameUserData.GetSocialName());
                }
                parameters.PutUtfString("pass", md5Password);
                // The login goes to the invitation's zone when one is pending, otherwise to
                // InitZone.
                string zoneJoinString = (invitationZone != string.Empty) ? invitationZone : "InitZone";


                sfs.Send(new LoginRequest(GameUserData.GetUserName(), GameUserData.GetPassword(), zoneJoinString, parameters));
            }
            else
            {
                // Connection failure only shows a message; no retry is started here.
                modalPanel.Show("Server quá tại mời bạn thử lại sau ít giây");
            }
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            // Leaves for the login scene only when no user is logged in on this connection;
            // otherwise the event is ignored here.
            if (sfs.MySelf == null)
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
            }
        }
        private void OnLogin(BaseEvent evt)
        {
            // Marks the user online for friends, tagged with the game server id stored in
            // JoinOtherZone.
            StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE, GameUserData.GetGameServerId()));

            if (sfs.CurrentZone == "InitZone")
            {
                ISFSObject outData = evt.Params["data"] as SFSObject;
            }
            // The GET_USER_INFO reply decides the next step: join the invited room, load the game
            // list, or join the lobby room.
            GetUserInfo();
            if (invitationZone != string.Empty)
            {
                // With an invitation pending, the title and stored game name switch to the invited
                // game before the join.
                txtGameName.text = invitationGameName;
                GameUserData.SetEnterGame(invitationGameName);
            }
        }

        private void OnLoginError(BaseEvent evt)
        {
            // Drops the connection and shows the server's error text, with no retry.
            sfs.Disconnect();
            modalPanel.Show("Login failed: " + (string)evt.Params["errorMessage"]);
        }

        public void btnEmail_Click()
        {
            // The inbox dialog is found by its tag and opened with the unread count last received.
            CasinoHopThu casinoHopThu = GameObject.FindGameObjectWithTag("InboxDialog").GetComponent<CasinoHopThu>();
            casinoHopThu.isCanvasOverlay = false;
            casinoHopThu.Show(countEmailUnread);
        }

        public void btnNapTien_Click(int index)
        {
            // The top-up dialog is found by tag; index is not used.
            CasinoNapTien casinoNapTien = GameObject.FindGameObjectWithTag("NapTienDialog").GetComponent<CasinoNapTien>();
            casinoNapTien.isCanvasOverlay = false;
            casinoNapTien.Show();
        }

        public void SettingClick()
        {
            settingDialog.isCanvasOverlay = false;
            settingDialog.Show();
        }

        public void RefreshClick()
        {
            // With no groups loaded, the first-time requests are sent again. Otherwise the
            // selected group is resubscribed, which reloads and re-sorts its tables.
            if (groupList.Count <= 0)
            {
                BindData();
            }
            else
            {
                for (int i = 0; i < groupList.Count; i++)
                {
                    // If groupIDSelected matches no loaded group, nothing is reloaded.
                    if (groupIDSelected.Equals(groupList[i].groupID))
                    {
                        LoadRoomData(groupList[i].groupName, groupList[i].groupID);
                        return;
                    }
                }
            }
        }

        public void PlayGame(int roomID)
        {
            // Asks the server to seat the user at roomID. The USER_JOIN_ROOM reply handles
            // success, password prompts and errors.
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            pms.PutInt("roomid", roomID);
            pms.PutUtfString("userID", GameUserData.GetUserID());
            pms.PutUtfString("currencyCode", currencyCode);
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
        }

        public void PlayRandom()
        {
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            // Random play sends the selected group id and no room id; the server's reply leads to
            // LoadRoom or a single-button error.
            pms.PutBool("isplayrandom", true);
            pms.PutUtfString("randomGroupName", groupIDSelected);
            pms.PutUtfString("currencyCode", currencyCode);
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
        }

        public void chatEnter()
        {
            // Blank input is ignored, and the field is cleared after sending.
            if (!string.IsNullOrEmpty(inputChat.text))
            {
                sfs.Send(new PublicMessageRequest(inputChat.text));
                inputChat.text = string.Empty;
            }
        }

        public void AddTextChat(string name, string avataurl, string val, int avataid)
        {
            ChatItem item = new ChatItem();
            item.userName = name;
            item.userChatText = val;
            item.urlAvata = avataurl;
            item.avataID = avataid;
            // Every message is kept in chatItemList and adds a row; nothing here trims old rows.
            chatItemList.Add(item);
            GameObject entityObj = Instantiate(chatEntity) as GameObject;
            ChatEntity entity = entityObj.GetComponent<ChatEntity>();

            entityObj.transform.name = name;
            entity.playerName.text = name;
            entity.chatText.text = val;
            // The avatar sprite is loaded by the avataurl string; avataid is only stored on the
            // item.
            entity.avata.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + avataurl);
            entityObj.transform.SetParent(chatListPanel);
            entityObj.transform.localScale = new Vector3(1, 1, 0);
            // Scrolls to the newest message after adding it.
            scrollChat.ScrollToBottom();
        }

        public void SliderChatChanged()
        {
            // These two handlers mirror the chat slider and the vertical scroll position onto each
            // other.
            scrollChat.normalizedPosition = new Vector2(0f, sliderChat.value);
        }

        public void ScrollChatChanged()
        {
            sliderChat.value = scrollChat.normalizedPosition.y;
        }

        public void ShowCreateRoom()
        {
            // Clears the name and password fields before the server's prepare reply fills in a
            // suggested name.
            inputTableName.text = String.Empty;
            inputPassword.text = String.Empty;
            panelCreateTBToggleExt.SetActive(false);
            // The extra label shows only in the chess zones, and the third option toggle only in
            // Casino_Chan.
            lblPanelExt1.gameObject.SetActive(sfs.CurrentZone == "Casino_CoTuong" || sfs.CurrentZone == "Casino_CoUp");
            tl13.gameObject.SetActive(sfs.CurrentZone == "Casino_Chan");
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            pms.PutUtfString("groupid", groupIDSelected);
            pms.PutUtfString("currencyCode", currencyCode);
            // The dialog opens only when the prepare reply arrives and BindCreateRoom runs.
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_CREATE_TABLE_PREPARE, pms);
        }

        public void BindCreateRoom(ISFSObject pms)
        {
            string roomName = pms.GetUtfString(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_NAME);
            int roomMaxUser = pms.GetInt(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_MAX_USER);
            arrCreateTableExtName = sfs.CurrentZone == "Casino_Chan" ? new String[3] : new String[2];
            arrCreateTableExtKey = sfs.CurrentZone == "Casino_Chan" ? new String[3] : new String[2];
            // These reads replace the sized arrays above, so the server decides how many options
            // there are.
            arrCreateTableExtName = pms.GetUtfStringArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_EXT_NAME);
            arrCreateTableExtKey = pms.GetUtfStringArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_EXT_KEY);
            double[] roomMoneyCashRange = pms.GetDoubleArray(GameConfig.SFS_PARAM_TABLE_LIST_ROOM_MONEY_CASH);
            inputTableName.text = roomName;
            lstMoneyCash = new List<double>();
            for (int i = 0; i < roomMoneyCashRange.Length; i++)
            {
                lstMoneyCash.Add(roomMoneyCashRange[i]);
            }
            // Option labels: entries 0 and 1 go to tl11 and tl12, entry 2 goes to tl13 in
            // Casino_Chan and to tl3 elsewhere, and entry 3 goes to tl4. Missing entries leave the
            // old label text.
            if (arrCreateTableExtName.Length > 0)
            {
                tl11Text.text = arrCreateTableExtName[0];
            }
            if (arrCreateTableExtName.Length > 1)
            {
                tl12Text.text = arrCreateTableExtName[1];
            }
            if (sfs.CurrentZone == "Casino_Chan")
            {
                if (arrCreateTableExtName.Length > 2)
                {
                    tl13Text.text = arrCreateTableExtName[2];
                }
            }
            else
            {
                if (arrCreateTableExtName.Length > 2)
                {
                    tl3Text.text = arrCreateTableExtName[2];
                }
            }
            if (arrCreateTableExtName.Length > 3)
            {
                tl4Text.text = arrCreateTableExtName[3];
            }
            if (roomMoneyCashRange.Length > 0)
            {
                // The money slider indexes lstMoneyCash. Example: stakes [1000, 5000, 10000] give
                // range 0..2, starting at 0 and showing the friendly form of 1000.
                sliderCreateTableMoney.minValue = 0;
                sliderCreateTableMoney.maxValue = lstMoneyCash.Count - 1;
                sliderCreateTableMoney.value = 0;
            }
            // The seat slider starts at the server maximum and cannot go below 2.
            sliderCreateTablePerson.maxValue = roomMaxUser;
            sliderCreateTablePerson.value = roomMaxUser;
            sliderCreateTablePerson.minValue = 2;
            if (lstMoneyCash.Count > 0)
                txtCreateTableMoneyVal.text = Commons.GetFriendlyNumber(lstMoneyCash[0]);
            txtCreateTablePersonVal.text = sliderCreateTablePerson.value.ToString();
            // The seat choice is shown only when more than two seats are allowed and the zone is
            // not Casino_CoTuong.
            panelTablePlayer.gameObject.SetActive(roomMaxUser > 2 && sfs.CurrentZone != "Casino_CoTuong");
            panelExt.gameObject.SetActive(arrCreateTableExtName.Length > 0);
            panelTableCash.gameObject.SetActive(roomMoneyCashRange.Length > 0);
            //--Animation 
            Color buttonColor = btnSearchRoom.image.color;
            // Highlights the create button and dims the search button with the same alpha swap as
            // ShowSearchRoomPanel.
            buttonColor.a = 0;
            btnSearchRoom.image.color = buttonColor;

            buttonColor.a = 1;
            btnCreateRoom.image.color = buttonColor;
            // Dialog height is 200 plus the height of each visible section. Example: seats,
            // options and stakes visible, extra toggles hidden: 200 + 60 + 50 + 60 = 370.
            var panelHeight = 200 + (panelTablePlayer.gameObject.activeSelf ? 60 : 0) + (panelExt.gameObject.activeSelf ? 50 : 0) + (panelTableCash.gameObject.activeSelf ? 60 : 0) + (panelCreateTBToggleExt.gameObject.activeSelf ? 50 : 0);
            createTableBackgroundPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(700, panelHeight);

            createTablePanel.SetActive(true);
            // Pop-in: the content starts at scale zero and grows to one over 0.3 s.
            createTablePanel.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(createTablePanel.transform.GetChild(0).gameObject, createTablePanel.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
        }

        public void Toggle1Changed()
        {
            // In these zones tl11 and tl12 act as a pair: setting one sets the other to the
            // opposite. When both handlers are wired, the echo stops at once because the second
            // assignment writes the value the toggle already has.
            if (sfs.CurrentZone == "Casino_TLMN" || sfs.CurrentZone == "Casino_XiTo" ||
                sfs.CurrentZone == "Casino_CoTuong" || sfs.CurrentZone == "Casino_CoUp")
            {
                tl12.isOn = !tl11.isOn;
            }

        }

        public void Toggle2Changed()
        {
            if (sfs.CurrentZone == "Casino_TLMN" || sfs.CurrentZone == "Casino_XiTo" ||
                sfs.CurrentZone == "Casino_CoTuong" || sfs.CurrentZone == "Casino_CoUp")
            {
                tl11.isOn = !tl12.isOn;
            }
        }

        public void Toggle3Changed()
        {
            // In Casino_CoTuong tl3 and tl4 are kept opposite in the same way.
            if (sfs.CurrentZone == "Casino_CoTuong")
            {
                tl4.isOn = !tl3.isOn;
            }
        }

        public void Toggle4Changed()
        {
            if (sfs.CurrentZone == "Casino_CoTuong")
            {
                tl3.isOn = !tl4.isOn;
            }
        }

        public void SliderCreateTablePersonChanged()
        {
            txtCreateTablePersonVal.text = sliderCreateTablePerson.value.ToString();
        }

        public void SliderCreateTableMoneyChanged()
        {
            // The slider value goes through a string to an int index, so it must be a whole
            // number. Example: 2 becomes "2", index 2.
            txtCreateTableMoneyVal.text = Commons.GetFriendlyNumber(lstMoneyCash[int.Parse(sliderCreateTableMoney.value.ToString())]);
        }

        public void CreateRoomClick()
        {
            Waiting.Start();
            string roomName = inputTableName.text.Trim();
            string roomPassword = inputPassword.text.Trim();
            // With no stake list the room is created with cash 0.
            double roomCash = lstMoneyCash.Count == 0 ? 0 : lstMoneyCash[int.Parse(sliderCreateTableMoney.value.ToString())];
            // Same whole-number rule as the money slider: the value is parsed through its string
            // form.
            int roomMaxUser = int.Parse(sliderCreateTablePerson.value.ToString());

            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("roomname", roomName);
            pms.PutUtfString("groupid", groupIDSelected);
            pms.PutDouble("roomcash", roomCash);
            pms.PutInt("maxuser", roomMaxUser);
            pms.PutUtfString("zonename", sfs.CurrentZone);
            pms.PutUtfString("password", roomPassword);
            pms.PutUtfString("currencyCode", currencyCode);
            // Option values are sent only when option keys exist. Casino_Chan sends three toggle
            // states and other zones two, while the key array is sent as received.
            if (arrCreateTableExtKey.Length > 0)
            {
                bool[] arrExtVal = { };
                if (sfs.CurrentZone == "Casino_Chan")
                {
                    arrExtVal = new bool[] { tl11.isOn, tl12.isOn, tl13.isOn };
                }
                else
                {
                    arrExtVal = new bool[] { tl11.isOn, tl12.isOn };
                }
                pms.PutBoolArray("extval", arrExtVal);
                pms.PutUtfStringArray("extkey", arrCreateTableExtKey);
            }

            ConnectionManager.SendRequest(GameConfig.SFS_CMD_CREATE_TABLE, pms);
            // The dialog closes without waiting for the reply. The CREATE_TABLE reply then joins
            // the new table or shows the error.
            StartCoroutine(AutoHideCreateTablePanel());
        }

        public void CloseCreateTable()
        {
            // Backdrop click: the dialog closes only when the pointer is outside the nested
            // content rectangle. GetWorldCorners puts bottom-left in corners[0] and top-right in
            // corners[2].
            RectTransform imgPanelTop = createTablePanel.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();
            Vector2 withRespectMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3[] corners = new Vector3[4];

            imgPanelTop.GetWorldCorners(corners);
            if (withRespectMouse.x < corners[0].x ||
                withRespectMouse.x > corners[2].x ||
                withRespectMouse.y < corners[0].y ||
                withRespectMouse.y > corners[2].y)
            {
                StartCoroutine(AutoHideCreateTablePanel());
            }

        }

        public void HideCreateTable()
        {
            StartCoroutine(AutoHideCreateTablePanel());
        }

        public IEnumerator AutoHideCreateTablePanel()
        {
            createTablePanel.transform.localScale = Vector3.one;
            // Shrinks the content to zero over 0.3 s, and after 0.4 s the whole panel is turned
            // off.
            StartCoroutine(Commons.MoveObjectToPos(createTablePanel.transform.GetChild(0).gameObject, createTablePanel.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));

            yield return new WaitForSeconds(.4f);
            createTablePanel.SetActive(false);
        }

        public void JoinRoomLobbySuccess(ISFSObject pms)
        {
            // Both keys must be present. UserForceLeave 0 offers close or the top-up dialog, 1
            // shows the reason with the default buttons, and other values show nothing.
            if (pms.ContainsKey("UserForceLeave") && pms.ContainsKey("UserForceLeaveReason"))
            {
                string msg = pms.GetUtfString("UserForceLeaveReason");
                int isClose = pms.GetInt("UserForceLeave");
                if (isClose == 0)
                {
                    modalPanel.Show(msg, "Thông báo", false,
                        "Đóng", "Nạp tiền", ForceLeaveModalClose, ForceLeaveModalNapTien);

                }
                else if (isClose == 1)
                {
                    modalPanel.Show(msg);
                }
            }
        }

        public void ForceLeaveModalClose()
        {
            // Closes the modal without any further action.
            modalPanel.ClosePanel();
        }

        public void ForceLeaveModalNapTien()
        {
            // Opens the top-up dialog, found by tag, from the force-leave or join-error modal.
            CasinoNapTien casinoNapTien = GameObject.FindGameObjectWithTag("NapTienDialog").GetComponent<CasinoNapTien>();
            casinoNapTien.isCanvasOverlay = false;
            casinoNapTien.Show();
        }

        //---------------------------------------
        //     Socket Redirect
        //---------------------------------------

        private void LoadRoom()
        {
            // Listeners are removed before handing the connection over, so the table scene
            // receives the events. Util.LoadTableGame picks that scene from the zone name.
            sfs.RemoveAllEventListeners();
            ConnectionManager.Connection = sfs;
            Util.LoadTableGame(sfs.CurrentZone);
        }

        #region Room Event
        private void OnRoomRemove(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            // Events for other groups are ignored, because only groupIDSelected is on screen.
            if (room.GroupId == groupIDSelected)
            {
                RemoveRoom(room.Id);
            }
        }

        private void OnRoomAdd(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            if (room.GroupId == groupIDSelected)
            {
                // A new room is appended to roomList but drawn at the top of the screen.
                GameRoomItem roomItem = AddRoom(room);
                InsertRoomInScreen(roomItem, true);
            }
        }

        private void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            if (room.GroupId == groupIDSelected)
            {
                // A join or variable change rebuilds that room's row in place with fresh counts
                // and stake.
                GameRoomItem roomItem = CreateRoomItem(room);
                UpdateRoomInSceen(roomItem);
            }
        }
        private void OnRoomVariablesUpdate(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            if (room.GroupId == groupIDSelected)
            {
                GameRoomItem roomItem = CreateRoomItem(room);
                UpdateRoomInSceen(roomItem);
            }
        }

        private void OnRoomJoinError(BaseEvent evt)
        {
            // Shows the server's join error text in the shared modal.
            modalPanel.Show((string)evt.Params["errorMessage"]);
        }
        #endregion

        #region Public Event
        private void OnPublicMessage(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            string message = (string)evt.Params["message"];
            // The sender's UserAvatar variable names the avatar sprite, so senders are expected to
            // carry it.
            AddTextChat(sender.Name, sender.GetVariable("UserAvatar").GetStringValue(), message, 0);
        }
        #endregion

        #region  Invitation
        private void OnInvitation(BaseEvent evt)
        {
            // With invites blocked, the invitation is dropped and the pending fields keep their
            // old values.
            if (!GameUserData.IsBlockInvite())
            {
                Invitation invitation = evt.Params["invitation"] as Invitation;
                string msg = invitation.Params.GetUtfString("msg");

                invitationZone = invitation.Params.GetUtfString("zone_name");
                invitationGameName = invitation.Params.GetUtfString("gameName");
                invitationRoomID = invitation.Params.GetInt("roomID");
                invitationRoomPassword = invitation.Params.GetUtfString("password");
                // Missing host or port fall back to the defaults; a missing game_server_id falls
                // back to SFS_DEFAULT_HOST.
                invitationGameServerId = invitation.Params.ContainsKey("game_server_id") ? invitation.Params.GetUtfString("game_server_id") : Config.SFS_DEFAULT_HOST;
                invitationHost = invitation.Params.ContainsKey("host") ? invitation.Params.GetUtfString("host") : Config.SFS_DEFAULT_HOST;
                invitationPort = invitation.Params.ContainsKey("port") ? invitation.Params.GetInt("port") : Config.SFS_DEFAULT_TCP_PORT;

                modalPanel.Show(msg, String.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
            }
        }

        private void InvitationOK()
        {
            // A host that is neither the default nor the user's own host is replaced with the
            // default host and port. Example: invitation host "h2" while GetSfsHost is "h1"
            // connects to SFS_DEFAULT_HOST instead.
            if (invitationHost != Config.SFS_DEFAULT_HOST && invitationHost != GameUserData.GetSfsHost())
            {
                invitationHost = Config.SFS_DEFAULT_HOST;
                invitationPort = Config.SFS_DEFAULT_TCP_PORT;
            }
            // Another zone needs a reconnect. OnConnection logs into invitationZone and the
            // GET_USER_INFO reply then calls InvitationJoinRoom. The same zone is joined directly.
            if (invitationZone != string.Empty && invitationZone != sfs.CurrentZone)
            {
                JoinOtherZone(invitationZone, invitationHost, invitationPort, invitationGameServerId);
            }
            else
            {
                InvitationJoinRoom();
            }
        }

        private void InvitationJoinRoom()
        {
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            pms.PutInt("roomid", invitationRoomID);
            pms.PutUtfString("userID", GameUserData.GetUserID());
            pms.PutUtfString("currencyCode", currencyCode);
            // The password is added only when the invitation carried one.
            if (!string.IsNullOrEmpty(invitationRoomPassword))
                pms.PutUtfString("password", invitationRoomPassword);


            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
            modalPanel.ClosePanel();
            // Clearing the pending fields stops a later GET_USER_INFO reply from joining the same
            // room again.
            invitationRoomPassword = String.Empty;
            invitationRoomID = -1;
            invitationZone = String.Empty;
            invitationGameName = String.Empty;
        }

        private void InvitationCancel()
        {
            // Declining clears the same pending fields as a join, so the invitation is not acted
            // on after a later login.
            modalPanel.ClosePanel();
            invitationRoomPassword = String.Empty;
            invitationRoomID = -1;
            invitationZone = String.Empty;
            invitationGameName = String.Empty;
        }

        #endregion

        //---------------------------------------
        //     Send Request
        //---------------------------------------

        public void GetUserInfo()
        {
            // The spinner is stopped in the GET_USER_INFO branch of OnResponse.
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("token", GameUserData.GetUserToken());
            ConnectionManager.SendRequest("GET_USER_INFO", pms);
        }

        //---------------------------------------
        //     PasswordHint
        //---------------------------------------
        public void SendPasswordJoinRoom()
        {
            string roomPassword = inputPasswordConfirm.text.Trim();

            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            // Retries the join with the room id saved from the passwordrequire reply and the typed
            // password. The reply goes through the USER_JOIN_ROOM branch again.
            pms.PutInt("roomid", roomIDSelected);
            pms.PutUtfString("password", roomPassword);
            pms.PutUtfString("userID", GameUserData.GetUserID());
            pms.PutUtfString("currencyCode", currencyCode);
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
            // The panel is hidden and cleared at once instead of animated out.
            passwordHintPanel.SetActive(false);
            inputPasswordConfirm.text = string.Empty;
        }

        public void ShowPasswordHintPanel()
        {
            passwordHintPanel.SetActive(true);
            // Same pop-in as the other dialogs: the content grows from zero to full size over 0.3
            // s.
            passwordHintPanel.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(passwordHintPanel.transform.GetChild(0).gameObject, passwordHintPanel.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
        }

        public void ClosePasswordHintPanel()
        {
            inputPasswordConfirm.text = string.Empty;
            StartCoroutine(AutoHidePasswordTablePanel());
        }

        public void HidePasswordHintPanel()
        {
            // The field is cleared even when the click was inside the panel. The panel closes only
            // for a click outside its first nested child.
            inputPasswordConfirm.text = string.Empty;
            RectTransform imgPanelTop = passwordHintPanel.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            Vector2 withRespectMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3[] corners = new Vector3[4];

            imgPanelTop.GetWorldCorners(corners);
            if (withRespectMouse.x < corners[0].x ||
                withRespectMouse.x > corners[2].x ||
                withRespectMouse.y < corners[0].y ||
                withRespectMouse.y > corners[2].y)
            {
                StartCoroutine(AutoHidePasswordTablePanel());
            }
        }

        public IEnumerator AutoHidePasswordTablePanel()
        {
            // Shrinks the content, then turns the panel off after 0.4 s.
            passwordHintPanel.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(passwordHintPanel.transform.GetChild(0).gameObject, passwordHintPanel.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));

            yield return new WaitForSeconds(.4f);
            passwordHintPanel.SetActive(false);
        }
        //---------------------------------------
        //     Search Room
        //---------------------------------------
        public void ShowSearchRoomPanel()
        {
            // Highlights the search button and hides the create button's highlight.
            Color buttonColor = btnSearchRoom.image.color;
            buttonColor.a = 1;
            btnSearchRoom.image.color = buttonColor;

            buttonColor.a = 0;
            btnCreateRoom.image.color = buttonColor;

            searchRoomPanel.SetActive(true);
            searchRoomPanel.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(searchRoomPanel.transform.GetChild(0).gameObject, searchRoomPanel.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
        }

        public void SearchRoom()
        {
            int roomID = -1;
            // Only an integer table number is accepted, after trimming; anything else shows an
            // error message. Example: "123 " joins room 123 and closes the panel.
            if (Int32.TryParse(ifSearch.text.Trim(), out roomID))
            {
                PlayGame(roomID);
                ifSearch.text = String.Empty;
                ClearSearchRoom();
            }
            else
            {
                modalPanel.Show("Bạn phải nhập số bàn ");
            }
        }

        public void ClearSearchRoom()
        {
            ifSearch.text = String.Empty;
            // Clears the field and animates the search panel closed.
            StartCoroutine(AutoHideSearchRoomPanel());
        }

        public void HideSearchRoomPanel()
        {
            // Backdrop click for the search panel: it closes only when the pointer is outside the
            // content rectangle.
            RectTransform imgPanelTop = searchRoomPanel.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            Vector2 withRespectMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3[] corners = new Vector3[4];
            imgPanelTop.GetWorldCorners(corners);
            if (withRespectMouse.x < corners[0].x ||
                withRespectMouse.x > corners[2].x ||
                withRespectMouse.y < corners[0].y ||
                withRespectMouse.y > corners[2].y)
            {
                StartCoroutine(AutoHideSearchRoomPanel());
            }
        }

        public IEnumerator AutoHideSearchRoomPanel()
        {
            // Shrinks the content, then turns the panel off after 0.4 s.
            searchRoomPanel.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(searchRoomPanel.transform.GetChild(0).gameObject, searchRoomPanel.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));

            yield return new WaitForSeconds(.4f);
            searchRoomPanel.SetActive(false);
        }

        public void JoinLobbyRoom()
        {
            Waiting.Start();
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("zonename", sfs.CurrentZone);
            // roomid -1 with islobby true asks for the lobby room. The reply takes the islobby
            // branch of USER_JOIN_ROOM and only checks for a force-leave notice.
            pms.PutInt("roomid", -1);
            pms.PutBool("islobby", true);
            pms.PutUtfString("currencyCode", currencyCode);
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
        }

        public void ShowLeaderBoard()
        {
        }

        public void LoadLeaderBoard(int type)
        {
            // The selected period's tab text gets the highlight colour and the others white.
            btnLeaderboardTypeDay.GetComponentInChildren<Text>().color = (type == 0) ? new Color(219f / 255f, 173f / 255f, 19f / 255f) : new Color(255f / 255f, 255f / 255f, 255f / 255f);
            btnLeaderboardTypeWeek.GetComponentInChildren<Text>().color = (type == 1) ? new Color(219f / 255f, 173f / 255f, 19f / 255f) : new Color(255f / 255f, 255f / 255f, 255f / 255f);
            btnLeaderboardTypeMonth.GetComponentInChildren<Text>().color = (type == 2) ? new Color(219f / 255f, 173f / 255f, 19f / 255f) : new Color(255f / 255f, 255f / 255f, 255f / 255f);
            btnLeaderboardTypeSyrevia.GetComponentInChildren<Text>().color = (type == 3) ? new Color(219f / 255f, 173f / 255f, 19f / 255f) : new Color(255f / 255f, 255f / 255f, 255f / 255f);

            ISFSObject pms = SFSObject.NewInstance();
            string leaderboardType = String.Empty;
            // 0 to 3 map to day, week, month and syrevia. Any other value sends an empty type.
            switch (type)
            {
                case 0:
                    leaderboardType = "day";
                    break;
                case 1:
                    leaderboardType = "week";
                    break;
                case 2:
                    leaderboardType = "month";
                    break;
                case 3:
                    leaderboardType = "syrevia";
                    break;
                default:
                    break;
            }
            pms.PutUtfString("type", leaderboardType);
            pms.PutUtfString("currencyCode", currencyCode);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_GET_LEADER_BOARD, pms);
        }

        public void BindLeaderBoard(ISFSObject pms)
        {
            // Clears the old list and rows so each reply replaces the board.
            lstLeaderboardItem.Clear();
            foreach (Transform child in leaderboardItemPanel.transform)
            {
                Destroy(child.gameObject);
            }

            // Index-matched arrays, one entry per ranked user; all four must be at least as long
            // as username.
            String[] username = pms.GetUtfStringArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_USERNAME);
            int[] sumGame = pms.GetIntArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_TOTAL_GAME);
            int[] winGame = pms.GetIntArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_WIN_GAME);
            String[] avatar = pms.GetUtfStringArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_AVATAR);

            for (int i = 0; i < username.Length; i++)
            {
                LeaderboardGameItem item = new LeaderboardGameItem();
                // Rank is the position in the reply plus one, so the server's order is the
                // ranking. Example: index 0 shows 1.
                item.stt = i + 1;
                item.userName = username[i];
                item.totalGame = sumGame[i];
                item.winGame = winGame[i];
                item.userAvatar = avatar[i];
                lstLeaderboardItem.Add(item);
            }
            foreach (LeaderboardGameItem entry in lstLeaderboardItem)
            {
                GameObject entityObj = Instantiate(leaderboardItem) as GameObject;
                UserLeaderBoardGameEntity entity = entityObj.GetComponent<UserLeaderBoardGameEntity>();
                entity.txtSTT.text = entry.stt.ToString();
                entity.txtUserName.text = entry.userName;
                entity.txtTotalGame.text = entry.totalGame.ToString();
                entity.txtWinGame.text = entry.winGame.ToString();
                // The avatar sprite path is "Sprites/Avatar/avatar" followed by the avatar value
                // from the reply.
                entity.avatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/avatar" + entry.userAvatar);

                entityObj.transform.SetParent(leaderboardItemPanel);
                entityObj.transform.localScale = new Vector3(1, 1, 0);
            }
        }

        public void CloseDialogLeaderboard()
        {
            StartCoroutine(AutoDialogLeaderboard());
        }

        public IEnumerator AutoDialogLeaderboard()
        {
            // Shrinks the dialog content, then turns the dialog off after 0.4 s.
            leaderboardDialog.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(leaderboardDialog.transform.GetChild(0).gameObject, leaderboardDialog.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));

            yield return new WaitForSeconds(.4f);
            leaderboardDialog.SetActive(false);
        }
        public void OpenDialogLeaderboard()
        {
            leaderboardDialog.SetActive(true);
            leaderboardDialog.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(leaderboardDialog.transform.GetChild(0).gameObject, leaderboardDialog.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
            // Opening the dialog loads the day board first.
            LoadLeaderBoard(0);
        }

        IEnumerator TryReconnect()
        {
            // Runs once per frame while room types are not marked loaded. Trace: after about 20 s
            // the countdown reaches 0, reconectTime becomes 1 and GET_USER_INFO is sent. On the
            // next frame, if the flag is still false, the coroutine stops itself and shows the
            // error with a close button back to login.
            while (!isLoadRoomTypeSuccess)
            {
                _timeReconnectCountDown -= Time.deltaTime;

                if (reconectTime >= 1)
                {
                    if (reconnectCoroutine != null)
                    {
                        StopCoroutine(reconnectCoroutine);
                    }
                    modalPanel.Show("Không thể kết nối tới server. Bạn vui lòng kiểm tra lại thiết bị.", "Lỗi đăng nhập", false, "Đóng", BackLoginScreen);
                }
                else
                {
                    if (_timeReconnectCountDown <= 0)
                    {
                        reconectTime++;
                        _timeReconnectCountDown = 20f;
                        GetUserInfo();
                    }
                }
                yield return null;
            }
        }

        private void BackLoginScreen()
        {
            // Listeners are stripped and the socket closed before handing it back and loading the
            // login scene.
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();
            ConnectionManager.Connection = sfs;

            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        public void CheckEmailUnread()
        {
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("emailAction", "countunread");
            // Asks for the unread count through GET_EMAIL_LIST with the countunread action. The
            // count is read in the GET_COUNT_EMAIL_UNREAD branch.
            ConnectionManager.SendRequest("GET_EMAIL_LIST", pms);
        }

        public void btnHuongDan_Click(){
        }
    }
    #endregion
}
