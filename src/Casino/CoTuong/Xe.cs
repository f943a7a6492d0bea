using Casino.CoTuong;
using UnityEngine;

namespace Casino.CoTuong
{
    public class Xe : QuanCo
    {
        public Xe() : base()
        {

        }

        /*
        The Xe (rook) moves vertically and horizontally across the board. It cannot jump over other
        pieces. The Xe can capture an opponent’s piece by landing on it, removing it from
        play.
        */
        public override bool IsCanMove(int cot, int hang)
        {
            // The board is 9 columns (cot 0..8) by 10 rows (hang 0..9), matching the ViTri grid,
            // so anything outside is never a legal target.
            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
            {
                return false;
            }

            // A rook target must share this piece's row or its column.
            if (hang != this.Hang && cot != this.Cot)
            {
                return false;
            }

            if (hang == this.Hang && (cot >= 0 && cot <= 8))
            {
                if (cot > this.Cot)
                {
                    // Only the squares strictly between the two ends are scanned; the destination
                    // is checked separately so an enemy piece there can still be captured.
                    for (var tmpX = this.Cot + 1; tmpX < cot; tmpX++)
                    {
                        if (BanCo.ViTri[tmpX, hang].TenQuanCo != eQuanCo.KHONG_CO)
                        {
                            return false;
                        }
                    }
                }

                if (cot < this.Cot)
                {
                    for (var tmpX = cot + 1; tmpX <= this.Cot - 1; tmpX++)
                    {
                        if (BanCo.ViTri[tmpX, hang].TenQuanCo != eQuanCo.KHONG_CO)
                        {
                            return false;
                        }
                    }
                }

                // Landing on an enemy piece is a capture, but a square held by the same side is
                // refused.
                if ((BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO) && (BanCo.ViTri[cot, hang].Phe == this.Phe))
                {
                    return false;
                }
            }

            if (cot == this.Cot && (hang >= 0 && hang <= 9))
            {
                if (hang > this.Hang)
                {
                    for (var tmpY = this.Hang + 1; tmpY < hang; tmpY++)
                    {
                        if (BanCo.ViTri[cot, tmpY].TenQuanCo != eQuanCo.KHONG_CO)
                        {
                            return false;
                        }
                    }
                }

                if (hang < this.Hang)
                {
                    for (var tmpY = hang + 1; tmpY <= this.Hang - 1; tmpY++)
                    {
                        if (BanCo.ViTri[cot, tmpY].TenQuanCo != eQuanCo.KHONG_CO)
                        {
                            return false;
                        }
                    }
                }

                if ((BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO) && (BanCo.ViTri[cot, hang].Phe == this.Phe))
                {
                    return false;
                }
            }

            // If both generals stand on one column and this rook is on that column too, it may
            // leave the column only if another piece still separates the generals.
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && Cot == BanCo.PheDo.qTuong.Cot)
            {
                var blocked = false;
                if (cot != this.Cot)
                {
                    var beginH = BanCo.PheDo.qTuong.Hang;
                    var endH = BanCo.PheDen.qTuong.Hang;
                    // Swap so the scan always runs from the lower row to the higher, whichever
                    // side is below.
                    if (beginH > endH)
                    {
                        beginH = endH;
                        endH = BanCo.PheDo.qTuong.Hang;
                    }
                    // For example, generals on rows 0 and 9 give rows 1..8; the rook's own row is
                    // skipped because it is the piece leaving.
                    for (var i = beginH + 1; i < endH; i++)
                    {
                        if (i == this.Hang)
                            continue;

                        if (BanCo.ViTri[Cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                        {
                            blocked = true;
                            
                            break;
                        }
                    }

                    if (!blocked)
                        return false;
                }
                
            }

            return true;
        }
    }
}
