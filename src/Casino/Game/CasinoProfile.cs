/*
 * Drives a Unity player-profile dialog over a SmartFoxServer connection: it shows account details,
 * edits display name, mobile and email, changes the login or trade password, creates a username,
 * picks an avatar and lists per-game records. Awake takes the shared connection and registers
 * ResponseReceived for extension responses, and FixedUpdate pumps the queued events so that
 * callback runs on the main thread. Button handlers check input, start the Waiting indicator and
 * send a named extension request. ResponseReceived stops the indicator, shows the server message
 * on failure, and otherwise routes by command name to a success handler that updates labels and
 * closes the form.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine.UI;
using System.Collections.Generic;
using Casino.Utility;

namespace Casino.Game {
public class CasinoProfile : MonoBehaviour
{
	//chi tiết - update email phone
	public GameObject PanelHolder;
	public GameObject PanelContentHolder;


	/// <summary>
	/// These three buttons switch as a group: an account with no username sees only btnCreateUser,
	/// any other account sees only the other two.
	/// </summary>
	public Button btnChangeInfo, btnChangePass, btnCreateUser;
	public Text VipName;
	public Image imgAvatarInfo;
	public Text UserName, DisplayName, UserCash, UserCash_S, Mobile, Email, Level, UserId;
	bool hasTradePass;

	public GameObject ChangePassHolder;
	public Button btnPassSubmit;
	public Text lblOldPass, lblNewPass;
	public InputField txtOldPass, txtNewPass, txtNewPassConfirm;
	/// <summary>
	/// Chooses the request btnPassSubmit_OnClick sends: 1 is CHANGE_PASS, 2 is CREATE_TRADE_PASS, 3
	/// is CHANGE_TRADE_PASS; btnChangePass_OnClick sets it to 1.
	/// </summary>
	int passType;

	public GameObject UpdateInfoHolder;

	public InputField txtDisplayName, txtMobile, txtEmail;
	/// <summary>
	/// Display name as last loaded from the server; UpdateUserInfo_Success compares the input
	/// against it to tell whether the name was changed.
	/// </summary>
	string oldDisplayName;

	public GameObject CreateUserHolder;
	public InputField txtCreateUserName, txtCreatePass, txtCreatePassConfirm;


	public GameObject panelThanhTich;
	public RectTransform rectThanhTich;

	//common
	SmartFox sfs;

	//other
	public GameObject panelThongTin, panelAvatar;
	/// <summary>
	/// Replaced in BindAvatarTemplate by every sprite found under Resources/Sprites/Avatar.
	/// </summary>
	public Sprite[] avatarSpriteResource = {};
	/// <summary>
	/// BindAvatarTemplate calls Clear on this list, so it must already exist when Start runs.
	/// </summary>
	public List<AvatarItem> lstAvatar;
	public RectTransform panelAvatarScrollContent;

	ModalPanel modalPanel;

	/// <summary>
	/// When the connection manager is not initialized, the Login scene is loaded and the method
	/// returns before registering the listener, so sfs stays null and FixedUpdate's null check
	/// skips event processing.
	/// </summary>
	void Awake ()
	{
		modalPanel = ModalPanel.Instance ();
		if (Scripts.Network.ConnectionManager.IsInitialized)
		{
			sfs = Scripts.Network.ConnectionManager.Connection;
		}
		else
		{
			AutoFade.LoadLevel("Login");
			return;
		}

		//Register CasinoProfile PAGE callback
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
	}

	/// <summary>
	/// A pending bonus message is shown once and then cleared in ApplicationModel so later profile
	/// loads do not show it again.
	/// </summary>
	void Start() {
		if (ApplicationModel.bonusCoin > 0) {
			modalPanel.Show(ApplicationModel.messageBonusCoin);
			ApplicationModel.bonusCoin = 0;
			ApplicationModel.messageBonusCoin = string.Empty;
		}
		BindAvatarTemplate ();
	}

	void FixedUpdate ()
	{
		if (sfs != null)
			sfs.ProcessEvents ();
	}

	/// <summary>
	/// Stops the Waiting indicator for every extension response, including commands this class does
	/// not handle.
	/// </summary>
	void ResponseReceived(BaseEvent evt)
	{
		Waiting.Stop ();
		string cmd = (string)evt.Params["cmd"];
		// Commands listed here treat status false as failure; GET_USER_GAMES_RECORD is not listed,
		// so it reaches the switch whatever its status.
		List<string> lstCmd = new List<string>();
		lstCmd.Add ("CHANGE_USER_AVATAR");
		lstCmd.Add ("UPDATE_USER_INFO");
		lstCmd.Add ("GET_USER_INFO");
		lstCmd.Add ("CHANGE_PASS");
		lstCmd.Add ("CREATE_TRADE_PASS");
		lstCmd.Add ("CHANGE_TRADE_PASS");
		lstCmd.Add ("CREATE_USER");
		Commons.WriteLog ("ResponseReceived: " + cmd);
		SFSObject pars = (SFSObject)evt.Params["params"];
		// For example, a CHANGE_PASS reply with status false and a message shows that message and
		// returns, leaving the password form open for another try; an empty message returns
		// silently.
		if (pars.GetBool("status") == false && lstCmd.Contains(cmd)) {
			string message = pars.GetUtfString("message");
			if (!string.IsNullOrEmpty(message)) {
				modalPanel.Show (message);
			}
			return;
		}
		switch (cmd)
		{
		case "CHANGE_USER_AVATAR":
			// The new avatar name is read from the UserAvatar user variable, not from the response
			// parameters.
			imgAvatarInfo.sprite = Resources.Load <Sprite>("Sprites/Avatar/" + sfs.MySelf.GetVariable ("UserAvatar").GetStringValue());
			StartCoroutine(AvatarHide());
			break;
		case "GET_USER_INFO":
			GetUserInfo_Success(pars);
			break;
		case "UPDATE_USER_INFO":
			if (UpdateInfoHolder.activeSelf) // chỉ khi gửi từ form của hộp này (màn Games cũng gửi lệnh này)
				UpdateUserInfo_Success();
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
		case "GET_USER_GAMES_RECORD":
			StartCoroutine(BindUserGamesRecord(pars));
			break;
		default:
			break;
		}
	}

	void OnConnectionLost(BaseEvent evt) {
		reset ();
		Application.LoadLevel ("Login");
	}

	/// <summary>
	/// Sends the stored user token to the last joined room; the reply is handled by
	/// GetUserInfo_Success through ResponseReceived.
	/// </summary>
	void LoadUserInfo() {
		Waiting.Start ();
		var data = SFSObject.NewInstance ();
		data.PutUtfString ("token", GameUserData.GetUserToken());
		sfs.Send (new ExtensionRequest ("GET_USER_INFO", data, sfs.LastJoinedRoom));
	}

	/// <summary>
	/// Fills labels and edit fields from the reply and locks any field that already has a value: an
	/// empty email stays editable, a non-empty one is locked, and the display name locks when
	/// isUpdatedDisplayName is true.
	/// </summary>
	void GetUserInfo_Success(SFSObject pars) {
		Commons.WriteLog ("GetUserInfo_Success " + pars.GetUtfString("displayName"));
		string userName = pars.GetUtfString ("userName");
		//avatar 
		imgAvatarInfo.sprite = Resources.Load <Sprite> ("Sprites/Avatar/" + sfs.MySelf.GetVariable ("UserAvatar").GetStringValue ());

		UserName.text = pars.GetUtfString ("userName").ToUpper();
		DisplayName.text = pars.GetUtfString ("displayName");
		Level.text = pars.GetInt("level").ToString();
		UserId.text = pars.GetUtfString("userID");
		// "N0" prints the number with group separators and no decimals in the current culture,
		// e.g. 1234567.8 shows as 1,234,568 under en-US.
		UserCash.text = pars.GetDouble ("userCash").ToString("N0");
		UserCash_S.text = pars.GetDouble ("userCash_S").ToString("N0");
		VipName.text = pars.GetUtfString("vipName").ToUpper();
		txtDisplayName.text = pars.GetUtfString ("displayName");
		oldDisplayName = pars.GetUtfString ("displayName");
		if (pars.GetBool ("isUpdatedDisplayName"))
			txtDisplayName.interactable = false;
		Mobile.text = pars.GetUtfString ("mobile");
		txtMobile.text = pars.GetUtfString ("mobile");
		if (txtMobile.text.Length > 0) txtMobile.interactable = false;
		Email.text = pars.GetUtfString ("email");
		txtEmail.text = pars.GetUtfString ("email");
		if (txtEmail.text.Length > 0) txtEmail.interactable = false;
		// An empty userName means the account has no username yet, so only the create-user button
		// is offered.
		if (string.IsNullOrEmpty(userName)) {
			btnChangeInfo.gameObject.SetActive(false);
			btnChangePass.gameObject.SetActive(false);
			btnCreateUser.gameObject.SetActive(true);
		} else {
			btnChangeInfo.gameObject.SetActive(true);
			btnChangePass.gameObject.SetActive(true);
			btnCreateUser.gameObject.SetActive(false);
		}
		Waiting.Stop ();
	}

	/// <summary>
	/// Mirrors the values still held in the inputs into the labels and locks them, relying on the
	/// form not having been edited since submit.
	/// </summary>
	void UpdateUserInfo_Success() {
		if (txtDisplayName.text != oldDisplayName) {
			txtDisplayName.interactable = false;
			DisplayName.text = txtDisplayName.text;
		}
		if (txtMobile.text.Length > 0) {
			txtMobile.interactable = false;
			Mobile.text = txtMobile.text;
		}
		if (txtEmail.text.Length > 0) {
			txtEmail.interactable = false;
			Email.text = txtEmail.text;
		}
		modalPanel.Show("Lưu thành công");
		UpdateInfoHide ();
	}

	void ChangePass_Success() {
		modalPanel.Show("Đổi mật khẩu thành công");
		PassHide ();
	}

	void CreateTradePass_Success() {
		modalPanel.Show("Tạo mật khẩu giao dịch thành công");
		hasTradePass = true;
		PassHide ();
	}

	void ChangeTradePass_Success() {
		modalPanel.Show("Đổi mật khẩu giao dịch thành công");
		PassHide ();
	}

	/// <summary>
	/// Copies the username from the input and switches the buttons as GetUserInfo_Success does for
	/// an account with a username.
	/// </summary>
	void CreateUser_Success() {
		modalPanel.Show("Tạo tài khoản thành công");
		UserName.text = txtCreateUserName.text;
		btnChangeInfo.gameObject.SetActive(true);
		btnChangePass.gameObject.SetActive(true);
		btnCreateUser.gameObject.SetActive(false);
		CreateHide ();
	}

	public void btnUpdateInfo_OnClick() {
		UpdateInfoHolder.SetActive (true);
	}

	/// <summary>
	/// Resets the labels and all three fields each time the form opens and selects the
	/// login-password request.
	/// </summary>
	public void btnChangePass_OnClick() {
		ChangePassHolder.SetActive (true);
		lblOldPass.text = "Mật khẩu cũ";
		lblNewPass.text = "Mật khẩu mới";
		txtOldPass.text = string.Empty;
		txtNewPass.text = string.Empty;
		txtNewPassConfirm.text = string.Empty;
		passType = 1;
	}

	public void btnCreateUser_OnClick() {
		CreateUserHolder.SetActive (true);
	}

	/// <summary>
	/// A request is sent only if at least one still-editable field has text; otherwise the form
	/// just closes.
	/// </summary>
	public void btnInfoSubmit_OnClick() {
		bool submit = false;
		if ((txtDisplayName.interactable && txtDisplayName.text.Length > 0) || (txtMobile.interactable && txtMobile.text.Length > 0) || (txtEmail.interactable && txtEmail.text.Length > 0)) {
			submit = true;
		}
		if (!submit) {UpdateInfoHide ();return;}
		// Email format is checked only when the email field is editable and non-empty.
		if (txtEmail.interactable && txtEmail.text.Length > 0 && !Commons.IsEmail(txtEmail.text)) {
			modalPanel.Show("Email không đúng!");
			return;
		}
		Waiting.Start ();
		var data = SFSObject.NewInstance ();
		// All three values are sent, including fields that are locked, and sex is always sent as
		// 0.
		data.PutUtfString ("displayName", txtDisplayName.text);
		data.PutUtfString ("mobile", txtMobile.text);
		data.PutUtfString ("email", txtEmail.text);
		data.PutInt ("sex", 0);
		sfs.Send (new ExtensionRequest ("UPDATE_USER_INFO", data, sfs.LastJoinedRoom));
	}

	public void btnInfoCancel_OnClick() {
		UpdateInfoHide ();
	}

	void UpdateInfoHide() {
		UpdateInfoHolder.SetActive (false);
	}

	/// <summary>
	/// Checks run in order: old password present, new password at least 6 characters, confirmation
	/// equal; the first failure shows a message and stops. When passType is 2 the first field is
	/// treated as the login password.
	/// </summary>
	public void btnPassSubmit_OnClick() {
		if (txtOldPass.text.Length == 0) {
			if (passType == 2)
				modalPanel.Show ("Hãy nhập mật khẩu đăng nhập!");
			else
				modalPanel.Show ("Hãy nhập mật khẩu cũ!");
			return;
		}
		if (txtNewPass.text.Length < 6) {
			modalPanel.Show ("Mật khẩu phải có ít nhất 6 ký tự!");
			return;
		}
		if (txtNewPass.text != txtNewPassConfirm.text) {
			if (passType == 2)
				modalPanel.Show ("Mật khẩu xác nhận không trùng với mật khẩu giao dịch!");
			else
				modalPanel.Show ("Mật khẩu xác nhận không trùng với mật khẩu mới!");
			return;
		}
		Waiting.Start ();
		var data = SFSObject.NewInstance ();
		// Passwords leave the client only as MD5 hashes from Util.CalculateMD5Hash.
		data.PutUtfString ("oldPass", Util.CalculateMD5Hash(txtOldPass.text));
		data.PutUtfString ("newPass", Util.CalculateMD5Hash(txtNewPass.text));
		data.PutUtfString ("newPassConfirm", Util.CalculateMD5Hash(txtNewPassConfirm.text));
		if (passType == 1)
			sfs.Send (new ExtensionRequest ("CHANGE_PASS", data, sfs.LastJoinedRoom));
		else if (passType == 2)
			sfs.Send (new ExtensionRequest ("CREATE_TRADE_PASS", data, sfs.LastJoinedRoom));
		else if (passType == 3)
			sfs.Send (new ExtensionRequest ("CHANGE_TRADE_PASS", data, sfs.LastJoinedRoom));
	}

	public void btnPassCancel_OnClick() {
		PassHide ();
	}

	void PassHide() {
		ChangePassHolder.SetActive (false);
	}

	/// <summary>
	/// Same checks as the password form: non-empty username, password of at least 6 characters,
	/// matching confirmation.
	/// </summary>
	public void btnCreateSubmit_OnClick() {
		if (txtCreateUserName.text.Length == 0) {
			modalPanel.Show ("Chưa chọn username!");
			return;
		}

		if (txtCreatePass.text.Length < 6) {
			modalPanel.Show ("Mật khẩu phải ít nhất 6 ký tự!");
			return;
		}

		if (txtCreatePass.text != txtCreatePassConfirm.text) {
			modalPanel.Show ("Mật khẩu xác nhận không trùng!");
			return;
		}
		Waiting.Start ();
		var data = SFSObject.NewInstance ();
		data.PutUtfString ("userName", txtCreateUserName.text);
		data.PutUtfString ("newPass", Casino.Utility.Util.CalculateMD5Hash(txtCreatePass.text));
		data.PutUtfString ("newPassConfirm", Casino.Utility.Util.CalculateMD5Hash(txtCreatePassConfirm.text));
		sfs.Send (new ExtensionRequest ("CREATE_USER", data, sfs.LastJoinedRoom));
	}

	public void btnCreateCancel_OnClick() {
		CreateHide ();
	}

	void CreateHide() {
		CreateUserHolder.SetActive (false);
	}

	/// <summary>
	/// Removes every listener on the shared connection, not only the ones this component added.
	/// </summary>
	void reset(){
		sfs.RemoveAllEventListeners ();
	}

	/// <summary>
	/// Rebuilds the avatar picker: destroys the existing buttons, collects avatar sprites except
	/// the frame and timer sprites, then instantiates one ButtonAvatar prefab per item under
	/// panelAvatarScrollContent.
	/// </summary>
	private void BindAvatarTemplate() {
		avatarSpriteResource =  Resources.LoadAll<Sprite> ("Sprites/Avatar");
		lstAvatar.Clear ();
		// Children are destroyed from the last index down to 0; Destroy is deferred to the end of
		// the frame.
		int childCount = panelAvatarScrollContent.transform.childCount - 1;
		for (int i = childCount; i >= 0; i--)
			Destroy (panelAvatarScrollContent.transform.GetChild (i).gameObject);
		for (int i = 0; i < avatarSpriteResource.Length; i++) {
			if (avatarSpriteResource[i].name != "avatar_vien" && avatarSpriteResource[i].name != "avatar_vien_ngoai" 
				&& avatarSpriteResource[i].name != "avatarTimer") {
				// gItem is declared inside the loop, so each lambda captures its own item and
				// sends its own avatar name.
				AvatarItem gItem = new AvatarItem ();
				gItem.avatarName = avatarSpriteResource[i].name;
				gItem.changeAvatar = new Button.ButtonClickedEvent ();
				gItem.changeAvatar.AddListener (() => {
					ChangeAvatar(gItem.avatarName);
				});
				lstAvatar.Add (gItem);
			}
		}
		for (int i = 0; i < lstAvatar.Count; i++) {
			GameObject button = (GameObject)Instantiate(Resources.Load ("Prefaps/Lobby/ButtonAvatar"));
			AvatarEntity avatarEntity = button.GetComponent<AvatarEntity>();
			avatarEntity.avatarname = lstAvatar[i].avatarName;
			avatarEntity.imgAvatar.sprite = Resources.Load<Sprite> ("Sprites/Avatar/" + lstAvatar[i].avatarName);
			// The button's whole onClick event is replaced with the item's event, so a click calls
			// ChangeAvatar with that item's name.
			avatarEntity.button.onClick = lstAvatar[i].changeAvatar;
			button.transform.SetParent (panelAvatarScrollContent);
			button.transform.localScale = new Vector3 (1, 1, 0);
		}
	}

	/// <summary>
	/// Shows the avatar panel and grows its first child from scale zero to one over 0.3 seconds.
	/// </summary>
	public void ShowPanelAvatar() {
		panelAvatar.SetActive(true);
		panelAvatar.transform.GetChild(0).localScale = Vector3.zero;
		StartCoroutine(Commons.MoveObjectToPos(panelAvatar.transform.GetChild(0).gameObject, panelAvatar.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
	}

	/// <summary>
	/// Closes only when the pointer is outside the first child's rectangle; corners[0] is
	/// bottom-left and corners[2] top-right, so with corners x 100 to 500 a click at x 50 hides the
	/// panel.
	/// </summary>
	public void ClosePanelAvatar() {
		RectTransform rect = panelAvatar.transform.GetChild (0).GetComponent<RectTransform> ();
		Vector2 mousePos = Input.mousePosition;
		Vector3[] corners = new Vector3[4];
		rect.GetWorldCorners (corners);
		if (mousePos.x < corners [0].x || mousePos.x > corners [2].x ||
			mousePos.y < corners [0].y || mousePos.y > corners [2].y) {
			StartCoroutine (AvatarHide());
		}
	}

	/// <summary>
	/// The 0.4 second wait is longer than the 0.3 second shrink, so the panel is deactivated after
	/// the animation ends.
	/// </summary>
	IEnumerator AvatarHide() {
		StartCoroutine(Commons.MoveObjectToPos(panelAvatar.transform.GetChild(0).gameObject, panelAvatar.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));
		yield return new WaitForSeconds(0.4f);
		panelAvatar.SetActive(false);
	}

	/// <summary>
	/// Sent through ConnectionManager.SendRequest instead of sfs.Send; the reply reaches the
	/// CHANGE_USER_AVATAR branch of ResponseReceived.
	/// </summary>
	void ChangeAvatar(string name) {
		Waiting.Start ();
		ISFSObject data = SFSObject.NewInstance();
		data.PutUtfString ("token", GameUserData.GetUserToken());
		data.PutUtfString ("userAvatar", name);
		Scripts.Network.ConnectionManager.SendRequest ("CHANGE_USER_AVATAR", data);
	}

	/// <summary>
	/// Opens the dialog: scales PanelHolder up from zero, moves this object last among its siblings
	/// so it draws on top, and requests the user info.
	/// </summary>
	public void Show() {
		Waiting.Start ();
		modalPanel = ModalPanel.Instance ();
		GameObject _panelContent = PanelHolder;

		_panelContent.transform.localScale = Vector3.zero;
		this.transform.SetAsLastSibling ();
		StartCoroutine(Commons.MoveObjectToPos(_panelContent, _panelContent.transform.position, Vector3.one, 0.3f, true, false));
		LoadUserInfo ();
	}

	public void CloseProflieDialog()
	{
		StartCoroutine (Hide());
	}

	/// <summary>
	/// Sets the scale back to one before shrinking to zero, then deactivates PanelHolder after the
	/// 0.4 second wait.
	/// </summary>
	public IEnumerator Hide (){
		GameObject _panelContent = PanelHolder;
		_panelContent.transform.localScale = Vector3.one;
		StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject,_panelContent.transform.position, Vector3.zero, 0.3f, true, false));
		yield return new WaitForSeconds(0.4f);
		PanelHolder.SetActive(false);
	}

	/// <summary>
	/// Opens the records panel with the same grow animation and requests the records that
	/// BindUserGamesRecord will list.
	/// </summary>
	public void ShowThanhTichPanel() {
		panelThanhTich.SetActive(true);
		panelThanhTich.transform.GetChild(0).localScale = Vector3.zero;
		StartCoroutine(Commons.MoveObjectToPos(panelThanhTich.transform.GetChild(0).gameObject, panelThanhTich.transform.GetChild(0).position, Vector3.one, 0.3f, true, false));
		GetUserGamesRecord ();
	}

	public void CloseThanhTichPanel() {
		RectTransform rect = panelThanhTich.transform.GetChild (0).GetComponent<RectTransform> ();
		Vector2 mousePos = Input.mousePosition;
		Vector3[] corners = new Vector3[4];
		rect.GetWorldCorners (corners);
		if (mousePos.x < corners [0].x || mousePos.x > corners [2].x ||
			mousePos.y < corners [0].y || mousePos.y > corners [2].y) {
			StartCoroutine (HideThanhTichPanel());
		}
	}

	/// <summary>
	/// Unlike CloseThanhTichPanel, this closes the records panel without checking where the pointer
	/// is.
	/// </summary>
	public void CloseThanhTich() {
		StartCoroutine (HideThanhTichPanel());
	}

	IEnumerator HideThanhTichPanel() {
		StartCoroutine(Commons.MoveObjectToPos(panelThanhTich.transform.GetChild(0).gameObject, panelThanhTich.transform.GetChild(0).position, Vector3.zero, 0.3f, true, false));
		yield return new WaitForSeconds(0.4f);
		panelThanhTich.SetActive(false);
	}

	void GetUserGamesRecord() {
		Waiting.Start ();
		ISFSObject data = SFSObject.NewInstance();
		// The user id comes from the UserID user variable of the current user.
		data.PutUtfString ("userID", sfs.MySelf.GetVariable ("UserID").GetStringValue ());
		sfs.Send (new ExtensionRequest ("GET_USER_GAMES_RECORD", data, sfs.LastJoinedRoom));
	}

	/// <summary>
	/// Clears the old rows, parses the "result" string as a JSON array and creates one btnThanhTich
	/// row per element; the final wait only delays the end of the coroutine.
	/// </summary>
	IEnumerator BindUserGamesRecord(ISFSObject pars) {
		foreach (Transform child in rectThanhTich.transform) {
			Destroy (child.gameObject);
		}
		// This empty array is replaced by the parsed result on the next line.
		JSONArray jArr = new JSONArray ();
		jArr = JSON.Parse(pars.GetUtfString("result")).AsArray;
		for (int i = 0; i < jArr.Count; i++) {
			GameObject button = (GameObject)Instantiate(Resources.Load ("Prefaps/XepHang/btnThanhTich"));
			button.transform.SetParent (rectThanhTich);
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.one;

			UserGamesRecordItem recordItem = button.GetComponent<UserGamesRecordItem>();
			recordItem.SetIcon (jArr [i] ["zone_name"].Value);

			// The two chess zones show total_exp in the level column; for example a Casino_CoUp
			// entry shows total_exp, while a Casino_TLMN entry shows level.
			if (jArr[i] ["zone_name"].Value == "Casino_CoTuong" ||
				jArr[i] ["zone_name"].Value == "Casino_CoUp") {
				recordItem.Level.text = jArr[i] ["total_exp"].Value;
			} else {
				recordItem.Level.text = jArr[i] ["level"].Value;
			}
			recordItem.GameName.text = jArr[i] ["game_name"].Value;
			// The two TLMN zones override game_name with short fixed labels.
			if (jArr[i] ["zone_name"].Value == "Casino_TLMN") {
				recordItem.GameName.text = "TLMN";
			} else if (jArr[i] ["zone_name"].Value == "Casino_TLMNSoLo") {
				recordItem.GameName.text = "TLMN Solo";
			}
			recordItem.TotalPlays.text = jArr[i] ["total_game"].Value;
			recordItem.TotalWins.text = jArr[i] ["total_win"].Value;
		}
		yield return new WaitForSeconds (0.3f);
	}
}
}
