/*
 * Keeps the whole board as static state shared by every caller: a 9 by 10 grid of OCo cells, the
 * two sides' pieces, the selected piece, two last-move markers, the local player's side, curPhe, a
 * time value and a draw-request counter. Init must run before the other methods, since it creates
 * the cells, markers and pieces they use. ResetBanCo clears what the cells record between games,
 * ResetCanMove only hides cell highlights, SetLastMove places the markers, and ChieuTuong reports
 * whether a general can be reached by an enemy piece.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.CoUp
{
    public class BanCo : MonoBehaviour
    {
        /// <summary>
        /// Offsets subtracted from each cell's local position in Init; with 44-unit spacing cell
        /// [0,0] lands at (-198, -220) and cell [8,9] at (154, 176) inside BoardCanMove.
        /// </summary>
        private static float deltaX = 198;
        private static float deltaY = 220;

        /// <summary>
        /// Sprite cache keyed by sprite name, filled from the cotuong sheet; being static, it
        /// survives across every Init call.
        /// </summary>
        public static Dictionary<string, Sprite> coTuongSprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// Indexed [column, row]: first index 0..8, second 0..9, the same order SetLastMove and
        /// ChieuTuong use for Cot and Hang.
        /// </summary>
        public static OCo[,] ViTri = new OCo[9, 10];

        public static cPhe PheDo = new cPhe();
        public static cPhe PheDen = new cPhe();

        /// <summary>
        /// ResetBanCo calls Select(false) on this when it is not null, but does not set it back to
        /// null.
        /// </summary>
        public static QuanCo QuanCoSelected = null;

        private static GameObject lastMoveFrom;
        private static GameObject lastMoveTo;

        /// <summary>
        /// Side the local player controls; ButtonManager treats KHONG_CO as a watcher and refuses
        /// draw and resign requests for it.
        /// </summary>
        public static ePhe playPhe = ePhe.DO;


        public static ePhe curPhe = ePhe.DO;


        /// <summary>
        /// Read by ButtonManager.XinHoa_OnClick, which compares twice this value minus both
        /// players' TimePlay against 300.
        /// </summary>
        public static float timePlayer = 0;


        /// <summary>
        /// Draw-request guard: XinHoa_OnClick refuses while it is above zero and sets it to 5 after
        /// sending a request; ResetBanCo puts it back to 0.
        /// </summary>
        public static int moveToDrawRequest = 0;

        public static void Init(Transform Board, Transform BoardCanMove)
        {
            // Loads only when the cache is empty, because Dictionary.Add throws on a duplicate key
            // and a second Init would re-add every sprite name.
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
                    // Each of the 90 cells is a fresh OCo prefab instance, named after its indices
                    // and initialised with side and piece KHONG_CO and index -1.
                    ViTri[i, j] = Instantiate(Resources.Load<OCo>("Prefaps/CoUp/OCo"));
                    ViTri[i, j].name = string.Format("OCo[{0},{1}]", i, j);
                    ViTri[i, j].transform.SetParent(BoardCanMove);
                    ViTri[i, j].transform.localScale = Vector3.one;
                    // x grows by 44 per column and y by 44 per row; for example [2,3] sits at (88
                    // - 198, 132 - 220) = (-110, -88).
                    ViTri[i, j].transform.localPosition = new Vector3(i * 44 - deltaX, j * 44 - deltaY);
                    ViTri[i, j].Init(i, j, ePhe.KHONG_CO, eQuanCo.KHONG_CO, -1);
                }
            }

            // Both markers are created hidden under Board; only SetLastMove shows them, and
            // ResetBanCo hides them again.
            lastMoveFrom = Instantiate(Resources.Load<GameObject>("Prefaps/CoUp/LastMoveFrom"));
            lastMoveFrom.name = "LastMoveFrom";
            lastMoveFrom.transform.SetParent(Board);
            lastMoveFrom.transform.localScale = Vector3.one;
            lastMoveFrom.SetActive(false);

            lastMoveTo = Instantiate(Resources.Load<GameObject>("Prefaps/CoUp/LastMoveTo"));
            lastMoveTo.name = "LastMoveTo";
            lastMoveTo.transform.SetParent(Board);
            lastMoveTo.transform.localScale = Vector3.one;
            lastMoveTo.SetActive(false);

            PheDo.Phe = ePhe.DO;
            // Red gets its general plus fifteen pieces in qCo slots 0..14: two Sy, two Tinh, two
            // Xe, two Phao, two Ma, five Tot, with the slot number passed as thutu. ChieuTuong
            // walks exactly these 15 slots.
            PheDo.qTuong = InstantiateQuanCo(Board, eQuanCo.TUONG, PheDo.Phe, 0).GetComponent<Tuong>();
            PheDo.qCo[00] = InstantiateQuanCo(Board, eQuanCo.SY, PheDo.Phe, 00).GetComponent<Sy>();
            PheDo.qCo[01] = InstantiateQuanCo(Board, eQuanCo.SY, PheDo.Phe, 01).GetComponent<Sy>();
            PheDo.qCo[02] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDo.Phe, 02).GetComponent<Tinh>();
            PheDo.qCo[03] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDo.Phe, 03).GetComponent<Tinh>();
            PheDo.qCo[04] = InstantiateQuanCo(Board, eQuanCo.XE, PheDo.Phe, 04).GetComponent<Xe>();
            PheDo.qCo[05] = InstantiateQuanCo(Board, eQuanCo.XE, PheDo.Phe, 05).GetComponent<Xe>();
            PheDo.qCo[06] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDo.Phe, 06).GetComponent<Phao>();
            PheDo.qCo[07] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDo.Phe, 07).GetComponent<Phao>();
            PheDo.qCo[08] = InstantiateQuanCo(Board, eQuanCo.MA, PheDo.Phe, 08).GetComponent<Ma>();
            PheDo.qCo[09] = InstantiateQuanCo(Board, eQuanCo.MA, PheDo.Phe, 09).GetComponent<Ma>();
            PheDo.qCo[10] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 10).GetComponent<Tot>();
            PheDo.qCo[11] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 11).GetComponent<Tot>();
            PheDo.qCo[12] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 12).GetComponent<Tot>();
            PheDo.qCo[13] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 13).GetComponent<Tot>();
            PheDo.qCo[14] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDo.Phe, 14).GetComponent<Tot>();

            PheDen.Phe = ePhe.DEN;
            // Black is built the same way with the same thutu values, so a piece is told apart by
            // side plus thutu, not by thutu alone.
            PheDen.qTuong = InstantiateQuanCo(Board, eQuanCo.TUONG, PheDen.Phe, 0).GetComponent<Tuong>();
            PheDen.qCo[00] = InstantiateQuanCo(Board, eQuanCo.SY, PheDen.Phe, 00).GetComponent<Sy>();
            PheDen.qCo[01] = InstantiateQuanCo(Board, eQuanCo.SY, PheDen.Phe, 01).GetComponent<Sy>();
            PheDen.qCo[02] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDen.Phe, 02).GetComponent<Tinh>();
            PheDen.qCo[03] = InstantiateQuanCo(Board, eQuanCo.TINH, PheDen.Phe, 03).GetComponent<Tinh>();
            PheDen.qCo[04] = InstantiateQuanCo(Board, eQuanCo.XE, PheDen.Phe, 04).GetComponent<Xe>();
            PheDen.qCo[05] = InstantiateQuanCo(Board, eQuanCo.XE, PheDen.Phe, 05).GetComponent<Xe>();
            PheDen.qCo[06] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDen.Phe, 06).GetComponent<Phao>();
            PheDen.qCo[07] = InstantiateQuanCo(Board, eQuanCo.PHAO, PheDen.Phe, 07).GetComponent<Phao>();
            PheDen.qCo[08] = InstantiateQuanCo(Board, eQuanCo.MA, PheDen.Phe, 08).GetComponent<Ma>();
            PheDen.qCo[09] = InstantiateQuanCo(Board, eQuanCo.MA, PheDen.Phe, 09).GetComponent<Ma>();
            PheDen.qCo[10] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 10).GetComponent<Tot>();
            PheDen.qCo[11] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 11).GetComponent<Tot>();
            PheDen.qCo[12] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 12).GetComponent<Tot>();
            PheDen.qCo[13] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 13).GetComponent<Tot>();
            PheDen.qCo[14] = InstantiateQuanCo(Board, eQuanCo.TOT, PheDen.Phe, 14).GetComponent<Tot>();
        }

        /// <summary>
        /// Loads the QuanCo prefab, adds the component for the requested type, points its imgQuanCo
        /// at the Image on the prefab's first child, parents it under Board at unit scale, then
        /// calls Init with type, side and index. For a type outside the seven cases no piece
        /// component is added or initialised, yet the object is still returned.
        /// </summary>
        private static GameObject InstantiateQuanCo(Transform Board, eQuanCo ten, ePhe phe, int thutu = 0)
        {
            GameObject quanco = (GameObject)Instantiate(Resources.Load("Prefaps/CoUp/QuanCo"));
            switch (ten)
            {
                case eQuanCo.TUONG:
                    quanco.AddComponent<Tuong>();
                    quanco.GetComponent<Tuong>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.SY:
                    quanco.AddComponent<Sy>();
                    quanco.GetComponent<Sy>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.TINH:
                    quanco.AddComponent<Tinh>();
                    quanco.GetComponent<Tinh>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.XE:
                    quanco.AddComponent<Xe>();
                    quanco.GetComponent<Xe>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.PHAO:
                    quanco.AddComponent<Phao>();
                    quanco.GetComponent<Phao>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.MA:
                    quanco.AddComponent<Ma>();
                    quanco.GetComponent<Ma>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
                case eQuanCo.TOT:
                    quanco.AddComponent<Tot>();
                    quanco.GetComponent<Tot>().imgQuanCo = quanco.transform.GetChild(0).GetComponent<Image>();
                    break;
            };

            // The object is named after the enum value, so every piece of one type, on either
            // side, shares the same name.
            quanco.name = ten.ToString();
            quanco.transform.SetParent(Board);
            quanco.transform.localScale = Vector3.one;

            // Init runs only after the component exists, its image is wired and the object is
            // parented to Board.
            switch (ten)
            {
                case eQuanCo.TUONG:
                    quanco.GetComponent<Tuong>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.SY:
                    quanco.GetComponent<Sy>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.TINH:
                    quanco.GetComponent<Tinh>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.XE:
                    quanco.GetComponent<Xe>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.PHAO:
                    quanco.GetComponent<Phao>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.MA:
                    quanco.GetComponent<Ma>().Init(ten, phe, thutu);
                    break;
                case eQuanCo.TOT:
                    quanco.GetComponent<Tot>().Init(ten, phe, thutu);
                    break;
            };
            // Every piece is returned inactive; nothing in Init activates it.
            quanco.SetActive(false);
            return quanco;
        }

        /// <summary>
        /// Calls Show(false) on all 90 cells without changing the piece or side they record.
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
        /// Clears both generals' IsEatThreaten flags and every cell's recorded piece and side,
        /// hides cell highlights and both markers, deselects the selected piece and zeroes the draw
        /// counter; the piece objects themselves are left as they are.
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
                QuanCoSelected.Select(false);

            BanCo.moveToDrawRequest = 0;
        }

        /// <summary>
        /// Copies world positions rather than local ones, because the markers are children of Board
        /// while the cells are children of BoardCanMove. Arguments follow ViTri's [column, row]
        /// order, and indices outside 0..8 or 0..9 throw IndexOutOfRangeException.
        /// </summary>
        public static void SetLastMove(int fromCot, int fromHang, int toCot, int toHang)
        {
            lastMoveFrom.transform.position = ViTri[fromCot, fromHang].transform.position;
            lastMoveTo.transform.position = ViTri[toCot, toHang].transform.position;
            lastMoveFrom.SetActive(true);
            lastMoveTo.SetActive(true);
        }

        /// <summary>
        /// Returns true at the first living piece in the opposing side's 15 qCo slots whose
        /// IsCanMove accepts the general's Cot and Hang; the opposing qTuong is not among those
        /// checked, and a piece whose side is KHONG_CO always gets false.
        /// </summary>
        public static bool ChieuTuong(QuanCo tuong)
        {
            bool flag = false;
            if (tuong.Phe == ePhe.DO)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (!PheDen.qCo[i].IsDead && PheDen.qCo[i].IsCanMove(tuong.Cot, tuong.Hang))
                    {
                        flag = true;
                        break;
                    }
                }
            }
            else if (tuong.Phe == ePhe.DEN)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (!PheDo.qCo[i].IsDead && PheDo.qCo[i].IsCanMove(tuong.Cot, tuong.Hang))
                    {
                        flag = true;
                        break;
                    }
                }
            }

            return flag;
        }
    }
}
