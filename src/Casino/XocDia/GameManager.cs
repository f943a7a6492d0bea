/*
 * Runs the Xóc Đĩa table on the client. Awake subscribes to SmartFox extension and room events,
 * puts the local user in seat 0 and others in free seats, and FixedUpdate pumps the event queue so
 * handlers run on Unity's thread. ResponseReceived applies each server command to the seats' bet
 * lists, cash, dealer id and game state, then UpdateBoard redraws the door totals and the dealer
 * marks. Leaving takes two steps: SendLeave asks the server, and the scene changes only when the
 * PLAYER_LEAVE reply allows it or a round ends with a leave still pending.
 */
using System.Collections.Generic;
using System.Linq;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.XocDia
{
    /// <summary>
    /// Bàn Xóc Đĩa (tag "GameManager"): ghế, mức cược, cược sáu cửa, làm cái; ván và kết quả do server gửi.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Player[] _players;
        public GameObject[] _btnMucCuoc;
        public Text[] _txtCuaCuoc; // tổng tiền đặt vào từng cửa
        public Text _txtKetQua;

        public GameState _gameState;
        public int _userBetType;
        public double[] _userBetCashList = new double[4];
        public int _playerLamCaiID;

        private SmartFox sfs;
        private bool isSilver; // bàn chơi bằng bạc (UserCash_S)
        private bool regLeave;

        void Awake()
        {
            if (!ConnectionManager.IsInitialized)
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

            Room room = sfs.LastJoinedRoom;
            // On silver tables NgoiVao overwrites each seat's cash with the UserCash_S variable,
            // or 0 when it is missing; on other tables cash is not set here.
            isSilver = room.ContainsVariable("currencyCode") && room.GetVariable("currencyCode").GetStringValue() == "silver";
            _gameState = GameState.TRONG_VAN;
            // Every seat is emptied first, because ThemPlayer takes the first inactive seat as
            // free and FindPlayer only searches active seats.
            foreach (Player p in _players)
                p.Leave();
            NgoiVao(_players[0], sfs.MySelf);
            foreach (User u in room.UserList)
                ThemPlayer(u);
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            ISFSObject pars = (ISFSObject)evt.Params["params"];
            // A failed command only shows its message, when there is one, and returns before
            // UpdateBoard.
            if (!pars.GetBool("status"))
            {
                if (pars.ContainsKey("message"))
                    ShowModal(pars.GetUtfString("message"));
                return;
            }
            // Lệnh của người khác có userName, không có là của mình
            Player player = FindPlayer(pars.ContainsKey("userName") ? pars.GetUtfString("userName") : sfs.MySelf.Name);
            switch (cmd)
            {
                case "GAME_START":
                    // The server's list replaces the bet amounts. PLAYER_DAT_CUOC picks an amount
                    // by index with mucCuoc from 0 to 3, while 4 stakes the player's whole cash.
                    // For example, with 1,000 cash, mucCuoc 4 bets 1,000 and leaves 0.
                    if (pars.ContainsKey("betCashList"))
                        _userBetCashList = pars.GetDoubleArray("betCashList");
                    _gameState = GameState.DANG_CHOI;
                    _txtKetQua.text = "Mời đặt cược";
                    break;
                case "GAME_FINISH":
                    GameFinish(pars);
                    break;
                case "PLAYER_DAT_CUOC":
                    int mucCuoc = pars.GetInt("mucCuoc");
                    if (player != null)
                        ThemCuoc(player, pars.GetInt("kieuCuoc"), mucCuoc == 4 ? player.UserCash : _userBetCashList[mucCuoc]);
                    break;
                case "PLAYER_DAT_LAI_CUOC":
                case "PLAYER_DAT_GAP_DOI":
                    if (player != null)
                        foreach (DatCuoc d in (cmd == "PLAYER_DAT_GAP_DOI" ? player.playerBetList : player.lastBetList).ToList())
                            ThemCuoc(player, d.KieuCuoc, d.BetCash);
                    break;
                case "PLAYER_HUY_CUOC":
                    if (player != null)
                    {
                        // Refunds the sum of the current round's bets, then drops them; last
                        // round's list is kept for re-betting.
                        player.SetCash(player.UserCash + player.playerBetList.Sum(d => d.BetCash));
                        player.playerBetList.Clear();
                    }
                    break;
                case "PLAYER_LAM_CAI":
                    if (player != null)
                        _playerLamCaiID = player.PlayerID;
                    break;
                case "PLAYER_HUY_LAM_CAI":
                    // Clears the dealer no matter which player the command came from.
                    _playerLamCaiID = 0;
                    break;
                case "PLAYER_LEAVE":
                    regLeave = pars.GetBool("isLeave");
                    // Leaves at once between rounds or when the local player has no bets.
                    // Otherwise regLeave stays set and GameFinish leaves after the result.
                    if (regLeave && (_gameState == GameState.TRONG_VAN || _players[0].playerBetList.Count == 0))
                        LeaveRoom();
                    break;
            }
            // Runs after every successful command, unknown ones included.
            UpdateBoard();
        }

        // Mở bát: số đồng sấp, tiền mới của từng người; hết ván
        private void GameFinish(ISFSObject pars)
        {
            _gameState = GameState.TRONG_VAN;
            int soSap = pars.GetInt("soSap");
            // Example: soSap 3 shows "3 sấp 1 ngửa - Lẻ", and an even count of face-down coins is
            // shown as Chẵn.
            _txtKetQua.text = string.Format("{0} sấp {1} ngửa - {2}", soSap, 4 - soSap, soSap % 2 == 0 ? "Chẵn" : "Lẻ");
            ISFSArray players = pars.GetSFSArray("players");
            // A result without a players array updates no cash, but the round still closes below.
            for (int i = 0; players != null && i < players.Count; i++)
            {
                Player p = FindPlayer(players.GetSFSObject(i).GetUtfString("userName"));
                if (p != null)
                    p.SetCash(players.GetSFSObject(i).GetDouble("userCash"));
            }
            foreach (Player p in _players)
            {
                // The current list becomes last round's list, and a fresh list takes its place, so
                // bets of the next round do not change what re-betting replays.
                p.lastBetList = p.playerBetList;
                p.playerBetList = new List<DatCuoc>();
            }
            if (regLeave)
                LeaveRoom();
        }

        private void ThemCuoc(Player player, int kieuCuoc, double cash)
        {
            player.playerBetList.Add(new DatCuoc { KieuCuoc = kieuCuoc, BetCash = cash });
            // Cash is deducted locally as each bet is applied; the userCash sent in GAME_FINISH
            // later overwrites it.
            player.SetCash(player.UserCash - cash);
        }

        // Tổng cược từng cửa, biểu tượng nhà cái
        private void UpdateBoard()
        {
            for (int i = 0; i < _txtCuaCuoc.Length; i++)
                _txtCuaCuoc[i].text = Commons.GetFriendlyNumber(_players.Sum(p => p.playerBetList.Where(d => d.KieuCuoc == i).Sum(d => d.BetCash)));
            foreach (Player p in _players)
                p.imgLamCai.SetActive(p.gameObject.activeSelf && _playerLamCaiID > 0 && p.PlayerID == _playerLamCaiID);
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            ThemPlayer((User)evt.Params["user"]);
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            Player p = FindPlayer(((User)evt.Params["user"]).Name);
            // The local seat is never emptied by this event.
            if (p == null || p == _players[0])
                return;
            // If the dealer leaves, the table has no dealer until the next PLAYER_LAM_CAI.
            if (p.PlayerID == _playerLamCaiID)
                _playerLamCaiID = 0;
            p.Leave();
            UpdateBoard();
        }

        // Người vào bàn ngồi ghế trống đầu tiên
        private void ThemPlayer(User user)
        {
            // Skips the local user, who sits in seat 0, and anyone already seated, so the UserList
            // pass in Awake and a later enter event cannot seat a person twice.
            if (user.IsItMe || FindPlayer(user.Name) != null)
                return;
            // Seat 0 is excluded; when every other seat is taken, the user is not shown.
            Player seat = _players.Skip(1).FirstOrDefault(p => !p.gameObject.activeSelf);
            if (seat != null)
                NgoiVao(seat, user);
        }

        private void NgoiVao(Player seat, User user)
        {
            seat.SetPlayerInfo(user);
            // The room's player id is the value compared with _playerLamCaiID to find the dealer.
            seat.PlayerID = user.PlayerId;
            if (isSilver)
                seat.SetCash(user.ContainsVariable("UserCash_S") ? user.GetVariable("UserCash_S").GetDoubleValue() : 0);
        }

        private Player FindPlayer(string userName)
        {
            return _players.FirstOrDefault(p => p.gameObject.activeSelf && p.UserName == userName);
        }

        public void PlayerLeaveRoom()
        {
            // Asks for confirmation only while a round is running and the local player has bets.
            // Answering no sends isLeave false, which cancels a leave that was pending.
            if (_gameState == GameState.DANG_CHOI && _players[0].playerBetList.Count > 0)
                ModalPanel.Instance().Show("Bạn muốn rời khỏi bàn khi hết ván?", string.Empty, false, "Đúng vậy", "Để nghĩ lại", () => SendLeave(true), () => SendLeave(false));
            else
                SendLeave(true);
        }

        private void SendLeave(bool isLeave)
        {
            // Set before the server answers, so a round that ends before the reply already acts on
            // this choice.
            regLeave = isLeave;
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutBool("isLeave", isLeave);
            sfs.Send(new ExtensionRequest("PLAYER_LEAVE", pars, sfs.LastJoinedRoom));
        }

        private void LeaveRoom()
        {
            // Clears every listener on the connection before the scene changes, so this table's
            // handlers are not called once it is gone.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }

        public void ShowModal(string msg)
        {
            ModalPanel.Instance().Show(msg);
        }
    }
}
