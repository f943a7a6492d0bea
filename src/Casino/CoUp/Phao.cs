/*
 * Decides whether this cannon piece may go to column cot, row hang on the shared BanCo.ViTri grid,
 * which has columns 0–8 and rows 0–9. A quiet move must slide along the piece's row or column, and
 * every square up to and including the target must be empty. A capture must land on an enemy piece
 * with exactly one piece of any side strictly between. Last, if both generals share this piece's
 * column, the cannon may leave that column only while another piece still stands between them.
 */
using UnityEngine;

namespace Casino.CoUp
{
    public class Phao : QuanCo
    {
        public Phao()
        {

        }
        public override bool IsCanMove(int cot, int hang)
        {

            // Counts the pieces strictly between origin and target; only the capture branch uses
            // it.
            int countQuanCanChan = 0;


            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
                return false;

            // Rejects any target that matches neither the current row nor the current column. The
            // piece's own square passes this test, but it is turned away later because it holds a
            // same-side piece.
            if (hang != this.Hang && cot != this.Cot)
                return false;


            if (hang >= 0 && hang <= 9 && cot >= 0 && cot <= 8)
            {


                if (hang == this.Hang || cot == this.Cot)
                {
                    // Quiet move: the target is empty, so the scan may include it. Example: moving
                    // from column 1 to column 4 in one row needs columns 2, 3 and 4 all empty.
                    if (BanCo.ViTri[cot, hang].TenQuanCo == eQuanCo.KHONG_CO)
                    {
                        //Ngang
                        if (hang == this.Hang && (cot >= 0 && cot <= 8))
                        {
                            if (cot > this.Cot)
                            {
                                for (int i = this.Cot + 1; i <= cot; i++)
                                {

                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }

                                }
                            }
                            else if (cot < this.Cot)
                            {
                                // Moving left, the scan runs from the target up to the column next
                                // to the origin, so it covers the same span in reverse.
                                for (int i = cot; i <= this.Cot - 1; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        //Doc
                        if (cot == this.Cot && (hang >= 0 && hang <= 9))
                        {
                            if (hang > this.Hang)
                            {
                                for (int i = this.Hang + 1; i <= hang; i++)
                                {

                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }

                                }
                            }
                            else if (hang < this.Hang)
                            {
                                for (int i = hang; i <= this.Hang - 1; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    // Capture case. It is tested after the quiet branch, which never changes the
                    // target square, so at most one of the two branches applies to a given target.
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO)
                    {

                        if (BanCo.ViTri[cot, hang].Phe == this.Phe)
                            return false;



                        //Ngang
                        if (hang == this.Hang && (cot >= 0 && cot <= 8))
                        {
                            if (cot > this.Cot)
                            {
                                // Strict bounds leave out both origin and target, so only the
                                // pieces between them are counted. Example: from column 0 to a
                                // capture at column 5, with pieces at columns 2 and 3, the count
                                // is 2 and the move is refused.
                                for (int i = this.Cot + 1; i < cot; i++)
                                {

                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        countQuanCanChan++;
                                    }

                                }
                            }
                            if (cot < this.Cot)
                            {
                                for (int i = cot + 1; i <= this.Cot - 1; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        countQuanCanChan++;
                                    }
                                }
                            }

                        }
                        //Doc
                        if (cot == this.Cot && (hang >= 0 && hang <= 9))
                        {
                            if (hang > this.Hang)
                            {
                                for (int i = this.Hang + 1; i < hang; i++)
                                {

                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        countQuanCanChan++;
                                    }

                                }
                            }
                            if (hang < this.Hang)
                            {
                                for (int i = hang + 1; i <= this.Hang - 1; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        countQuanCanChan++;
                                    }
                                }
                            }
                        }


                        // Exactly one piece between is required. Zero means the cannon cannot
                        // capture even an unscreened piece, and two or more block it.
                        if (countQuanCanChan != 1)
                            return false;
                    }

                }

            }


            // Both generals stand in one column and this piece is on it, so leaving the column
            // could leave them face to face. The scan skips this piece's own row and looks for any
            // other piece between the generals. If it finds none, a sideways move is refused.
            // Moves along the column keep the piece as a blocker, so they skip the scan.
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && this.Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool hasQuanCan = false;
                if (cot != this.Cot)
                {
                    // hNho and hLon are swapped when needed so the loop always runs from the lower
                    // general row to the higher one, whichever side is which.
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
