/*
 * Drives a bet summary panel whose rows each show a name and two dollar amounts. Show and Hide
 * open and close the panel's first child through Commons.MoveObjectToPos. Set writes a row by its
 * index, and Clear blanks every row. SetBien and SetKe find a row by its name text, so they only
 * work after Set has filled that name in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Casino.BaCay
{
    public class BetInfo : MonoBehaviour
    {
        #region variables
        /// <summary>
        /// Its first child is the object that Show and Hide pass to Commons.MoveObjectToPos.
        /// </summary>
        public GameObject PanelContent;
        /// <summary>
        /// Each row needs child 0 for the name, child 1 for the cuocbien amount and child 2 for the
        /// kecua amount.
        /// </summary>
        public GameObject[] Rows;
        #endregion
        #region function
        public void Close_OnClick()
        {
            StartCoroutine(Hide());
        }
        public void Show()
        {
            PanelContent.SetActive(true);
            // Starts the child at scale zero so the call below can take it to Vector3.one over 0.3
            // seconds.
            PanelContent.transform.GetChild(0).localScale = Vector3.zero;
            // Putting the panel last among its siblings makes it draw above the other UI under the
            // same parent.
            transform.SetAsLastSibling();
            StartCoroutine(Commons.MoveObjectToPos(PanelContent.transform.GetChild(0).gameObject, PanelContent.transform.GetChild(0).position, Vector3.one, 0.3f));
        }

        public IEnumerator Hide()
        {
            PanelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(PanelContent.transform.GetChild(0).gameObject, PanelContent.transform.GetChild(0).position, Vector3.zero, 0.3f));
            // The 0.4 second wait is longer than the 0.3 seconds passed above, so the call runs
            // out before the panel is deactivated.
            yield return new WaitForSeconds(0.4f);
            PanelContent.SetActive(false);
        }

        /// <summary>
        /// idx must be a valid index into Rows. For example, a cuocbien of 500 shows as "$"
        /// followed by whatever Commons.GetFriendlyNumber returns for 500.
        /// </summary>
        public void Set(int idx, string name, double cuocbien, double kecua)
        {
            Rows[idx].transform.GetChild(0).GetComponent<Text>().text = name;
            Rows[idx].transform.GetChild(1).GetComponent<Text>().text = "$" + Commons.GetFriendlyNumber(cuocbien);
            Rows[idx].transform.GetChild(2).GetComponent<Text>().text = "$" + Commons.GetFriendlyNumber(kecua);
        }

        public void SetBien(string name, double newBet, double oldBet)
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                // Rows are matched by exact name text. Only the first match is updated, and no
                // match does nothing. An empty name matches the first row that Clear blanked.
                if (Rows[i].transform.GetChild(0).GetComponent<Text>().text == name)
                {
                    StartCoroutine(Commons.CurrencyChange(Rows[i].transform.GetChild(1).GetComponent<Text>(), oldBet, newBet));
                    break;
                }
            }
        }

        public void SetKe(string name, double newBet, double oldBet)
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                if (Rows[i].transform.GetChild(0).GetComponent<Text>().text == name)
                {
                    StartCoroutine(Commons.CurrencyChange(Rows[i].transform.GetChild(2).GetComponent<Text>(), oldBet, newBet));
                    break;
                }
            }
        }

        /// <summary>
        /// Blanks the texts but leaves every row in place, so Set can fill them again by index.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                Rows[i].transform.GetChild(0).GetComponent<Text>().text = string.Empty;
                Rows[i].transform.GetChild(1).GetComponent<Text>().text = string.Empty;
                Rows[i].transform.GetChild(2).GetComponent<Text>().text = string.Empty;
            }
        }
        #endregion
    }
}
