/*
 * Decides whether a Phao piece may move to a target square. It may slide any distance along its
 * row or column onto an empty square with a clear path. It may also take an enemy piece by jumping
 * over exactly one piece of either side. A final scan refuses a sideways move that would leave
 * both qTuong pieces facing each other on an open column.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Phao : QuanCo
    {
        public Phao()
            : base()
        {
        }

        public override bool IsCanMove(int cot, int hang)
        {
            // Number of occupied squares strictly between the piece and an occupied target. Only a
            // capture uses it, and a capture needs exactly one.
            int soquancotrong = 0;

            //Ngoài phạm vi bàn cờ
            if (hang < 0 || hang > 9 || cot < 0 || cot > 8)
            {
                return false;
            }

            //Di chuyển khác hàng, cột
            if (hang != Hang && cot != Cot)
            {
                return false;
            }

            if ((hang >= 0 && hang <= 9) && (cot >= 0 && cot <= 8))
            {
                if (hang == Hang || cot == Cot)
                {
                    //Ô đích trống: đường đi không được có quân cản
                    if (BanCo.ViTri[cot, hang].TenQuanCo == eQuanCo.KHONG_CO)
                    {
                        if (hang == Hang && (cot >= 0 && cot <= 8))
                        {
                            // For a move onto an empty square the loops include the target itself,
                            // which is empty and so adds no block. For example, moving right from
                            // column 1 to 5 checks columns 2 through 5.
                            if (cot > Cot)
                            {
                                for (int i = Cot + 1; i <= cot; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                            else if (cot < Cot)
                            {
                                // Moving left, the scan runs from the target up to the square just
                                // before the piece, mirroring the rightward loop.
                                for (int i = cot; i <= Cot - 1; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }

                        if (cot == Cot && (hang >= 0 && hang <= 9))
                        {
                            if (hang > Hang)
                            {
                                // The vertical scans follow the same pattern as the row scans. Any
                                // occupied square up to and including the target refuses the quiet
                                // move.
                                for (int i = Hang + 1; i <= hang; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                            else if (hang < Hang)
                            {
                                for (int i = hang; i <= Hang - 1; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    //Ô đích có quân: phải có đúng một quân ở giữa
                    if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO)
                    {
                        //Cùng phe thì không ăn được
                        if (BanCo.ViTri[cot, hang].Phe == Phe)
                        {
                            return false;
                        }

                        // For captures, the bounds exclude both the piece's square and the target,
                        // so only the pieces in between are counted.
                        if (hang == Hang && (cot >= 0 && cot <= 8))
                        {
                            if (cot > Cot)
                            {
                                for (int i = Cot + 1; i < cot; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        soquancotrong++;
                                    }
                                }
                            }

                            if (cot < Cot)
                            {
                                for (int i = cot + 1; i <= Cot - 1; i++)
                                {
                                    if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        soquancotrong++;
                                    }
                                }
                            }
                        }

                        if (cot == Cot && (hang >= 0 && hang <= 9))
                        {
                            if (hang > Hang)
                            {
                                // For example, with the piece at row 2 and an enemy at row 7 in
                                // the same column, the loop covers rows 3 to 6. A single piece at
                                // row 4 gives a count of 1 and allows the capture.
                                for (int i = Hang + 1; i < hang; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        soquancotrong++;
                                    }
                                }
                            }

                            if (hang < Hang)
                            {
                                for (int i = hang + 1; i <= Hang - 1; i++)
                                {
                                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                                    {
                                        soquancotrong++;
                                    }
                                }
                            }
                        }

                        // A count of zero would be a direct hit, which this piece cannot make. Two
                        // or more means the line is over-screened.
                        if (soquancotrong != 1)
                        {
                            return false;
                        }
                    }
                }
            }

            // Only a move with cot != Cot takes the piece off the shared qTuong column. A move
            // along that column keeps it there as a blocker, so the scan is skipped in that case.
            if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && Cot == BanCo.PheDo.qTuong.Cot)
            {
                bool blocked = false;
                if (cot != Cot)
                {
                    int hang1 = BanCo.PheDo.qTuong.Hang;
                    int hang2 = BanCo.PheDen.qTuong.Hang;
                    if (hang1 > hang2)
                    {
                        hang1 = hang2;
                        hang2 = BanCo.PheDo.qTuong.Hang;
                    }
                    // The scan skips this piece's own row. If no other piece stands between the
                    // two qTuong pieces, the move is refused.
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

            // Reached for any straight move that passed the path rule, the screen rule and the
            // column scan.
            return true;
        }
    }
}
