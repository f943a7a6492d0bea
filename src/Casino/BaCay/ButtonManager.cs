/*
 * Handlers for the in-game buttons of the BaCay table. Most look up the GameManager, ChatManager,
 * capture or settings object by tag each time they are clicked, so those tagged objects must exist
 * in the scene. Game actions send a SmartFox ExtensionRequest to the last joined room, and some
 * first hide buttons through GameManager. Cuoc_OnClick stores the chosen rate in
 * GameManager.defaultBetRate, and Ready_OnClick later sends that rate to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X;
using Scripts.Network;
using System;

namespace Casino.BaCay
{
    public class ButtonManager : MonoBehaviour
    {

        public void Back_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.PlayerLeaveRoom();
        }

        public void Chat_OnClick()
        {
            ChatManager cm = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            cm.Show();
        }

        public void Camera_OnClick()
        {
            CaptureScreen cs = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
            // The name is "BaCay_" plus the local time in the yyyyMMddHHmmss pattern, so captures
            // taken in different seconds get different files.
            cs.filename = string.Format("BaCay_{0}.png",DateTime.Now.ToString("yyyyMMddHHmmss"));
            cs.Show();
        }

        public void NapTien_OnClick()
        {
            QuickSMS.Show();
        }

        public void Setting_OnClick()
        {
            SettingDialog sd = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
            sd.Show();
            // Child 0 of the settings dialog is its sub menu, switched on after Show.
            GameObject subMenu = sd.transform.GetChild(0).gameObject;
            subMenu.SetActive(true);
        }

        /// <summary>
        /// bai_type defaults to 0 when the button passes no argument.
        /// </summary>
        public void Ready_OnClick(int bai_type=0)
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Cancels the automatic ready and hides the Ready button before sending, so a manual
            // click is not followed by a second ready.
            gm.CancelAutoReady();
            gm._btnReady.gameObject.SetActive(false);
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutBool("isReady", true);
            // Sends the rate last chosen in Cuoc_OnClick, which is index + 1.
            ob.PutInt("betRate",gm.defaultBetRate);
            ob.PutInt("baiType", bai_type);
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_READY", ob, sf.LastJoinedRoom));
        }

        public void VaoGa_OnClick()
        {
            ISFSObject ob = SFSObject.NewInstance();
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_VAO_GA", ob, sf.LastJoinedRoom));
        }

        public void DatCuoc_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.ActiveBetButton("DAT_CUOC",0);
        }

        public void BocCai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Hides child 1 of the stilt object when the request is sent.
            gm.stilt.transform.GetChild(1).gameObject.SetActive(false);
            ISFSObject ob = SFSObject.NewInstance();
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_BOC_CAI", ob, sf.LastJoinedRoom));
        }

        public void NguaBai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Buttons are disabled before the request is sent, which blocks a second click while
            // the server replies.
            gm.DisActiveButton();
            ISFSObject ob = SFSObject.NewInstance();
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_NGUA_BAI", ob, sf.LastJoinedRoom));
        }

        public void UpBo_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.DisActiveButton();
            ISFSObject ob = SFSObject.NewInstance();
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_UP_BO", ob, sf.LastJoinedRoom));
        }

        public void BetInfo_OnClick()
        {

            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.BetInfoManager.Show();
        }

        /// <summary>
        /// index should be 0 to 4 to match the five rate buttons. For example, index 2 highlights
        /// the third button, uses the icon_chip3 sprite, sets totalBet to GameCash * 3 and sets
        /// defaultBetRate to 3. An index outside 0 to 4 highlights nothing and spawns no chip, but
        /// still sets defaultBetRate.
        /// </summary>
        public void Cuoc_OnClick(int index)
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            for(int i = 0; i < 5; i++)
            {
                gm._btnMucCuoc[i].transform.Find("ImgBorder").gameObject.SetActive(i == index);
                if(i==index)
                {
                    var chipfly = (GameObject)Instantiate(Resources.Load("Prefaps/XocDia/imgXuCuoc"));
                    chipfly.GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("Sprites/XocDia/icon_chip{0}", (index + 1)));
                    // The chip spawns one unit above the chosen button and is sent toward a point
                    // one unit above the local player's TotalBet.
                    chipfly.transform.position = new Vector3(gm._btnMucCuoc[i].transform.position.x, gm._btnMucCuoc[i].transform.position.y + 1);
                    chipfly.transform.SetParent(gm._btnMucCuoc[i].transform);
                    chipfly.transform.localScale = new Vector3(.7f, .7f, 1f);
                    StartCoroutine(Commons.MoveObjectToPos(chipfly, new Vector3(gm._players[0].TotalBet.transform.position.x, gm._players[0].TotalBet.transform.position.y + 1), new Vector3(0.6f, .6f), .6f, true,true));
                    // _players[0] is the player whose bet display this method updates.
                    gm._players[0].totalBet = gm.GameCash * (index + 1);
                }
            }
            gm.defaultBetRate = index + 1;
        }
    }
}
