/*
 * Decides whether a Ma piece may jump to a target column and row on the 9-column by 10-row grid
 * held in BanCo.ViTri. IsCanMove first narrows the target by geometry to a two-by-one jump. It
 * then checks the adjoining leg square and the target's occupant. Finally it refuses a move that
 * would leave the two qTuong pieces on an open shared column.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Ma : QuanCo
    {
        public Ma()
            : base()
        {
        }

        public override bool IsCanMove(int cot, int hang)
        {
            //Ngoài phạm vi bàn cờ
            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
            {
                return false;
            }

            //Di chuyển dọc, ngang
            if (hang == Hang || cot == Cot)
            {
                return false;
            }

            //Di chuyển quá 2 ô
            if (hang < Hang - 2 || hang > Hang + 2 || cot < Cot - 2 || cot > Cot + 2)
            {
                return false;
            }

            //Không có chiều nào di chuyển đủ 2 ô
            if (hang > Hang - 2 && hang < Hang + 2 && cot > Cot - 2 && cot < Cot + 2)
            {
                return false;
            }

            //Đi 2 hàng, 1 cột
            if (hang == Hang - 2 || hang == Hang + 2)
            {
                if (cot == Cot - 2 || cot == Cot + 2)
                {
                    return false;
                }

                //Bị cản chân
                if (hang == Hang - 2 && BanCo.ViTri[Cot, Hang - 1].TenQuanCo != eQuanCo.KHONG_CO)
                {
                    return false;
                }

                if (hang == Hang + 2 && BanCo.ViTri[Cot, Hang + 1].TenQuanCo != eQuanCo.KHONG_CO)
                {
                    return false;
                }

                //Hàng mới bị quân cờ khác chiếm
                if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                {
                    return false;
                }
            }

            //Đi 2 cột, 1 hàng
            if (cot == Cot - 2 || cot == Cot + 2)
            {
                if (hang == Hang - 2 || hang == Hang + 2)
                {
                    return false;
                }

                if (cot == Cot - 2 && BanCo.ViTri[Cot - 1, Hang].TenQuanCo != eQuanCo.KHONG_CO)
                {
                    return false;
                }

                if (cot == Cot + 2 && BanCo.ViTri[Cot + 1, Hang].TenQuanCo != eQuanCo.KHONG_CO)
                {
                    return false;
                }

                if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                {
                    return false;
                }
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
