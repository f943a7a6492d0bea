/*
 * Runs a CoUp table scene. Awake needs an initialized connection; it subscribes to SmartFox
 * events, resets the static BanCo board and seats the users already in the room. ResponseReceived
 * dispatches server replies by command to BatDau, DiQuan and KetThuc, and DiChuyen, XinRoiBan and
 * TraLoiXinHoa send requests through Gui. Moves are not applied locally: DiChuyen only sends the
 * move and clears the selection, and the board changes when the PLAYER_MOVE reply arrives. Every
 * coordinate passes through X and Y, which mirror it for the black player. Handlers run inside
 * FixedUpdate, which pumps sfs.ProcessEvents.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Casino.CoUp
{
    /// <summary>
    /// Điều khiển bàn cờ úp (tag "GameManager"): dựng bàn cờ, chỗ ngồi, lượt đi và sự kiện từ server.
    /// Tọa độ gửi/nhận tính theo phe đỏ; người cầm quân đen thấy bàn cờ lật (quân mình luôn ở dưới).
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Transform Board, BoardCanMove;
        public GameObject _btnReady, _btnBack;
        /// <summary>
        /// Seat 0 is the local user's seat at the bottom. NgoiVao seats the local user there, and
        /// BatDau puts the local user's side there, or red for a spectator.
        /// </summary>
        public Player[] _players;
        public Message msgBox;

        private SmartFox sfs;
        private ModalPanel PanelModal;
        /// <summary>
        /// isPlaying is true from GAME_START to GAME_FINISH. regLeave holds the last PLAYER_LEAVE
        /// answer, and KetThuc acts on it.
        /// </summary>
        private bool isPlaying, regLeave;
        /// <summary>
        /// Seconds per turn read from GAME_START; DoiLuot gives this to the side on move.
        /// </summary>
        private float timeTurn;

        void Awake()
        {
            // Without a connection the scene goes back to login and sfs stays null, which
            // OnDestroy and FixedUpdate check before use.
            if (!Scripts.Network.ConnectionManager.IsInitialized)
            {
                SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            PanelModal = ModalPanel.Instance();

            // BanCo is used through static members, which outlive scene loads, so its selection,
            // sides and layout are reset before seating.
            BanCo.QuanCoSelected = null;
            BanCo.Init(Board, BoardCanMove);
            // With no side yet, VanMoi below lays red at the bottom.
            BanCo.playPhe = ePhe.KHONG_CO;
            BanCo.curPhe = ePhe.KHONG_CO;
            VanMoi();

            _btnReady.SetActive(false);
            foreach (Player p in _players)
                p.Leave();
            // The local user is seated first so it takes seat 0. The room list includes the local
            // user again, and NgoiVao skips a name that is already seated.
            NgoiVao(sfs.MySelf);
            if (sfs.LastJoinedRoom != null)
                foreach (User user in sfs.LastJoinedRoom.UserList)
                    NgoiVao(user);
        }

        void OnDestroy()
        {
            if (sfs == null)
                return;
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            sfs.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        }

        void Update()
        {
            //Đếm giờ của người đang tới lượt
            Player p = isPlaying ? NguoiChoi(BanCo.curPhe) : null;
            if (p == null)
                return;
            // Both clocks of the side on move tick down and are clamped at 0. For example,
            // TimePlay 0.01 with a deltaTime of 0.016 becomes 0, not negative.
            p.TimePlay = Mathf.Max(0, p.TimePlay - Time.deltaTime);
            p.TimeTurn = Mathf.Max(0, p.TimeTurn - Time.deltaTime);
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // A failed reply of any command stops the waiting indicator and shows the server
            // message if there is one. A failed PLAYER_READY also brings the ready button back, so
            // the user can retry.
            if (!pars.GetBool("status"))
            {
                Waiting.Stop();
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    PublicMessage(pars.GetUtfString("message"));
                if (cmd == "PLAYER_READY")
                    _btnReady.SetActive(true);
                return;
            }
            //Không có userName: server trả lời yêu cầu của chính mình
            string userName = pars.GetUtfString("userName") ?? sfs.MySelf.Name;
            bool laMinh = userName == sfs.MySelf.Name;
            switch (cmd)
            {
                case "PLAYER_READY":
                    // A ready change from a user with no seat is ignored.
                    int i = Ghe(userName);
                    if (i < 0)
                        break;
                    _players[i].IsReady = pars.GetBool("isReady");
                    if (laMinh)
                        _btnReady.SetActive(!isPlaying && !_players[i].IsReady);
                    else if (_players[i].IsReady)
                        PublicMessage(userName + " đã sẵn sàng");
                    break;
                case "GAME_START":
                    BatDau(pars);
                    break;
                case "PLAYER_MOVE":
                    DiQuan(pars);
                    break;
                case "PLAYER_XIN_HOA":
                    // The modal asks only about the opponent's draw offer; the echo of the local
                    // user's own offer is ignored.
                    if (!laMinh)
                        PanelModal.Show(userName + " xin hòa. Bạn có đồng ý?", string.Empty, false, "Đồng ý", "Không",
                            () => TraLoiXinHoa(true), () => TraLoiXinHoa(false));
                    break;
                case "PLAYER_DONG_Y_HOA":
                    if (!laMinh && !pars.GetBool("dongY"))
                        PublicMessage(userName + " không đồng ý hòa.");
                    break;
                case "GAME_FINISH":
                    KetThuc(pars);
                    break;
                case "PLAYER_LEAVE":
                    regLeave = pars.GetBool("isLeave");
                    // If the local user holds no pieces in a running game, the scene leaves now.
                    // Otherwise the back button is enabled again, and a registered leave waits for
                    // KetThuc.
                    if (regLeave && !DangChoi())
                        ForceLeaveRoom();
                    else
                        _btnBack.GetComponent<Button>().interactable = true;
                    break;
            }
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            NgoiVao((User)evt.Params["user"]);
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            // The local user's own exit sends the scene back to the lobby.
            if (user == sfs.MySelf)
            {
                ForceLeaveRoom();
                return;
            }
            int i = Ghe(user.Name);
            if (i < 0)
                return;
            _players[i].Leave();
            // A seat just emptied means the table is not full, so the ready button is hidden.
            _btnReady.SetActive(false);
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        public void ForceLeaveRoom()
        {
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }

        public void PlayerLeaveRoom()
        {
            // During a game the user may only register a leave for the end of the game. Otherwise
            // the back button is disabled until the PLAYER_LEAVE reply, which either leaves or
            // enables it again.
            if (DangChoi())
            {
                PanelModal.Show("Bạn muốn rời khỏi bàn khi hết ván?", string.Empty, false, "Đúng vậy", "Để nghĩ lại",
                    () => XinRoiBan(true), () => XinRoiBan(false));
            }
            else
            {
                _btnBack.GetComponent<Button>().interactable = false;
                XinRoiBan(true);
            }
        }

        public void ShowModal(string msg)
        {
            PanelModal.Show(msg, string.Empty, true, "OK", null);
        }

        public void PublicMessage(string msg)
        {
            msgBox._Show(msg, 3f);
        }

        //Gửi nước đi của quân đang chọn tới ô (cot, hang); bàn cờ đổi khi server trả lời
        public void DiChuyen(QuanCo quanCo, int cot, int hang)
        {
            // Positions are sent in red's frame. For example, when playing black, the piece at cot
            // 2, hang 1 is sent as 6, 8.
            ISFSObject pars = new SFSObject();
            pars.PutInt("fromCot", X(quanCo.Cot));
            pars.PutInt("fromHang", Y(quanCo.Hang));
            pars.PutInt("toCot", X(cot));
            pars.PutInt("toHang", Y(hang));
            Gui("PLAYER_MOVE", pars);
            // Only the selection and the move markers clear at once; the piece stays on its square
            // until DiQuan handles the server's reply.
            quanCo.Select(false);
            BanCo.QuanCoSelected = null;
            BanCo.ResetCanMove();
        }

        private void XinRoiBan(bool isLeave)
        {
            ISFSObject pars = new SFSObject();
            pars.PutBool("isLeave", isLeave);
            Gui("PLAYER_LEAVE", pars);
        }

        private void TraLoiXinHoa(bool dongY)
        {
            ISFSObject pars = new SFSObject();
            pars.PutBool("dongY", dongY);
            Gui("PLAYER_DONG_Y_HOA", pars);
        }

        private void Gui(string cmd, ISFSObject pars)
        {
            sfs.Send(new ExtensionRequest(cmd, pars, sfs.LastJoinedRoom));
        }

        //Đang cầm quân trong một ván
        private bool DangChoi()
        {
            // A spectator gets false even while a game is running.
            return isPlaying && BanCo.playPhe != ePhe.KHONG_CO;
        }

        //Ghế của người chơi (null: ghế trống)
        private int Ghe(string userName)
        {
            // Returns the first seat whose UserName equals the name, or -1. Ghe(null) only matches
            // a seat whose UserName is null.
            for (int i = 0; i < _players.Length; i++)
                if (_players[i].UserName == userName)
                    return i;
            return -1;
        }

        //Mình ngồi ghế dưới (0), người vào sau ngồi ghế trống
        private void NgoiVao(User user)
        {
            // Any other user takes the first seat with a null name. Nothing happens if the user is
            // already seated or no seat is free.
            int i = user == sfs.MySelf ? 0 : Ghe(null);
            if (Ghe(user.Name) >= 0 || i < 0)
                return;
            _players[i].SetPlayerInfo(user);
            // The ready button shows only outside a game and when no seat is left empty.
            _btnReady.SetActive(!isPlaying && Ghe(null) < 0);
        }

        private Player NguoiChoi(ePhe phe)
        {
            foreach (Player p in _players)
                if (p.UserName != null && p.Phe == phe)
                    return p;
            return null;
        }

        //Người cầm quân đen nhìn bàn cờ lật ngược
        private int X(int cot)
        {
            // Columns run 0 to 8 and rows 0 to 9. Mirroring is its own inverse, so the same call
            // serves both sending and receiving; for example cot 0 becomes 8 and hang 2 becomes 7.
            return BanCo.playPhe == ePhe.DEN ? 8 - cot : cot;
        }

        private int Y(int hang)
        {
            return BanCo.playPhe == ePhe.DEN ? 9 - hang : hang;
        }

        private void BatDau(ISFSObject pars)
        {
            string nguoiDo = pars.GetUtfString("nguoiDo");
            string nguoiDen = pars.GetUtfString("nguoiDen");
            string me = sfs.MySelf.Name;
            // A user named in neither field is a spectator with KHONG_CO. Red always moves first.
            BanCo.playPhe = me == nguoiDo ? ePhe.DO : me == nguoiDen ? ePhe.DEN : ePhe.KHONG_CO;
            BanCo.curPhe = ePhe.DO;
            BanCo.timePlayer = pars.GetInt("timePlayer");
            timeTurn = pars.GetInt("timeTurn");
            bool laDen = BanCo.playPhe == ePhe.DEN;
            // Seat 0 gets the local user's side, or red for a spectator; seat 1 gets the other
            // side.
            NgoiCho(0, laDen ? nguoiDen : nguoiDo, laDen ? ePhe.DEN : ePhe.DO);
            NgoiCho(1, laDen ? nguoiDo : nguoiDen, laDen ? ePhe.DO : ePhe.DEN);
            // The board is laid out after playPhe is set, so the local side is at the bottom.
            VanMoi();
            isPlaying = true;
            _btnReady.SetActive(false);
            DoiLuot();
        }

        private void NgoiCho(int i, string userName, ePhe phe)
        {
            User user = sfs.LastJoinedRoom.UserList.Find(u => u.Name == userName);
            // Seat info is rewritten only when the seat holds someone else; side, turn time and
            // play clock are set every game, even when the user is not found.
            if (user != null && _players[i].UserName != userName)
                _players[i].SetPlayerInfo(user);
            _players[i].SetPlayerExtraInfo(phe, timeTurn);
            _players[i].TimePlay = BanCo.timePlayer;
        }

        private void KetThuc(ISFSObject pars)
        {
            Waiting.Stop();
            // Clearing curPhe stops the clocks in Update, and the selection and move markers are
            // cleared as well.
            isPlaying = false;
            BanCo.curPhe = ePhe.KHONG_CO;
            if (BanCo.QuanCoSelected != null)
                BanCo.QuanCoSelected.Select(false);
            BanCo.QuanCoSelected = null;
            BanCo.ResetCanMove();
            foreach (Player p in _players)
            {
                p.IsReady = false;
                // This is the same -1 that DoiLuot gives the side not on move.
                p.TimeTurn = -1;
            }

            string winner = pars.GetUtfString("winner");
            // An empty winner means a draw. A spectator sees the winner's name instead of win or
            // lose.
            if (string.IsNullOrEmpty(winner))
                ShowModal("Ván cờ hòa.");
            else if (winner == sfs.MySelf.Name)
                ShowModal("Bạn đã thắng!");
            else
                ShowModal(BanCo.playPhe == ePhe.KHONG_CO ? winner + " thắng." : "Bạn đã thua!");

            // A leave registered during the game takes effect here. Otherwise ready is offered
            // again if the table is full.
            if (regLeave)
                ForceLeaveRoom();
            else
                _btnReady.SetActive(Ghe(null) < 0);
        }

        //Xếp lại quân cho ván mới: phe mình (đỏ nếu là người xem) ở dưới
        private void VanMoi()
        {
            // The bottom side starts from row 0 counting up (direction 1), and the other side from
            // row 9 counting down (direction -1).
            BanCo.ResetBanCo();
            BanCo.QuanCoSelected = null;
            bool laDen = BanCo.playPhe == ePhe.DEN;
            XepPhe(laDen ? BanCo.PheDen : BanCo.PheDo, 0, 1);
            XepPhe(laDen ? BanCo.PheDo : BanCo.PheDen, 9, -1);
        }

        //Ô xuất phát và vai trò của 15 quân theo thứ tự qCo (hàng tính từ hàng cuối của phe)
        private static readonly int[] COT = { 3, 5, 2, 6, 0, 8, 1, 7, 1, 7, 0, 2, 4, 6, 8 };
        /// <summary>
        /// HANG is an offset from the side's back row, scaled by the direction. For example, i = 6
        /// is a PHAO at cot 1: bottom row 0 + 2 * 1 = 2, top row 9 + 2 * -1 = 7.
        /// </summary>
        private static readonly int[] HANG = { 0, 0, 0, 0, 0, 0, 2, 2, 0, 0, 3, 3, 3, 3, 3 };
        private static readonly eQuanCo[] VAI_TRO = { eQuanCo.SY, eQuanCo.SY, eQuanCo.TINH, eQuanCo.TINH, eQuanCo.XE, eQuanCo.XE,
            eQuanCo.PHAO, eQuanCo.PHAO, eQuanCo.MA, eQuanCo.MA, eQuanCo.TOT, eQuanCo.TOT, eQuanCo.TOT, eQuanCo.TOT, eQuanCo.TOT };

        //Mọi quân trừ tướng úp mặt, đi theo vai trò của ô xuất phát
        private void XepPhe(cPhe phe, int hang, int huong)
        {
            // The general is placed face up at column 4. Every other piece, including one revealed
            // last game, is turned back into the role of its start square.
            phe.qTuong.Show(4, hang);
            for (int i = 0; i < 15; i++)
            {
                QuanCo quanCo = DoiQuan(phe, i, VAI_TRO[i]);
                quanCo.IsUp = true;
                quanCo.Show(COT[i], hang + HANG[i] * huong);
            }
        }

        //Đổi quân ở chỗ thutu thành quân tên ten (quân lật lên đi theo luật của tên thật)
        private QuanCo DoiQuan(cPhe phe, int thutu, eQuanCo ten)
        {
            QuanCo cu = phe.qCo[thutu];
            // A piece already in the wanted role is returned unchanged.
            if (cu.Ten == ten)
                return cu;
            QuanCo moi = null;
            switch (ten)
            {
                // The role change swaps the component on the same GameObject. The new subclass
                // gets the old image, position and dead flag, and the old component is destroyed
                // while the GameObject stays.
                case eQuanCo.SY: moi = cu.gameObject.AddComponent<Sy>(); break;
                case eQuanCo.TINH: moi = cu.gameObject.AddComponent<Tinh>(); break;
                case eQuanCo.XE: moi = cu.gameObject.AddComponent<Xe>(); break;
                case eQuanCo.PHAO: moi = cu.gameObject.AddComponent<Phao>(); break;
                case eQuanCo.MA: moi = cu.gameObject.AddComponent<Ma>(); break;
                case eQuanCo.TOT: moi = cu.gameObject.AddComponent<Tot>(); break;
            }
            moi.imgQuanCo = cu.imgQuanCo;
            moi.Init(ten, phe.Phe, thutu);
            moi.Cot = cu.Cot;
            moi.Hang = cu.Hang;
            moi.IsDead = cu.IsDead;
            moi.name = ten.ToString();
            if (!moi.IsDead)
                BanCo.ViTri[moi.Cot, moi.Hang].TenQuanCo = ten;
            Destroy(cu);
            phe.qCo[thutu] = moi;
            return moi;
        }

        private eQuanCo DocTen(ISFSObject pars, string key)
        {
            string ten = pars.GetUtfString(key);
            // A missing or empty value gives KHONG_CO; anything else must be an exact enum name,
            // for example "XE" gives eQuanCo.XE.
            return string.IsNullOrEmpty(ten) ? eQuanCo.KHONG_CO : (eQuanCo)System.Enum.Parse(typeof(eQuanCo), ten);
        }

        private QuanCo QuanCoTai(int cot, int hang)
        {
            OCo o = BanCo.ViTri[cot, hang];
            // TUONG is taken from qTuong; any other name is taken from qCo by the cell's ThuTu. An
            // empty cell gives null.
            cPhe phe = o.Phe == ePhe.DO ? BanCo.PheDo : BanCo.PheDen;
            if (o.TenQuanCo == eQuanCo.KHONG_CO)
                return null;
            return o.TenQuanCo == eQuanCo.TUONG ? phe.qTuong : phe.qCo[o.ThuTu];
        }

        //Nước đi từ server: ăn quân, đánh dấu nước vừa đi, đổi lượt, báo chiếu tướng
        private void DiQuan(ISFSObject pars)
        {
            // Server coordinates are in red's frame and are mapped back with the same X and Y.
            int fromCot = X(pars.GetInt("fromCot")), fromHang = Y(pars.GetInt("fromHang"));
            int toCot = X(pars.GetInt("toCot")), toHang = Y(pars.GetInt("toHang"));
            QuanCo quanCo = QuanCoTai(fromCot, fromHang);
            if (quanCo == null)
                return;
            QuanCo biAn = QuanCoTai(toCot, toHang);
            // The capture is credited to the mover's seat. A face-down captured piece takes its
            // name from "tenBiAn", and a face-up one uses its own Ten.
            if (biAn != null && biAn.Phe != quanCo.Phe && NguoiChoi(quanCo.Phe) != null)
                NguoiChoi(quanCo.Phe).AddQuanAn(biAn.IsUp ? DocTen(pars, "tenBiAn") : biAn.Ten, biAn.IsUp);

            if (BanCo.QuanCoSelected != null)
                BanCo.QuanCoSelected.Select(false);
            BanCo.QuanCoSelected = null;
            BanCo.ResetCanMove();
            //Quân úp đi lần đầu thì lật lên: server cho biết tên thật
            if (quanCo.IsUp)
            {
                eQuanCo ten = DocTen(pars, "ten");
                // If the server sends no "ten", the piece keeps its current role.
                quanCo = DoiQuan(quanCo.Phe == ePhe.DO ? BanCo.PheDo : BanCo.PheDen, quanCo.ThuTu, ten == eQuanCo.KHONG_CO ? quanCo.Ten : ten);
                quanCo.IsUp = false;
            }
            quanCo.MoveTo(toCot, toHang);
            BanCo.SetLastMove(fromCot, fromHang, toCot, toHang);
            // moveToDrawRequest counts down only on the local user's own moves and stops at 0.
            if (quanCo.Phe == BanCo.playPhe && BanCo.moveToDrawRequest > 0)
                BanCo.moveToDrawRequest--;

            // The turn passes to the other side. Both check marks are cleared, and then only the
            // general of the side now on move is tested.
            BanCo.curPhe = quanCo.Phe == ePhe.DO ? ePhe.DEN : ePhe.DO;
            cPhe biChieu = BanCo.curPhe == ePhe.DO ? BanCo.PheDo : BanCo.PheDen;
            BanCo.PheDo.qTuong.IsEatThreaten = false;
            BanCo.PheDen.qTuong.IsEatThreaten = false;
            if (BanCo.ChieuTuong(biChieu.qTuong))
                biChieu.qTuong.IsEatThreaten = true;
            DoiLuot();
        }

        private void DoiLuot()
        {
            foreach (Player p in _players)
                p.TimeTurn = p.Phe == BanCo.curPhe ? timeTurn : -1;
        }
    }
}
