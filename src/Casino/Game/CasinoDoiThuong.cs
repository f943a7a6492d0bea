/*
 * Drives a Unity panel that exchanges in-game gold for prepaid scratch cards and lists past
 * exchanges, talking to the server through SmartFox extension requests. Show opens the panel and
 * selects the card tab, and BtnTab_OnClick sends the request for that tab. ResponseReceived routes
 * each reply by its command: a rate list is rebuilt into buttons and its first entry is selected,
 * while a history reply rebuilds the history list and then marks items read. The selected card is
 * held in four private fields that SendDoiThuong checks and SendDoiThuongOK sends. modalPanel is
 * assigned only in Show, so Show must run before any reply that shows a message.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Casino.Utility;
using Scripts.Network;
using Casino.Game;

namespace Casino.Game {
	public class CasinoDoiThuong : MonoBehaviour {
		public GoogleAnalyticsV4 googleAnalytics;
		public GameObject PanelHolder;
		public GameObject PanelContentHolder;
		public Button btnTabCard;
		public Button btnTabHistory;
	
		public GameObject PanelCardHolder;
		public GameObject PanelHistoryHolder;
	
		public RectTransform RecCardContent;
		public RectTransform RecHistoryContent;

		private SmartFox sfs;
		public List<TyGiaDoiThuongItem> lstDoiThuong;
		public List<GiaoDichDoiThuongItem> lstHistory;
		private ModalPanel modalPanel;

		/// <summary>
		/// Forced to true in Awake. Hide_OnClick then compares raw mouse pixels with the panel
		/// corners instead of converting through the main camera.
		/// </summary>
		public bool isCanvasOverlay;
		public int seletedTabIndex =1;

		public Text txtGiaBan;
		public Text txtLoaiThe;
		public Text txtMinCashToExchange;
		public Image iconLoaiThe;

		/// <summary>
		/// These four values hold the last card chosen by SelectDoiThuongItem. The affordability
		/// check and the exchange request read them, so both act on whatever card was selected
		/// last.
		/// </summary>
		private double menhgiadoithuong =0;
		private string loaithedoithuong = string.Empty;
		private double giabandoithuong = 0;
		private double mincashtoexchange = 0;

		/// <summary>
		/// An optional callback that runs when the server confirms unread history items were marked
		/// read. It lets an outside badge refresh its count.
		/// </summary>
		public System.Action updateDoiThuongUnreadCount;
	
		void Awake () {
			isCanvasOverlay = true;
			// Without an initialized connection the scene switches to Login and the listener is
			// never added, so no server replies reach this panel.
			if (ConnectionManager.IsInitialized) {
				sfs =  ConnectionManager.Connection;
			}
			else {
				AutoFade.LoadLevel("Login");
				return;
			}

			// The handler receives every extension response on the shared connection, not only
			// this panel's. Commands other than the two handled below are ignored.
			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

		}

		// Use this for initialization
		void Start () {

		}

		void ResponseReceived(BaseEvent evt)
		{
			string _cmd = (string)evt.Params ["cmd"];
			Commons.WriteLog("Doi Thuong ResponseReceived: " + _cmd);

			var _param = (SFSObject)evt.Params ["params"];
			switch (_cmd) {
			case "GET_TY_GIA_QUY_DOI":
				// Stops the spinner started by the request that produced this reply.
				Waiting.Stop();
				LoadTyGiaDoiThuongItem(_param );
				break;	
			case "DOI_THUONG_THE_CAO":
				Waiting.Stop();

				if(_param.GetBool("status")) {

					string _actionType = _param.GetUtfString("actionType");
					if(_actionType == "doithuong"){
						string _message = _param.GetUtfString("message");
						if(_message != string.Empty)
							modalPanel.Show(_message);
					}
					else if(_actionType == "countunread"){
					}
					else if(_actionType == "updateunread"){
						CallBackUpdateDoiThuongCount();
					}
					else if(_actionType == "history"){
						LoadHistory(_param );
						//Cap nhat de khong hien con led do
						UpdateDoiThuongReadState();
					}
				}
				else {
					string _actionType = _param.GetUtfString("actionType");
					if(_actionType == "doithuong"){
						string _message = _param.GetUtfString("message");
						
						if(_message != string.Empty)
							modalPanel.Show(_message);
					}
				}
				break;	

			}
		}

		/// <summary>
		/// Index 1 is the card tab and index 2 the history tab. Any other index hides both panels,
		/// greys both buttons and sends no request. Each request starts the spinner, and
		/// ResponseReceived stops it.
		/// </summary>
		public void BtnTab_OnClick(int index) {
			PanelCardHolder.SetActive(index == 1);
			PanelHistoryHolder.SetActive(index == 2);

			btnTabCard.GetComponentInChildren<Image>().sprite = index!=1 ? 
				Resources.Load<Sprite>("Sprites/Button/btn_grey") : Resources.Load<Sprite>("Sprites/Button/btn_violette");

			btnTabHistory.GetComponentInChildren<Image>().sprite = index!=2 ? 
				Resources.Load<Sprite>("Sprites/Button/btn_grey") : Resources.Load<Sprite>("Sprites/Button/btn_violette");

			var _params = new SFSObject();
			if(index == 1){
				_params.PutUtfString("tyGiaType", "DOI_THE_CAO");
				_params.PutUtfString("fromCurrencyCode", "gold");
				_params.PutUtfString("toCurrencyCode", "vnd");
				Waiting.Start();
				ConnectionManager.SendRequest("GET_TY_GIA_QUY_DOI", _params);
			}else if(index == 2){
				Waiting.Start();
				_params.PutUtfString("actionType", "history");
				ConnectionManager.SendRequest("DOI_THUONG_THE_CAO", _params);
			}

		}

		/// <summary>
		/// Destroy only removes the old buttons at the end of the frame, but the list is cleared at
		/// once, so the rebuild starts from the new data only.
		/// </summary>
		public void LoadTyGiaDoiThuongItem(SFSObject pars){
			foreach (Transform child in RecCardContent.transform){
				Destroy(child.gameObject);
			}

			lstDoiThuong.Clear();

			var _arrTyGiDoiThuong = pars.GetSFSArray("tyGiaItems");
			for(int i = 0; i < _arrTyGiDoiThuong.Count; i ++){
				var _objTemp = _arrTyGiDoiThuong.GetSFSObject(i);

				var _gItem = new TyGiaDoiThuongItem();
				_gItem.donviThe = _objTemp.GetUtfString("priceProductCurrencyCode");
				_gItem.dvGiaBan = _objTemp.GetUtfString("priceCurrencyCode");
				_gItem.giaBan = _objTemp.GetDouble("priceAmt");
				_gItem.giaThe = _objTemp.GetDouble("priceProductAmt");
				_gItem.itemId = _objTemp.GetUtfString("itemCode");
				_gItem.loaiThe = _objTemp.GetUtfString("productType");
				_gItem.minCashToExchange = _objTemp.GetDouble("minCashInAccount");

				_gItem.btnClick = new UnityEngine.UI.Button.ButtonClickedEvent();
				// _gItem is declared inside the loop body, so each lambda captures its own item.
				// Every button therefore selects its own card.
				_gItem.btnClick.AddListener(() => {							
					SelectDoiThuongItem(_gItem.itemId, _gItem.loaiThe, _gItem.giaBan, _gItem.giaThe, _gItem.dvGiaBan, _gItem.minCashToExchange);
				});

				// The first entry is preselected, so the detail texts and fields hold a valid card
				// as soon as rates arrive. With an empty array nothing is selected and the
				// previous values stay.
				if(i == 0){
					SelectDoiThuongItem(_gItem.itemId, _gItem.loaiThe, _gItem.giaBan, _gItem.giaThe, _gItem.dvGiaBan, _gItem.minCashToExchange);
				}

				lstDoiThuong.Add(_gItem);
			}
			BindTyGiaDoiThuong();
		}

		public void BindTyGiaDoiThuong(){

			foreach(var _item in lstDoiThuong){

				var _btnDoiThuong = (GameObject) Instantiate(Resources.Load("Prefaps/DoiThuong/btnDoiThuongCard"));
				var _entity = _btnDoiThuong.GetComponent<NapTienEntity>();
				// A provider code other than the three checked keeps the prefab's default label
				// and icon.
				if(_item.loaiThe == "VNP"){
					_entity.txtGiaBan.text = "Vina - " + Commons.GetFriendlyNumber(_item.giaThe);
					_entity.imgIcon.sprite = Resources.Load<Sprite>("Sprites/NapTien/icon_vina");

				}else if(_item.loaiThe == "VMS"){
					_entity.txtGiaBan.text = "Mobi - " + Commons.GetFriendlyNumber(_item.giaThe);
					_entity.imgIcon.sprite = Resources.Load<Sprite>("Sprites/NapTien/icon_mobi");
				}else if(_item.loaiThe == "VTT"){
					_entity.txtGiaBan.text = "Vietel - " + Commons.GetFriendlyNumber(_item.giaThe);
					_entity.imgIcon.sprite = Resources.Load<Sprite>("Sprites/NapTien/icon_viettel");
				}

				// This replaces the prefab's click event with the item's own event instead of
				// adding a listener.
				_entity.button.onClick = _item.btnClick;
				
				_btnDoiThuong.transform.SetParent(RecCardContent);
				// After SetParent, z scale and z position are zeroed so the button lies flat in
				// the content plane.
				_btnDoiThuong.transform.localScale = new Vector3(1f, 1f, 0);
				Vector3 _vector3 = _btnDoiThuong.transform.localPosition;
				_vector3.z = 0;
				_btnDoiThuong.transform.localPosition = _vector3;
			}

		}

		public void SelectDoiThuongItem(string itemCode, string loaiThe, double giaBan, double menhGia, string dvGiaban, double minCashToExchange) {
			txtLoaiThe.text = "Thẻ cào " + Casino.Utility.Util.GetTenNhaMang(loaiThe) + " mệnh giá " + Commons.GetFriendlyNumber(menhGia);
			txtGiaBan.text = "Giá bán : " + Commons.GetFriendlyNumber(giaBan) + " " + Casino.Utility.Util.GetCurrencyName(dvGiaban);
			// The minimum shown is the card price plus the required leftover balance. For example,
			// a price of 100000 and a minimum of 50000 display 150000, the same sum that
			// SendDoiThuong checks.
			txtMinCashToExchange.text = "Tiền tối thiểu: " + Commons.GetFriendlyNumber(minCashToExchange + giaBan) + " gcoin";

			menhgiadoithuong = menhGia;
			loaithedoithuong = loaiThe;
			giabandoithuong = giaBan;
			mincashtoexchange = minCashToExchange;
			
			if (loaiThe == "VNP") {
				iconLoaiThe.sprite  = Resources.Load<Sprite>("Sprites/NapTien/icon_vina");
			} else if (loaiThe == "VMS") {
				iconLoaiThe.sprite  = Resources.Load<Sprite>("Sprites/NapTien/icon_mobi");
			} else if (loaiThe == "VTT") {
				iconLoaiThe.sprite  = Resources.Load<Sprite>("Sprites/NapTien/icon_viettel");
			} 
		}
		
		public void SendDoiThuong() {
			// Unverified accounts get a prompt whose confirm button runs VerifyOK, and the
			// exchange stops there.
			var _variable = (UserVariable) sfs.MySelf.GetVariable("UserVerified");
			if(!_variable.GetBoolValue()){
				modalPanel.Show(GameUserData.GetNotVerifyAccountMobile().Replace("[user-id]",GameUserData.GetUserID()),"Thông báo", false, "Xác thực", "Bỏ Qua",VerifyOK);
				return;
			}

			var _userCash = (UserVariable) sfs.MySelf.GetVariable("UserCash");
			var _userGold = _userCash.GetDoubleValue();
			// For example, 149999 gold against a price of 100000 plus a minimum of 50000 is
			// refused. 150000 passes to the confirmation dialog.
			if(_userGold < giabandoithuong + mincashtoexchange){
				modalPanel.Show("Bạn không đủ tiền đổi thưởng", "Thông báo", false, "Đóng", null);
				return;
			}
			modalPanel.Show("Bạn có chắc chắn muốn đổi thẻ cào này?","Thông báo", false, "Đồng Ý", "Bỏ Qua", SendDoiThuongOK);
		}

		public void SendDoiThuongOK(){
			Commons.WriteLog("SendDoiThuongOK ");
			var _params = new SFSObject();
			// Only the provider and face value are sent, and the price is not. The server is left
			// to match them to a rate.
			_params.PutUtfString("currencyCode", "vnd");
			_params.PutUtfString("cardProvider", loaithedoithuong);
			_params.PutDouble("priceProductAmt", menhgiadoithuong);
			_params.PutUtfString("actionType", "doithuong");
			Waiting.Start();
			ConnectionManager.SendRequest("DOI_THUONG_THE_CAO", _params);
		}

		public void VerifyOK(){
			QuickSMS.number = GameUserData.GetSmsActiveAccountNumber();
			// The SMS template depends on whether the device carrier name contains the checked
			// substring. Its "[user-id]" placeholder is filled with the current user id.
			if(Commons.getCarrierName().ToLower().Contains("viettel")){
				QuickSMS.content = GameUserData.GetSmsActiveAccountContentVT().Replace("[user-id]", GameUserData.GetUserID());
			}else{
				QuickSMS.content = GameUserData.GetSmsActiveAccountContent().Replace("[user-id]", GameUserData.GetUserID());
			}
			QuickSMS.Send();
		}

		/// <summary>
		/// This clears and rebuilds the history the same way LoadTyGiaDoiThuongItem does for the
		/// card list.
		/// </summary>
		public void LoadHistory(SFSObject pars){
			foreach (Transform child in RecHistoryContent.transform){
				Destroy(child.gameObject);
			}
			
			lstHistory.Clear();
			
			var _arr = pars.GetSFSArray("doithuonghistory");
			for(int i = 0; i < _arr.Count; i ++){
				var _objTemp = _arr.GetSFSObject(i);
				
				var _gItem = new GiaoDichDoiThuongItem();
				_gItem.donviThe = _objTemp.GetUtfString("priceProductCurrencyCode");
				_gItem.dvGiaBan = _objTemp.GetUtfString("priceCurrencyCode");
				_gItem.giaBan  = _objTemp.GetDouble("priceAmt");
				_gItem.giaThe  = _objTemp.GetDouble("priceProductAmt");
				_gItem.serial 	= _objTemp.GetUtfString("cardSerial");
				_gItem.code = _objTemp.GetUtfString("cardCode");
				_gItem.ngayHetHan = _objTemp.GetUtfString("expiredDate");
				_gItem.ngayMua = _objTemp.GetUtfString("createdDate");
				_gItem.trangThaiDuyet = _objTemp.GetUtfString("itemStatus");
				_gItem.trangThaiDoc = _objTemp.GetInt("itemReadStatus");
				_gItem.loaiThe = _objTemp.GetUtfString("productType");
				
				lstHistory.Add(_gItem);
			}
			BindHistory();
		}

		public void BindHistory(){
			
			foreach(var _item in lstHistory){
				
				var _btnDoiThuong = (GameObject) Instantiate(Resources.Load("Prefaps/DoiThuong/btnDoiThuongHistory"));
				var _entity = _btnDoiThuong.GetComponent<DoiThuongGiaoDichEntity>();
				_entity.txtLoaiThe.text = Casino.Utility.Util.GetTenNhaMang(_item.loaiThe);
				// When a serial exists, the serial and card code are shown on two lines. Otherwise
				// the approval status text takes their place.
				_entity.txtSerial.text = !string.IsNullOrEmpty(_item.serial) ? _item.serial + "\n" + _item.code : _item.trangThaiDuyet;
				_entity.txtAmt.text = Commons.GetFriendlyNumber(_item.giaThe) + " " + _item.donviThe;
				_entity.txtHetHan.text = _item.ngayHetHan;
				_entity.txtNgayMua.text = _item.ngayMua;
				UnityEngine.Color _fontColor = new UnityEngine.Color32(241,230, 194, 255);
				// Items with read status 1 switch to the light font colour. Any other value keeps
				// the prefab's colour, which sets read and unread rows apart.
				if(_item.trangThaiDoc == 1){
					_entity.txtLoaiThe.color 		= _fontColor;
					_entity.txtSerial.color 		= _fontColor;
					_entity.txtAmt.color 			= _fontColor;
					_entity.txtNgayMua.color 		= _fontColor;
					_entity.txtHetHan.color 		= _fontColor;
				}
				
				_btnDoiThuong.transform.SetParent(RecHistoryContent);
				_btnDoiThuong.transform.localScale = new Vector3(1f, 1f, 0);
				Vector3 _vector3 = _btnDoiThuong.transform.localPosition;
				_vector3.z = 0;
				_btnDoiThuong.transform.localPosition = _vector3;
			}
			
		}

		/// <summary>
		/// No spinner is started here because the reply only drives the unread-count callback.
		/// </summary>
		public void UpdateDoiThuongReadState(){
			var _params = new SFSObject();
			_params.PutUtfString("actionType", "updateunread");
			ConnectionManager.SendRequest("DOI_THUONG_THE_CAO", _params);
		}

		public void CallBackUpdateDoiThuongCount() {
			// The callback is optional, so an unset delegate is skipped.
			if(updateDoiThuongUnreadCount != null)
				updateDoiThuongUnreadCount();
		}

		public void Close_OnClick(){
			StartCoroutine(Hide());
		}
		
		public void Hide_OnClick(){
			// GetWorldCorners gives bottom-left at index 0 and top-right at index 2. A click
			// inside that box does nothing, and a click outside closes the panel.
			RectTransform _panelContent = PanelHolder.transform.GetChild(0).GetComponent<RectTransform>();
			Vector2 _clickPos = isCanvasOverlay ? (Vector2)Input.mousePosition : (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3[] corners = new Vector3[4];
			_panelContent.GetWorldCorners(corners);
			if (_clickPos.x >= (corners[0].x) && _clickPos.x <= (corners[2].x) && _clickPos.y >= (corners[0].y) && _clickPos.y <= (corners[2].y)) {
			} else {
				StartCoroutine(Hide());
			}
		}
		
		public void Show(){
			Waiting.Start();
			modalPanel = ModalPanel.Instance();
			PanelHolder.SetActive(true);
			// Both lists are cleared before the card tab request refills the card list.
			lstDoiThuong.Clear();
			lstHistory.Clear();
			
			GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
			// The content starts at zero scale and grows to full size over 0.3 seconds.
			// SetAsLastSibling draws the panel above its siblings.
			_panelContent.transform.localScale = Vector3.zero;
			transform.SetAsLastSibling();
			StartCoroutine(Commons.MoveObjectToPos(_panelContent,_panelContent.transform.position,Vector3.one,0.3f,true));
			
			BtnTab_OnClick(1);
		}
		
		public IEnumerator Hide(){
			GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
			_panelContent.transform.localScale = Vector3.one;
			StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject,_panelContent.transform.position,Vector3.zero,0.3f,true));
			// The 0.4 second wait is longer than the 0.3 second shrink, so the holder is
			// deactivated only after the animation ends.
			yield return new WaitForSeconds(0.4f);
			PanelHolder.SetActive(false);
		}
	}
}
