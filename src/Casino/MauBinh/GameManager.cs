/*
 * Runs one Mậu Binh table against a SmartFox room. Awake checks the connection, registers event
 * handlers and builds 52 card objects, and FixedUpdate pumps queued events into ResponseReceived,
 * which drives the round from GAME_START through confirm and unconfirm to GAME_RESULT. While the
 * player arranges, the local hand lives in _cardInHand, where positions 0-4, 5-9 and 10-12 are chi
 * 1, 2 and 3. Dragging, DoiChi and XepBai reorder that list, and MoveUserCardToPos and HienTen3Chi
 * run after each change to redraw the cards and names. TaoChi, BaChi, IsBinhLung and XepToiUu are
 * static and work on card numbers alone.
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

namespace Casino.MauBinh
{
    /// <summary>
    /// Bàn Mậu Binh (tag "GameManager"): ghế, chia bài, xếp 3 chi (chi 1: 5 lá dưới, chi 2: 5 lá giữa, chi 3: 3 lá trên), sổ bài, kết quả.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Indexed by (int)PairType, so its nine names line up with the nine PairType values from
        /// MAU_THAU to THUNG_PHA_SANH.
        /// </summary>
        public static string[] TEN_CHI = { "Mậu thầu", "Đôi", "Thú", "Sám cô", "Sảnh", "Thùng", "Cù lũ", "Tứ quý", "Thùng phá sảnh" };
        private const float TIME_AUTO_READY = 10f, TIME_AUTO_QUIT = 60f;

        public Player[] _players;
        public GameObject[] _cards;
        /// <summary>
        /// Card numbers in arranging order; a number n is drawn by _cards[n - deltaValue].
        /// </summary>
        public List<int> _cardInHand = new List<int>();
        /// <summary>
        /// Offset between card number and array slot: with 5, slot 0 is card 5 and slot 51 is card
        /// 56, which TaoChi reads as rank 14 (A).
        /// </summary>
        public int deltaValue = 5;
        public GameObject _btnReady, _btnXepLai, _btnSoBai, _btnDoiChi, _btnXepBai, _binhLung;
        public Text[] _txtTenChi;
        public Text _txtGameCash;
        public double GameCash;

        private SmartFox sfs;
        private ModalPanel PanelModal;
        private bool _isPlaying, _regLeave;
        private Coroutine _autoReady, _autoQuit;
        private Card _cardKeo;
        private Vector3 _cardScale = Vector3.one;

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
                _cards[i] = (GameObject)Instantiate(Resources.Load("Prefaps/MauBinh/Card"), transform);
                _cards[i].name = "card_" + (i + deltaValue);
            }
            ClearBoard();
            foreach (GameObject b in new[] { _btnXepLai, _btnSoBai, _btnDoiChi, _btnXepBai })
                b.SetActive(false);
            XepCho();
            _btnReady.SetActive(true);
            // Unless GameStart or CancelAutoQuit stops it first, this sends the player through
            // PlayerLeaveRoom after 60 seconds.
            _autoQuit = StartCoroutine(AutoQuit());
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
                // The screen point is turned into world space with z set to 0 so that
                // Bounds.Contains can test it against the flat card renderers.
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos.z = 0;
                // Of all active hand cards whose bounds hold the point, the one with the highest
                // orderInLayer wins, which is the card drawn on top where cards overlap.
                _cardKeo = _cardInHand.Select(n => _cards[n - deltaValue].GetComponent<Card>())
                    .Where(c => c.gameObject.activeInHierarchy && c.GetComponent<Renderer>().bounds.Contains(pos))
                    .OrderByDescending(c => c.orderInLayer).FirstOrDefault();
                // The branches are exclusive, so the press frame sends only MouseDown, frames with
                // the button held send MouseDrag, and the release frame sends MouseUp and drops
                // the card.
                if (_cardKeo != null)
                    _cardKeo.SendMessage("MouseDown");
            }
            else if (_cardKeo != null && Input.GetMouseButton(0))
                _cardKeo.SendMessage("MouseDrag");
            else if (_cardKeo != null && Input.GetMouseButtonUp(0))
            {
                _cardKeo.SendMessage("MouseUp");
                _cardKeo = null;
            }
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            // A message without userName is treated as being about the local player; p stays null
            // for users who are not seated at this table.
            string userName = pars.ContainsKey("userName") ? pars.GetUtfString("userName") : sfs.MySelf.Name;
            Player p = _players.FirstOrDefault(x => x.UserName == userName);
            bool isMe = userName == sfs.MySelf.Name;
            // A false status means the request was refused. The message is shown and the local
            // state for that command is restored: the ready button returns, a refused confirm
            // sends the local player back to arranging, and a refused unconfirm restores the
            // submitted view.
            if (!pars.GetBool("status"))
            {
                if (!string.IsNullOrEmpty(pars.GetUtfString("message")))
                    ShowModal(pars.GetUtfString("message"));
                if (cmd == "PLAYER_READY")
                    _btnReady.SetActive(true);
                else if (cmd == "PLAYER_CONFIRM")
                    XepLaiBai(isMe ? _players[0] : null, true);
                else if (cmd == "PLAYER_UNCONFIRM" && isMe)
                {
                    // A refused unconfirm leaves the hand submitted, so the cards are hidden again
                    // and the Xếp lại button comes back.
                    XepBaiConfirm();
                    _btnXepLai.SetActive(true);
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
                case "PLAYER_CONFIRM":
                    // For the local player only the Xếp lại button is shown; other seats are
                    // marked confirmed and show Xếp xong and a card back.
                    if (isMe)
                        _btnXepLai.SetActive(true);
                    else if (p != null)
                    {
                        p.IsConfirm = true;
                        p.SetStatus("Xếp xong");
                        p.ShowCardBack();
                    }
                    break;
                case "PLAYER_UNCONFIRM":
                    // XepLaiBai returns at once for a null p and only changes the status text for
                    // seats other than 0.
                    XepLaiBai(p, true);
                    break;
                case "GAME_RESULT":
                    GameResult(pars.GetSFSArray("listResult"));
                    break;
                case "PLAYER_LEAVE":
                    // If the answer arrives outside a round, the player leaves now; during a round
                    // GameResult checks _regLeave and leaves once the results are shown.
                    _regLeave = pars.GetBool("isLeave");
                    if (_regLeave && !_isPlaying)
                        ForceLeaveRoom();
                    break;
            }
        }

        private void OnUserEnterExit(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];
            // Seats are rebuilt only between rounds; during a round an exiting seated user just
            // has that seat emptied, so every other seat keeps its index.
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
            // PlayerIndex is set to the array slot before seating; XepLaiBai treats index 0 as the
            // local seat and ShowCashAffect looks seats up by it.
            for (int i = 0; i < _players.Length; i++)
                _players[i].PlayerIndex = i;
            User[] seats = BasePlayer.XepCho(_players, sfs.LastJoinedRoom, sfs.MySelf, out User chuPhong);
            // seats is aligned with _players; only occupied slots get isOwner set, which marks the
            // seat holding the room owner.
            for (int i = 0; i < _players.Length; i++)
                if (seats[i] != null)
                    _players[i].isOwner = seats[i] == chuPhong;
        }

        private void GameStart(List<int> cards)
        {
            // Clearing and cancelling the timers come first, so leftovers from the last round and
            // a pending auto-ready or auto-quit cannot act in the new one.
            ClearBoard();
            CancelAutoReady();
            CancelAutoQuit();
            _isPlaying = true;
            _btnReady.SetActive(false);
            _cardInHand = cards;
            foreach (int n in _cardInHand)
            {
                Card c = _cards[n - deltaValue].GetComponent<Card>();
                c.transform.position = Vector3.zero;
                c.cardNumber = n;
                c.inUser = true;
            }
            foreach (Player p in _players.Skip(1).Where(x => x.IsReady))
                p.SetStatus("Đang xếp");
            _players[0].IsConfirm = false;
            _players[0].HidePlayer(false);
            MoveUserCardToPos();
            HienTen3Chi();
            _btnSoBai.SetActive(true);
            _btnDoiChi.SetActive(true);
            _btnXepBai.SetActive(true);
        }

        // Bỏ sổ bài (server trả lời PLAYER_UNCONFIRM, hoặc sổ bài bị từ chối): người đó xếp lại
        private void XepLaiBai(Player p, bool isShowCards)
        {
            // Nothing happens for a null p, which the refused-confirm branch passes when the
            // refusal concerns another user.
            if (p == null)
                return;
            p.IsConfirm = false;
            p.cardBack.SetActive(false);
            // Other seats only change their status; the rest restores the local arranging view and
            // its four buttons.
            if (p.PlayerIndex != 0)
            {
                p.SetStatus("Đang xếp");
                return;
            }
            p.HidePlayer(false);
            _btnXepLai.SetActive(false);
            _btnSoBai.SetActive(true);
            _btnDoiChi.SetActive(true);
            _btnXepBai.SetActive(true);
            // isShowCards re-lays out the hand, and that also reactivates the card objects that
            // XepBaiConfirm deactivated.
            if (isShowCards)
                MoveUserCardToPos();
            HienTen3Chi();
        }

        private void GameResult(ISFSArray list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ISFSObject o = list.GetSFSObject(i);
                Player p = _players.FirstOrDefault(x => x.UserName == o.GetUtfString("userName"));
                if (p == null)
                    continue;
                p.SetStatus(string.Empty);
                p.cardBack.SetActive(false);
                int[] cards = o.GetIntArray("cardInHand");
                // Reveals as many cards as both the sent array and the seat's cardsArray allow; a
                // missing array reveals nothing.
                for (int j = 0; cards != null && j < cards.Length && j < p.cardsArray.Length; j++)
                    p.cardsArray[j].cardNumber = cards[j];
                ShowCashAffect(p.PlayerIndex, o.GetUtfString("message") ?? string.Empty, o.GetDouble("cashAffect"));
            }
            _isPlaying = false;
            _players[0].HidePlayer(true);
            foreach (GameObject c in _cards)
                c.SetActive(false);
            foreach (Text t in _txtTenChi)
                t.gameObject.SetActive(false);
            _binhLung.SetActive(false);
            _btnXepLai.SetActive(false);
            _btnSoBai.SetActive(false);
            _btnDoiChi.SetActive(false);
            _btnXepBai.SetActive(false);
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

        private void ShowCashAffect(int playerIndex, string message, double cash)
        {
            if (cash == 0)
                return;
            Player p = _players[playerIndex];
            p.UserCash += cash;
            p.txtCash.text = Commons.GetFriendlyNumber(p.UserCash);
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"), p.transform);
            // For example, 15000 with an empty message shows "+15,000" and -15000 shows "-15,000";
            // the separator follows the current culture, and Trim drops the trailing space.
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
            // of the round and Để nghĩ lại sends isLeave false to withdraw it. In any other case
            // leaving is requested at once.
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

        public void ClearBoard()
        {
            foreach (GameObject c in _cards)
            {
                c.GetComponent<Card>().inUser = false;
                c.SetActive(false);
            }
            _cardInHand.Clear();
            foreach (Text t in _txtTenChi)
                t.gameObject.SetActive(false);
            _binhLung.SetActive(false);
            foreach (Player p in _players)
            {
                p.cardBack.SetActive(false);
                p.SetStatus(string.Empty);
                foreach (Card c in p.cardsArray)
                    c.gameObject.SetActive(false);
            }
        }

        // Hết ván: tự sẵn sàng sau ít giây
        IEnumerator AutoReady()
        {
            yield return new WaitForSeconds(TIME_AUTO_READY);
            _autoReady = null;
            FindObjectOfType<ButtonManager>().Ready_OnClick();
        }

        // Vào bàn mà không sẵn sàng thì tự rời bàn
        IEnumerator AutoQuit()
        {
            yield return new WaitForSeconds(TIME_AUTO_QUIT);
            _autoQuit = null;
            PlayerLeaveRoom();
        }

        public void CancelAutoReady()
        {
            if (_autoReady != null)
                StopCoroutine(_autoReady);
            _autoReady = null;
        }

        public void CancelAutoQuit()
        {
            if (_autoQuit != null)
                StopCoroutine(_autoQuit);
            _autoQuit = null;
        }

        // Sổ bài: úp bài, hiện lại ghế mình
        public void XepBaiConfirm()
        {
            _players[0].IsConfirm = true;
            foreach (int n in _cardInHand)
                _cards[n - deltaValue].SetActive(false);
            foreach (Text t in _txtTenChi)
                t.gameObject.SetActive(false);
            _binhLung.SetActive(false);
            _players[0].HidePlayer(true);
            _players[0].ShowCardBack();
        }

        // Bài trên tay: chi 1 hàng dưới, chi 2 hàng giữa, chi 3 hàng trên
        public void MoveUserCardToPos()
        {
            for (int i = 0; i < _cardInHand.Count; i++)
            {
                // Index i maps to a row and a column: i = 7 gives row 1, column 2, so x = 0 and y
                // = -0.5; i = 10..12 use columns 1..3, which centres the three top cards at x =
                // -1.1, 0 and 1.1.
                int hang = i < 5 ? 0 : i < 10 ? 1 : 2;
                int cot = i < 5 ? i : i < 10 ? i - 5 : i - 9;
                Card c = _cards[_cardInHand[i] - deltaValue].GetComponent<Card>();
                c.gameObject.SetActive(true);
                c.orderInLayer = i;
                c.MoveCard(new Vector3((cot - 2) * 1.1f, hang * 1.5f - 2f, 0), _cardScale, false);
            }
        }

        // Đổi chi 1 và chi 2
        public void DoiChi()
        {
            // Old chi 1 is cut out and reinserted after old chi 2: for [A..E, F..J, K..M] the
            // result is [F..J, A..E, K..M], and chi 3 stays in place.
            List<int> chi1 = _cardInHand.GetRange(0, 5);
            _cardInHand.RemoveRange(0, 5);
            _cardInHand.InsertRange(5, chi1);
            MoveUserCardToPos();
            HienTen3Chi();
        }

        public void XepBai()
        {
            _cardInHand = XepToiUu(_cardInHand);
            MoveUserCardToPos();
            HienTen3Chi();
        }

        // Tên 3 chi; binh lủng khi chi trên mạnh hơn chi dưới
        public void HienTen3Chi()
        {
            List<Chi> chi = BaChi(_cardInHand);
            for (int i = 0; i < 3; i++)
            {
                _txtTenChi[i].gameObject.SetActive(true);
                _txtTenChi[i].text = TEN_CHI[(int)chi[i].pairType];
            }
            _binhLung.SetActive(IsBinhLung(chi));
        }

        public static List<Chi> BaChi(List<int> cards)
        {
            return new List<Chi> { TaoChi(cards.GetRange(0, 5)), TaoChi(cards.GetRange(5, 5)), TaoChi(cards.GetRange(10, 3)) };
        }

        public static bool IsBinhLung(List<Chi> chi)
        {
            // A valid order needs chi 1 ≥ chi 2 ≥ chi 3 under Chi's comparison; any strict step up
            // marks the hand as lủng.
            return chi[0] < chi[1] || chi[1] < chi[2];
        }

        // Loại chi của 3 hoặc 5 lá: số = ceil(lá/4) (2..14, A = 14), chất = lá % 4
        public static Chi TaoChi(List<int> cards)
        {
            // Ranks are sorted high to low and group sizes large to small; for example 9,9,9,4,4
            // gives dem [3,2], a cù lũ, [2,2,1] is thú and [2,1,1,1] is đôi.
            List<int> so = cards.Select(n => (int)Math.Ceiling(n / 4f)).OrderByDescending(x => x).ToList();
            List<int> dem = so.GroupBy(x => x).Select(g => g.Count()).OrderByDescending(x => x).ToList();
            PairType loai = PairType.MAU_THAU;
            bool thung = cards.Count == 5 && cards.Select(n => n % 4).Distinct().Count() == 1;
            // A straight needs five distinct ranks spanning 4, such as 10-J-Q-K-A (14 - 10 = 4).
            // A-5-4-3-2 is matched separately because A ranks 14.
            bool sanh = cards.Count == 5 && dem.Count == 5 && (so[0] - so[4] == 4 || so.SequenceEqual(new[] { 14, 5, 4, 3, 2 }));
            // Tests run from strongest to weakest, so each chi gets its highest type. A flush and
            // a straight need five cards, so a three-card chi can only be mậu thầu, đôi or sám cô.
            if (thung && sanh) loai = PairType.THUNG_PHA_SANH;
            else if (dem[0] == 4) loai = PairType.TU_QUY;
            else if (dem[0] == 3 && dem.Count == 2) loai = PairType.CU_LU;
            else if (thung) loai = PairType.THUNG;
            else if (sanh) loai = PairType.SANH;
            else if (dem[0] == 3) loai = PairType.SAM_CO;
            else if (dem[0] == 2 && dem[1] == 2) loai = PairType.THU;
            else if (dem[0] == 2) loai = PairType.DOI;
            return new Chi(loai, cards);
        }

        // Tự xếp: thử mọi cách chia 5-5-3, lấy cách không lủng có chi 1 mạnh nhất, rồi chi 2, rồi chi 3
        public static List<int> XepToiUu(List<int> cards)
        {
            // Each of the 1287 masks with five of 13 bits set picks five card slots; the chi for
            // each mask is computed once and cached by mask.
            List<int> nam = Enumerable.Range(0, 1 << 13).Where(m => System.Numerics.BitOperations.PopCount((uint)m) == 5).ToList();
            // lay maps a mask to the cards at its set bits, so cards must hold at least 13
            // entries.
            Func<int, List<int>> lay = m => Enumerable.Range(0, 13).Where(i => (m >> i & 1) == 1).Select(i => cards[i]).ToList();
            Dictionary<int, Chi> chi = nam.ToDictionary(m => m, m => TaoChi(lay(m)));
            Chi[] best = null;
            List<int> result = cards;
            foreach (int m1 in nam)
                foreach (int m2 in nam)
                {
                    // A pair of masks is skipped before chi 3 is built if the masks overlap, if
                    // chi 1 would be weaker than chi 2, or if chi 1 cannot reach the best chi 1
                    // found so far.
                    if ((m1 & m2) != 0 || chi[m1] < chi[m2] || best != null && chi[m1] < best[0])
                        continue;
                    // 8191 has all 13 bits set, so chi 3 gets the three slots that neither mask
                    // uses.
                    Chi c3 = TaoChi(lay(8191 & ~m1 & ~m2));
                    if (chi[m2] < c3)
                        continue;
                    Chi[] x = { chi[m1], chi[m2], c3 };
                    int k = 0;
                    // This is a lexicographic comparison: k stops at the first chi that differs
                    // from best, and x replaces best only if that chi is stronger. A full tie (k =
                    // 3) keeps the earlier split.
                    while (best != null && k < 3 && x[k].CompareTo(best[k]) == 0)
                        k++;
                    if (best == null || k < 3 && x[k] > best[k])
                    {
                        best = x;
                        result = x.SelectMany(c => c.cardList).ToList();
                    }
                }
            return result;
        }
    }
}
