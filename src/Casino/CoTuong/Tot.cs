/*
 * Decides whether a Tot piece may move to a target square. Its forward direction comes from its
 * own qTuong: a side whose qTuong is in rows 0 to 2 advances to higher rows, the other side to
 * lower rows. Before reaching the far half it may only step one square forward. After that it may
 * also step one square sideways, but never backwards and never onto its own side's piece.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Tot : QuanCo
    {
        public Tot()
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

            // This side's record is read only for its qTuong row, which fixes the direction of
            // travel.
            cPhe phe = this.Phe != ePhe.DO ? BanCo.PheDen : BanCo.PheDo;
            if (phe.qTuong.Hang <= 2)
            {
                // When advancing upward, rows 0 to 4 are the piece's own half, so only a single
                // straight step forward is allowed.
                if (Hang < 5)
                {
                    if (cot != Cot)
                    {
                        return false;
                    }
                    if (hang != Hang + 1)
                    {
                        return false;
                    }
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    {
                        return false;
                    }
                }
                else
                {
                    // Allowed targets in the far half are one row forward in the same column, or
                    // the same row one column left or right. For example, from (2,6) an
                    // upward-moving piece may reach (2,7), (1,6) or (3,6).
                    if ((hang != Hang + 1 || cot != Cot) && (hang != Hang || (cot != Cot - 1 && cot != Cot + 1)))
                    {
                        return false;
                    }
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // For the downward side, rows 5 to 9 are its own half, so Hang above 4 means it
                // has not yet crossed.
                if (Hang > 4)
                {
                    if (cot != Cot)
                    {
                        return false;
                    }
                    if (hang != Hang - 1)
                    {
                        return false;
                    }
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    {
                        return false;
                    }
                }
                else
                {
                    if ((hang != Hang - 1 || cot != Cot) && (hang != Hang || (cot != Cot - 1 && cot != Cot + 1)))
                    {
                        return false;
                    }
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    {
                        return false;
                    }
                }
            }

            //Có tướng phải kiểm tra nguy cơ chiếu tướng
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && this.Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool blocked = false;
                // A forward step keeps the piece on its column, where it still blocks the qTuong
                // pieces. Only a sideways step runs the scan.
                if (cot != Cot)
                {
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
            }

            return true;
        }
    }
}
