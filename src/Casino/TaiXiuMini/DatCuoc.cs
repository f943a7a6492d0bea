/*
 * Plain data record for one bet: type, time text, name, refund and stake.
 */
using UnityEngine;

namespace Casino.TaiXiuMini
{
    public class DatCuoc
    {
        public CuocType kieuCuoc;
        public string thoiGian;
        public string displayName;
        public double refunCash;
        public double betCash;
    }

}
