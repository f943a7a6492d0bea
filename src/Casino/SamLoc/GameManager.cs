/*
 * Runs one Sâm Lốc table against a SmartFox room. FixedUpdate pumps queued events into
 * ResponseReceived, which moves the round from GAME_START through báo sâm and turns of throws and
 * passes to GAME_RESULT. Only the local hand is tracked card by card, in _players[0].CardInHand
 * sorted ascending. _cardsOnTable holds the last set thrown and is cleared when a new turn round
 * starts. The static rules CanThrow, LoaiBo and GoiY judge sets by rank only against that table
 * set, and GuideCardSelect uses GoiY to extend a single selected card into a set that beats it.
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

namespace Casino.SamLoc
{
    /// <summary>
    /// Bàn Sâm Lốc (tag "GameManager"): ghế, chia bài, báo sâm, chọn và đánh bài theo luật, bỏ lượt, kết quả.
    /// Lá bài 9..60: số = ceil(lá/4) từ 3 đến 15 (14 là A, 15 là 2); Sâm không xét chất.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private const float TIME_AUTO_READY = 10f;

        public Player[] _players;
        public GameObject[] _cards;
        public List<int> _cardsOnTable = new List<int>(); // bài đang nằm trên bàn (lượt trước)
        public GameObject _btnReady, _btnSam, _btnKhongSam, _btnDanhBai, _btnBoLuot, _btnBoChon;
        public Text _txtGameCash;
        public double GameCash;

        private SmartFox sfs;
        private ModalPanel PanelModal;
        private bool _isPlaying, _regLeave;
        private Coroutine _autoReady;
        private Card _cardChon;
        private Vector3 _cardScale = new Vector3(0.8f, 0.8f, 1);

        void Awake()
        {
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
            GameCash = room.ContainsVariable("cash") ? room.GetVariable("cash").GetDoubleValue() : 0;
            _txtGameCash.text = string.Format("Cược: ${0:N0}", GameCash);
            _cards = new GameObject[52];
            for (int i = 0; i < 52; i++)
            {
                _cards[i] = (GameObject)Instantiate(Resources.Load("Prefaps/SamLoc/Card"), transform);
                // Slot i holds card i + 9, so cards 9..60 fill the 52 slots and GetCard(n) reads
                // _cards[n - 9].
                _cards[i].name = "card_" + (i + 9);
                _cards[i].SetActive(false);
            }
            foreach (GameObject b in new[] { _btnSam, _btnKhongSam, _btnDanhBai, _btnBoLuot, _btnBoChon })
                b.SetActive(false);
            XepCho();
            _btnReady.SetActive(true);
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        // Chuột nhấn trên lá bài nào của mình thì lá đó nhận MouseDown, MouseDrag, MouseUp
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos.z = 0;
                // Picks the topmost active card of the local hand under the pointer. The branches
                // are exclusive, so the press frame sends only MouseDown, held frames send
                // MouseDrag and the release frame sends MouseUp.
                _cardChon = _players[0].CardInHand.Select(GetCard)
                    .Where(c => c.gameObject.activeInHierarchy && c.GetComponent<Renderer>().bounds.Contains(pos))
                    .OrderByDescending(c => c.orderInLayer).FirstOrDefault();
                if (_cardChon != null)
                    _cardChon.SendMessage("MouseDown");
            }
            else if (_cardChon != null && Input.GetMouseButton(0))
                _cardChon.SendMessage("MouseDrag");
            else if (_cardChon != null && Input.GetMouseButtonUp(0))
            {
                _cardChon.SendMessage("MouseUp");
                _cardChon = null;
            }
        }

        private Card GetCard(int n)
        {
            // Card 9 maps to slot 0 and card 60 to slot 51; any other number falls outside the
            // array.
            return _cards[n - 9].GetComponent<Card>();
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // A message without userName counts as the local player's, and p is null for users who
            // are not seated here.
            string userName = pars.ContainsKey("userName") ? pars.GetUtfString("userName") : sfs.MySelf.Name;
            Player p = _players.FirstOrDefault(x => x.UserName == userName);
            bool isMe = userName == sfs.MySelf.Name;
            if (!pars.GetBool("status"))
            {
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    ShowModal(pars.GetUtfString("message"));
                if (cmd == "PLAYER_READY")
                    _btnReady.SetActive(true);
                else if (cmd == "PLAYER_DANH_BAI" || cmd == "PLAYER_BO_LUOT")
                {
                    // A refused throw or pass gives the turn controls back; passing is offered
                    // only while _cardsOnTable has cards.
                    _btnDanhBai.SetActive(true);
                    _btnBoLuot.SetActive(_cardsOnTable.Count > 0);
                }
                return;
            }
            switch (cmd)
            {
                case "PLAYER_READY":
                    if (p != null)
                        p.IsReady = pars.GetBool("isReady");
                    if (isMe && !pars.GetBool("isReady"))
                        _btnReady.SetActive(true);
                    break;
                case "GAME_START":
                    GameStart(pars.GetIntArray("cardInHand").ToList());
                    break;
                case "PLAYER_BAO_SAM":
                    if (p != null)
                        StartCoroutine(Commons.ShowChat("Báo sâm", p.gameObject, 3));
                    break;
                case "NEXT_PLAYER":
                    // Every NEXT_PLAYER closes the báo sâm choice. newTurn clears the table, and
                    // CanThrow accepts any valid set on an empty table.
                    _btnSam.SetActive(false);
                    _btnKhongSam.SetActive(false);
                    if (pars.GetBool("newTurn"))
                        DonBan();
                    // Throw and pass controls appear only for the player whose turn it is, and
                    // pass also needs cards on the table; the phone vibrates on the local turn.
                    _btnDanhBai.SetActive(isMe);
                    _btnBoLuot.SetActive(isMe && _cardsOnTable.Count > 0);
                    if (isMe)
                        Commons.Vibrate();
                    break;
                case "PLAYER_DANH_BAI":
                    DanhBai(p, pars.GetIntArray("cardThrow").ToList());
                    break;
                case "PLAYER_BO_LUOT":
                    if (p != null)
                        StartCoroutine(Commons.ShowChat("Bỏ lượt", p.gameObject, 2));
                    break;
                case "GAME_RESULT":
                    GameResult(pars.GetSFSArray("listResult"));
                    break;
                case "PLAYER_LEAVE":
                    _regLeave = pars.GetBool("isLeave");
                    if (_regLeave && !_isPlaying)
                        ForceLeaveRoom();
                    break;
            }
        }

        private void OnUserEnterExit(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            // Seats are rebuilt only between rounds; during a round an exiting seated user is just
            // removed with Leave.
            if (!_isPlaying)
                XepCho();
            else if (evt.Type == SFSEvent.USER_EXIT_ROOM && _players.Any(x => x.UserName == user.Name))
                _players.First(x => x.UserName == user.Name).Leave();
        }

        private void OnPublicMessage(BaseEvent evt)
        {
            Player p = _players.FirstOrDefault(x => x.UserName == ((User)evt.Params["sender"]).Name);
            if (p != null && p.gameObject.activeInHierarchy)
                StartCoroutine(Commons.ShowChat((string)evt.Params["message"], p.gameObject, 2));
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            // Handlers are removed before the scene changes so that no SmartFox event reaches this
            // object after it is destroyed.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        // Ghế theo thứ tự vào phòng (PlayerId), mình ở ghế 0; giữ trạng thái sẵn sàng
        private void XepCho()
        {
            BasePlayer.XepCho(_players, sfs.LastJoinedRoom, sfs.MySelf, out _);
        }

        private void GameStart(List<int> cards)
        {
            // The pending auto-ready, the last table set and every card object are cleared before
            // the new hand is laid out.
            CancelAutoReady();
            DonBan();
            foreach (GameObject c in _cards)
                c.SetActive(false);
            _isPlaying = true;
            _btnReady.SetActive(false);
            // Opponents get empty lists, because GAME_START brings only the local hand.
            foreach (Player p in _players)
                p.CardInHand = new List<int>();
            // Sorting by number also groups ranks, because rank is ceil(n / 4): cards 9 to 12 are
            // all rank 3 and sit together at the left.
            _players[0].CardInHand = cards.OrderBy(n => n).ToList();
            foreach (int n in _players[0].CardInHand)
            {
                Card c = GetCard(n);
                c.gameObject.SetActive(true);
                c.transform.position = Vector3.zero;
                c.cardNumber = n;
                c.inUser = true;
                c.wasSelected = false;
                c.cardState = CardState.TREN_TAY;
            }
            MoveUserCardToPos(0);
            _btnSam.SetActive(true);
            _btnKhongSam.SetActive(true);
        }

        // Bài vừa đánh nằm giữa bàn, thay bài lượt trước
        private void DanhBai(Player p, List<int> cards)
        {
            // The previous set is hidden first; the new set then becomes the table set used by
            // later CanThrow and GoiY checks.
            DonBan();
            _cardsOnTable = cards;
            for (int i = 0; i < cards.Count; i++)
            {
                Card c = GetCard(cards[i]);
                // A card not yet shown, such as an opponent's, starts at the thrower's seat; a
                // card already in the local hand moves on from where it is.
                if (!c.gameObject.activeSelf && p != null)
                    c.transform.position = p.transform.position;
                c.gameObject.SetActive(true);
                c.cardNumber = cards[i];
                c.inUser = false;
                c.wasSelected = false;
                c.cardState = CardState.TREN_BAN;
                c.orderInLayer = i;
                // Cards are centred on x = 0 at 0.6 spacing, so three cards land at -0.6, 0 and
                // 0.6 with y = 0.5.
                c.MoveCard(new Vector3((i - (cards.Count - 1) / 2f) * 0.6f, 0.5f, 0), _cardScale, false);
            }
            if (p == null)
                return;
            // Thrown cards leave the thrower's list. Opponents' lists are empty, so only the local
            // hand shrinks, and it is then re-laid out.
            p.CardInHand.RemoveAll(cards.Contains);
            if (p == _players[0])
            {
                MoveUserCardToPos(0);
                _btnBoChon.SetActive(false);
            }
        }

        // Hết vòng: dọn bài trên bàn
        private void DonBan()
        {
            foreach (int n in _cardsOnTable)
                GetCard(n).gameObject.SetActive(false);
            // A fresh list is assigned rather than clearing the old one, so the list that DanhBai
            // stored keeps its contents.
            _cardsOnTable = new List<int>();
        }

        private void GameResult(ISFSArray list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ISFSObject o = list.GetSFSObject(i);
                Player p = _players.FirstOrDefault(x => x.UserName == o.GetUtfString("userName"));
                if (p != null)
                    ShowCashAffect(p, o.GetUtfString("message") ?? string.Empty, o.GetDouble("cashAffect"));
            }
            _isPlaying = false;
            _btnSam.SetActive(false);
            _btnKhongSam.SetActive(false);
            _btnDanhBai.SetActive(false);
            _btnBoLuot.SetActive(false);
            _btnBoChon.SetActive(false);
            foreach (Player p in _players)
                p.IsReady = false;
            // A leave registered during the round takes effect here, in place of reseating and
            // auto-ready.
            if (_regLeave)
            {
                ForceLeaveRoom();
                return;
            }
            XepCho();
            _btnReady.SetActive(true);
            _autoReady = StartCoroutine(AutoReady());
        }

        private void ShowCashAffect(Player p, string message, double cash)
        {
            if (cash == 0)
                return;
            p.UserCash += cash;
            p.txtCash.text = Commons.GetFriendlyNumber(p.UserCash);
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"), p.transform);
            // For example, 15000 with an empty message shows "+15,000" and -15000 shows "-15,000";
            // separators follow the current culture.
            go.GetComponentInChildren<Text>().text = string.Format("{0}{1:N0} {2}", cash > 0 ? "+" : string.Empty, cash, message).Trim();
            StartCoroutine(Commons.MoveObjectToLocalPos(go, new Vector3(0, 60), Vector3.one, 2, true, true));
        }

        public void ShowModal(string msg)
        {
            PanelModal.Show(msg);
        }

        public void PlayerLeaveRoom()
        {
            // During a round, a ready player is asked first: Đúng vậy registers leaving at the end
            // and Để nghĩ lại sends isLeave false. In any other case leaving is requested at once.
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
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }

        // Hết ván: tự sẵn sàng sau ít giây
        IEnumerator AutoReady()
        {
            yield return new WaitForSeconds(TIME_AUTO_READY);
            _autoReady = null;
            // Presses ready through ButtonManager's handler unless GameStart cancelled this
            // coroutine first.
            FindObjectOfType<ButtonManager>().Ready_OnClick();
        }

        public void CancelAutoReady()
        {
            if (_autoReady != null)
                StopCoroutine(_autoReady);
            _autoReady = null;
        }

        // Bài trên tay mình thành một hàng, lá được chọn nhô lên; delay: chờ rồi mới xếp
        public void MoveUserCardToPos(float delay)
        {
            // With 10 cards, x runs from -2.7 to 2.7 in 0.6 steps; selected cards sit at y = -2.6,
            // 0.4 above the others at -3. orderInLayer follows hand order, so Update's topmost
            // pick matches what is drawn.
            List<int> hand = _players[0].CardInHand;
            for (int i = 0; i < hand.Count; i++)
            {
                Card c = GetCard(hand[i]);
                c.orderInLayer = i;
                c.MoveCardChiaBai(new Vector3((i - (hand.Count - 1) / 2f) * 0.6f, c.wasSelected ? -2.6f : -3f, 0), _cardScale, false, delay, 0.3f);
            }
        }

        // Gợi ý: vừa chọn một lá thì chọn thêm các lá cùng bộ nhỏ nhất chặt được bài trên bàn
        public void GuideCardSelect()
        {
            _btnBoChon.SetActive(true);
            // A suggestion is made only when exactly one card is selected; with none or several
            // the selection is left as it is, though Bỏ chọn is still shown.
            List<int> chon = _players[0].CardInHand.Where(n => GetCard(n).wasSelected).ToList();
            if (chon.Count != 1)
                return;
            List<int> goiY = GoiY(_players[0].CardInHand, chon[0], _cardsOnTable);
            if (goiY != null)
                foreach (int n in goiY)
                    GetCard(n).wasSelected = true;
        }

        public bool CanThrow(List<int> cards)
        {
            return CanThrow(cards, _cardsOnTable);
        }

        // Bộ bài đánh được: hợp lệ, và bàn trống hoặc cùng loại, cùng số lá mà lớn hơn; tứ quý chặt được một con 2
        public static bool CanThrow(List<int> cards, List<int> table)
        {
            int cao, caoBan;
            int loai = LoaiBo(cards, out cao);
            if (loai == 0)
                return false;
            if (table.Count == 0)
                return true;
            int loaiBan = LoaiBo(table, out caoBan);
            // Four of a kind (type 4) beats a single 2 (type 1, rank 15). Every other case needs
            // the same type, the same count and a higher top rank: 7-8-9 (top 9) beats 4-5-6 (top
            // 6), but 4-5-6-7 does not, because its count differs.
            if (loai == 4 && loaiBan == 1 && caoBan == 15)
                return true;
            return loai == loaiBan && cards.Count == table.Count && cao > caoBan;
        }

        private static int So(int n)
        {
            // Worked values: 9 → 3, 12 → 3, 13 → 4, 56 → 14 (A), and 57..60 → 15 (the 2s).
            return (int)Math.Ceiling(n / 4f);
        }

        // Loại bộ: 1 lẻ, 2 đôi, 3 sám, 4 tứ quý, 5 sảnh (từ 3 lá, không có 2 trừ sảnh bắt đầu A-2-3), 0 không hợp lệ; cao: số lớn nhất của bộ
        private static int LoaiBo(List<int> cards, out int cao)
        {
            List<int> so = cards.Select(So).OrderBy(x => x).ToList();
            cao = so.Count > 0 ? so.Last() : 0;
            if (so.Count == 0)
                return 0;
            if (so.All(x => x == so[0]))
                return so.Count <= 4 ? so.Count : 0;
            // Mixed ranks can only form a straight, which needs at least three ranks with no
            // repeats.
            if (so.Count < 3 || so.Distinct().Count() < so.Count)
                return 0;
            // A plain straight has no 2 (top ≤ 14) and consecutive ranks; for example
            // [10,11,12,13,14] spans 4 across five cards.
            if (cao <= 14 && cao - so[0] == so.Count - 1)
                return 5;
            // For a low straight, A and 2 are re-ranked as 1 and 2. A-2-3 becomes [1,2,3] with top
            // 3, the lowest straight of that length. Q-K-A-2 becomes [1,2,12,13] and is rejected.
            List<int> thap = so.Select(x => x >= 14 ? x - 13 : x).OrderBy(x => x).ToList();
            if (thap[0] == 1 && thap.Last() - 1 == so.Count - 1)
            {
                cao = thap.Last();
                return 5;
            }
            return 0;
        }

        // Bộ nhỏ nhất trên tay có lá card, cùng loại và số lá với bài trên bàn, chặt được nó
        public static List<int> GoiY(List<int> hand, int card, List<int> table)
        {
            int caoBan;
            int loai = LoaiBo(table, out caoBan);
            // A single card or an empty table gets no suggestion.
            if (table.Count <= 1)
                return null;
            List<List<int>> boSo = new List<List<int>>();
            // Pairs, triples and quads need table.Count cards of the selected card's rank, for
            // example [8,8] against a pair.
            if (loai >= 2 && loai <= 4)
                boSo.Add(Enumerable.Repeat(So(card), table.Count).ToList());
            else if (loai == 5)
            {
                // Straight candidates come lowest first: the A-2-3 run, then each run that starts
                // at 3 and ends no higher than A. For three cards this gives [14,15,3], then
                // [3,4,5] up to [12,13,14].
                boSo.Add(new[] { 14, 15 }.Concat(Enumerable.Range(3, table.Count - 2)).ToList());
                for (int dau = 3; dau + table.Count - 1 <= 14; dau++)
                    boSo.Add(Enumerable.Range(dau, table.Count).ToList());
            }
            foreach (List<int> bo in boSo)
            {
                if (!bo.Contains(So(card)))
                    continue;
                List<int> chon = new List<int> { card };
                List<int> con = bo.ToList();
                con.Remove(So(card));
                foreach (int s in con)
                {
                    // Each missing rank takes the first unused hand card of that rank, which is
                    // the lowest-numbered one because the hand is sorted. A result of 0 means no
                    // such card, since no card is numbered 0.
                    int n = hand.FirstOrDefault(x => So(x) == s && !chon.Contains(x));
                    if (n == 0)
                        break;
                    chon.Add(n);
                }
                // The first candidate that is complete and beats the table is returned, so a lower
                // straight is chosen before a higher one.
                if (chon.Count == table.Count && CanThrow(chon, table))
                    return chon;
            }
            return null;
        }
    }
}
