/*
 * Runs the client side of a Ba Cây table over the shared SmartFox connection. Awake subscribes to
 * room and extension events, reads the room's "cash" variable and seats the users already in the
 * room around the local player. FixedUpdate pumps queued events so that every handler runs on
 * Unity's thread. ResponseReceived dispatches server commands by name: GAME_START deals through
 * GameStart, while GAME_FINISH goes back to WaitNewGame and starts a 15-second auto-ready. Leaving
 * goes from PlayerLeaveRoom to SendLeave and then to the PLAYER_LEAVE reply, and regLeave can hold
 * the exit until the hand ends.
 */
using System.Collections;
using System.Linq;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Casino.BaCay
{
    /// <summary>
    /// Bàn Ba Cây (tag "GameManager"): ghế quanh mình, sẵn sàng, mức cược, chia bài, ngửa/úp bỏ, cược biên và kê cửa.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the local player's seat. The other indices are seats counted from it, as
        /// computed by GetSeat.
        /// </summary>
        public Player[] _players;
        public Button _btnReady, _btnBack;
        public Button[] _btnMucCuoc;
        public GameObject _btnDatCuoc, _btnNguaBai, _btnUpBo, stilt;
        public BetInfo BetInfoManager;
        public CuocBienHolder CuocBienHolder;
        /// <summary>
        /// Base stake taken from the room variable "cash". Every amount shown is GameCash times a
        /// server betRate; for example, cash 1000 with betRate 3 gives 3000.
        /// </summary>
        public double GameCash;
        public int defaultBetRate = 1;

        private const float timeAutoReady = 15f;
        private SmartFox sfs;
        private ModalPanel PanelModal;
        /// <summary>
        /// regLeave keeps the last leave choice the server confirmed. While it is true, GAME_FINISH
        /// exits to the lobby instead of starting a new wait.
        /// </summary>
        private bool isPlaying, regLeave;
        /// <summary>
        /// The handle is kept so that CancelAutoReady can stop the pending auto-ready once a game
        /// starts.
        /// </summary>
        private Coroutine autoReady;
        /// <summary>
        /// Holds the first side-bet dialog. While it is non-null, later invitations are added as
        /// rows in CuocBienHolder instead.
        /// </summary>
        private CuocBien cuocBien;

        void Awake()
        {
            // Every later step needs sfs, so a missing connection sends the user back to login
            // before anything is subscribed.
            if (!ConnectionManager.IsInitialized)
            {
                SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            PanelModal = ModalPanel.Instance();
            GameCash = sfs.LastJoinedRoom.GetVariable("cash").GetDoubleValue();
            // The holder is hidden by scaling it to zero. CuocBienRequest calls Show when the
            // first row is added.
            CuocBienHolder.transform.localScale = Vector3.zero;
            // All seats are emptied first, then only the users currently in the room are placed.
            foreach (Player p in _players)
                p.Leave();
            foreach (User u in sfs.LastJoinedRoom.UserList)
                GetSeat(u.PlayerId).SetPlayerInfo(u);
            WaitNewGame();
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        // Ghế của người chơi số noPlayer, xoay quanh mình (ghế 0)
        Player GetSeat(int noPlayer)
        {
            // Rotates server player numbers so that the local player lands on seat 0. With 4
            // seats, own PlayerId 3 and another player's PlayerId 1, the index is (1-3+4)%4 = 2.
            // Adding Length keeps the dividend non-negative.
            return _players[(noPlayer - sfs.MySelf.PlayerId + _players.Length) % _players.Length];
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            GetSeat(user.PlayerId).SetPlayerInfo(user);
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            if (user != sfs.MySelf)
                GetSeat(user.PlayerId).Leave();
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            // Listeners are removed before the login scene loads, so that no further events reach
            // this manager.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // On a failed command, the server message is shown for 3 seconds. The Ready button or
            // the Back button is brought back so the user can retry.
            if (!pars.GetBool("status"))
            {
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    StartCoroutine(Commons.ShowMessage(pars.GetUtfString("message"), Vector3.zero, 3f));
                if (cmd == "PLAYER_READY")
                    _btnReady.gameObject.SetActive(true);
                else if (cmd == "PLAYER_LEAVE")
                    _btnBack.interactable = true;
                return;
            }
            // lệnh của người khác có userName, trả lời lệnh của mình thì không
            string userName = pars.GetUtfString("userName") ?? sfs.MySelf.Name;
            // Null when no seat carries this name. The cases below that use player rely on a
            // match.
            Player player = _players.FirstOrDefault(p => p.UserName == userName);
            switch (cmd)
            {
                case "PLAYER_LEAVE":
                    regLeave = pars.GetBool("isLeave");
                    // The player leaves at once when no hand is running or the local player is not
                    // in it. Otherwise Back is re-enabled and the exit waits for GAME_FINISH.
                    if (regLeave && (!isPlaying || !_players[0].IsReady))
                        ForceLeaveRoom();
                    else
                        _btnBack.interactable = true;
                    break;
                case "FORCE_LEAVE":
                    ForceLeaveRoom();
                    break;
                case "PLAYER_READY":
                    player.IsReady = pars.GetBool("isReady");
                    player.totalBet = GameCash * pars.GetInt("betRate");
                    break;
                case "GAME_START":
                    GameStart(pars.GetIntArray("cardInHand"));
                    break;
                case "BOC_CAI":
                    // Shows stilt's second child. WaitNewGame hides it again.
                    stilt.transform.GetChild(1).gameObject.SetActive(true);
                    break;
                case "PLAYER_NGUA_BAI":
                    // When the server sends no card numbers, the existing numbers are flipped as
                    // they are. Otherwise cards needs at least player.cards.Length entries.
                    int[] cards = pars.GetIntArray("cardInHand");
                    for (int i = 0; i < player.cards.Length; i++)
                    {
                        if (cards != null)
                            player.cards[i].cardNumber = cards[i];
                        player.cards[i].Flip();
                    }
                    break;
                case "PLAYER_UP_BO":
                    foreach (Card c in player.cards)
                        c.isTransparent = true;
                    break;
                case "PLAYER_CUOC_BIEN":
                    CuocBienRequest(pars.GetInt("noFromPlayer"), pars.GetInt("betRate"));
                    break;
                case "PLAYER_CUOC_BIEN_CONFIRM":
                case "PLAYER_KE_CUA":
                    // Both commands add to the bet table. The command name picks the kê cửa column
                    // or the cược biên column, and noFromPlayer picks the seat.
                    SetBetInfo(cmd == "PLAYER_KE_CUA", GetSeat(pars.GetInt("noFromPlayer")), GameCash * pars.GetInt("betRate"));
                    break;
                case "GAME_FINISH":
                    if (regLeave)
                    {
                        ForceLeaveRoom();
                        return;
                    }
                    WaitNewGame();
                    // The auto-ready timer starts only after the table has been reset for the next
                    // game.
                    autoReady = StartCoroutine(AutoReady());
                    break;
            }
        }

        // Chia ba lá cho mỗi ghế: bài của mình úp trên tay, bấm vào để lật
        void GameStart(int[] cardInHand)
        {
            isPlaying = true;
            // A deal stops any pending auto-ready from the previous finish.
            CancelAutoReady();
            _btnReady.gameObject.SetActive(false);
            _btnDatCuoc.SetActive(false);
            foreach (Button b in _btnMucCuoc)
                b.gameObject.SetActive(false);
            BetInfoManager.Clear();
            // Only other active players get table rows, numbered 0, 1, 2 in seat order.
            int row = 0;
            foreach (Player p in _players.Where(p => p.gameObject.activeSelf))
            {
                // Per-game totals start from zero, so SetBetInfo accumulates only this hand's
                // bets.
                p.CuocBien = p.KeCua = 0;
                if (p != _players[0])
                    BetInfoManager.Set(row++, p.txtName.text, 0, 0);
                for (int i = 0; i < p.cards.Length; i++)
                {
                    // Only the local player's cards get real numbers; other seats get 0.
                    // cardInHand needs at least as many entries as the seat has cards.
                    p.cards[i].cardNumber = p == _players[0] ? cardInHand[i] : 0;
                    p.cards[i].isCardInHand = p == _players[0];
                    p.cards[i].isTransparent = false;
                    p.cards[i].MoveCard();
                }
            }
            _btnNguaBai.SetActive(true);
            _btnUpBo.SetActive(true);
        }

        // Chờ ván mới: bỏ bài, hiện sẵn sàng và đặt cược
        void WaitNewGame()
        {
            isPlaying = false;
            foreach (Player p in _players)
                p.ClearGameInfo();
            _btnReady.gameObject.SetActive(true);
            _btnDatCuoc.SetActive(true);
            foreach (Button b in _btnMucCuoc)
                b.gameObject.SetActive(false);
            stilt.transform.GetChild(1).gameObject.SetActive(false);
            DisActiveButton();
        }

        // Người chơi noFromPlayer mời cược biên: hộp hỏi, đang có hộp thì thêm dòng vào danh sách
        void CuocBienRequest(int noFromPlayer, int betRate)
        {
            string name = GetSeat(noFromPlayer).txtName.text;
            // The first invitation opens the dialog prefab under this object. Later ones become
            // rows in the holder, which is shown when it receives its first row.
            if (cuocBien == null)
            {
                cuocBien = ((GameObject)Instantiate(Resources.Load("Prefaps/BaCay/CuocBien"), transform)).GetComponent<CuocBien>();
                cuocBien.Load(name, noFromPlayer, betRate, GameCash * betRate);
                return;
            }
            if (CuocBienHolder.transform.childCount == 0)
                CuocBienHolder.Show();
            CuocBienItem item = ((GameObject)Instantiate(Resources.Load("Prefaps/BaCay/CuocBienItem"), CuocBienHolder.transform)).GetComponent<CuocBienItem>();
            item.Load(name, noFromPlayer, betRate, GameCash * betRate);
        }

        // Cộng tiền cược biên hoặc kê cửa với người chơi p vào bảng cược
        void SetBetInfo(bool keCua, Player p, double bet)
        {
            if (keCua)
            {
                // The new total and the previous total are passed, then the new total is stored.
                // For example, with KeCua 2000 and bet 1000, SetKe is called with 3000 and 2000,
                // and KeCua becomes 3000.
                BetInfoManager.SetKe(p.txtName.text, p.KeCua + bet, p.KeCua);
                p.KeCua += bet;
            }
            else
            {
                BetInfoManager.SetBien(p.txtName.text, p.CuocBien + bet, p.CuocBien);
                p.CuocBien += bet;
            }
        }

        IEnumerator AutoReady()
        {
            yield return new WaitForSeconds(timeAutoReady);
            // After 15 seconds the Ready button handler is called, as if the player had pressed
            // it.
            FindObjectOfType<ButtonManager>().Ready_OnClick();
        }

        public void CancelAutoReady()
        {
            // Stops the coroutine only if one was started.
            if (autoReady != null)
                StopCoroutine(autoReady);
        }

        // Đặt cược ("DAT_CUOC"): ẩn nút đặt cược, hiện các mức cược, mức index có viền
        public void ActiveBetButton(string type, int index)
        {
            // Type "DAT_CUOC" hides the bet button, while any other type leaves it visible. All
            // level buttons are shown, and only the one at index gets a border; an index outside
            // the range shows no border.
            _btnDatCuoc.SetActive(type != "DAT_CUOC");
            for (int i = 0; i < _btnMucCuoc.Length; i++)
            {
                _btnMucCuoc[i].gameObject.SetActive(true);
                _btnMucCuoc[i].transform.Find("ImgBorder").gameObject.SetActive(i == index);
            }
        }

        public void DisActiveButton()
        {
            _btnNguaBai.SetActive(false);
            _btnUpBo.SetActive(false);
        }

        // Đã lật hết bài trên tay thì không còn bài để ngửa
        public void DisActiveFlipCardButton()
        {
            // The flip button is hidden only once every own card is flipped.
            if (_players[0].cards.All(c => c._isFlip))
                _btnNguaBai.SetActive(false);
        }

        public void PlayerLeaveRoom()
        {
            // During a hand the local player is in, the user is asked first: yes asks to leave
            // when the hand ends, and no sends false. Otherwise Back is disabled until the server
            // replies.
            if (isPlaying && _players[0].IsReady)
                PanelModal.Show("Bạn muốn rời khỏi bàn khi hết ván?", string.Empty, false, "Đúng vậy", "Để nghĩ lại", () => SendLeave(true), () => SendLeave(false));
            else
            {
                _btnBack.interactable = false;
                SendLeave(true);
            }
        }

        void SendLeave(bool isLeave)
        {
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutBool("isLeave", isLeave);
            sfs.Send(new ExtensionRequest("PLAYER_LEAVE", pars, sfs.LastJoinedRoom));
        }

        void ForceLeaveRoom()
        {
            // Unsubscribes everything, then loads the lobby.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }
    }
}
