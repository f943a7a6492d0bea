/*
 * Handles the table's button clicks. Most handlers look up a tagged scene object on each click and
 * call into it, while the cancel-bet and ranking handlers send SmartFox extension requests to the
 * last joined room.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Sfs2X.Entities.Data;
using Scripts.Network;

namespace Casino.TaiXiu {
	public class ButtonManager : MonoBehaviour {
		public void Chat_OnClick(){
			// The tag lookup runs on every click, so a missing tagged object or component throws
			// here instead of being caught at startup.
			ChatManager chatManager = GameObject.FindGameObjectWithTag ("ChatManager").GetComponent<ChatManager> ();
			chatManager.Show ();
		}
		public void Back_OnClick(){
			GameManager gameManager = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gameManager.PlayerLeaveRoom ();
		}

		public void Camera_OnClick(){
			CaptureScreen captureScreen = GameObject.FindGameObjectWithTag ("CaptureDialog").GetComponent<CaptureScreen> ();
			// The yyyyMMddHHmmss stamp has one-second resolution, so two captures within the same
			// second get the same filename.
			captureScreen.filename = string.Format ("XocDia_{0}.png", DateTime.Now.ToString ("yyyyMMddHHmmss"));
			captureScreen.Show ();
		}

		public void NapTien_OnClick(){
			QuickSMS.Show ();
		}

		public void Setting_OnClick(){
			
			SettingDialog settingDialog = GameObject.FindGameObjectWithTag ("SettingControl").GetComponent<SettingDialog> ();
			settingDialog.Show ();
		}

		public void HuyCuoc_OnClick(){

			GameManager gameManager = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			// Nothing is sent unless at least one side holds a positive bet.
			if (gameManager.TaiUserBetCash <= 0 && gameManager.XiuUserBetCash <= 0)
				return;

			if (gameManager.TaiUserBetCash > 0) {
				//Chips reversal
				ISFSObject sfsObject = SFSObject.NewInstance ();
				sfsObject.PutInt ("kieuCuoc", (int)CuocType.TAI);
				// Cancelling reuses the betting request with -1 as the amount, and each side is
				// checked on its own, so two requests go out when both sides hold bets.
				sfsObject.PutInt ("mucCuoc", -1);
				var sfs = ConnectionManager.Connection;
				sfs.Send (new Sfs2X.Requests.ExtensionRequest ("PLAYER_DAT_CUOC", sfsObject, sfs.LastJoinedRoom));
			}

			if (gameManager.XiuUserBetCash > 0) {
				ISFSObject sfsObject = SFSObject.NewInstance ();
				sfsObject.PutInt ("kieuCuoc", (int)CuocType.XIU);
				sfsObject.PutInt ("mucCuoc", -1);
				var sfs = ConnectionManager.Connection;
				sfs.Send (new Sfs2X.Requests.ExtensionRequest ("PLAYER_DAT_CUOC", sfsObject, sfs.LastJoinedRoom));
			}
		}

		public void GetRank_OnClick(){
			ISFSObject sfsObject = SFSObject.NewInstance ();
			var sfs = ConnectionManager.Connection;
			// The request carries an empty parameter object.
			sfs.Send (new Sfs2X.Requests.ExtensionRequest ("GET_TOP_WINNER", sfsObject, sfs.LastJoinedRoom));

			Waiting.Start ();
		}
	}
}
