/*
 * Runs the single-seat Tài Xỉu table. The server drives every phase, and this class mirrors it in
 * the local player's cash, the two side totals, the player's own bets and the history panel. Awake
 * subscribes to extension responses, seats the local user and selects the first stake level.
 * GAME_STATE then supplies the stake amounts, the phase, the totals and the history. A bet is
 * checked locally but changes cash only when the PLAYER_DAT_CUOC reply comes back, and each
 * successful response ends with ShowCash recomputing every label.
 */
using System.Linq;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.TaiXiu
{
    /// <summary>
    /// Bàn Tài Xỉu (tag "GameManager"): mức cược, cược Tài/Xỉu, tổng mỗi cửa, lịch sử phiên, bảng xếp hạng.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Player _player;
        public GameObject[] _btnMucCuoc;
        public Text _txtTaiTotalCash, _txtXiuTotalCash, _txtTaiUserBetCash, _txtXiuUserBetCash, _txtKetQua;
        public GameObject _panelHistory;
        public TaiXiuRank _rankPanel;

        private SmartFox sfs;
        /// <summary>
        /// Empty until GAME_STATE arrives, so DatCuoc rejects every stake index before then.
        /// </summary>
        private double[] _betCashList = new double[0];
        /// <summary>
        /// An index into _betCashList, not an amount; only the index is sent with a bet.
        /// </summary>
        private int _mucCuoc;
        /// <summary>
        /// Open from GAME_START, or from GAME_STATE with gameState 1, until GAME_FINISH.
        /// </summary>
        private bool _isBetting;
        private double _taiTotalCash, _xiuTotalCash;

        public double TaiUserBetCash
        {
            get { return UserBetCash(CuocType.TAI); }
        }

        public double XiuUserBetCash
        {
            get { return UserBetCash(CuocType.XIU); }
        }

        private double UserBetCash(CuocType kieuCuoc)
        {
            // Sums the player's bets on one side; gives 0 when there are none.
            return _player.playerBetList.Where(d => d.kieuCuoc == kieuCuoc).Sum(d => d.betCash);
        }

        void Awake()
        {
            if (!ConnectionManager.IsInitialized)
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            _player.SetPlayerInfo(sfs.MySelf);
            _player.SetPlayerExtraInfo(sfs.MySelf.PlayerId);
            _player.IsLamCai = false;
            // The table starts with the first stake level selected.
            MucCuoc_OnClick(0);
            ShowCash();
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        public void MucCuoc_OnClick(int index)
        {
            // Only the chosen button shows its ImgBorder child. The index is not checked here;
            // DatCuoc checks it against _betCashList.
            for (int i = 0; i < _btnMucCuoc.Length; i++)
                _btnMucCuoc[i].transform.Find("ImgBorder").gameObject.SetActive(i == index);
            _mucCuoc = index;
        }

        public void CuocTai_OnClick()
        {
            DatCuoc(CuocType.TAI);
        }

        public void CuocXiu_OnClick()
        {
            DatCuoc(CuocType.XIU);
        }

        private void DatCuoc(CuocType kieuCuoc)
        {
            // Nothing is sent while betting is closed or while the selected level has no amount.
            if (!_isBetting || _mucCuoc >= _betCashList.Length)
                return;
            // The stake is checked against cash already reduced by this round's earlier bets.
            if (_betCashList[_mucCuoc] > _player.UserCash)
            {
                ModalPanel.Instance().Show("Bạn không đủ tiền để đặt cược");
                return;
            }
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("kieuCuoc", (int)kieuCuoc);
            pars.PutInt("mucCuoc", _mucCuoc);
            sfs.Send(new ExtensionRequest("PLAYER_DAT_CUOC", pars, sfs.LastJoinedRoom));
        }

        private void ResponseReceived(BaseEvent evt)
        {
            // Any reply, failed or not, hides the waiting indicator.
            Waiting.Stop();
            string cmd = (string)evt.Params["cmd"];
            ISFSObject pars = (ISFSObject)evt.Params["params"];
            // A failed reply shows its message if one is present and returns before ShowCash.
            if (!pars.GetBool("status"))
            {
                if (pars.ContainsKey("message"))
                    ModalPanel.Instance().Show(pars.GetUtfString("message"));
                return;
            }
            switch (cmd)
            {
                case "GAME_STATE":
                    LoadCurrentGame(pars);
                    break;
                case "GAME_START":
                    _isBetting = true;
                    // A new round starts with empty totals and no bets of the player's own.
                    _taiTotalCash = _xiuTotalCash = 0;
                    _player.playerBetList.Clear();
                    _txtKetQua.text = "Mời đặt cược";
                    break;
                case "GAME_FINISH":
                    GameFinish(pars);
                    break;
                case "PLAYER_DAT_CUOC":
                    PlayerDatCuoc(pars);
                    break;
                case "GET_TOP_WINNER":
                    _rankPanel.Show(pars.GetSFSArray("userAffect"));
                    break;
                case "PLAYER_LEAVE":
                    // Only a confirmed leave drops the listeners and goes back to the casino
                    // scene.
                    if (pars.GetBool("isLeave"))
                    {
                        sfs.RemoveAllEventListeners();
                        AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
                    }
                    break;
            }
            // Labels are refreshed after every successful command, including commands this switch
            // ignores.
            ShowCash();
        }

        // Vào bàn: mức cược, phiên đang chạy, tổng mỗi cửa, lịch sử
        private void LoadCurrentGame(ISFSObject pars)
        {
            _betCashList = pars.GetDoubleArray("betCashList");
            _isBetting = pars.GetInt("gameState") == 1; // 1: đang đặt cược
            _taiTotalCash = pars.GetDouble("taiTotalCash");
            _xiuTotalCash = pars.GetDouble("xiuTotalCash");
            // History is rebuilt from scratch; historyList may be absent.
            foreach (Transform t in _panelHistory.transform)
                Destroy(t.gameObject);
            ISFSArray historyList = pars.GetSFSArray("historyList");
            for (int i = 0; historyList != null && i < historyList.Count; i++)
                AddHistory(historyList.GetSFSObject(i));
        }

        // Mở bát: xúc xắc, tiền mới, thêm vào lịch sử
        private void GameFinish(ISFSObject pars)
        {
            _isBetting = false;
            string ketQua = pars.GetUtfString("result");
            // Each character of result is a die. For example, "356" gives 3 + 5 + 6 = 14, shown as
            // "3-5-6 - 14 điểm - TÀI"; a sum of 10 or less is shown as XỈU.
            int score = ketQua.Sum(c => (int)char.GetNumericValue(c));
            _txtKetQua.text = string.Format("{0} - {1} điểm - {2}", string.Join("-", ketQua.ToCharArray()), score, score <= 10 ? "XỈU" : "TÀI");
            // userCash is optional; without it, the cash already reduced by the local bets stays.
            if (pars.ContainsKey("userCash"))
                _player.UserCash = pars.GetDouble("userCash");
            _player.playerBetList.Clear();
            AddHistory(pars);
        }

        private void AddHistory(ISFSObject item)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiu/btnHistory"));
            go.transform.SetParent(_panelHistory.transform);
            go.transform.localScale = Vector3.one;
            go.GetComponent<TaiXiuHistory>().Init(item.GetInt("phienID"), item.GetUtfString("thoiGian"), item.GetUtfString("result"));
            // Keeps at most 25 entries by removing the oldest, which is the first child, so adding
            // a 26th entry removes the first.
            if (_panelHistory.transform.childCount > 25)
                Destroy(_panelHistory.transform.GetChild(0).gameObject);
        }

        // Cược của mình (không có userName) đổi tiền và cửa; server có thể gửi tổng mỗi cửa
        private void PlayerDatCuoc(ISFSObject pars)
        {
            // Cash and the player's own bets change only for the local player's bet. Another
            // user's bet changes the side totals only when the server sends them.
            if (!pars.ContainsKey("userName") || pars.GetUtfString("userName") == sfs.MySelf.Name)
            {
                CuocType kieuCuoc = (CuocType)pars.GetInt("kieuCuoc");
                int mucCuoc = pars.GetInt("mucCuoc");
                // A negative mucCuoc withdraws everything on that side. For example, bets of 1000
                // and 5000 on TAI give cash = -6000, so UserCash rises by 6000 and the TAI total
                // falls by 6000.
                double cash = mucCuoc < 0 ? -UserBetCash(kieuCuoc) : _betCashList[mucCuoc];
                if (mucCuoc < 0)
                    _player.playerBetList.RemoveAll(d => d.kieuCuoc == kieuCuoc);
                else
                    _player.playerBetList.Add(new DatCuoc { kieuCuoc = kieuCuoc, betCash = cash });
                _player.UserCash -= cash;
                if (kieuCuoc == CuocType.TAI)
                    _taiTotalCash += cash;
                else
                    _xiuTotalCash += cash;
            }
            // Totals sent by the server replace the locally adjusted ones.
            if (pars.ContainsKey("taiTotalCash"))
            {
                _taiTotalCash = pars.GetDouble("taiTotalCash");
                _xiuTotalCash = pars.GetDouble("xiuTotalCash");
            }
        }

        private void ShowCash()
        {
            _player.txtCash.text = Commons.GetFriendlyNumber(_player.UserCash);
            _txtTaiTotalCash.text = Commons.GetFriendlyNumber(_taiTotalCash);
            _txtXiuTotalCash.text = Commons.GetFriendlyNumber(_xiuTotalCash);
            _txtTaiUserBetCash.text = Commons.GetFriendlyNumber(TaiUserBetCash);
            _txtXiuUserBetCash.text = Commons.GetFriendlyNumber(XiuUserBetCash);
        }

        public void PlayerLeaveRoom()
        {
            ISFSObject pars = SFSObject.NewInstance();
            // Always asks to leave; the scene changes only on the PLAYER_LEAVE reply.
            pars.PutBool("isLeave", true);
            sfs.Send(new ExtensionRequest("PLAYER_LEAVE", pars, sfs.LastJoinedRoom));
        }
    }
}
