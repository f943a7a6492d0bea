using UnityEngine;

namespace Casino.Utility
{
    /// <summary>
    /// Ghế người chơi trên bàn: sẵn sàng, tiền, ẩn hiện; mỗi game kế thừa.
    /// </summary>
    public class BasePlayer : MonoBehaviour
    {
        public GameObject imgAvatar;
        public bool IsReady { get; set; }
        public double UserCash { get; set; }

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
            HidePlayer(false);
        }
    }
}
