/*
 * Runs a draggable dice-betting window on top of a SmartFox connection. Server extension responses
 * come in through ResponseReceived, and DoCommand routes them by command name to handlers that
 * update totals, the countdown, the dice animation and the history row. A TAIXIU_GAME_STATE
 * snapshot is handled at once, and every other command waits until the first snapshot has loaded.
 * Player input builds an amount in selectedBetCash and the two side labels; SendBet or
 * ActiveBetButtonWithR check it against cash and send TAIXIU_DAT_CUOC. Show must run before any of
 * this, because it assigns sfs and registers the listeners; _gameState and _isActived gate input
 * and the running coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Casino.TaiXiuMini;
using Scripts.Network;

namespace Casino.TaiXiuMini
{
    /// <summary>
    /// Needs an AudioSource on this GameObject and one on batTaiXiu, both read in Awake. batTaiXiu
    /// must have at least five children, which the code addresses by index 0 to 4: child 0 is
    /// referred to as dia, 1 to 3 hold the dice images, and 4 is referred to as bat.
    /// </summary>
    public class TaiXiuMiniManager : MonoBehaviour
    {
        #region Inspector

        public Text txtPlayerCash;
        public Text txtGoldBagCash;
        public Text txtXiuTotalCash;
        public Text txtTaiTotalCash;
        public Text txtXiuTotalUser;
        public Text txtTaiTotalUser;
        public Text txtXiuUserBetCash;
        public Text txtTaiUserBetCash;
        public Text txtTimer;
        public Text txtStop;
        public Image imgXiu;
        public Image imgTai;
        public InputField txtChat;
        #region Number buttons
        public Text txtCashBetTai;
        public Text txtCashBetXiu;
        public Image imgTimer;
        #endregion
        public GameObject batTaiXiu;
        public GameObject panelHistoryDetail;
        public GameObject taiXiuMiniPanel;
        public GameObject panelLuatChoi;
        /// <summary>
        /// Paired by index with _betCash. LoadBetRank writes up to seven entries into both arrays,
        /// so each needs at least as many slots as the server's bet list, capped at seven.
        /// </summary>
        public Button[] _btnMucCuoc;
        public double[] _betCash;
        public Button btnHuyCuoc;
        public Button btnCuoc;
        public Button btnCuocVeTai;
        public Button btnCuocVeXiu;

        public Button btnChonNhanh;
        public Button btnShowChat;
        /// <summary>
        /// Compared with CuocType values cast to int. Switching side in ActiveBetButton resets
        /// selectedBetCash, so the amount being typed belongs to the side stored here.
        /// </summary>
        public int selectedBetType = 0;
        /// <summary>
        /// Set by Bet_OnClick to the last preset pressed and sent as mucCuoc. Amounts typed through
        /// AddTextCash leave it unchanged.
        /// </summary>
        public int selectedBetIndex = 0;
        /// <summary>
        /// The running bet amount shown in the selected side's label. Bet_OnClick adds presets to
        /// it, AddTextCash edits it digit by digit, and sending or cancelling resets it to 0.
        /// </summary>
        public double selectedBetCash = 0;
        public GameObject panelNumber;
        public GameObject panelQuickBet;
        public GameObject panelChat;
        public RectTransform RectChatContent;

        public TextRunnerLoop textRunner;
        #endregion Inspector

        #region PrivateMember

        /// <summary>
        /// Each backing value is paired with the coroutine that animates its label. A new set stops
        /// the running animation and starts another from the old value.
        /// </summary>
        private double _playerCash;
        private Coroutine _playerCashCoroutine;

        private double _xiuUserBetCash;
        private Coroutine _xiuUserBetCashCoroutine;

        private double _taiUserBetCash;
        private Coroutine _taiUserBetCashCoroutine;

        private double _xiuTotalCash;
        private Coroutine _xiuTotalCashCoroutine;

        private double _taiTotalCash;
        private Coroutine _taiTotalCashCoroutine;

        private int _xiuTotalUser;
        private Coroutine _xiuTotalUserCoroutine;

        private int _taiTotalUser;
        private Coroutine _taiTotalUserCoroutine;
        #endregion PrivateMember

        #region PrivateMethod


        /// <summary>
        /// Gates input and effects: betting input is ignored unless the state is DAT_CUOC, and the
        /// result and pulse coroutines keep running while it is KET_THUC.
        /// </summary>
        public GameState _gameState;

        private List<double> _gameBetList;

        private float _timeCountDown = 0f;
        private Coroutine cTimeCountDown;

        #endregion PrivateMethod

        #region Member
        /// <summary>
        /// SmartFox instance. For optimization we reduce access to ConnectionManager
        /// </summary>
        private SmartFox sfs;
        public float deltaCountDown = 20f;
        #region Components
        /// <summary>
        /// Read from the game-state snapshot. "gold" selects the UserCash variable, and any other
        /// value, including null before the first snapshot, selects UserCash_S.
        /// </summary>
        private string currencyCode;
        public Message msgBox;
        public BetManager betPanel;
        public TaiXiu.TaiXiuRank rankPanel;
        public MiniGameBetHistory betHistoryPanel;
        public HistoryDetailManager historyDetailManager;
        private AudioSource mainAudioSource;

        #endregion

        #endregion Member
        /// <summary>
        /// False until the first LoadCurrentGame completes, and DoCommand holds every other command
        /// until then. LoadCurrentGame runs synchronously, so a later snapshot never shows the
        /// false value to commands that are waiting.
        /// </summary>
        private bool isLoadGameDone = false;
        private Coroutine cGameStop;

        public double PlayerCash
        {
            set
            {
                // Only a changed value starts a new animation; setting the same value leaves any
                // running one alone.
                if (_playerCash != value)
                {
                    if (_playerCashCoroutine != null)
                    {
                        StopCoroutine(_playerCashCoroutine);
                    }
                    // CurrencyChange animates txtPlayerCash from the old value to the new one over
                    // one second. The backing field is updated afterwards, so the old value is the
                    // starting point.
                    _playerCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtPlayerCash, _playerCash, value, 1f));
                    _playerCash = value;
                }
            }
            get { return _playerCash; }
        }
        public double XiuUserBetCash
        {
            set
            {
                // Unlike PlayerCash, this setter restarts the animation even when the value is
                // unchanged. The other cash setters below do the same.
                if (_xiuUserBetCashCoroutine != null)
                {
                    StopCoroutine(_xiuUserBetCashCoroutine);
                }
                _xiuUserBetCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtXiuUserBetCash, _xiuUserBetCash, value, 1f));
                _xiuUserBetCash = value;
            }
            get { return _xiuUserBetCash; }
        }
        public double TaiUserBetCash
        {
            set
            {
                if (_taiUserBetCashCoroutine != null)
                {
                    StopCoroutine(_taiUserBetCashCoroutine);
                }
                _taiUserBetCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtTaiUserBetCash, _taiUserBetCash, value, 1f));
                _taiUserBetCash = value;
            }
            get { return _taiUserBetCash; }
        }
        /// <summary>
        /// Write-only: the total is displayed but never read back in this class.
        /// </summary>
        public double XiuTotalCash
        {
            set
            {
                if (_xiuTotalCashCoroutine != null)
                {
                    StopCoroutine(_xiuTotalCashCoroutine);
                }
                _xiuTotalCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtXiuTotalCash, _xiuTotalCash, value, 1f));
                _xiuTotalCash = value;
            }
        }
        public double TaiTotalCash
        {
            set
            {
                if (_taiTotalCashCoroutine != null)
                {
                    StopCoroutine(_taiTotalCashCoroutine);
                }
                _taiTotalCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtTaiTotalCash, _taiTotalCash, value, 1f));
                _taiTotalCash = value;
            }
        }
        public int XiuTotalUser
        {
            set
            {
                // The count is shown in parentheses, so 12 players becomes "(12)".
                txtXiuTotalUser.text = "(" + value + ")";
                _xiuTotalUser = value;
            }
        }
        public int TaiTotalUser
        {
            set
            {
                txtTaiTotalUser.text = "(" + value + ")";
                _taiTotalUser = value;
            }
        }
        private void Awake()
        {
            mainAudioSource = GetComponent<AudioSource>();
            List<AudioSource> audioSources = new List<AudioSource>();
            audioSources.Add(mainAudioSource);
            audioSources.Add(batTaiXiu.GetComponent<AudioSource>());
            // Assigns a new two-element list, so whatever SettingDialog held before is replaced,
            // not extended.
            SettingDialog.audioSourceList = audioSources;
        }
        /// <summary>
        /// Update to get cash from server
        /// </summary>
        /// <param name="evt"></param>
        private void OnUserVarsUpdate(BaseEvent evt)
        {
            User user = (User) evt.Params["user"];
            // USER_VARIABLES_UPDATE fires for any user in scope; only the local player's changes
            // reach the displayed cash.
            if (sfs.MySelf != user)
            {
                return;
            }
            // Uses the same variable choice as LoadCurrentGame, so this depends on the currency
            // taken from the last snapshot.
            if (currencyCode == "gold")
            {
                PlayerCash = sfs.MySelf.GetVariable("UserCash").GetDoubleValue(); ;
            }
            else
            {
                PlayerCash = sfs.MySelf.GetVariable("UserCash_S").GetDoubleValue();
            }
        }
        /// <summary>
        /// Process response from server
        /// </summary>
        /// <param name="evt"></param>
        private void ResponseReceived(BaseEvent evt)
        {
            // Every EXTENSION_RESPONSE on the connection comes here, so any response clears the
            // waiting indicator, whatever its command.
            Waiting.Stop();
            string cmd = (string)evt.Params["cmd"];
            Commons.WriteLog("ResponseReceived: TXMIN" + cmd);
            SFSObject pars = (SFSObject)evt.Params["params"];
            // Failed responses stop here. Their message is shown for 3 seconds, except for bet
            // placement failures, which are dropped without a message.
            if (!pars.GetBool("status"))
            {
                string message = pars.GetUtfString("message");
                if (cmd != "TAIXIU_DAT_CUOC")
                {
                    StartCoroutine(Commons.ShowMessage(message, new Vector3(0, 0), 3f));
                }
                return;
            }
            // Runs as a coroutine so that DoCommand can wait for the snapshot without blocking
            // event processing.
            StartCoroutine(DoCommand(cmd, pars));
        }
        private void FixedUpdate()
        {
            if (sfs != null)
            {
                // The SmartFox client queues its events, and they reach OnUserVarsUpdate and
                // ResponseReceived only when ProcessEvents runs here on the main thread. Nothing
                // is handled while sfs is null or this component is disabled.
                sfs.ProcessEvents();
            }
        }

        public Vector3 currentPointer;
        public Vector3 centerPointer;

        /// <summary>
        /// Records where the pointer and the window were at drag start, so that Mini_OnDrag can
        /// keep the offset between them constant.
        /// </summary>
        public void Mini_OnBeginDrag()
        {
            currentPointer = Input.mousePosition;
            centerPointer = transform.position;
        }

        public void Mini_OnDrag()
        {
            // Example: a drag starting with the pointer at (100,100) and the center at (300,200)
            // gives an offset of (-200,-100); a pointer at (150,120) then puts the center at
            // (350,220). Z is set to 0.
            transform.position = new Vector3(Input.mousePosition.x - (currentPointer.x - centerPointer.x), Input.mousePosition.y - (currentPointer.y - centerPointer.y));
        }
        public void Mini_PointerClick()
        {
            // Moves the window last among its siblings so that it draws above them.
            transform.SetAsLastSibling();
        }
        private IEnumerator DoCommand(string cmd, SFSObject pars)
        {
            Commons.WriteLog("TaiXiuMini +++++= " + cmd);
            // The snapshot handler runs at once and never waits, because it is what sets
            // isLoadGameDone.
            if (cmd == "TAIXIU_GAME_STATE")
            {
                this.LoadCurrentGame(pars);
                yield break;
            }
            // Commands that arrive before the first snapshot wait here, one frame at a time.
            while (!isLoadGameDone)
            {
                yield return null;
            }
            switch (cmd)
            {
                case "TAIXIU_GAME_WAITING":
                    this.GameWaiting(pars);
                    break;
                case "TAIXIU_GAME_STOP":
                    this.GameStop();
                    break;
                case "TAIXIU_GAME_START":
                    this.GameStart(pars);
                    break;
                case "TAIXIU_GAME_FINISH":
                    this.GameFinished(pars);
                    break;
                case "TAIXIU_GAME_GOLD_BAG":
                    this.GameGoldBag(pars);
                    break;
                case "TAIXIU_DAT_CUOC":
                    this.PlayerDatCuoc(pars);
                    break;
                case "TAIXIU_TOP_WINNER":
                    this.GetTopWinner(pars);
                    break;
                case "MINI_GAME_BET_HISTORY":
                    this.BetHistory(pars);
                    break;
                case "TAIXIU_CHAT":
                    this.BindChat(pars);
                    break;
                // Command names not listed here are ignored.
                default:
                    break;
            }
        }
        #region Methods

        #region Game Commands
        private void GameWaiting(SFSObject pars)
        {
            _gameState = GameState.CHO_CHOI;
            // The countdown starts from the full timeWaiting value. GameStart does the same, while
            // the snapshot path starts from timeRemain.
            _timeCountDown = pars.GetFloat("timeWaiting");
            // The notice shows only while the window is active. The countdown below starts anyway,
            // but TimeCountDown exits at once while the window is inactive.
            if(_isActived)
            PublicMessage("Chờ chơi");
            if (cTimeCountDown != null)
            {
                StopCoroutine(cTimeCountDown);
            }
            // Hides the confirm and cancel buttons, since bets are taken only during DAT_CUOC.
            btnCuoc.gameObject.SetActive(false);
            btnHuyCuoc.gameObject.SetActive(false);
            cTimeCountDown = StartCoroutine(TimeCountDown(_timeCountDown, _timeCountDown));
        }

        private void GameStop()
        {
            // Resets every session total. It shows children 0 and 4 and hides dice children 1 to
            // 3, the same layout that GameStart and LoadCurrentGame set.
            _gameState = GameState.KET_THUC;
            TaiUserBetCash = 0;
            XiuUserBetCash = 0;
            TaiTotalCash = 0;
            XiuTotalCash = 0;
            TaiTotalUser = 0;
            XiuTotalUser = 0;

            batTaiXiu.transform.GetChild(0).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(1).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(2).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(3).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(4).gameObject.SetActive(true);
            btnCuoc.gameObject.SetActive(false);
            btnHuyCuoc.gameObject.SetActive(false);
            txtStop.gameObject.SetActive(true);
            // Pulsed with isActive false: txtStop pulses while the state stays KET_THUC and the
            // window is active, then it is hidden.
            StartCoroutine(PhapPhongEffect(txtStop.gameObject, false));
        }

        private void GameStart(SFSObject pars)
        {
            _gameState = GameState.DAT_CUOC;
            _timeCountDown = pars.GetFloat("timeWaiting");
            _gameState = GameState.DAT_CUOC;
            if (_isActived)
            PublicMessage("Bắt đầu đặt cược");

            TaiUserBetCash = 0;
            XiuUserBetCash = 0;
            TaiTotalCash = 0;
            XiuTotalCash = 0;
            TaiTotalUser = 0;
            XiuTotalUser = 0;
 
            batTaiXiu.transform.GetChild(0).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(1).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(2).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(3).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(4).gameObject.SetActive(true);
             if (cTimeCountDown != null)
             {
                 StopCoroutine(cTimeCountDown);
             }
            cTimeCountDown = StartCoroutine(TimeCountDown(_timeCountDown, _timeCountDown));
            // The two buttons appear only when UserRole is 2. With no UserRole variable they keep
            // their previous visibility.
            if (sfs.MySelf.ContainsVariable("UserRole"))
            {
                btnCuocVeTai.gameObject.SetActive(sfs.MySelf.GetVariable("UserRole").GetIntValue() == 2);
                btnCuocVeXiu.gameObject.SetActive(sfs.MySelf.GetVariable("UserRole").GetIntValue() == 2);
            }
        }

        private void GameFinished(SFSObject pars)
        {
            _gameState = GameState.KET_THUC;
            // Stops the countdown so it no longer writes txtTimer, which ShowResult then uses for
            // the point total.
            if (cTimeCountDown != null)
            {
                StopCoroutine(cTimeCountDown);
            }
            StartCoroutine(ShowResult(pars));
        }

        private void GameGoldBag(SFSObject pars)
        {
            
        }


        private void GetTopWinner(SFSObject pars)
        {
            // Passes the userAffect array to rankPanel unchanged.
            var TopWinners = pars.GetSFSArray("userAffect");
            rankPanel.Show(TopWinners);
        }
        private void BetHistory(SFSObject pars)
        {
            var BetHistorys = pars.GetSFSArray("miniGameBetHistory");
            Commons.WriteLog("BetHistory l " + pars.GetUtfString("message"));
            Commons.WriteLog("BetHistory " + BetHistorys.Size());
            // The game type string matches the one sent by GetBetHistory_OnClick.
            betHistoryPanel.Show(BetHistorys,"Casino_TaiXiu");
        }

        #endregion

        /// <summary>
        /// Rebuilds the whole view from a TAIXIU_GAME_STATE snapshot. It resets totals and layout,
        /// reads the currency, cash and bet presets, applies the server totals, replaces the
        /// history row, sets up the countdown or the last result according to gameState, and only
        /// then applies gameStop.
        /// </summary>
        private void LoadCurrentGame(SFSObject pars)
        {
            this.isLoadGameDone = false;
            TaiUserBetCash = 0;
            XiuUserBetCash = 0;
            TaiTotalCash = 0;
            XiuTotalCash = 0;

            TaiTotalUser = 0;
            XiuTotalUser = 0;

            batTaiXiu.transform.GetChild(0).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(1).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(2).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(3).gameObject.SetActive(false);
            batTaiXiu.transform.GetChild(4).gameObject.SetActive(true);
            btnCuoc.gameObject.SetActive(false);
            btnHuyCuoc.gameObject.SetActive(false);
            txtCashBetTai.text = "Đặt";
            txtCashBetXiu.text = "Đặt";

            currencyCode = pars.GetUtfString("currencyCode"); ;
            // PlayerCash animates from whatever value was shown before.
            PlayerCash = sfs.MySelf.GetVariable(currencyCode == "gold" ? "UserCash" : "UserCash_S").GetDoubleValue(); ;
            // Preset amounts for the quick-bet buttons; LoadBetRank shows at most seven.
            _gameBetList = pars.GetDoubleArray("betCashList").ToList();
            this.LoadBetRank(_gameBetList);

            Commons.WriteLog("LoadCurrentGame totalUser " + pars.GetInt("xiuTotalUser"));
            XiuTotalCash = pars.GetDouble("xiuTotalCash");
            TaiTotalCash = pars.GetDouble("taiTotalCash");
            XiuTotalUser = pars.GetInt("xiuTotalUser");
            TaiTotalUser = pars.GetInt("taiTotalUser");
            // Read here but applied only at the end, so a stopped game overrides the
            // state-specific setup below.
            var gameStop = (eGameStop)pars.GetInt("gameStop");
            ISFSArray historyList = pars.GetSFSArray("historyList");
            //xoa history hien tai
            for (int i = panelHistoryDetail.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(panelHistoryDetail.transform.GetChild(i).gameObject);
            }
            //update history.
            for (int i = historyList.Count <= 25 ? 0 : historyList.Count - 25; i < historyList.Count; i++)
            {
                // Only the last 25 entries are built. With 40 entries the loop runs from index 15
                // to 39; with 25 or fewer it starts at 0. Each entry becomes a btnHistory prefab,
                // added in list order.
                ISFSObject historyItem = historyList.GetSFSObject(i);
                int phienID = historyItem.GetInt("phienID");
                string thoiGian = historyItem.GetUtfString("thoiGian");
                string ketQua = historyItem.GetUtfString("result");

                GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiuMini/btnHistory"));
                // SetParent appends the item, so the newest entry ends up as the last child;
                // ShowResult and the KET_THUC branch below rely on that order.
                go.transform.SetParent(panelHistoryDetail.transform);
                go.transform.localScale = new Vector3(1, 1);
                TaiXiuMiniHistory history = go.GetComponent<TaiXiuMiniHistory>();
                history.Init(phienID, thoiGian, ketQua, historyDetailManager);
            }
            // gameState chooses one of three branches; any other value skips them all and leaves
            // the reset layout as it is.
            _gameState = (GameState)pars.GetInt("gameState");
            if (_gameState == GameState.CHO_CHOI)
            {
                // The countdown starts from timeRemain, the time left in the current phase.
                _timeCountDown = pars.GetFloat("timeRemain");
                float tS = pars.GetFloat("timeWaiting");
                PublicMessage("Đang chờ chơi");
                if (cTimeCountDown != null)
                {
                    StopCoroutine(cTimeCountDown);
                }
                cTimeCountDown = StartCoroutine(TimeCountDown(tS, _timeCountDown));
            }
            else if (_gameState == GameState.DAT_CUOC)
            {
                _timeCountDown = pars.GetFloat("timeRemain");
                float tS = pars.GetFloat("timeWaiting");
                PublicMessage("Đang đặt cược");
                if (cTimeCountDown != null)
                {
                    StopCoroutine(cTimeCountDown);
                }
                cTimeCountDown = StartCoroutine(TimeCountDown(tS, _timeCountDown));
                // Restores the stakes the player already placed this round; a missing key means 0.
                if (pars.ContainsKey("taiBetCash"))
                {
                    TaiUserBetCash = pars.GetDouble("taiBetCash");
                }
                else
                {
                    TaiUserBetCash = 0;
                }
                if (pars.ContainsKey("xiuBetCash"))
                {
                    XiuUserBetCash = pars.GetDouble("xiuBetCash");
                }
                else
                {
                    XiuUserBetCash = 0;
                }
            }
            else if (_gameState == GameState.KET_THUC && panelHistoryDetail.transform.childCount > 0)
            {
                // In KET_THUC the last result is redrawn from the newest history row, showing the
                // dice and total as ShowResult would. With no history rows this branch is skipped.
                TaiXiuMiniHistory historyLastItem = panelHistoryDetail.transform.GetChild(panelHistoryDetail.transform.childCount - 1).GetComponent<TaiXiuMiniHistory>();
                int dice1 = historyLastItem.ketQua[0];
                int dice2 = historyLastItem.ketQua[1];
                int dice3 = historyLastItem.ketQua[2];

                batTaiXiu.transform.GetChild(1).gameObject.SetActive(true);
                // Dice sprites are loaded by name, so a die value of 4 loads Sprites/TaiXiu/dice4.
                batTaiXiu.transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice1);
                batTaiXiu.transform.GetChild(2).gameObject.SetActive(true);
                batTaiXiu.transform.GetChild(2).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice2);
                batTaiXiu.transform.GetChild(3).gameObject.SetActive(true);
                batTaiXiu.transform.GetChild(3).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice3);

                GameObject dia = batTaiXiu.transform.GetChild(0).gameObject;
                dia.gameObject.SetActive(true);
                GameObject bat = batTaiXiu.transform.GetChild(4).gameObject;
                bat.gameObject.SetActive(false);


                int diem = dice1 + dice2 + dice3;
                // A total above 10 highlights imgTai and 10 or below highlights imgXiu. For
                // example, 4+5+2=11 picks imgTai with red text, and 3+3+4=10 picks imgXiu with
                // yellow text. Unlike ShowResult, the text holds the number only.
                Image imgTaiXiu = (diem > 10 ? imgTai : imgXiu);

                if (diem <= 10)
                {
                    txtTimer.color = new Color32(246, 255, 99, 255);
                }
                else
                {
                    txtTimer.color = new Color32(225, 21, 13, 255);
                }
                txtTimer.text = diem.ToString();
                StartCoroutine(PhapPhongEffect(imgTaiXiu.gameObject));
                StartCoroutine(PhapPhongEffect(txtTimer.gameObject));
            }
            // The stop flag wins over the setup above: GameStop resets the totals and the bowl
            // layout again and shows txtStop.
            if (gameStop == eGameStop.STOPED)
            {
                GameStop();
            }
            // Releases the commands waiting in DoCommand.
            this.isLoadGameDone = true;
        }

        //Cuoc
        public void Bet_OnClick(int index)
        {
            // Presets are accepted only during DAT_CUOC.
            if (_gameState != GameState.DAT_CUOC)
            {
                return;
            }
            selectedBetIndex = index;
            // Presets add up: pressing a 1,000 preset twice and then a 5,000 preset gives 7,000,
            // and the mucCuoc sent later is the index of the 5,000 button.
            selectedBetCash += _betCash[index];
            // The amount shows on the selected side, and the other side's label is reset to "Đặt".
            if (selectedBetType == (int)CuocType.TAI)
            {
                txtCashBetTai.text = selectedBetCash.ToString();
                txtCashBetXiu.text = "Đặt";
            }
            else
            {
                txtCashBetXiu.text = selectedBetCash.ToString();
                txtCashBetTai.text = "Đặt";
            }
            btnCuoc.gameObject.SetActive(true);
            btnHuyCuoc.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sends a XIU bet using betPanel's selected index as the level, with no amount and no cash
        /// checks. It takes the connection from ConnectionManager, so it does not depend on Show
        /// having assigned sfs.
        /// </summary>
        private void BetXiu_OnClick()
        {
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("kieuCuoc", (int)CuocType.XIU);
            pars.PutInt("mucCuoc", betPanel.SelectedIndex);

            SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("TAIXIU_DAT_CUOC", pars));
        }
        /// <summary>
        /// Same as BetXiu_OnClick, but for the TAI side.
        /// </summary>
        private void BetTai_OnClick()
        {
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("kieuCuoc", (int)CuocType.TAI);
            pars.PutInt("mucCuoc", betPanel.SelectedIndex);

            SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("TAIXIU_DAT_CUOC", pars));
        }
        /// <summary>
        /// Checks and sends a bet like SendBet, but also takes the side from cmd and adds baiType:
        /// 1 for "TAI", 2 for any other cmd. Labels and selectedBetCash are left as they are after
        /// sending.
        /// </summary>
        public void ActiveBetButtonWithR(string cmd)
        {
            if (_gameState != GameState.DAT_CUOC)
            {
                return;
            }
            double totalCash = PlayerCash;
            // Outside InitZone and the Lobby room, the room's roomMinCash is held back from the
            // available cash. A room without that variable hides the window and shows an error
            // modal.
            if (sfs.CurrentZone != "InitZone" && sfs.LastJoinedRoom.Name != "Lobby")
            {
                if (!sfs.LastJoinedRoom.ContainsVariable("roomMinCash"))
                {
                    Hide();
                    ModalPanel.Instance().Show("Có lỗi xảy ra!!!");
                    return;
                }
                double roomMinCash = sfs.LastJoinedRoom.GetVariable("roomMinCash").GetDoubleValue();
                totalCash -= roomMinCash;
                Commons.WriteLog("TXMN mincash " + roomMinCash);
            }
            //tru tien dang dat trong phien
            double betCash = 0;
            // The amount is read from the label of the side selected before cmd is applied below.
            // A label showing "Đặt" fails to parse and leaves betCash at 0.
            if (selectedBetType == (int)CuocType.TAI)
            {
                double.TryParse(txtCashBetTai.text, out betCash);
            }
            else
            {
                double.TryParse(txtCashBetXiu.text, out betCash);
            }

            // Rejects amounts below 10, including the 0 left by a label that failed to parse.
            if(betCash < 10)
            {
                PublicMessage("Cược tối thiếu là 10 Gold");
                return;
            }

            totalCash -= betCash;

            // The remaining cash must stay above zero. Cash of 1,000 with roomMinCash 200 and a
            // bet of 800 leaves 0 and is rejected; a bet of 790 leaves 10 and passes.
            if (totalCash <= 0)
            {
                Commons.WriteLog("Không đủ Gold để chơi!");
                PublicMessage("Không đủ Gold để chơi!");
                return;
            }

            if (string.IsNullOrEmpty(txtCashBetTai.text) && string.IsNullOrEmpty(txtCashBetXiu.text))
            {
                PublicMessage("Chưa chọn tiền cược");
                return;
            }
            int baiType = 0;
            // cmd picks the side for this request, and selectedBetType is changed here, so later
            // input follows that side.
            if (cmd == "TAI")
            {
                selectedBetType = (int)CuocType.TAI;
                baiType = 1;
            }
            else
            {
                selectedBetType = (int)CuocType.XIU;
                baiType = 2;
            }
            Commons.WriteLog("Dat Cuoc " + selectedBetIndex);
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("kieuCuoc", selectedBetType);
            pars.PutInt("mucCuoc", selectedBetIndex);
            pars.PutInt("baiType", baiType);
            pars.PutDouble("betCash", betCash);
            sfs.Send(new ExtensionRequest("TAIXIU_DAT_CUOC", pars));
        }

        /// <summary>
        /// Selects a side for entering an amount. Switching sides clears the amount and empties the
        /// chosen side's label for typing; pressing the side already selected changes nothing.
        /// </summary>
        public void ActiveBetButton(string cmd)
        {
            if (_gameState != GameState.DAT_CUOC)
            {
                return;
            }
            if (cmd == "TAI")
            {
                if (selectedBetType == (int)CuocType.XIU)
                {
                    selectedBetCash = 0;
                    selectedBetType = (int)CuocType.TAI;
                    txtCashBetTai.text = string.Empty;
                    txtCashBetXiu.text = "Đặt";
                }
            }
            else
            {
                if (selectedBetType == (int)CuocType.TAI)
                {
                    selectedBetCash = 0;
                    selectedBetType = (int)CuocType.XIU;
                    txtCashBetTai.text = "Đặt";
                    txtCashBetXiu.text = string.Empty;
                }
            }
            
        }
        /// <summary>
        /// Checks the amount in the selected side's label and sends it as TAIXIU_DAT_CUOC, then
        /// clears the entry. The displayed stakes change only when the server's TAIXIU_DAT_CUOC
        /// reply reaches PlayerDatCuoc.
        /// </summary>
        public void SendBet()
        {
            if (_gameState != GameState.DAT_CUOC)
            {
                return;
            }
            double totalCash = PlayerCash;
            // Same room reserve as in ActiveBetButtonWithR: roomMinCash is subtracted when in a
            // room other than the Lobby outside InitZone.
            if (sfs.CurrentZone != "InitZone" && sfs.LastJoinedRoom.Name != "Lobby")
            {
                if (!sfs.LastJoinedRoom.ContainsVariable("roomMinCash"))
                {
                    Hide();
                    ModalPanel.Instance().Show("Có lỗi xảy ra!!!");
                    return;
                }
                double roomMinCash = sfs.LastJoinedRoom.GetVariable("roomMinCash").GetDoubleValue();
                totalCash -= roomMinCash;
                Commons.WriteLog("TXMN mincash " + roomMinCash);
            }
            //tru tien dang dat trong phien
            double betCash = 0;
            if (selectedBetType == (int)CuocType.TAI)
            {
                double.TryParse(txtCashBetTai.text, out betCash);
            }
            else
            {
                double.TryParse(txtCashBetXiu.text, out betCash);
            }

            if (betCash < 10)
            {
                PublicMessage("Cược tối thiếu là 10 Gold");
                return;
            }

            totalCash -= betCash;

            if (totalCash <= 0)
            {
                Commons.WriteLog("Không đủ Gold để chơi!");
                PublicMessage("Không đủ Gold để chơi!");
                return;
            }

            if (string.IsNullOrEmpty(txtCashBetTai.text) && string.IsNullOrEmpty(txtCashBetXiu.text))
            {
                PublicMessage("Chưa chọn tiền cược");
                return;
            }
            Commons.WriteLog("Dat Cuoc " + selectedBetIndex);
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("kieuCuoc", selectedBetType);
            pars.PutInt("mucCuoc", selectedBetIndex);
            pars.PutDouble("betCash", betCash);
            sfs.Send(new ExtensionRequest("TAIXIU_DAT_CUOC", pars));
            // Labels, amount and buttons are reset only after sending, so every early return above
            // keeps the entry for the player to correct.
            txtCashBetTai.text = "Đặt";
            txtCashBetXiu.text = "Đặt";
            selectedBetCash = 0;
            btnCuoc.gameObject.SetActive(false);
            btnHuyCuoc.gameObject.SetActive(false);
        }

        /// <summary>
        /// Copies up to seven presets into _betCash and into the button labels, formatted by
        /// GetFriendlyNumber, and activates those buttons. Buttons past the list length keep their
        /// previous state and value.
        /// </summary>
        public void LoadBetRank(List<double> valueList)
        {
            for (int i = 0; i < 7 && i < valueList.Count; i++)
            {
                _betCash[i] = valueList[i];
                _btnMucCuoc[i].transform.Find("Text").GetComponent<Text>().text = Commons.GetFriendlyNumber(valueList[i]); ;
                _btnMucCuoc[i].gameObject.SetActive(true); 
            }
        }

        /// <summary>
        /// Clears the entered amount and both labels. The selected side stays, and the confirm and
        /// cancel buttons remain visible.
        /// </summary>
        public void HuyCuoc_OnClick()
        {
            txtCashBetTai.text = "Đặt";
            txtCashBetXiu.text = "Đặt";
            selectedBetCash = 0;
        }

        /// <summary>
        /// The reply arrives as TAIXIU_TOP_WINNER and goes to GetTopWinner; the waiting indicator
        /// is cleared in ResponseReceived.
        /// </summary>
        public void GetRank_OnClick()
        {
            ISFSObject pars = SFSObject.NewInstance();

            SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("TAIXIU_TOP_WINNER", pars));
            Waiting.Start();
        }

        public void GetBetHistory_OnClick()
        {
            // currencyCode comes from the last snapshot, so the request is null-valued for
            // currency until one has loaded.
            Commons.WriteLog("GetBetHistory_OnClick " + GameUserData.GetUserID() + " " + currencyCode);
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutUtfString("userID", GameUserData.GetUserID());
            pars.PutUtfString("currencyCode", currencyCode);
            pars.PutUtfString("gameType", "Casino_TaiXiu");

            SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("MINI_GAME_BET_HISTORY", pars));
            Waiting.Start();
        }

        /// <summary>
        /// Must run before any server command can be handled: it assigns sfs, which the handlers
        /// and bet methods use, and registers the two listeners.
        /// </summary>
        public void Show()
        {
            sfs = ConnectionManager.Connection;
            // Remove SFS2X listeners
            // This is important when switching between scenes that use SFS events
            sfs.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarsUpdate);
            // Removing before adding keeps a second Show from registering the handlers twice,
            // which would run each command twice.
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarsUpdate);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            // The root scale is set to one so the window is visible, and the panel then grows from
            // scale zero to one over 0.3 seconds at its current position.
            taiXiuMiniPanel.transform.localScale = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToLocalPos(taiXiuMiniPanel.gameObject, taiXiuMiniPanel.transform.localPosition, Vector3.one, 0.3f));
            ISFSObject param = SFSObject.NewInstance();
            // Announces the open window with an empty parameter object.
            sfs.Send(new ExtensionRequest("TAIXIU_ACTIVED", param));
            // Set after the request is sent; it gates the countdown, the pulse loops and the
            // notices.
            _isActived = true;
            transform.SetAsLastSibling();
        }

        public void Hide()
        {
            StartCoroutine(hide());
        }
        
        /// <summary>
        /// Clearing _isActived first ends running TimeCountDown and PhapPhongEffect loops on their
        /// next frame. The listeners from Show stay registered, so commands keep updating state
        /// while the window is hidden.
        /// </summary>
        IEnumerator hide()
        {
            _isActived = false;
            Commons.SoundStop(batTaiXiu.GetComponent<AudioSource>());
            if (sfs != null)
            {
                ISFSObject param = SFSObject.NewInstance();
                sfs.Send(new ExtensionRequest("TAIXIU_DISACTIVED", param));
            }
            StartCoroutine(Commons.MoveObjectToLocalPos(taiXiuMiniPanel.gameObject, taiXiuMiniPanel.transform.localPosition, Vector3.zero, 0.3f));
            // Waits 0.4 seconds, a little longer than the 0.3-second shrink, before collapsing the
            // root scale to zero.
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Applies a bet broadcast. The player's own stake changes only when userName matches the
        /// local player, and it is replaced with betCash, not added to; the round totals are
        /// applied for every broadcast.
        /// </summary>
        private void PlayerDatCuoc(SFSObject pars)
        {
            string userName = pars.GetUtfString("userName");
            if (sfs.MySelf.Name == userName)
            {
                CuocType kieuCuoc = (CuocType)pars.GetInt("kieuCuoc");
                double betCash = pars.GetDouble("betCash");

                // Any kieuCuoc other than TAI counts as XIU.
                if (kieuCuoc == CuocType.TAI)
                {
                    TaiUserBetCash = betCash;
                }
                else
                {
                    XiuUserBetCash = betCash;
                }
            }
            TaiTotalCash = pars.GetDouble("taiTotalCash");
            XiuTotalCash = pars.GetDouble("xiuTotalCash");
            TaiTotalUser = pars.GetInt("taiTotalUser");
            XiuTotalUser = pars.GetInt("xiuTotalUser");
        }

        /// <summary>
        /// Lifts and shakes the bowl and plate, reveals the dice, appends a history row, and shows
        /// the total and the cash change. It then waits for the next round before restoring
        /// positions.
        /// </summary>
        private IEnumerator ShowResult(SFSObject pars)
        {
            int phienID = pars.GetInt("phienID");
            string thoiGian = pars.GetUtfString("thoiGian");
            string ketQua = pars.GetUtfString("result");
            // The first three characters of result are the dice, so "245" gives 2, 4 and 5, a
            // total of 11.
            var _ketQua = new List<int> {
                    (int)System.Char.GetNumericValue(ketQua[0])
                    , (int)System.Char.GetNumericValue(ketQua[1])
                    , (int) System.Char.GetNumericValue(ketQua[2])
                };
            int dice1 = _ketQua[0];
            int dice2 = _ketQua[1];
            int dice3 = _ketQua[2];

            GameObject dia = batTaiXiu.transform.GetChild(0).gameObject;
            dia.gameObject.SetActive(true);
            GameObject bat = batTaiXiu.transform.GetChild(4).gameObject;
            bat.gameObject.SetActive(true);
            Vector3 orgPosBat = bat.transform.localPosition;
            // Both objects are lifted 40 units and enlarged to 1.2 over 0.2 seconds, the bowl
            // first and then the plate, before shaking.
            Vector3 newPosBat = new Vector3(orgPosBat.x, orgPosBat.y + 40, orgPosBat.z);
            Vector3 orgPosDia = dia.transform.localPosition;
            Vector3 newPosDia = new Vector3(orgPosDia.x, orgPosDia.y + 40, orgPosDia.z);
            Commons.SoundPlay("xucxac", mainAudioSource);
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(bat, newPosBat, new Vector3(1.2f, 1.2f, 1.2f),0.2f));
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(dia, newPosDia, new Vector3(1.2f, 1.2f, 1.2f),0.2f));
            bool isLeft = false;
            // rot only counts steps and sets direction; no rotation is applied. Each step moves
            // both objects 8.4 units diagonally.
            int rot = 0;
            float delta = 8.4f;
            // Trace: the first pass goes from rot 0 down to -20 in 4 frames, then up to 20 in 8
            // frames and breaks, a net move of 4 steps (33.6 units). Later passes go from 20 to
            // -20 and back in 16 frames with no net move, so six passes take 92 frames, and the
            // duration depends on frame rate.
            for (int i = 0; i < 6; i++)
            {
                while (true)
                {
                    if (isLeft)
                    {
                        rot += 5;
                        bat.transform.localPosition = new Vector3(bat.transform.localPosition.x + delta, bat.transform.localPosition.y + delta);
                        dia.transform.localPosition = new Vector3(dia.transform.localPosition.x + delta, dia.transform.localPosition.y + delta);
                        if (rot >= 20)
                        {
                            isLeft = false;
                            break;
                        }
                    }
                    else
                    {
                        rot -= 5;
                        bat.transform.localPosition = new Vector3(bat.transform.localPosition.x - delta, bat.transform.localPosition.y - delta);
                        dia.transform.localPosition = new Vector3(dia.transform.localPosition.x - delta, dia.transform.localPosition.y - delta);
                        if (rot <= -20)
                        {
                            isLeft = true;
                        }
                    }
                    yield return null;
                }
            }
            // The plate goes back to its original place, and the bowl pops to 1.4 and settles
            // before the dice appear. Afterwards the bowl lifts 100 units higher.
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(dia, orgPosDia, Vector3.one, 0.1f));
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(bat, newPosBat, new Vector3(1.4f, 1.4f, 1.4f), 0.1f));
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(bat, orgPosBat, Vector3.one, 0.3f));
            batTaiXiu.transform.GetChild(1).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice1);
            batTaiXiu.transform.GetChild(2).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(2).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice2);
            batTaiXiu.transform.GetChild(3).gameObject.SetActive(true);
            batTaiXiu.transform.GetChild(3).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/dice" + dice3);

            newPosBat = new Vector3(newPosBat.x, newPosBat.y + 100, newPosBat.z);
            yield return StartCoroutine(Commons.MoveObjectToLocalPos(bat, newPosBat, Vector3.one, 1f, false));

            //xoa history dau tien.
            if (panelHistoryDetail.transform.childCount >= 25)
            {
                // Keeps at most 25 rows by dropping the oldest, matching the limit in
                // LoadCurrentGame.
                Destroy(panelHistoryDetail.transform.GetChild(0).gameObject);
            }
            //add item moi.
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefaps/TaiXiuMini/btnHistory"));
            go.transform.SetParent(panelHistoryDetail.transform);
            go.transform.localScale = new Vector3(1, 1);
            TaiXiuMiniHistory history = go.GetComponent<TaiXiuMiniHistory>();
            history.Init(phienID, thoiGian, ketQua, historyDetailManager);

            // The plate is put back exactly, undoing any drift left by the shake loop.
            dia.transform.localPosition = orgPosDia;

            bat.gameObject.SetActive(false);
            bat.transform.localPosition = orgPosBat;

            int diem = dice1 + dice2 + dice3;
            Image imgTaiXiu = (diem > 10 ? imgTai : imgXiu);

            if (diem <= 10)
            {
                txtTimer.color = new Color32(246, 255, 99, 255);
            }
            else
            {
                txtTimer.color = new Color32(225, 21, 13, 255);
            }
            // " điểm" is appended here, unlike the bare number shown by LoadCurrentGame.
            txtTimer.text = diem.ToString() + " điểm";

            // userCashAffect is shown as a floating gain or loss; zero shows nothing.
            double cashAffect = pars.GetDouble("userCashAffect");
            StartCoroutine(_ShowCashAffect(cashAffect));


            StartCoroutine(PhapPhongEffect(imgTaiXiu.gameObject));
            StartCoroutine(PhapPhongEffect(txtTimer.gameObject));

            // Holds until the state leaves KET_THUC, so positions are restored only when the next
            // round begins. The pulses on imgTaiXiu and txtTimer stop under the same condition.
            while (_gameState == GameState.KET_THUC)
            {
                yield return null;
            }
            bat.transform.localPosition = orgPosBat;
            dia.transform.localPosition = orgPosDia;
        }

        /// <summary>
        /// Counts tRemain down by frame time and shows the rounded value in txtTimer; tTotal is not
        /// read. It stops, silencing the tick sound, once one second or less remains, and at once
        /// if the window is inactive.
        /// </summary>
        private IEnumerator TimeCountDown(float tTotal, float tRemain)
        {
            txtTimer.color = Color.white;
            Commons.SoundPlay(Audios.AUDIO_TICK_TOCK, batTaiXiu.GetComponent<AudioSource>());
            while (tRemain > 0 && _isActived)
            {
                tRemain -= Time.deltaTime;
                // A value between -1 and 0 is shown as 0 rather than a negative number.
                if (tRemain <= 0 && tRemain > -1)
                {
                    tRemain = 0;
                }
                // Example: 12.4 seconds shows "12". Mathf.Round rounds a value ending in .5 to the
                // even neighbour, so 2.5 shows "2".
                txtTimer.text = Mathf.Round(tRemain).ToString();

                // The display therefore last shows 1 or 0 and never counts lower; the tick sound
                // ends here.
                if (tRemain <= 1f)
                {
                    Commons.SoundStop(batTaiXiu.GetComponent<AudioSource>());
                    yield break;
                }
                yield return null;
            }
        }

        

        /// <summary>
        /// Pulses g between scale 1.2 and 1, each half taking 0.5 seconds, while the state is
        /// KET_THUC and the window is active. It then resets the scale and sets g's active flag to
        /// isActive. GameStop, ShowResult and LoadCurrentGame start it.
        /// </summary>
        private IEnumerator PhapPhongEffect(GameObject g, bool isActive = true)
        {
            bool isScaleUp = true;
            while (_gameState == GameState.KET_THUC && _isActived)
            {
                if (isScaleUp)
                {
                    // Yielding the IEnumerator directly runs it as a nested coroutine, so each
                    // half-pulse finishes before the loop checks its condition again.
                    yield return Commons.MoveObjectToLocalPos(g, g.transform.localPosition, new Vector3(1.2f, 1.2f, 1.2f), 0.5f);
                    isScaleUp = false;
                }
                else
                {
                    yield return Commons.MoveObjectToLocalPos(g, g.transform.localPosition, Vector3.one, 0.5f);
                    isScaleUp = true;
                }
            }
            g.transform.localScale = Vector3.one;
            g.SetActive(isActive);
        }
        private void reset()
        {
            // Removes every listener on the shared connection, not only the two added in Show.
            sfs.RemoveAllEventListeners();
        }
        public void PublicMessage(string msg)
        {
            // The message shows for 3 seconds.
            this.msgBox._Show(msg, 3f);

        }
        /// <summary>
        /// Spawns a WonCash or LoseCash text at the center of batTaiXiu, parents it under the
        /// object tagged MiniMessageManager, and floats it upward. That tagged object must exist
        /// when a nonzero change arrives.
        /// </summary>
        IEnumerator _ShowCashAffect(double cashAffect)
        {
            if (cashAffect != 0)
            {
                GameObject iconCashGO;
                if (cashAffect > 0)
                {
                    iconCashGO = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"));
                    // N0 adds thousands separators and drops decimals, so 15000 becomes "+15,000"
                    // in an en-US culture. Negative values carry their own minus sign, so no sign
                    // is added.
                    iconCashGO.GetComponent<Text>().text = string.Format("+{0:N0}", cashAffect);
                }
                else
                {
                    iconCashGO = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/LoseCash"));
                    iconCashGO.GetComponent<Text>().text = string.Format("{0:N0}", cashAffect);
                }

                iconCashGO.transform.position = Commons.CenterPosOfRectTransform(batTaiXiu.GetComponent<RectTransform>());
                GameObject miniMessageManagerGO = GameObject.FindGameObjectWithTag("MiniMessageManager");
                iconCashGO.transform.SetParent(miniMessageManagerGO.transform);
                // Raised 10 units after reparenting, then floated 40 units further over two
                // seconds.
                iconCashGO.transform.localPosition = new Vector3(iconCashGO.transform.localPosition.x, iconCashGO.transform.localPosition.y + 10);
                Vector3 endPos;
                Vector3 orgPos = iconCashGO.transform.localPosition;
                endPos = new Vector3(orgPos.x, iconCashGO.transform.localPosition.y + 40);
                iconCashGO.transform.localScale = new Vector3(1, 1, 1);
                StartCoroutine(Commons.MoveObjectToLocalPos(iconCashGO, endPos, new Vector3(1.0f, 1.0f), 2,true,true,2f));
                yield return null;
            }
        }

        public void ShowLuatChoi_OnClick()
        {
            panelLuatChoi.SetActive(true);
        }

        public void CloseLuatChoi_OnClick()
        {
            panelLuatChoi.SetActive(false);
        }

        /// <summary>
        /// Edits selectedBetCash like a keypad. A negative val deletes the last digit, 1000
        /// multiplies by 1000, and any other val is appended as a digit: 123 with val 4 gives 1234,
        /// and 5 with 1000 gives 5000.
        /// </summary>
        public void AddTextCash(int val)
        {
            if (_gameState != GameState.DAT_CUOC)
            {
                return;
            }
            if (val < 0)
            {
                // Subtracting the remainder first keeps the division whole: (1234 - 4) / 10 = 123.
                selectedBetCash = (selectedBetCash - selectedBetCash % 10) / 10;
            }
            else if (val == 1000) {
                selectedBetCash *= 1000;
            }
            else
            {
                selectedBetCash =  selectedBetCash * 10 + val;
            }

            if (selectedBetType == (int)CuocType.TAI)
            {
                txtCashBetXiu.text = "Đặt";
                txtCashBetTai.text = selectedBetCash.ToString();
            }
            else
            {
                txtCashBetXiu.text = selectedBetCash.ToString();
                txtCashBetTai.text = "Đặt";
            }
            btnCuoc.gameObject.SetActive(true);
            btnHuyCuoc.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows either the quick-bet panel or the number panel, never both, and sets
        /// btnChonNhanh's label from the new quick-panel state.
        /// </summary>
        public void ChangePanelBet()
        {
             bool isActive = panelQuickBet.activeSelf;
             panelQuickBet.SetActive(!isActive);
             panelNumber.SetActive(isActive);
             btnChonNhanh.GetComponentInChildren<Text>().text = !isActive ? "NHẬP SỐ" : "CHỌN NHANH";

        }

        public void ShowChatBox()
        {
            bool isActive = panelChat.activeSelf;
            panelChat.SetActive(!isActive);
            // Swaps the button sprite between the close and open images to match the panel's new
            // state.
            btnShowChat.GetComponentInChildren<Image>().sprite = !isActive ? Resources.Load<Sprite>("Sprites/Button/btn_close_chat") : Resources.Load<Sprite>("Sprites/Button/btn_open_chat");
        }

        public void SendChat()
        {
            Commons.WriteLog("SendChat 1:" + txtChat.text.Trim());
            // Text that is empty after trimming sends nothing. The input field is not cleared
            // after sending.
            if (string.IsNullOrEmpty(txtChat.text.Trim()))
            {
                return;
            }
            Commons.WriteLog("SendChat :" + txtChat.text.Trim());
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutUtfString("chatText", txtChat.text.Trim());

            SmartFox sfs = ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("TAIXIU_CHAT", pars));
        }

        private void BindChat(SFSObject pars)
        {
            string chatText = pars.GetUtfString("chatText");
            string playerName = pars.GetUtfString("playerName");
            Commons.WriteLog("BindText :" + playerName + " - " + chatText);
            // Messages of 17 characters or fewer use the chatItem prefab; longer ones use
            // chatItemLongText.
            GameObject go = chatText.Length <= 17 ? (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItem")) : (GameObject)Instantiate(Resources.Load("Prefaps/Chat/chatItemLongText"));
            ChatEntity item = go.GetComponent<ChatEntity>();
            item.playerName.text = playerName;
            item.chatText.text = chatText;
            go.transform.SetParent(RectChatContent);
            // Z scale and z position are set to 0 so the item lies flat in the chat content.
            go.transform.localScale = new Vector3(1, 1, 0);
            Vector3 localPos = go.transform.localPosition;
            localPos.z = 0;
            go.transform.localPosition = localPos;
        }
        #endregion Methods

        /// <summary>
        /// True between Show and Hide. Notices, the countdown and the pulse loops run only while it
        /// is set.
        /// </summary>
        private bool _isActived = false;
    }
}
