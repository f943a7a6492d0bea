/*
 * Click handlers for the Co Tuong room's buttons. Each handler looks up its target by tag on every
 * click (GameManager, ChatManager, CaptureDialog, SettingControl). Ready, draw and resign send
 * SmartFox extension requests ("PLAYER_READY", "PLAYER_XIN_HOA", "PLAYER_XIN_THUA") with the last
 * joined room. The draw handler first checks BanCo.playPhe, the elapsed play time and
 * BanCo.moveToDrawRequest on the client.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Casino.CoTuong;
using Scripts.Network;

namespace Casino.CoTuong
{
    public class ButtonManager : MonoBehaviour
    {
        private bool canXinHoa = true;
        public void Back_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.PlayerLeaveRoom();
        }

        public void Chat_OnClick()
        {
            ChatManager chat = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            chat.Show();
        }

        public void Camera_OnClick()
        {
            CaptureScreen dlg = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
            // The screenshot name carries a 14-digit local timestamp, year down to the second, so
            // captures taken in different seconds get distinct files.
            dlg.filename = string.Format("CoTuong_{0}.png", DateTime.Now.ToString("yyyyMMddHHmmss"));
            dlg.Show();
        }

        public void NapTien_OnClick()
        {
            QuickSMS.Show();
        }

        public void Setting_OnClick()
        {
            SettingDialog dlg = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            dlg.Show();

            // After Show, the dialog's first child is activated explicitly as well.
            Transform settingViewTran = dlg.transform.GetChild(0);
            GameObject settingGO = settingViewTran.gameObject;
            settingGO.SetActive(true);
        }

        public void Ready_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // The ready button is hidden before sending. The request carries the negation of
            // _players[0].IsReady, so a player who is already ready sends false.
            gm._btnReady.gameObject.SetActive(false);
            Sfs2X.Entities.Data.ISFSObject param = Sfs2X.Entities.Data.SFSObject.NewInstance();
            param.PutBool("isReady", !gm._players[0].IsReady);

            Sfs2X.SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new Sfs2X.Requests.ExtensionRequest("PLAYER_READY", param, sfs.LastJoinedRoom));
        }
        
        public void XinHoa_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (BanCo.playPhe == ePhe.KHONG_CO)
            {
                gm.ShowModal("Bạn là người xem");
            }
            else if (BanCo.timePlayer * 2 - gm._players[0].TimePlay - gm._players[1].TimePlay < 300)
            {
                gm.ShowModal("Phải đủ 5 phút mới có thể xin hòa");
            }
            else if (BanCo.moveToDrawRequest > 0)
            {
                gm.ShowModal("Bạn vừa xin hòa xong");
            }
            else
            {
                Sfs2X.Entities.Data.ISFSObject param = Sfs2X.Entities.Data.SFSObject.NewInstance();
                Sfs2X.SmartFox sfs = ConnectionManager.Connection;
                sfs.Send(new Sfs2X.Requests.ExtensionRequest("PLAYER_XIN_HOA", param, sfs.LastJoinedRoom));
                gm.PublicMessage("Đã gửi yêu cầu xin hòa.");
                // Blocks further draw requests until moveToDrawRequest returns to zero, as
                // ResetBanCo does.
                BanCo.moveToDrawRequest = 5;
            }
        }

        /// <summary>
        /// Clears canXinHoa, waits 60 seconds of scaled game time, then sets it again. It runs only
        /// when started as a coroutine.
        /// </summary>
        IEnumerator DelayXinHoa()
        {
            canXinHoa = false;
            yield return new WaitForSeconds(60);
            canXinHoa = true;
        }

        public void XinThua_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (BanCo.playPhe == ePhe.KHONG_CO)
            {
                gm.ShowModal("Bạn là người xem");
                return;
            }

            // Resigning has no local check beyond the spectator test; the request carries an empty
            // parameter object.
            Sfs2X.Entities.Data.ISFSObject param = Sfs2X.Entities.Data.SFSObject.NewInstance();
            Sfs2X.SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new Sfs2X.Requests.ExtensionRequest("PLAYER_XIN_THUA", param, sfs.LastJoinedRoom));

            Waiting.Start();
        }
    }
}
