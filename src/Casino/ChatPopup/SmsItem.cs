/*
 * Unity component holding the UI elements that display one chat message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casino.ChatPopup
{
    public class SmsItem : MonoBehaviour
    {
        public Image avatar;
        public Text displayName;
        public Text sendTime;
        public Text message;
    }
}
