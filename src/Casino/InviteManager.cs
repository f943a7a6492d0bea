/*
 * Runs an invite popup with two tabs. Tab 1 asks the server for inviteable users with a
 * GET_INVITE_LIST extension request and builds rows when the reply arrives. Tab 2 builds rows at
 * once from online friends held locally by UserFriends. Each row's button carries a prepared click
 * event that sends an invite, and the invitee's name then sits in _userInvitedList for timeReNew
 * seconds, which affects both the next user request and how friend rows are bound. Start must run
 * first: it takes the shared connection, creates the list and registers the response handler,
 * while FixedUpdate pumps the connection so replies are delivered.
 */
using System.Collections;
using System.Collections.Generic;
using Casino.Utility;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Casino
{
	/// <summary>
	/// Row data used by both tabs; userClick is built per row and later assigned as the row
	/// button's onClick, so a click invites the entry it was built for.
	/// </summary>
	[System.Serializable]
	public class InviteItem
	{
		public string userId;
		public string userName;
		public string displayName;
		public string avatar;
		public double cash;
		public UnityEngine.UI.Button.ButtonClickedEvent userClick;

	}
	public class InviteManager : MonoBehaviour
	{
		public Button btnUser;
		public Button btnFriend;
		public GameObject _panelContent;
		public GameObject _panelUser;
		public GameObject _panelUserList;
		public GameObject _panelFriendList;
		private SmartFox sfs;

		/// <summary>
		/// Seconds a name stays in _userInvitedList after an invite; Start sets it to 120.
		/// </summary>
		private float timeReNew;
		/// <summary>
		/// Static, so a value set through GameName is shared by every InviteManager instance.
		/// </summary>
		private static string _gameName;
		/// <summary>
		/// Active tab: -1 for none after Start, 1 for users, 2 for friends; ResponseReceived builds
		/// the user list only while it is 1.
		/// </summary>
		private int tabActive;

		/// <summary>
		/// Names invited recently. The same name can appear twice if invited again before its timer
		/// ends, since RemoveInvite adds without checking and List.Remove takes out one copy.
		/// </summary>
		private List<string> _userInvitedList;
		
		public string GameName
		{
			set
			{
				_gameName = value;
			}
		}

		private void Awake()
		{
			// Keeps the game loop running without focus, so FixedUpdate keeps draining network
			// events.
			Application.runInBackground = true;
		}
		void Start()
		{
			// Without an initialized connection the scene returns to login and the rest of setup
			// is skipped, leaving sfs null.
			if (ConnectionManager.IsInitialized)
				sfs = ConnectionManager.Connection;
			else
			{
				AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
				return;
			}

			ScrollRect scroll = _panelUserList.transform.parent.GetComponent<ScrollRect>();
			scroll.ScrollToBottom();
			_userInvitedList = new List<string>();
			timeReNew = 120;
			tabActive = -1;
			// Every extension response passes through ResponseReceived, which acts only on
			// GET_INVITE_LIST.
			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
		}

		private void ResponseReceived(BaseEvent evt)
		{
			// The waiting indicator stops on any response, whatever its command or status.
			Waiting.Stop();

			string cmd = (string)evt.Params["cmd"];
			SFSObject pars = (SFSObject)evt.Params["params"];
			bool success = pars.GetBool("status");

			// A false status drops the reply without rebuilding, so the previous rows stay.
			if (!success) return;

			switch (cmd)
			{
				case "GET_INVITE_LIST":
					{
						// A reply arriving after a switch to the friends tab is discarded.
						if (tabActive == 1)
							LoadUserList(pars);
						break;
					}
				default:
					break;
			}
		}

		private void FixedUpdate()
		{
			// SmartFox queues events until ProcessEvents is called; without this ResponseReceived
			// would never run.
			if (sfs != null)
				sfs.ProcessEvents();
		}

		#region Tab Inviter

		/// <summary>
		/// When the tab changes, restores the previous tab's sprite and runs MoveObjectToPos on its
		/// panel with target (0, 1, 0). It then always highlights and reloads the requested tab,
		/// even if already active, so calling ActiveTab(1) twice sends two GET_INVITE_LIST
		/// requests.
		/// </summary>
		public void ActiveTab(int tab)
		{
			if (tabActive != tab)
			{
				switch (tabActive)
				{
					case 1:
						btnUser.image.sprite = Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L");
						StartCoroutine(Commons.MoveObjectToPos(_panelUserList, _panelUserList.transform.position, new Vector3(0f, 1f), 0.3f, true));
						break;
					case 2:
						btnFriend.image.sprite = Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R");
						StartCoroutine(Commons.MoveObjectToPos(_panelFriendList, _panelFriendList.transform.position, new Vector3(0f, 1f), 0.3f, true));
						break;
					default:
						break;
				}
			}
			tabActive = tab;
			// Both tabs share the ScrollRect on _panelUser; pointing its content at the active
			// list makes scrolling move that list.
			ScrollRect scroll = _panelUser.GetComponent<ScrollRect>();
			switch (tabActive)
			{
				case 1:
					btnUser.image.sprite = Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L-active");
					scroll.content = _panelUserList.GetComponent<RectTransform>();
					// The request goes out before the panel animation; rows appear only when the
					// server replies.
					GetUserList();
					StartCoroutine(Commons.MoveObjectToPos(_panelUserList, _panelUserList.transform.position, Vector3.one, 0.3f, true));

					break;
				case 2:
					btnFriend.image.sprite = Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R-active");
					scroll.content = _panelFriendList.GetComponent<RectTransform>();
					GetFriendList();
					StartCoroutine(Commons.MoveObjectToPos(_panelFriendList, _panelFriendList.transform.position, Vector3.one, 0.3f, true));
					break;
				default:
					break;
			}
		}
		#endregion

		/// <summary>
		/// Closes only for clicks outside the content rect. GetWorldCorners puts bottom-left at
		/// index 0 and top-right at index 2, compared with the mouse position in screen pixels;
		/// e.g. corners (100,50) and (500,400) with a click at (600,200) fails the x test, so Hide
		/// starts.
		/// </summary>
		public void InviteHide_OnClick()
		{
			RectTransform _panelContentRect = _panelContent.transform.GetChild(0).GetComponent<RectTransform>();
			Vector2 pos = Input.mousePosition;
			Vector3[] corners = new Vector3[4];
			_panelContentRect.GetWorldCorners(corners);
			if (pos.x < corners[0].x || pos.x > corners[2].x || pos.y < corners[0].y || pos.y > corners[2].y)
				StartCoroutine(Hide());
		}
		public void InviteClose_OnClick()
		{
			StartCoroutine(Hide());
		}

		/// <summary>
		/// Sends the names still in _userInvitedList as an invitedList array, empty if none, with
		/// GET_INVITE_LIST to the last joined room; the reply comes back later through
		/// ResponseReceived.
		/// </summary>
		private void GetUserList()
		{
			ISFSArray userInvitedSFSArray = new SFSArray();
			for (int i = 0; i < _userInvitedList.Count; i++)
			{
				userInvitedSFSArray.AddUtfString(_userInvitedList[i]);
			}
			ISFSObject pars = SFSObject.NewInstance();
			pars.PutSFSArray("invitedList", userInvitedSFSArray);
			SmartFox sfs = ConnectionManager.Connection;
			sfs.Send(new ExtensionRequest("GET_INVITE_LIST", pars, sfs.LastJoinedRoom));
		}

		/// <summary>
		/// Rebuilds the user tab from the reply's inviteList: old rows are destroyed, one
		/// InviteItem is made per entry, and BindUserList instantiates them.
		/// </summary>
		private void LoadUserList(SFSObject pars)
		{
			int count = _panelUserList.transform.childCount - 1;
			// Destroy is deferred to the end of the frame, so old rows are still children while
			// new ones are added here.
			for (int i = count; i >= 0; i--)
			{
				GameObject.Destroy(_panelUserList.transform.GetChild(i).gameObject);
			}

			ISFSArray invite = pars.GetSFSArray("inviteList");
			List<InviteItem> inviteList = new List<InviteItem>();
			for (int i = 0; i < invite.Count; i++)
			{
				var resObj = invite.GetSFSObject(i);
				InviteItem userItem = new InviteItem();
				userItem.userName = resObj.GetUtfString("userName");
				userItem.displayName = resObj.GetUtfString("displayName");
				userItem.avatar = resObj.GetUtfString("userAvatar");
				userItem.cash = resObj.GetDouble("userCash");
				userItem.userClick = new Button.ButtonClickedEvent();
				// resObj is declared inside the loop, so each lambda captures its own entry.
				userItem.userClick.AddListener(() => { DoUserInvite(resObj); });
				inviteList.Add(userItem);
			}

			BindUserList(inviteList);
		}
		/// <summary>
		/// Rows are named after userName so DoUserInvite can find the clicked row with
		/// transform.Find.
		/// </summary>
		private void BindUserList(List<InviteItem> inviteList)
		{
			for (int i = 0; i < inviteList.Count; i++)
			{
				GameObject inviteEntity = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/InviteEntity"));
				inviteEntity.name = inviteList[i].userName;
				inviteEntity.GetComponent<InviteEntity>().Set(inviteList[i].avatar, inviteList[i].displayName, inviteList[i].cash);
				// Replaces the prefab's onClick event outright instead of adding a listener.
				inviteEntity.GetComponent<Button>().onClick = inviteList[i].userClick;
				inviteEntity.transform.SetParent(_panelUserList.transform);
				inviteEntity.transform.localScale = new Vector3(1f, 1f);
			}
			// Waits 0.3 s, the same duration ActiveTab passes to the panel animation, before
			// scrolling to the top.
			StartCoroutine(ScrollToTop());
		}

		/// <summary>
		/// Builds the friend tab locally with no server request, from friends that UserFriends
		/// reports with friend relation and online state.
		/// </summary>
		private void GetFriendList()
		{
			int count = _panelFriendList.transform.childCount - 1;
			for (int i = count; i >= 0; i--)
			{
				GameObject.Destroy(_panelFriendList.transform.GetChild(i).gameObject);
			}
			List<UserEntity> friendsOnline = UserFriends.GetFriendsByRelationTypeAndState(UserFriends.RELATION_TYPE_FRIEND, UserFriends.USER_STATE_ONLINE);
			List<InviteItem> inviteList = new List<InviteItem>();
			for (int i = 0; i < friendsOnline.Count; i++)
			{
				InviteItem userItem = new InviteItem();
				// Row key falls back to userId when username is empty, e.g. username "" and userId
				// "u7" give a row named u7; DoFriendInvite and _userInvitedList use this same key.
				userItem.userName = !string.IsNullOrEmpty(friendsOnline[i].username) ? friendsOnline[i].username : friendsOnline[i].userId;
				userItem.displayName = friendsOnline[i].displayName;
				userItem.avatar = friendsOnline[i].avatar;
				userItem.userId = friendsOnline[i].userId;
				userItem.userClick = new Button.ButtonClickedEvent();
				// userItem is declared inside the loop, so each lambda captures that friend's id
				// and name.
				userItem.userClick.AddListener(() => { DoFriendInvite(userItem.userId, userItem.userName); });
				inviteList.Add(userItem);
			}
			BindFriendList(inviteList);
		}

		/// <summary>
		/// Only a non-empty string from CheckInviteFriend leads to SendInviteRequest with that
		/// string, hiding the row's child 2 and blocking frName for timeReNew seconds; null or
		/// empty does nothing.
		/// </summary>
		private void DoFriendInvite(string frID, string frName)
		{
			StartCoroutine(UserFriends.CheckInviteFriend(frID, (callback) =>
			{
				if (callback != null && !string.IsNullOrEmpty(callback))
				{
					StartCoroutine(UserFriends.SendInviteRequest(callback));

					Transform frItem = _panelFriendList.transform.Find(frName);
					if (frItem != null)
					{
						// Same child index 2 that BindFriendList switches on for friends not yet
						// invited.
						frItem.transform.GetChild(2).gameObject.SetActive(false);
					}
					StartCoroutine(RemoveInvite(frName));
				}
			}));
		}

		/// <summary>
		/// Friend rows pass -1 as cash. Avatars without the substring "avatar" get it prefixed: "3"
		/// becomes "avatar3", while "avatar3" is kept.
		/// </summary>
		private void BindFriendList(List<InviteItem> inviteList)
		{
			for (int i = 0; i < inviteList.Count; i++)
			{
				GameObject inviteEntity = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/InviteEntity"));
				inviteEntity.name = inviteList[i].userName;
				inviteEntity.GetComponent<InviteEntity>().Set(!inviteList[i].avatar.Contains("avatar") ? "avatar" + inviteList[i].avatar : inviteList[i].avatar, inviteList[i].displayName, -1);
				// Friends still in _userInvitedList get no prepared click event and have child 2
				// hidden until RemoveInvite drops their name.
				if (!_userInvitedList.Contains(inviteList[i].userName))
				{
					inviteEntity.GetComponent<Button>().onClick = inviteList[i].userClick;
					inviteEntity.GetComponent<Button>().transform.GetChild(2).gameObject.SetActive(true);
				}
				else
				{
					inviteEntity.GetComponent<Button>().transform.GetChild(2).gameObject.SetActive(false);
				}
				inviteEntity.transform.SetParent(_panelFriendList.transform);
				inviteEntity.transform.localScale = new Vector3(1f, 1f);
			}

			StartCoroutine(ScrollToTop());
		}

		/// <summary>
		/// Sends SEND_INVITE_REQUEST with the invitee's zone_name and userName plus an inviteParam
		/// object holding what is needed to join this table: message, host, port, room id, room
		/// password and game name.
		/// </summary>
		private void DoUserInvite(ISFSObject userInfo)
		{
			ISFSObject pars = SFSObject.NewInstance();
			pars.PutUtfString("zone_name", userInfo.GetUtfString("zone_name"));
			pars.PutUtfString("userName", userInfo.GetUtfString("userName"));
			string _game_name = Util.GetGameName(sfs.CurrentZone);
			string _currencyCode = sfs.LastJoinedRoom.GetVariable("currencyCode").GetStringValue();
			// Any currency code other than "gold" is shown as Chip.
			string currencyName = _currencyCode == "gold" ? "Gold" : "Chip";
			// Host and port come from the player's own user variables when present, else the
			// Config defaults.
			string _host = sfs.MySelf.ContainsVariable("UserGameHost") ? sfs.MySelf.GetVariable("UserGameHost").GetStringValue() : Config.SFS_DEFAULT_HOST;
			int _port = sfs.MySelf.ContainsVariable("UserGamePort") ? sfs.MySelf.GetVariable("UserGamePort").GetIntValue() : Config.SFS_DEFAULT_TCP_PORT;
			ISFSObject inviteParam = SFSObject.NewInstance();
			// Message arguments: own DisplayName, the game name from the current zone, the room's
			// cash variable and the currency name.
			inviteParam.PutUtfString("msg", string.Format("{0} mời bạn chơi {1} mức cược {2} {3}", sfs.MySelf.GetVariable("DisplayName").GetStringValue(), _game_name, sfs.LastJoinedRoom.GetVariable("cash").Value, currencyName));
			inviteParam.PutUtfString("host", _host);
			inviteParam.PutInt("port", _port);
			inviteParam.PutInt("roomID", sfs.LastJoinedRoom.Id);
			inviteParam.PutUtfString("password", sfs.LastJoinedRoom.GetVariable("password").Value.ToString());
			inviteParam.PutUtfString("gameName", _game_name);
			pars.PutSFSObject("inviteParam", inviteParam);
			sfs.Send(new ExtensionRequest("SEND_INVITE_REQUEST", pars, sfs.LastJoinedRoom));

			// Unlike friend rows, the user row is destroyed; its name is recorded so the next
			// GET_INVITE_LIST sends it in invitedList.
			Transform frItem = _panelUserList.transform.Find(userInfo.GetUtfString("userName"));
			if (frItem != null)
			{
				Destroy(frItem.gameObject);
			}
			StartCoroutine(RemoveInvite(userInfo.GetUtfString("userName")));
		}

		public void Show()
		{
			StartCoroutine(_show());
		}
		/// <summary>
		/// Waits 0.4 s after starting the 0.3 s shrink toward Vector3.zero so it can finish before
		/// deactivation. As an IEnumerator it does nothing unless started as a coroutine, as both
		/// click handlers do.
		/// </summary>
		public IEnumerator Hide()
		{
			_panelContent.transform.localScale = Vector3.one;
			StartCoroutine(Commons.MoveObjectToPos(_panelContent.transform.GetChild(0).gameObject, _panelContent.transform.GetChild(0).position, Vector3.zero, 0.3f, true));
			yield return new WaitForSeconds(0.4f);
			_panelContent.SetActive(false);
		}
		/// <summary>
		/// Moves this object last among its siblings, waits for the grow animation to finish, then
		/// activates tab 1, so the first user request goes out only once the popup is open.
		/// </summary>
		IEnumerator _show()
		{
			_panelContent.SetActive(true);
			_panelContent.transform.GetChild(0).localScale = Vector3.zero;
			transform.SetAsLastSibling();
			yield return StartCoroutine(Commons.MoveObjectToPos(_panelContent.transform.GetChild(0).gameObject, _panelContent.transform.GetChild(0).position, Vector3.one, 0.3f, true));
			ActiveTab(1);
		}
		IEnumerator ScrollToTop()
		{
			yield return new WaitForSeconds(0.3f);
			ScrollRect scroll = _panelUser.GetComponent<ScrollRect>();
			scroll.ScrollToTop();
		}
		/// <summary>
		/// Blocks username for timeReNew seconds, then removes one copy of it.
		/// </summary>
		IEnumerator RemoveInvite(string username)
		{
			Commons.WriteLog(username);
			_userInvitedList.Add(username);
			yield return new WaitForSeconds(timeReNew);
			_userInvitedList.Remove(username);
		}
	}
}
