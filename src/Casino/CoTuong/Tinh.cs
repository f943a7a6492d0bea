/*
 * Decides whether a Tinh piece may move exactly two squares diagonally while staying in its own
 * half of the grid, rows 0 to 4 or 5 to 9. The midpoint square must be empty and the target must
 * not hold its own side's piece. It also refuses a move that would leave the two qTuong pieces
 * facing each other on an open column.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Tinh : QuanCo
    {
        public Tinh()
            : base()
        {
        }

        public override bool IsCanMove(int cot, int hang)
        {
            //Di chuyển khác hàng, cột
            if (hang == Hang || cot == Cot)
            {
                return false;
            }

            //Di chuyển chiều dọc
            if (hang != Hang - 2 && hang != Hang + 2)
            {
                return false;
            }

            //Di chuyển chiều ngang
            if (cot != Cot - 2 && cot != Cot + 2)
            {
                return false;
            }

            //Ngoài phạm vi hàng của tinh: d-0;d-4 / đ-5;9
            if (Hang <= 4)
            {
                if (hang < 0 || hang > 4)
                {
                    return false;
                }
            }

            if (Hang >= 5)
            {
                if (hang < 5 || hang > 9)
                {
                    return false;
                }
            }

            //Kiểm tra ô giữa đường chéo bị cản
            if (hang < Hang && cot < Cot && BanCo.ViTri[Cot - 1, Hang - 1].TenQuanCo != eQuanCo.KHONG_CO)
            {
                return false;
            }

            if (hang < Hang && cot > Cot && BanCo.ViTri[Cot + 1, Hang - 1].TenQuanCo != eQuanCo.KHONG_CO)
            {
                return false;
            }

            if (hang > Hang && cot < Cot && BanCo.ViTri[Cot - 1, Hang + 1].TenQuanCo != eQuanCo.KHONG_CO)
            {
                return false;
            }

            if (hang > Hang && cot > Cot && BanCo.ViTri[Cot + 1, Hang + 1].TenQuanCo != eQuanCo.KHONG_CO)
            {
                return false;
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
