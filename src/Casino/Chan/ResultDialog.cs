/*
 * Shows the round result text in a panel at full scale. Hide is a coroutine that shrinks the panel
 * to zero over 0.3 s and then deactivates it, which is why Show resets the scale first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Chan
{
    /// <summary>
    /// Bảng kết quả ván (tag "ResultDialog").
    /// </summary>
    public class ResultDialog : MonoBehaviour
    {
        public GameObject panel;
        public Text txtMessage;

        public void Show(string msg)
        {
            txtMessage.text = msg;
            panel.transform.localScale = Vector3.one;
            panel.SetActive(true);
        }

        public IEnumerator Hide()
        {
            yield return Commons.MoveObjectToLocalPos(panel, panel.transform.localPosition, Vector3.zero, 0.3f);
            panel.SetActive(false);
        }
    }
}
