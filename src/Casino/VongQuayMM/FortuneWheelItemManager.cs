using UnityEngine;
using UnityEngine.UI;

namespace Casino.VongQuayMM
{
    // Hiển thị một ô của vòng quay: hình và số lượng
    public class FortuneWheelItemManager : MonoBehaviour
    {
        public Image imgIcon;
        public Text txtQty;
        public FortuneOption option;

        public void Init(FortuneOption _option)
        {
            option = _option;
            imgIcon.sprite = option.sprite;
            txtQty.text = option.qty > 1 ? "x" + option.qty : string.Empty;
        }
    }
}
