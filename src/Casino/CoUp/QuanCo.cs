/*
 * Drives one board piece: its row, column, side, face sprite and selection and threat animations.
 * It keeps the shared BanCo.ViTri cells in step with the piece through Show, Dead and MoveTo. A
 * click on a piece of the side whose turn it is selects it. The click then highlights every cell
 * where the subclass's IsCanMove allows a move and IsKingSafe confirms that the move does not
 * leave that side's qTuong under BanCo.ChieuTuong. IsKingSafe tests a move by writing it into the
 * board and then undoing it, so it must run to completion before other code reads ViTri.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.CoUp
{
    public class QuanCo : MonoBehaviour
    {
        /// <summary>
        /// Column and row index BanCo.ViTri as [Cot, Hang]; both are -1 after Init until Show
        /// places the piece.
        /// </summary>
        public int Hang;
        public int Cot;
        public bool IsDead;
        public eQuanCo Ten;
        public ePhe Phe;
        /// <summary>
        /// Index of the piece in its side's qCo list, copied into its cell so MoveTo and IsKingSafe
        /// can find the piece on a cell; a TUONG piece is found through qTuong instead, and -1 in a
        /// cell marks it empty.
        /// </summary>
        public int ThuTu;
        public Image imgQuanCo;

        private bool isUp = true;
        /// <summary>
        /// Setting this swaps the sprite: false shows the piece's own face and true the shared "up"
        /// face of its side; Phe must be set first because it picks the suffix.
        /// </summary>
        public bool IsUp
        {
            get
            {
                return isUp;
            }
            set
            {
                isUp = value;
                if (!value)
                {
                    string name = Ten.ToString().ToLower();
                    if (this.Phe == ePhe.DO)
                    {
                        name += "_do";
                    }
                    else if (this.Phe == ePhe.DEN)
                    {
                        name += "_den";
                    }
                    // For example a TUONG piece of side DO looks up the key "tuong_do", while a
                    // face-up piece of side DEN uses "up_den".
                    imgQuanCo.sprite = BanCo.coTuongSprites[name];
                }
                else
                {
                    string name = "up";
                    if (this.Phe == ePhe.DO)
                    {
                        name += "_do";
                    }
                    else if (this.Phe == ePhe.DEN)
                    {
                        name += "_den";
                    }
                    imgQuanCo.sprite = BanCo.coTuongSprites[name];
                }
            }
        }


        /// <summary>
        /// True starts the flashing of child 0 and keeps only the newest coroutine handle; false
        /// stops that coroutine and sets the colour back to white.
        /// </summary>
        public bool IsEatThreaten
        {
            set
            {
                if (value == false)
                {
                    if (cEatThreaten != null)
                        StopCoroutine(cEatThreaten);
                    transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
                else
                {
                    cEatThreaten = StartCoroutine(showEatThreaten());
                }

            }
        }



        private Coroutine cEatThreaten;
        private Coroutine cSelected;

        /// <summary>
        /// Sets only the data fields; isUp keeps its initializer value and no sprite is assigned
        /// until Init sets IsUp.
        /// </summary>
        public QuanCo()
        {
            Hang = 0;
            Cot = 0;
            Ten = eQuanCo.KHONG_CO;
            Phe = ePhe.KHONG_CO;
            IsDead = true;
        }

        public void Init(eQuanCo ten, ePhe phe, int thutu = 0)
        {
            Ten = ten;
            Phe = phe;
            Hang = -1;
            Cot = -1;
            IsDead = true;
            ThuTu = thutu;

            // Only TUONG pieces begin with their own face shown; every other piece begins showing
            // its side's "up" sprite.
            if (ten == eQuanCo.TUONG)
            {
                IsUp = false;
            }
            else
            {
                IsUp = true;
            }

            Button btn = GetComponent<Button>();

            // Removing listeners first keeps repeated Init calls from stacking click handlers.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate
            {
                QuanCo_OnClick();
            });
        }

        public void Select(bool select)
        {
            if (select)
            {
                // Child 1 is the selection marker; _select spins it 5 degrees around z each frame
                // until Select(false) stops the coroutine.
                transform.GetChild(1).gameObject.SetActive(true);
                cSelected = StartCoroutine(_select());
            }
            else
            {
                if (cSelected != null)
                    StopCoroutine(cSelected);
                transform.GetChild(1).gameObject.SetActive(false);
            }
        }

        private IEnumerator _select()
        {
            while (true)
            {
                transform.GetChild(1).GetComponent<Transform>().Rotate(0f, 0f, 5f);
                yield return null;
            }
        }

        /// <summary>
        /// Clears the cell at the current Cot and Hang, so it must run while those still point at
        /// this piece.
        /// </summary>
        public void Dead()
        {
            BanCo.ViTri[Cot, Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[Cot, Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[Cot, Hang].ThuTu = -1;

            IsDead = true;
            gameObject.SetActive(false);
        }

        public void Show(int cot, int hang)
        {
            BanCo.ViTri[cot, hang].TenQuanCo = Ten;
            BanCo.ViTri[cot, hang].Phe = this.Phe;
            BanCo.ViTri[cot, hang].ThuTu = ThuTu;

            this.Cot = cot;
            this.Hang = hang;
            this.IsDead = false;

            this.gameObject.SetActive(true);
            // Snaps straight to the cell position with no animation, unlike MoveTo.
            this.transform.position = BanCo.ViTri[cot, hang].transform.position;
        }

        public void MoveTo(int cot, int hang)
        {
            // tinh thang dang ba
            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO)
            {
                // A target held by the same side leaves the board and the piece unchanged.
                if (BanCo.ViTri[cot, hang].Phe == this.Phe)
                {
                    return;
                }
                QuanCo qc = null;
                cPhe p;
                if (BanCo.ViTri[cot, hang].Phe == ePhe.DO)
                    p = BanCo.PheDo;
                else
                    p = BanCo.PheDen;

                switch (BanCo.ViTri[cot, hang].TenQuanCo)
                {
                    case eQuanCo.TUONG:
                        {
                            qc = p.qTuong;
                            break;
                        }

                    default:
                        {
                            qc = p.qCo[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        }
                }
                // Dead clears the target cell, so the captured piece is removed before this
                // piece's data is written there.
                qc.Dead();
            }
            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = -1;

            // MoveTo does not call IsCanMove or IsKingSafe itself; callers must check the move
            // first.
            BanCo.ViTri[cot, hang].TenQuanCo = this.Ten;
            BanCo.ViTri[cot, hang].Phe = this.Phe;
            BanCo.ViTri[cot, hang].ThuTu = this.ThuTu;

            Select(false);
            this.Cot = cot;
            this.Hang = hang;
            // Last sibling is drawn last, keeping the moving piece over the others during its
            // animation.
            this.transform.SetAsLastSibling();

            StartCoroutine(Commons.MoveObjectToPos(gameObject, BanCo.ViTri[cot, hang].transform.position, new Vector3(1, 1), 0.5f, true));
        }

        /// <summary>
        /// Subclasses override this; a piece without an override gets no highlighted cells.
        /// </summary>
        public virtual bool IsCanMove(int cot, int hang)
        {
            return false;
        }

        /// <summary>
        /// Writes the move into ViTri and the piece's coordinates, asks BanCo.ChieuTuong about this
        /// side's qTuong, then restores every cell and field it touched. A captured piece is marked
        /// dead only for that check.
        /// </summary>
        public bool IsKingSafe(int cot, int hang)
        {
            int old_Cot = Cot;
            int old_Hang = Hang;

            QuanCo quanBiAn = null;
            cPhe pheBiAn;
            if (BanCo.ViTri[cot, hang].TenQuanCo != eQuanCo.KHONG_CO) //an quân kia
            {
                pheBiAn = new cPhe();
                if (BanCo.ViTri[cot, hang].Phe == ePhe.DO)
                    pheBiAn = BanCo.PheDo;
                else
                    pheBiAn = BanCo.PheDen;

                switch (BanCo.ViTri[cot, hang].TenQuanCo)
                {
                    case eQuanCo.TUONG:
                        {
                            quanBiAn = pheBiAn.qTuong;
                            break;
                        }
                    default:
                        {
                            quanBiAn = pheBiAn.qCo[BanCo.ViTri[cot, hang].ThuTu];
                            break;
                        }
                }
            }

            //Di chuyen quan co
            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = eQuanCo.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].Phe = ePhe.KHONG_CO;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = -1;

            BanCo.ViTri[cot, hang].TenQuanCo = this.Ten;
            BanCo.ViTri[cot, hang].Phe = this.Phe;
            BanCo.ViTri[cot, hang].ThuTu = this.ThuTu;

            this.Hang = hang;
            this.Cot = cot;

            if (quanBiAn != null)
                quanBiAn.IsDead = true;


            cPhe playerphe;
            if (Phe == ePhe.DO)
                playerphe = BanCo.PheDo;
            else
                playerphe = BanCo.PheDen;

            bool lIsKingSafe = true;
            if (BanCo.ChieuTuong(playerphe.qTuong))  //Neu bi chieu tuong thi k duoc di
                lIsKingSafe = false;

            // The target cell is restored before the origin because the origin write below uses
            // Cot and Hang, which are reset first.
            if (quanBiAn != null)
            {
                quanBiAn.IsDead = false;
                BanCo.ViTri[cot, hang].TenQuanCo = quanBiAn.Ten;
                BanCo.ViTri[cot, hang].Phe = quanBiAn.Phe;
                BanCo.ViTri[cot, hang].ThuTu = quanBiAn.ThuTu;
            }
            else
            {
                BanCo.ViTri[cot, hang].TenQuanCo = eQuanCo.KHONG_CO;
                BanCo.ViTri[cot, hang].Phe = ePhe.KHONG_CO;
                BanCo.ViTri[cot, hang].ThuTu = -1;
            }

            this.Hang = old_Hang;
            this.Cot = old_Cot;

            BanCo.ViTri[this.Cot, this.Hang].TenQuanCo = this.Ten;
            BanCo.ViTri[this.Cot, this.Hang].Phe = this.Phe;
            BanCo.ViTri[this.Cot, this.Hang].ThuTu = this.ThuTu;

            return lIsKingSafe;
        }

        private IEnumerator showEatThreaten()
        {
            Color32 c1 = new Color32(244, 133, 13, 255);
            Color32 c2 = new Color32(255, 255, 255, 255);
            while (true)
            {
                Color32 color = transform.GetChild(0).GetComponent<Image>().color;
                // Any colour other than the orange c1 turns orange, so the flashing starts orange
                // and then alternates with white every half second.
                if (!color.Equals(c1))
                {
                    transform.GetChild(0).GetComponent<Image>().color = c1;
                }
                else
                {
                    transform.GetChild(0).GetComponent<Image>().color = c2;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void QuanCo_OnClick()
        {

            // Clicks are ignored unless the player's side is the side to move.
            if (BanCo.playPhe != BanCo.curPhe) //khong phai luot cua phe nay 
                return;

            // chua co quan co selected
            if (BanCo.QuanCoSelected == null)
            {
                if (this.Phe != BanCo.playPhe) // k phai quan cua pHe minh
                    return;


                Select(true);
                BanCo.QuanCoSelected = this; //Gan moi quan co duoc chon
                // Columns 0 to 8 and rows 0 to 9 cover the whole board; the piece's own cell is
                // skipped.
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        if (!(i == this.Cot && j == this.Hang))
                        {
                            if (IsCanMove(i, j) && IsKingSafe(i, j))
                            {
                                BanCo.ViTri[i, j].Show(true);
                            }
                        }

                    }
                }
            }
            else
            {
                //bo chon quan co
                if (this == BanCo.QuanCoSelected)
                {
                    // Clicking the selected piece again clears the selection and every highlight.
                    Select(false);
                    BanCo.QuanCoSelected = null;
                    BanCo.ResetCanMove();
                    return;
                }
                else
                {
                    //Doi qua khac
                    if (this.Phe == BanCo.playPhe)
                    {
                        //cho cai cu di
                        BanCo.QuanCoSelected.Select(false);
                        BanCo.ResetCanMove();

                        // Only a piece of the player's side can replace the selection; a click on
                        // a piece of the other side does nothing in this handler.
                        Select(true);
                        BanCo.QuanCoSelected = this; //Gan moi quan co duoc chon
                        for (int i = 0; i < 9; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                if (!(i == this.Cot && j == this.Hang))
                                {
                                    if (IsCanMove(i, j) && IsKingSafe(i, j) == true)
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
    }
}
