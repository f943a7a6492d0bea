/*
 * Decides whether a Sy piece may make one diagonal step within columns 3 to 5 and within rows 0 to
 * 2 or 7 to 9. The target must not hold a piece of its own side. The move must also not leave the
 * two qTuong pieces facing each other on an open column.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Sy : QuanCo
    {
        public Sy()
            : base()
        {
        }

        public override bool IsCanMove(int cot, int hang)
        {
            //Ngoài phạm vi cung: 3,4,5
            if (cot < 3 || cot > 5)
            {
                return false;
            }

            //Di chuyển dọc, ngang
            if (hang == Hang || cot == Cot)
            {
                return false;
            }

            //Di chuyển chiều dọc
            if (hang < Hang - 1 || hang > Hang + 1)
            {
                return false;
            }
            //Di chuyển chiều ngang
            if (cot < Cot - 1 || cot > Cot + 1)
            {
                return false;
            }

            // Which row band applies is chosen by the piece's current row.
            if (Hang <= 2)
            {
                if (hang < 0 || hang > 2)
                {
                    return false;
                }
            }

            if (Hang >= 7)
            {
                if (hang < 7 || hang > 9)
                {
                    return false;
                }
            }

            //Hàng mới bị quân cờ khác chiếm
            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
            {
                return false;
            }

            //Có tướng phải kiểm tra nguy cơ chiếu tướng
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && this.Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool blocked = false;
                int hang1 = BanCo.PheDo.qTuong.Hang;
                int hang2 = BanCo.PheDen.qTuong.Hang;
                if (hang1 > hang2)
                {
                    hang1 = hang2;
                    hang2 = BanCo.PheDo.qTuong.Hang;
                }
                for (int i = hang1 + 1; i < hang2; i++)
                {
                    if (i == Hang)
                    {
                        continue;
                    }

                    if (BanCo.ViTri[Cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                    {
                        blocked = true;
                        break;
                    }
                }

                if (!blocked)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
