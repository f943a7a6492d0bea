/*
 * Holds one seat's state at the MauBinh table: a host badge, a confirm flag, a leave flag, a
 * 13-card hand and a status label. SetPlayerExtraInfo and ClearGameInfo both reset every card to
 * -1, and Leave runs ClearGameInfo before the base leave logic. SetStatus writes the label, and
 * for the sorting phrase it starts DangXepCorotine, which animates trailing dots on that same Text
 * while the Text still contains the phrase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.MauBinh
{
    public class Player : BasePlayer
    {
        public GameObject cardBack;
        public Card[] cardsArray;

        public Image imgChuPhong;
        public Image imgStatus;
        public int PlayerIndex;

        private bool _isConfirm;

        public bool isLeave; //user leave photng

        private bool _isOwner;

        private Coroutine avatarCoroutine, dangXepCoroutine;

        public bool IsConfirm
        {
            get { return _isConfirm; }
            set { _isConfirm = value; }
        }

        public bool isOwner
        {
            get { return _isOwner; }
            // Setting the flag also shows or hides the host badge, so the two always match.
            set { _isOwner = value; imgChuPhong.gameObject.SetActive(value); }
        }

        public void SetPlayerExtraInfo(bool isConfirm, bool isChuPhong)
        {
            isOwner = isChuPhong;
            isLeave = false;
            // The incoming confirm flag is kept only when the seat is already ready; otherwise it
            // is forced to false.
            if (IsReady) IsConfirm = isConfirm;

            else IsConfirm = false;

            // A non-empty cardsArray must hold at least 13 cards, because indices 0 to 12 are
            // written.
            if (cardsArray.Length > 0)
            {
                for (int i = 0; i < 13; i++)
                {
                    Commons.WriteLog("set card index " + i);
                    cardsArray[i].cardNumber = -1;
                }
            }
        }

        public void ClearGameInfo()
        {
            IsConfirm = false;
            if (cardsArray.Length > 0)
            {
                for (int i = 0; i < 13; i++)
                {
                    cardsArray[i].cardNumber = -1;
                }
            }
            cardBack.SetActive(false);
            IsReady = false;
        }

        public override void Leave()
        {
            ClearGameInfo();
            base.Leave();
        }

        public void ShowCardBack()
        {
            cardBack.SetActive(true);
        }

        public void SetStatus(string val)
        {
            // Seat index 0 never shows a status label, so the call is ignored for it.
            if (PlayerIndex == 0)
                return;

            if (string.IsNullOrEmpty(val))
            {
                imgStatus.gameObject.SetActive(false);
                return;
            }

            imgStatus.gameObject.SetActive(true);
            imgStatus.transform.GetComponentInChildren<Text>().text = val;
            imgStatus.transform.GetComponentInChildren<Text>().alignment = TextAnchor.MiddleCenter;

            if(val == "Đang xếp")
            {
                // A running dot animation is stopped first, so two coroutines never write the
                // label at once.
                if (dangXepCoroutine != null)
                    StopCoroutine(dangXepCoroutine);
                dangXepCoroutine = StartCoroutine(DangXepCorotine());
            }
        }

        IEnumerator DangXepCorotine()
        {
            int dot = 0;
            float count1 = 0;
            float count2 = -1;
            string str = "  Đang xếp";

            imgStatus.transform.GetComponentInChildren<Text>().alignment = TextAnchor.MiddleLeft;
            while(!string.IsNullOrEmpty(imgStatus.transform.GetComponentInChildren<Text>().text) && imgStatus.transform.GetComponentInChildren<Text>().text.Contains("Đang xếp"))
            {
                count1 += Time.deltaTime;
                // count2 trails count1 in 0.2-second steps, and each step makes one text update.
                // It starts at -1, so early frames each pass this test: at about 0.016 s per
                // frame, the first five or so frames update one after another until count2 catches
                // up.
                if (count2 + 0.2f < count1)
                {
                    count2 += 0.2f;
                    dot++;
                    // dot cycles through 1, 2, 3 and 0. Each step adds a dot, and on 0 the text
                    // resets to the phrase without the two leading spaces used on the first pass.
                    if (dot > 3)
                    {
                        dot = 0;
                    }

                    if (dot == 0)
                    {
                        str = "Đang xếp";
                    }
                    else
                    {
                        str = str + ".";
                    }

                    imgStatus.transform.GetComponentInChildren<Text>().text = str;
                }
                yield return null;

            }
            yield break;
        }
    }
}
