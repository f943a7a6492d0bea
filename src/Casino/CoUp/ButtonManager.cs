/*
 * Handles the CoUp table's UI buttons: each handler finds a scene object by tag and calls into it,
 * or sends a SmartFox extension request to the last joined room. Ready, draw and resign reach the
 * server as PLAYER_READY, PLAYER_XIN_HOA and PLAYER_XIN_THUA. Draw and resign are refused locally
 * when BanCo.playPhe is KHONG_CO, and draw also checks elapsed time and BanCo.moveToDrawRequest
 * first.
 */
using Casino.CoUp;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using UnityEngine;

namespace Casino.CoUp
{
    public class ButtonManager : MonoBehaviour
    {
        /// <summary>
        /// Cleared for 60 seconds by the DelayXinHoa coroutine, then set back to true.
        /// </summary>
        private bool canXinHoa = true;

        public void Back_OnClick()
        {
            // FindGameObjectWithTag returns null when no object carries the tag, so this throws
            // NullReferenceException if the GameManager object is absent.
            var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gameManager.PlayerLeaveRoom();
        }

        public void Chat_OnClick()
        {
            var chat = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            chat.Show();
        }

        public void Camera_OnClick()
        {
            var dlg = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
            // The file name carries a 14-digit local timestamp down to the second, so two captures
            // in the same second get the same name.
            dlg.filename = string.Format("CoUp_{0}.png", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            dlg.Show();
        }

        public void NapTien_OnClick()
        {
            QuickSMS.Show();
        }

        public void Setting_OnClick()
        {
            var settDialog = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            settDialog.Show();

            // The dialog's first child panel is activated separately from Show.
            var settPanel = settDialog.transform.GetChild(0).gameObject;
            settPanel.SetActive(true);
        }

        public void Ready_OnClick()
        {
            var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // The button is hidden before sending, and the request asks for the opposite of
            // players[0]'s current IsReady, so the same action both readies and un-readies.
            gameManager._btnReady.gameObject.SetActive(false);

            ISFSObject parameters = new SFSObject();
            parameters.PutBool("isReady", !gameManager._players[0].IsReady);
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_READY", parameters, sfs.LastJoinedRoom));
        }

        public void XinHoa_OnClick()
        {
            var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (BanCo.playPhe == ePhe.KHONG_CO)
            {
                gameManager.ShowModal("Bạn là người xem");
                return;
            }

            // Example: timePlayer 400 with TimePlay values 300 and 350 gives 800 - 650 = 150,
            // below 300, so the request is refused; 300 pairs with the five-minute message shown.
            if(BanCo.timePlayer * 2f - gameManager._players[0].TimePlay - gameManager._players[1].TimePlay < 300f)
            {
                gameManager.ShowModal("Phải đủ 5 phút mới có thể xin hòa");
                return;
            }

            if(BanCo.moveToDrawRequest > 0)
            {
                gameManager.ShowModal("Bạn vừa xin hòa xong");
                return;
            }

            ISFSObject parameters = new SFSObject();
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_XIN_HOA", parameters, sfs.LastJoinedRoom));
            gameManager.PublicMessage("Đã gửi yêu cầu xin hòa.");
            // Set only after the request is sent; while it stays above zero further requests are
            // refused, until other code lowers it or ResetBanCo clears it.
            BanCo.moveToDrawRequest = 5;
        }

        /// <summary>
        /// Coroutine that holds canXinHoa false for 60 seconds of scaled time; it must be started
        /// through StartCoroutine to run.
        /// </summary>
        IEnumerator DelayXinHoa()
        {
            canXinHoa = false;
            yield return new WaitForSeconds(60f);
            canXinHoa = true;
        }

        public void XinThua_OnClick()
        {
            var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (BanCo.playPhe == ePhe.KHONG_CO)
            {
                gameManager.ShowModal("Bạn là người xem");
                return;
            }

            // Resignation sends an empty parameter object and asks for no confirmation before
            // sending.
            ISFSObject parameters = new SFSObject();
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("PLAYER_XIN_THUA", parameters, sfs.LastJoinedRoom));
        }
    }
}
