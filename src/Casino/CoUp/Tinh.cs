/*
 * Checks whether this elephant piece may move exactly two squares diagonally to column cot, row
 * hang. The move fails if the square midway is occupied, or if IsUp is set and the move would
 * cross between rows 4 and 5. It also fails if the target holds a piece of its own side, or if
 * leaving the column would leave the two generals facing each other with nothing between.
 */
using UnityEngine;


namespace Casino.CoUp
{
    public class Tinh : QuanCo
    {
        public Tinh()
        {

        }
        public override bool IsCanMove(int cot, int hang)
        {

            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
                return false;

            if (hang == this.Hang || cot == this.Cot)
                return false;

            // With the previous test, only targets two rows and two columns away remain. Example:
            // from (2,0) the candidates are (0,2) and (4,2), since row -2 was already rejected by
            // the range check.
            if (hang != (this.Hang - 2) && hang != (this.Hang + 2))
                return false;
            if (cot != (this.Cot - 2) && cot != (this.Cot + 2))
                return false;


            //Khong tha bi chan
            if (hang < this.Hang && cot < this.Cot && BanCo.ViTri[this.Cot - 1, this.Hang - 1].TenQuanCo != eQuanCo.KHONG_CO)
                return false;
            // These tests, like the one above, take the blocking midpoint from the direction of
            // travel. Example: from (2,0) to (4,2) both row and column grow, so the square at
            // (3,1) is checked.
            if (hang < this.Hang && cot > this.Cot && BanCo.ViTri[this.Cot + 1, this.Hang - 1].TenQuanCo != eQuanCo.KHONG_CO)
                return false;
            if (hang > this.Hang && cot < this.Cot && BanCo.ViTri[this.Cot - 1, this.Hang + 1].TenQuanCo != eQuanCo.KHONG_CO)
                return false;
            if (hang > this.Hang && cot > this.Cot && BanCo.ViTri[this.Cot + 1, this.Hang + 1].TenQuanCo != eQuanCo.KHONG_CO)
                return false;


            //Khong qua song
            if (this.IsUp)
            {
                // The allowed half is chosen from the current row: a piece on rows 0–4 must stay
                // on 0–4, and one on rows 5–9 must stay on 5–9.
                if (this.Hang <= 4)
                {
                    if (hang < 0 || hang > 4)
                        return false;
                }
            }
            if (this.IsUp)
            {
                if (this.Hang >= 5)
                {
                    if (hang < 5 || hang > 9)
                        return false;
                }
            }

            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                return false;

            // Same shared-column check as in the other pieces. An elephant always leaves its
            // column, so the scan runs whenever it stands in the generals' shared column.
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
