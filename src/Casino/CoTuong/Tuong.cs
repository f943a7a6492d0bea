/*
 * Decides whether the piece may step to column cot, row hang. It rejects columns outside 3 to 5,
 * staying put, diagonal or multi-square steps, leaving its three-row half, and landing on its own
 * side's piece. It also rejects ending in the opposing qTuong's column with only empty squares
 * between them.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Tuong : QuanCo
    {
        public Tuong()
            : base()
        {
        }

        /// <summary>
        /// Returns true only if every check passes; Cot and Hang still hold the current square
        /// throughout.
        /// </summary>
        public override bool IsCanMove(int cot, int hang)
        {
            //Ngoài phạm vi cung: 3,4,5
            if (cot < 3 || cot > 5)
            {
                return false;
            }

            //Không di chuyển
            if (hang == Hang && cot == Cot)
            {
                return false;
            }

            //Di chuyển chéo
            if (hang != Hang && cot != Cot)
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

            // A piece now on rows 0 to 2 must stay in rows 0 to 2; rows 7 to 9 are handled the
            // same way below.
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

            //Không được đối mặt với tướng đối phương
            cPhe phe = new cPhe();
            // The opposing side is picked from this piece's Phe.
            if (Phe == ePhe.DO)
                phe = BanCo.PheDen;
            else
                phe = BanCo.PheDo;
            if (cot == phe.qTuong.Cot)
            {
                int hang1, hang2;
                // hang1 and hang2 bound the rows strictly between the destination and the opposing
                // piece, skipping the square being left. For example, Hang 1 to hang 2 with the
                // opposing piece on row 9 scans rows 3 to 8; Hang 8 to 7 with it on row 0 scans
                // rows 1 to 6.
                if (Hang < phe.qTuong.Hang)
                {
                    if (Hang >= hang)
                        hang1 = Hang + 1;
                    else
                        hang1 = hang + 1;
                    hang2 = phe.qTuong.Hang;
                }
                else
                {
                    hang1 = phe.qTuong.Hang + 1;
                    if (Hang <= hang)
                        hang2 = Hang;
                    else
                        hang2 = hang;
                }
                bool doiMat = true;
                for (int i = hang1; i < hang2; i++)
                {
                    if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO)
                    {
                        doiMat = false;
                        break;
                    }
                }
                // An empty gap means the two would face each other, so the move is refused.
                if (doiMat)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
