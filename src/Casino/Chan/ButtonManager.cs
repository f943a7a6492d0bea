/*
 * Handles the Chắn table's buttons: each handler finds the GameManager by tag, hides or disables
 * the buttons its action covers, then sends an extension command to the last joined room through
 * the shared connection. The class keeps no state of its own; every piece of table data it reads,
 * such as seat 0's hand and ready flag, comes from the GameManager at click time. Eat and throw
 * need a selected card and do nothing at all without one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X;
using Scripts.Network;

namespace Casino.Chan
{
    public class ButtonManager : MonoBehaviour
    {

        public void Ready_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnBack.GetComponent<Button>().interactable = false;
            ISFSObject ob = SFSObject.NewInstance();
            // Sends the opposite of seat 0's current flag: if that seat is ready, the request
            // carries false and asks to unready.
            ob.PutBool(Constants.PARS_IS_READY, !gm.ListPlayers[0].IsReady);
            Send(Commands.PLAYER_READY, ob);
        }

        public void BocBai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnAnBai.SetActive(false);
            gm._btnBocBai.SetActive(false);
            Send(Commands.OPEN_CARD, SFSObject.NewInstance());
        }

        public void AnBai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            int card = LaDangChon(gm);
            // Returns before any button is hidden, so the player can select a card and click
            // again.
            if (card < 0) return;
            gm._btnAnBai.SetActive(false);
            gm._btnBocBai.SetActive(false);
            // Eating also hides _btnDuoi, which drawing leaves as it is.
            gm._btnDuoi.SetActive(false);
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutInt(Constants.PARS_MATCHING_CARD, card);
            Send(Commands.PLAYER_EAT_CARD, ob);
        }

        public void DanhBai_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            int card = LaDangChon(gm);
            if (card < 0) return;
            gm._btnDanhBai.SetActive(false);
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutInt(Constants.PARS_TURNING_CARD, card);
            Send(Commands.PLAYER_THROW_CARD, ob);
        }

        public void Chiu_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnChiu.SetActive(false);
            gm._btnBoChiu.SetActive(false);
            Send(Commands.PLAYER_CHIU, SFSObject.NewInstance());
        }

        public void BoChiu_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnChiu.SetActive(false);
            gm._btnBoChiu.SetActive(false);
            Send(Commands.PLAYER_HUY_CHIU, SFSObject.NewInstance());
        }

        public void U_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnU.SetActive(false);
            gm._btnBoU.SetActive(false);
            Send(Commands.PLAYER_U, SFSObject.NewInstance());
        }

        public void BoU_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm._btnU.SetActive(false);
            gm._btnBoU.SetActive(false);
            Send(Commands.PLAYER_BO_U, SFSObject.NewInstance());
        }

        public void XemNoc_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Only made non-interactable, not hidden, unlike the other action buttons.
            gm._btnXemNoc.GetComponent<Button>().interactable = false;
            Send(Commands.XEM_NOC, SFSObject.NewInstance());
        }

        // Xướng cước ù: các cước đã chọn trong bảng xướng, mỗi cước một lần
        public void Xuong_OnClick()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.ChooseResultDialog.SetActive(false);
            XuongU_Manager xuongUManager = GameObject.FindGameObjectWithTag("XuongUManager").GetComponent<XuongU_Manager>();
            List<int> listCuoc = xuongUManager.GetSelected();
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutIntArray(Constants.PARS_LIST_CUOC_ID, listCuoc.ToArray());
            // Every chosen cước goes with a count of 1, so a selection of [3, 7] sends ids [3, 7]
            // and counts [1, 1]; an empty selection sends two empty arrays.
            ob.PutIntArray(Constants.PARS_LIST_CUOC_COUNT, listCuoc.Select(c => 1).ToArray());
            Send(Commands.GAME_RESULT, ob);
        }

        // Lá đang chọn trên tay (người chơi hoặc gợi ý chọn), -1: chưa chọn lá nào
        private int LaDangChon(GameManager gm)
        {
            // Walks seat 0's hand in order and returns the first id whose card in ListCards is
            // marked WasSelected, so a single selected card is expected.
            foreach (int cardId in gm.ListPlayers[0].CardInHand)
            {
                if (gm.ListCards[cardId].GetComponent<Card>().WasSelected)
                    return cardId;
            }
            return -1;
        }

        private void Send(string cmd, ISFSObject ob)
        {
            SmartFox sf = ConnectionManager.Connection;
            // The command goes to the room last joined, which here is the Chắn table.
            sf.Send(new ExtensionRequest(cmd, ob, sf.LastJoinedRoom));
        }
    }
}
