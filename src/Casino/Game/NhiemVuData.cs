/*
 * Two serializable data holders: one for a task's fields (gold and silver amounts, status, icon
 * URL) plus a click event, one for an avatar name plus a change event.
 */
using System;
using UnityEngine.UI;

namespace Casino.Game
{
    [Serializable]
    public class NhiemVuItem
    {
        public int id;
        public string name;
        public string code;
        public string des;
        public double goldAmt;
        public double silverAmt;
        public int goldQuantity;
        public int silverQuantity;
        public int status;
        public string type;
        public int unvStatus;
        public string iconUrl;

        /// <summary>
        /// ButtonClickedEvent is a parameterless UnityEvent.
        /// </summary>
        public Button.ButtonClickedEvent btnClick;
    }

    [Serializable]
    public class AvatarItem
    {
        public string avatarName;
        public Button.ButtonClickedEvent changeAvatar;
    }

}
