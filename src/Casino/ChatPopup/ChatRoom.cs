/*
 * Unity component holding one chat room's button, icon, title, id, flags and its SmsItemData
 * message list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Casino.ChatPopup
{
    public class ChatRoom : MonoBehaviour
    {
        public GameObject roomButton;
        public Image icon;
        public string iconPath;
        public string iconActivePath;
        public Text title;
        public string roomId;
        public bool isEnabled;
        public bool isActive;
        public string roomMsg;
        /// <summary>
        /// A serializable UnityEvent, so click listeners can be wired in the Inspector.
        /// </summary>
        public Button.ButtonClickedEvent roomClick;
        public List<SmsItemData> listMessage;
    }
}
