/*
 * Handles the XocDia table's button clicks. Each handler looks up the GameManager or a dialog by
 * tag at click time. Bet handlers read the game state, the local player at _players[0], the chosen
 * bet level in _userBetType and the amounts in _userBetCashList, and they only check things on the
 * client side. When a check passes, they send a SmartFoxServer extension request to the last
 * joined room, carrying the bet kind and level index rather than an amount. Cuoc_OnClick and
 * CuocMax_OnClick set the level that later bets use.
 */
using System;
using UnityEngine;
using Scripts.Network;

using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Casino.XocDia
{
    public class ButtonManager : MonoBehaviour
    {
        public void Chat_OnClick()
        {
            ChatManager _scriptChatManager = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            _scriptChatManager.Show();
        }

        public void Back_OnClick()
        {
            GameManager _scriptGameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            _scriptGameManager.PlayerLeaveRoom();
        }

        public void Camera_OnClick()
        {
            CaptureScreen _scriptCaptureScreen = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
            // The timestamp goes down to the second, so captures taken in different seconds get
            // different file names.
            _scriptCaptureScreen.filename = string.Format("XocDia_{0}.png", DateTime.Now.ToString("yyyyMMddHHmmss"));
            _scriptCaptureScreen.Show();
        }

        public void NapTien_OnClick()
        {
            QuickSMS.Show();
        }

        public void Setting_OnClick()
        {
            SettingDialog _scriptSettingDialog = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            _scriptSettingDialog.Show();
        }

        // Mức cược
        public void Cuoc_OnClick(int index)
        {
            // The index picks one of the four fixed bet levels, 0 to 3. It is later used as an
            // index into _userBetCashList and sent as mucCuoc.
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            // Only the first four buttons use the ImgBorder highlight. The fifth, the max button,
            // shows its state with Actived and a larger scale, so it is reset separately below.
            for (int i = 0; i < 4; i++)
            {
                manager._btnMucCuoc[i].transform.Find("ImgBorder").gameObject.SetActive(i == index);
            }
            manager._btnMucCuoc[4].transform.Find("Actived").gameObject.SetActive(false);
            manager._btnMucCuoc[4].transform.localScale = Vector3.one;

            manager._userBetType = index;
        }

        public void CuocMax_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            // The max button gets its Actived marker and a 1.05 scale. The other four buttons have
            // their marker, scale and border cleared.
            for (int i = 0; i < 5; i++)
            {
                if (i == 4)
                {
                    manager._btnMucCuoc[i].transform.Find("Actived").gameObject.SetActive(true);
                    manager._btnMucCuoc[i].transform.localScale = new Vector3(1.05F, 1.05F, 1);
                }
                else
                {
                    manager._btnMucCuoc[i].transform.Find("Actived").gameObject.SetActive(false);
                    manager._btnMucCuoc[i].transform.localScale = Vector3.one;
                    manager._btnMucCuoc[i].transform.Find("ImgBorder").gameObject.SetActive(false);
                }
            }

            // Level 4 is the max setting. The bet handlers then take the player's whole UserCash
            // instead of a listed amount.
            manager._userBetType = 4;
        }

        public void CuocChan_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            // Bets are only sent while the state is DANG_CHOI. Clicks at any other time do
            // nothing.
            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            // With no cash, this handler returns without any message.
            if (manager._players[0].UserCash <= 0) {
				return;
			}

            // At most ten entries in playerBetList are allowed per round. This limit is only
            // checked locally.
            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			// The amount decides whether the bet may go out. For example, level 4 with UserCash
			// 3000 gives 3000. Level 1 with an amount of 5000 and UserCash 3000 gives -1, which
			// triggers the modal below.
			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// The six bet handlers differ only in this kieuCuoc value, from 0 to 5. One more
			// difference: CuocLe also shows a modal when the player's cash is zero.
			data.PutInt("kieuCuoc", 0);
			// The amount computed above is never sent; it only decides whether to send. The server
			// receives the level index.
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void CuocLe_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            // Unlike the other bet handlers, this one tells the player why the bet was refused
            // when cash is zero.
            if (manager._players[0].UserCash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// This is bet kind 1.
			data.PutInt("kieuCuoc", 1);
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void Cuoc4Sap_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            if (manager._players[0].UserCash <= 0) {
				return;
			}

            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// This is bet kind 2.
			data.PutInt("kieuCuoc", 2);
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void Cuoc3Sap1Ngua_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            if (manager._players[0].UserCash <= 0) {
				return;
			}

            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// This is bet kind 3.
			data.PutInt("kieuCuoc", 3);
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void Cuoc1Sap3Ngua_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            if (manager._players[0].UserCash <= 0) {
				return;
			}

            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// This is bet kind 4.
			data.PutInt("kieuCuoc", 4);
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void Cuoc4Ngua_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            if (manager._players[0].UserCash <= 0) {
				return;
			}

            if (manager._players[0].playerBetList.Count >= 10) {
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;
			}

            var betType = manager._userBetType;
			double cash = 0;

			if (betType == 4)
			{
				cash = manager._players[0].UserCash;
			}
			else
			{
                if (manager._players[0].UserCash >= manager._userBetCashList[betType])
                {
                    cash = manager._userBetCashList[betType];
                }
                else
                {
                    cash = -1;
                }				
			}

            if (cash <= 0) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược");
				return;
			}

            ISFSObject data = SFSObject.NewInstance();
			// This is bet kind 5.
			data.PutInt("kieuCuoc", 5);
			data.PutInt("mucCuoc", manager._userBetType);

			var _connection = ConnectionManager.Connection;
			_connection.Send(new ExtensionRequest("PLAYER_DAT_CUOC", data, _connection.LastJoinedRoom));
        }

        public void HuyCuoc_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            // Cancelling only makes sense once the player has placed at least one bet this round.
            if (manager._players[0].playerBetList.Count == 0)
            {
                return;
            }

            var _connection = ConnectionManager.Connection;
            _connection.Send(new ExtensionRequest("PLAYER_HUY_CUOC", new SFSObject(), _connection.LastJoinedRoom));
        }

        public void DatLai_OnClick()
        {
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }

            // Repeating the previous bets is only allowed before any bet has been placed this
            // round.
            if (manager._players[0].playerBetList.Count > 0)
            {
                return;
            }

            var _connection = ConnectionManager.Connection;
            _connection.Send(new ExtensionRequest("PLAYER_DAT_LAI_CUOC", new SFSObject(), _connection.LastJoinedRoom));
        }

		public void DatGapDoi_OnClick()
		{
			var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			if (manager._gameState != GameState.DANG_CHOI)
            {
                return;
            }
			
			if (manager._players[0].playerBetList.Count == 0)
			{
				return;
			}
			
			// Doubling is allowed only with one to five bets placed.
			if (manager._players[0].playerBetList.Count > 5)
			{
				manager.ShowModal("Tối đa được 10 lần đặt trong 1 ván");
				return;				
			}
			
			// The doubled stake adds the current bets again, so their sum must fit in the cash.
			// For example, bets of 1000 and 2000 need a UserCash of at least 3000.
			double totalBet = 0;
			for (int i = 0; i < manager._players[0].playerBetList.Count; i++)
			{
				totalBet += manager._players[0].playerBetList[i].BetCash;
			}
			
			if (totalBet > manager._players[0].UserCash) {
				manager.ShowModal("Bạn không đủ tiền để đặt cược X2");
				return;
			}
			
            var _connection = ConnectionManager.Connection;
            _connection.Send(new ExtensionRequest("PLAYER_DAT_GAP_DOI", new SFSObject(), _connection.LastJoinedRoom));
			
		}

		public void LamCai_OnClick()
		{
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

			// Requests to become the banker use the TRONG_VAN state, not the betting state
			// DANG_CHOI.
			if (manager._gameState != GameState.TRONG_VAN)
			{
				return;
			}
			
            // A positive _playerLamCaiID means a banker is already set, so the click is ignored.
            if (manager._playerLamCaiID > 0) {
                return;
            }

            var _connection = ConnectionManager.Connection;
            double money = 0;
            // The loop starts at 1 to skip the local seat and looks only at active seats. It finds
            // half of the largest cash, rounded up. For example, other seats with 8000 and 5000
            // give 4000, which the local player must have.
            for (int i = 1; i < manager._players.Length; i++) {
                if (manager._players[i].gameObject.activeSelf && manager._players[i].UserCash / 2 > money) {
                    money = Math.Ceiling(manager._players[i].UserCash / 2);
                }
            }
            if (money > manager._players[0].UserCash) {
				manager.ShowModal(string.Format("Bạn cần tối thiểu {0:N0} để làm cái!", money));
                return;
            }
			
            _connection.Send(new ExtensionRequest("PLAYER_LAM_CAI", new SFSObject(), _connection.LastJoinedRoom));
		}
		
		public void HuyLamCai_OnClick()
		{
            var manager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

			if (manager._gameState != GameState.TRONG_VAN)
			{
				return;
			}

			var _connection = ConnectionManager.Connection;
			// Only the player whose PlayerId matches _playerLamCaiID can give up the banker role.
			if (manager._playerLamCaiID != _connection.MySelf.PlayerId) {
				return;
			}

			_connection.Send(new ExtensionRequest("PLAYER_HUY_LAM_CAI", new SFSObject(), _connection.LastJoinedRoom));
		}
		
		public void KillConnection_OnClick() {
			var _connection = ConnectionManager.Connection;
			// This drops the server connection through ConnectionManager. No game state is checked
			// first.
			_connection.KillConnection();
		}

        public void SetResult_OnClick(int bai_type = 0)
        {
            // The baiType value, 0 by default, is sent as given. This handler checks no game state
            // or player data.
            var _request = SFSObject.NewInstance();
            _request.PutInt("baiType", bai_type);

            var _connection = ConnectionManager.Connection;
            _connection.Send(new ExtensionRequest("PLAYER_SET_RESULT", _request, _connection.LastJoinedRoom));
        }
    }
}
