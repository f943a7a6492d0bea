/*
 * Shows a text on a panel for a number of seconds, then hides it. The static Show finds the scene
 * object tagged "MessageManager" and forwards to its _Show.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Thông báo ngắn hiện trong vài giây rồi ẩn (tag "MessageManager" cho thông báo chung).
    /// </summary>
    public class Message : MonoBehaviour
    {
        public GameObject panel;
        public Text txtMessage;

        public static void Show(string msg, float time)
        {
            Message message = GameObject.FindGameObjectWithTag("MessageManager").GetComponent<Message>();
            message._Show(msg, time);
        }

        public void _Show(string msg, float time)
        {
            // Stopping first restarts the timer for each new message. Otherwise an earlier
            // coroutine could hide the newer message early.
            StopAllCoroutines();
            StartCoroutine(ShowFor(msg, time));
        }

        private IEnumerator ShowFor(string msg, float time)
        {
            txtMessage.text = msg;
            panel.SetActive(true);
            yield return new WaitForSeconds(time);
            panel.SetActive(false);
        }
    }
}
