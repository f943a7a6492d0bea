/*
 * Base behaviour of a board piece: it keeps the piece's type, side, array index and grid position,
 * and mirrors each placement into the shared BanCo.ViTri cells. Init prepares an off-board piece
 * and wires its button. Show places it, MoveTo moves it and removes any captured enemy, and Dead
 * takes it off. Clicks run through QuanCo_OnClick, which selects a piece and highlights each
 * square that passes IsCanMove and then IsKingSafe. IsKingSafe applies a trial move to the grid,
 * asks BanCo.ChieuTuong about the side's qTuong, and then restores everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.CoTuong
{
    public class QuanCo : MonoBehaviour
    {
        /// <summary>
        /// Row 0 to 9 and column 0 to 8 on the grid. Both are -1 after Init until Show places the
        /// piece.
        /// </summary>
        public int Hang;
        public int Cot;
        public bool IsDead;
        public eQuanCo Ten;
        public ePhe Phe;
        /// <summary>
        /// Index of this piece within its side's array for its type (qSy, qXe and so on). MoveTo
        /// and IsKingSafe find a captured piece through the ThuTu copied into its grid cell.
        /// </summary>
        public int ThuTu;
        public Image imgQuanCo;
        public QuanCo()
        {
            this.Hang = 0;
            this.Cot = 0;
            this.Ten = eQuanCo.KHONG_CO;
            this.Phe = ePhe.KHONG_CO;
            this.IsDead = true;
        }

        /// <summary>
        /// Handles of the running blink and spin coroutines, kept so that the IsEatThreaten setter
        /// and Select(false) can stop them.
        /// </summary>
        Coroutine cEatThreaten;
        Coroutine cSelected;
        public bool IsEatThreaten
        {
            set
            {
                // Child 0 carries the Image that blinks. Turning the flag off also resets its
                // colour to white, even when no blink was running.
                if (!value)
                {
                    if(cEatThreaten != null)
                        StopCoroutine(cEatThreaten);
                    transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
                else
                {
                    cEatThreaten = StartCoroutine(showEatThreaten());
                }
            }
        }

        public void Init(eQuanCo ten, ePhe phe, int thutu = 0)
        {
            this.Ten = ten;
            this.Phe = phe;
            // Init leaves the piece off the board and dead. Nothing is written to ViTri until Show
            // is called.
            this.Hang = -1;
            this.Cot = -1;
            this.IsDead = true;
            ThuTu = thutu;
            // The sprite key is the lower-case type name plus a side suffix, so PHAO on side DO
            // looks up "phao_do". A side of KHONG_CO adds no suffix.
            string name = Ten.ToString().ToLower();
            if (Phe == ePhe.DO)
                name += "_do";
            else if (Phe == ePhe.DEN)
                name += "_den";
            imgQuanCo.sprite = BanCo.coTuongSprites[name];

            Button btn = this.GetComponent<Button>();
            // Listeners are cleared first so that calling Init again does not stack several click
            // handlers.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => QuanCo_OnClick());
        }

        public void Select(bool select)
        {
            if (select)
            {
                // Child 1 is the selection marker. It is shown and turned 5 degrees every frame
                // until Select(false) stops the loop and hides it.
                transform.GetChild(1).gameObject.SetActive(true);
                cSelected = StartCoroutine(_select());
            }
            else
            {
                if(cSelected != null)
                    StopCoroutine(cSelected);
                transform.GetChild(1).gameObject.SetActive(false);
            }
        }

        IEnumerator _select()
        {
            while (true)
            {
                transform.GetChild(1).GetComponent<Transform>().Rotate(0, 0, 5);
                yield return null;
            }
        }

        public void Dead()
        {
            // Empties the grid cell the piece occupies, so later move and check tests no longer
            // see it. Cot and Hang keep their last values.
            BanCo.ViTri[Cot, Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[Cot, Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[Cot, Hang].ThuTu = -1;
            IsDead = true;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Places the piece instantly and without checking the cell; whatever the cell held is
        /// overwritten.
        /// </summary>
        public void Show(int cot, int hang)
        {
            BanCo.ViTri[cot, hang].TenQuanCo = Ten;
            BanCo.ViTri[cot, hang].Phe = Phe;
            BanCo.ViTri[cot, hang].ThuTu = ThuTu;
            this.Cot = cot;
            this.Hang = hang;
            IsDead = false;
            gameObject.SetActive(true);
            transform.position = BanCo.ViTri[cot, hang].transform.position;
        }

        public void MoveTo(int cot, int hang)
        {
            // No legality test is made here, so callers must already have checked IsCanMove and
            // IsKingSafe. A target held by the piece's own side leaves everything unchanged.
            if(BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO)
            {
                if (BanCo.ViTri[cot, hang].Phe == Phe)
                {
                    return;
                }
                else
                {
                    QuanCo quanCo = null;
                    cPhe phe;
                    // The captured piece is found through the cell's side, type and ThuTu. Its
                    // Dead call empties the target cell just before this piece is written into it.
                    if (BanCo.ViTri[cot, hang].Phe == ePhe.DO)
                    {
                        phe = BanCo.PheDo;
                    }
                    else
                    {
                        phe = BanCo.PheDen;
                    }
                    switch (BanCo.ViTri[cot, hang].TenQuanCo)
                    {
                        case eQuanCo.TUONG:
                            quanCo = phe.qTuong;
                            break;
                        case eQuanCo.SY:
                            quanCo = phe.qSy[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        case eQuanCo.TINH:
                            quanCo = phe.qTinh[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        case eQuanCo.XE:
                            quanCo = phe.qXe[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        case eQuanCo.PHAO:
                            quanCo = phe.qPhao[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        case eQuanCo.MA:
                            quanCo = phe.qMa[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        case eQuanCo.TOT:
                            quanCo = phe.qTot[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                    }
                    quanCo.Dead();
                }
            }
            // The old cell is cleared before the new one is written, so the grid never shows this
            // piece twice.
            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = -1;
            BanCo.ViTri[cot, hang].TenQuanCo = Ten;
            BanCo.ViTri[cot, hang].Phe = Phe;
            BanCo.ViTri[cot, hang].ThuTu = ThuTu;
            Select(false);

            this.Cot = cot;
            this.Hang = hang;
            // Made the last sibling so the piece draws above the others during the 0.5-second
            // slide.
            transform.SetAsLastSibling();
            StartCoroutine(Commons.MoveObjectToPos(gameObject, BanCo.ViTri[cot, hang].transform.position, new Vector3(1f, 1f), 0.5f));
        }

        /// <summary>
        /// A piece that does not override this accepts no move at all.
        /// </summary>
        public virtual bool IsCanMove(int cot, int hang)
        {
            return false;
        }

        /// <summary>
        /// Tries the move on the grid and on this piece's Cot and Hang, so when this piece is its
        /// side's qTuong, ChieuTuong sees the new square. A captured piece is marked dead only
        /// while the test runs. The changes are undone in order: target cell, then coordinates,
        /// then own cell. The selection scan never passes the piece's own square.
        /// </summary>
        public bool IsKingSafe(int cot, int hang)
        {
            int currentCot = this.Cot;
            int currentHang = this.Hang;
            QuanCo quanCo = null;
            cPhe phe;
            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO)
            {
                phe = new cPhe();
                if (BanCo.ViTri[cot, hang].Phe == ePhe.DO)
                {
                    phe = BanCo.PheDo;
                }
                else
                {
                    phe = BanCo.PheDen;
                }
                switch (BanCo.ViTri[cot, hang].TenQuanCo)
                {
                    case eQuanCo.TUONG:
                        quanCo = phe.qTuong;
                        break;
                    case eQuanCo.SY:
                        quanCo = phe.qSy[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                    case eQuanCo.TINH:
                        quanCo = phe.qTinh[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                    case eQuanCo.XE:
                        quanCo = phe.qXe[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                    case eQuanCo.PHAO:
                        quanCo = phe.qPhao[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                    case eQuanCo.MA:
                        quanCo = phe.qMa[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                    case eQuanCo.TOT:
                        quanCo = phe.qTot[BanCo.ViTri[cot, hang].ThuTu];
                        break;
                }
            }
            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = -1;
            BanCo.ViTri[cot, hang].TenQuanCo = Ten;
            BanCo.ViTri[cot, hang].Phe = Phe;
            BanCo.ViTri[cot, hang].ThuTu = ThuTu;
            this.Hang = hang;
            this.Cot = cot;
            if (quanCo != null)
            {
                quanCo.IsDead = true;
            }
            cPhe playPhe;
            if (this.Phe == ePhe.DO)
            {
                playPhe = BanCo.PheDo;
            }
            else
            {
                playPhe = BanCo.PheDen;
            }

            // The move is unsafe exactly when BanCo.ChieuTuong reports the side's qTuong as
            // attacked on the trial board.
            bool safe = true;
            if (BanCo.ChieuTuong(playPhe.qTuong))
            {
                safe = false;
            }

            // Puts the target cell back to the captured piece, or back to empty if there was none.
            if (quanCo != null)
            {
                quanCo.IsDead = false;
                BanCo.ViTri[cot, hang].TenQuanCo = quanCo.Ten;
                BanCo.ViTri[cot, hang].Phe = quanCo.Phe;
                BanCo.ViTri[cot, hang].ThuTu = quanCo.ThuTu;
            }
            else
            {
                BanCo.ViTri[cot, hang].TenQuanCo = eQuanCo.KHONG_CO;
                BanCo.ViTri[cot, hang].Phe = ePhe.KHONG_CO;
                BanCo.ViTri[cot, hang].ThuTu = -1;
            }
            this.Hang = currentHang;
            this.Cot = currentCot;
            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = this.Ten;
            BanCo.ViTri[this.Cot, this.Hang].Phe = this.Phe;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = this.ThuTu;
            return safe;
        }

        IEnumerator showEatThreaten()
        {
            Color32 c1 = new Color32(244, 133, 13, 255);
            Color32 c2 = new Color32(255, 255, 255, 255);
            while(true)
            {
                // Alternates every half second: any colour other than the orange tint switches to
                // orange, and orange switches back to white.
                Color32 c = transform.GetChild(0).GetComponent<Image>().color;
                if (!c.Equals(c1))
                    transform.GetChild(0).GetComponent<Image>().color = c1;
                else
                    transform.GetChild(0).GetComponent<Image>().color = c2;
                yield return new WaitForSeconds(.5f);
            }
        }

        private void QuanCo_OnClick()
        {
            // Clicks are ignored unless the local side (playPhe) is the side to move (curPhe).
            if (BanCo.playPhe != BanCo.curPhe)
                return;
            //Nếu quanCoSelected == null, nhấp bắt đầu chơi
            if (BanCo.QuanCoSelected == null)
            {
                if (this.Phe != BanCo.playPhe)
                {
                    return;
                }
                Select(true);
                BanCo.QuanCoSelected = this;
                // Tests every square of the 9 by 10 grid except the piece's own. Because of the
                // &&, the costly trial move in IsKingSafe runs only on squares that IsCanMove
                // accepts.
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        if (i == this.Cot && j == this.Hang)
                        {
                            continue;
                        }

                        //quanCo có thể đi và việc đi đó không bị chiếu tướng
                        if (this.IsCanMove(i, j) && this.IsKingSafe(i, j))
                        {
                            BanCo.ViTri[i, j].Show(true);
                        }
                    }
                }
            }
            else
            {
                //nhấp lại vào QuanCoSelected thì bỏ chọn
                if (this == BanCo.QuanCoSelected)
                {
                    Select(false);
                    BanCo.QuanCoSelected = null;
                    BanCo.ResetCanMove();
                    return;
                }

                //Nhấp vào quân khác cùng phe thì chọn quân đó
                if (this.Phe == BanCo.playPhe)
                {
                    BanCo.QuanCoSelected.Select(false);
                    BanCo.ResetCanMove();

                    this.Select(true);
                    BanCo.QuanCoSelected = this;
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (i == this.Cot && j == this.Hang)
                            {
                                continue;
                            }

                            //quanCo có thể đi và việc đi đó không bị chiếu tướng
                            if (this.IsCanMove(i, j) && this.IsKingSafe(i, j))
                            {
                                BanCo.ViTri[i, j].Show(true);
                            }
                        }
                    }
                }
            }
        }
    }
}
