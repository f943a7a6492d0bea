/*
 * Checks whether this advisor piece may move one step diagonally to column cot, row hang. When
 * IsUp is set, it is also held to columns 3–5 and to rows 0–2 or 7–9, whichever band it stands in.
 * It may not land on its own side's piece. It may not leave the generals' shared column unless
 * another piece still stands between them.
 */
using UnityEngine;

namespace Casino.CoUp
{
    public class Sy : QuanCo
    {
        public Sy()
        {

        }
        public override bool IsCanMove(int cot, int hang)
        {
            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
                return false;

            if (this.IsUp)
            {
                if (cot < 3 || cot > 5)
                    return false;
            }


            // Together with the next test, this allows only the four diagonal neighbours. Example:
            // from (4,1) the targets are (3,0), (5,0), (3,2) and (5,2).
            if (hang == this.Hang || cot == this.Cot)
                return false;

            if (hang < (this.Hang - 1) || hang > (this.Hang + 1) || cot < (this.Cot - 1) || cot > (this.Cot + 1))
                return false;

            //Khong cho di chuyen len tren doi phuong

            if (IsUp && this.Hang <= 2)
            {
                if (hang < 0 || hang > 2)
                    return false;
            }
            if (IsUp && this.Hang >= 7)
            {
                if (hang < 7 || hang > 9)
                    return false;
            }

            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                return false;

            // A diagonal step always leaves the column, so unlike the cannon and the soldier, the
            // scan here has no cot check before it.
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && this.Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool hasQuanCan = false;
                int hNho = BanCo.PheDo.qTuong.Hang;
                int hLon = BanCo.PheDen.qTuong.Hang;
                if (hNho > hLon)
                {
                    hNho = hLon;
                    hLon = BanCo.PheDo.qTuong.Hang;
                }

                for (int i = hNho + 1; i < hLon; i++)
                {
                    if (i == this.Hang)
                        continue;
                    if (BanCo.ViTri[this.Cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                    {
                        hasQuanCan = true;
                        break;
                    }
                }
                if (hasQuanCan == false)
                    return false;
            }
            return true;
        }
    }
}
