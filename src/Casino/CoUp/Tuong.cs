/*
 * Checks whether this general may take one orthogonal step to column cot, row hang, within columns
 * 3–5 and within the row band 0–2 or 7–9 it stands in. The move fails if the target holds a
 * same-side piece. It also fails when the target column is the other general's column with no
 * piece between the two.
 */
using UnityEngine;

namespace Casino.CoUp
{
    public class Tuong : QuanCo
    {
        public Tuong()
        {

        }
        public override bool IsCanMove(int cot, int hang)
        {
            if (cot < 3 || cot > 5)
                return false;

            if (hang == this.Hang && cot == this.Cot)
                return false;

            if (hang != this.Hang && cot != this.Cot)
                return false;

            if (hang < (this.Hang - 1) || hang > (this.Hang + 1) || cot < (this.Cot - 1) || cot > (this.Cot + 1))
                return false;

            if (this.Hang <= 2)
            {
                if (hang < 0 || hang > 2)
                    return false;
            }
            if (this.Hang >= 7)
            {
                if (hang < 7 || hang > 9)
                    return false;
            }

            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                return false;
            cPhe phedoixung = new cPhe();
            if (Phe == ePhe.DO)
            {
                phedoixung = BanCo.PheDen;

            }
            else
            {
                phedoixung = BanCo.PheDo;
            }

            if (cot == phedoixung.qTuong.Cot)
            {
                bool khongcoquanan;
                int hangnho, hanglon;
                // The scan runs strictly between the target row and the other general. Example:
                // with the other general at (4,9), stepping from (4,1) to (4,2) scans rows 3–8,
                // and stepping sideways from (3,1) to (4,1) scans rows 2–8.
                if (this.Hang < phedoixung.qTuong.Hang)
                {
                    hangnho = (this.Hang >= hang) ? this.Hang + 1 : hang + 1;
                    hanglon = phedoixung.qTuong.Hang;
                }
                else
                {
                    // Mirrored case for a general on the higher rows: the scan starts just past
                    // the other general and stops before the lower of the current and target rows.
                    hangnho = phedoixung.qTuong.Hang + 1;
                    hanglon = (this.Hang <= hang) ? this.Hang : hang;
                }
                khongcoquanan = true;
                for (int hangha = hangnho; hangha < hanglon; hangha++)
                {
                    if (BanCo.ViTri[cot, hangha].TenQuanCo != eQuanCo.KHONG_CO)
                    {
                        khongcoquanan = false;
                        break;
                    }
                }
                // If every scanned square is empty, the generals would face each other, so the
                // move is refused.
                if (khongcoquanan)
                    return false;
            }


            return true;
        }
    }
}
