/*
 * Runs the client side of a Tá Lả table over a SmartFox room: server extension responses drive the
 * board, and a local rules engine decides which buttons and plays are offered. ResponseReceived
 * finds the seat an event belongs to, updates that Player's hand, throws, eaten cards and laid
 * phoms, then redraws through MoveUserCardToPos for the local hand and VeBaiCho for a seat's table
 * area. At GameStart seat i is given turn order (i + _noPlayer) % _totalPlayer, which puts the
 * local player at seat 0 and the player who throws just before at the last seat. Card decisions
 * rest on XepCacPhom, which enumerates every disjoint selection of candidate phoms and ranks the
 * arrangements so the last is best; AutoCardSort, CoTheAn, CanThrowCard and CanSendCard all read
 * that last entry. Between games seats follow room join order, and a leave registered during play
 * is carried out when the result arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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

namespace Casino.TaLa
{
    /// <summary>
    /// Bàn Tá Lả (tag "GameManager"): ghế theo thứ tự đánh, bốc, ăn, đánh, hạ phỏm, gửi bài, kết quả.
    /// Phỏm: 3-4 lá cùng số, hoặc từ 3 lá liên tiếp cùng chất (A nhỏ nhất); mỗi phỏm chứa nhiều nhất một cây ăn.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds after a result before the table presses Ready for the local player on its own.
        /// </summary>
        private const float TIME_AUTO_READY = 10f;
        /// <summary>
        /// Table anchor per seat index: seat 0 below the centre, 1 to the right, 2 above, 3 to the
        /// left; VeBaiCho scales these toward the centre.
        /// </summary>
        private static readonly Vector3[] _posCho = { new Vector3(0, -3.5f), new Vector3(5.5f, 0), new Vector3(0, 3.5f), new Vector3(-5.5f, 0) };

        public Player[] _players;
        /// <summary>
        /// One pooled object per card, at index card number minus one, reused for hands, throws and
        /// phoms, so a card is drawn in only one place at a time.
        /// </summary>
        public GameObject[] _cards;
        public GameObject _btnReady, _btnDanhBai, _btnGuiBai, _btnHaBai, _btnAnBai, _btnBocBai;
        public Text _txtGameCash;
        public double GameCash;
        public int _totalPlayer; // số người trong ván, ghế 0.._totalPlayer-1 theo thứ tự đánh
        public int _noPlayer; // thứ tự đánh của mình
        public int _curNoPlayer; // đang đến lượt ai
        /// <summary>
        /// Set from every successful response carrying cardInAction, before the command is handled,
        /// so each case reads the card of its own event.
        /// </summary>
        public int _cardInAction; // lá vừa đánh, ăn hoặc bốc

        private SmartFox sfs;
        private ModalPanel PanelModal;
        /// <summary>
        /// _regLeave holds the server's answer to a leave request; while _isPlaying it is only
        /// acted on in GameResult.
        /// </summary>
        private bool _isPlaying, _regLeave;
        /// <summary>
        /// Handle of the pending AutoReady coroutine, null when none is waiting.
        /// </summary>
        private Coroutine _autoReady;
        private Vector3 _cardScale = new Vector3(0.8f, 0.8f, 1);

        void Awake()
        {
            // Without a connection and a joined room this scene cannot work, so it returns to
            // login before any field is set; later code relies on sfs being assigned.
            if (!ConnectionManager.IsInitialized || ConnectionManager.Connection.LastJoinedRoom == null)
            {
                SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterExit);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserEnterExit);
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            PanelModal = ModalPanel.Instance();
            Room room = sfs.LastJoinedRoom;
            // A room without a "cash" variable shows a stake of 0.
            GameCash = room.ContainsVariable("cash") ? room.GetVariable("cash").GetDoubleValue() : 0;
            _txtGameCash.text = string.Format("Cược: ${0:N0}", GameCash);
            // The 52 card objects are created once, hidden, and named card_1..card_52 to match
            // card numbers.
            _cards = new GameObject[52];
            for (int i = 0; i < 52; i++)
            {
                _cards[i] = (GameObject)Instantiate(Resources.Load("Prefaps/TaLa/Card"), transform);
                _cards[i].name = "card_" + (i + 1);
                _cards[i].SetActive(false);
            }
            AnNut();
            XepCho();
            _btnReady.SetActive(true);
        }

        void FixedUpdate()
        {
            // SmartFox queues incoming events; the listeners added in Awake run from this call, so
            // every handler here runs on Unity's main thread.
            if (sfs != null)
                sfs.ProcessEvents();
        }

        // Chạm (nhả chuột) trên lá bài của mình: lá trên cùng nhận MouseUp
        void Update()
        {
            // Hit testing happens only on the frame the left button is released.
            if (!Input.GetMouseButtonUp(0))
                return;
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            // Among active hand cards whose sprite bounds contain the point, the one latest in
            // hand order wins, which is the more rightward card where neighbouring bounds overlap.
            Card c = _players[0].CardInHand.Select(GetCard).LastOrDefault(x => x.gameObject.activeInHierarchy && x.GetComponent<Renderer>().bounds.Contains(pos));
            if (c != null)
                c.SendMessage("MouseUp");
        }

        private Card GetCard(int n)
        {
            // Card numbers run 1..52, so card n lives at _cards[n - 1].
            return _cards[n - 1].GetComponent<Card>();
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // sự kiện của ai: noPlayer (thứ tự đánh), userName, không có là của mình
            Player p = pars.ContainsKey("noPlayer") ? _players.FirstOrDefault(x => x.NoPlayer == pars.GetInt("noPlayer") && x.UserName != null)
                : _players.FirstOrDefault(x => x.UserName == (pars.ContainsKey("userName") ? pars.GetUtfString("userName") : sfs.MySelf.Name));
            // Seat 0 is where the local player is placed, so isMe compares against it.
            bool isMe = p == _players[0];
            // A refused request only restores the buttons needed to retry that step, then stops.
            if (!pars.GetBool("status"))
            {
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    ShowModal(pars.GetUtfString("message"));
                if (cmd == "PLAYER_READY")
                    _btnReady.SetActive(true);
                else if (cmd == "PLAYER_THROW_CARD")
                    ShowButtons();
                else if (cmd == "PLAYER_EAT_CARD" || cmd == "PLAYER_ADD_CARD")
                {
                    // A refused draw or eat leaves the turn at the draw step, so draw comes back
                    // and eat only if CoTheAn still allows it.
                    _btnBocBai.SetActive(true);
                    _btnAnBai.SetActive(CoTheAn());
                }
                return;
            }
            // Commands for an unknown seat are dropped, except the three that do not depend on p.
            if (p == null && cmd != "GAME_START" && cmd != "GAME_RESULT" && cmd != "PLAYER_LEAVE")
                return;
            if (pars.ContainsKey("cardInAction"))
                _cardInAction = pars.GetInt("cardInAction");
            switch (cmd)
            {
                case "PLAYER_READY":
                    p.IsReady = pars.GetBool("isReady");
                    if (isMe && !p.IsReady)
                        _btnReady.SetActive(true);
                    break;
                case "GAME_START":
                    GameStart(pars.GetUtfStringArray("listPlayer"), pars.GetIntArray("cardInHand").ToList());
                    break;
                case "NEXT_PLAYER":
                    // Only the seat whose turn it is shows a full timer.
                    _curNoPlayer = p.NoPlayer;
                    foreach (Player x in _players)
                        x.progressTimer.fillAmount = x == p ? 1 : 0;
                    // A local hand of more than nine cards already holds this turn's extra card,
                    // so the turn opens at throwing; otherwise it opens at draw or eat.
                    if (isMe && _players[0].CardInHand.Count > 9)
                        ShowButtons();
                    else if (isMe)
                    {
                        _btnBocBai.SetActive(true);
                        _btnAnBai.SetActive(CoTheAn());
                        Commons.Vibrate();
                    }
                    break;
                case "PLAYER_ADD_CARD":
                    // Only the local draw reveals a card; other seats' draws, or a response
                    // without a positive card number, change nothing.
                    if (!isMe || _cardInAction <= 0)
                        break;
                    _players[0].CardInHand.Add(_cardInAction);
                    MoveUserCardToPos();
                    ShowButtons();
                    break;
                case "PLAYER_EAT_CARD":
                    // The card was thrown by the seat one step earlier in turn order, wrapping
                    // round: with 4 players, order 0 eats from order 3.
                    Player truoc = _players.FirstOrDefault(x => x.NoPlayer == (p.NoPlayer + _totalPlayer - 1) % _totalPlayer && x.UserName != null);
                    if (truoc != null)
                    {
                        // The card leaves that seat's throw row and joins p's eaten cards; for the
                        // local player it also enters the hand.
                        truoc.CardThrow.Remove(_cardInAction);
                        VeBaiCho(truoc);
                    }
                    p.CardEat.Add(_cardInAction);
                    if (isMe)
                    {
                        _players[0].CardInHand.Add(_cardInAction);
                        MoveUserCardToPos();
                        ShowButtons();
                    }
                    VeBaiCho(p);
                    break;
                case "PLAYER_THROW_CARD":
                    // List.Remove changes nothing when the card is not in that hand, while the
                    // throw row always gains it.
                    p.CardInHand.Remove(_cardInAction);
                    p.CardThrow.Add(_cardInAction);
                    if (isMe)
                        MoveUserCardToPos();
                    VeBaiCho(p);
                    break;
                case "PLAYER_FLIP_CARD":
                    // Each laid phom is appended to the seat's CardFlip in server order, which
                    // fixes the indexOfPhom later sends refer to.
                    ISFSArray flip = pars.GetSFSArray("cardFlip");
                    for (int i = 0; i < flip.Count; i++)
                    {
                        List<int> phom = flip.GetSFSObject(i).GetIntArray("cardFlipPhom").ToList();
                        p.CardFlip.Add(phom);
                        // RemoveAll with phom.Contains drops every card of that phom from the
                        // hand.
                        p.CardInHand.RemoveAll(phom.Contains);
                    }
                    if (isMe)
                    {
                        MoveUserCardToPos();
                        ShowButtons();
                    }
                    VeBaiCho(p);
                    break;
                case "PLAYER_SEND_CARD":
                    GuiBai(p, pars.GetSFSArray("cardSend"));
                    break;
                case "GAME_RESULT":
                    GameResult(pars.GetSFSArray("listResult"));
                    break;
                case "PLAYER_LEAVE":
                    _regLeave = pars.GetBool("isLeave");
                    // When no game is running the leave happens now; otherwise GameResult performs
                    // it.
                    if (_regLeave && !_isPlaying)
                        ForceLeaveRoom();
                    break;
            }
        }

        private void OnUserEnterExit(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            // While waiting, any join or leave reseats the table; during a game seats stay fixed
            // by turn order and a leaving user's seat is only cleared.
            if (!_isPlaying)
                XepCho();
            else if (evt.Type == SFSEvent.USER_EXIT_ROOM && _players.Any(x => x.UserName == user.Name))
                _players.First(x => x.UserName == user.Name).Leave();
        }

        private void OnPublicMessage(BaseEvent evt)
        {
            Player p = _players.FirstOrDefault(x => x.UserName == ((User)evt.Params["sender"]).Name);
            // Chat bubbles appear only over seated players whose object is active.
            if (p != null && p.gameObject.activeInHierarchy)
                StartCoroutine(Commons.ShowChat((string)evt.Params["message"], p.gameObject, 2));
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            // Removing listeners first keeps this scene's handlers from running while the login
            // scene loads.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        // Chờ ván: ghế theo thứ tự vào phòng (PlayerId), mình ở ghế 0; giữ trạng thái sẵn sàng
        private void XepCho()
        {
            User[] seats = BasePlayer.XepCho(_players, sfs.LastJoinedRoom, sfs.MySelf, out User chuPhong);
            // A null entry in seats leaves that seat as it was.
            for (int i = 0; i < _players.Length; i++)
                if (seats[i] != null)
                    _players[i].SetPlayerExtraInfo(i, seats[i] == chuPhong);
        }

        // Vào ván: ghế theo thứ tự đánh của server (listPlayer), người trước mình ở ghế cuối
        private void GameStart(string[] names, List<int> cards)
        {
            // Starting a game cancels any pending auto-ready and clears every card and seat state
            // of the previous one.
            CancelAutoReady();
            ClearBoard();
            _isPlaying = true;
            _btnReady.SetActive(false);
            // Without listPlayer the turn order falls back to the room's players sorted by
            // PlayerId.
            names = names ?? sfs.LastJoinedRoom.UserList.Where(u => u.PlayerId > 0).OrderBy(u => u.PlayerId).Select(u => u.Name).ToArray();
            _totalPlayer = names.Length;
            // A local name missing from the list is treated as turn order 0.
            _noPlayer = Math.Max(0, Array.IndexOf(names, sfs.MySelf.Name));
            _curNoPlayer = 0;
            User chu = sfs.LastJoinedRoom.UserList.Where(x => x.PlayerId > 0).OrderBy(x => x.PlayerId).FirstOrDefault();
            for (int i = 0; i < _players.Length; i++)
            {
                if (i >= _totalPlayer)
                {
                    _players[i].Leave();
                    continue;
                }
                // With 3 players and the local player at order 2, seats 0, 1, 2 show orders 2, 0,
                // 1, so seat 2 holds order 1, the player just before.
                int no = (i + _noPlayer) % _totalPlayer;
                User u = sfs.LastJoinedRoom.UserList.FirstOrDefault(x => x.Name == names[no]);
                if (u != null)
                    _players[i].SetPlayerInfo(u);
                else
                {
                    _players[i].UserName = names[no];
                    _players[i].txtName.text = names[no];
                    _players[i].HidePlayer(true);
                }
                // The room owner is the user with the lowest PlayerId.
                _players[i].SetPlayerExtraInfo(no, chu != null && chu.Name == names[no]);
                _players[i].IsReady = true;
            }
            // The dealt hand replaces the local hand and is sorted at once.
            _players[0].CardInHand = cards;
            AutoCardSort();
        }

        private void GuiBai(Player p, ISFSArray list)
        {
            // Each entry moves one card from p's hand into phom indexOfPhom of the seat with turn
            // order sendToNoPlayer; an unknown seat or a phom index past that seat's CardFlip
            // skips the entry.
            for (int i = 0; i < list.Count; i++)
            {
                ISFSObject o = list.GetSFSObject(i);
                Player den = _players.FirstOrDefault(x => x.NoPlayer == o.GetInt("sendToNoPlayer") && x.UserName != null);
                int idx = o.GetInt("indexOfPhom"), card = o.GetInt("cardToSend");
                if (den == null || idx >= den.CardFlip.Count)
                    continue;
                p.CardInHand.Remove(card);
                den.CardFlip[idx].Add(card);
                // Sorting by card number puts a one-suit run in rank order, since within a suit
                // numbers grow by 4 per rank.
                den.CardFlip[idx].Sort();
                VeBaiCho(den);
                StartCoroutine(HighLightPhom(den, idx));
            }
            if (p == _players[0])
            {
                MoveUserCardToPos();
                ShowButtons();
            }
        }

        IEnumerator HighLightPhom(Player p, int idx)
        {
            // The target phom stays highlighted for 1.5 seconds.
            p.SetFlipCardHighLight(idx, true);
            yield return new WaitForSeconds(1.5f);
            p.SetFlipCardHighLight(idx, false);
        }

        private void GameResult(ISFSArray list)
        {
            // A null list still ends the game; entries are matched to seats by user name and
            // unmatched names are ignored.
            for (int i = 0; list != null && i < list.Count; i++)
            {
                ISFSObject o = list.GetSFSObject(i);
                int idx = Array.FindIndex(_players, x => x.UserName == o.GetUtfString("userName"));
                if (idx >= 0)
                    ShowCashAffect(idx, o.GetUtfString("message") ?? string.Empty, o.GetDouble("cashAffect"));
            }
            _isPlaying = false;
            AnNut();
            foreach (Player p in _players)
                p.IsReady = false;
            // A leave registered during the game is carried out now, skipping seating and the
            // ready cycle.
            if (_regLeave)
            {
                ForceLeaveRoom();
                return;
            }
            XepCho();
            _btnReady.SetActive(true);
            _autoReady = StartCoroutine(AutoReady());
        }

        // Nút của lượt mình sau khi đã bốc / ăn: đánh, hạ (lượt thứ 4), gửi (đã hạ)
        private void ShowButtons()
        {
            Player me = _players[0];
            _btnAnBai.SetActive(false);
            _btnBocBai.SetActive(false);
            _btnDanhBai.SetActive(true);
            // Three throws already made marks the laying turn: lay down is offered only when
            // nothing is laid yet, send only when phoms are already down.
            _btnHaBai.SetActive(me.CardThrow.Count == 3 && me.CardFlip.Count == 0);
            _btnGuiBai.SetActive(me.CardThrow.Count == 3 && me.CardFlip.Count > 0);
        }

        private void AnNut()
        {
            _btnAnBai.SetActive(false);
            _btnBocBai.SetActive(false);
            _btnDanhBai.SetActive(false);
            _btnHaBai.SetActive(false);
            _btnGuiBai.SetActive(false);
        }

        private void ClearBoard()
        {
            AnNut();
            foreach (GameObject c in _cards)
            {
                c.GetComponent<Card>()._wasSeleted = false;
                c.GetComponent<Card>().SetHighlight(false);
                c.SetActive(false);
            }
            foreach (Player p in _players)
            {
                p.ClearGameInfo();
                p.progressTimer.fillAmount = 0;
                foreach (GameObject g in p.EatCardBackground)
                    g.SetActive(false);
            }
        }

        public void ShowCashAffect(int playerIndex, string message, double cash)
        {
            // A zero change shows no effect and leaves the cash text as it is.
            if (cash == 0)
                return;
            Player p = _players[playerIndex];
            p.UserCash += cash;
            p.txtCash.text = Commons.GetFriendlyNumber(p.UserCash);
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"), p.transform);
            // Positive amounts get a "+", negative ones keep the minus from N0: cash -2000 with an
            // empty message gives "-2,000" after Trim, grouped per the current culture.
            go.GetComponentInChildren<Text>().text = string.Format("{0}{1:N0} {2}", cash > 0 ? "+" : string.Empty, cash, message).Trim();
            StartCoroutine(Commons.MoveObjectToLocalPos(go, new Vector3(0, 60), Vector3.one, 2, true, true));
        }

        public void ShowModal(string msg)
        {
            PanelModal.Show(msg);
        }

        public void PlayerLeaveRoom()
        {
            // During a game the local player is in, leaving needs confirmation: Yes sends isLeave
            // true, No sends false; otherwise it is sent at once, and the server replies with
            // PLAYER_LEAVE.
            if (_players[0].IsReady && _isPlaying)
                PanelModal.Show("Bạn muốn rời khỏi bàn khi hết ván?", string.Empty, false, "Đúng vậy", "Để nghĩ lại",
                    () => SendLeave(true), () => SendLeave(false));
            else
                SendLeave(true);
        }

        private void SendLeave(bool isLeave)
        {
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutBool("isLeave", isLeave);
            sfs.Send(new ExtensionRequest("PLAYER_LEAVE", pars, sfs.LastJoinedRoom));
        }

        public void ForceLeaveRoom()
        {
            // Listeners are removed before the lobby loads so no handler here runs after leaving.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }

        // Hết ván: tự sẵn sàng sau ít giây
        IEnumerator AutoReady()
        {
            yield return new WaitForSeconds(TIME_AUTO_READY);
            // Cleared before pressing Ready so a later CancelAutoReady does not try to stop a
            // finished coroutine.
            _autoReady = null;
            FindObjectOfType<ButtonManager>().Ready_OnClick();
        }

        public void CancelAutoReady()
        {
            if (_autoReady != null)
                StopCoroutine(_autoReady);
            _autoReady = null;
        }

        // Bài trên tay mình thành một hàng, lá được chọn nhô lên, cây ăn có viền
        public void MoveUserCardToPos()
        {
            List<int> hand = _players[0].CardInHand;
            // Cards sit 0.6 apart centred on x = 0: with 10 cards x runs from (0 - 4.5) * 0.6 =
            // -2.7 to 2.7; selected cards rise to y -4.1 from -4.5, and eaten cards still in hand
            // get the border.
            for (int i = 0; i < hand.Count; i++)
            {
                Card c = GetCard(hand[i]);
                c.gameObject.SetActive(true);
                c.cardNumber = hand[i];
                c.inUser = true;
                c.SetHighlight(_players[0].CardEat.Contains(hand[i]));
                // Sibling order follows hand order.
                c.transform.SetAsLastSibling();
                c.MoveCard(new Vector3((i - (hand.Count - 1) / 2f) * 0.6f, c._wasSeleted ? -4.1f : -4.5f, 0), _cardScale);
            }
        }

        // Bài của một ghế: bài đã đánh, các phỏm đã hạ, cây ăn (ghế khác), xếp từ ghế vào giữa bàn
        private void VeBaiCho(Player p)
        {
            // The modulo maps seats past the fourth back onto the four anchors.
            Vector3 goc = _posCho[Array.IndexOf(_players, p) % _posCho.Length];
            // Throws lie at 40% of the way from the centre to the seat anchor, 0.45 apart starting
            // 0.7 to the left.
            for (int i = 0; i < p.CardThrow.Count; i++)
                DatBai(p.CardThrow[i], goc * 0.4f + new Vector3(i * 0.45f - 0.7f, 0, 0));
            // Phom j starts 1.7 * j right of -1.7 at 70% toward the seat, its cards 0.3 apart.
            for (int j = 0; j < p.CardFlip.Count; j++)
                for (int i = 0; i < p.CardFlip[j].Count; i++)
                    DatBai(p.CardFlip[j][i], goc * 0.7f + new Vector3(j * 1.7f + i * 0.3f - 1.7f, 0, 0));
            // Eaten cards already inside a laid phom are shown there, so only the rest count here.
            List<int> an = p.CardEat.Where(n => !p.CardFlip.Any(f => f.Contains(n))).ToList();
            for (int i = 0; i < p.EatCardBackground.Length; i++)
                p.EatCardBackground[i].SetActive(i < an.Count);
            // The local player's eaten cards stay in the hand, so only other seats draw them, at
            // 90% toward the seat.
            if (p != _players[0])
                for (int i = 0; i < an.Count; i++)
                    DatBai(an[i], goc * 0.9f + new Vector3(i * 0.3f, 0, 0));
        }

        private void DatBai(int n, Vector3 pos)
        {
            Card c = GetCard(n);
            c.gameObject.SetActive(true);
            c.cardNumber = n;
            // Table cards are not in the local hand, so inUser false makes Card ignore taps on
            // them; they are drawn at 80% of hand scale.
            c.inUser = false;
            c._wasSeleted = false;
            c.transform.SetAsLastSibling();
            c.MoveCard(pos, _cardScale * 0.8f);
        }

        // Xếp bài: phỏm trước, rồi cạ, rồi lẻ theo cách xếp tốt nhất
        public void AutoCardSort()
        {
            Player me = _players[0];
            // The full ranked list stays on the player; the hand is rebuilt from the best
            // arrangement as phoms, then pairs, then singles.
            me._listCardSort = XepCacPhom(me.CardInHand, CayAnChuaHa());
            CardSort best = me._listCardSort.Last();
            me.CardInHand = best.Phom.SelectMany(x => x).Concat(best.Ca.SelectMany(x => x)).Concat(best.Le).ToList();
            MoveUserCardToPos();
        }

        // Cây đã ăn mà chưa hạ
        private List<int> CayAnChuaHa()
        {
            // An eaten card already laid in a phom no longer restricts play.
            return _players[0].CardEat.Where(n => !_players[0].CardFlip.Any(f => f.Contains(n))).ToList();
        }

        // Các cây ăn còn nằm được trong phỏm với bài trên tay
        private bool AnVaoPhom(List<int> hand, List<int> an)
        {
            // Only the best arrangement is tested; with no eaten cards All returns true.
            CardSort best = XepCacPhom(hand, an).Last();
            return an.All(n => best.Phom.Any(f => f.Contains(n)));
        }

        // Ăn được lá người trước vừa đánh: lá đó vào được phỏm cùng các cây đã ăn
        private bool CoTheAn()
        {
            // Seat _totalPlayer - 1 holds the previous turn order, as set in GameStart; Math.Max
            // keeps the index valid when _totalPlayer is 0.
            Player truoc = _players[Math.Max(0, _totalPlayer - 1)];
            if (_totalPlayer < 2 || truoc.CardThrow.Count == 0)
                return false;
            // Only that seat's newest throw can be eaten.
            int card = truoc.CardThrow.Last();
            // The candidate joins both the hand and the eaten set, so it must land in a phom with
            // no other eaten card while every earlier eaten card still fits.
            return AnVaoPhom(_players[0].CardInHand.Concat(new[] { card }).ToList(), CayAnChuaHa().Concat(new[] { card }).ToList());
        }

        // 0: đánh được; -1: lá này cần cho phỏm của cây đã ăn; -2: lượt hạ mà chưa hạ phỏm có cây ăn
        public int CanThrowCard(int card)
        {
            List<int> an = CayAnChuaHa();
            // With three throws made this is the laying turn, and holding an unlaid eaten card
            // then blocks throwing.
            if (an.Count > 0 && _players[0].CardThrow.Count >= 3)
                return -2;
            // Example: after eating card 9 (rank 3, suit 1) while holding 1 and 5 (ranks 1 and 2,
            // suit 1), throwing 5 leaves 1 and 9 in no phom, so -1.
            if (an.Contains(card) || an.Count > 0 && !AnVaoPhom(_players[0].CardInHand.Where(n => n != card).ToList(), an))
                return -1;
            return 0;
        }

        // 0: gửi được; -1: lá này cần cho phỏm của cây đã ăn; -2: chưa hạ phỏm (hoặc còn cây ăn chưa hạ)
        public int CanSendCard(int card)
        {
            List<int> an = CayAnChuaHa();
            if (an.Contains(card) || an.Count > 0 && !AnVaoPhom(_players[0].CardInHand.Where(n => n != card).ToList(), an))
                return -1;
            // Sending needs phoms already laid and every eaten card laid.
            if (an.Count > 0 || _players[0].CardFlip.Count == 0)
                return -2;
            return 0;
        }

        // Gửi bài: mỗi lá vào một phỏm đã hạ của người khác (lá gửi trước có thể nối dài cho lá sau)
        public List<CardSend> GuiBaiNew(List<int> cards)
        {
            List<CardSend> result = new List<CardSend>();
            List<Player> khac = _players.Skip(1).Where(p => p.UserName != null).ToList();
            // Works on copies of the other seats' laid phoms so trial additions do not touch the
            // board.
            List<List<List<int>>> phom = khac.Select(p => p.CardFlip.Select(f => f.ToList()).ToList()).ToList();
            List<int> con = cards.ToList();
            // Passes repeat until one adds nothing, so a card that fits only after another is sent
            // still finds a place: against a laid run 3-4-5, a 7 fails before the 6 is placed and
            // succeeds on the next pass. Each success removes a card from con, so the loop ends.
            for (bool them = true; them;)
            {
                them = false;
                foreach (int c in con.ToList())
                    for (int k = 0; k < khac.Count && con.Contains(c); k++)
                        for (int i = 0; i < phom[k].Count && con.Contains(c); i++)
                            if (LaPhom(phom[k][i].Concat(new[] { c }).ToList()))
                            {
                                phom[k][i].Add(c);
                                con.Remove(c);
                                // i is the phom's index in that player's CardFlip, the same index
                                // GuiBai reads as indexOfPhom.
                                result.Add(new CardSend(c, khac[k].NoPlayer, i));
                                them = true;
                            }
            }
            return result;
        }

        private static int So(int n)
        {
            // Cards 1-4 give rank 1 (A), 5-8 give 2, 49-52 give 13.
            return (int)Math.Ceiling(n / 4f);
        }

        public static bool LaPhom(List<int> cards)
        {
            if (cards.Count < 3)
                return false;
            // Cards all of one rank form a phom regardless of suit.
            if (cards.All(n => So(n) == So(cards[0])))
                return true;
            List<int> so = cards.Select(So).OrderBy(x => x).ToList();
            // Otherwise all cards need the same card % 4 and sorted ranks spanning count - 1: 1,
            // 5, 9 are suit 1, ranks 1, 2, 3, and 3 - 1 = 2 = count - 1; A only sits at the low
            // end.
            return cards.All(n => n % 4 == cards[0] % 4) && so.Last() - so[0] == so.Count - 1;
        }

        // Mọi cách chọn các phỏm rời nhau (mỗi phỏm nhiều nhất một cây ăn, cây ăn phải nằm trong phỏm nếu được),
        // phần còn lại chia cạ và lẻ; xếp từ kém đến tốt: điểm bài ngoài phỏm giảm dần, cách cuối cùng là tốt nhất
        public List<CardSort> XepCacPhom(List<int> cards, List<int> eatenCards)
        {
            // Union removes duplicates, so an eaten card already in the hand counts once.
            List<int> all = cards.Union(eatenCards).ToList();
            List<List<int>> phom = new List<List<int>>();
            foreach (List<int> g in all.GroupBy(So).Select(g => g.ToList()).Where(g => g.Count >= 3))
            {
                phom.Add(g);
                if (g.Count == 4)
                    phom.AddRange(g.Select(bo => g.Where(x => x != bo).ToList()));
            }
            foreach (List<int> g in all.GroupBy(n => n % 4).Select(g => g.OrderBy(So).ToList()))
                for (int i = 0; i < g.Count; i++)
                    for (int j = i + 2; j < g.Count && So(g[j]) - So(g[i]) == j - i; j++)
                        phom.Add(g.GetRange(i, j - i + 1));
            List<CardSort> kq = new List<CardSort>();
            // TimPhom adds one arrangement per disjoint selection, beginning with no phom at all.
            TimPhom(all, eatenCards, phom, 0, new List<List<int>>(), kq);
            // Arrangements placing every eaten card in a phom are preferred; if none exist, all
            // arrangements are ranked anyway.
            List<CardSort> du = kq.Where(s => eatenCards.All(n => s.Phom.Any(f => f.Contains(n)))).ToList();
            // Most leftover points first (ranks of pairs and singles summed), ties by fewer phom
            // cards then fewer pairs, so Last() has the fewest leftover points, then the most
            // cards in phoms, then the most pairs.
            return (du.Count > 0 ? du : kq).OrderByDescending(s => s.Ca.Sum(c => c.Sum(So)) + s.Le.Sum(So))
                .ThenBy(s => s.Phom.Sum(f => f.Count)).ThenBy(s => s.Ca.Count).ToList();
        }

        private static void TimPhom(List<int> all, List<int> an, List<List<int>> phom, int k, List<List<int>> chon, List<CardSort> kq)
        {
            // Leftover cards, sorted by suit then rank, are paired greedily: each takes the first
            // remaining card of the same rank or the same suit within two ranks, otherwise stays
            // single.
            List<int> con = all.Where(n => !chon.Any(f => f.Contains(n))).OrderBy(n => n % 4).ThenBy(So).ToList();
            CardSort s = new CardSort { Phom = chon };
            while (con.Count > 0)
            {
                int a = con[0];
                con.RemoveAt(0);
                int b = con.FirstOrDefault(x => So(x) == So(a) || x % 4 == a % 4 && Math.Abs(So(x) - So(a)) <= 2);
                // FirstOrDefault yields 0 when nothing matches, which serves as no partner because
                // card numbers start at 1.
                if (b == 0)
                    s.Le.Add(a);
                else
                {
                    con.Remove(b);
                    s.Ca.Add(new List<int> { a, b });
                }
            }
            kq.Add(s);
            // Only candidates after k are tried, so each selection is produced once; a candidate
            // must be disjoint from those chosen and hold at most one eaten card.
            for (int i = k; i < phom.Count; i++)
                if (phom[i].All(n => !chon.Any(f => f.Contains(n))) && phom[i].Count(an.Contains) <= 1)
                    TimPhom(all, an, phom, i + 1, chon.Concat(new[] { phom[i] }).ToList(), kq);
        }
    }
}
