/*
 * Plain data for one chat message, with every field held as a string.
 */
using UnityEngine;

namespace Casino.ChatPopup
{
    public class SmsItemData 
    {
        public string senderId;
        public string avatar;
        public string displayName;
        public string sendTime;
        public string message;
    }
}
