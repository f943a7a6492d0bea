/*
 * Click handlers for the SamLoc table UI. Each handler looks up a scene object by tag on every
 * click, then either opens a dialog or sends an extension request to the last joined room over the
 * shared SmartFox connection. Handlers that send a game action first hide the buttons for that
 * action, so the same choice can't be sent twice from one prompt. The play and deselect handlers
 * work on GameManager's card state: player 0's CardInHand holds card numbers, and _cards is
 * indexed by card number minus 9.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.SamLoc
{
    public class ButtonManager : MonoBehaviour
    {
        public void Back_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.PlayerLeaveRoom();
        }
        public void Camera_OnClick()
        {
            CaptureScreen captureScreen = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
            // The timestamp runs to the second, so two captures within one second get the same
            // filename.
            captureScreen.filename = string.Format("SamLoc_{0}.png", (DateTime.Now.ToString("yyyyMMddHHmmss")));
            captureScreen.Show();
        }
        public void NapTien_OnClick()
        {
            QuickSMS.Show();
        }
        public void Chat_OnClick()
        {
            ChatManager cm = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            cm.Show();
        }
        public void Setting_OnClick()
        {
            SettingDialog setting = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            setting.Show();
            // The first child of the settings dialog is its menu panel, and it is switched on in
            // addition to Show.
            GameObject _settingMenu = setting.transform.GetChild(0).gameObject;
            _settingMenu.SetActive(true);
        }
        /// <summary>
        /// bai_type defaults to 0 and is sent unchanged as "baiType", together with isReady = true.
        /// </summary>
        public void Ready_OnClick(int bai_type = 0)
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // The auto-ready is cancelled and the button hidden before the request goes out, so
            // this click is the only ready sent from this prompt.
            gm.CancelAutoReady();
            gm._btnReady.gameObject.SetActive(false);
            ISFSObject obj = new SFSObject();
            obj.PutBool("isReady", true);
            obj.PutInt("baiType", bai_type);
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            // The request goes to LastJoinedRoom, so it targets whichever room the connection
            // joined most recently.
            sfs.Send(new ExtensionRequest("PLAYER_READY", obj, sfs.LastJoinedRoom));
        }
        public void Sam_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Both choice handlers hide both buttons, so the player answers once either way; the
            // payload is an empty object.
            gm._btnSam.SetActive(false);
            gm._btnKhongSam.SetActive(false);
            ISFSObject obj = new SFSObject();
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_BAO_SAM", obj, sfs.LastJoinedRoom));
        }
        public void KhongSam_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnSam.SetActive(false);
            gm._btnKhongSam.SetActive(false);
            ISFSObject obj = new SFSObject();
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_KHONG_SAM", obj, sfs.LastJoinedRoom));
        }
        public void DanhBai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Selected cards are gathered in hand order, not in the order they were clicked.
            List<int> CardList = new List<int>();
            for (int i = 0; i < gm._players[0].CardInHand.Count; i++)
            {
                int cardnumber = gm._players[0].CardInHand[i];
                // _cards is offset by 9: card number 9 is element 0, and card 20 is element 11.
                Card card = gm._cards[cardnumber - 9].GetComponent<Card>();
                if (card.wasSelected)
                {
                    CardList.Add(cardnumber);
                }
            }
            // Validation is local. On a rejected set nothing is sent, and the play and pass
            // buttons stay visible so the player can reselect.
            if (gm.CanThrow(CardList))
            {
                gm._btnDanhBai.SetActive(false);
                gm._btnBoLuot.SetActive(false);
                ISFSObject obj = new SFSObject();
                obj.PutIntArray("cardThrow", CardList.ToArray());
                SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
                sfs.Send(new ExtensionRequest("PLAYER_DANH_BAI", obj, sfs.LastJoinedRoom));
            }
            else
            {
                gm.ShowModal("Lá bài bạn chọn không hợp lệ");
                return;
            }
        }
        /// <summary>
        /// Clears every selection flag, then lays the hand out again so raised cards drop back into
        /// line.
        /// </summary>
        public void BoChon_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            for (int i = 0; i < gm._players[0].CardInHand.Count; i++)
            {
                int cardnumber = gm._players[0].CardInHand[i];
                Card card = gm._cards[cardnumber - 9].GetComponent<Card>();
                if (card.wasSelected)
                {
                    card.wasSelected = false;
                }
            }
            gm.MoveUserCardToPos(0);
            gm._btnBoChon.SetActive(false);
        }
        /// <summary>
        /// Passing hides the same two buttons as a successful play, and sends an empty payload.
        /// </summary>
        public void BoLuot_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnDanhBai.SetActive(false);
            gm._btnBoLuot.SetActive(false);
            ISFSObject obj = new SFSObject();
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_BO_LUOT", obj, sfs.LastJoinedRoom));
        }
    }
}
