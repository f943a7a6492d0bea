using UnityEngine;
using UnityEngine.UI;

namespace Casino.TaiXiuMini
{
    // Bảng chọn mức cược: mỗi mức một toggle
    public class BetManager : MonoBehaviour
    {
        public Toggle[] toggles;

        // Mức đang chọn, -1 nếu chưa chọn
        public int SelectedIndex
        {
            get { return System.Array.FindIndex(toggles, t => t.isOn); }
        }
    }
}
