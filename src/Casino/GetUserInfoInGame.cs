/*
 * Shows a popup with another player's profile during a game. Show sends a GET_USER_INFO extension
 * request over the SmartFox connection, and ResponseReceived passes a successful reply to
 * LoadInfo, which fills in the avatar, star rating, cash and play statistics. A 15-second
 * coroutine acts as a timeout: LoadInfo stops it, and if it runs out it closes the panel with a
 * busy message. The same panel lets a room owner kick the player after confirming, and lets the
 * viewer send, cancel or accept a friend request. Start must find an initialized connection before
 * Show is used, because Show reads sfs.
 */
using System.Collections;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Casino
{
	public class GetUserInfoInGame : MonoBehaviour
	{
		public GameObject PanelHolder;
		public Image imgAvatarInfo;
		public GameObject StarHolder;
		public Text txtVipName;
		public Text txtUserID;
		public Text txtDisplayName;
		public Text txtLevel;
		public Text txtSex;
		public Text txtUserCash;
		public Text txtUserCashS;
		public Text txtWinRate;
		public Text txtTotalPlay;
		public Text lblLevel;
		public Button btnKickUser;
		public Button btnFriend;

		private SmartFox sfs;
		/// <summary>
		/// The name of the player being shown, used as a cache key: Show only requests data when
		/// the name changes. It is cleared on Start and on timeout so the next Show fetches again.
		/// Because it is static, all instances share it.
		/// </summary>
		private static string _userName = string.Empty;
		private static string _userID = string.Empty;
		private static string _userDisplayName = string.Empty;
		private static string _gameName = string.Empty;
		private static int getCount = 0;
		/// <summary>
		/// Holds the running timeout coroutine so that a new request or an arriving reply can stop
		/// it.
		/// </summary>
		private static Coroutine cGetInfo;

		public string GameName
		{
			set { _gameName = value; }
		}

		private void Awake()
		{
			// Keeps the player loop, and with it coroutines and event handling, running while the
			// application is out of focus.
			Application.runInBackground = true;
		}

		void Start()
		{
			if (ConnectionManager.IsInitialized)
			{
				sfs = ConnectionManager.Connection;
			}
			else
			{
				// With no connection the scene goes back to login and no listener is added. sfs
				// stays null, so OnDestroy skips the removal.
				SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
				return;
			}

			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
			_userName = string.Empty;
			Clear();
		}

		void OnDestroy()
		{
			if (sfs != null)
				sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
		}

		private void ResponseReceived(BaseEvent evt)
		{
			// The waiting indicator is stopped before status is checked, so it clears on failure
			// too. On a failed GET_USER_INFO the timeout coroutine is not stopped and still closes
			// the panel after 15 seconds.
			string cmd = (string)evt.Params["cmd"];
			if (cmd == "GET_USER_INFO" || cmd == "KICK_USER")
				Waiting.Stop();
			SFSObject pars = (SFSObject)evt.Params["params"];
			bool success = pars.GetBool("status");

			if (!success) return;

			switch (cmd)
			{
				case "GET_USER_INFO":
					{
						LoadInfo(pars);
						break;
					}
				case "KICK_USER":
					{
						KickSuccess(pars);
						break;
					}
				default:
					break;
			}
		}

		public void Close_OnClick()
		{
			StartCoroutine(Hide());
		}
		public void Kick_OnClick()
		{
			ModalPanel panel = ModalPanel.Instance();
			panel.Opacity = 0.2f;
			panel.Show("Bạn muốn kick người này?", string.Empty, false, "Đồng ý", "Bỏ qua", KickConfirm, null);
		}

		public void Friend_OnClick()
		{
			// The viewer's own ID, star and avatar come from their SmartFox user variables. The
			// relation with _userID picks the action: a friend or a pending request is deleted, a
			// non-friend is sent a request, and an awaiting acceptance is accepted. The panel
			// hides in every case.
			string uid = sfs.MySelf.GetVariable("UserID").GetStringValue();
			string userName = sfs.MySelf.Name;
			float userStar = (float)sfs.MySelf.GetVariable("Star").GetDoubleValue();
			string userAvatar = sfs.MySelf.GetVariable("UserAvatar").GetStringValue();
			if (UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_FRIEND || UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_REQUEST_AWAIT)
			{
				StartCoroutine(UserFriends.FriendsAction(uid, _userID, UserFriends.USERFRIEND_ACTION_DELETE, null));
				StartCoroutine(Commons.ShowMessage("Đã gửi yêu cầu hủy kết bạn.", Vector3.zero, 3));
			}
			else if (UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_NOT_FRIEND)
			{
				UserFriends.AddFriends(uid, userName, _userID, _userName, _userDisplayName, userStar, userAvatar);
				StartCoroutine(Commons.ShowMessage("Đã gửi yêu cầu kết bạn.", Vector3.zero, 3));
			}
			else if (UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_ACCEPT_AWAIT)
			{
				StartCoroutine(UserFriends.FriendsAction(uid, _userID, UserFriends.USERFRIEND_ACTION_ACCEPT, null));
				StartCoroutine(Commons.ShowMessage("Đã đồng ý kết bạn.", Vector3.zero, 3));
			}
			StartCoroutine(Hide());
		}

		public void Show(string userName, bool isOwner = false, string userID = "")
		{
			// Reopening the panel for the same name keeps the data already shown and sends no
			// request.
			if (_userName != userName)
			{
				_userName = userName;
				_userID = userID;
				Clear();
				GetInfo();
			}

			PanelHolder.SetActive(true);
			// On the viewer's own profile both buttons are hidden and the panel shrinks to 230
			// high. Other players get 270, which leaves room for the button row.
			if (userName == sfs.MySelf.Name)
			{
				btnKickUser.gameObject.SetActive(false);
				btnFriend.gameObject.SetActive(false);
				PanelHolder.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(420f, 230f);
			}
			else
			{
				PanelHolder.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(420f, 270f);
				if (btnKickUser != null)
				{
					if (isOwner)
						btnKickUser.gameObject.SetActive(true);
					else
						btnKickUser.gameObject.SetActive(false);
				}
				btnFriend.gameObject.SetActive(false);
				// The label follows the relation: "cancel friend" for friends or a sent request,
				// "add friend" otherwise.
				if (UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_FRIEND || UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_REQUEST_AWAIT)
					btnFriend.GetComponentInChildren<Text>().text = "Hủy kết bạn";
				else if (UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_NOT_FRIEND || UserFriends.IsFriend(_userID) == UserFriends.RELATION_TYPE_ACCEPT_AWAIT)
					btnFriend.GetComponentInChildren<Text>().text = "Kết bạn";
			}

			GameObject panelContent = PanelHolder.transform.GetChild(0).gameObject;
			// The content pops in by scaling from zero to one over 0.3 seconds. SetAsLastSibling
			// draws it above its siblings.
			panelContent.transform.localScale = Vector3.zero;
			transform.SetAsLastSibling();
			StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.one, 0.3f, true));
		}

		public IEnumerator Hide()
		{
			GameObject panelContent = PanelHolder.transform.GetChild(0).gameObject;
			panelContent.transform.localScale = Vector3.one;
			StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.zero, 0.3f, true));
			// Waits 0.4 seconds, slightly longer than the 0.3-second shrink, so the animation
			// finishes before the panel is deactivated.
			yield return new WaitForSeconds(0.4f);
			PanelHolder.SetActive(false);
		}

		private void KickConfirm()
		{
			Waiting.Start();
			StartCoroutine(Hide());
			ISFSObject pars = SFSObject.NewInstance();
			pars.PutUtfString("userName", _userName);
			// Only the user name is sent, scoped to the last joined room. A successful reply
			// reaches KickSuccess, which shows any server message.
			sfs.Send(new ExtensionRequest("KICK_USER", pars, sfs.LastJoinedRoom));
		}

		private void KickSuccess(ISFSObject pars)
		{
			string message = pars.GetUtfString("message");
			if (!string.IsNullOrEmpty(message))
			{
				ModalPanel panel = ModalPanel.Instance();
				panel.Opacity = 0.2f;
				panel.Show(message);
			}
		}
		private void Clear()
		{
			imgAvatarInfo.sprite = new Sprite();

			for (int i = 0; i < 5; i++)
			{
				StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 0;
			}
			txtVipName.text = string.Empty;
			txtUserID.text = string.Empty;
			txtDisplayName.text = string.Empty;
			txtLevel.text = string.Empty;
			txtSex.text = string.Empty;
			txtUserCash.text = string.Empty;
			txtUserCashS.text = string.Empty;

			// For Casino_XocDia the win rate and total play fields are left alone, since LoadInfo
			// writes "---" into them for that game.
			if (_gameName == "Casino_XocDia")
				return;

			txtWinRate.text = string.Empty;
			txtTotalPlay.text = string.Empty;
		}

		private void GetInfo()
		{
			Waiting.Start();
			getCount = 1;
			if (cGetInfo != null)
				StopCoroutine(cGetInfo);
			cGetInfo = StartCoroutine(getInfo());
		}


		private IEnumerator getInfo()
		{
			ISFSObject pars = SFSObject.NewInstance();
			pars.PutUtfString("userName", _userName);
			pars.PutUtfString("userID", _userID);
			pars.PutUtfString("gameName", _gameName);
			sfs.Send(new ExtensionRequest("GET_USER_INFO", pars, sfs.LastJoinedRoom));
			getCount++;
			// If LoadInfo has not stopped this coroutine within 15 seconds, it clears _userName so
			// the next Show retries, then closes the panel and reports the server as busy.
			yield return new WaitForSeconds(15);
			_userName = string.Empty;
			Waiting.Stop();
			Close_OnClick();
			ModalPanel.Instance().Show("Server đang bận!");
		}

		public void LoadInfo(ISFSObject pars)
		{
			getCount = 0;
			if (cGetInfo != null)
				StopCoroutine(cGetInfo);
			imgAvatarInfo.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + pars.GetUtfString("userAvatar"));

			double star = pars.GetDouble("star");
			// Stars fill fractionally. For star 3.4, indexes 0 to 2 are full, index 3 gets 0.4
			// (floor 3, ceiling 4) and index 4 is empty. For 3.0, index 3 has a ceiling of 3, not
			// 4, so it gets 0.
			for (int i = 0; i < 5; i++)
			{
				if (i + 1 <= star)
					StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 1;
				else
				{
					if (i == System.Math.Floor(star) && i + 1 == System.Math.Ceiling(star))
						StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = (float)(star - System.Math.Floor(star));
					else
						StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 0;
				}
			}

			txtVipName.text = pars.GetUtfString("vipName");
			txtUserID.text = "UID: " + pars.GetUtfString("userID");
			txtDisplayName.text = pars.GetUtfString("displayName");
			int sex = pars.GetInt("sex");
			// A sex value of 2 shows the female label; any other value shows male.
			if (sex == 2)
				txtSex.text = "Nữ";
			else
				txtSex.text = "Nam";
			// N0 adds digit grouping and drops decimals, following the current culture.
			txtUserCash.text = pars.GetDouble("userCash").ToString("N0");
			txtUserCashS.text = pars.GetDouble("userCash_S").ToString("N0");

			// For Casino_XocDia, level and statistics are shown as placeholders.
			if (_gameName == "Casino_XocDia")
			{
				txtLevel.text = "LEVEL: ---";
				txtWinRate.text = "---";
				txtTotalPlay.text = "---";
				_userDisplayName = pars.GetUtfString("displayName");
				return;
			}

			txtLevel.text = "LEVEL: " + pars.GetUtfString("level");

			int totalwin = pars.GetInt("totalWin");
			int totalplay = pars.GetInt("totalPlay");

			// Zero plays shows "---" and avoids a decimal divide by zero. For 7 wins in 9 plays,
			// 700/9 = 77.78, which rounds to 78%.
			if (totalplay == 0)
				txtWinRate.text = "---";
			else
				txtWinRate.text = string.Format("{0}%", System.Math.Round((decimal)totalwin * 100 / totalplay));

			txtTotalPlay.text = totalplay.ToString();
			_userDisplayName = pars.GetUtfString("displayName");
		}

		/// <summary>
		/// Setting this to a name makes the next Show for that name skip the request.
		/// </summary>
		public static void SetUserName(string username)
		{
			_userName = username;
		}
	}
}
