/*
 * Checks whether this soldier may move to column cot, row hang. The forward direction comes from
 * where its own general stands: if the general is on rows 0–2, forward means a higher row, and
 * otherwise a lower row. Before crossing into the far half, the soldier may only step one square
 * forward. After crossing, it may also step one square sideways. It may never land on its own
 * side's piece, and a sideways step off the generals' shared column needs another piece left
 * between them.
 */
using UnityEngine;

namespace Casino.CoUp
{
    public class Tot : QuanCo
    {
        public Tot()
        {

        }
        public override bool IsCanMove(int cot, int hang)
        {

            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
                return false;

            // Picks this soldier's own side so its general's row can set the direction.
            cPhe pCuaTa = (Phe == ePhe.DO) ? BanCo.PheDo : BanCo.PheDen;

            if (pCuaTa.qTuong.Hang <= 2)
            {
                // For this side, rows 0–4 are the home half, and at row 5 or beyond the soldier
                // has crossed. Example: at (3,4) only (3,5) is allowed, while at (3,5) the targets
                // (2,5) and (4,5) are also allowed.
                if (this.Hang < 5)
                {
                    if (cot != this.Cot)
                        return false;
                    if (hang != this.Hang + 1)
                        return false;
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                        return false;
                }
                else
                {
                    // The empty branches accept the move's shape, and any other target falls
                    // through to the rejection.
                    if (hang == this.Hang + 1 && cot == this.Cot)
                    {
                    }
                    else if (hang == this.Hang && (cot == this.Cot - 1 || cot == this.Cot + 1))
                    {
                    }
                    else
                    {
                        return false;
                    }
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                        return false;
                }
            }
            else if (this.Hang > 4)
            {
                // Mirrored case with the general on the high rows: rows 5–9 are home and forward
                // means one row lower.
                if (cot != this.Cot)
                    return false;
                if (hang != this.Hang - 1)
                    return false;
                if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    return false;
            }
            else
            {
                // A crossed soldier on this side may step one row lower or one column sideways.
                if (hang == this.Hang - 1 && cot == this.Cot)
                {
                }
                else if (hang == this.Hang && (cot == this.Cot - 1 || cot == this.Cot + 1))
                {
                }
                else
                {
                    return false;
                }
                if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe)
                    return false;
            }

            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && this.Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool hasQuanCan = false;
                // Forward steps stay in the column and keep the soldier as a blocker, so only
                // sideways steps need the scan.
                if (cot != this.Cot)
                {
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
            }
            return true;
        }
    }
}
