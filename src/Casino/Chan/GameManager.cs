/*
 * Runs the client side of a four-seat Chan card table in Unity over a SmartFox connection. Awake
 * takes the shared connection, subscribes to room and extension events, builds a pool of 100 card
 * objects whose array index is the card id, and asks the server to enter the room. Most successful
 * extension responses are queued in eventList; DoQueueCommand hands them to DoCommand one at a
 * time, but only after the snapshot loaded by LoadCurrentGame has settled. Slot 0 of ListPlayers
 * holds the local player, and server seat indices are mapped to screen slots through
 * GetPlayerIndex. Hands, table piles and action buttons are redrawn from the arrays each command
 * carries. The _starting and _finishing flags make join, leave, ready and result handling wait for
 * one another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Casino.Chan;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Casino.Chan
{

	/// <summary>
	/// MonoBehaviour that owns the table view. Every handler here runs on Unity's main thread,
	/// because SmartFox events are pumped in FixedUpdate and the animations are coroutines.
	/// </summary>
	public class GameManager : MonoBehaviour
    {
        //-------------------ANALYTICS AREA---------------------------
        public GoogleAnalyticsV4 googleAnalytics;
        //------------------------------------------------------------
        private int _numberOfPlayer, _numberOfReadyPlayer;
        /// <summary>
        /// _lastWinner and _currentPlayer hold server seat indices, not slot numbers;
        /// GetPlayerIndex converts them.
        /// </summary>
        private int _lastWinner, _currentPlayer;
        /// <summary>
        /// These are plain flags polled by coroutines in 0.1 s steps. They are not locks, so every
        /// path that sets one must clear it again or the waiting coroutines spin forever.
        /// </summary>
        private bool _finishing, _starting;
        /// <summary>
        /// Slot (0 to 3) of the seat whose turn it is. The CurrentPlayer setter recomputes it from
        /// the server index, and Update, ClearBoard and the result code read it to pick the seat
        /// timer.
        /// </summary>
        int _currentPlayerClient;// vi tri player dang phai danh chi? gop_ga
        //--------------Thoi gian mac dinh-----------
        private const int defaultThinkingTime = 15;
        /// <summary>
        /// Set from the server's reply to a leave request. When it is still true at the end of a
        /// hand, GameFinished sends the leave request again.
        /// </summary>
        bool regLeave= false;
        public GameObject Dock, DockCard;
        /// <summary>
        /// Card ids of the remaining pile, shown by XemNoc after a hand.
        /// </summary>
        public int[] ListDockCard;
        /// <summary>
        /// Replaced in Awake by 100 instances. Because instance i gets CardId i, every card id sent
        /// by the server indexes this array directly.
        /// </summary>
        public GameObject[] ListCards;
        public GameObject ListCardGroup;
        /// <summary>
        /// Several loops here use a fixed bound of 4 and the literal slots 1 to 3, so the inspector
        /// array must hold four Player components.
        /// </summary>
        public Player[] ListPlayers;
        /// <summary>
        /// Taken from the server's PLAYER_STATE integer on most commands. The CurrentPlayer setter
        /// and Update read it, so it must be assigned before CurrentPlayer for the buttons to
        /// match.
        /// </summary>
        public PLAYER_STATE PlayerState;
        public GameObject ChooseResultDialog;

        public OnlineGift onlineGift;
        //--------------EVENT PROCESS----------------
        private Coroutine eventProcess;
        /// <summary>
        /// FIFO of responses waiting for DoCommand; entries are appended by ResponseReceived and
        /// removed by DoQueueCommand.
        /// </summary>
        private List<QueueEvent> eventList;
        //--------------AUDIO SOURCE----------------
        private AudioSource mainAudioSource;
        //--------------MODAL PANEL------------------
        private ModalPanel PanelModal;
        public GameObject PanelChiaBai, _btnReady, _btnBack;
		public GameObject _btnBocBai;
		public GameObject _btnAnBai;
		public GameObject _btnDanhBai;
		public GameObject _btnDuoi;
		public GameObject _btnChiu;
		public GameObject _btnBoChiu;
		public GameObject _btnU;
		public GameObject _btnBoU;
        public GameObject _btnXuongTuDong;
		public GameObject _btnXemNoc;
        public Text _txtCardRemain, _txtGameCash, _txtTableInf, _txtGa;
        public Image _imgGa;
        public ChatManager _chatManager;
		public Animator _animator;

        //-------------------GAME STATE-------------
        private GameState _gameState;
        /// <summary>
        /// Seat positions indexed by screen slot: 0 bottom (local), 1 right, 2 top, 3 left, going
        /// by the coordinates.
        /// </summary>
        private Vector3[] _posChiaBai = { new Vector3(0f, -1.75f, 0), new Vector3(2f, 0.5f, 0), new Vector3(0f, 2.25f, 0), new Vector3(-2f, 0.5f, 0) };
        /// <summary>
        /// Full-size scale for face-up cards in the hand or on show. _scaleDistributeCard is the
        /// smaller scale used for dealt copies and table piles.
        /// </summary>
        private Vector3 _cardScale = new Vector3(0.15f, 0.15f, 1);
        private Vector3 _posDock = new Vector3(0, 0, 0);
        private Vector3 _scaleDistributeCard = new Vector3(0.12f, 0.12f, 1);
		/// <summary>
		/// Vertical offset used to place the revealed first card below the dock and below the
		/// winner's dealt pile.
		/// </summary>
		private float _openCardPaddingTop = -1.4f;
        /// <summary>
        /// When true, the next XepDanhSachPlayer rebuilds all seats instead of only refreshing the
        /// local player. It starts true so the first snapshot always lays out the table.
        /// </summary>
        private bool _xepLaiPlayer = true;
		private int _cardRemain;
        /// <summary>
        /// Id of the card currently in play. Update draws its countdown ring, and XepLaBai animates
        /// it differently from other cards.
        /// </summary>
        private int turningCard = 0;
		/// <summary>
		/// _timeWaiting is the full turn length and _timeRemain counts down in Update; both are
		/// reset through the TimeWaiting setter.
		/// </summary>
		private float _timeWaiting = defaultThinkingTime, _timeRemain;
        /// <summary>
        /// Guard for ClearBoard. Callers that need a real reset set it to false first.
        /// </summary>
        public bool _isBoardClear;
        public double GameCash;
		private double tienGa;

		public bool HuongDan;// goi y danh bai
		public bool CoGa;// nuoi ga
		public bool U417;// an U 4 - 17
		private string currencyCode;

		public SmartFox sfs;
		/// <summary>
		/// DoCommand shifts these before handling each command: lastCmd keeps the previous command
		/// and lastPlayerId the slot whose turn it was. XepLaBai reads them to choose where a
		/// thrown card flies from.
		/// </summary>
		private string cmd;
		private string lastCmd;
		private int lastPlayerId;
		/// <summary>
		/// Gate for DoQueueCommand. It is false until LoadGameDone runs, 1.3 s after a snapshot is
		/// applied.
		/// </summary>
		private bool isLoadGameDone = false;

		/// <summary>
		/// Takes a server seat index. The setter clears the old seat's ring, remaps the index to a
		/// slot with readyOnly true, and while PLAYING rebuilds the local action buttons from
		/// PlayerState.
		/// </summary>
		public int CurrentPlayer
		{
			get { return _currentPlayer; }
			set
			{
				_currentPlayer = value;
				// Cleared before the remap, otherwise the previous seat's ring would stay partly
				// filled after the turn moves.
				ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
				// When no ready slot has this index, GetPlayerIndex falls back to the slot with
				// the lowest ready index. That is why the branch below also compares
				// ListPlayers[0].Index.
				_currentPlayerClient = GetPlayerIndex(_currentPlayer, true);
				if (_gameState == GameState.PLAYING) {
					// Hides all turn buttons when it is another seat's turn, when the local player
					// is flagged LoiDuoiNoc, or when slot 0 was reached only through the fallback.
					if (_currentPlayerClient != 0 || ListPlayers[0].LoiDuoiNoc || ListPlayers[0].Index != _currentPlayer) {// co the xuong cuoc
						_btnDanhBai.SetActive(false);
						_btnAnBai.SetActive(false);
						_btnBocBai.SetActive(false);
						_btnDuoi.SetActive(false);
						_btnChiu.SetActive(false);
						_btnBoChiu.SetActive(false);
					}
                    else if (_currentPlayerClient == 0) {
						// GET offers eat and draw, and closes the remaining-pile view if it was
						// still open.
						if (PlayerState == PLAYER_STATE.GET) {
							if (_btnXemNoc.activeSelf) {
								_btnXemNoc.SetActive(false);
							}

                            _btnAnBai.SetActive(true);
                            _btnBocBai.SetActive(true);
							if (_btnDanhBai.activeSelf) {
								_btnDanhBai.SetActive(false);
							}
							if (_btnDuoi.activeSelf) {
								_btnDuoi.SetActive(false);
							}
							Commons.Vibrate();
						}
						else if (PlayerState == PLAYER_STATE.OPEN) {// danh xong
							// Eat and pass are offered only while more than one card remains in
							// the pile. For example, with _cardRemain at 1 neither button appears.
							if (_cardRemain > 1) {
								_btnAnBai.SetActive(true);
								_btnDuoi.SetActive(true);
								Commons.Vibrate();
							}
						}
						else if (PlayerState == PLAYER_STATE.CHIU) {// choc chiu got bai (da duoi 1 la)
							// CHIU shows its two choice buttons only when more than one card
							// remains, but it hides the other four buttons in every case.
							if (_cardRemain > 1) {
								_btnChiu.SetActive(true);
								_btnBoChiu.SetActive(true);
								Commons.Vibrate();
							}

							_btnDanhBai.SetActive(false);
							_btnBocBai.SetActive(false);
							_btnAnBai.SetActive(false);
							_btnDuoi.SetActive(false);
						}
						else if (PlayerState == PLAYER_STATE.TURN) {// choc ga xuong
							// TURN only switches the throw button on; any button left visible by
							// an earlier state stays as it was.
							_btnDanhBai.SetActive(true);
						}
					}
				}
			}
		}

        /// <summary>
        /// Counts active slots among the first four, whether they are ready or not.
        /// </summary>
        public int NumberOfActivePlayer
        {
            get
            {
                int count = 0;
                for (int i = 0; i < 4; i++) {
                    if (ListPlayers[i].IsActive()) {
                        count++;
                    }
                }
                return count;
            }
        }

		public GameState getGameState
		{
			get{ return _gameState; }
		}

		/// <summary>
		/// Write-only. It keeps _cardRemain and the counter text in step.
		/// </summary>
		public int CardsRemain
		{
			set
			{
				_cardRemain = value;
				_txtCardRemain.text = value + "";
			}
		}

        /// <summary>
        /// Non-positive values become 15 both when read and when set. The setter also restarts the
        /// countdown, so assigning the value a server sends re-syncs the timer; for example 0
        /// becomes 15 seconds.
        /// </summary>
        public float TimeWaiting
        {
            get
            {
                if (_timeWaiting <= 0) return defaultThinkingTime;
                return _timeWaiting;
            }
            set
            {
                _timeWaiting = value;
                if (_timeWaiting <= 0) _timeWaiting = defaultThinkingTime;
                _timeRemain = _timeWaiting;
            }
        }

        /// <summary>
        /// Zero updates the label to "$0" at once. Any other value is stored now, but the label
        /// follows one second later through CapNhatGa, so reads during that second already return
        /// the new amount.
        /// </summary>
        public double TienGa
        {
            set
            {
                if (value == 0)
                {
                    this.tienGa = value;
                    _txtGa.text = "$0";
                }
                else
                {
                    this.tienGa = value;
                    StartCoroutine(CapNhatGa());
                }
            }
            get
            {
                return tienGa;
            }
        }

        #region Xu li hien thi tien ga
        /// <summary>
        /// Reads the field when the delay ends, so several quick assignments all end up showing the
        /// last value.
        /// </summary>
        IEnumerator CapNhatGa()
        {
            yield return new WaitForSeconds(1f);
            _txtGa.text = string.Format("${0}", Commons.GetFriendlyNumber(tienGa));
        }
        #endregion

        #region Xu ly ngoai le
        /// <summary>
        /// Everything below depends on the shared connection. Without one the component loads the
        /// login scene and returns before it registers listeners or builds the card pool.
        /// </summary>
        void Awake()
        {
            Application.runInBackground = true;
            isLoadGameDone = false;
            if (Scripts.Network.ConnectionManager.IsInitialized) {
                sfs = Scripts.Network.ConnectionManager.Connection;
            }
            else
            {
                SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
                return;
            }
            // These listeners stay on the shared connection until reset() removes all of them
            // before a scene change.
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
            sfs.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            // The room variable decides which cash variable is read for users who join later
            // ("gold" reads PARS_USER_CASH, anything else PARS_USER_CASH_S).
            currencyCode = sfs.LastJoinedRoom.GetVariable("currencyCode").GetStringValue();

            mainAudioSource = this.GetComponent<AudioSource>();
            SettingDialog.audioSourceList = new List<AudioSource>() { mainAudioSource };

            #region modal
            PanelModal = ModalPanel.Instance();
            PanelModal.Style = ModelStyle.DEFAULT;
            PanelModal.Opacity = 0.2f;
            SettingDialog.Instance().Style = ModelStyle.MAU_XAM;
			#endregion

            InviteManager inviteManager = GameObject.FindGameObjectWithTag("InviteManager").GetComponent<InviteManager>();
            inviteManager.GameName = "Casino_Chan";
            GetUserInfoInGame getUserInfoInGame = GameObject.FindGameObjectWithTag("UserInfoInGame").GetComponent<GetUserInfoInGame>();
            getUserInfoInGame.GameName = "Casino_Chan";

            Dock.SetActive(false);
            DockCard.SetActive(false);
			// Every seat starts hidden and not ready; slot 0 is turned on again below for the
			// local user.
			for (int i = 0; i < ListPlayers.Length; i++) {
				ListPlayers[i].IsReady = false;
				ListPlayers[i].SetActive(false);
				ListPlayers[i].CurrencyCode = currencyCode;
			}
            ListCards = new GameObject[100];
            // Each Card gets CardId equal to its array index, which is what lets the integer card
            // ids from the server index ListCards.
            for (int i = 0; i < 100; i++) {
                ListCards[i] = (GameObject)GameObject.Instantiate(Resources.Load("Prefaps/Chan/ChanCard"));
                ListCards[i].name = "card_" + i;
                ListCards[i].transform.SetParent(ListCardGroup.transform);
                ListCards[i].transform.position = _posDock;
                ListCards[i].transform.localScale = _cardScale;

                Card c = ListCards[i].GetComponent<Card>();
                c.CardId = i;
                ListCards[i].SetActive(false);
            }
            _gameState = GameState.WAITING;
            _lastWinner = 0;
			_numberOfPlayer = 1;
            _numberOfReadyPlayer = 0;
            cmd = string.Empty;
            lastCmd = string.Empty;
            lastPlayerId = 0;
			
			// The local player starts with index -1; UpdateOwner later sets the real server index
			// from the snapshot.
			ListPlayers[0].SetActive(true);
			ListPlayers[0].SetPlayerInfo(sfs.MySelf, false);
			ListPlayers[0].SetPlayerExtraInfo(-1, 0d);

            // The queue pump starts before the enter-room request, so early responses are kept in
            // eventList until isLoadGameDone turns true.
            eventList = new List<QueueEvent>();
            StartCoroutine(DoQueueCommand());

			// The server answers with GAME_STATE, which ResponseReceived passes straight to
			// LoadCurrentGame.
			PlayerEnterRoom();
            googleAnalytics.LogScreen(sfs.CurrentZone);
        }

		/// <summary>
		/// Drives the countdown rings. Nothing ticks in WAITING. Elsewhere _timeRemain wraps back
		/// to the full time once it goes below zero: with TimeWaiting 15, a frame that brings it to
		/// -0.02 restarts it at 15.
		/// </summary>
		void Update(){
			if (_gameState == GameState.WAITING) 
				return;
			
			_timeRemain -= Time.deltaTime;
			if (_timeRemain < 0) _timeRemain = TimeWaiting;

            if (!(_gameState == GameState.PLAYING || _gameState == GameState.FINISH))
                return;

			// dem gio cho lat bai
			if (ListPlayers[0].CardInHand.Count<20 && _gameState != GameState.FINISH && PlayerState!= PLAYER_STATE.TURN) {
				// The card ring is shown only while the local hand holds fewer than 20 cards, the
				// hand is not finished and the state is not TURN.
				Commons.TimerCountDown(ListCards[turningCard].GetComponent<Card>().ProgressTimer, TimeWaiting, _timeRemain);
			}
			// dem gio cho
			if (PlayerState == PLAYER_STATE.CHIU || PlayerState == PLAYER_STATE.CHO_U) {
				ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
			}else{
				Commons.TimerCountDown(ListPlayers[_currentPlayerClient].progressTimer, TimeWaiting, _timeRemain);
			}
		}

		/// <summary>
		/// Pumps SmartFox's queued events, so every listener above fires during FixedUpdate on the
		/// main thread.
		/// </summary>
		void FixedUpdate(){
			if (sfs != null)
            {
				sfs.ProcessEvents();
			}
		}

        /// <summary>
        /// Failed responses (status false) show the server message and restore the buttons that the
        /// local click had hidden. Successful CASINO_MESSAGE, GAME_STATE and PLAYER_LEAVE responses
        /// are handled at once; every other successful response is queued.
        /// </summary>
        private void ResponseReceived(BaseEvent evt)
        {
            String cmd = (String)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            if (pars.GetBool("status") == false)
            {
                string errorMessage = pars.GetUtfString(Constants.PARS_MESSAGE);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    StartCoroutine(Commons.ShowMessage(errorMessage, new Vector3(0, 0), 3f));
                }
                if (cmd == null) return;
                switch (cmd)
                {
                    case Commands.PLAYER_READY:
                        StartCoroutine(EnableBackButton(true, 0.5f));
                        break;

                    // A failed room entry drops the listeners and returns to the casino game
                    // scene.
                    case Commands.PLAYER_ENTER_ROOM://chan not process
                        reset();
                        AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
                        break;

                    case Commands.PLAYER_ERROR:
                        PlayerError(pars);
                        break;

                    case Commands.PLAYER_EAT_CARD:
                        // Re-shows the buttons for the current state after a rejected eat,
                        // following the same rules as the CurrentPlayer setter.
                        if (!ListPlayers[0].LoiDuoiNoc && _currentPlayerClient == 0)
                        {
                            if (PlayerState == PLAYER_STATE.GET)
                            {
                                _btnAnBai.SetActive(true);
                                _btnBocBai.SetActive(true);
                            }
                            else if (PlayerState == PLAYER_STATE.OPEN)
                            {
                                if (_cardRemain > 1)
                                {
                                    _btnAnBai.SetActive(true);
                                    _btnDuoi.SetActive(true);
                                }
                            }
                        }
                        break;
                    case Commands.PLAYER_THROW_CARD:
                        // A rejected throw brings the throw button back so the player can choose
                        // again.
                        if (!ListPlayers[0].LoiDuoiNoc && _currentPlayerClient == 0)
                        {
                            _btnDanhBai.SetActive(true);
                        }
                        break;
                    case Commands.PLAYER_U:
                        break;
                    case Commands.PLAYER_BO_U:
                        break;
                }
                return;
            }
            // GAME_STATE must bypass the queue: the queue only runs once isLoadGameDone is true,
            // and only LoadCurrentGame sets that. For PLAYER_LEAVE, a confirmed leave while
            // WAITING or while the local player is not ready leaves immediately; otherwise the
            // request stays registered in regLeave and the back button is re-enabled.
            if (cmd == "CASINO_MESSAGE") {
                string title = pars.GetUtfString("title");
                string message = pars.GetUtfString("message");
                PanelModal.Show(message, title, false, "Đóng", null);
            } else if (cmd == "GAME_STATE") {
                LoadCurrentGame(pars);
            }else if (cmd == Commands.PLAYER_LEAVE)
            {
                //chuyen vao room thi bo qua ko hien thi dong nay:)
                regLeave = pars.GetBool(Constants.PARS_IS_LEAVE);
                //truong hop: nguoi choi chua san sang, hoac ch bat dau van moi, thi cho phep thoat ra ngay
                if (regLeave && (_gameState == GameState.WAITING || !ListPlayers[0].IsReady))
                    ForceLeaveRoom();
                else
                    _btnBack.GetComponent<Button>().interactable = true;
            } else {
                // Queued with its params. DoCommand reads the fields later, after every earlier
                // command has finished.
                QueueEvent e = new QueueEvent(cmd, pars);
                eventList.Add(e);
            }
        }

        #endregion
        #region Xu ly EVENTS
        private void OnConnectionLost(BaseEvent evt)
        {
            // Listeners are removed before the scene change so the shared connection stops calling
            // into this component.
            reset();
			AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        private void OnConnectionResume(BaseEvent evt)
        {
            // After a reconnect the full table snapshot is requested again through the normal
            // GAME_STATE path.
            PlayerEnterRoom();
        }

        private void OnConnectionRetry(BaseEvent evt)
        {
            Waiting.Start();
        }

        private void OnPublicMessage(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            String pMessage = (string)evt.Params["message"];
            SFSObject data = (SFSObject)evt.Params["data"];
            bool isIcon = data.GetBool("isIcon");
            // The lookup never returns a negative value; when no seat matches it returns a
            // fallback slot. The name comparison that follows is what detects a sender who is not
            // seated, and that sender's text is shown at the top of the screen.
            int idx = GetPlayerIndex(sender.Name, false);
            if (idx < 0 || ListPlayers[idx].UserName != sender.Name) {
                Vector3 pos = new Vector3(0, 4);
                StartCoroutine(Commons.ShowMessage(pMessage, pos, 3f));
            } else {
                if (isIcon) {
                    _animator.transform.position = Commons.CenterPosOfRectTransform(ListPlayers[idx].imgAvatar.GetComponent<RectTransform>());
                    // For icon messages the message text is used as an animator trigger name,
                    // played over the sender's avatar.
                    _animator.SetTrigger(pMessage);
                } else StartCoroutine(Commons.ShowChat(pMessage, ListPlayers[idx].gameObject, 2));
            }
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            StartCoroutine(OnUserEnterRoomDelay(evt));
        }

        /// <summary>
        /// Waits until no other join or game start is running, then holds _starting itself, so seat
        /// placement never interleaves with GameStart or a ready command.
        /// </summary>
        IEnumerator OnUserEnterRoomDelay(BaseEvent evt)
        {
            while (_starting)   {
                yield return new WaitForSeconds(0.1f);
            }
            _starting = true;
            bool exist = false;
            User user = (User)evt.Params[Constants.PARS_USER];
            // iMax ends as the largest Index on any slot, and a newcomer is given iMax + 1. For
            // example, with local 0 and one opponent at 1, the new user gets index 2.
            int iMax = 0;
            for (int i = 0; i < ListPlayers.Length; i++)
            {
                if (iMax < ListPlayers[i].Index) {
                    iMax = ListPlayers[i].Index;
                }
                if (ListPlayers[i].UserName == user.Name)
                {
                    if (!ListPlayers[i].IsActive())
                    {
                        ListPlayers[i].SetActive(true);
                    }
                    exist = true;
                }
            }
            if (!exist) {
                // While WAITING the newcomer goes through ThemPlayer, so the seat layout follows
                // the player count. During a game the newcomer takes the first free slot and
                // _xepLaiPlayer forces a full rebuild on the next player list.
                if (_gameState == GameState.WAITING) {
                    double cash = 0d;
                    if ("gold".Equals(currencyCode)) {
                        cash = user.GetVariable(Constants.PARS_USER_CASH).GetDoubleValue();
                    } else {
                        cash = user.GetVariable(Constants.PARS_USER_CASH_S).GetDoubleValue();
                    }
                    ThemPlayer(
                        user.GetVariable(Constants.PARS_USER_ID).GetStringValue(),
                        user.Name,
                        iMax + 1,
                        cash, 0,
                        user.GetVariable(Constants.PARS_USER_AVATAR).GetStringValue(),
                        string.Empty,
                        user.GetVariable(Constants.PARS_DISPLAY_NAME).GetStringValue(),
                        user.GetVariable(Constants.PARS_USER_SEX).GetIntValue(),
                        user.GetVariable(Constants.PARS_USER_VIP).GetIntValue(),
                        user.GetVariable(Constants.PARS_USER_STAR).GetDoubleValue(),
                        false
                    );
                } else {
                    _xepLaiPlayer = true;
                    for (int i = 0; i < 4; i++) {
                        if (!ListPlayers[i].IsActive())
                        {
                            ListPlayers[i].SetActive(true);
                            ListPlayers[i].SetPlayerInfo(user, false);
                            ListPlayers[i].SetPlayerExtraInfo(iMax + 1, 0);
                            break;
                        }
                    }
                }
            }
            // The ready button appears only while WAITING and only once at least two seats are
            // active.
            if (NumberOfActivePlayer > 1) {
                if (_gameState == GameState.WAITING && !_btnReady.gameObject.activeSelf) {
                    _btnReady.gameObject.SetActive(true);
                }
            }
            _starting = false;
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            StartCoroutine(OnUserExitRoomDelay(evt));
        }

        IEnumerator OnUserExitRoomDelay(BaseEvent evt)
        {
			// A user leaving during a game who was not ready is removed at once and the handler
			// ends. Ready players continue below and are removed only after _finishing clears,
			// that is after the result handling of the hand.
			User user = (User)evt.Params["user"];
			// chan khi dang choi
			if (_gameState != GameState.WAITING) {
                //Kiem tra xem ko phai player threa
                bool isLeaving = false;
				for (int i = 0; i < 4; i++) {
					if (ListPlayers[i].UserName.Equals(user.Name)) {
                        if (!ListPlayers[i].IsReady) {
                            isLeaving = true;
                            ListPlayers[i].LeaveRoom();
                        }
						break;
					}
				}
                if (NumberOfActivePlayer < 2 && _btnReady.activeSelf) {
                    _btnReady.SetActive(false);
                }
                if (isLeaving) 
                    yield break;
			}else{
				// In WAITING only the current seat's ring is cleared here.
				ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
			}
            // When the local user is the one leaving, listeners are dropped and the lobby scene
            // loads.
            if (user == sfs.MySelf)
                ForceLeaveRoom();
            while (_finishing)
            {
                yield return new WaitForSeconds(0.1f);
            }
            _finishing = true;
			// Removes the leaver, then lowers every larger server index by one so the indices stay
			// contiguous. For example, with indices 0,1,2,3 and leaver 1, the seats at 2 and 3
			// become 1 and 2.
			if (user != sfs.MySelf) {// Kiem tra xem may dang tinh _currentPlayer
                int leaverIdx = -1;
				for (int i = 0; i < 4; i++) {
					if(ListPlayers[i].UserName == user.Name) {
						leaverIdx = ListPlayers[i].Index;
						ListPlayers[i].LeaveRoom();
						_numberOfPlayer--;
						break;
					}
				}
				// xep lai thu tu player
				for (int i = 0; i < 4; i++) {
					if(ListPlayers[i].Index > leaverIdx) {
						ListPlayers[i].Index --;
					}
				}
				// Re-centres the remaining opponents. With two players, the single opponent moves
				// to the top slot. With three, the empty side slot is filled from the top slot, so
				// slots 0, 1 and 3 are used, matching ThemPlayer.
				switch (_numberOfPlayer) {
				case 2:
					if(ListPlayers[1].Index == -1) {
						ListPlayers[2].SetActive(true);
						ListPlayers[2].CopyPlayerInfo(ListPlayers[3]);
						ListPlayers[3].LeaveRoom();
					}else if (ListPlayers[3].Index == -1){
						ListPlayers[2].SetActive(true);
						ListPlayers[2].CopyPlayerInfo(ListPlayers[1]);
						ListPlayers[1].LeaveRoom();
					}
					break;

				case 3:
					if (ListPlayers[1].Index == -1) {
						ListPlayers[1].SetActive(true);
						ListPlayers[1].CopyPlayerInfo(ListPlayers[2]);
						ListPlayers[2].LeaveRoom();
					}else if (ListPlayers[3].Index == -1) {
						ListPlayers[3].SetActive(true);
						ListPlayers[3].CopyPlayerInfo(ListPlayers[2]);
						ListPlayers[2].LeaveRoom();
					}
					break;
				}
                if (NumberOfActivePlayer < 2 && _btnReady.activeSelf) {
                    _btnReady.SetActive(false);
                }
            }
            _finishing = false;
        }
        #endregion

        #region CALL EVENTS

        /// <summary>
        /// Drops all listeners first, then loads the lobby scene.
        /// </summary>
        public void ForceLeaveRoom()
        {
            reset();
            AutoFade.LoadLevel(GameConfig.SCENE_CASINO_LOBBY);
        }

		/// <summary>
		/// A ready player in a running hand is asked to confirm, and the answer is sent as a
		/// registration to leave when the hand ends. Otherwise the back button is disabled and a
		/// leave request is sent; the reply handled in ResponseReceived decides whether to leave
		/// now.
		/// </summary>
		public void PlayerLeaveRoom(){
            if (ListPlayers[0].IsReady && _gameState != GameState.WAITING)
            {
                string messageConfirm = "Bạn muốn rời khỏi bàn khi hết ván?";
                PanelModal.Show(messageConfirm, string.Empty, false, "Đúng vậy", "Để nghĩ lại",
                    new UnityEngine.Events.UnityAction(RegLeaveOk_OnClick),
                    new UnityEngine.Events.UnityAction(RegLeaveCancel_OnClick)
                    );
            }
            else
            {
                _btnBack.GetComponent<Button>().interactable = false;
                ISFSObject pars = SFSObject.NewInstance();
                pars.PutBool(Constants.PARS_IS_LEAVE, true);
                sfs.Send(new ExtensionRequest(Commands.PLAYER_LEAVE, pars, sfs.LastJoinedRoom));
            }		
		}

        /// <summary>
        /// Confirms the end-of-hand leave. The server's PLAYER_LEAVE reply then sets regLeave.
        /// </summary>
        void RegLeaveOk_OnClick()
        {
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutBool(Constants.PARS_IS_LEAVE, true);
            sfs.Send(new ExtensionRequest(Commands.PLAYER_LEAVE, pars, sfs.LastJoinedRoom));
        }

        /// <summary>
        /// Clears the local flag and tells the server to cancel the registration.
        /// </summary>
        void RegLeaveCancel_OnClick()
        {
            regLeave = false;
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutBool(Constants.PARS_IS_LEAVE, false);
            sfs.Send(new ExtensionRequest(Commands.PLAYER_LEAVE, pars, sfs.LastJoinedRoom));
        }

		/// <summary>
		/// Returns early when already cleared, so callers that need a full reset set _isBoardClear
		/// to false first. All 100 cards go back to the dock position, upright, unselectable and
		/// hidden.
		/// </summary>
		public void ClearBoard(){
			if (_isBoardClear)
				return;
			for (int i= 0; i<100; i++) {
				ListCards[i].transform.position = _posDock;
				ListCards[i].transform.localRotation = Quaternion.identity;
				Card c = ListCards[i].GetComponent<Card>();
				c.CanSelect = false;
				ListCards[i].SetActive(false);
				// Only the turning card gets its scale restored here; the other cards get their
				// scale set again when they are laid out.
				if(i == turningCard){
					ListCards[i].transform.localScale = _cardScale;
				}
			}

			Dock.gameObject.SetActive(false);
			DockCard.gameObject.SetActive(false);
			_txtCardRemain.gameObject.SetActive(false);
			ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
			_isBoardClear = true;
		}

        /// <summary>
        /// Removes every listener on the shared connection. It is called before each scene load so
        /// the destroyed component gets no more callbacks.
        /// </summary>
        private void reset()
        {
            if (sfs != null)
            {
                sfs.RemoveAllEventListeners();
            }
        }

        /// <summary>
        /// Runs for the life of the component. Each frame it waits for the previous DoCommand
        /// coroutine, then starts the head of the queue and removes it, so commands run strictly in
        /// arrival order. Handlers that start an animation without yielding on it can still overlap
        /// with later commands.
        /// </summary>
        IEnumerator DoQueueCommand()
        {
            while (true)
            {
                if (eventList.Count > 0 && isLoadGameDone)
                {
                    if (eventProcess != null) {
                        yield return eventProcess;
                    }
                    eventProcess = StartCoroutine(DoCommand(eventList[0].Command, eventList[0].Params));
                    eventList.RemoveAt(0);
                }
                yield return null;
            }
        }

        /// <summary>
        /// lastPlayerId records the slot that was current before this command changes it. After the
        /// switch, any command that carries an audio key plays that clip, whatever the command was.
        /// </summary>
        IEnumerator DoCommand(String command, SFSObject pars)
        {
            lastCmd = cmd;
            lastPlayerId = _currentPlayerClient;
            cmd = command;
            switch (command)
            {
                case Commands.PLAYER_READY:
                    // A ready change waits until no join or result handling is in progress, so
                    // seat indices are stable when the player is looked up.
                    while (_starting || _finishing) {
                        yield return new WaitForSeconds(0.1f);
                    }
                    StartCoroutine(EnableBackButton(true, 1.5f));

                    string userName = pars.GetUtfString(Constants.PARS_USER_NAME);
                    bool isReady = pars.GetBool(Constants.PARS_IS_READY);
                    // Mapped with readyOnly false because this player may not be ready yet.
                    int playerIndex = GetPlayerIndex(pars.GetInt(Constants.PARS_PLAYER_INDEX), false);

                    if (sfs.MySelf.Name.Equals(userName))//xu li player va ban co
                    {
                        if (_btnXemNoc.activeSelf)
                        {
                            _btnXemNoc.SetActive(false);
                        }
                        ListPlayers[0].IsReady = isReady;
                        if (isReady)
                        {
                            _btnReady.GetComponentInChildren<Text>().text = "HUỶ SẴN SÀNG";
                        }
                        else
                        {
                            _btnReady.GetComponentInChildren<Text>().text = "SẴN SÀNG";
                        }
                        // Forces ClearBoard to run even if the board was already marked clear, so
                        // the previous hand's cards disappear when the local player readies.
                        _isBoardClear = false;
                        ClearBoard();
                    }
                    else
                    {
                        if (!_btnReady.gameObject.activeSelf)
                        {
                            _btnReady.gameObject.SetActive(true);
                        }
                        ListPlayers[playerIndex].IsReady = isReady;
                    }

                    break;

                case Commands.GAME_START:

                    // Awaited, so no later command runs until dealing, hand sorting and the start
                    // of play have finished.
                    yield return StartCoroutine(GameStart(pars));
                    break;

                case Commands.XEP_BAI://no se goi khi chan
                    // Replaces the local hand order and redraws it at once, without the staggered
                    // animation.
                    ListPlayers[0].CardInHand = pars.GetIntArray(Constants.PARS_CARD_IN_HAND).ToList();
                    XepLai();
                    break;
                case Commands.NEXT_PLAYER:
                    if (_btnU.activeSelf)
                    {
                        _btnU.SetActive(false);
                        _btnBoU.SetActive(false);
                    }
                    if (_btnChiu.activeSelf)
                    {
                        _btnChiu.SetActive(false);
                        _btnBoChiu.SetActive(false);
                    }

                    // PlayerState still holds the previous state here, so this decides the sound
                    // from the state being left. It is updated on the next lines, and
                    // CurrentPlayer comes last so its setter sees the new state.
                    if (PlayerState != PLAYER_STATE.TURN && PlayerState != PLAYER_STATE.CHO_U && PlayerState != PLAYER_STATE.CHIU)
                    {
                        Commons.SoundPlay(this, Audios.AUDIO_DUOI, mainAudioSource);
                    }

                    TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);
                    PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
                    CurrentPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);

                    if (_currentPlayerClient == 0 && HuongDan)
                    {//Huong dan danh bai
                        GoiY();
                    }
                    
                    break;

                case Commands.OPEN_CARD://NOC
                    // The server's remaining time restarts the countdown before the drawn card is
                    // shown.
                    TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);
                    OpenCard(pars);
                    break;

                case Commands.PLAYER_THROW_CARD:
                    PlayerThrowCard(pars);
                    break;
                case Commands.GAME_CONTINUE:
                    GameContinue(pars);
                    break;
                case Commands.PLAYER_EAT_CARD:
                    PlayerEatCard(pars);
                    Commons.SoundPlay(this, Audios.AUDIO_AN_BAI, mainAudioSource);
                    break;
                case Commands.PLAYER_CHO_CHIU:
                    PlayerChoChiu(pars);
                    break;
                case Commands.PLAYER_HUY_CHIU:
                    PlayerHuyChiu(pars);
                    break;
                case Commands.PLAYER_CHIU:
                    PlayerChiu(pars);
                    break;
                case Commands.PLAYER_CHO_U:
                    PlayerChoU(pars);
                    break;
                case Commands.GOP_GA:
                    yield return StartCoroutine(GopGa(pars));
                    break;
                case Commands.CHIA_GA:

                    yield return StartCoroutine(ChiaGa(pars));
                    break;
                case Commands.PLAYER_FULL_WIN://CHAN
                    // Setting FINISH first lets the wait loop in PlayerFullWin pass at once,
                    // because that loop waits for PLAYING or FINISH.
                    _gameState = GameState.FINISH;
                    yield return StartCoroutine(PlayerFullWin(pars));
                    break;
                case Commands.GAME_RESULT://CHAN
                    yield return StartCoroutine(GameResult(pars));
                    break;
                case Commands.GAME_FINISH://CHAN
                    // Not awaited: GameFinished waits on its own for any ANIMATION state to end,
                    // so later queued commands can run meanwhile.
                    StartCoroutine(GameFinished(pars));
                    break;

                case Commands.XEM_NOC:
                    XemNoc(pars);
                    break;

                case Commands.PLAYER_EARN_EXP:
                    yield return StartCoroutine(PlayerEarnExp(pars));
                    break;

                case Commands.PLAYER_CHANGE_CASH:
                    PlayerChangeCash(pars);
                    break;

                case Commands.FORCE_LEAVE:
                    ForceLeaveRoom();
                    break;

                case Commands.ONLINE_GIFT_START:
                    OnlineGiftStart(pars);
                    break;

                case "PLAYER_CHANGE_STATE":
                    UserFriends.UpdateFriendState(pars.GetUtfString("userId"), pars.GetInt("state"));
                    break;
                case Commands.FRIEND_REQUEST_NOTIFY:
                    UserFriends.AddFriendRequest(pars.GetUtfString("userId"),
                        pars.GetUtfString("username"),
                        pars.GetUtfString("displayName"),
                        pars.GetFloat("star"),
                        pars.GetUtfString("avatar"),
                        pars.GetInt("state"));
                    break;
                case Commands.USER_RELATIONSHIP_UPDATE:
                    UserFriends.ChangeUserRelation(pars.GetUtfString("userId"), pars.GetInt("action"));
                    break;
                case "COMMON_REQUEST":
                    break;
            }

            // Any command can carry an extra clip name, played after its own handling.
            if (pars.ContainsKey(Constants.PARS_AUDIO))
            {
                Commons.SoundPlay(this, pars.GetUtfString(Constants.PARS_AUDIO), mainAudioSource);
            }
            yield return null;
        }
		#endregion

        #region cac ham xu ly phu
        /// <summary>
        /// Acts only when the button is currently in the opposite state. If it is already at the
        /// target, nothing happens and no delay is spent.
        /// </summary>
        IEnumerator EnableBackButton(bool isEnable, float timeDelay)
        {
            if (_btnBack.GetComponent<Button>().interactable == !isEnable)//NOT XOR
            {
                yield return new WaitForSeconds(timeDelay);
                _btnBack.GetComponent<Button>().interactable = isEnable;
            }
        }

        /// <summary>
        /// Marks hint cards in the local hand. A temporary copy of DockCard is used only to get a
        /// Card whose CardId is turningCard, so its name and value can be read; the copy is
        /// destroyed at the end.
        /// </summary>
        private void GoiY()
        {
            GameObject cardNull = Instantiate(DockCard);
            Card cardNullInfo = cardNull.GetComponent<Card>();
            cardNullInfo.CardId = turningCard;

            Card cardA, cardB;
            bool isWasSelected = false;
            // First pass, from the end of the hand: only the last card whose name equals the
            // turning card's is marked, and every other card is unmarked.
            for (int i = ListPlayers[0].CardInHand.Count - 1; i >= 0; i--)
            {
                cardA = ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>();
                if (!isWasSelected && cardA.GetName == cardNullInfo.GetName)
                {
                    isWasSelected = true;
                    cardA.WasSelected = true;
                }
                else
                {
                    cardA.WasSelected = false;
                }
            }
            if (!isWasSelected)
            {
                // Second pass, used only when no name matched: adjacent cards of equal value are
                // skipped as a pair, and every remaining card with the turning card's value is
                // marked. For example, values 3,3,5,7 with turning value 5 skip the 3s and mark
                // the 5.
                for (int i = 0; i < ListPlayers[0].CardInHand.Count; i++)
                {
                    cardA = ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>();
                    if (i < ListPlayers[0].CardInHand.Count - 1)
                    {
                        cardB = ListCards[ListPlayers[0].CardInHand[i + 1]].GetComponent<Card>();
                        if (cardB.CardValue == cardA.CardValue)
                        {
                            // Together with the loop's own increment, this skips both cards of the
                            // pair.
                            i++;
                            continue;
                        }
                    }

                    if (cardA.CardValue == cardNullInfo.CardValue)
                    {
                        isWasSelected = true;
                        cardA.WasSelected = true;
                    }
                    else
                        cardA.WasSelected = false;
                }
            }
            Destroy(cardNull);
        }

        /// <summary>
        /// Plays the dealing animation with throwaway copies; the real hand is drawn later by
        /// XepBai. Forty face-down copies go round-robin to the four seat positions in 10 rounds,
        /// each round turned another 17 degrees.
        /// </summary>
        private IEnumerator ChiaBai(int firstCard)
        {
            int round = 10;
            List<List<GameObject>> listCardNull = new List<List<GameObject>>() {
				new List<GameObject>(),
				new List<GameObject>(),
				new List<GameObject>(),
				new List<GameObject>()
			};

            yield return new WaitForSeconds(0.2f);
            Commons.SoundPlay(this, Audios.AUDIO_CHIA_BAI, mainAudioSource);
            float timeDelay = 0.06f;
            GameObject cardNull;
			for (int i= 0; i<round*4; i++) {
				cardNull = Instantiate(DockCard);
				// Pile index i % 4 is a screen position in _posChiaBai, not a player.
				listCardNull[i %4].Add(cardNull);
				cardNull.transform.SetParent(PanelChiaBai.transform);
				cardNull.transform.position = DockCard.transform.position;
				cardNull.transform.localScale = DockCard.transform.localScale;
				cardNull.transform.Rotate(new Vector3(DockCard.transform.rotation.x, DockCard.transform.rotation.y, DockCard.transform.rotation.z - 17 * (i/4)));
				StartCoroutine(Commons.MoveObjectToPos(cardNull, _posChiaBai[i % 4], _scaleDistributeCard, timeDelay, true, false));

				yield return new WaitForSeconds(timeDelay);
			}
            timeDelay = 0.5f;
            yield return new WaitForSeconds(timeDelay);
            // Piles at unused positions slide further out and shrink: with two players the right
            // and left piles, with three the top pile.
            if (_numberOfReadyPlayer == 2)
            {
                foreach (GameObject go in listCardNull[1])
                    StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[1].x + 1, _posChiaBai[1].y), new Vector3(0.1f, 0.1f), timeDelay, true, true));
                foreach (GameObject go in listCardNull[3])
                    StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[3].x - 1, _posChiaBai[3].y), new Vector3(0.1f, 0.1f), timeDelay, true, true));
            }
            else if (_numberOfReadyPlayer == 3)
            {
                foreach (GameObject go in listCardNull[2])
                    StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[2].x, _posChiaBai[2].y + 1), new Vector3(0.1f, 0.1f), timeDelay, true, true));
            }
            timeDelay += 0.2f;
            yield return new WaitForSeconds(timeDelay);

            Commons.SoundPlay(this, Audios.AUDIO_XEP_BAI, mainAudioSource);
			// A face-up copy of the first card appears below the dock, then moves under the last
			// winner's pile and joins that pile's list so it is destroyed with the rest.
			cardNull = Instantiate(ListCards[firstCard]);
			cardNull.transform.SetParent(PanelChiaBai.transform);
			cardNull.transform.position = new Vector3(0, _openCardPaddingTop);
			cardNull.transform.localScale = ListCards[0].transform.localScale;
			cardNull.SetActive(true);

            timeDelay = 0.8f;
            yield return new WaitForSeconds(timeDelay);
            
            int lastWinner = GetPlayerIndex(_lastWinner, true);
			timeDelay = 0.5f;
			StartCoroutine(Commons.MoveObjectToPos(cardNull, 
				new Vector2(_posChiaBai[lastWinner].x, _posChiaBai[lastWinner].y + _openCardPaddingTop),
				DockCard.transform.localScale, timeDelay, true));
			listCardNull[lastWinner].Add(cardNull);
			yield return new WaitForSeconds(timeDelay + 0.2f);

			timeDelay = 0.8f;
			// With two or four players the whole panel turns toward the current player by 90
			// degrees per slot of difference, kept within -180 to 180. For example, current slot 0
			// and winner slot 3 give -270, which becomes +90.
			if (_numberOfReadyPlayer == 2 || _numberOfReadyPlayer == 4) {
				if (_currentPlayerClient != lastWinner)
				{
					// chuyen ve dung huong player
					float rotateDock = 90 * (_currentPlayerClient - lastWinner);
					if (rotateDock > 180) 
						rotateDock -= 360;
					else if (rotateDock < -180) 
						rotateDock += 360;

					StartCoroutine(Utils.Rotate(PanelChiaBai, rotateDock, timeDelay));
				}
            }else{
				// With three players the piles move between positions 0, 1 and 3 instead, taking
				// 1.5 s. The revealed card lands 1.3 below its new pile's centre.
				timeDelay = 1.5f;
				int playerDelta = _currentPlayerClient - lastWinner;
				float paddingTopRotate = -1.3f;

				// player 3 - Left
				if (playerDelta == -1 || playerDelta == -2 || playerDelta == 3){
					// luot 1
					foreach (GameObject go in listCardNull[0]) {
						// playerDelta values -1, -2 and 3 take this route; every other non-zero
						// difference takes the next branch, and 0 moves nothing.
						if (go == cardNull)
							StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[3].x, paddingTopRotate + _posChiaBai[3].y), _scaleDistributeCard, timeDelay, true));
						else
							StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[3], _scaleDistributeCard, timeDelay, true));
					}
					// luot 2
					foreach (GameObject go in listCardNull[3]) {
                        if (go == cardNull)
                            StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[1].x, paddingTopRotate + _posChiaBai[1].y), _scaleDistributeCard, timeDelay, true));
                        else
                            StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[1], _scaleDistributeCard, timeDelay, true));
                    }
					// luot 3
					foreach (GameObject go in listCardNull[1]) {
                        if (go == cardNull)
                            StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[0].x, paddingTopRotate + _posChiaBai[0].y), _scaleDistributeCard, timeDelay, true));
                        else
                            StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[0], _scaleDistributeCard, timeDelay, true));
                    }
                }// player1 - Right
                else if (playerDelta != 0){
					// luot 1
					foreach (GameObject go in listCardNull[0]) {
                        if (go == cardNull)
                            StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[1].x, paddingTopRotate + _posChiaBai[1].y), _scaleDistributeCard, timeDelay, true));
                        else
                            StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[1], _scaleDistributeCard, timeDelay, true));
                    }
					// luot 2
					foreach (GameObject go in listCardNull[1]) {
                        if (go == cardNull)
                            StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[3].x, paddingTopRotate + _posChiaBai[3].y), _scaleDistributeCard, timeDelay, true));
                        else
                            StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[3], _scaleDistributeCard, timeDelay, true));
                    }
					// luot 3
					foreach (GameObject go in listCardNull[3]) {
                        if (go == cardNull)
                            StartCoroutine(Commons.MoveObjectToPos(go, new Vector3(_posChiaBai[0].x, paddingTopRotate + _posChiaBai[0].y), _scaleDistributeCard, timeDelay, true));
                        else
                            StartCoroutine(Commons.MoveObjectToPos(go, _posChiaBai[0], _scaleDistributeCard, timeDelay, true));
                    }
                }
            }
			// Waits for the last moves, destroys every copy that still exists, then sets
			// CARD_SORTING, the state GameStart polls for.
			yield return new WaitForSeconds(timeDelay + 0.25f);

			for (int j = 0; j < 4; j++) {
				foreach (GameObject go in listCardNull[j]) {
					if (go != null)
						Destroy (go);
				}
			}
            _gameState = GameState.CARD_SORTING;
        }

		/// <summary>
		/// Fans the local hand over the avatar with one card added every 0.02 s. The step is 12.2
		/// degrees, or 11.8 for 20 cards, and the fan is centred: for 19 cards it runs from +109.8
		/// to -109.8 degrees.
		/// </summary>
		private IEnumerator XepBai(){
			int soLuong = ListPlayers[0].CardInHand.Count;
			float stepRotate = 12.2f;
			
			if(soLuong == 20){ stepRotate = 11.8f; }
			float rotateStart = stepRotate * (soLuong - 1) / 2;
			
			float timeDelay = 0.02f;
			for(int i=0;i<soLuong;i++)
			{
				ListCards[ListPlayers[0].CardInHand[i]].transform.localRotation = Quaternion.identity;
				ListCards[ListPlayers[0].CardInHand[i]].transform.Rotate(new Vector3(0, 0, rotateStart - stepRotate * i));
                ListCards[ListPlayers[0].CardInHand[i]].transform.position = ListPlayers[0].imgAvatar.transform.position;
                // Moving each card last in sibling order in hand order makes later cards draw on
                // top of earlier ones.
                ListCards[ListPlayers[0].CardInHand[i]].transform.SetAsLastSibling();

                ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>().CanSelect = true;
				ListCards[ListPlayers[0].CardInHand[i]].SetActive(true);

                //--------
                ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>().WasSelected = false;
                ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>().ProgressTimer.fillAmount = 0;
                yield return new WaitForSeconds(timeDelay);
			}
		}

        /// <summary>
        /// Same fan layout as XepBai, but applied in one frame and keeping each card's hint mark.
        /// </summary>
        private void XepLai()
        {
            int soLuong = ListPlayers[0].CardInHand.Count;
            float stepRotate = 12.2f;
            if (soLuong == 20)
            {
                stepRotate = 11.8f;
            }
            float rotateStart = stepRotate * (soLuong - 1) / 2;
            for (int i = 0; i < soLuong; i++)
            {
                ListCards[ListPlayers[0].CardInHand[i]].transform.localRotation = Quaternion.identity;
                ListCards[ListPlayers[0].CardInHand[i]].transform.Rotate(new Vector3(0, 0, rotateStart - stepRotate * i));
                ListCards[ListPlayers[0].CardInHand[i]].transform.position = ListPlayers[0].imgAvatar.transform.position;
                ListCards[ListPlayers[0].CardInHand[i]].transform.SetAsLastSibling();
                ListCards[ListPlayers[0].CardInHand[i]].GetComponent<Card>().CanSelect = true;
                ListCards[ListPlayers[0].CardInHand[i]].SetActive(true);
                ListCards[ListPlayers[0].CardInHand[i]].transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Table layout moves pile cards to the end of the sibling order, so this puts the hand
        /// back on top of them.
        /// </summary>
        private void BaiTrenTayTopOrder()
        {
            int itemCount = ListPlayers[0].CardInHand.Count;
            for (int i = 0; i < itemCount; i++)
            {
                ListCards[ListPlayers[0].CardInHand[i]].transform.SetAsLastSibling();
            }
        }

		/// <summary>
		/// Lays out the table piles of the local seat and of each other slot that is both ready and
		/// active, then raises the hand again.
		/// </summary>
		private void XepBaiDuoiChieu(){
			XepBaiDuoiChieuPlayer(ListPlayers[0]);
			if(ListPlayers[1].IsReady && ListPlayers[1].IsActive()){
				XepBaiDuoiChieuPlayer(ListPlayers[1]);
			}
			if(ListPlayers[2].IsReady && ListPlayers[2].IsActive()){
				XepBaiDuoiChieuPlayer(ListPlayers[2]);
			}
			if(ListPlayers[3].IsReady && ListPlayers[3].IsActive()){
				XepBaiDuoiChieuPlayer(ListPlayers[3]);
			}

			BaiTrenTayTopOrder();
		}
		private void XepBaiDuoiChieuPlayer(Player player){
			int direction = -1, directionRight = 1;
			bool lineTop = true;
			// Slot 0 keeps the defaults: columns grow with direction -1, the right pile grows with
			// +1, and rows may be raised for the local player. The slot 3 check stands on its own,
			// so that slot keeps directionRight at 1.
			if(player.Index == ListPlayers[1].Index){
				direction = -1;
				directionRight = -1;
				lineTop = false;
			}else if(player.Index == ListPlayers[2].Index){
				direction = 1;
				directionRight = -1;
				lineTop = false;
			}
			if(player.Index == ListPlayers[3].Index){
				direction = 1;
				lineTop = false;
			}

			int number, iCount, lineNumber;
			List<int> amThupos = new List<int>();

			//Xep bai Tren Tay
			number = player.CardLeft.Count;
			float cardWidth = 0.65f;
			float cardHeight = 0.68f;
			float oX = 0;
			float oY = 0;

			//---------------
			oX = player.CardHolderBackground[0].transform.position.x;

            // For the local seat, the left pile starts 1.2 higher when it holds more than 12 cards
            // or Utils.CoChiu reports a chiu group, leaving room for the extra rows.
            oY = player.CardHolderBackground[0].transform.position.y;
            if (lineTop)
            {
                if (number > 12 || Utils.CoChiu(player.CardLeft, player.CardChiu))
                {
                    oY = player.CardHolderBackground[0].transform.position.y + 1.2f;
                }
            }
            //-----------

            iCount = 0;
			lineNumber = 0;
			// CardLeft is laid out in columns of two stacked cards, six columns to a row. Cards
			// whose ids give the same id / 4 count as one kind.
			while(iCount < number - 1){
					XepLaBai(ListCards[player.CardLeft[iCount]], new Vector3(oX, oY), false);

				//Kiem tra xem 4 la cung loai co chiu khong
				if (iCount < number - 3
                    && player.CardLeft[iCount] / 4 == player.CardLeft[iCount + 1] / 4 
					&& player.CardLeft[iCount] / 4 == player.CardLeft[iCount + 2] / 4
                    && player.CardLeft[iCount] / 4 == player.CardLeft[iCount + 3] / 4
                    && (player.CardChiu.Contains(player.CardLeft[iCount]) || player.CardChiu.Contains(player.CardLeft[iCount + 1]) || player.CardChiu.Contains(player.CardLeft[iCount + 2]) || player.CardChiu.Contains(player.CardLeft[iCount + 3]))
					)
				{
					// Four of one kind that include a CardChiu card fill a single column of four,
					// and that column number is recorded in amThupos.
					amThupos.Add(lineNumber);
					XepLaBai(ListCards[player.CardLeft[iCount + 1]], new Vector3(oX, oY - cardHeight), false);
					XepLaBai(ListCards[player.CardLeft[iCount + 2]], new Vector3(oX, oY - cardHeight * 2), false);
                    XepLaBai(ListCards[player.CardLeft[iCount + 3]], new Vector3(oX, oY - cardHeight * 3), false);

                    oX += direction * cardWidth;
					iCount += 4;
					lineNumber++;
					// A new row starts 2 * 0.68 + 0.5 lower (0.4 after a pair). A four-card column
					// reaches 3 * 0.68 = 2.04 below its row, past the next row's start, so later
					// rows skip every column number in amThupos.
					if(lineNumber == 6){
                        oX = player.CardHolderBackground[0].transform.position.x;
                        oY = oY - 2 * cardHeight - 0.5f;
						lineNumber = 0;
					}
					while(true)
					{
						bool needBreak = true;
						foreach (int i in amThupos)
						{
							if (i == lineNumber)
							{
								lineNumber++;
								oX = oX + direction * cardWidth;
								needBreak = false;
								break;
							}
						}
						if (needBreak)
						{
							break;
						}
					}
				}else{
					XepLaBai(ListCards[player.CardLeft[iCount + 1]], new Vector3(oX, oY - cardHeight), false);

					oX = oX + direction * cardWidth;
					iCount = iCount+2;
					lineNumber++;
					if(lineNumber == 6){
                        oX = player.CardHolderBackground[0].transform.position.x;
                        oY = oY - 2 * cardHeight - 0.4f;
                        lineNumber = 0;
					}
					while(true)
					{
						bool needBreak = true;
						foreach (int i in amThupos)
						{
							if (i == lineNumber)
							{
								lineNumber++;
								oX = oX + direction * cardWidth;
								needBreak = false;
								break;
							}
						}
						if (needBreak)
						{
							break;
						}
					}
				}
			}
            #region Xep bai chua an
            number = player.CardRight.Count;
			oX = player.CardHolderBackground[1].transform.position.x;
			oY = player.CardHolderBackground[1].transform.position.y;
            if (lineTop && number > 6)
            {
                oY = player.CardHolderBackground[1].transform.position.y + ((number - 1) / 6) * 0.5f;
            }
            iCount = 0;
			lineNumber = 0;
			while(iCount < number){
				// Right-pile cards are passed as highlighted; XepLaBai applies the highlight only
				// to the turning card.
				XepLaBai(ListCards[player.CardRight[iCount]], new Vector3(oX, oY), true);
				oX = oX + directionRight * cardWidth;
				iCount++;
				lineNumber++;
				if(lineNumber == 6){
					oX = player.CardHolderBackground[1].transform.position.x;
					oY = oY - 1.5f * cardHeight;
					lineNumber = 0;
				}
			}
            #endregion
        }

		/// <summary>
		/// Non-turning cards slide to their place in 0.01 s. The turning card is handled
		/// separately: it gets its timer ring and a 0.3 s move.
		/// </summary>
		private void XepLaBai(GameObject card, Vector3 pos, bool highlight = false){
			card.transform.localRotation = Quaternion.identity;
			card.transform.SetAsLastSibling();
			card.GetComponent<Card>().CanSelect = false;
            
            if (!card.activeSelf)
            {
                card.SetActive(true);
            }

            card.GetComponent<Card>().ProgressTimer.fillAmount = 0;
            if (card.GetComponent<Card>().CardId == turningCard){
                // For a throw, the turning card first starts a zero-length move to the thrower's
                // seat. After a PLAYER_CHIU the thrower is the seat that was current before the
                // command; otherwise it is the current seat, unless that seat is the local one.
                if(cmd.Equals("PLAYER_THROW_CARD")){
					if(lastCmd.Equals("PLAYER_CHIU")){
						StartCoroutine(Commons.MoveObjectToPos(card, ListPlayers[lastPlayerId].transform.position, _scaleDistributeCard, 0f, true));
					}else if(_currentPlayerClient != 0){
						StartCoroutine(Commons.MoveObjectToPos(card, ListPlayers[_currentPlayerClient].transform.position, _scaleDistributeCard, 0f, true));
					}
                }
				if (highlight) {
                    // The highlighted turning card is shown at full size with a full ring, 0.5
                    // below its pile position.
                    card.GetComponent<Card>().ProgressTimer.fillAmount = 1;
                    StartCoroutine(Commons.MoveObjectToPos(card, new Vector3(pos.x, pos.y -0.5f), _cardScale, 0.3f, true));
                }
				else {
                    StartCoroutine(Commons.MoveObjectToPos(card, new Vector3(pos.x, pos.y), _scaleDistributeCard, 0.3f, true));
                }
			}else{
				StartCoroutine(Commons.MoveObjectToPos(card, pos, _scaleDistributeCard, 0.01f, true));
			}
		}

		/// <summary>
		/// Adds one seat and places it by the new player count and by the local player's server
		/// index. Counts other than 2, 3 and 4 place nothing. XepDanhSachPlayer resets the count to
		/// 1 before adding players, so placement follows the order of the server's list.
		/// </summary>
		private void ThemPlayer(string playerID, string playerName, int index, double cash, double ga, string avatarSrc, string avatarType, string displayName, int sex, int vip, double star, bool isReady){
			_numberOfPlayer++;
			switch (_numberOfPlayer) {
			// Two players: the opponent sits opposite in slot 2, and the side slots are emptied.
			case 2:
				ListPlayers[2].SetActive(true);
				ListPlayers[2].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
				ListPlayers[2].SetPlayerExtraInfo(index, ga);
				ListPlayers[1].LeaveRoom();
				ListPlayers[3].LeaveRoom();
				break;
			case 3:
				// Three players: the existing top player moves to one side and the newcomer takes
				// the other, leaving slot 2 empty.
				if(ListPlayers[0].Index == 1){
					ListPlayers[3].SetActive(true);
					ListPlayers[3].CopyPlayerInfo(ListPlayers[2]);
					ListPlayers[2].LeaveRoom();
					ListPlayers[1].SetActive(true);
					ListPlayers[1].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
					ListPlayers[1].SetPlayerExtraInfo(index, ga);
				}else{
					ListPlayers[1].SetActive(true);
					ListPlayers[1].CopyPlayerInfo(ListPlayers[2]);
					ListPlayers[2].LeaveRoom();
					ListPlayers[3].SetActive(true);
					ListPlayers[3].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
					ListPlayers[3].SetPlayerExtraInfo(index, ga);
				}
				break;
			case 4:
				// Four players: where the newcomer and the shifted player sit depends on the local
				// server index; index 1 simply fills the top slot.
				if(ListPlayers[0].Index == 0 || ListPlayers[0].Index == 3){
					ListPlayers[2].SetActive(true);
					ListPlayers[2].CopyPlayerInfo(ListPlayers[3]);
					ListPlayers[3].SetActive(true);
					ListPlayers[3].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
					ListPlayers[3].SetPlayerExtraInfo(index, ga);
				}else if(ListPlayers[0].Index == 1){
					ListPlayers[2].SetActive(true);
					ListPlayers[2].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
					ListPlayers[2].SetPlayerExtraInfo(index, ga);
				}else if(ListPlayers[0].Index == 2){
					ListPlayers[2].SetActive(true);
					ListPlayers[2].CopyPlayerInfo(ListPlayers[1]);
					ListPlayers[1].SetActive(true);
					ListPlayers[1].SetPlayerInfo(playerID, playerName, displayName, cash, avatarSrc, sex, vip, star, isReady);
					ListPlayers[1].SetPlayerExtraInfo(index, ga);
				}
				break;
			}
		}

		/// <summary>
		/// Finds the local user in the server list and copies index, cash, pot share and ready
		/// flag. During a hand, a ready local player gets the server hand (when sent) and the fan
		/// animation, unless results are being chosen; a player who is not ready gets a wait
		/// notice.
		/// </summary>
		private void UpdateOwner(ISFSArray players){
			// bat dung player
			for (int i = 0; i < players.Count; i++) {
				ISFSObject user = players.GetSFSObject(i);
				if (user.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[0].UserName)) {
					ListPlayers[0].Index = user.GetInt(Constants.PARS_PLAYER_INDEX);
					ListPlayers[0].UserCash = user.GetDouble(Constants.PARS_USER_CASH);
					ListPlayers[0].TienGa = user.GetDouble(Constants.PARS_PLAYER_GOP_GA);
					ListPlayers[0].IsReady = user.GetBool(Constants.PARS_IS_READY);
					if (_gameState != GameState.WAITING && _gameState != GameState.FINISH) {
						if (ListPlayers[0].IsReady == true) {// Da san sang thi bat dau xep bai
							if (PlayerState != PLAYER_STATE.WAIT_RESULT)
                            {
                                if (user.ContainsKey(Constants.PARS_CARD_IN_HAND))
                                {
                                    ListPlayers[0].CardInHand = user.GetIntArray(Constants.PARS_CARD_IN_HAND).ToList();
                                }
								StartCoroutine(XepBai());
							}
						} else {//Player chua san sang trong khi van dang choi
							StartCoroutine(Commons.ShowMessage("Hãy chờ kết thúc ván đấu để tham gia!", new Vector3(0, 0), 3f));
						}
					}
					break;
				}
			}
		}

		//Sap xep ds player
		private void XepDanhSachPlayer(ISFSArray players){
			// UpdateOwner runs first, so the local index is current before any seat is compared.
			UpdateOwner(players);//Update player
			int numOfActive = 0;
			int playerCount = players.Count;
			// Unless a rebuild is already pending, each server entry is checked against the active
			// slots. A missing name or a changed index sets _xepLaiPlayer, and ready flags are
			// copied along the way. numOfActive is counted only during the first entry's pass, so
			// it equals the number of active slots.
			if (!_xepLaiPlayer) {// Kiem tra xem co user thoat game hay ko?
				for (int j = 0; j < playerCount; j++) {
					ISFSObject u = players.GetSFSObject(j);
					bool isExist = false;
					for (int i = 0; i < ListPlayers.Length; i++) {
						if (ListPlayers[i].IsActive()) {
							if (j == 0) {
								numOfActive++;
							}
							if (u.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[i].UserName)) {
								isExist = true;

								//Update user ready state
								if(!ListPlayers[i].IsReady && u.GetBool(Constants.PARS_IS_READY))
									ListPlayers[i].IsReady = true;

								if(ListPlayers[i].Index != u.GetInt(Constants.PARS_PLAYER_INDEX)){
									_xepLaiPlayer = true;
									break;
								}
							}
						}
					}
					if (!isExist) {
						if (!_xepLaiPlayer) {
							_xepLaiPlayer = true;
						}
					}
					if (_xepLaiPlayer) break;
				}
			}
			// When nothing changed and the counts agree, only the local player was refreshed.
			if (!_xepLaiPlayer && numOfActive == playerCount) {
				return;
			}
			_xepLaiPlayer = false;
			_numberOfPlayer = 1;
			// Xoa cac player da thoat
			for (int i = 1; i < 4; i++){
				bool exist = false;
				for (int j = 0; j < players.Count; j ++){
					ISFSObject u = players.GetSFSObject(j);
					if (u.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[i].UserName)){
						exist = true;
						break;
					}
				}
                if (!exist && ListPlayers[i].IsActive())
                {
                    ListPlayers[i].SetActive(false);
				}
			}

			for (int i = 0; i < players.Count; i++) {
				ISFSObject player = players.GetSFSObject(i);
				if(!player.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[0].UserName)){
					if(player.GetBool(Constants.PARS_IS_READY) || _gameState == GameState.WAITING){
						// Ready players, or every player while WAITING, are placed through
						// ThemPlayer. A player who is not ready mid-hand takes the first free
						// slot, and the flag is set again so the next list rebuilds once more.
						ThemPlayer(
                            player.GetUtfString(Constants.PARS_PLAYER_ID),
							player.GetUtfString(Constants.PARS_USER_NAME),
							player.GetInt(Constants.PARS_PLAYER_INDEX),
							player.GetDouble(Constants.PARS_USER_CASH),
							player.GetDouble(Constants.PARS_PLAYER_GOP_GA),
							player.GetUtfString(Constants.PARS_USER_AVATAR),
							player.GetUtfString(Constants.PARS_USER_AVATAR_TYPE),
							player.GetUtfString(Constants.PARS_DISPLAY_NAME),
							player.GetInt(Constants.PARS_USER_SEX),
							player.GetInt(Constants.PARS_VIP_ID),
							player.GetDouble(Constants.PARS_USER_STAR),
							player.GetBool(Constants.PARS_IS_READY));
					}else{
						_xepLaiPlayer = true;
						for (int j = 0; j < 4; j++) {
							if (!ListPlayers[j].IsActive()) {
								ListPlayers[j].SetActive(true);
								ListPlayers[j].SetPlayerInfo(
									player.GetUtfString(Constants.PARS_PLAYER_ID),
									player.GetUtfString(Constants.PARS_USER_NAME),
									player.GetUtfString(Constants.PARS_DISPLAY_NAME),
									player.GetDouble(Constants.PARS_USER_CASH),
									player.GetUtfString(Constants.PARS_USER_AVATAR),
									player.GetInt(Constants.PARS_USER_SEX),
									player.GetInt(Constants.PARS_VIP_ID),
									player.GetDouble(Constants.PARS_USER_STAR),
									false);
								ListPlayers[j].SetPlayerExtraInfo(player.GetInt(Constants.PARS_PLAYER_INDEX), player.GetDouble(Constants.PARS_PLAYER_GOP_GA));
								break;
							}
						}
					}
				}
			}
			// During an active hand, each server entry's left, chiu and right piles are copied to
			// its slot and the table is redrawn.
			if(_gameState != GameState.WAITING && _gameState != GameState.FINISH && PlayerState != PLAYER_STATE.WAIT_RESULT){
				for (int i = 0; i < players.Count; i++) {
					ISFSObject player = players.GetSFSObject(i);
					int index = player.GetInt(Constants.PARS_PLAYER_INDEX);
					int playerId = GetPlayerIndex(index, false);
					ListPlayers[playerId].CardLeft = new List<int>(player.GetIntArray(Constants.PARS_CARD_LEFT));
					ListPlayers[playerId].CardChiu= new List<int>(player.GetIntArray(Constants.PARS_CARD_LEFT_CHIU));
					ListPlayers[playerId].CardRight = new List<int>(player.GetIntArray(Constants.PARS_CARD_RIGHT));
				}
				XepBaiDuoiChieu();
			}
		}
		#endregion

		#region cac ham xi ly tai su kien
		private void PlayerEnterRoom(){
			// Sends an empty request; the reply is GAME_STATE.
			sfs.Send(new ExtensionRequest(Commands.PLAYER_ENTER_ROOM, new SFSObject(), sfs.LastJoinedRoom));
        }

        /// <summary>
        /// Writes the bet and table labels, adding enabled options in a bracket joined by commas.
        /// The ga widgets are switched only when at least one option is on; with none, they keep
        /// their previous visibility.
        /// </summary>
        private void SetGameInf()
        {
            _txtGameCash.text = "Cược: $" + Commons.GetFriendlyNumber(GameCash);
            _txtTableInf.text = string.Format("Bàn: {0}", sfs.LastJoinedRoom.Id);

            if (CoGa || HuongDan || U417)
            {
                _txtTableInf.text += " [";
                if (CoGa)
                {
                    _txtTableInf.text += "nuôi gà";
                    _txtGa.gameObject.SetActive(true);
                    _imgGa.gameObject.SetActive(true);
                }
                else
                {
                    _txtGa.gameObject.SetActive(false);
                    _imgGa.gameObject.SetActive(false);
                }

                if (HuongDan)
                {
                    if (CoGa)
                    {
                        _txtTableInf.text += ", ";
                    }
                    _txtTableInf.text += "gợi ý";
                }

                if (U417)
                {
                    if (HuongDan || CoGa)
                    {
                        _txtTableInf.text += ", ";
                    }
                    _txtTableInf.text += "ù 4-17";
                }

                _txtTableInf.text += " ]";
            }
        }

        /// <summary>
        /// Applies a full table snapshot. It blocks the queue at once and releases it 1.3 s after
        /// the end through LoadGameDone.
        /// </summary>
        private void LoadCurrentGame(ISFSObject pars)
        {
            isLoadGameDone = false;

            GameCash = pars.GetDouble(Constants.PARS_GAME_CASH);
            HuongDan = pars.GetBool(Constants.USER_VAR_HUONG_DAN);
            CoGa = pars.GetBool(Constants.USER_VAR_CO_GA);
            U417 = pars.GetBool(Constants.USER_VAR_U417);

            SetGameInf();
            tienGa = pars.GetDouble(Constants.PARS_GOP_GA);
            if (CoGa) {
                for (int i = 0; i < ListPlayers.Length; i++)
                {
                    if (ListPlayers[i].IsReady)
                    {
                        // The pot is shown flying in equal shares from each ready seat, dividing
                        // by the number of active seats: a pot of 300 with three active seats
                        // shows 100 per seat.
                        CashFly(ListPlayers[i].gameObject, _txtGa.gameObject, (tienGa / NumberOfActivePlayer));
                    }
                }
                TienGa = tienGa;
            }      
            _btnXuongTuDong.SetActive(HuongDan);
			TimeWaiting = pars.GetInt(Constants.PARS_TIME_WAITING);
            
            _gameState = (GameState) pars.GetInt(Constants.PARS_GAME_STATE);
            ChatManager chatManager = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            chatManager.SetQuickChatList(pars.GetUtfStringArray(Constants.PARS_QUICK_CHAT_LIST).ToList());

            XuongU_Manager xuongUManager = GameObject.FindGameObjectWithTag("XuongUManager").GetComponent<XuongU_Manager>();
            xuongUManager.LoadListItems(pars.GetIntArray(Constants.PARS_LIST_CUOC_ID).ToList(),
                pars.GetUtfStringArray(Constants.PARS_LIST_CUOC_TITLE).ToList(),
                pars.GetIntArray(Constants.PARS_LIST_CUOC_MAX_COUNT).ToList(),
                pars.GetIntArray(Constants.PARS_LIST_CUOC_ORDER).ToList());

            // CurrentPlayer is set here before PlayerState and before the seats are rebuilt, so
            // the switch below sets the local buttons for the snapshot state. CurrentPlayer is
            // assigned again after XepDanhSachPlayer when the hand is not finished.
            if (_gameState != GameState.WAITING) {
                CurrentPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
                turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);
                PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
                if (pars.ContainsKey(Constants.PARS_LIST_NOC))
                {
                    ListDockCard = pars.GetIntArray(Constants.PARS_LIST_NOC);
                }
                if (_currentPlayerClient == 0)
                {
                    switch (PlayerState)
                    {
                        case PLAYER_STATE.GET:
                            if (!ListPlayers[0].LoiDuoiNoc)
                            {
                                _btnBocBai.SetActive(true);//XuongCuoc -> Bat
                                _btnAnBai.SetActive(true);//XuongCuoc -> Tat
                            }
                            break;
                        case PLAYER_STATE.OPEN:
                            if (!ListPlayers[0].LoiDuoiNoc)
                            {
                                _btnAnBai.SetActive(true);//XuongCuoc -> Bat
                                _btnDuoi.SetActive(true);//XuongCuoc -> Tat
                            }
                            break;

                        case PLAYER_STATE.TURN:
                            if (!ListPlayers[0].LoiDuoiNoc)
                            {
                                _btnDanhBai.SetActive(true);
                            }
                            break;

                        case PLAYER_STATE.CHIU:
                            if (!ListPlayers[0].LoiDuoiNoc)
                            {
                                _btnChiu.SetActive(true);
                                _btnBoChiu.SetActive(true);
                            }
                            break;
                        case PLAYER_STATE.CHO_U:
                            if (!ListPlayers[0].LoiDuoiNoc)
                            {
                                _btnU.SetActive(true);
                                _btnBoU.SetActive(true);
                            }
                            break;
                    }
                }
            }
			// Seats are rebuilt from the snapshot's player list, which also redraws hands and
			// piles mid-hand.
			XepDanhSachPlayer(pars.GetSFSArray(Constants.PARS_LIST_PLAYER));
            if (_gameState == GameState.WAITING)
            {
                if (NumberOfActivePlayer > 1 && !_btnReady.gameObject.activeSelf)
                {
                    _btnReady.gameObject.SetActive(true);
                }
            }else{
                if (_btnReady.gameObject.activeSelf)
                {
                    _btnReady.gameObject.SetActive(false);
                }

                if (_gameState != GameState.FINISH)
                {
                    Dock.SetActive(true);
                    DockCard.SetActive(true);
                    _txtCardRemain.gameObject.SetActive(true);

                    TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);
                    CurrentPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
                    CardsRemain = pars.GetInt(Constants.PARS_CARDS_REMAIN);
                }

                if (PlayerState == PLAYER_STATE.WAIT_RESULT)
                {
                    //Bat dialog
                    if (_currentPlayerClient == 0)
                    {
                        // When the snapshot shows the local player choosing the winning claim, the
                        // claim dialog reopens with no selection, and the revealed groups are laid
                        // out again.
                        ChooseResultDialog.SetActive(true);
                        xuongUManager.ClearSelected();
                    }
                    StartCoroutine(HaBai(pars.GetIntArray(Constants.PARS_LIST_CHAN),
                        pars.GetIntArray(Constants.PARS_LIST_CA),
                        pars.GetIntArray(Constants.PARS_LIST_U)));
                }
            }

            if (pars.ContainsKey("onlineGiftInfo"))
            {
                onlineGift.Init(pars.GetSFSObject("onlineGiftInfo"));
            }
            // Queued commands wait another 1.3 s, giving the animations started above time to run.
            StartCoroutine(LoadGameDone());
        }

        IEnumerator LoadGameDone()
        {
            yield return new WaitForSeconds(1.3f);
            isLoadGameDone = true;
        }

        /// <summary>
        /// Holds _starting for the whole start so joins and ready changes wait. It rebuilds seats,
        /// shows the pot contributions, deals, fans the hand, then enters PLAYING.
        /// </summary>
        private IEnumerator GameStart(SFSObject pars)
        {
            _starting = true;
            if (_btnXemNoc.activeSelf)
            {
                _btnXemNoc.SetActive(false);
            }

            _gameState = (GameState)pars.GetInt(Constants.PARS_GAME_STATE);
            ISFSArray players = pars.GetSFSArray(Constants.PARS_LIST_PLAYER);
            // Seats are rebuilt before any index is mapped, because the new hand's players decide
            // slot placement.
            XepDanhSachPlayer(players);

            yield return new WaitForSeconds(.5f);

            GameCash = pars.GetDouble(Constants.PARS_GAME_CASH);
            HuongDan = pars.GetBool(Constants.USER_VAR_HUONG_DAN);
            CoGa = pars.GetBool(Constants.USER_VAR_CO_GA);
            U417 = pars.GetBool(Constants.USER_VAR_U417);
            SetGameInf();
            if (CoGa)
            {
                for (int i = 0; i < ListPlayers.Length; i++)
                {
                    if (ListPlayers[i].IsActive() && ListPlayers[i].IsReady)
                    {
                        for (int j = 0; j < players.Count; j++)
                        {
                            ISFSObject u = players.GetSFSObject(j);
                            if (u.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[i].UserName))
                            {
                                double g = u.GetDouble(Constants.PARS_CASH_AFFECT);
                                if (g > 0)
                                {
                                    // Only seats that paid a positive amount this hand are shown
                                    // paying into the pot.
                                    CashFly(ListPlayers[i].gameObject, _txtGa.gameObject, g);
                                }
                                break;
                            }
                        }
                    }
                }
                TienGa = pars.GetDouble(Constants.PARS_GOP_GA);
            }

            _btnXuongTuDong.SetActive(HuongDan);
            TimeWaiting = pars.GetInt(Constants.PARS_TIME_WAITING);
            _gameState = GameState.START;
            PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
            _numberOfReadyPlayer = pars.GetInt(Constants.PARS_TOTAL_PLAYER);
            
            // At this point _gameState is START, so the setter changes no buttons; the local throw
            // button is decided further down.
            CurrentPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);

            // turning card
            _btnReady.gameObject.SetActive(false);
            // The ready button hides and the dock appears before dealing starts.
            Dock.SetActive(true);
            DockCard.SetActive(true);
            // CHIA BAI
            _lastWinner = pars.GetInt(Constants.PARS_LAST_WINNER);
            turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);

            _gameState = GameState.CARD_DISTRIBUTE;
            // ChiaBai is not awaited. The hand is stored while the deal plays, and the loop below
            // polls for CARD_SORTING, which ChiaBai sets at its end.
            StartCoroutine(ChiaBai(turningCard));
            CardsRemain = pars.GetInt(Constants.PARS_CARDS_REMAIN);
            ListPlayers[0].CardInHand = pars.GetIntArray(Constants.PARS_CARD_IN_HAND).ToList();
            while (_gameState != GameState.CARD_SORTING)
            {
                yield return new WaitForSeconds(.1f);
            }
            StartCoroutine(XepBai());
            yield return new WaitForSeconds(1.5f);
            _txtCardRemain.gameObject.SetActive(true);

            if (_currentPlayerClient == 0)
            {
                bool isThienU = false;

                // When the first mover's hand already wins (the PARS_THIEN_U flag), the throw
                // button is not offered.
                if (pars.ContainsKey(Constants.PARS_THIEN_U))
                {
                    isThienU = pars.GetBool(Constants.PARS_THIEN_U);
                }

                if (!isThienU)
                {
                    _btnDanhBai.SetActive(true);
                }
            }

            TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);
            _gameState = GameState.PLAYING;
            _starting = false;
        }

		/// <summary>
		/// Handles a card drawn from the pile. The previous turning card goes back to full scale
		/// before the id is replaced; the new card is added to the drawing seat's history, and that
		/// seat's right pile is redrawn.
		/// </summary>
		private void OpenCard(SFSObject pars)
        {
			CardsRemain = pars.GetInt(Constants.PARS_CARDS_REMAIN);
			PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			int playerLoc   = GetPlayerIndex(idx, true);

			ListCards[turningCard].transform.localScale = _cardScale;
			turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);
			ListPlayers[playerLoc].CardRight = new List<int>(pars.GetIntArray(Constants.PARS_CARD_RIGHT));
            ListPlayers[playerLoc].ListCardHistory.Add(new CardHistory(turningCard, CardHistory.HISTORY.TURN));

            Commons.SoundPlay(this, Audios.AUDIO_BOC_BAI, mainAudioSource);
			XepBaiDuoiChieu();
			PlaySound(ListCards[turningCard].GetComponent<Card>());
			ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
		}

		private void PlayerThrowCard(SFSObject pars){
			int cPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			// The setter runs only on a real change, so its button logic is not repeated when the
			// turn stays.
			if (cPlayer != _currentPlayer) {
				CurrentPlayer = cPlayer;
			}
			if (_btnDanhBai.activeSelf) {
				_btnDanhBai.SetActive(false);
			}
			// The previous id is kept so the new card's value can be compared for the alternate
			// voice line.
			int preTurntCard = turningCard;
            turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);

            Commons.SoundPlay(this, Audios.AUDIO_DANH_BAI, mainAudioSource);
			ListPlayers[_currentPlayerClient].CardRight = new List<int>(pars.GetIntArray(Constants.PARS_CARD_RIGHT));
			XepBaiDuoiChieu();
            if (ListPlayers[_currentPlayerClient].CardLeft.Count > 0 
                && ListCards[preTurntCard].GetComponent<Card>().CardValue == ListCards[turningCard].GetComponent<Card>().CardValue)
            {
                // Random.Range(0, 10) gives 0 to 9, so 5 of the 10 outcomes play the alternate
                // clip and the rest play the card's name.
                if (Random.Range(0, 10) % 2 == 1)
                {
                    Commons.SoundPlay(this, Audios.AUDIO_AN_GI_DANH_NAY, mainAudioSource);
                }
                else
                {
                    PlaySound(ListCards[turningCard].GetComponent<Card>());
                }
			}else{
				PlaySound(ListCards[turningCard].GetComponent<Card>());
			}
		}

		private void GameContinue(SFSObject pars){
			string lastAction = pars.GetUtfString(Constants.PARS_LAST_CMD);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (idx != _currentPlayer) {
				CurrentPlayer = idx;
			}
			// After a drawn card, the local player, unless flagged LoiDuoiNoc, may eat or pass
			// while more than one card remains; the draw button is hidden first, and hints are
			// shown when the table allows them.
			if (lastAction.Equals(Commands.OPEN_CARD)) {// san sang chia lai luot moi
				if (!ListPlayers[0].LoiDuoiNoc && _currentPlayerClient == 0)
                {
					_btnBocBai.SetActive(false);
					if (_cardRemain > 1) {
						_btnAnBai.SetActive(true);
						_btnDuoi.SetActive(true);
					}

					if (HuongDan) { //danh bai theo Huong dan
						GoiY();
					}
				}
			} else if (lastAction.Equals(Commands.PLAYER_THROW_CARD)) {

            }
		}

		/// <summary>
		/// Applies an eat. The local hand is replaced and redrawn, all three piles of the eater are
		/// copied, and the eaten card is removed from the previous thrower's right pile and from
		/// the eater's own. List.Remove does nothing when the id is absent.
		/// </summary>
		private void PlayerEatCard(SFSObject pars){
			Commons.SoundPlay(this,Audios.AUDIO_XEP_BAI, mainAudioSource);

			PlayerState = (PLAYER_STATE) pars.GetInt(Constants.PARS_PLAYER_STATE);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (idx != _currentPlayer) {
				CurrentPlayer = idx;
			}
			TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);
			if (_currentPlayerClient == 0){
                ListPlayers[_currentPlayerClient].CardInHand = new List<int>(pars.GetIntArray(Constants.PARS_CARD_IN_HAND));
				XepLai();
                if (!ListPlayers[0].LoiDuoiNoc)
                {
                    _btnDanhBai.SetActive(true);
                }
			}
			ListPlayers[_currentPlayerClient].CardLeft = new List<int>(pars.GetIntArray(Constants.PARS_CARD_LEFT));
			ListPlayers[_currentPlayerClient].CardChiu = new List<int>(pars.GetIntArray(Constants.PARS_CARD_LEFT_CHIU));
			ListPlayers[_currentPlayerClient].CardRight = new List<int>(pars.GetIntArray(Constants.PARS_CARD_RIGHT));

			int cardEat = pars.GetInt(Constants.PARS_TURNING_CARD);
			idx = pars.GetInt(Constants.PARS_PRE_PLAYER);
			int preIdx = GetPlayerIndex(idx, true);
            if (preIdx != _currentPlayerClient) {
				ListPlayers[preIdx].CardRight.Remove(cardEat);
			}
			ListPlayers[_currentPlayerClient].CardRight.Remove(cardEat);
			XepBaiDuoiChieu();
		}

		/// <summary>
		/// The local player is asked to decide a chiu. The hand is locked and cards named like the
		/// turning card are marked; a temporary DockCard copy gives the name and is then destroyed.
		/// </summary>
		private void PlayerChoChiu(SFSObject pars){
			Commons.SoundPlay(this,Audios.AUDIO_NHO_XA, mainAudioSource);
			PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
			turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (idx != _currentPlayer) {
				CurrentPlayer = idx;
			}
			if (_currentPlayerClient == 0) {
				GameObject cardNull = Instantiate(DockCard);
				Card cardNullInfo = cardNull.GetComponent<Card>();
				cardNullInfo.CardId = turningCard;
				for (int i = 0; i < ListPlayers[0].CardInHand.Count; i++) {
					int ci = ListPlayers[0].CardInHand[i];
					Card c = ListCards[ci].GetComponent<Card>();
					c.CanSelect = false;
					c.WasSelected = c.GetName == cardNullInfo.GetName;
				}
				Destroy(cardNull);
                if (!ListPlayers[0].LoiDuoiNoc)
                {
                    _btnChiu.SetActive(true);
                    _btnBoChiu.SetActive(true);
                    _btnDanhBai.SetActive(false);
                    _btnBocBai.SetActive(false);
                    _btnAnBai.SetActive(false);
                    _btnDuoi.SetActive(false);
                }
            }
		}

		/// <summary>
		/// Unlocks the local hand and clears the chiu marks after the chiu is declined.
		/// </summary>
		private void PlayerHuyChiu(SFSObject pars){
			Commons.SoundPlay(this,Audios.AUDIO_XEP_BAI, mainAudioSource);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (idx != _currentPlayer) {
				CurrentPlayer = idx;
			}
			if (_currentPlayerClient == 0){
				for (int i = 0; i < ListPlayers[0].CardInHand.Count; i++)
				{
					int ci = ListPlayers[0].CardInHand[i];
					Card c = ListCards[ci].GetComponent<Card>();
					if(c.WasSelected) c.WasSelected = false; 
					c.CanSelect = true;
				}
			}
		}

		/// <summary>
		/// Sets state and turn, then reuses PlayerEatCard, which reads the same keys again. The
		/// final check also shows the throw button for a local player flagged LoiDuoiNoc, which
		/// PlayerEatCard does not do.
		/// </summary>
		private void PlayerChiu(SFSObject pars){
			PlayerState = (PLAYER_STATE) pars.GetInt(Constants.PARS_PLAYER_STATE);
			int idx = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			CurrentPlayer = idx;
			PlayerEatCard(pars);
			Commons.SoundPlay(this, Audios.AUDIO_CHIU, mainAudioSource);
			if (_currentPlayerClient == 0 && !_btnDanhBai.activeSelf) {// Tu choc chiu
				_btnDanhBai.SetActive(true);
			}
		}

		/// <summary>
		/// Reached from the failed-response path. The flag set here stops every later button
		/// display for that seat in this client.
		/// </summary>
		private void PlayerError(SFSObject pars){
			Commons.SoundPlay(this,Audios.AUDIO_LOSE, mainAudioSource);
			int index = GetPlayerIndex(pars.GetInt(Constants.PARS_ERROR_PLAYER), true);
			ListPlayers[index].LoiDuoiNoc = true;
			ListPlayers[index].SetMessage(pars.GetUtfString(Constants.PARS_MESSAGE));
		}

		/// <summary>
		/// Each server index in the list is mapped to a slot. The claim buttons appear only for
		/// slot 0, and hints are shown when the table allows them. The four turn buttons are hidden
		/// whoever is asked.
		/// </summary>
		private void PlayerChoU(SFSObject pars){
			Commons.SoundPlay(this,Audios.AUDIO_NHO_XA, mainAudioSource);
			PlayerState = (PLAYER_STATE)pars.GetInt(Constants.PARS_PLAYER_STATE);
			turningCard = pars.GetInt(Constants.PARS_TURNING_CARD);
			int cPlayer = pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (cPlayer != _currentPlayer) {
				CurrentPlayer = cPlayer;
			}
			int[] listPlayerId = pars.GetIntArray(Constants.PARS_LIST_PLAYER);
			for(int i = 0; i < listPlayerId.Length; i++){
				int pid = GetPlayerIndex(listPlayerId[i], true);
				if(pid == 0){
                    if (HuongDan)//highlight card u
                    {
                        GameObject cardNull = Instantiate(DockCard);
                        Card cardNullInfo = cardNull.GetComponent<Card>();
                        cardNullInfo.CardId = turningCard;
                        for (int ii = 0; ii < ListPlayers[0].CardInHand.Count; ii++)
                        {
                            int ci = ListPlayers[0].CardInHand[ii];
                            Card c = ListCards[ci].GetComponent<Card>();
                            c.CanSelect = true;
                            c.WasSelected = c.GetName == cardNullInfo.GetName;
                        }
                        Destroy(cardNull);
                    }
                    _btnU.SetActive(true);
					_btnBoU.SetActive(true);
				}
			}
			_btnAnBai.SetActive(false);
			_btnDuoi.SetActive(false);
			_btnBocBai.SetActive(false);
			_btnDanhBai.SetActive(false);
		}
		//Check an U
		private IEnumerator PlayerFullWin(SFSObject pars){
			// Waits for PLAYING or FINISH, stores the remaining pile, shows the message for 3 s,
			// then starts HaBai without waiting for it.
			Commons.SoundPlay(this, Audios.AUDIO_U_ROI, mainAudioSource);
			float timeDelay = 0.1f;
			while(_gameState != GameState.PLAYING && _gameState != GameState.FINISH) {
				yield return new WaitForSeconds(timeDelay);
			}
			int pIdx =  pars.GetInt(Constants.PARS_CURRENT_PLAYER);
			if (pIdx != _currentPlayer) {
				CurrentPlayer = pIdx;
			}
			ListDockCard = pars.GetIntArray(Constants.PARS_LIST_NOC);
			TimeWaiting = pars.GetFloat(Constants.PARS_TIME_REMAIN);

			string msg = pars.GetUtfString(Constants.PARS_MESSAGE);
            timeDelay = 3f;
			StartCoroutine(Commons.ShowMessage(msg, new Vector3(0,0), timeDelay));
			yield return new WaitForSeconds(timeDelay);
			StartCoroutine(HaBai(pars.GetIntArray(Constants.PARS_LIST_CHAN), pars.GetIntArray(Constants.PARS_LIST_CA), pars.GetIntArray(Constants.PARS_LIST_U)));
		}

		/// <summary>
		/// Lays out the winning groups in up to three centred rows under the top seat. A 0.1 s
		/// pause comes first, then the board is forced clear; ClearBoard sets the flag
		/// synchronously, so the loop below normally exits at once.
		/// </summary>
		private IEnumerator HaBai(int[] listChan, int[] listCa, int[] listU){
			float timeDelay = 0.1f;
			_gameState = GameState.FINISH;
			_btnAnBai.SetActive(false);
			_btnBocBai.SetActive(false);
			_btnDanhBai.SetActive(false);
			_btnDuoi.SetActive(false);
			_btnU.SetActive(false);
			_btnBoU.SetActive(false);
			yield return new WaitForSeconds(timeDelay);
			
			_isBoardClear = false;
			ClearBoard();
			timeDelay = 0.1f;
			while (!_isBoardClear) {
				yield return new WaitForSeconds(timeDelay);
			}

			float cardHeightPadding = 1.2f;
			int soLuong = listChan.Length;
			float stepX = 0.775f;
			// startX = centre - 0.775 * (n / 2) + 0.375 with integer division. For 5 cards it
			// starts at -1.175, and the cards sit at -1.175, -0.4, 0.375, 1.15 and 1.925.
			float startX = _posChiaBai[2].x - stepX * (soLuong / 2) + 0.375f;

			timeDelay = 0.06f;
			int lineNumber = 1;
			for (int i = 0; i < soLuong; i++) {
				Card _cardSelected = ListCards[listChan[i]].GetComponent<Card>();
				if(_cardSelected.WasSelected) _cardSelected.WasSelected = false;

				// Row y = 2.25 - 1.75 - line * 1.2, so rows sit at -0.7, -1.9 and -3.1. An empty
				// list does not advance the line.
				ListCards[listChan[i]].transform.position = new Vector3(startX, _posChiaBai[2].y - 1.75f - (lineNumber) * cardHeightPadding);
				ListCards[listChan[i]].transform.localScale = _cardScale;
				ListCards[listChan[i]].transform.SetAsLastSibling();
				ListCards[listChan[i]].SetActive(true);
				startX += stepX;
				yield return new WaitForSeconds(timeDelay);
			}

			soLuong = listCa.Length;
			if(soLuong > 0)	lineNumber++;
			startX = _posChiaBai[2].x - stepX * (soLuong / 2) + 0.375f;
			for (int i = 0; i < soLuong; i++) {
				Card _cardSelected = ListCards[listCa[i]].GetComponent<Card>();
				if(_cardSelected.WasSelected) _cardSelected.WasSelected = false;

				ListCards[listCa[i]].transform.position = new Vector3(startX, _posChiaBai[2].y - 1.75f - (lineNumber) * cardHeightPadding);
				ListCards[listCa[i]].transform.localScale = _cardScale;
				ListCards[listCa[i]].transform.SetAsLastSibling();
				ListCards[listCa[i]].SetActive(true);
				startX += stepX;
				yield return new WaitForSeconds(timeDelay);
			}

			soLuong = listU.Length;
			if(soLuong > 0)	lineNumber++;
			startX = _posChiaBai[2].x - stepX * (soLuong / 2) + 0.375f;
			for (int i = 0; i < soLuong; i++) {
				Card _cardSelected = ListCards[listU[i]].GetComponent<Card>();
				if(_cardSelected.WasSelected) _cardSelected.WasSelected = false;

				ListCards[listU[i]].transform.position = new Vector3(startX, _posChiaBai[2].y - 1.75f - (lineNumber) * cardHeightPadding);
				ListCards[listU[i]].transform.localScale = _cardScale;
				ListCards[listU[i]].transform.SetAsLastSibling();
				ListCards[listU[i]].SetActive(true);

				ListCards[listU[i]].GetComponent<Card>().ProgressTimer.fillAmount = 0;
				startX += stepX;
				yield return new WaitForSeconds(timeDelay);
			}

			yield return new WaitForSeconds(timeDelay);
			timeDelay = 2f;
			yield return new WaitForSeconds(timeDelay);
			// After a 2 s pause, the winning local player gets the claim dialog with a cleared
			// selection; everyone else sees a 3 s waiting message with the winner's name.
			if (_currentPlayerClient == 0) {
				//Bat dialog
				ChooseResultDialog.SetActive(true);
				XuongU_Manager xuongUManager = GameObject.FindGameObjectWithTag("XuongUManager").GetComponent<XuongU_Manager>();
                xuongUManager.ClearSelected();
			}else {
				timeDelay = 3f;
				StartCoroutine(Commons.ShowMessage(String.Format("Chờ {0} xướng cước ù!", ListPlayers[_currentPlayerClient].txtDisplayName.text), new Vector3(0, 0), timeDelay));
			}
		}

		/// <summary>
		/// Shows the message, then after 3 s shows each active ready seat's positive pot payment.
		/// Its cash is updated, the labels are refreshed, and the pot is raised by that payment.
		/// </summary>
		private IEnumerator GopGa(SFSObject pars){
			string msg = pars.GetUtfString(Constants.PARS_MESSAGE);
            float timeDelay = 2.5f;
			StartCoroutine(Commons.ShowMessage(msg, new Vector3(0, 0), timeDelay));
			timeDelay = 3f;
			yield return new WaitForSeconds(timeDelay);
			ISFSArray players = pars.GetSFSArray(Constants.PARS_LIST_PLAYER);
			for (int i = 0; i < ListPlayers.Length; i++)
			{
				if (ListPlayers[i].IsActive() && ListPlayers[i].IsReady)
				{
					for (int j = 0; j < players.Count; j++)
					{
						ISFSObject u = players.GetSFSObject(j);
						if (u.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[i].UserName))
						{
							double g = u.GetDouble(Constants.PARS_CASH_AFFECT);
                            if (g > 0)
                            {
                                ListPlayers[i].UserCash = u.GetDouble(Constants.PARS_USER_CASH);
                                CashFly(ListPlayers[i].gameObject, _txtGa.gameObject, g);
                                SetGameInf();
                                TienGa = tienGa + g;
                            }
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// ANIMATION makes GameFinished and XemNoc wait while the pot payout flies, and the saved
        /// state is restored afterwards.
        /// </summary>
        private IEnumerator ChiaGa(SFSObject pars){
			GameState currentState = _gameState;
			_gameState = GameState.ANIMATION;
			string msg = pars.GetUtfString(Constants.PARS_MESSAGE);
            float timeDelay = 2.5f;
            StartCoroutine(Commons.ShowMessage(msg, new Vector3(0, 0), timeDelay));
            timeDelay = 1.2f;
            yield return new WaitForSeconds(timeDelay);
			double cashAffect = pars.GetDouble(Constants.PARS_CASH_AFFECT);
			CashFly(_txtGa.gameObject, _imgGa.gameObject, cashAffect); 
			TienGa = pars.GetDouble(Constants.PARS_TIEN_GA);
			_gameState = currentState;
		}

		/// <summary>
		/// Spawns a floating "+amount" label, formatted with group separators and no decimals, at
		/// the centre of the source object. It is parented under the MessageManager object and
		/// moved to the centre of the target.
		/// </summary>
		private void CashFly(GameObject from, GameObject to, double cash){
			GameObject go = Instantiate(Resources.Load("Prefaps/GameEffect/WonCash")) as GameObject;
			go.GetComponent<Text>().text = String.Format("+{0:N0}", cash);
			go.transform.position = Commons.CenterPosOfRectTransform(from.GetComponent<RectTransform>());
			GameObject messageManager = GameObject.FindGameObjectWithTag("MessageManager");
			go.transform.SetParent(messageManager.transform);
			go.transform.localScale = new Vector3(1, 1, 1);
			Vector3 pos = Commons.CenterPosOfRectTransform(to.GetComponent<RectTransform>());
			StartCoroutine(Commons.MoveObjectToPos(go, pos, new Vector3(1f,1f), 1, true, true));
		}

		/// <summary>
		/// Used when the hand ends because the pile ran out: 2 s pause, a 4 s message, and the
		/// coroutine holds for those 4 s.
		/// </summary>
		private IEnumerator HoaCaLang(SFSObject pars)
        {
			float timeDelay = 2f;
			yield return new WaitForSeconds(timeDelay);
			// Show title
			StartCoroutine(Commons.ShowMessage(pars.GetUtfString("message"), new Vector3(0, 0), 4f));
            timeDelay = 4f;
			yield return new WaitForSeconds(timeDelay);
		}

		/// <summary>
		/// Marks ANIMATION while the result plays. Listed clips play under the "chan/" prefix, the
		/// result dialog shows for 3.5 s, then hides over another 3.5 s, and an optional error
		/// message follows.
		/// </summary>
		private IEnumerator ShowGameResult(SFSObject pars){
			GameState currentState = _gameState;
			_gameState = GameState.ANIMATION;
			string msg = pars.GetUtfString(Constants.PARS_MESSAGE);
            if (pars.ContainsKey(Constants.PARS_AUDIO_LIST))
            {
                String[] audioList = pars.GetUtfStringArray(Constants.PARS_AUDIO_LIST);
                for(int i = 0; i < audioList.Length; i++)
                {
                    Commons.SoundPlay(this, "chan/" + audioList[i], mainAudioSource);
                }
            }

            float timeDelay = 3.5f;
            ResultDialog resultDialog = GameObject.FindGameObjectWithTag("ResultDialog").GetComponent<ResultDialog>();
            resultDialog.Show(msg);
            yield return new WaitForSeconds(timeDelay);
            StartCoroutine(resultDialog.Hide());
            yield return new WaitForSeconds(timeDelay);
            if (pars.ContainsKey(Constants.PARS_ERROR_MESSAGE))
            {
                String errorMessage = pars.GetUtfString(Constants.PARS_ERROR_MESSAGE);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    timeDelay = 3.5f;
                    StartCoroutine(Commons.ShowMessage(errorMessage, new Vector3(0, 0), timeDelay));
                    timeDelay = 4f;
                }
            }
            
			// Unless the U_TREO_TRANH flag is true, the pot flies to the current seat when it was
			// won, and each seat with a non-zero change shows a win or loss with its new cash.
			if(!pars.ContainsKey(Constants.PARS_U_TREO_TRANH) || (pars.ContainsKey(Constants.PARS_U_TREO_TRANH) && !pars.GetBool(Constants.PARS_U_TREO_TRANH))){
				if (pars.ContainsKey(Constants.PARS_AN_GA) && pars.GetBool(Constants.PARS_AN_GA)) {
					CashFly(_txtGa.gameObject, ListPlayers[_currentPlayerClient].gameObject, pars.GetDouble(Constants.PARS_TIEN_GA));
				}
                ISFSArray players = pars.GetSFSArray(Constants.PARS_LIST_PLAYER);
				for (int i = 0; i < ListPlayers.Length; i++)
				{
					for (int j = 0; j < players.Count; j++)
					{
						ISFSObject u = players.GetSFSObject(j);
						if (u.GetUtfString(Constants.PARS_USER_NAME).Equals(ListPlayers[i].UserName))
						{
							double g = u.GetDouble(Constants.PARS_CASH_AFFECT);
							if(g!=0) 
							{
                                ListPlayers[i].UserCash = u.GetDouble(Constants.PARS_USER_CASH);
                                if (g > 0)
                                {
                                    ShowCashAffect(i, "Thắng", g);
                                }
                                else
                                {
                                    ShowCashAffect(i, "Thua", g);
                                }
                            }
							break;
						}
					}
				}
				timeDelay = 3.2f;
				yield return new WaitForSeconds(timeDelay);
			}
			_gameState = currentState;
			// When the saved state was itself ANIMATION, the table drops to WAITING instead; the
			// remaining-pile button becomes usable either way.
			if(_gameState == GameState.ANIMATION){ _gameState = GameState.WAITING;}
			_btnXemNoc.SetActive(true);
			_btnXemNoc.GetComponent<Button>().interactable = true;
		}

		/// <summary>
		/// Holds _finishing until GameFinished releases it, so leaves and ready changes wait for
		/// the result. A won pot is zeroed along with every active seat's share. The local player
		/// is no longer ready, and the choose dialog and turn buttons close.
		/// </summary>
		private IEnumerator GameResult(SFSObject pars){
			_finishing = true;
			if(!pars.ContainsKey(Constants.PARS_U_TREO_TRANH) || (pars.ContainsKey(Constants.PARS_U_TREO_TRANH) && !pars.GetBool(Constants.PARS_U_TREO_TRANH))){
				if (pars.ContainsKey(Constants.PARS_AN_GA) && pars.GetBool(Constants.PARS_AN_GA)) {
					TienGa = 0;
					for (int i = 0; i < 4; i++)
					{
						if (ListPlayers[i].IsActive())
						{
							ListPlayers[i].TienGa = 0;
						}
					}
				}
			}

			ListPlayers[0].IsReady = false;
			_btnReady.GetComponentInChildren<Text>().text = "SẴN SÀNG";
			if (ChooseResultDialog.activeSelf) {
				ChooseResultDialog.SetActive(false);
			}
			if (_btnAnBai.activeSelf) _btnAnBai.SetActive(false);
			if (_btnDuoi.activeSelf) _btnDuoi.SetActive(false);
			if (_btnBocBai.activeSelf) _btnBocBai.SetActive(false);
			ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 1;
			ListCards[turningCard].GetComponent<Card>().ProgressTimer.fillAmount = 0;
			GAME_FINISH_TYPE finishType = (GAME_FINISH_TYPE)pars.GetInt(Constants.PARS_GAME_FINISH_TYPE);
			// A HET_NOC finish shows only the pile-out message; every other type runs the full
			// result display.
			if(finishType == GAME_FINISH_TYPE.HET_NOC){
				yield return StartCoroutine(HoaCaLang(pars));
			} else {
				yield return StartCoroutine(ShowGameResult(pars));
			}
		}

		/// <summary>
		/// Waits for result animations, returns to WAITING, resends a pending leave request, clears
		/// every seat's hand data and rebuilds seats from the final list. The ready button returns
		/// when two or more seats are active, and _finishing is released 0.3 s later.
		/// </summary>
		private IEnumerator GameFinished(SFSObject pars){
			while (_gameState == GameState.ANIMATION) {
				yield return new WaitForSeconds(.1f);
			}
			_gameState = GameState.WAITING;
            if (regLeave)
            {
                PlayerLeaveRoom();
            }
			for (int i = 0; i < ListPlayers.Length; i++)
			{
				ListPlayers[i].ClearGameInfo();
			}
			XepDanhSachPlayer(pars.GetSFSArray(Constants.PARS_LIST_PLAYER));

			if (NumberOfActivePlayer > 1) {
				_btnReady.GetComponentInChildren<Text>().text = "SẴN SÀNG";
				_btnReady.SetActive(true);
			}
			ListPlayers[_currentPlayerClient].progressTimer.fillAmount = 0;
			yield return new WaitForSeconds(.3f);
			_finishing = false;
		}

        private void OnlineGiftStart(SFSObject pars)
        {
            ISFSObject gift = pars.GetSFSObject("onlineGiftInfo");
            onlineGift.Init(gift);
        }

		/// <summary>
		/// An empty server list keeps the previously stored pile, so the button can replay the last
		/// pile.
		/// </summary>
		private void XemNoc(SFSObject pars){
			if (pars.ContainsKey(Constants.PARS_LIST_NOC)) {
				int[] listNoc = pars.GetIntArray(Constants.PARS_LIST_NOC);
				if(listNoc.Length > 0){
					ListDockCard = listNoc;
				}
				StartCoroutine(XemNoc(ListDockCard));
			}
		}

		/// <summary>
		/// Waits for any other animation, then claims ANIMATION and shows the pile in a row
		/// starting beside the button, 0.72 apart. After 3 s the cards hide in reverse order only
		/// if the state is still ANIMATION; otherwise they stay shown and the saved state is not
		/// restored.
		/// </summary>
		public IEnumerator XemNoc(int[] listNoc){
			while (_gameState == GameState.ANIMATION) {
				yield return new WaitForSeconds(.1f);
			}
			GameState gs = _gameState;
			_gameState = GameState.ANIMATION;
			int soLuong = listNoc.Length;
			float stepX = 0.72f;

			float startX = _btnXemNoc.transform.position.x + 0.4f;
			float startY = _btnXemNoc.transform.position.y + 0.2f;

			float timeDelay = 0.02f;
			for (int i = 0; i < soLuong; i++) {
				Card _cardSelected = ListCards[listNoc[i]].GetComponent<Card>();
				if(_cardSelected.WasSelected) _cardSelected.WasSelected = false;

                ListCards[listNoc[i]].transform.position = new Vector3(startX, startY);
                ListCards[listNoc[i]].transform.localScale = _cardScale;
                ListCards[listNoc[i]].transform.SetAsLastSibling();
                ListCards[listNoc[i]].SetActive(true);
                startX += stepX;
                yield return new WaitForSeconds(timeDelay);
			}
			timeDelay = 3f;
			yield return new WaitForSeconds(timeDelay);
			if (_gameState == GameState.ANIMATION) {
				timeDelay = 0.02f;
				for (int i = soLuong - 1; i >= 0; i--) {
					ListCards[listNoc[i]].SetActive(false);
					yield return new WaitForSeconds(timeDelay);
				}
				_gameState = gs;
			}
			_btnXemNoc.GetComponent<Button>().interactable = true;
		}

		/// <summary>
		/// Updates one seat's cash and shows the change with the server's message.
		/// </summary>
		private void PlayerChangeCash(ISFSObject pars){
			int idx = GetPlayerIndex(pars.GetInt(Constants.PARS_PLAYER_INDEX), false);
			double cash = pars.GetDouble(Constants.PARS_CASH_AFFECT);
			ListPlayers[idx].UserCash = pars.GetDouble(Constants.PARS_USER_CASH);
			string msg = pars.GetUtfString(Constants.PARS_MESSAGE);
            ShowCashAffect(idx, msg, cash);
		}

		/// <summary>
		/// Non-positive experience shows nothing. Otherwise, after 1 s, a label rises 40 local
		/// units above the local seat, and a level-up notice follows one second later when flagged.
		/// </summary>
		private IEnumerator PlayerEarnExp(ISFSObject pars){
			double exp = pars.GetDouble(Constants.PARS_EXP_EARN);
			if (exp <= 0) {
				yield break;
			}
            float time = 1f;
            yield return new WaitForSeconds(time);
            GameObject go = Instantiate(Resources.Load("Prefaps/GameEffect/GameExp")) as GameObject;
			go.GetComponent<Text>().text = string.Format("+{0:N0} exp", exp);
			go.transform.position = Commons.CenterPosOfRectTransform(ListPlayers[0].GetComponent<RectTransform>());
			GameObject messageManager = GameObject.FindGameObjectWithTag("MessageManager");
			go.transform.SetParent(messageManager.transform);
			go.transform.localPosition = new Vector2(go.transform.localPosition.x, go.transform.localPosition.y + 10f);
			Vector3 localPos = go.transform.localPosition;
			Vector3 newPos = new Vector3(localPos.x, go.transform.localPosition.y + 40f);
			go.transform.localScale = new Vector3(1, 1, 1);
			StartCoroutine(Commons.MoveObjectToLocalPos(go, newPos, new Vector3(1f, 1f), 2, true, true, 1));
			bool isLevelUp = pars.GetBool(Constants.PARS_IS_LEVEL_UP);
			if (!isLevelUp) {
				yield break;
			}
			yield return new WaitForSeconds(time);
			int level = pars.GetInt(Constants.PARS_LEVEL);

			ShowModal(String.Format("Chúc mừng bạn đã lên level {0}", level));
		}
		#endregion

		public void ShowModal(String msg){
			// One-button modal reused for notices such as level-up.
			PanelModal.Show(msg, string.Empty, true, "OK", null);
		}

		/// <summary>
		/// Returns the active slot with this name, restricted to ready slots when readyOnly is set,
		/// while tracking the lowest Index among the slots it considered. In PLAYING with
		/// readyOnly, a name match on any slot is marked ready and returned. Otherwise it returns
		/// the slot holding that lowest index, or 0 when none holds it.
		/// </summary>
		private int GetPlayerIndex(string username, bool readyOnly) {
			int mIndex = 999;// Max
			for (int i = 0; i < ListPlayers.Length; i++) {
				if(!ListPlayers[i].IsActive()) continue;
				if (readyOnly) {
					if (username.Equals(ListPlayers[i].UserName) 
						&& ListPlayers[i].IsReady) {
						return i;
					}
					if(ListPlayers[i].IsReady && ListPlayers[i].Index < mIndex ){
						mIndex = ListPlayers[i].Index;
					}
				} else {
					if (username.Equals(ListPlayers[i].UserName)) {
						return i;
					}
					if(ListPlayers[i].Index < mIndex ){
						mIndex = ListPlayers[i].Index;
					}
				}
			}
			if (readyOnly && _gameState == GameState.PLAYING) {
				for (int i = 0; i < ListPlayers.Length; i++) {
					if (username.Equals(ListPlayers[i].UserName)) {
						ListPlayers[i].IsReady = true;
						return i;
					}
				}
			}
			for (int i = 0; i < ListPlayers.Length; i++) {
				if(ListPlayers[i].Index == mIndex) return i;
			}
			return 0;
		}

		/// <summary>
		/// Same search as the name version, keyed on the server seat index. A miss therefore yields
		/// the lowest-index seat, not an error.
		/// </summary>
		private int GetPlayerIndex(int indexServer, bool readyOnly) {
			int mIndex = 999;// Max
			for (int i = 0; i < ListPlayers.Length; i++) {
				if(!ListPlayers[i].IsActive()) continue;
				if (readyOnly) {
					if (indexServer == ListPlayers[i].Index && ListPlayers[i].IsReady) {
						return i;
					}
					if(ListPlayers[i].IsReady && ListPlayers[i].Index < mIndex ){
						mIndex = ListPlayers[i].Index;
					}
				} else {
					if (indexServer == ListPlayers[i].Index) {
						return i;
					}
					if(ListPlayers[i].Index < mIndex ){
						mIndex = ListPlayers[i].Index;
					}
				}
			}
			if (readyOnly && _gameState == GameState.PLAYING) {
				for (int i = 0; i < ListPlayers.Length; i++) {
					if (indexServer == ListPlayers[i].Index) {
						ListPlayers[i].IsReady = true;
						return i;
					}
				}
			}
			for (int i = 0; i < ListPlayers.Length; i++) {
				if(ListPlayers[i].Index == mIndex) return i;
			}
			return 0;
		}

		/// <summary>
		/// Zero changes are ignored. An empty message skips the win or loss label but still shows
		/// the amount, and only slot 0 plays the win or lose sound.
		/// </summary>
		private void ShowCashAffect(int _playerIndex, string messageAffect, double _cashAffect)
        {
			if (_cashAffect == 0) 
				return;

			if (_cashAffect > 0) {
				if (messageAffect.Length > 0) 
					ListPlayers[_playerIndex].ShowWin(messageAffect);
				
				if (_playerIndex == 0) {
					Commons.SoundPlay(Audios.AUDIO_WINNER, mainAudioSource);
				}
			}else {

				if (messageAffect.Length > 0) 
					ListPlayers[_playerIndex].ShowLose(messageAffect);

				if (_playerIndex == 0) {
					Commons.SoundPlay(Audios.AUDIO_LOSE, mainAudioSource);
				}

			}
			ListPlayers[_playerIndex].ShowCashAffect(_cashAffect, 2f, 50);
		}


        /// Phat am thanh theo ten la bai
        private void PlaySound(Card c)
        {
            // Picks the voice clips for the card's name; names not listed leave an empty array. In
            // TURN state a few names get extra clips appended before playback.
            string[] soundArray = new string[] { };
            switch (c.GetName)
            {
                case CARD_NAME.CHI_VAWN:
                    soundArray = Audios.AUDIO_CHI_CHI;
                    break;
                case CARD_NAME.NHI_VAWN:
                    soundArray = Audios.AUDIO_NHI_VAWN;
                    break;
                case CARD_NAME.NHI_VAJN:
                    soundArray = Audios.AUDIO_NHI_VAJN;
                    break;
                case CARD_NAME.NHI_SACH:
                    soundArray = Audios.AUDIO_NHI_SACH;
                    break;
                case CARD_NAME.TAM_VAWN:
                    soundArray = Audios.AUDIO_TAM_VAWN;
                    break;
                case CARD_NAME.TAM_VAJN:
                    soundArray = Audios.AUDIO_TAM_VAJN;
                    break;
                case CARD_NAME.TAM_SACH:
                    soundArray = Audios.AUDIO_TAM_SACH;
                    break;
                case CARD_NAME.TU_VAWN:
                    soundArray = Audios.AUDIO_TU_VAWN;
                    break;
                case CARD_NAME.TU_VAJN:
                    soundArray = Audios.AUDIO_TU_VAJN;
                    break;
                case CARD_NAME.TU_SACH:
                    soundArray = Audios.AUDIO_TU_SACH;
                    break;
                case CARD_NAME.NGU_VAWN:
                    soundArray = Audios.AUDIO_NGU_VAWN;
                    break;
                case CARD_NAME.NGU_VAJN:
                    soundArray = Audios.AUDIO_NGU_VAJN;
                    break;
                case CARD_NAME.NGU_SACH:
                    soundArray = Audios.AUDIO_NGU_SACH;
                    break;
                case CARD_NAME.LUC_VAWN:
                    soundArray = Audios.AUDIO_LUC_VAWN;
                    break;
                case CARD_NAME.LUC_VAJN:
                    soundArray = Audios.AUDIO_LUC_VAJN;
                    break;
                case CARD_NAME.LUC_SACH:
                    soundArray = Audios.AUDIO_LUC_SACH;
                    break;
                case CARD_NAME.THAT_VAWN:
                    soundArray = Audios.AUDIO_THAT_VAWN;
                    break;
                case CARD_NAME.THAT_VAJN:
                    soundArray = Audios.AUDIO_THAT_VAJN;
                    break;
                case CARD_NAME.THAT_SACH:
                    soundArray = Audios.AUDIO_THAT_SACH;
                    break;
                case CARD_NAME.BAT_VAWN:
                    soundArray = Audios.AUDIO_BAT_VAWN;
                    break;
                case CARD_NAME.BAT_VAJN:
                    soundArray = Audios.AUDIO_BAT_VAJN;
                    break;
                case CARD_NAME.BAT_SACH:
                    soundArray = Audios.AUDIO_BAT_SACH;
                    break;
                case CARD_NAME.CUU_VAWN:
                    soundArray = Audios.AUDIO_CUU_VAWN;
                    break;
                case CARD_NAME.CUU_VAJN:
                    soundArray = Audios.AUDIO_CUU_VAJN;
                    break;
                case CARD_NAME.CUU_SACH:
                    soundArray = Audios.AUDIO_CUU_SACH;
                    break;
            }
            if (this.PlayerState == PLAYER_STATE.TURN)
            {
                // Boc Bai
                if (c.GetName == CARD_NAME.TAM_VAJN || c.GetName == CARD_NAME.TAM_SACH || c.GetName == CARD_NAME.THAT_VAWN)
                {
                    List<string> movingList = new List<string>(soundArray);
                    movingList.Add(Audios.AUDIO_BO_TOM_OM_LEO);
                    soundArray = movingList.ToArray();
                }
                if (c.GetName == CARD_NAME.CUU_SACH || c.GetName == CARD_NAME.BAT_VAJN)
                {
                    List<string> movingList = new List<string>(soundArray);
                    movingList.AddRange(Audios.AUDIO_TAY_DO);
                    soundArray = movingList.ToArray();
                }
            }
			Commons.SoundPlay(this, soundArray, mainAudioSource);
        }
    }
}
