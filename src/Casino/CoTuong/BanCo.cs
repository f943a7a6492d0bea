/*
 * Builds and holds the Co Tuong board as shared static state: a 9x10 grid of OCo cells, the two
 * sides' pieces, the selected piece and the draw counter. Init must run first. It loads the sprite
 * atlas once, lays out the grid cells under BoardCanMove, creates the two last-move markers and
 * instantiates every piece of both sides under Board, all hidden. ResetBanCo empties the grid
 * between games, and ResetCanMove only hides move highlights. SetLastMove puts the markers over
 * two cells, and ChieuTuong asks the opposing side's live attacking pieces whether any can reach a
 * general's square.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Casino.CoTuong
{
    public class BanCo : MonoBehaviour
    {
        /// <summary>
        /// Sprites keyed by sprite name; Init fills it only while it is empty, so a second Init
        /// does not hit Dictionary.Add's duplicate-key exception.
        /// </summary>
        public static Dictionary<string, Sprite> coTuongSprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// Indexed [column, row], 9 columns by 10 rows, the same order as the Cot and Hang values
        /// that SetLastMove and ChieuTuong pass in.
        /// </summary>
        public static OCo[,] ViTri = new OCo[9, 10];
        /// <summary>
        /// Subtracted from each cell's local position, so cell (0,0) sits at (-198,-220) and cell
        /// (8,9) at (154,176).
        /// </summary>
        private static float deltaX = 198, deltaY = 220;
        public static cPhe PheDo = new cPhe();
        public static cPhe PheDen = new cPhe();

        /// <summary>
        /// Only dereferenced after a null check in ResetBanCo, which deselects it but leaves the
        /// reference in place.
        /// </summary>
        public static QuanCo QuanCoSelected = null;

        /// <summary>
        /// ButtonManager treats KHONG_CO here as a spectator and refuses draw and resign requests
        /// for it.
        /// </summary>
        public static ePhe playPhe = ePhe.DO;
        public static ePhe curPhe = ePhe.DO;

        public static float timePlayer = 0;
        /// <summary>
        /// ButtonManager sets this to 5 after sending a draw request and refuses another while it
        /// is above zero; ResetBanCo sets it back to 0.
        /// </summary>
        public static int moveToDrawRequest = 0;

        /// <summary>
        /// Created by Init and kept hidden until SetLastMove shows them.
        /// </summary>
        static GameObject lastMoveFrom, lastMoveTo;

        /// <summary>
        /// Every other member dereferences ViTri, the markers or the sides' pieces, so this must be
        /// called first. Each call creates a fresh set of cells, markers and pieces and overwrites
        /// the stored references.
        /// </summary>
        public static void Init(Transform Board, Transform BoardCanMove)
        {
            if (coTuongSprites.Count == 0)
            {
                Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/CoTuong/cotuong");
                foreach (Sprite sprite in sprites)
                {
                    coTuongSprites.Add(sprite.name, sprite);
                }
            }

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    // Each cell is a new OCo prefab instance named like "OCo[3,7]" and starts
                    // empty: no side, no piece, index -1.
                    ViTri[i, j] = Instantiate(Resources.Load<OCo>("Prefaps/CoTuong/OCo"));
                    ViTri[i, j].name = string.Format("OCo[{0},{1}]", i, j);
                    ViTri[i, j].transform.SetParent(BoardCanMove);
                    ViTri[i, j].transform.localScale = Vector3.one;
                    // Cells are 44 units apart; for example, i=2, j=5 gives (88-198, 220-220) =
                    // (-110, 0).
                    ViTri[i, j].transform.localPosition = new Vector3(i * 44 - deltaX, j * 44 - deltaY);
                    ViTri[i, j].Init(i, j, ePhe.KHONG_CO, eQuanCo.KHONG_CO, -1);
                }
            }

            // The markers are parented to Board rather than BoardCanMove; SetLastMove positions
            // them in world space, so they line up with the cells either way.
            lastMoveFrom = Instantiate(Resources.Load<GameObject>("Prefaps/CoTuong/LastMoveFrom"));
            lastMoveFrom.name = "LastMoveFrom";
            lastMoveFrom.transform.SetParent(Board);
            lastMoveFrom.transform.localScale = Vector3.one;
            lastMoveFrom.SetActive(false);

            lastMoveTo = Instantiate(Resources.Load<GameObject>("Prefaps/CoTuong/LastMoveTo"));
            lastMoveTo.name = "LastMoveTo";
            lastMoveTo.transform.SetParent(Board);
            lastMoveTo.transform.localScale = Vector3.one;
            lastMoveTo.SetActive(false);

            // Each side gets one Tuong, two each of Sy, Tinh, Xe, Phao and Ma, and five Tot. Each
            // piece receives its index within its kind as thutu.
            PheDo.Phe = ePhe.DO;
            PheDo.qTuong = InstantiateQuanCo(Board, eQuanCo.TUONG, PheDo.Phe, 0).GetComponent<Tuong>();

            PheDo.qSy[0] = InstantiateQuanCo(Board, eQuanCo.SY, PheDo.Phe, 0).GetComponent<Sy>();
            PheDo.qSy[1] = InstantiateQuanCo(Board, eQuanCo.SY, PheDo.Phe, 1).GetComponent<Sy>();

            PheDo.qTinh[0] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDo.Phe, 0).GetComponent<Tinh>();
            PheDo.qTinh[1] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDo.Phe, 1).GetComponent<Tinh>();

            PheDo.qXe[0] = InstantiateQuanCo(Board, eQuanCo.XE, PheDo.Phe, 0).GetComponent<Xe>();
            PheDo.qXe[1] = InstantiateQuanCo(Board, eQuanCo.XE, PheDo.Phe, 1).GetComponent<Xe>();

            PheDo.qPhao[0] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDo.Phe, 0).GetComponent<Phao>();
            PheDo.qPhao[1] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDo.Phe, 1).GetComponent<Phao>();

            PheDo.qMa[0] = InstantiateQuanCo(Board, eQuanCo.MA, PheDo.Phe, 0).GetComponent<Ma>();
            PheDo.qMa[1] = InstantiateQuanCo(Board, eQuanCo.MA, PheDo.Phe, 1).GetComponent<Ma>();

            PheDo.qTot[0] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 0).GetComponent<Tot>();
            PheDo.qTot[1] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 1).GetComponent<Tot>();
            PheDo.qTot[2] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 2).GetComponent<Tot>();
            PheDo.qTot[3] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 3).GetComponent<Tot>();
            PheDo.qTot[4] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 4).GetComponent<Tot>();

            // Same set as the red side, built with ePhe.DEN.
            PheDen.Phe = ePhe.DEN;
            PheDen.qTuong = InstantiateQuanCo(Board, eQuanCo.TUONG, PheDen.Phe, 0).GetComponent<Tuong>();

            PheDen.qSy[0] = InstantiateQuanCo(Board, eQuanCo.SY, PheDen.Phe, 0).GetComponent<Sy>();
            PheDen.qSy[1] = InstantiateQuanCo(Board, eQuanCo.SY, PheDen.Phe, 1).GetComponent<Sy>();

            PheDen.qTinh[0] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDen.Phe, 0).GetComponent<Tinh>();
            PheDen.qTinh[1] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDen.Phe, 1).GetComponent<Tinh>();

            PheDen.qXe[0] = InstantiateQuanCo(Board, eQuanCo.XE, PheDen.Phe, 0).GetComponent<Xe>();
            PheDen.qXe[1] = InstantiateQuanCo(Board, eQuanCo.XE, PheDen.Phe, 1).GetComponent<Xe>();

            PheDen.qPhao[0] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDen.Phe, 0).GetComponent<Phao>();
            PheDen.qPhao[1] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDen.Phe, 1).GetComponent<Phao>();

            PheDen.qMa[0] = InstantiateQuanCo(Board, eQuanCo.MA, PheDen.Phe, 0).GetComponent<Ma>();
            PheDen.qMa[1] = InstantiateQuanCo(Board, eQuanCo.MA, PheDen.Phe, 1).GetComponent<Ma>();

            PheDen.qTot[0] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 0).GetComponent<Tot>();
            PheDen.qTot[1] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 1).GetComponent<Tot>();
            PheDen.qTot[2] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 2).GetComponent<Tot>();
            PheDen.qTot[3] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 3).GetComponent<Tot>();
            PheDen.qTot[4] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 4).GetComponent<Tot>();
        }

        /// <summary>
        /// Creates one piece from the shared QuanCo prefab. It adds the component class matching
        /// ten, points its imgQuanCo at the Image on the prefab's first child, parents it to Board,
        /// calls its Init with ten, phe and thutu, and returns the object inactive. For a value
        /// outside the seven handled kinds, such as KHONG_CO, no component is added, and the
        /// caller's GetComponent comes back null.
        /// </summary>
        static GameObject InstantiateQuanCo(Transform Board, eQuanCo ten, ePhe phe, int thutu = 0)
        {
            GameObject quanco = (GameObject)Instantiate(Resources.Load("Prefaps/CoTuong/QuanCo"));
            switch (ten)
            {
                case eQuanCo.TUONG:
                    quanco.AddComponent<Tuong>();
                    quanco.GetComponent<Tuong>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.SY:
                    quanco.AddComponent<Sy>();
                    quanco.GetComponent<Sy>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.TINH:
                    quanco.AddComponent<Tinh>();
                    quanco.GetComponent<Tinh>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.XE:
                    quanco.AddComponent<Xe>();
                    quanco.GetComponent<Xe>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.PHAO:
                    quanco.AddComponent<Phao>();
                    quanco.GetComponent<Phao>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.MA:
                    quanco.AddComponent<Ma>();
                    quanco.GetComponent<Ma>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
                case eQuanCo.TOT:
                    quanco.AddComponent<Tot>();
                    quanco.GetComponent<Tot>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                    break;
            }
            // The name is only the kind, for example "XE", so pieces of both sides and different
            // thutu share names.
            quanco.name = ten.ToString();
            quanco.transform.SetParent(Board);
            quanco.transform.localScale = Vector3.one;
            switch (ten)
            {
                case eQuanCo.TUONG: quanco.GetComponent<Tuong>().Init(ten, phe, thutu); break;
                case eQuanCo.SY: quanco.GetComponent<Sy>().Init(ten, phe, thutu); break;
                case eQuanCo.TINH: quanco.GetComponent<Tinh>().Init(ten, phe, thutu); break;
                case eQuanCo.XE: quanco.GetComponent<Xe>().Init(ten, phe, thutu); break;
                case eQuanCo.PHAO: quanco.GetComponent<Phao>().Init(ten, phe, thutu); break;
                case eQuanCo.MA: quanco.GetComponent<Ma>().Init(ten, phe, thutu); break;
                case eQuanCo.TOT: quanco.GetComponent<Tot>().Init(ten, phe, thutu); break;
            }
            // Pieces come back hidden; nothing in this class activates them.
            quanco.SetActive(false);
            return quanco;
        }
        /// <summary>
        /// Hides the highlight on all 90 cells and leaves their occupancy untouched.
        /// </summary>
        public static void ResetCanMove()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    ViTri[i, j].Show(false);
                }
            }
        }

        /// <summary>
        /// Marks all 90 cells empty and hidden, clears the threatened flag on both generals, hides
        /// the last-move markers, deselects any selected piece and zeroes the draw counter. The
        /// piece objects themselves are not moved or deactivated here.
        /// </summary>
        public static void ResetBanCo()
        {
            PheDo.qTuong.IsEatThreaten = false;
            PheDen.qTuong.IsEatThreaten = false;

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    ViTri[i, j].TenQuanCo = eQuanCo.KHONG_CO;
                    ViTri[i, j].Phe = ePhe.KHONG_CO;
                    ViTri[i, j].Show(false);
                }
            }

            lastMoveFrom.SetActive(false);
            lastMoveTo.SetActive(false);

            if (QuanCoSelected != null)
            {
                QuanCoSelected.Select(false);
            }

            moveToDrawRequest = 0;
        }

        /// <summary>
        /// Takes two (column, row) pairs into ViTri; columns must be 0..8 and rows 0..9, or the
        /// array access throws IndexOutOfRangeException. World positions are copied, so the markers
        /// match the cells even though they have a different parent.
        /// </summary>
        public static void SetLastMove(int fromCot, int fromHang, int toCot, int toHang)
        {
            lastMoveFrom.transform.position = ViTri[fromCot, fromHang].transform.position;
            lastMoveTo.transform.position = ViTri[toCot, toHang].transform.position;
            lastMoveFrom.SetActive(true);
            lastMoveTo.SetActive(true);
        }

        /// <summary>
        /// Returns true when any live Xe, Phao, Ma or Tot of the other side reports IsCanMove to
        /// the general's current Cot and Hang. The other side's Tuong, Sy and Tinh are not
        /// consulted, and a general whose Phe is KHONG_CO always gets false. IsDead is tested first
        /// in each pair, so dead pieces are never asked, and || stops at the first piece that can
        /// reach the square.
        /// </summary>
        public static bool ChieuTuong(QuanCo tuong)
        {
            bool ret = false;

            if (tuong.Phe == ePhe.DO)
            {
                if ((!PheDen.qXe[0].IsDead && PheDen.qXe[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qXe[1].IsDead && PheDen.qXe[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qPhao[0].IsDead && PheDen.qPhao[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qPhao[1].IsDead && PheDen.qPhao[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qMa[0].IsDead && PheDen.qMa[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qMa[1].IsDead && PheDen.qMa[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qTot[0].IsDead && PheDen.qTot[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qTot[1].IsDead && PheDen.qTot[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qTot[2].IsDead && PheDen.qTot[2].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qTot[3].IsDead && PheDen.qTot[3].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDen.qTot[4].IsDead && PheDen.qTot[4].IsCanMove(tuong.Cot, tuong.Hang)))
                {
                    ret = true;
                }
            }
            else if (tuong.Phe == ePhe.DEN)
            {
                if ((!PheDo.qXe[0].IsDead && PheDo.qXe[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qXe[1].IsDead && PheDo.qXe[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qPhao[0].IsDead && PheDo.qPhao[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qPhao[1].IsDead && PheDo.qPhao[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qMa[0].IsDead && PheDo.qMa[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qMa[1].IsDead && PheDo.qMa[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qTot[0].IsDead && PheDo.qTot[0].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qTot[1].IsDead && PheDo.qTot[1].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qTot[2].IsDead && PheDo.qTot[2].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qTot[3].IsDead && PheDo.qTot[3].IsCanMove(tuong.Cot, tuong.Hang))
                    || (!PheDo.qTot[4].IsDead && PheDo.qTot[4].IsCanMove(tuong.Cot, tuong.Hang)))
                {
                    ret = true;
                }
            }
            return ret;
        }
    }
}
