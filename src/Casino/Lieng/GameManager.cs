/*
 * Drives one Liêng table on the client over the shared SmartFox connection. Awake seats the users
 * already in the room relative to the local player, and every later server event reaches the
 * handlers through ProcessEvents in FixedUpdate. ResponseReceived turns each extension command
 * into seat and button changes, moving the table from waiting (WaitNewGame) to dealing
 * (GameStart), through the turns and the result, and back again. isPlaying and regLeave are shared
 * by the leave request, the leave reply and GAME_FINISH, so a leave asked for during a hand waits
 * until the hand ends. Local actions such as betting and leaving are sent as requests and take
 * effect only when the server answers.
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

namespace Casino.Lieng
{
    /// <summary>
    /// Bàn Liêng (tag "GameManager"): ghế quanh mình, sẵn sàng, chia bài, lật bài, theo/tố/úp bỏ, kết quả.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Player[] _players;
        public Button _btnReady, _btnBack;
        public GameObject _btnTheo, _btnTo, _btnUpBo;
        /// <summary>
        /// DisActiveFlipCardButton uses one button per card plus a last one for all cards, so this
        /// array needs cards.Length + 1 entries.
        /// </summary>
        public GameObject[] _btnLatBai; // lật lá 1, lá 2, lá 3, cả ba lá
        public Button[] _btnBet; // các mức tố theo Constants.BET_BUTTON_RATE
        /// <summary>
        /// The room's base stake, read from the room variable "cash"; each bet button shows it
        /// multiplied by its rate.
        /// </summary>
        public double GameCash;

        /// <summary>
        /// Seconds after a hand finishes before Ready is pressed automatically.
        /// </summary>
        private const float timeAutoReady = 15f;
        private SmartFox sfs;
        private ModalPanel PanelModal;
        /// <summary>
        /// isPlaying is true from GAME_START until WaitNewGame; regLeave holds the last leave flag
        /// the server confirmed and is checked at GAME_FINISH.
        /// </summary>
        private bool isPlaying, regLeave;
        /// <summary>
        /// Handle of the pending auto-ready coroutine, kept so that CancelAutoReady can stop it.
        /// </summary>
        private Coroutine autoReady;

        void Awake()
        {
            // Without a connection the scene returns to login and sfs stays null, so FixedUpdate
            // does nothing.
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
            for (int i = 0; i < _btnBet.Length; i++)
            {
                // betRate is declared inside the loop, so each click listener captures its own
                // rate and not the last one.
                int betRate = Constants.BET_BUTTON_RATE[i];
                _btnBet[i].GetComponentInChildren<Text>().text = Commons.GetFriendlyNumber(GameCash * betRate);
                _btnBet[i].onClick.AddListener(() => To(betRate));
            }
            // All seats are emptied first, then each user already in the room takes the seat
            // computed from their PlayerId.
            foreach (Player p in _players)
                p.Leave();
            foreach (User u in sfs.LastJoinedRoom.UserList)
                GetSeat(u.PlayerId).SetPlayerInfo(u);
            WaitNewGame();
        }

        void FixedUpdate()
        {
            // Queued SmartFox events are dispatched here, so every handler in this class runs
            // inside FixedUpdate.
            if (sfs != null)
                sfs.ProcessEvents();
        }

        // Ghế của người chơi số noPlayer, xoay quanh mình (ghế 0)
        Player GetSeat(int noPlayer)
        {
            // Rotates seats so the local player is always seat 0. For example, with 4 seats, my
            // PlayerId 3 and another user's PlayerId 1: (1 - 3 + 4) % 4 = 2.
            return _players[(noPlayer - sfs.MySelf.PlayerId + _players.Length) % _players.Length];
        }

        Player GetPlayer(string userName)
        {
            // Returns null when no seat holds that name.
            return _players.FirstOrDefault(p => p.UserName == userName);
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            GetSeat(user.PlayerId).SetPlayerInfo(user);
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            // The local player's own exit is not handled here; leaving goes through
            // ForceLeaveRoom.
            if (user != sfs.MySelf)
                GetSeat(user.PlayerId).Leave();
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            // Listeners are removed before the scene change so that no handler of this object runs
            // after it is gone.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // A failed reply shows the server message for three seconds and changes no table
            // state.
            if (!pars.GetBool("status"))
            {
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    StartCoroutine(Commons.ShowMessage(pars.GetUtfString("message"), Vector3.zero, 3f));
                // A refused ready brings the Ready button back so it can be pressed again.
                if (cmd == "PLAYER_READY")
                    _btnReady.gameObject.SetActive(true);
                return;
            }
            // lệnh của người khác có userName, trả lời lệnh của mình thì không
            Player player = GetPlayer(pars.GetUtfString("userName") ?? sfs.MySelf.Name);
            switch (cmd)
            {
                case "PLAYER_LEAVE":
                    regLeave = pars.GetBool("isLeave");
                    // Leaves at once when no hand is running or the local player is not in it.
                    // Otherwise the leave is held until GAME_FINISH and Back is enabled again,
                    // which also covers a cancelled leave.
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
                    break;
                case "GAME_START":
                    GameStart(pars.GetIntArray("cardInHand"));
                    break;
                case "NEXT_PLAYER":
                    DisActiveButton();
                    // Theo, Tố and Úp bỏ appear only when the player to act is the local one in
                    // seat 0.
                    _btnTheo.SetActive(player == _players[0]);
                    _btnTo.SetActive(player == _players[0]);
                    _btnUpBo.SetActive(player == _players[0]);
                    break;
                case "PLAYER_UP_BO":
                    // Folding dims that seat's cards and labels the seat with the fold action
                    // name.
                    foreach (Card c in player.cards)
                        c.isTransparent = true;
                    player.txtAction.text = Constants.TEN_ACTION[1];
                    break;
                case "PLAYER_THEO":
                    player.txtAction.text = Constants.TEN_ACTION[2];
                    break;
                case "PLAYER_TO":
                    player.txtAction.text = Constants.TEN_ACTION[3];
                    break;
                case "GAME_RESULT":
                    ISFSArray list = pars.GetSFSArray("listPlayer");
                    // Each entry names a seat by userName and carries that seat's cards and hand
                    // type for ShowResult.
                    for (int i = 0; i < list.Count; i++)
                        ShowResult(GetPlayer(list.GetSFSObject(i).GetUtfString("userName")), list.GetSFSObject(i));
                    break;
                case "GAME_FINISH":
                    // A leave registered during the hand is carried out now instead of waiting for
                    // another hand.
                    if (regLeave)
                    {
                        ForceLeaveRoom();
                        return;
                    }
                    WaitNewGame();
                    // If nobody presses Ready, AutoReady presses it after timeAutoReady seconds;
                    // GameStart cancels it.
                    autoReady = StartCoroutine(AutoReady());
                    break;
            }
        }

        // Chia ba lá cho mỗi ghế: bài của mình úp trên tay, lật bằng nút hoặc bấm vào lá
        void GameStart(int[] cardInHand)
        {
            isPlaying = true;
            // Stops any auto-ready still pending from the previous hand.
            CancelAutoReady();
            _btnReady.gameObject.SetActive(false);
            // Only visible seats are dealt to.
            foreach (Player p in _players.Where(p => p.gameObject.activeSelf))
            {
                p.txtAction.text = p.txtPair.text = string.Empty;
                for (int i = 0; i < p.cards.Length; i++)
                {
                    // The local hand takes its values from cardInHand, which must hold at least as
                    // many entries as the seat has cards. Other seats get 0, and only seat 0 is
                    // marked IsInHand.
                    p.cards[i].cardNumber = p == _players[0] ? cardInHand[i] : 0;
                    p.cards[i].IsInHand = p == _players[0];
                    p.cards[i].isTransparent = false;
                    p.cards[i].MoveCard();
                }
            }
            foreach (GameObject b in _btnLatBai)
                b.SetActive(true);
        }

        // Lật bài của người chơi và hiện tên bộ bài (ảnh, liêng, sáp...)
        void ShowResult(Player p, ISFSObject info)
        {
            int[] cards = info.GetIntArray("cardInHand");
            for (int i = 0; i < p.cards.Length; i++)
            {
                // The server's cardInHand must hold at least p.cards.Length values, and pairType
                // is used as an index into Constants.TEN_PAIR.
                p.cards[i].cardNumber = cards[i];
                p.cards[i].Flip();
            }
            p.txtPair.text = Constants.TEN_PAIR[info.GetInt("pairType")];
        }

        // Chờ ván mới: bỏ bài, hiện sẵn sàng
        void WaitNewGame()
        {
            // Clearing isPlaying here makes a later leave request act at once. ClearGameInfo also
            // resets every seat's IsReady to false and its cards to -1.
            isPlaying = false;
            foreach (Player p in _players)
                p.ClearGameInfo();
            foreach (GameObject b in _btnLatBai)
                b.SetActive(false);
            DisActiveButton();
            _btnReady.gameObject.SetActive(true);
        }

        IEnumerator AutoReady()
        {
            yield return new WaitForSeconds(timeAutoReady);
            // Goes through ButtonManager's Ready handler, the same path as pressing the button.
            FindObjectOfType<ButtonManager>().Ready_OnClick();
        }

        public void CancelAutoReady()
        {
            // Does nothing when no auto-ready was started.
            if (autoReady != null)
                StopCoroutine(autoReady);
        }

        // Lật lá thứ n trên tay (99: cả ba lá)
        public void FlipCard(int n)
        {
            // n from 1 to 3 flips that single card, and 99 flips every card; afterwards the flip
            // buttons are refreshed.
            for (int i = 0; i < _players[0].cards.Length; i++)
                if (n == 99 || n == i + 1)
                    _players[0].cards[i].Flip();
            DisActiveFlipCardButton();
        }

        // Lá đã lật thì ẩn nút lật lá đó, lật hết thì ẩn nút lật cả ba
        public void DisActiveFlipCardButton()
        {
            Card[] cards = _players[0].cards;
            for (int i = 0; i < cards.Length; i++)
                _btnLatBai[i].SetActive(!cards[i]._isFlip);
            // The last button, at index cards.Length, flips all cards and stays visible while any
            // card is still face down. For example, with only card 1 flipped, button 0 is hidden
            // and the others stay.
            _btnLatBai[cards.Length].SetActive(cards.Any(c => !c._isFlip));
        }

        // Tố: hiện các mức tố
        public void ActiveBetButton()
        {
            // The Tố button gives way to the bet-level buttons; choosing one calls To.
            _btnTo.SetActive(false);
            foreach (Button b in _btnBet)
                b.gameObject.SetActive(true);
        }

        public void DisActiveButton()
        {
            _btnTheo.SetActive(false);
            _btnTo.SetActive(false);
            _btnUpBo.SetActive(false);
            foreach (Button b in _btnBet)
                b.gameObject.SetActive(false);
        }

        void To(int betRate)
        {
            // Buttons are hidden before the request so the turn cannot be acted on twice; the
            // PLAYER_TO reply only sets the action label.
            DisActiveButton();
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("betRate", betRate);
            sfs.Send(new ExtensionRequest("PLAYER_TO", pars, sfs.LastJoinedRoom));
        }

        public void PlayerLeaveRoom()
        {
            // During a hand the local player is in, the dialog sends isLeave true (leave when the
            // hand ends) or false (stay). Otherwise Back is disabled and the leave is sent at
            // once, and the PLAYER_LEAVE reply decides what happens.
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
            // Same teardown as a lost connection, but it returns to the casino lobby.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }
    }
}
