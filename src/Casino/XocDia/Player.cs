using System.Collections.Generic;
using UnityEngine;

namespace Casino.XocDia
{
    public class Player : BasePlayer
    {
        public GameObject imgLamCai;
        public int PlayerID;
        public List<DatCuoc> playerBetList = new List<DatCuoc>();
        // Cược của ván trước, để đặt lại
        public List<DatCuoc> lastBetList = new List<DatCuoc>();

        public void SetCash(double cash)
        {
            UserCash = cash;
            txtCash.text = Commons.GetFriendlyNumber(cash);
        }

        public override void Leave()
        {
            PlayerID = 0;
            playerBetList.Clear();
            lastBetList.Clear();
            imgLamCai.SetActive(false);
            base.Leave();
        }
    }

    // Một lần đặt cược: cửa (0 chẵn, 1 lẻ, 2 bốn sấp, 3 ba sấp một ngửa, 4 một sấp ba ngửa, 5 bốn ngửa) và số tiền
    public class DatCuoc
    {
        public int KieuCuoc;
        public double BetCash;
    }
}
