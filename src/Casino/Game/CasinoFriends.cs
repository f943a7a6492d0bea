/*
 * Friends popup that lists the player's relations from UserFriends.USER_FRIENDS by relation type
 * and lets the player accept, reject or delete them. Show animates the panel in and opens a tab,
 * BtnTab_OnClick marks that tab and calls BindFriends, which rebuilds one FriendEntity row per
 * matching relation. Row buttons run the UserFriends.FriendsAction coroutine, and its callback
 * rebuilds the same tab. Close_OnClick hides the panel only when the click lands outside the
 * content area.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Casino.Utility;
using Scripts.Network;
using UnityEngine.Events;

namespace Casino.Game {
	[Serializable]
	public class FriendItem{
		public string userId;
		public string username;
		public string avatar;
		public float star;
		public int type;
		public int state;
		public Button.ButtonClickedEvent btnAccept;
		public Button.ButtonClickedEvent btnRemove;
		
	}

	public class CasinoFriends : MonoBehaviour {
		public GameObject PanelHolder;
		public GameObject PanelContentHolder;
		public Button btnTabFriends;
		public Button btnTabAwait1;
		public Button btnTabAwait2;
	
		public GameObject PanelFriendsHolder;

		public GameObject PanelNoItem;
		public Text txtMessNoItem;

		public RectTransform RecFriendsContent;

		private SmartFox sfs;
		public List<FriendItem> lstFriends;
		public GameObject btnFriendEntity;
		private ModalPanel modalPanel;

		public bool isCanvasOverlay;
		public int seletedTabIndex =1;
	
		/// <summary>
		/// Without an initialized connection it loads the Login scene and returns before
		/// subscribing, leaving sfs null, which OnDestroy checks for.
		/// </summary>
		void Awake () {
			
			if (ConnectionManager.IsInitialized) {
				sfs =  ConnectionManager.Connection;
			}
			else {
				AutoFade.LoadLevel("Login");
				return;
			}

			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

		}

		void OnDestroy () {
			if (sfs != null)
				sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
		}

		/// <summary>
		/// Stops the Waiting indicator on every extension response, including ones for other
		/// screens, and expects "params" to be an SFSObject with a "status" bool.
		/// </summary>
		void ResponseReceived(BaseEvent evt)
		{
			Waiting.Stop();
			string _cmd = (string)evt.Params ["cmd"];
			
			var _param = (SFSObject)evt.Params ["params"];
			bool status = _param.GetBool("status");
			if (!status)
				return;
		
		}

		/// <summary>
		/// The index picks which of the three tab buttons shows its active sprite (0 left, 1
		/// centre, 2 right) and is then passed on unchanged to BindFriends as the relation type to
		/// filter by.
		/// </summary>
		public void BtnTab_OnClick(int index) {
			//ppu-tab3-L : ppu-tab3-L-active
			btnTabFriends.GetComponentInChildren<Image>().sprite = index!=0 ? 
				Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L") : Resources.Load<Sprite>("Sprites/Game/ppu-tab3-L-active");

			btnTabAwait1.GetComponentInChildren<Image>().sprite = index!=1 ? 
				Resources.Load<Sprite>("Sprites/Game/ppu-tab3-C") : Resources.Load<Sprite>("Sprites/Game/ppu-tab3-C-active");

			btnTabAwait2.GetComponentInChildren<Image>().sprite = index!=2 ? 
				Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R") : Resources.Load<Sprite>("Sprites/Game/ppu-tab3-R-active");

			BindFriends(index);
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so the old rows are still children while
		/// the new ones are being added.
		/// </summary>
		public void BindFriends(int type){			
			foreach (Transform child in RecFriendsContent.transform){
				Destroy(child.gameObject);
			}

			bool _noItem = true;
			foreach(var _value in UserFriends.USER_FRIENDS){
				if(_value.Value.type == type){
					var _gItem = new FriendItem();
					_gItem.userId = _value.Value.userId;
					// The display name is shown when set; otherwise the username is used.
					_gItem.username = !string.IsNullOrEmpty(_value.Value.displayName) ? _value.Value.displayName : _value.Value.username;
					_gItem.avatar = _value.Value.avatar;
					_gItem.star = _value.Value.star;
					_gItem.type = _value.Value.type;
					_gItem.state = _value.Value.state;
					_gItem.btnAccept = new UnityEngine.UI.Button.ButtonClickedEvent();
					// Each iteration creates a new _gItem, so each row's lambdas capture their own
					// user and type.
					_gItem.btnAccept.AddListener(() => {
						btnAccept_Click(_gItem.type, _gItem.userId);
					});
					_gItem.btnRemove = new UnityEngine.UI.Button.ButtonClickedEvent();
					_gItem.btnRemove.AddListener(() => {
						btnRemove_Click(_gItem.type, _gItem.userId);
					});
					
					AddBtnFriendToList(_gItem, type);
					_noItem = false;
				}
			}

			PanelNoItem.SetActive(_noItem);
			PanelFriendsHolder.SetActive(!_noItem);

		}

		/// <summary>
		/// Instantiates a copy of btnFriendEntity, fills its name, online state, avatar and star
		/// rating, and wires its buttons to the item's events.
		/// </summary>
		private void AddBtnFriendToList(FriendItem item, int type){
			GameObject cloneElement = Instantiate(btnFriendEntity) as GameObject;
			var entity = cloneElement.GetComponent<FriendEntity>();
			entity.username.text = item.username;
			entity.imgState.sprite = item.state != UserFriends.USER_STATE_OFFLINE ?
				Resources.Load<Sprite>("Sprites/Lobby/banchoi-avlable") : Resources.Load<Sprite>("Sprites/Lobby/banchoi-full");
			// The avatar value is either a full sprite name containing "avatar" or just a suffix,
			// e.g. "3" loads "Sprites/Avatar/avatar3".
			entity.imgAvatar.sprite = item.avatar.Contains("avatar") ? 
				Resources.Load<Sprite>("Sprites/Avatar/" + item.avatar) 
					: Resources.Load<Sprite>("Sprites/Avatar/avatar" + item.avatar);
			// With star 3.5, stars 0 to 2 fill fully, star 3 gets 0.5 (floor 3, ceiling 4) and
			// star 4 stays empty; with a whole 3.0 the ceiling is 3, so star 3 is empty.
			for(int i =0; i < 5; i ++){
				if(i + 1 <= item.star){
					entity.StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>()
						.fillAmount = 1;
				}else if (i== Math.Floor(item.star) && (i +1) == Math.Ceiling(item.star)){
					entity.StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>()
						.fillAmount = (float)(item.star - Math.Floor(item.star));
				}else{
					entity.StarHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>()
						.fillAmount = 0;
				}
			}
			// This replaces the buttons' whole onClick events rather than adding listeners.
			entity.btnAccept.onClick = item.btnAccept;
			entity.btnRemove.onClick = item.btnRemove;
			entity.btnAccept.gameObject.SetActive(type == UserFriends.RELATION_TYPE_ACCEPT_AWAIT);
			if(type == UserFriends.RELATION_TYPE_FRIEND || type == UserFriends.RELATION_TYPE_REQUEST_AWAIT){
				entity.btnRemove.transform.GetComponentInChildren<Text>().text = "Bỏ kết bạn";
			}
			cloneElement.transform.SetParent(RecFriendsContent);
			// Scale is reset after SetParent because reparenting keeps world scale and can change
			// localScale.
			cloneElement.transform.localScale = new Vector3(1f, 1f, 0);
		}
		
		/// <summary>
		/// Acts only for the accept-await type; the callback rebuilds the tab whatever the bool
		/// result.
		/// </summary>
		public void btnAccept_Click(int type, string userId) {
			if(type == UserFriends.RELATION_TYPE_ACCEPT_AWAIT)
				StartCoroutine(UserFriends.FriendsAction(GameUserData.GetUserID(),userId,UserFriends.USERFRIEND_ACTION_ACCEPT, (bool callBack) => {
					BtnTab_OnClick(type);
				}));

		}
		
		public void btnRemove_Click(int type, string userId) {
			// A friend is deleted; any other relation type is rejected.
			int _action = type == UserFriends.RELATION_TYPE_FRIEND ? UserFriends.USERFRIEND_ACTION_DELETE : UserFriends.USERFRIEND_ACTION_REJECT;
			StartCoroutine(UserFriends.FriendsAction(GameUserData.GetUserID(),userId,_action, (bool callBack) => {
				BtnTab_OnClick(type);
			}));
		}

		public void Close_OnClick(){
			RectTransform _panelContent = PanelHolder.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();
			// An overlay canvas works in screen pixels, so the mouse position is used as is;
			// otherwise it is converted to world space through the main camera.
			Vector2 _clickPos = isCanvasOverlay ? (Vector2)Input.mousePosition : (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3[] corners = new Vector3[4];
			_panelContent.GetWorldCorners(corners);
			// corners[0] is bottom-left and corners[2] is top-right; a click inside does nothing.
			if (_clickPos.x >= (corners[0].x) && _clickPos.x <= (corners[2].x) && _clickPos.y >= (corners[0].y) && _clickPos.y <= (corners[2].y)) {
			} else {
				StartCoroutine(Hide());
			}
		}
		
		/// <summary>
		/// Clears lstFriends, scales the content from zero to one over 0.3 s and moves this object
		/// to the last sibling so it draws on top.
		/// </summary>
		public void Show(){
			modalPanel = ModalPanel.Instance();
			PanelHolder.SetActive(true);
			lstFriends.Clear();
			
			GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
			_panelContent.transform.localScale = Vector3.zero;
			transform.SetAsLastSibling();
			StartCoroutine(Commons.MoveObjectToPos(_panelContent,_panelContent.transform.position,Vector3.one,0.3f,true));
			if(UserFriends.GetFriendsByRelationType(UserFriends.RELATION_TYPE_ACCEPT_AWAIT).Count > 0) {
				BtnTab_OnClick(UserFriends.RELATION_TYPE_ACCEPT_AWAIT);
			}else{
				BtnTab_OnClick(UserFriends.RELATION_TYPE_FRIEND);
			}
		}
		
		public IEnumerator Hide(){
			GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
			_panelContent.transform.localScale = Vector3.one;
			StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject,_panelContent.transform.position,Vector3.zero,0.3f,true));
			// The 0.4 s wait outlasts the 0.3 s shrink animation, so the panel is deactivated only
			// after the animation finishes.
			yield return new WaitForSeconds(0.4f);
			PanelHolder.SetActive(false);
		}

		/// <summary>
		/// Starts the Waiting indicator, which ResponseReceived stops on the next extension
		/// response.
		/// </summary>
		private void GetInfo (){
			Waiting.Start();
		}
	}

}
