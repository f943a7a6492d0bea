/*
 * Runs a mini-game with two wheels whose results come from a SmartFox server. Spin sends a
 * VQMM_SPIN request, and ResponseReceived routes each reply by its cmd value. For a spin,
 * ShowResult stores each wheel's target item and win, then starts both wheels at one shared random
 * speed. FixedUpdate delivers queued SmartFox events, slows each wheel in stages, steers it toward
 * its target angle and, if it stops near a sector edge, hands it to a FinishRotation coroutine.
 * Done and Done2 each clear one wheel's inAction flag, and whichever runs second calls
 * FinishAnimation to show the rewards and re-enable the center button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X;
using System;

namespace Casino.VongQuayMM
{
    /// <summary>
    /// Attached to the panel root. Its own AudioSource is used for sounds, and its transform is
    /// scaled and dragged as the visible window.
    /// </summary>
    public class VongQuayMayManManager : MonoBehaviour
    {
        public GameObject vqmmPanel;
        public Image imgPlayerCoin;
        public Text txtPlayerCash;
        public Text txtQuyVQMM;
        public GameObject panelLuatChoi;  

        /// <summary>
        /// Set by Show and cleared by hide. It is passed to the pointer on every FixPointer call.
        /// </summary>
        private bool _isActived = false;
       
        /// <summary>
        /// Last value shown in txtQuyVQMM. UpdateJar and LoadGameState animate from this value to
        /// the new one.
        /// </summary>
        private double quyVQMM;
        public MiniGameBetHistory betHistoryPanel;
        public MiniGameNoHuHistory noHuHistoryPanel;
        
        AudioSource mainAudioSource;

        public CoinDrop coinDrop;
        public Message msgBox;
        /// <summary>
        /// Setting this animates txtPlayerCash from the old value to the new one over one second.
        /// Setting the same value does nothing.
        /// </summary>
        public double PlayerCash
        {
            get
            {
                return _playerCash;
            }
            set
            {
                if (_playerCash == value) return;
                // Only one count-up may run at a time. A running animation is stopped before the
                // next starts, so two coroutines never write the same Text.
                if (_playerCashCoroutine != null)
                    StopCoroutine(_playerCashCoroutine);

                // The coroutine receives the old value before the field is overwritten on the next
                // line, so the animation starts from what was on screen.
                _playerCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtPlayerCash, _playerCash, value, 1f)); 
                _playerCash =value;
            }
        }
        private double _playerCash;
        private Coroutine _playerCashCoroutine;

        /// <summary>
        /// Null until GetConfig, Show or Spin fetches the shared connection. Until then FixedUpdate
        /// delivers no SmartFox events, so ResponseReceived is never called.
        /// </summary>
        private SmartFox sfs;

        #region objects
        /// <summary>
        /// Rotated in step with wheel1 through FixPointer. wheel2's pointer math (FixPointer2) does
        /// not drive it.
        /// </summary>
        public FortuneWheelPointerManager pointer;
        public GameObject wheel1;
        public GameObject wheel2;
        /// <summary>
        /// Counter-rotated every step by FixBubbles, and swapped between the active and disabled
        /// sprite while wheel1 spins.
        /// </summary>
        public Transform[] bubbles;
        public Transform[] bubbles2;
        public FortuneWheelItemManager[] itemsManagers;
        public FortuneWheelItemManager[] itemsManagers2;
        /// <summary>
        /// Exactly one entry is enabled at a time, chosen by UpdateSectors from wheel1's angle.
        /// </summary>
        public Image[] sectors;
        public Image[] sectors2;
        public Sprite activeBubble;
        public Sprite disabledBubble;
        public Button centerButton;
        public GameObject centerButtonPayObject;
        #endregion
        #region parametrs
        /// <summary>
        /// Per-wheel spinning flags. ShowResult sets both, Done and Done2 clear them, and the
        /// center button is re-enabled only when both are false.
        /// </summary>
        [HideInInspector]
        public bool inAction = false;
        public bool inAction2 = false;

        private float _rotateStartSpeed;
        private float _rotateStartSpeed2;
        /// <summary>
        /// Current rotation in degrees per FixedUpdate step. The wheel turns by the negative of
        /// this value, so its z angle decreases while it spins.
        /// </summary>
        private float _rotateCurrentSpeed;
        private float _rotateCurrentSpeed2;
        /// <summary>
        /// While false, FixedUpdate leaves the wheel alone. It is cleared as soon as the speed
        /// reaches zero or below, so the stop branch runs only once.
        /// </summary>
        private bool _allowRotate;
        private bool _allowRotate2;
        private bool _allowSpeedChange;
        /// <summary>
        /// A value of 0 means no final deceleration rate has been chosen yet. FixedUpdate keeps
        /// asking GetFixedSpeedChange each step until it returns a non-zero rate.
        /// </summary>
        private float _fixedSpeedChange;
        private float _fixedSpeedChange2;
        /// <summary>
        /// Each wheel has 10 sectors of 36 degrees. The shift of 18 (half a sector) puts sector
        /// edges at 18, 54, 90 degrees and so on, rather than at multiples of 36.
        /// </summary>
        private float _pointerWheelDelta = 36;
        private float _pointerWheelShift = 18;
        /// <summary>
        /// Zero-based sector index the wheel must stop on. The target angle is 360 minus this index
        /// times 36.
        /// </summary>
        private int _targetItemNum;
        private int _targetItemNum2;

        private double _winItemAmt = 0;
        private double _winItemAmt2 = 0;
        private bool _winIsNoHu = false;

        private string _winItemType = string.Empty;
        private string _winItemType2 = string.Empty;

        private string _winItemCurrency = string.Empty;
        private string _winItemCurrency2 = string.Empty;
        #endregion
        #region system
        private bool _freeTimerEnabled = true;
        private float _freeTimerLastUpdate;

        [HideInInspector]
        public List<FortuneOption> wheelOptions;
        [HideInInspector]
        public Dictionary<string, Sprite> optionsIcons;
        #endregion

        public Vector3 currentPointer;
        public Vector3 centerPointer;

        /// <summary>
        /// Builds the 20 wheel options, binds options 1 to 10 to wheel1's item views and 11 to 20
        /// to wheel2's, and resets both wheels to the idle look.
        /// </summary>
        void Awake()
        {
            wheelOptions = new List<FortuneOption>();
            Debug.Log("Init vong quay may man");
            // Sprites are keyed by asset name, so two sprites with the same name in this folder
            // make Add throw.
            Sprite[] spBoosters = Resources.LoadAll<Sprite>("Sprites/VongQuayMM/Items");
            if (spBoosters != null && spBoosters.Length > 0)
            {
                optionsIcons = new Dictionary<string, Sprite>();
                for (int i = 0; i < spBoosters.Length; i++)
                {
                    optionsIcons.Add(spBoosters[i].name, spBoosters[i]);
                }
            }
            // Every sprite from vqmm_1 to vqmm_20 must be in that folder. A missing one makes the
            // lookup throw, and an empty folder leaves optionsIcons null.
            AddOption("1", "bonus", "owl", 1, optionsIcons["vqmm_1"]);
            AddOption("2", "gift", "coin", 10, optionsIcons["vqmm_2"]);
            AddOption("3", "booster", "balls", 1, optionsIcons["vqmm_3"]);
            AddOption("4", "gift", "crystals", 1, optionsIcons["vqmm_4"]);
            AddOption("5", "booster", "magicball", 1, optionsIcons["vqmm_5"]);
            AddOption("6", "booster", "magichat", 1, optionsIcons["vqmm_6"]);
            AddOption("7", "booster", "timebomb", 1, optionsIcons["vqmm_7"]);
            AddOption("8", "gift", "coin", 100, optionsIcons["vqmm_8"]);
            AddOption("9", "gift", "crystals", 1, optionsIcons["vqmm_9"]);
            AddOption("10", "gift", "randomgift1", 1, optionsIcons["vqmm_10"]);

            AddOption("11", "bonus", "owl", 1, optionsIcons["vqmm_11"]);
            AddOption("12", "gift", "coin", 10, optionsIcons["vqmm_12"]);
            AddOption("13", "booster", "balls", 1, optionsIcons["vqmm_13"]);
            AddOption("14", "gift", "crystals", 1, optionsIcons["vqmm_14"]);
            AddOption("15", "booster", "magicball", 1, optionsIcons["vqmm_15"]);
            AddOption("16", "booster", "magichat", 1, optionsIcons["vqmm_16"]);
            AddOption("17", "booster", "timebomb", 1, optionsIcons["vqmm_17"]);
            AddOption("18", "gift", "coin", 100, optionsIcons["vqmm_18"]);
            AddOption("19", "gift", "crystals", 1, optionsIcons["vqmm_19"]);
            AddOption("20", "gift", "randomgift1", 1, optionsIcons["vqmm_20"]);


            // wheelOptions indices 0 to 9 (ids 1 to 10) go to the first wheel. At most 10 item
            // managers are filled, even if more are assigned.
            for (int i = 0; (i < itemsManagers.Length) && i < 10; i++)
            {
                if (wheelOptions.Count > i)
                {
                    itemsManagers[i].Init(wheelOptions[i]);
                }
            }
            // wheelOptions indices 10 to 19 (ids 11 to 20) go to itemsManagers2 shifted back by
            // 10. For example, index 12 fills itemsManagers2[2].
            for (int i = 10; i < itemsManagers2.Length + 10; i++)
            {
                if (wheelOptions.Count > i)
                {
                    itemsManagers2[i - 10].Init(wheelOptions[i]);
                }
            }
            centerButton.interactable = true;

            inAction = false;
            inAction2 = false;

            UpdateBubblesView(disabledBubble);
            UpdateBubbles2View(disabledBubble);
            mainAudioSource = GetComponent<AudioSource>();
            var audioSourceList = new List<AudioSource> {mainAudioSource}; //instantiate an AudioSource list and assign the AudioSource to it
            SettingDialog.audioSourceList = audioSourceList; //assign the list to the static audioSourceList in the SettingDialog
        }

        void Start()
        {
            
        }

        /// <summary>
        /// Receives every extension response on the connection, including ones for commands this
        /// class ignores. The Waiting indicator is stopped for any reply.
        /// </summary>
        void ResponseReceived(BaseEvent evt)
        {
            Waiting.Stop();
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];

            Debug.Log("ResponseReceived:VQMM " + cmd +" - status: " + pars.GetBool("status"));
            
            // On a failed reply, only a failed spin re-enables the center button and shows the
            // server message, because Spin disabled the button. Other failures are only logged.
            if (!pars.GetBool("status"))
            {
                if (cmd == "VQMM_SPIN")
                {
                    centerButton.interactable = true;
                    PublicMessage(pars.GetUtfString("message"));
                }
                Commons.WriteLog("MESSAGE " + pars.GetUtfString("message"));
                return;
            }
         

            // Commands not listed here fall through without effect.
            switch (cmd)
            {
                case "VQMM_SPIN":
                    ShowResult(pars);
                    break;
                case "VQMM_JAR_UPDATE":
                    UpdateJar(pars);
                    break;
                case "VQMM_GAME_STATE":
                    LoadGameState(pars);
                    break;
                case "VQMM_GOLD_BAGS":
                    UpdateGoldBags(pars);
                    break;
                case "MINI_GAME_BET_HISTORY":
                    BetHistory(pars);
                    break;
                    case "MINI_GAME_NO_HU_HISTORY":
                    NoHuHistory(pars);
                    break;
            }           
        }

        /// <summary>
        /// Records where the drag started and where the panel was. Mini_OnDrag needs both to keep
        /// the grab offset constant.
        /// </summary>
        public void Mini_OnBeginDrag()
        {
            currentPointer = Input.mousePosition;
            centerPointer = this.transform.position;
        }
        public void Mini_OnDrag()
        {
            // The new position is the mouse position minus the offset from the panel center at
            // drag start, so the panel moves with the cursor without snapping its center to it.
            this.transform.position = new Vector3(Input.mousePosition.x - (currentPointer.x - centerPointer.x), Input.mousePosition.y - (currentPointer.y - centerPointer.y)) ;
        }
        public void Mini_PointerClick()
        {
            transform.SetAsLastSibling();
        }

        public void GetConfig()
        {
            sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
        }

        /// <summary>
        /// Opens the panel with a 0.3-second scale-up, tells the server the game is active and
        /// brings the panel to the front.
        /// </summary>
        public void Show()
        {
            sfs = Scripts.Network.ConnectionManager.Connection;
            // The listener is removed before it is added so that repeated calls do not register
            // ResponseReceived twice and handle each reply more than once.
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            // The inner panel starts at zero scale and the coroutine grows it to full size. The
            // root is set back to 0.8 because hide leaves it at zero.
            vqmmPanel.transform.localScale = Vector3.zero;
            gameObject.transform.localScale = new Vector3(0.8f, 0.8f);
            // If a wheel is still spinning when the panel is reopened, the button stays disabled
            // until FinishAnimation re-enables it.
            if (!inAction && !inAction2)
                centerButton.interactable = true;
            StartCoroutine(Commons.MoveObjectToLocalPos(vqmmPanel.gameObject, vqmmPanel.transform.localPosition, Vector3.one, 0.3f));

            ISFSObject pars = new SFSObject();
            sfs.Send(new ExtensionRequest("VQMM_ACTIVED", pars));

            _isActived = true;
            transform.SetAsLastSibling();
        }

        public void Hide()
        {
            StartCoroutine(hide());
        }
        /// <summary>
        /// Tells the server the game is inactive (only if a connection was ever obtained), silences
        /// the pointer and shrinks the inner panel over 0.3 seconds.
        /// </summary>
        IEnumerator hide()
        {
            if(sfs!=null)
            {
            ISFSObject pars = new SFSObject();
            sfs.Send(new ExtensionRequest("VQMM_DISACTIVED", pars));
            }
            pointer.AudioStop();
            StartCoroutine(Commons.MoveObjectToLocalPos(vqmmPanel.gameObject, vqmmPanel.transform.localPosition, Vector3.zero, 0.3f));
            // The wait of 0.4 seconds outlasts the 0.3-second shrink, so the root is hidden only
            // after the animation ends.
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.localScale = Vector3.zero;

            _isActived = false;
        }

        private void ActiveButton(bool isActive)
        {
        }

        #region spin

        /// <summary>
        /// Disables the center button until a reply arrives. A failed VQMM_SPIN reply re-enables it
        /// in ResponseReceived, and a successful one leads to FinishAnimation after both wheels
        /// stop.
        /// </summary>
        public void Spin()
        {
            Commons.WriteLog("Spin");
            sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            centerButton.interactable = false;
            ISFSObject pars = new SFSObject();
            pars.PutUtfString("currencyCode","gold");     
            sfs.Send(new ExtensionRequest("VQMM_SPIN", pars));
        }
        #endregion

        /// <summary>
        /// The incoming value comes from goldUpdateAmt. quyVQMM is overwritten after the coroutine
        /// starts, so the count begins at the displayed value.
        /// </summary>
        public void UpdateJar(SFSObject pars)
        {
            double quy  = pars.GetDouble("goldUpdateAmt");

            StartCoroutine(Commons.CurrencyChangeOrigin(txtQuyVQMM,quyVQMM,quy,1));

            quyVQMM = quy;
        }

        /// <summary>
        /// Same animation as UpdateJar, but the value comes from goldBag in the VQMM_GAME_STATE
        /// reply.
        /// </summary>
        public void LoadGameState(SFSObject pars)
        {
            double quy = pars.GetDouble("goldBag");

            StartCoroutine(Commons.CurrencyChangeOrigin(txtQuyVQMM, quyVQMM, quy, 1));

            quyVQMM = quy;
        }

        public void UpdateGoldBags(SFSObject pars)
        {
        }

        /// <summary>
        /// Hands the miniGameBetHistory array to the history panel, tagged with this game's type
        /// string.
        /// </summary>
        private void BetHistory(SFSObject pars)
        {
            ISFSArray betHistory = pars.GetSFSArray("miniGameBetHistory");
            Commons.WriteLog("BetHistory l " + pars.GetUtfString("message"));
            Commons.WriteLog("BetHistory " + betHistory.Size().ToString());
            betHistoryPanel.Show(betHistory, "Casino_VQMM");
        }
        private void NoHuHistory(SFSObject pars)
        {
            ISFSArray noHuHistory = pars.GetSFSArray("miniGameNoHuHistory");
            Commons.WriteLog("NoHuHistory l " + pars.GetUtfString("message"));
            Commons.WriteLog("NoHuHistory " + noHuHistory.Size().ToString());
            noHuHistoryPanel.Show(noHuHistory);
        }
        public void GetBetHistory_OnClick()
        {
            sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            ISFSObject pars = new SFSObject();
            pars.PutUtfString("userID", GameUserData.GetUserID());
            pars.PutUtfString("gameType", "Casino_VQMM");
            pars.PutUtfString("currencyCode","gold");
            sfs.Send(new ExtensionRequest("MINI_GAME_BET_HISTORY", pars));
            Waiting.Start();
        }
        /// <summary>
        /// Uses a local connection and leaves the listener alone. Its reply reaches
        /// ResponseReceived only if an earlier Show, Spin, GetConfig or GetBetHistory_OnClick added
        /// the listener.
        /// </summary>
        public void GetNoHuHistory_OnClick()
        {
           
            ISFSObject pars = new SFSObject();
            pars.PutUtfString("userID", GameUserData.GetUserID());
            pars.PutUtfString("gameType", "Casino_VQMM");
            SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
            sfs.Send(new ExtensionRequest("MINI_GAME_NO_HU_HISTORY", pars));
            Waiting.Start();
        }

        public void PublicMessage(string msg)
        {
            msgBox._Show(msg, 3);
        }
        public void ShowTenChi(string msg)
        {
        }

        #region main methods
        /// <summary>
        /// The key must be numeric text, because int.Parse throws on anything else. Options are
        /// appended in call order, so their list index is id minus 1.
        /// </summary>
        private void AddOption(string key, string type, string name, int qty, Sprite sprite)
        {
            FortuneOption option = new FortuneOption();
            option.id = int.Parse(key);
            option.type = type;
            option.name = name;
            option.qty = qty;
            option.sprite = sprite;
            wheelOptions.Add(option);
        }

        /// <summary>
        /// VQMM_SPIN
        /// </summary>
        public void ShowResult(SFSObject pars)
        {
            // Only the first two entries are used. Entry 0 sets wheel1's target, entry 1 sets
            // wheel2's target, and any further entries are only logged.
            ISFSArray items = pars.GetSFSArray("items");
            for (int i = 0; i < items.Count; i++)
            {
                ISFSObject itemObj = items.GetSFSObject(i);

                if (i == 0)
                {
                    _targetItemNum = itemObj.GetInt("itemCode");
                    _winItemAmt = itemObj.GetDouble("amt");
                    _winItemCurrency = itemObj.GetUtfString("currencyCode");
                    _winItemType = itemObj.GetUtfString("itemType");
                }
                if (i == 1)
                {
                    // Second-wheel item codes are sent as 10 to 19 or higher. Subtracting 10 gives
                    // the sector index, so code 13 targets sector 3 (angle 360 - 108 = 252).
                    _targetItemNum2 = itemObj.GetInt("itemCode") - 10;
                    _winItemAmt2 = itemObj.GetDouble("amt");
                    _winItemCurrency2 = itemObj.GetUtfString("currencyCode");
                    _winItemType2 = itemObj.GetUtfString("itemType");
                }

                Commons.WriteLog("ItemSpin " + itemObj.GetInt("itemCode") + " : name = " + itemObj.GetUtfString("itemName") + " :icon = " + itemObj.GetUtfString("iconUrl"));

            }

            // Both wheels share one random start speed between 3.0 and 3.5 degrees per step. They
            // differ only in their target angles.
            _rotateStartSpeed = 2.5f + UnityEngine.Random.Range(0.5f, 1f);
            _rotateStartSpeed2 = _rotateStartSpeed;
            _rotateCurrentSpeed = _rotateStartSpeed;
            _rotateCurrentSpeed2 = _rotateStartSpeed2;
            _allowRotate = true;
            _allowRotate2 = true;
            _allowSpeedChange = false;
            _fixedSpeedChange = 0;
            _fixedSpeedChange2 = 0;

            _allowSpeedChange = true;

            UpdateBubblesView(activeBubble);
            UpdateBubbles2View(activeBubble);
            centerButton.interactable = false;
            inAction = true;
            inAction2 = true;
        }


        /// <summary>
        /// Runs the same start sequence as ShowResult, but with fixed targets and amounts instead
        /// of a server reply.
        /// </summary>
        public void ShowResultTest()
        {
            _targetItemNum = 1;
            _winItemAmt = 100;
            _winItemCurrency = "gold";
            _winItemType = "gold";

            _targetItemNum2 = 2;
            _winItemAmt2 = 1000;
            _winItemCurrency2 = "silver";
            _winItemType2 = "silver";         
            _rotateStartSpeed = 2.5f + UnityEngine.Random.Range(0.5f, 1f);
            _rotateStartSpeed2 = _rotateStartSpeed;
            _rotateCurrentSpeed = _rotateStartSpeed;
            _rotateCurrentSpeed2 = _rotateStartSpeed2;
            _allowRotate = true;
            _allowRotate2 = true;
            _allowSpeedChange = false;
            _fixedSpeedChange = 0;
            _fixedSpeedChange2 = 0;

            _allowSpeedChange = true;

            UpdateBubblesView(activeBubble);
            UpdateBubbles2View(activeBubble);
            centerButton.interactable = false;
            inAction = true;
            inAction2 = true;
        }

        /// <summary>
        /// Converts a 1-based item id into a sector index for both wheels. For example, id 4 gives
        /// sector 3.
        /// </summary>
        public void SetWinData(int itemId)
        {
            _allowSpeedChange = true;
            _targetItemNum = (itemId - 1);
            _targetItemNum2 = (itemId - 1);
        }
        #endregion
        #region update

        /// <summary>
        /// Physics-rate loop that drives both wheels. Each wheel passes through a fast phase, a
        /// slow phase and a stop check, using separate state for wheel1 and wheel2.
        /// </summary>
        void FixedUpdate()
        {
            // SmartFox events are delivered here, so ResponseReceived runs on the main thread at
            // fixed-step rate.
            if(sfs!=null)
            {
                 sfs.ProcessEvents();
            }      
            // Fast phase. Starting at 3.0, about 74 steps at -0.0068 bring the speed to 2.5, about
            // 49 steps at -0.01015 bring it to 2.0, and about 37 steps at -0.0135 bring it to 1.5.
            if (_allowRotate && _rotateCurrentSpeed > 1.5f)
            {
                wheel1.transform.Rotate(0, 0, -_rotateCurrentSpeed);
                if (_allowSpeedChange)
                {
                    if (_rotateCurrentSpeed > 2.5f)
                    {
                        _rotateCurrentSpeed -= 0.0068f;
                    }
                    else if (_rotateCurrentSpeed > 2)
                    {
                        _rotateCurrentSpeed -= 0.01015f;
                    }
                    else
                    {
                        _rotateCurrentSpeed -= 0.0135f;
                    }
                }
                FixBubbles();
                FixPointer();
            }

            // Slow phase. The speed holds near 1.5 until GetFixedSpeedChange returns a rate. A
            // steady rate of about 0.003 then covers roughly 1.5²/(2·0.003) ≈ 375 degrees before
            // stopping, which is about one more turn.
            if (_allowRotate && _rotateCurrentSpeed <= 1.5f)
            {
                wheel1.transform.Rotate(0, 0, -_rotateCurrentSpeed);
                if (_fixedSpeedChange == 0)
                {
                    _fixedSpeedChange = GetFixedSpeedChange();
                }
                if (_fixedSpeedChange != 0)
                {
                    _rotateCurrentSpeed -= _fixedSpeedChange;
                }

                FixBubbles();
                float pointerMultpiler = FixPointer();
                // Just before stopping, the wheel is nudged when it is 14 or more degrees from the
                // target angle. Above the target it gets a little more speed to keep turning.
                // Below the target the speed is set negative, which reverses it slightly and
                // triggers the stop branch.
                if (_rotateCurrentSpeed > 0 && _rotateCurrentSpeed < 0.02f)
                {
                    float correctAngle = (360 - _targetItemNum * 36);
                    Quaternion wheelRotation = wheel1.transform.localRotation;
                    Vector3 eulerAngle = wheelRotation.eulerAngles;
                    // Example: target index 3 gives a correctAngle of 252. At z = 270 the
                    // difference is 18, so 0.005 is added to the speed.
                    if (eulerAngle.z - correctAngle >= 14)
                    {
                        _rotateCurrentSpeed += 0.005f;
                        UnityEngine.Debug.Log("ADD SPEED | this._rotateCurrentSpeed = " + _rotateCurrentSpeed);
                    }
                    if(wheel1.transform.localRotation.eulerAngles.z - correctAngle <= -14)
                    {
                        _rotateCurrentSpeed = -0.005f;
                        wheel1.transform.Rotate(0, 0, -_rotateCurrentSpeed);
                        UnityEngine.Debug.Log("MINUS SPEED | this._rotateCurrentSpeed = " + _rotateCurrentSpeed);
                    }
                }
                // Once stopped, the pointer multiplier tells how close the wheel is to a sector
                // edge. Values under 6 or over 33 are within about 6 or 3 degrees of an edge.
                if (_rotateCurrentSpeed <= 0)
                {
                    _allowRotate = false;
                    // Near an edge, the wheel creeps toward the opposite side of the spin (+1).
                    // Values from just over 30 up to 33 creep the other way. Anything between 6
                    // and 30 counts as settled.
                    if (pointerMultpiler < 6 || pointerMultpiler > 33)
                    {
                        Debug.Log("1");
                        StartCoroutine(FinishRotation(0.05f, 1));
                    }
                    else if (pointerMultpiler > 30)
                    {
                        Debug.Log("2");
                        StartCoroutine(FinishRotation(0.025f, -1));
                    }
                    else
                    {
                        Debug.Log("3");
                        Done();
                    }
                }
            }

            // Same staged slowdown as the wheel1 block above, using wheel2's own speed, rate and
            // target.
            if (_allowRotate2 && _rotateCurrentSpeed2 > 1.5f)
            {
                wheel2.transform.Rotate(0, 0, -_rotateCurrentSpeed2);
                if (_allowSpeedChange)
                {
                    if (_rotateCurrentSpeed2 > 2.5f)
                    {
                        _rotateCurrentSpeed2 -= 0.0068f;
                    }
                    else if (_rotateCurrentSpeed2 > 2)
                    {
                        _rotateCurrentSpeed2 -= 0.01015f;
                    }
                    else
                    {
                        _rotateCurrentSpeed2 -= 0.0135f;
                    }
                }
                FixBubbles2();
                FixPointer2();
            }

            // Same slow phase for wheel2. Its stop check and creep choice use FixPointer2, which
            // does not move the pointer object.
            if (_allowRotate2 && _rotateCurrentSpeed2 <= 1.5f)
            {
                wheel2.transform.Rotate(0, 0, -_rotateCurrentSpeed2);
                if (_fixedSpeedChange2 == 0)
                {
                    _fixedSpeedChange2 = GetFixedSpeedChange2();
                }
                if (_fixedSpeedChange2 != 0)
                {
                    _rotateCurrentSpeed2 -= _fixedSpeedChange2;
                }

                FixBubbles2();
                float pointerMultpiler2 = FixPointer2();
                if (_rotateCurrentSpeed2 > 0 && _rotateCurrentSpeed2 < 0.02f)
                {
                    float correctAngle2 = (360 - _targetItemNum2 * 36);
                    if (wheel2.transform.localRotation.eulerAngles.z - correctAngle2 >= 14)
                    {
                        _rotateCurrentSpeed2 += 0.005f;
                    }
                    if (wheel2.transform.localRotation.eulerAngles.z - correctAngle2 <= -14)
                    {
                        _rotateCurrentSpeed2 = -0.005f;
                        wheel2.transform.Rotate(0, 0, -_rotateCurrentSpeed2);
                    }
                }
                if (_rotateCurrentSpeed2 <= 0)
                {
                    _allowRotate2 = false;
                    if (pointerMultpiler2 < 6 || pointerMultpiler2 > 33)
                    {
                        StartCoroutine(FinishRotation2(0.05f, 1));
                    }
                    else if (pointerMultpiler2 > 30)
                    {
                        StartCoroutine(FinishRotation2(0.025f, -1));
                    }
                    else
                    {
                        Done2();
                    }
                }
            }
        }


        void Update()
        {
        }
        #endregion

        /// <summary>
        /// Sets the timer flag and calls SetPayButton or SetFreeButton.
        /// </summary>
        private void EnableTimer()
        {
            _freeTimerEnabled = true;
            SetPayButton();
        }

        private void DisableTimer()
        {
            _freeTimerEnabled = false;
            SetFreeButton();
        }

        private void UpdateTimer(float timeLeft)
        {
        }

        private void SetFreeButton()
        {
        }
        private void SetPayButton()
        {
        }

        #region wheel actions
        /// <summary>
        /// Each bubble gets the negative of wheel1's z angle, which cancels the wheel's rotation
        /// for that bubble.
        /// </summary>
        private void FixBubbles()
        {
            Vector3 eulerAngle = wheel1.transform.localRotation.eulerAngles;
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i].localRotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, -eulerAngle.z);
            }
        }
        private void FixBubbles2()
        {
            Vector3 eulerAngle = wheel2.transform.localRotation.eulerAngles;
            for (int i = 0; i < bubbles2.Length; i++)
            {
                bubbles2[i].localRotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, -eulerAngle.z);
            }
        }

        /// <summary>
        /// Returns the angle within the current sector, measured from the sector's leading edge.
        /// For example, at z = 100: (100 + 18) % 36 = 10, and the sector is floor(118 / 36) = 3,
        /// which enables sectors[7].
        /// </summary>
        private float FixPointer()
        {
            float multiplier;
            Vector3 eulerAngle;
            eulerAngle = wheel1.transform.localRotation.eulerAngles;
            multiplier = (Mathf.Abs(eulerAngle.z) + _pointerWheelShift) % _pointerWheelDelta;
            pointer.UpdateRotation(multiplier, _isActived);
            // z runs from 0 to 360, so this sector number runs from 0 to 10. Both ends mean the
            // same sector near 0 degrees, which UpdateSectors treats as one.
            int sector = Mathf.FloorToInt((eulerAngle.z + _pointerWheelShift) / _pointerWheelDelta);
            UpdateSectors(sector);
            return multiplier;
        }
        /// <summary>
        /// Same math as FixPointer for wheel2, but it only updates sectors2 and does not rotate the
        /// pointer.
        /// </summary>
        private float FixPointer2()
        {
            float multiplier;
            Vector3 eulerAngle;
            eulerAngle = wheel2.transform.localRotation.eulerAngles;
            multiplier = (Mathf.Abs(eulerAngle.z) + _pointerWheelShift) % _pointerWheelDelta;

            int sector = Mathf.FloorToInt((eulerAngle.z + _pointerWheelShift) / _pointerWheelDelta);

            if (sector < 0)
            {
                sector = 0;
            }
            UpdateSectors2(sector);
            return multiplier;
        }

        /// <summary>
        /// Sector 0 is mapped to 10, so angles just past 0 and just under 360 both enable index 0.
        /// Other sectors map to index 10 - sector, from 1 to 9.
        /// </summary>
        private void UpdateSectors(int sector)
        {
            if (sector == 0)
            {
                sector = 10;
            }
            for (int i = 0; i < sectors.Length; i++)
            {
                if (sectors[i] != null)
                {
                    sectors[i].enabled = i == 10 - sector;
                }
            }
        }
        private void UpdateSectors2(int sector)
        {
            if (sector == 0)
            {
                sector = 10;
            }
            for (int i = 0; i < sectors2.Length; i++)
            {
                if (sectors2[i] != null)
                {
                    sectors2[i].enabled = i == 10 - sector;
                }
            }
        }

        /// <summary>
        /// Returns 0 (no rate yet) until wheel1 is within 10 degrees above the target angle. It
        /// then returns a random rate between about 0.00293 and 0.00312 per step. A target index of
        /// 0 uses angle 0 rather than 360.
        /// </summary>
        private float GetFixedSpeedChange()
        {
            float angle = (360 - _targetItemNum * 36);
            if (angle == 360)
            {
                angle = 0;
            }

            Quaternion wheelRotation = wheel1.transform.localRotation;
            Vector3 eulerAngle = wheelRotation.eulerAngles;
            // The wheel's z angle is decreasing, so this waits until the wheel has not yet passed
            // the target angle on this turn and is within 10 degrees of it.
            if (Mathf.Abs(eulerAngle.z) < angle)
            {
                return 0;
            }
            float angleDiff = Mathf.Abs(wheel1.transform.localRotation.eulerAngles.z) - angle;
            if (angleDiff <= 10)
            {
                return 0.003f + UnityEngine.Random.Range(-0.00007f, 0.00012f);
            }

            return 0;
        }
        private float GetFixedSpeedChange2()
        {
            float angle = (360 - _targetItemNum2 * 36);
            if (angle == 360)
            {
                angle = 0;
            }

            Quaternion wheelRotation = wheel2.transform.localRotation;
            Vector3 eulerAngle = wheelRotation.eulerAngles;
            if (Mathf.Abs(eulerAngle.z) < angle)
            {
                return 0;
            }
            float angleDiff = Mathf.Abs(wheel2.transform.localRotation.eulerAngles.z) - angle;
            if (angleDiff <= 10)
            {
                return 0.003f + UnityEngine.Random.Range(-0.00007f, 0.00012f);
            }
            return 0;
        }
        #endregion

        #region finish
        /// <summary>
        /// Moves wheel1 by speed × direction degrees per frame. The speed drops by 0.3 × deltaTime
        /// per frame only while the pointer multiplier is between 6 and 30, so the wheel never
        /// stops on a sector edge.
        /// </summary>
        private IEnumerator FinishRotation(float speed, float direction)
        {
            while (speed > 0)
            {
                // Moves once per rendered frame rather than in FixedUpdate, so the creep rate
                // follows the frame rate.
                yield return new WaitForEndOfFrame();
                wheel1.transform.Rotate(0f, 0f, speed * direction);
                FixBubbles();
                float mult = FixPointer();
                if (mult > 6 && mult < 30)
                {
                    speed -= 0.3f * Time.deltaTime;
                }
            }

            Done();
        }
        private IEnumerator FinishRotation2(float speed, float direction)
        {
            while (speed > 0)
            {
                yield return new WaitForEndOfFrame();
                wheel2.transform.Rotate(0f, 0f, speed * direction);
                FixBubbles2();
                float mult = FixPointer2();
                if (mult > 6 && mult < 30)
                {
                    speed -= 0.3f * Time.deltaTime;
                }
            }

            Done2();
        }


        /// <summary>
        /// Called once wheel1 has come to rest. If wheel2 is already done, this call finishes the
        /// spin.
        /// </summary>
        private void Done()
        {
            Debug.Log("Done1");
            inAction = false;
            UpdateBubblesView(disabledBubble);
            if (!inAction && !inAction2)
            {
                FinishAnimation();
            }
        }
        private void Done2()
        {
            Debug.Log("Done2");
            inAction2 = false;
            UpdateBubbles2View(disabledBubble);
            if (!inAction && !inAction2)
            {
                FinishAnimation();
            }
        }

        /// <summary>
        /// Runs when the second wheel stops. It re-enables spinning, floats one cash label for each
        /// wheel that won a positive gold or silver amount, and plays the nohu effect if either
        /// wheel's type is nohu.
        /// </summary>
        private void FinishAnimation()
        {
            centerButton.interactable = true;

            if (_winItemAmt > 0)
            {
                if(_winItemType == "gold" || _winItemType == "silver")
                {
                    StartCoroutine(_ShowCashAffect(_winItemAmt, _winItemCurrency));       
                }
            }
            if (_winItemAmt2 > 0)
            {
                if (_winItemType2 == "gold" || _winItemType2 == "silver")
                {
                    StartCoroutine(_ShowCashAffect(_winItemAmt2, _winItemCurrency2));
                }
            }
             if (_winItemType == "nohu" || _winItemType2 == "nohu")
            {
                coinDrop.gameObject.SetActive(true);
                Commons.SoundPlay("nohu", mainAudioSource);

                // ShowMotion runs 0.1 seconds after the coin drop object is activated, not in the
                // same frame.
                StartCoroutine(DelayAction(0.1f, () =>
                {
                    coinDrop.ShowMotion();
                }));
            }

        }

        /// <summary>
        /// Waits dTime seconds, then runs the callback once.
        /// </summary>
        IEnumerator DelayAction(float dTime, Action callback)
        {
            yield return new WaitForSeconds(dTime);
            callback.Invoke();
        }
        private void UpdateBubblesView(Sprite sprite)
        {
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i].gameObject.GetComponent<Image>().sprite = sprite;
            }
        }
        private void UpdateBubbles2View(Sprite sprite)
        {
            for (int i = 0; i < bubbles2.Length; i++)
            {
                bubbles2[i].gameObject.GetComponent<Image>().sprite = sprite;
            }
        }

        /// <summary>
        /// Floats a value label up from wheel1's position. Gold uses the WonCash prefab with a plus
        /// sign, for example 12500 shown as +12,500. Silver uses the LoseCash prefab without a
        /// sign.
        /// </summary>
        IEnumerator _ShowCashAffect(double cashAffect, string currencyCode)
        {
            if (cashAffect == 0)
                yield break;


            GameObject go = null;
            if (currencyCode == "gold")
            {
                go = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"));
                go.GetComponent<Text>().text = string.Format("+{0:N0}", cashAffect);
            }

            if (currencyCode == "silver")
            {
                go = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/LoseCash"));
                go.GetComponent<Text>().text = string.Format("{0:N0}", cashAffect);
            }

            // Labels from either wheel start at wheel1's position.
            go.transform.position = wheel1.transform.position;

            // A scene object tagged MiniMessageManager must exist, because the label is parented
            // to it.
            GameObject notiManager = GameObject.FindGameObjectWithTag("MiniMessageManager");
            go.transform.SetParent(notiManager.transform);

            // One random horizontal offset between -50 and 50 is applied both to the start point
            // and again to the target point, so the label drifts sideways as well as up by 40 to
            // 90.
            float randomX = UnityEngine.Random.Range(50f, -50f);
            go.transform.localPosition = new Vector3(go.transform.localPosition.x + randomX, go.transform.localPosition.y + 10);
            Vector3 t = go.transform.localPosition;
            Vector3 v = new Vector3(t.x + randomX, go.transform.localPosition.y + UnityEngine.Random.Range(40f, 90f));
            go.transform.localScale = new Vector3(1, 1, 1);

            // The label moves to its target over 2 seconds. The remaining arguments are passed
            // through to Commons.MoveObjectToLocalPos.
            StartCoroutine(Commons.MoveObjectToLocalPos(go, v, new Vector3(1, 1), 2f, true, true, 2));


        }

      

      
        #endregion
       }
}
