/*
 * Shows a detail popup for one TaiXiuMiniHistory round: the round number, the date, three dice
 * faces with their total, and separate XIU and TAI tables of bets with summed refunds and stakes.
 * Show runs a coroutine that clears both tables and refills them from the history's two bet lists.
 * Each table is padded with blank rows up to six, then the panel is animated toward Vector3.one
 * and both tables are scrolled to the top one frame later. Close_OnClick shrinks the panel when
 * the click falls outside it, and hide deactivates the panel after 0.4 seconds.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Casino.TaiXiuMini
{
    public class HistoryDetailManager : MonoBehaviour
    {
        public GameObject goContentPanel;

        public Text txtPhien;
        public Text txtThoiGian;

        public Image imgDice1;
        public Image imgDice2;
        public Image imgDice3;
        public Text txtScore;

        public GameObject goXiuContent;
        public GameObject goXiuSummary;
        public GameObject goTaiContent;
        public GameObject goTaiSummary;

        public void Show(TaiXiuMiniHistory history)
        {
            StartCoroutine(show(history));
        }

        IEnumerator show(TaiXiuMiniHistory history)
        {
            goContentPanel.SetActive(true);
            // The scale starts at zero so the Commons call at the end grows the panel toward
            // Vector3.one, the mirror of hide.
            goContentPanel.transform.GetChild(0).localScale = Vector3.zero;

            // clear old data
            int maxIdx = goXiuContent.transform.GetChild(0).childCount - 1;
            // The count minus one gives -1 for an empty table, so the loop is skipped. Because
            // Destroy is deferred to the end of the frame, the rows are removed only after this
            // frame.
            for (int i = maxIdx; i >= 0; i--)
            {
                Destroy(goXiuContent.transform.GetChild(0).GetChild(i).gameObject);
            }
            maxIdx = goTaiContent.transform.GetChild(0).childCount - 1;
            for (int i = maxIdx; i >= 0; i--)
            {
                Destroy(goTaiContent.transform.GetChild(0).GetChild(i).gameObject);
            }


            //**************** show result
            // set chung
            txtPhien.text = string.Format("Phiên #{0}", history.phienID);
            txtThoiGian.text = string.Format("Ngày {0}", history.thoiGian);
            // ketQua must hold at least three values. Each value picks a sprite by suffix, e.g. a
            // 4 loads "Sprites/TaiXiu/dice4".
            imgDice1.sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + history.ketQua[0]);
            imgDice2.sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + history.ketQua[1]);
            imgDice3.sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + history.ketQua[2]);

            int score = history.ketQua[0] + history.ketQua[1] + history.ketQua[2];
            // Totals up to 10 are labelled XỈU and higher ones TÀI. For example, 3+4+3 gives "10
            // điểm - XỈU" and 3+4+4 gives "11 điểm - TÀI".
            if (score <= 10)
            {
                txtScore.text = string.Format("{0} điểm - XỈU", score);
            }
            else
            {
                txtScore.text = string.Format("{0} điểm - TÀI", score);
            }


            // XIU
            double refundTotal = 0, betTotal = 0;
            // The sums are built in the same pass that creates each row, so the summary always
            // matches the rows shown.
            for (int i = 0; i < history.xiuCuocList.Count; i++)
            {
                refundTotal += history.xiuCuocList[i].refunCash;
                betTotal += history.xiuCuocList[i].betCash;

                // generate big bet board
                GameObject boardItem =
                    (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/CuocItem"));
                boardItem.transform.SetParent(goXiuContent.transform.GetChild(0));
                boardItem.transform.localScale = Vector3.one;

                boardItem.transform.GetChild(0).GetComponent<Text>().text = history.xiuCuocList[i].thoiGian;
                boardItem.transform.GetChild(1).GetComponent<Text>().text = history.xiuCuocList[i].displayName;
                boardItem.transform.GetChild(2).GetComponent<Text>().text = Commons.GetFriendlyNumber(history.xiuCuocList[i].refunCash);
                boardItem.transform.GetChild(3).GetComponent<Text>().text = Commons.GetFriendlyNumber(history.xiuCuocList[i].betCash); ;


            }
            // Padding starts at the list length, so a table always shows at least six rows. Two
            // bets add four blank rows; six or more add none.
            for (int i = history.xiuCuocList.Count; i < 6; i++)
            {
                // generate big bet board
                GameObject boardItem =
                    (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/CuocItem"));
                boardItem.transform.SetParent(goXiuContent.transform.GetChild(0));
                boardItem.transform.localScale = Vector3.one;

                boardItem.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(1).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(3).GetComponent<Text>().text = string.Empty;
            }
            // Summary child 1 takes the refund total and child 2 the stake total, matching the
            // order of the row columns. Child 0 is left unchanged.
            goXiuSummary.transform.GetChild(1).GetComponent<Text>().text = Commons.GetFriendlyNumber(refundTotal);
            goXiuSummary.transform.GetChild(2).GetComponent<Text>().text = Commons.GetFriendlyNumber(betTotal);


            // TAI
            refundTotal = 0; betTotal = 0;
            // The totals were reset just above, so the XIU sums do not carry into the TAI summary.
            for (int i = 0; i < history.taiCuocList.Count; i++)
            {
                refundTotal += history.taiCuocList[i].refunCash;
                betTotal += history.taiCuocList[i].betCash;

                // generate big bet board
                GameObject boardItem =
                    (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/CuocItem"));
                boardItem.transform.SetParent(goTaiContent.transform.GetChild(0));
                boardItem.transform.localScale = Vector3.one;

                boardItem.transform.GetChild(0).GetComponent<Text>().text = history.taiCuocList[i].thoiGian;
                boardItem.transform.GetChild(1).GetComponent<Text>().text = history.taiCuocList[i].displayName;
                boardItem.transform.GetChild(2).GetComponent<Text>().text = Commons.GetFriendlyNumber(history.taiCuocList[i].refunCash);
                boardItem.transform.GetChild(3).GetComponent<Text>().text = Commons.GetFriendlyNumber(history.taiCuocList[i].betCash); ;
            }
            // The TAI table is padded to six rows in the same way as XIU.
            for (int i = history.taiCuocList.Count; i < 6; i++)
            {
                // generate big bet board
                GameObject boardItem =
                    (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/CuocItem"));
                boardItem.transform.SetParent(goTaiContent.transform.GetChild(0));
                boardItem.transform.localScale = Vector3.one;

                boardItem.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(1).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
                boardItem.transform.GetChild(3).GetComponent<Text>().text = string.Empty;
            }
            goTaiSummary.transform.GetChild(1).GetComponent<Text>().text = Commons.GetFriendlyNumber(refundTotal);
            goTaiSummary.transform.GetChild(2).GetComponent<Text>().text = Commons.GetFriendlyNumber(betTotal);
            StartCoroutine(Commons.MoveObjectToLocalPos(goContentPanel.transform.GetChild(0).gameObject, goContentPanel.transform.GetChild(0).localPosition, Vector3.one, 0.3f, true, false, 0));
            // Waiting one frame lets the old rows finish being destroyed and the new ones join the
            // layout, so both scroll views reset to the real top.
            yield return null;
            ScrollRectExtensions.ScrollToTop(goXiuContent.GetComponent<ScrollRect>());
            ScrollRectExtensions.ScrollToTop(goTaiContent.GetComponent<ScrollRect>());
        }

        #region ClickBtn+Touch Screen
        /// <summary>
        /// The bounds come from the inner panel's world corners. A click inside it is ignored, and
        /// only a click outside hides the popup.
        /// </summary>
        public void Close_OnClick()
        {
            RectTransform rt = goContentPanel.transform.GetChild(0).GetComponent<RectTransform>();
            Vector2 touchPos = Input.mousePosition;
            Vector3[] rl = new Vector3[4];
            rt.GetWorldCorners(rl);
            if (touchPos.x < rl[0].x || touchPos.x > rl[2].x || touchPos.y < rl[0].y || touchPos.y > rl[2].y)
            {
                StartCoroutine(hide());
            }
        }

        IEnumerator hide()
        {
            goContentPanel.transform.GetChild(0).localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToLocalPos(goContentPanel.transform.GetChild(0).gameObject, goContentPanel.transform.GetChild(0).localPosition, Vector3.zero, 0.3f, true, false, 0));
            // The wait outlasts the 0.3 s shrink, so the panel is turned off only after the
            // animation ends.
            yield return new WaitForSeconds(0.4f);
            goContentPanel.SetActive(false);
        }
        #endregion

    }
}
