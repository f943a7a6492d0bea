/*
 * Extends BasePlayer with an integer ID, a list of bet records and a write-only flag that shows or
 * hides imgLamCai. Leave sets the ID to -1 before running the base logic.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Casino.TaiXiu
{
    public class Player : BasePlayer
    {
        public Image imgLamCai;
        /// <summary>
        /// There is no getter, so the flag is held only in the image GameObject's active state.
        /// </summary>
        public bool IsLamCai
        {
            set
            {
                imgLamCai.gameObject.SetActive(value);
            }
        }

        public int PlayerID = 0;
        public List<DatCuoc> playerBetList = new List<DatCuoc>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetPlayerExtraInfo(int playerID)
        {
            PlayerID = playerID;
        }

        public override void Leave()
        {
            // The ID is set before base.Leave runs, so the base code already sees -1.
            PlayerID = -1;
            base.Leave();
        }
    }

    public class DatCuoc
    {
        public CuocType kieuCuoc;
        public string thoiGian;
        public string displayName;
        public double refunCash;
        public double betCash;
    }
}
