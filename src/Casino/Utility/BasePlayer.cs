using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Ghế người chơi trên bàn: sẵn sàng, tiền, ẩn hiện; mỗi game kế thừa.
    /// </summary>
    public class BasePlayer : MonoBehaviour
    {
        public GameObject imgAvatar;
        public virtual bool IsReady { get; set; }
        public virtual double UserCash { get; set; }
        public string UserName;
        public Text txtName;
        public Text txtCash;

        /// <summary>
        /// Ngồi vào ghế: tên, tiền (biến của user) rồi hiện ghế.
        /// </summary>
        public void SetPlayerInfo(User user)
        {
            UserName = user.Name;
            txtName.text = user.ContainsVariable("DisplayName") ? user.GetVariable("DisplayName").GetStringValue() : user.Name;
            UserCash = user.ContainsVariable("UserCash") ? user.GetVariable("UserCash").GetDoubleValue() : 0;
            txtCash.text = Commons.GetFriendlyNumber(UserCash);
            HidePlayer(true);
        }

        public void HidePlayer(bool isShow)
        {
            gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Người chơi rời bàn: ghế trống.
        /// </summary>
        public virtual void Leave()
        {
            IsReady = false;
            UserCash = 0;
            UserName = null;
            HidePlayer(false);
        }
    }
}
