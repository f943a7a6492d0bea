using UnityEngine;
using UnityEngine.UI;

namespace Casino.CoUp
{
    // Một ô trên bàn cờ: quân đang đứng và dấu ô có thể đi tới
    public class OCo : MonoBehaviour
    {
        public int Cot, Hang;
        public eQuanCo TenQuanCo;
        public ePhe Phe;
        public int ThuTu;
        public GameObject CanMove;

        public void Init(int cot, int hang, ePhe phe, eQuanCo ten, int thutu)
        {
            Cot = cot;
            Hang = hang;
            Phe = phe;
            TenQuanCo = ten;
            ThuTu = thutu;
            Show(false);

            Button btn = CanMove.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => OCo_OnClick());
        }

        public void Show(bool show)
        {
            CanMove.SetActive(show);
        }

        //Nhấp vào ô có thể đi: gửi nước đi của quân đang chọn
        private void OCo_OnClick()
        {
            if (BanCo.QuanCoSelected == null)
                return;
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.DiChuyen(BanCo.QuanCoSelected, Cot, Hang);
        }
    }
}
