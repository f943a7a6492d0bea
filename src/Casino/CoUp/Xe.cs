/*
 * Decides whether a piece moving in straight lines may go to column cot, row hang on the 9-by-10
 * grid in BanCo.ViTri. It rejects targets off the board or not in a straight line, any piece
 * strictly between start and target, and a target holding a piece of the same Phe. It then forbids
 * leaving a column that both sides' qTuong share unless something else still separates them.
 */
using UnityEngine;

namespace Casino.CoUp{
	public class Xe : QuanCo {
		public Xe (){
		}
		
		public override bool IsCanMove(int cot, int hang){
			
			if (hang < 0 || hang > 9 || cot < 0 || cot > 8) {
				return false;
			}
			
			// When both the row and the column differ, the target is neither horizontal nor
			// vertical, so it can never be reached.
			if (hang != this.Hang && cot != this.Cot) {
				return false;
			}
			
			// ngang
			if (hang == this.Hang && cot >= 0 && cot <= 8) {
				if (cot > this.Cot) {
					for (int i = this.Cot + 1; i < cot; i++) {
						//chi can phat hien co 1 quan
						if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO) {
							return false;
						}
					}
				}
				
				if (cot < this.Cot) {
					for (int i = cot + 1; i <= this.Cot - 1; i++) {
						//chi can phat hien 1 quan
						if (BanCo.ViTri[i, hang].TenQuanCo != eQuanCo.KHONG_CO) {
							return false;
						}
					}
				}
				
				//phat hien quan cung phe
				if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe) {
					return false;
				}
				
			}
			
			// doc
			if (cot == this.Cot && hang >= 0 && hang <= 9) {
				if (hang > Hang) {
					for (int i = this.Hang + 1; i < hang; i++) {
						//chi can phat hien co 1 quan
						if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO) {
							return false;
						}
					}
				}
				
				if (hang < Hang) {
					for (int i = hang + 1; i <= this.Hang - 1; i++) {
						//chi can phat hien 1 quan
						if (BanCo.ViTri[cot, i].TenQuanCo != eQuanCo.KHONG_CO) {
							return false;
						}
					}
				}
				
				//phat hien quan cung phe
				if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO && BanCo.ViTri[cot, hang].Phe == this.Phe) {
					return false;
				}	
			}
			
			// When both qTuong and this piece share one column, a sideways move is allowed only if
			// another piece still stands between them. For example, with qTuong at rows 0 and 9,
			// this piece at row 4 and another at row 6, chan becomes true.
			if (BanCo.PheDo.qTuong.Cot == BanCo.PheDen.qTuong.Cot && Cot == BanCo.PheDo.qTuong.Cot) {
				
				bool chan = false;
				
				if (cot != Cot) {
					int minRow = BanCo.PheDo.qTuong.Hang;
					int maxrow = BanCo.PheDen.qTuong.Hang;
					if (minRow > maxrow) {
						minRow = maxrow;
						maxrow = BanCo.PheDo.qTuong.Hang;
					}
					
					for (int i = minRow + 1; i < maxrow; i++) {
						// This piece's own row is skipped because the piece is about to leave it.
						if (i == Hang) {
							continue;
						}
						//neu xe tren cot 2 chieu
						if (BanCo.ViTri[Cot, i].TenQuanCo != eQuanCo.KHONG_CO) {
							chan = true;
							break;
						}
					}
					
					if (chan == false) {
						return false;
					}
				}
			}
			
			return true;
		}
	}
}
