/*
 * Runs the lobby screen of one game zone over a SmartFox connection. Awake takes the shared
 * connection from ConnectionManager, registers listeners, then requests the room groups, the lobby
 * room join, the unread email count, and shows the user's data. Each server reply arrives in
 * OnResponse, which branches on the "cmd" string. The group list is filtered by the selected
 * currency into room buttons that start a random-table join. Going back to the game list or
 * accepting an invitation to another zone opens a new connection and logs in again; the
 * GET_USER_INFO reply then picks the next step from the shared invitation fields and
 * isBackCasinoGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Casino.Utility;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities.Invitation;
using UnityEngine.UI;
using Sfs2X.Entities.Variables;

namespace Casino.Game
{
    public class RoomLobbyController : MonoBehaviour 
    {	
		/// <summary>
		/// Current connection; JoinOtherZone replaces it with a new instance, so handlers always
		/// read this field rather than a cached copy.
		/// </summary>
		private SmartFox sfs;

		public Text txtGameName;
		private ModalPanel modalPanel;			// Modal panel to display message boxes
		private DisplayManager displayManager;	
		public SettingDialog settingDialog;
		
		public Text txtPlayerName;
		public Text txtPlayerVipName;
		public Image avatarPlayer;
		public List<GameGroupItem> groupList;
		public Transform groupListPanel;
		
		/// <summary>
		/// Copied from ApplicationModel.gameTypeSelected in Start; -1 until then.
		/// </summary>
		public int gameType = -1;
		public int roomIDSelected;
		
		public TextRunnerLoop TextRunNotification;
		public bool isBackCasinoGame;
		public bool isLoadRoomTypeSuccess;
		/// <summary>
		/// Set only in the GET_USER_INFO branch, so a later user-info reply does not send a second
		/// lobby join request.
		/// </summary>
		public bool isJoinedLobbyRoom;
		/// <summary>
		/// Seconds left before TryReconnect sends a retry; reset to 20 in Start and after each
		/// retry.
		/// </summary>
		private float _timeReconnectCountDown;
		/// <summary>
		/// Number of retries TryReconnect has sent; once it reaches 1, the loop gives up and shows
		/// the error dialog.
		/// </summary>
		public int reconectTime;
		public bool isGetUserInfoSuccess;
		public Coroutine reconnectCoroutine;
		/// <summary>
		/// Overwritten from the user variable UserSubscribeGroupId whenever the room-type or
		/// user-info reply arrives and that variable exists.
		/// </summary>
		public string groupIDSelected = "1";
		
		// cac bien ho tro invitation
		private string invitationGameName = string.Empty;
		/// <summary>
		/// These fields hold one pending invitation, filled by OnInvitation or
		/// FRIEND_REQUEST_INVITE_GAME and read after a reconnect; a non-empty zone marks an
		/// invitation as pending.
		/// </summary>
		private string invitationZone = string.Empty;
		private int invitationRoomID = -1;
		private string invitationRoomPassword = string.Empty;
		private string invitationGameServerId = string.Empty;
		private string invitationHost = string.Empty;
		private int invitationPort = Config.SFS_DEFAULT_TCP_PORT;

		public Text txtUserCashTien1;
		public Text txtUserCashTien2;
		public Button btnBack;	
		public Button btnTien;
		
		public string loadOtherScreen = string.Empty;
		/// <summary>
		/// Holds "gold" or "silver"; BindGroupData filters the room buttons by it, and join
		/// requests send it as currencyCode.
		/// </summary>
		public string currencyCode = "gold";
		
		// Khu vực chat
		public InputField inputChat;
		public GameObject panelChat;
		public ScrollRect scrollChat;		
		public RectTransform RectChatContent;
		
		// phuc vu google analytics
		public GoogleAnalyticsV4 googleAnalytics;
		
    	// Use this for initialization
		void Awake()
		{
		    // Without an initialized connection the scene cannot talk to the server, so it falls
		    // back to the login scene and returns before any UI setup.
		    if(ConnectionManager.IsInitialized)
		    {
		        sfs = ConnectionManager.Connection;
		        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
				sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
				sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);
                sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		    }
		    else
		    {
		        AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
		    }

			// Set to true here, so the TryReconnect loop started in Start exits at its first check
			// unless something sets it back to false.
			isLoadRoomTypeSuccess = true;
		    isBackCasinoGame = false;
			currencyCode = GameUserData.GetSelectedCurrency();
			
			modalPanel = ModalPanel.Instance();		
			modalPanel.Opacity = 0.9f;
		    modalPanel.Style = ModelStyle.DEFAULT;
		    
		    displayManager = DisplayManager.Instance ();
			settingDialog = SettingDialog.Instance (); 
			
		    txtGameName.text = GameUserData.GetEnterGame();

			BindData();
			
			// The screen name is the zone plus "_Waiting", e.g. zone "Casino_MauBinh" logs
			// "Casino_MauBinh_Waiting".
			googleAnalytics.LogScreen(string.Format("{0}_Waiting", sfs.CurrentZone));
		}

		void Start()
		{
            gameType = ApplicationModel.gameTypeSelected;
			
			// cau hinh hien thi cho dong thong bao
			TextRunNotification.speed = 2.0f;
			TextRunNotification.runType = TextRunnerLoop.eRunType.BackWard; // kieu hien thi
			TextRunNotification.Text2Display = GameUserData.GetNotificationScreenGameList();
			_timeReconnectCountDown = 20;
			reconnectCoroutine = StartCoroutine(TryReconnect());

			// sfs stays null when Awake sent the user to the login scene, so the cash labels are
			// skipped then.
			if(sfs != null)
			{
				txtUserCashTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
				txtUserCashTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
			}
		}
		
		void FixedUpdate()
		{
            if (sfs != null)
            {
			    // Events from a connection in thread-safe mode wait in a queue until ProcessEvents
			    // runs, so every handler in this class runs here on the main thread.
			    sfs.ProcessEvents();
            }
		}
		
		void OnResponse(BaseEvent evt)
		{
            // Each extension reply has a command name and a params object; the chain below matches
            // the name, and names that match no branch only reach the final Waiting.Stop.
            string cmd = evt.Params[ "cmd" ] as string;
            SFSObject pms = evt.Params[ "params" ] as SFSObject;
			
			if(cmd == GameConfig.SFS_CMD_GET_ROOM_TYPE_DATA)
			{
				isLoadRoomTypeSuccess = true;
				if(pms.GetBool("status"))
				{
					if(sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
					{
						groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
					}
					AddGroupData(pms);
				}
				else
				{
					string msg = pms.GetUtfString("message");
					modalPanel.Show (msg);              
				}
			}
            else if (cmd == "GET_USER_INFO")
            {    
				Waiting.Stop();
				isGetUserInfoSuccess = true;
                if (pms.GetBool("status"))
                {
					if(sfs.MySelf != null)
					{
						if(sfs.MySelf.ContainsVariable("UserSubscribeGroupId"))
						{
							groupIDSelected = sfs.MySelf.GetVariable("UserSubscribeGroupId").GetStringValue();
						}
						txtUserCashTien1.text = Commons.GetFriendlyNumber(pms.GetDouble("userCash"));
						txtUserCashTien2.text = Commons.GetFriendlyNumber(pms.GetDouble("userCash_S"));
						
						// Order of choice after a login: a pending invitation joins the invited
						// room first; otherwise a return to the game list hands off the connection
						// and loads the casino scene; otherwise the lobby is joined once.
						if(invitationZone != string.Empty)
						{
							InvitationJoinRoom();
						}
						else
						{
							if(isBackCasinoGame)
							{
								// Listeners are removed before the connection is passed on, so
								// this controller no longer handles events once the next scene
								// takes the connection.
								sfs.RemoveAllEventListeners();
								ConnectionManager.Connection = sfs;
								AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
							}
							else
							{
								if(!isJoinedLobbyRoom)
								{
									JoinLobbyRoom();
									isJoinedLobbyRoom = true;
								}
							}
						}
					}
				}
				else
				{
					// A failed user-info reply disables the back button along with showing the
					// server message.
					btnBack.interactable = false;
					string msg = pms.GetUtfString("message");
					modalPanel.Show (msg);
				}
            }	
			else if(cmd == "USER_JOIN_ROOM")
			{
				if(pms.GetBool("status"))
				{
					// Lobby joins and table joins share this command; "islobby" tells them apart,
					// and a table join leaves the lobby scene through LoadRoom.
					if(pms.GetBool("islobby"))
					{
						Waiting.Stop();
						JoinRoomLobbySuccess(pms);
					}
					else
					{
						LoadRoom();
					}
				}
				else
				{
					Waiting.Stop();
					
					// A failure reply with the "isplayrandom" key answers a PlayRandom request and
					// gets a dialog with one close button; other failures get a close callback
					// only when statusCode is 1.
					if(pms.ContainsKey("isplayrandom"))
					{
						string msg = pms.GetUtfString("message");
						modalPanel.Show (msg, "Thông báo", false, "Đóng",null);
					}
					else
					{
						string msg = pms.GetUtfString("message");
						if(pms.GetInt("statusCode") == 1)
						{
							modalPanel.Show (msg, "Thông báo", false, "Đóng", ForceLeaveModalClose);
						}
						else
						{
							modalPanel.Show (msg);
						}						
					}
				}
			}
			else if(cmd == GameConfig.SFS_CMD_USER_JOIN_ROOM_LOBBY)
			{
				if(pms.GetBool("status"))
				{
					JoinRoomLobbySuccess(pms);
				}
				else
				{
					string msg = pms.GetUtfString("message");
					modalPanel.Show(msg);
				}
			}
			else if(cmd == "PLAYER_CHANGE_CASH")
			{
				if(pms.GetBool("status"))
				{
					if(sfs.MySelf != null)
					{
						string msg = pms.GetUtfString("userMessageAffect");
						if(!string.IsNullOrEmpty(msg))
						{
							modalPanel.Show(msg);
						}
						
						// The delay defaults to 0 when the key is absent; e.g. a delay of 2.5
						// updates both labels 2.5 seconds later, read from the user variables and
						// not from this reply.
						float delayTime = (!pms.ContainsKey(GameConfig.SFS_RETURN_PARAM_DELAY_SECONDS)) ? 0: pms.GetFloat(GameConfig.SFS_RETURN_PARAM_DELAY_SECONDS);
						StartCoroutine(Commons.DelayAction(
							delayTime,
							()=>
							{
								txtUserCashTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
								txtUserCashTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());
							}));
					}
				}
				else
				{
					// neu bi loi hien thi thong bao
					string msg = pms.GetUtfString("message");
					modalPanel.Show (msg);
				}
			}
			else if(cmd == "PLAYER_CHANGE_STATE")
			{
				if(pms.GetBool("status"))
        		{
					string userId = pms.GetUtfString("userId");
					int state = pms.GetInt("state");
					UserFriends.UpdateFriendState(userId, state);
				}
			}
			else if(cmd == "FRIEND_REQUEST_NOTIFY")
			{
				if(pms.GetBool("status"))
        		{
					string userId = pms.GetUtfString("userId");
					string username = pms.GetUtfString("username");
					string displayName = pms.GetUtfString("displayName");
					float star = pms.GetFloat("star");
					string avatar = pms.GetUtfString("avatar");
					int state = pms.GetInt("state");
					UserFriends.AddFriendRequest(userId, username, displayName, star, avatar, state);
				}
			}
			else if(cmd == "USER_RELATIONSHIP_UPDATE")
			{
				if(pms.GetBool("status"))
        		{
					string userId = pms.GetUtfString("userId");
					int action = pms.GetInt("action");
					UserFriends.ChangeUserRelation(userId, action);
				}
			}
			else if(cmd == "FRIEND_REQUEST_INVITE_GAME")
			{
				if(pms.GetBool("status"))
				{
					Waiting.Stop();
					
					// Kiểm tra nếu user không chặn invite mới cho hiển thị form mời
					if(!GameUserData.IsBlockInvite())
					{
						string msg = pms.GetUtfString("msg");
						invitationZone = pms.GetUtfString("zone_name");
						invitationGameName = pms.GetUtfString("gameName");
						// A missing game_server_id or host falls back to Config.SFS_DEFAULT_HOST,
						// and a missing port falls back to the default TCP port.
						invitationGameServerId = (!pms.ContainsKey("game_server_id")) ? Config.SFS_DEFAULT_HOST : pms.GetUtfString("game_server_id");
						invitationHost = (!pms.ContainsKey("host")) ? Config.SFS_DEFAULT_HOST : pms.GetUtfString("host");
						invitationPort = (!pms.ContainsKey("port")) ? Config.SFS_DEFAULT_TCP_PORT : pms.GetInt("port");
						invitationRoomID = pms.GetInt("roomID");
						invitationRoomPassword = pms.GetUtfString("password");
						
						modalPanel.Show (msg, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
					}
				}
			}
			else if(cmd == "CASINO_MESSAGE")
			{
				if(pms.GetBool("status"))
				{
					string title = pms.GetUtfString("title");
					string msg = pms.GetUtfString("message");
					modalPanel.Show(msg,title, false, "Đóng",null);
				}				
			}
			else if(cmd == "CASINO_NOTIFICATION")
			{
				if(pms.GetBool("status"))
				{
					TextRunNotification.AddNewMessage(pms.GetUtfString("message"));
				}
				else
				{
					string msg = pms.GetUtfString("message");
					Waiting.Stop();
					modalPanel.Show (msg);
				}
			}

			// Runs after every branch, so the waiting indicator stops on any reply, including
			// commands no branch handles.
			Waiting.Stop();
		}
		
		private void BindAssetBundle()
		{
			StartCoroutine(AssetBundleManager.DownloadAssetBundle(AssetBundleType.BUNDLE_AVATAR));
			StartCoroutine(AssetBundleManager.DownloadAssetBundle(AssetBundleType.BUNDLE_EMOTICON));
		}

		private void OnDisable()
		{
		}
		
		private void BindData()
		{
			// Starts with an empty list; AddGroupData fills it when the room-type reply arrives.
			groupList = new List<GameGroupItem>();
			
			LoadGroupData();
			JoinLobbyRoom();
			CheckEmailUnread();
			BindUserInfo();
		}
		
		private void LoadGroupData()
		{
			// The reply arrives in OnResponse as SFS_CMD_GET_ROOM_TYPE_DATA and goes to
			// AddGroupData.
			ISFSObject pms = SFSObject.NewInstance();
			pms.PutUtfString("zonename", sfs.CurrentZone);
			ConnectionManager.SendRequest (GameConfig.SFS_CMD_GET_ROOM_TYPE_DATA, pms);
		}
		
		private void AddGroupData(SFSObject pars)
		{
			// The list is rebuilt from scratch on each reply, so a repeated reply replaces the
			// groups rather than adding to them.
			groupList.Clear();
			
			ISFSArray groupItems = pars.GetSFSArray("groups");
			for(int i=0; i < groupItems.Count; i++)
			{
				var groupItem = groupItems.GetSFSObject(i);
				
				GameGroupItem item = new GameGroupItem();
				item.groupID = groupItem.GetUtfString("groupID");
				item.groupName = groupItem.GetUtfString("groupName");
				item.currency = groupItem.GetUtfString("groupCurrencyCode");
				item.cash = groupItem.GetDouble("groupCashBet");

				item.enterRoom = new Button.ButtonClickedEvent();
				// item is declared inside the loop, so each lambda captures its own group and the
				// button sends that group's ID and bet.
				item.enterRoom.AddListener(() => {PlayRandom (item.groupID, item.cash);});
				
				groupList.Add(item);
			}
			Commons.WriteLog("AddGroupData " + currencyCode);
			// Redraws the buttons with the currency already selected; only an empty argument
			// switches currency.
			BindGroupData (currencyCode);
		}

		public void BindGroupData(string _currencyCode)
		{
			// A null or empty argument toggles the currency: "gold" becomes "silver", and any
			// other value becomes "gold".
			if(string.IsNullOrEmpty (_currencyCode))
			{
				currencyCode = (currencyCode == "gold") ? "silver" : "gold";
			}
			else
			{
				currencyCode = _currencyCode;
			}

			// The balance compared with each bet comes from UserCash for gold and UserCash_S for
			// silver.
			double myCurrency = (currencyCode == "gold") ? sfs.MySelf.GetVariable("UserCash").GetDoubleValue() : sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue();
			GameUserData.SetSelectedCurrency(currencyCode);

			// GetComponentsInChildren also returns an Image on the button object itself, so index
			// 1 takes the second Image found in that search order.
			btnTien.transform.GetComponentsInChildren<Image>()[1].sprite = (currencyCode == "gold") ? Resources.Load<Sprite> ("Sprites/Coins/tien1") : Resources.Load<Sprite> ("Sprites/Coins/tien2");
			btnTien.transform.GetComponentInChildren<Text>().text = (currencyCode == "gold") ? "CHƠI GCOIN" : "CHƠI CHIP";

			// Destroy takes effect at the end of the frame, and the new buttons are built after
			// this loop.
			foreach(Transform child in groupListPanel.transform)
			{
				Destroy(child.gameObject);
			}
			
			List<GameGroupItem> fitlerGroupItem = new List<GameGroupItem>();
			foreach(GameGroupItem item in groupList)
			{
				if(item.currency == currencyCode)
				{
					fitlerGroupItem.Add(item);
				}
			}
			// Multiplier used in the affordability test below; the Casino_MauBinh zone uses 30
			// instead of 10.
			int indexCashCompare = 10; // Ty le cash so sanh khi so voi bet
			if(sfs.CurrentZone == "Casino_MauBinh")
			{
				indexCashCompare = 30;
			}
			foreach(GameGroupItem item in fitlerGroupItem)
			{
				GameObject newCashRoom = (GameObject)Instantiate(Resources.Load("Prefaps/Lobby/btnRoomCashDefault"));
				newCashRoom.name = item.groupName;
				// The third argument is true when bet times the multiplier is below the balance;
				// e.g. bet 1000 with balance 12000 gives 10000 < 12000, true, while in
				// Casino_MauBinh 30000 < 12000 is false.
				newCashRoom.GetComponent<RoomCashEntity>().Set(item.currency, item.cash, (item.cash * indexCashCompare < myCurrency));
				// Replaces the prefab's click event with the group's own event built in
				// AddGroupData, so clicking calls PlayRandom for that group.
				newCashRoom.GetComponent<Button>().onClick = item.enterRoom;
				newCashRoom.transform.SetParent(groupListPanel.transform);
				newCashRoom.transform.localScale = new Vector3(1,1);
			}			
		}
		
		public void BackGameList()
		{
			Waiting.Start();
			
			btnBack.interactable = false;
            // Read in the GET_USER_INFO branch after the new login, which then loads the casino
            // scene instead of joining a lobby.
            isBackCasinoGame = true;
			loadOtherScreen = GameConfig.SCENE_CASINO_GAME;		
			JoinOtherZone ("InitZone", Config.SFS_DEFAULT_HOST, Config.SFS_DEFAULT_TCP_PORT, Config.SFS_DEFAULT_HOST);
		}

		public void JoinOtherZone(string otherZone, string host, int port, string gameServerId)
		{
			// Listeners come off before Disconnect, so this class no longer gets events from the
			// old connection, and its disconnect does not reach OnConnectionLost.
			sfs.RemoveAllEventListeners();
			sfs.Disconnect();
			
			sfs = new SmartFox();
			// Thread-safe mode queues the new connection's events for the ProcessEvents call in
			// FixedUpdate.
			sfs.ThreadSafeMode = true;
			
			sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
			sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
			sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			
			ConfigData cfg = new ConfigData();
			cfg.Host = host;
			cfg.Port = port;
			cfg.Zone = otherZone;
			// Stored so OnLogin can report the online state with this server ID.
			GameUserData.SetGameServerId(gameServerId);
			
			sfs.Connect(cfg);
        }
        
		void OnConnection(BaseEvent evt)
		{
			if ((bool)evt.Params["success"])
			{
				// The new connection is published here, before login, so ConnectionManager and
				// later scenes use it.
				ConnectionManager.Connection = sfs;
				string pass = Util.CalculateMD5Hash(GameUserData.GetPassword());
				
				ISFSObject pms = SFSObject.NewInstance();
				pms.PutUtfString("type", GameUserData.GetLoginType());
				pms.PutInt("version", GameConfig.CLIENT_VERSION);
				// Social logins also send the social ID and display name; the plain "login" type
				// sends only name, type, version and hashed password.
				if(GameUserData.GetLoginType() != "login")
				{
					pms.PutUtfString("socialID", GameUserData.GetSocialID());
					pms.PutUtfString("displayName", GameUserData.GetSocialName());
				}
				// The MD5 hash of the stored password is sent in the params, while the
				// LoginRequest itself carries the stored password.
				pms.PutUtfString("pass", pass);

				// A pending invitation logs in straight into the invited zone; otherwise the login
				// goes to "InitZone".
				string zoneLogin = (invitationZone == string.Empty) ? "InitZone" : invitationZone;
				
				sfs.Send( new LoginRequest( GameUserData.GetUserName(), GameUserData.GetPassword(), zoneLogin, pms));
			}
			else
			{
				modalPanel.Show("Server quá tải. Vui lòng thử lại.");
			}
		}	

		void OnConnectionLost(BaseEvent evt)
		{
			// Returns to the login scene only when there is no logged-in user on the connection.
			if(sfs.MySelf == null)
			{
				AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
			}
		}
		
		void OnLogin(BaseEvent evt)
		{			
			StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE, GameUserData.GetGameServerId()));
			// The login flow continues in the GET_USER_INFO reply, which decides whether to join a
			// room, change scene or join the lobby.
			GetUserInfo();
			if(invitationZone != string.Empty)
			{
				// After a reconnect for an invitation, the title and the stored game name take the
				// invited game's name.
				txtGameName.text = invitationGameName;
				GameUserData.SetEnterGame(invitationGameName);
			}
		}
		
		void OnLoginError(BaseEvent evt)
		{
			sfs.Disconnect();
		}
		
		public void btnNapTien_Click()
		{
			CasinoNapTien nt = GameObject.FindGameObjectWithTag("NapTienDialog").GetComponent<CasinoNapTien>();
			nt.isCanvasOverlay = false;
			nt.Show();
		}
		
		public void PlayRandom(string groupId, double cash)
		{
			Waiting.Start();
			
			ISFSObject pms = SFSObject.NewInstance();
			pms.PutUtfString ("zonename", sfs.CurrentZone);
			// The "isplayrandom" flag marks this request so a failure reply can be told apart in
			// the USER_JOIN_ROOM branch.
			pms.PutBool ("isplayrandom", true);
			pms.PutUtfString ("randomGroupName", groupId);
			pms.PutDouble ("betCash", cash);
			pms.PutUtfString ("currencyCode", currencyCode);
			
			ConnectionManager.SendRequest ("USER_JOIN_ROOM", pms);
		}
		
		public void JoinRoomLobbySuccess(ISFSObject pms)
		{
			// Both keys must be present; type 0 shows a dialog with a close callback, plus a
			// top-up button when the reason text contains the insufficient-funds phrase, and type
			// 1 shows a plain dialog.
			if(pms.ContainsKey("UserForceLeave") && pms.ContainsKey("UserForceLeaveReason"))
			{
				string leaveReason = pms.GetUtfString("UserForceLeaveReason");
				int forceLeaveType = pms.GetInt("UserForceLeave");
				
				if(forceLeaveType == 0)
				{
					if(leaveReason.Contains("Số tiền của bạn không đủ"))
					{
						modalPanel.Show (leaveReason, "Thông báo", false, "Đóng", "Nạp tiền", ForceLeaveModalClose, ForceLeaveModalNapTien);
					}else
					{
						modalPanel.Show (leaveReason, "Thông báo", false, "Đóng", ForceLeaveModalClose);
					}
				}
				else if(forceLeaveType == 1)
				{
					modalPanel.Show (leaveReason);
				}
			}
		}
		
		public void ForceLeaveModalClose()
		{
			modalPanel.ClosePanel();
		}
		
		public void ForceLeaveModalNapTien()
		{
			CasinoNapTien nt = GameObject.FindGameObjectWithTag("NapTienDialog").GetComponent<CasinoNapTien>();
			nt.isCanvasOverlay = false;
			nt.Show();
		}
		
		void OnRoomJoinError(BaseEvent evt)
		{
			modalPanel.Show((string)evt.Params["errorMessage"]);
		}
		
		#region Lời mời
		void OnInvitation(BaseEvent evt)
		{
			// Invitations are ignored when the user blocks invites, so nothing pending is stored.
			if(!GameUserData.IsBlockInvite())
			{
				Invitation invitation = evt.Params["invitation"] as Invitation;
				string msg = invitation.Params.GetUtfString("msg");
				
				invitationZone = invitation.Params.GetUtfString("zone_name");
				invitationGameName = invitation.Params.GetUtfString("gameName");
				invitationRoomID = invitation.Params.GetInt("roomID");
				invitationRoomPassword = invitation.Params.GetUtfString("password");
				invitationGameServerId = (!invitation.Params.ContainsKey("game_server_id")) ? Config.SFS_DEFAULT_HOST : invitation.Params.GetUtfString("game_server_id");
				invitationHost = (!invitation.Params.ContainsKey("host")) ? Config.SFS_DEFAULT_HOST : invitation.Params.GetUtfString("host");
				invitationPort = (!invitation.Params.ContainsKey("port")) ? Config.SFS_DEFAULT_TCP_PORT : invitation.Params.GetInt("port");
				
				modalPanel.Show (msg, string.Empty, false, "Đồng Ý", "Bỏ Qua", InvitationOK, InvitationCancel);
			}
		}
		
		void InvitationOK()
		{
			// A host that is neither the default nor the user's stored host is replaced by the
			// default host and port before any reconnect.
			if((invitationHost != Config.SFS_DEFAULT_HOST) && (invitationHost != GameUserData.GetSfsHost()))
			{
				invitationHost = Config.SFS_DEFAULT_HOST;
				invitationPort = Config.SFS_DEFAULT_TCP_PORT;
			}
			// An invitation to another zone goes through a new connection and login; the
			// GET_USER_INFO reply then sees the pending zone and calls InvitationJoinRoom.
			if((invitationZone != string.Empty) && (invitationZone != sfs.CurrentZone))
			{
				JoinOtherZone(invitationZone, invitationHost, invitationPort, invitationGameServerId);
			}
			else
			{
				InvitationJoinRoom();
			}
		}
		
		void InvitationJoinRoom()
		{
			Waiting.Start();
			
			ISFSObject pms = SFSObject.NewInstance();
			// After a reconnect, CurrentZone is already the invited zone, so the request goes to
			// that zone.
			pms.PutUtfString ("zonename", sfs.CurrentZone);
			pms.PutInt ("roomid", invitationRoomID);
			pms.PutUtfString ("userID", GameUserData.GetUserID());
			pms.PutUtfString ("currencyCode", currencyCode);
			// The password is sent only when the invitation carried one.
			if(!string.IsNullOrEmpty(invitationRoomPassword))
			{
				pms.PutUtfString ("password", invitationRoomPassword);
			}
			
			ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
			
			// The pending invitation is cleared after sending, so a later user-info reply does not
			// join it again; host, port and server ID are left as they are.
			modalPanel.ClosePanel();
			invitationRoomPassword = string.Empty;
			invitationRoomID = -1;
			invitationZone = string.Empty;
			invitationGameName = string.Empty;
		}
		
		void InvitationCancel()
		{
			modalPanel.ClosePanel();
			// Clears the same fields as InvitationJoinRoom, so invitationZone is empty and later
			// logins go to the default zone.
			invitationRoomPassword = string.Empty;
			invitationRoomID = -1;
			invitationZone = string.Empty;
			invitationGameName = string.Empty;           
		}
		#endregion

		public void GetUserInfo()
		{
			Waiting.Start();
			
			ISFSObject pms = SFSObject.NewInstance();
			// The reply is handled in the GET_USER_INFO branch of OnResponse, which also stops the
			// waiting indicator.
			pms.PutUtfString("token", GameUserData.GetUserToken());
			
			ConnectionManager.SendRequest ("GET_USER_INFO", pms);			
		}
		
		public void BindUserInfo()
        {
            // Reads user variables on sfs.MySelf, so this needs a logged-in connection; Awake only
            // calls it after checking ConnectionManager.
            txtPlayerName.text = sfs.MySelf.GetVariable("DisplayName").GetStringValue();
			
			avatarPlayer.sprite = Resources.Load<Sprite> ("Sprites/Avatar/" + sfs.MySelf.GetVariable("UserAvatar").GetStringValue());

			txtUserCashTien1.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash").GetDoubleValue());
			txtUserCashTien2.text = Commons.GetFriendlyNumber(sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue());


			// Only fills a missing stored currency: a positive UserCash picks gold, otherwise
			// silver, e.g. a balance of 0 gives silver.
			if (string.IsNullOrEmpty (GameUserData.GetSelectedCurrency ())) {
				GameUserData.SetSelectedCurrency (sfs.MySelf.GetVariable ("UserCash").GetDoubleValue () > 0 ? "gold" : "silver");
			}

			txtPlayerVipName.text = sfs.MySelf.GetVariable("UserVipName").GetStringValue();
		}
		
		private void LoadRoom()
		{
			// Listeners are removed before handing over, so this controller no longer handles the
			// connection's events after the table scene loads.
			sfs.RemoveAllEventListeners();
			ConnectionManager.Connection = sfs;
			Util.LoadTableGame(sfs.CurrentZone);
		}
		
		public void JoinLobbyRoom()
		{
			Waiting.Start();
			
			ISFSObject pms = SFSObject.NewInstance();
			pms.PutUtfString ("zonename", sfs.CurrentZone);
			// Room ID -1 with islobby true asks for the zone's lobby; the reply comes back as
			// USER_JOIN_ROOM with islobby set.
			pms.PutInt ("roomid", -1);
			pms.PutBool ("islobby", true);
			pms.PutUtfString ("currencyCode", currencyCode);
			
			ConnectionManager.SendRequest ("USER_JOIN_ROOM", pms);
		}
		
		IEnumerator TryReconnect()
		{
            // Each pass counts down by the frame time and yields once per frame until the
            // room-type flag becomes true.
            while (!isLoadRoomTypeSuccess)
			{
				_timeReconnectCountDown = _timeReconnectCountDown - Time.deltaTime;
				// Trace: the countdown hits zero after 20 seconds, a GetUserInfo retry is sent and
				// the counter becomes 1; on the next pass this branch stops the coroutine through
				// its stored handle and shows the failure dialog that leads to BackLoginScreen.
				if (reconectTime >= 1)
				{
					if (reconnectCoroutine != null)
					{
						StopCoroutine(reconnectCoroutine);
					}
					
					modalPanel.Show ("Kết nối server thất bại. Vui lòng thử lại.", "Lỗi đăng nhập", false, "Đóng", BackLoginScreen);
				}
				else if (_timeReconnectCountDown <=  0)
				{
					reconectTime++;
					_timeReconnectCountDown = 20;
					GetUserInfo();
				}

                yield return null;
            }
		}
		
		private void BackLoginScreen()
		{
			// Listeners come off before the disconnect, so OnConnectionLost is not triggered on
			// the way out.
			sfs.RemoveAllEventListeners();
			sfs.Disconnect();
			ConnectionManager.Connection = sfs;
			AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
		}
		
		/// <summary>
		/// Kiem tra mail chua doc
		/// </summary>
		public void CheckEmailUnread()
		{
			// Sends the "countunread" action to GET_EMAIL_LIST.
			ISFSObject pms = SFSObject.NewInstance();
			pms.PutUtfString("emailAction", "countunread");
			ConnectionManager.SendRequest ("GET_EMAIL_LIST", pms);
		}
		
		// cac su kien xu ly
		#region Su kien xu ly
		public void btnHuongDan_Click()
		{
		}
		#endregion
		
		#region BUTTON EVENTS
		private void OnPublicMessage(BaseEvent evt)
		{
			// The sender's name becomes the chat line's label.
			User sender = (User)evt.Params["sender"];
			string message = (string)evt.Params["message"];
            AddTextChat(sender.Name, message);
		}
		#endregion

        /// <summary>
		/// Bat bat su su kien chat
		/// </summary>
		public void chatEnter()
		{
			// Empty input is not sent; the box is cleared after sending.
			if(!string.IsNullOrEmpty(inputChat.text))
			{
				sfs.Send(new PublicMessageRequest(inputChat.text));
				inputChat.text = string.Empty;
			}
        }
        public void AddTextChat(string name, string val)
        {
			// Messages up to 17 characters use the short prefab and longer ones the long-text
			// prefab, e.g. 17 characters gives chatItem and 18 gives chatItemLongText.
			GameObject newChat = (val.Length <= 17) ? (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItem")) : (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItemLongText"));
            ChatEntity chatItem = newChat.GetComponent<ChatEntity>();
            chatItem.playerName.text = name;
            chatItem.chatText.text = val;
            newChat.transform.SetParent(RectChatContent.transform);
			// After reparenting, scale and local z are reset so the item sits flat in the content
			// area.
			newChat.transform.localScale = new Vector3(1,1,0);
			Vector3 localPos = newChat.transform.localPosition;
			localPos.z = 0;
			newChat.transform.localPosition = localPos;
            // Gives the scroll view a vertical velocity of 1000 so it moves once a line is added.
            scrollChat.velocity = new Vector2(0, 1000);
        }

		public void btnSetting_Click()
        {
            // The settings dialog opens with its overlay flag set to true, where the top-up dialog
            // above uses false.
            settingDialog.isCanvasOverlay = true;
            settingDialog.Show();
        }
    }
}
