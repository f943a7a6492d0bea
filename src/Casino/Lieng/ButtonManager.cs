/*
 * Handles the Lieng table's button clicks. Each handler finds its target by tag at click time and
 * either calls GameManager or a dialog, or sends an extension request to the last joined room over
 * the shared connection. No state is kept between clicks.
 */
using System;
using Casino;
using Scripts.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

namespace Casino.Lieng
{
	public class ButtonManager : MonoBehaviour
	{
		public void Back_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.PlayerLeaveRoom();
		}

		public void Camera_OnClick()
		{
			CaptureScreen capture = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
			// A 24-hour yyyyMMddHHmmss stamp gives captures taken in different seconds distinct
			// names.
			capture.filename = string.Format("Lieng_{0}.png", DateTime.Now.ToString("yyyyMMddHHmmss"));
			capture.Show();
		}

		public void NapTien_OnClick()
		{
			QuickSMS.Show();
		}

		public void Chat_OnClick()
		{
			ChatManager chat = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
			chat.Show();
		}
		public void Setting_OnClick()
		{
			SettingDialog setting = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
			setting.Show();
			// Besides Show, the dialog's first child is activated explicitly.
			GameObject SettingHolder = setting.transform.GetChild(0).gameObject;
			SettingHolder.SetActive(true);
		}

		/// <summary>
		/// Cancels the automatic ready and hides the button before sending PLAYER_READY with
		/// isReady true, so the button cannot be pressed again.
		/// </summary>
		public void Ready_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.CancelAutoReady();
			gameManager._btnReady.gameObject.SetActive(false);
			ISFSObject pars = SFSObject.NewInstance();
			pars.PutBool("isReady", true);
			Sfs2X.SmartFox sfs = ConnectionManager.Connection;
			sfs.Send(new ExtensionRequest("PLAYER_READY", pars, sfs.LastJoinedRoom));
		}

		public void LatLa1_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.FlipCard(1);
		}

		public void LatLa2_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.FlipCard(2);
		}
		public void LatLa3_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.FlipCard(3);
		}
		public void Lat3La_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			// 99 is passed for the all-cards button, versus 1 to 3 for single cards.
			gameManager.FlipCard(99);
		}
		/// <summary>
		/// Disables the action buttons before sending PLAYER_THEO with an empty parameter object.
		/// </summary>
		public void Theo_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.DisActiveButton();
			ISFSObject pars = SFSObject.NewInstance();
			Sfs2X.SmartFox sfs = ConnectionManager.Connection;
			sfs.Send(new ExtensionRequest("PLAYER_THEO", pars, sfs.LastJoinedRoom));
		}

		/// <summary>
		/// Sends nothing itself; it only asks GameManager to show the bet buttons.
		/// </summary>
		public void To_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.ActiveBetButton();
		}

		/// <summary>
		/// Same pattern as Theo_OnClick, sending PLAYER_UP_BO instead.
		/// </summary>
		public void UpBo_OnClick()
		{
			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			gameManager.DisActiveButton();
			ISFSObject pars = SFSObject.NewInstance();
			Sfs2X.SmartFox sfs = ConnectionManager.Connection;
			sfs.Send(new ExtensionRequest("PLAYER_UP_BO", pars, sfs.LastJoinedRoom));
		}

	}
}
