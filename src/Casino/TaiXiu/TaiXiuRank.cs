/*
 * Builds and animates a ranking popup from a server SFS array that has one object per entry. Show
 * starts a coroutine that activates the panel at zero scale and destroys the existing rows. It
 * then instantiates one RankItem prefab per entry, animates the inner panel toward Vector3.one,
 * and scrolls to the top one frame later. Close_OnClick starts the hide coroutine only when the
 * pointer lies outside the inner panel's rectangle.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Casino.TaiXiu
{
    public class TaiXiuRank : MonoBehaviour
    {
        public GameObject goRankPanel;
        public GameObject goRankContent;

        public void Show(ISFSArray rankArray)
        {
            StartCoroutine(show(rankArray));
        }

        IEnumerator show(ISFSArray rankArray)
        {
            goRankPanel.SetActive(true);
            // The scale is reset here so the Commons call at the end starts from zero and moves
            // toward Vector3.one, the reverse of hide.
            goRankPanel.transform.GetChild(0).localScale = Vector3.zero;

            // clear old data
            int maxIdx = goRankContent.transform.GetChild(0).childCount;
            // Unity defers Destroy to the end of the frame, so the child indices stay stable and a
            // forward index loop still removes every old row.
            for (int i = 0; i < maxIdx; i++)
            {
                Destroy(goRankContent.transform.GetChild(0).GetChild(i).gameObject);
            }
            // show result
            for (int i = 0; i < rankArray.Size(); i++)
            {
                ISFSObject obj = rankArray.GetSFSObject(i);
                // generate big bet board
                GameObject boardItem =
                    (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/RankItem"));
                boardItem.transform.SetParent(goRankContent.transform.GetChild(0));
                boardItem.transform.localScale = Vector3.one;

                // Only the first three rows get the sprites leaderboard_1 to leaderboard_3. From
                // the fourth row on, the medal Image is turned off so the prefab's default sprite
                // does not show.
                if (i == 0)
                {
                    boardItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Game/leaderboard_1");
                }
                else if (i == 1)
                {
                    boardItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Game/leaderboard_2");
                }
                else if (i == 2)
                {
                    boardItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Game/leaderboard_3");
                }
                else
                {
                    boardItem.transform.GetChild(0).GetComponent<Image>().enabled = false;
                }
                // The path is built by appending the server string, so a userAvatar of "5" loads
                // "Sprites/Avatar/avatar5".
                boardItem.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Avatar/avatar" + obj.GetUtfString("userAvatar"));
                boardItem.transform.GetChild(2).GetComponent<Text>().text = obj.GetUtfString("displayName");
                // "N0" rounds to a whole number with group separators, e.g. 1234567.8 becomes
                // "1,234,568" under an en-US culture.
                boardItem.transform.GetChild(3).GetComponent<Text>().text = obj.GetDouble("userCashAffect").ToString("N0");
            }
            StartCoroutine(Commons.MoveObjectToLocalPos(goRankPanel.transform.GetChild(0).gameObject, goRankPanel.transform.GetChild(0).localPosition, Vector3.one, 0.3f, true, false, 0));
            // Yielding one frame lets the deferred Destroy calls finish and the new rows enter the
            // layout before the scroll is reset.
            yield return null;
            ScrollRectExtensions.ScrollToTop(goRankContent.GetComponent<ScrollRect>());
        }

        #region ClickBtn+Touch Screen
        /// <summary>
        /// rl[0] is the bottom-left and rl[2] the top-right world corner, so a click inside that
        /// box is ignored and only a click outside closes the popup.
        /// </summary>
        public void Close_OnClick()
        {
            RectTransform rt = goRankPanel.transform.GetChild(0).GetComponent<RectTransform>();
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
            goRankPanel.transform.GetChild(0).localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToLocalPos(goRankPanel.transform.GetChild(0).gameObject, goRankPanel.transform.GetChild(0).localPosition, Vector3.zero, 0.3f, true, false, 0));
            // The 0.4 s wait is longer than the 0.3 s animation, so the panel is deactivated only
            // after it has shrunk.
            yield return new WaitForSeconds(0.4f);
            goRankPanel.SetActive(false);
        }
        #endregion

    }
}
