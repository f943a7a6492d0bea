/*
 * Runs a mini poker slot panel in Unity and talks to a SmartFox server through extension requests,
 * with ResponseReceived handling every reply. FixedUpdate pumps the connection's queued events, so
 * replies are handled there; it also fires auto-spins. Spin sends the bet and clears _canSpin; a
 * successful reply runs LoadCards, which builds and tweens five card columns, shows the cash
 * change, and then allows spinning again. Server pushes keep one jar amount per bet rank in
 * quyMiniPoker, and the label follows the selected betRank. Show registers the listener and marks
 * the panel active for auto-spin, and Hide undoes both.
 */
using Casino.Utility;
using Holoville.HOTween;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.PokerMini
{
    public class PokerMiniManager : MonoBehaviour
    {

        public GameObject pokerMiniPanel;
        public Image imgPlayerCoin;
        public Text txtPlayerCash;
        public Text txtQuyMiniPoker;
        public GameObject panelLuatChoi;
        private double _playerCash;
        private Coroutine _playerCashCoroutine;
        /// <summary>
        /// Index into quyMiniPoker and the rank sent with each spin: 0, 1 and 2 for the gold
        /// buttons 1, 10 and 100, and 3, 4 and 5 for the same buttons in silver.
        /// </summary>
        public int betRank;
        /// <summary>
        /// Compared against "gold" and "silver" only; any other value makes BtnBetChange_OnClick
        /// leave betRank unchanged.
        /// </summary>
        public string betCurrency;
        public double PlayerCash
        {
            get
            {
                return this._playerCash;
            }
            set
            {
                // Setting an equal value returns early, so a running count-up animation is not
                // restarted for nothing.
                if (this._playerCash == value)
                    return;
                if (_playerCashCoroutine != null)
                {
                    StopCoroutine(_playerCashCoroutine);
                }
                // The field still holds the old amount here, so the animation runs from the
                // previous value to the new one; it is written only afterwards.
                _playerCashCoroutine = StartCoroutine(Commons.CurrencyChange(txtPlayerCash, this._playerCash, value, 1f, dotformat: true));
                this._playerCash = value;
            }
        }
        public bool isAutoSpin;
        public Image betImgCurrency;
        public Button btnAutoSpin;
        public Button btnBet1;
        public Button btnBet10;
        public Button btnBet100;
        private bool _isActived;
        private bool _canSpin;

        /// <summary>
        /// Six jar amounts, one per betRank (0 to 5), filled by UpdateGoldBags and UpdateJar; any
        /// rank outside 0 to 5 throws IndexOutOfRangeException.
        /// </summary>
        private double[] quyMiniPoker = new double[6];
        public Image imgChoGat;
        public Image imgGat;
        public Image imgLuatChoi;
        public bool isLoadLuatChoi;
        public MiniGameBetHistory betHistoryPanel;
        public MiniGameNoHuHistory noHuHistoryPanel;
        private AudioSource mainAudioSource;
        public CoinDrop coinDrop;//nohu
        public Message msgTenChi;
        public Message msgBox;
        /// <summary>
        /// Replaces SettingDialog.audioSourceList with this object's AudioSource and the one on
        /// panelCards. panelCards is an inspector field, so it is already set when Awake runs.
        /// </summary>
        private void Awake()
        {
            this.mainAudioSource = this.GetComponent<AudioSource>();
            List<AudioSource> _audioSourceList = new List<AudioSource>();
            _audioSourceList.Add(this.mainAudioSource);
            _audioSourceList.Add(panelCards.GetComponent<AudioSource>());
            SettingDialog.audioSourceList = _audioSourceList;
        }

        private void Start()
        {
            // Spinning starts enabled. Only Spin clears it; it is set back by a failed spin reply,
            // at the end of LoadCards, or by UpdateGoldBags.
            this._canSpin = true;
        }

        private Sfs2X.SmartFox sfs;
        private bool isConfigLoaded;
        /// <summary>
        /// Waiting.Stop runs for every extension response, whatever its cmd, which ends the
        /// indicator started by the history requests.
        /// </summary>
        private void ResponseReceived(BaseEvent evt)
        {
            Waiting.Stop();
            string cmd = (string)evt.Params["cmd"];
            SFSObject pars = (SFSObject)evt.Params["params"];
            Debug.Log("ResponseReceived: " + cmd + " - status: " + pars.GetBool("status"));

            // On a failed reply, only a spin failure changes state: spinning is re-enabled,
            // auto-spin is turned off with its icon reset, and the server message is shown. Any
            // other failed command is just logged.
            if (!pars.GetBool("status"))
            {
                if (cmd == "POKER_MINI_SPIN")
                {
                    this._canSpin = true;
                    isAutoSpin = false;
                    PublicMessage(pars.GetUtfString("message"));
                    btnAutoSpin.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/MiniPoker/mnp_tuquay_uncheck");
                }
                Commons.WriteLog("MESSAGE " + pars.GetUtfString("message"));
                return;
            }

            // Successful replies are routed by cmd; unknown commands are ignored.
            switch (cmd)
            {
                case "POKER_MINI_SPIN":
                    StartCoroutine(LoadCards(pars));
                    break;
                case "POKER_MINI_JAR_UPDATE":
                    UpdateJar(pars);
                    break;
                case "POKER_MINI_GOLD_BAGS":
                    UpdateGoldBags(pars);
                    break;
                case "MINI_GAME_BET_HISTORY":
                    BetHistory(pars);
                    break;
                case "MINI_GAME_NO_HU_HISTORY":
                    NoHuHistory(pars);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ProcessEvents dispatches the SmartFox events queued since the last tick, so
        /// ResponseReceived runs on the main thread inside this method.
        /// </summary>
        private void FixedUpdate()
        {
            if (this.sfs != null)
            {
                sfs.ProcessEvents();
            }
            // Auto-spin calls Spin on every tick that is allowed. Spin clears _canSpin at once, so
            // only one spin request is in flight until the reply handling sets it back.
            if (this.isAutoSpin && this._isActived && this._canSpin)
                Spin();
            // The two lever images are swapped so exactly one is visible, following _canSpin.
            this.imgChoGat.gameObject.SetActive(this._canSpin);
            this.imgGat.gameObject.SetActive(!this._canSpin);
        }

        public Vector3 currentPointer;
        public Vector3 centerPointer;
        /// <summary>
        /// Stores the offset between the pointer and the panel at drag start, so the panel does not
        /// jump to the pointer.
        /// </summary>
        public void Mini_OnBeginDrag()
        {
            this.currentPointer = Input.mousePosition;
            this.centerPointer = this.transform.position;
        }

        public void Mini_OnDrag()
        {
            // Keeps the start offset. Example: pointer (500,300) and center (480,320) give offset
            // (20,-20); moving the pointer to (600,300) puts the panel at (580,320). The z
            // coordinate becomes 0.
            this.transform.position = new Vector3(Input.mousePosition.x - (this.currentPointer.x - this.centerPointer.x), Input.mousePosition.y - (this.currentPointer.y - this.centerPointer.y));
        }

        public void Mini_PointerClick()
        {
            // Moving the object to the end of its parent's children draws it above its sibling
            // panels.
            this.transform.SetAsLastSibling();
        }

        public void GetConfig()
        {
            this.sfs = Scripts.Network.ConnectionManager.Connection;

            // Removing before adding keeps ResponseReceived registered once. Show, Spin and both
            // history requests repeat this pair, so a connection object that was replaced also
            // gets the listener.
            this.sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            this.isConfigLoaded = true;
        }

        /// <summary>
        /// Opens the panel. It sets the panel to zero scale and passes it to
        /// Commons.MoveObjectToLocalPos with a (1,1,1) target over 0.3 s, tells the server the game
        /// is active, and sets _isActived so FixedUpdate may auto-spin. isLoadLuatChoi is cleared
        /// so the rules image is fetched again once per opening.
        /// </summary>
        public void Show()
        {
            this.sfs = Scripts.Network.ConnectionManager.Connection;

            this.sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            this.pokerMiniPanel.transform.localScale = Vector3.zero;
            this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

            isLoadLuatChoi = false;
            if (!this.isConfigLoaded)
            {
                GetConfig();
            }
            this.StartCoroutine(Commons.MoveObjectToLocalPos(this.pokerMiniPanel.gameObject, this.pokerMiniPanel.transform.localPosition, new Vector3(1f, 1f, 1f), 0.3f, true, false, 0f));

            ISFSObject request = SFSObject.NewInstance();
            this.sfs.Send(new ExtensionRequest("POKER_MINI_ACTIVED", request));
            this._isActived = true;
            // LoadDefaultValue resets button labels, sprites and the card layout, but it does not
            // change betRank or betCurrency.
            LoadDefaultValue();
        }

        public void Hide()
        {
            StartCoroutine(hide());

        }
        /// <summary>
        /// Auto-spin is switched off first so FixedUpdate does not send a spin while the panel
        /// closes. The 0.4 s wait outlasts the 0.3 s panel animation, and only then is the root
        /// collapsed to zero scale and _isActived cleared.
        /// </summary>
        IEnumerator hide()
        {
            this.isAutoSpin = false;

            if (this.sfs != null)
            {
                ISFSObject request = SFSObject.NewInstance();
                this.sfs.Send(new ExtensionRequest("POKER_MINI_DISACTIVED", request));
            }
            Commons.SoundStop(panelCards.GetComponent<AudioSource>());

            this.StartCoroutine(Commons.MoveObjectToLocalPos(this.pokerMiniPanel.gameObject, this.pokerMiniPanel.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f, true, false, 0f));
            yield return new WaitForSeconds(0.4f);
            this.gameObject.transform.localScale = new Vector3(0, 0, 0);
            this._isActived = false;
        }

        private void ActiveButton(bool isActive)
        {

        }

        /// <summary>
        /// Ignored during auto-spin so the bet stays fixed between automatic spins. index and
        /// betCurrency select the rank; for example, silver with index 10 gives betRank 4 and the
        /// label "10K". Any other index leaves betRank as it was and leaves all three buttons
        /// unhighlighted.
        /// </summary>
        public void BtnBetChange_OnClick(int index)
        {
            if (this.isAutoSpin)
            {
                return;
            }
            if (index == 1 && betCurrency == "gold")
            {
                betRank = 0;
                btnBet1.GetComponentInChildren<Text>().text = "100";
            }
            else if (index == 10 && betCurrency == "gold")
            {
                betRank = 1;
                btnBet10.GetComponentInChildren<Text>().text = "1K";
            }
            else if (index == 100 && betCurrency == "gold")
            {
                betRank = 2;
                btnBet100.GetComponentInChildren<Text>().text = "10K";
            }
            if (index == 1 && betCurrency == "silver")
            {
                betRank = 3;
                btnBet1.GetComponentInChildren<Text>().text = "1K";
            }
            else if (index == 10 && betCurrency == "silver")
            {
                betRank = 4;
                btnBet10.GetComponentInChildren<Text>().text = "10K";
            }
            else if (index == 100 && betCurrency == "silver")
            {
                betRank = 5;
                btnBet100.GetComponentInChildren<Text>().text = "100K";
            }
            // Only the clicked button gets the highlight sprite; the other two get the plain one.
            this.btnBet1.GetComponentInChildren<Image>().sprite = (index == 1 ? Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc_hightlight") : Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc"));
            this.btnBet10.GetComponentInChildren<Image>().sprite = (index == 10 ? Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc_hightlight") : Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc"));
            this.btnBet100.GetComponentInChildren<Image>().sprite = (index == 100 ? Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc_hightlight") : Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc"));

            Commons.WriteLog("BetChange : " + quyMiniPoker[betRank]);
            // The jar label always counts up from 0 to the stored amount for the new rank.
            this.StartCoroutine(Commons.CurrencyChangeOrigin(this.txtQuyMiniPoker, 0d, quyMiniPoker[betRank], 1f, dotformat: true));
        }

        /// <summary>
        /// Switching currency shifts betRank by 3, so the same button stays selected: gold rank 2
        /// (10K) becomes silver rank 5 (100K). Any currency other than "gold" is switched to gold
        /// with betRank lowered by 3.
        /// </summary>
        public void BtnCurrencyChange_OnClick()
        {
            if (this.isAutoSpin)
            {
                return;
            }
            if (betCurrency == "gold")
            {
                betCurrency = "silver";
                betRank += 3;
                btnBet1.GetComponentInChildren<Text>().text = "1K";
                btnBet10.GetComponentInChildren<Text>().text = "10K";
                btnBet100.GetComponentInChildren<Text>().text = "100K";
            }
            else
            {
                betCurrency = "gold";
                betRank -= 3;
                btnBet1.GetComponentInChildren<Text>().text = "100";
                btnBet10.GetComponentInChildren<Text>().text = "1K";
                btnBet100.GetComponentInChildren<Text>().text = "10K";
            }
            this.betImgCurrency.sprite = (betCurrency == "gold" ? Resources.Load<Sprite>("Sprites/Coins/tien1") : Resources.Load<Sprite>("Sprites/Coins/tien2"));
            Commons.WriteLog("BetRank change currency : " + betRank);
            this.StartCoroutine(Commons.CurrencyChangeOrigin(this.txtQuyMiniPoker, 0, quyMiniPoker[betRank], 1f, dotformat: true));
        }

        public void BtnAutoSpin_OnClick()
        {
            // Only flips the flag; the spins themselves are sent from FixedUpdate.
            this.isAutoSpin = !this.isAutoSpin;
            this.btnAutoSpin.GetComponentInChildren<Image>().sprite = this.isAutoSpin ? Resources.Load<Sprite>("Sprites/MiniPoker/mnp_tuquay_check") : Resources.Load<Sprite>("Sprites/MiniPoker/mnp_tuquay_uncheck");
        }

        public void LoadDefaultValue()
        {
            isAutoSpin = false;
            btnBet1.GetComponentInChildren<Text>().text = "100";
            btnBet10.GetComponentInChildren<Text>().text = "1K";
            btnBet100.GetComponentInChildren<Text>().text = "10K";
            btnBet1.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc_hightlight");
            btnBet10.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc");
            btnBet100.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/MiniPoker/mnp_nut_cuoc");
            betImgCurrency.sprite = Resources.Load<Sprite>("Sprites/Coins/tien1");
            btnAutoSpin.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/MiniPoker/mnp_tuquay_uncheck");
            DefaultCard();
        }

        public RectTransform panelCards;
        private List<List<GameObject>> _cards;
        /// <summary>
        /// Runs after a successful spin reply. It reads the dealt cards, the result name, the
        /// isNoHu flag and the cash change, then rebuilds the card columns. The listed children are
        /// destroyed later in the frame, so the loop can run over them while they are removed.
        /// </summary>
        IEnumerator LoadCards(SFSObject pars)
        {
            int[] lstCardInHand = pars.GetIntArray("cardInHand");
            string tenChi = pars.GetUtfString("tenChi");

            bool isNoHu = pars.GetBool("isNoHu");
            double cashAffect = pars.GetDouble("userCashAffect");
            foreach (Transform t in panelCards)
            {
                Destroy(t.gameObject);
            }
            _cards = new List<List<GameObject>>();
            List<int> col1 = Casino.Utility.Util.RandomCards(7, 4, 56);
            List<int> col2 = Casino.Utility.Util.RandomCards(9, 4, 56);
            List<int> col3 = Casino.Utility.Util.RandomCards(11, 4, 56);
            List<int> col4 = Casino.Utility.Util.RandomCards(13, 4, 56);
            List<int> col5 = Casino.Utility.Util.RandomCards(17, 4, 56);
            // The server's cards are used only when exactly five arrive. Each goes just before the
            // last entry of its column, at index Count-2, which is the card that ends at the
            // bottom row after the tween.
            if (lstCardInHand.Length == 5)
            {
                col1.Insert(col1.Count - 1, lstCardInHand[0]);
                col2.Insert(col2.Count - 1, lstCardInHand[1]);
                col3.Insert(col3.Count - 1, lstCardInHand[2]);
                col4.Insert(col4.Count - 1, lstCardInHand[3]);
                col5.Insert(col5.Count - 1, lstCardInHand[4]);
            }
            List<List<int>> colData = new List<List<int>>() { col1, col2, col3, col4, col5 };
            int index = 0;

            for (int i = 0; i < colData.Count; i++)
            {
                List<GameObject> hand = new List<GameObject>();
                for (int j = 0; j < colData[i].Count; j++)
                {
                    GameObject card = (GameObject)Instantiate(Resources.Load("Prefaps/MiniGame/PokerCard"));
                    card.name = "card " + index;
                    card.transform.SetParent(panelCards);
                    // The x values -96, -48, 0, 48 and 96 center five columns. Rows start at y=0
                    // and climb 70 units per card.
                    card.transform.localPosition = new Vector3(48 * (i - 2), 70 * (j));
                    card.transform.localScale = new Vector3(1f, 1f, 1f);
                    Card cardControl = card.GetComponent<Card>();
                    cardControl.cardNumber = colData[i][j];
                    card.SetActive(true);
                    hand.Add(card);
                    index++;
                }

                _cards.Add(hand);
            }
            float timeMove = 0;
            for (int i = 0; i < _cards.Count; i++)
            {
                // Each column drops 70*(Count-2). With 8 entries, des is 420, so the card at index
                // 6 moves from y=420 to y=0, the row where the column began.
                float des = 70 * (_cards[i].Count - 2);
                // Columns land one after another at 1.0, 1.5, 2.0, 2.5 and 3.0 s with an
                // overshooting ease. After the loop, timeMove holds the last column's 3.0 s.
                timeMove = 1f + 0.5f * i;
                for (int j = 0; j < _cards[i].Count; j++)
                {
                    TweenMoveTo(_cards[i][j], EaseType.EaseOutBack, des, timeMove);
                }
            }
            Commons.SoundPlay("quaybai", this.panelCards.GetComponent<AudioSource>());
            // The spin sound stops halfway, at 1.5 s, and the results appear at 3.0 s when the
            // last column has landed.
            yield return new WaitForSeconds(timeMove / 2);
            Commons.SoundStop(this.panelCards.GetComponent<AudioSource>());
            yield return new WaitForSeconds(timeMove / 2);
            StartCoroutine(_ShowCashAffect(cashAffect));
            if (!string.IsNullOrEmpty(tenChi))
            {
                this.ShowTenChi(tenChi);
            }
            // The coin drop object is switched on first, and its motion starts 0.1 s later through
            // DelayAction.
            if (isNoHu)
            {
                this.coinDrop.gameObject.SetActive(true);
                Commons.SoundPlay("nohu", this.mainAudioSource);
                StartCoroutine(DelayAction(0.1f, () => { this.coinDrop.ShowMotion(); }));
            }
            // Spinning is allowed again 1 s after the results appear, which also sets the gap
            // between auto-spins.
            yield return new WaitForSeconds(1f);
            this._canSpin = true;
        }
        IEnumerator DelayAction(float dTime, System.Action callback)
        {
            yield return new WaitForSeconds(dTime);
            callback.Invoke();
        }

        /// <summary>
        /// Draws the idle layout: one list per column from Util.RandomCards, placed the same way as
        /// in LoadCards but without any tween, so the cards stay at their stacked start positions.
        /// </summary>
        public void DefaultCard()
        {
            foreach (Transform t in panelCards)
            {
                Destroy(t.gameObject);
            }

            this._cards = new List<List<GameObject>>();
            List<int> col1 = Casino.Utility.Util.RandomCards(1, 4, 14);
            List<int> col2 = Casino.Utility.Util.RandomCards(1, 15, 24);
            List<int> col3 = Casino.Utility.Util.RandomCards(1, 25, 34);
            List<int> col4 = Casino.Utility.Util.RandomCards(1, 35, 44);
            List<int> col5 = Casino.Utility.Util.RandomCards(1, 45, 56);
            List<List<int>> colData = new List<List<int>>() { col1, col2, col3, col4, col5 };
            int index = 0;

            for (int i = 0; i < colData.Count; i++)
            {
                List<GameObject> hand = new List<GameObject>();
                for (int j = 0; j < colData[i].Count; j++)
                {
                    GameObject card = (GameObject)Instantiate(Resources.Load("Prefaps/MiniGame/PokerCard"));
                    card.name = "card " + index;
                    card.transform.SetParent(panelCards);
                    card.transform.localPosition = new Vector3(48 * (i - 2), 70 * (j));
                    card.transform.localScale = new Vector3(1f, 1f, 1f);
                    Card cardControl = card.GetComponent<Card>();
                    cardControl.cardNumber = colData[i][j];
                    card.SetActive(true);
                    hand.Add(card);
                    index++;
                }

                _cards.Add(hand);
            }

        }


        /// <summary>
        /// Returns early while a spin is in flight. _canSpin is cleared before sending, so repeated
        /// clicks or auto-spin ticks cannot send a second request before the reply.
        /// </summary>
        public void Spin()
        {
            if (!this._canSpin)
            {
                return;
            }
            this.sfs = Scripts.Network.ConnectionManager.Connection;

            this.sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this._canSpin = false;
            Commons.WriteLog("BetRank :" + betRank);
            ISFSObject request = SFSObject.NewInstance();
            request.PutInt("pokerMiniBetRank", betRank);
            request.PutUtfString("currencyCode", betCurrency);
            this.sfs.Send(new ExtensionRequest("POKER_MINI_SPIN", request));
        }

        /// <summary>
        /// Moves the object straight down by des from where it stands, keeping its x; z becomes 0.
        /// </summary>
        public void TweenMoveTo(GameObject obj, EaseType easeType, float des, float timeMove)
        {
            TweenMove(obj.transform, obj.transform.localPosition, new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y - des), easeType, timeMove);
        }

        private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, EaseType easeType, float timeMove)
        {
            // The transform is placed at the start point first, then HOTween tweens localPosition
            // to pos2 over timeMove with the given ease.
            tr.localPosition = pos1;
            var parms = new TweenParms();
            parms.Prop("localPosition", pos2);
            parms.Ease(easeType);
            HOTween.To(tr, timeMove, parms);
        }

        /// <summary>
        /// The old amount is read before it is overwritten, so the label (shown only when the
        /// update is for the selected rank) counts from the previous jar value to the new one.
        /// </summary>
        public void UpdateJar(SFSObject pars)
        {
            int updateBetRank = pars.GetInt("pokerMiniBetRank");
            double updateAmt = pars.GetDouble("goldUpdateAmt");
            string updateCurrencyCode = pars.GetUtfString("goldUpdateCurrencyCode");

            Commons.WriteLog("UpdateJar:updateBetRank:" + updateBetRank + ":updateAmt" + updateAmt);
            if (updateBetRank == this.betRank)
                this.StartCoroutine(Commons.CurrencyChangeOrigin(this.txtQuyMiniPoker, this.quyMiniPoker[updateBetRank], updateAmt, 1f, dotformat: true));
            this.quyMiniPoker[updateBetRank] = updateAmt;
        }

        /// <summary>
        /// Copies each received amount into quyMiniPoker by index; more than six entries would
        /// throw. The label animates only for the current rank.
        /// </summary>
        public void UpdateGoldBags(SFSObject pars)
        {
            double[] pokerMiniGoldBags = pars.GetDoubleArray("pokerMiniGoldBags");
            for (int i = 0; i < pokerMiniGoldBags.Length; i++)
            {
                this.quyMiniPoker[i] = pokerMiniGoldBags[i];
                if (this.betRank == i)
                    this.StartCoroutine(Commons.CurrencyChangeOrigin(this.txtQuyMiniPoker, 0, pokerMiniGoldBags[i], 1f, dotformat: true));
            }
            // Forces gold and calls BtnBetChange_OnClick(1), which sets betRank 0 and highlights
            // the first button. If auto-spin is on, that call returns early and betRank keeps its
            // value while betCurrency becomes gold.
            betCurrency = "gold";
            BtnBetChange_OnClick(1);
            btnBet1.GetComponentInChildren<Text>().text = "100";
            btnBet10.GetComponentInChildren<Text>().text = "1K";
            btnBet100.GetComponentInChildren<Text>().text = "10K";
            betImgCurrency.sprite = (betCurrency == "gold" ? Resources.Load<Sprite>("Sprites/Coins/tien1") : Resources.Load<Sprite>("Sprites/Coins/tien2"));
            _canSpin = true;
        }

        private void BetHistory(SFSObject pars)
        {
            ISFSArray data = pars.GetSFSArray("miniGameBetHistory");
            Commons.WriteLog("BetHistory l " + pars.GetUtfString("message"));
            Commons.WriteLog("BetHistory " + data.Size());
            // Hands the received rows to the history panel, tagged with the game type used in the
            // request.
            betHistoryPanel.Show(data, "Casino_PokerMini");
        }

        private void NoHuHistory(SFSObject pars)
        {
            ISFSArray data = pars.GetSFSArray("miniGameNoHuHistory");
            Commons.WriteLog("NoHuHistory l " + pars.GetUtfString("message"));
            Commons.WriteLog("NoHuHistory " + data.Size());
            noHuHistoryPanel.Show(data);
        }
        public void ShowLuatChoi_OnClick()
        {
            this.panelLuatChoi.SetActive(true);
            // LoadLuatChoi downloads only when isLoadLuatChoi is false, so reopening the rules in
            // the same session reuses the image.
            LoadLuatChoi();
        }

        public void CloseLuatChoi_OnClick()
        {
            this.panelLuatChoi.SetActive(false);
        }

        /// <summary>
        /// Asks for this user's bet history in the current currency. Waiting.Start stays up until
        /// ResponseReceived, which stops it for any reply.
        /// </summary>
        public void GetBetHistory_OnClick()
        {
            this.sfs = Scripts.Network.ConnectionManager.Connection;
            this.sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            Commons.WriteLog("GetBetHistory_OnClick " + GameUserData.GetUserID() + " " + betCurrency);
            ISFSObject req = SFSObject.NewInstance();
            req.PutUtfString("userID", GameUserData.GetUserID());
            req.PutUtfString("currencyCode", betCurrency);
            req.PutUtfString("gameType", "Casino_PokerMini");
            this.sfs.Send(new ExtensionRequest("MINI_GAME_BET_HISTORY", req));
            Waiting.Start();
        }

        /// <summary>
        /// Same as the bet history request, plus the current betRank.
        /// </summary>
        public void GetNoHuHistory_OnClick()
        {
            this.sfs = Scripts.Network.ConnectionManager.Connection;
            this.sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            Commons.WriteLog("GetNoHuHistory_OnClick " + GameUserData.GetUserID() + " " + betCurrency);
            ISFSObject req = SFSObject.NewInstance();
            req.PutUtfString("userID", GameUserData.GetUserID());
            req.PutUtfString("currencyCode", betCurrency);
            req.PutInt("pokerMiniBetRank", betRank);
            req.PutUtfString("gameType", "Casino_PokerMini");
            this.sfs.Send(new ExtensionRequest("MINI_GAME_NO_HU_HISTORY", req));
            Waiting.Start();
        }

        /// <summary>
        /// A change of zero shows nothing. A positive amount uses the WonCash prefab with a leading
        /// "+"; a negative one uses LoseCash, where the N0 format supplies the minus sign. N0
        /// rounds to whole units and adds culture group separators, so 1500 becomes "+1,500" under
        /// en-US.
        /// </summary>
        IEnumerator _ShowCashAffect(double cashAffect)
        {
            if (cashAffect != 0)
            {
                GameObject objCashAffect;
                if (cashAffect > 0)
                {
                    objCashAffect = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/WonCash"));
                    objCashAffect.GetComponent<Text>().text = string.Format("+{0:N0}", cashAffect);
                }
                else
                {
                    objCashAffect = (GameObject)Instantiate(Resources.Load("Prefaps/GameEffect/LoseCash"));
                    objCashAffect.GetComponent<Text>().text = string.Format("{0:N0}", cashAffect);
                }
                // The world position is set to the card panel's center before reparenting.
                // SetParent keeps the world position by default, so the label starts over the
                // cards, is lifted 10 units and rises another 40.
                objCashAffect.transform.position = Commons.CenterPosOfRectTransform(this.panelCards);
                GameObject miniMessageManager = GameObject.FindGameObjectWithTag("MiniMessageManager");
                objCashAffect.transform.SetParent(miniMessageManager.transform);
                objCashAffect.transform.localPosition = new Vector3(objCashAffect.transform.localPosition.x, objCashAffect.transform.localPosition.y + 10.0f);
                Vector3 posStart = objCashAffect.transform.localPosition;
                Vector3 posEnd = new Vector3(posStart.x, objCashAffect.transform.localPosition.y + 40.0f);
                objCashAffect.transform.localScale = new Vector3(1f, 1f, 1f);
                this.StartCoroutine(Commons.MoveObjectToLocalPos(objCashAffect, posEnd, new Vector3(1f, 1f), 2f, true, true, 2f));
            }
            yield break;
        }

        public void PublicMessage(string msg)
        {
            this.msgBox._Show(msg, 3f);
        }

        public void ShowTenChi(string msg)
        {
            this.msgTenChi._Show(msg, 3f);
        }

        public void LoadLuatChoi()
        {
            // Waiting.Start is matched by the Waiting.Stop in LoadImageLuatChoi, which runs when
            // the download finishes or fails.
            if (!this.isLoadLuatChoi)
            {
                Waiting.Start();
                this.StartCoroutine(LoadImageLuatChoi(Casino.Utility.Config.StaticConfigLuatChoiPokerMiniImageUrl));
            }
        }

        private IEnumerator LoadImageLuatChoi(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            Waiting.Stop();
            // On error the flag stays false, so the next rules click tries the download again.
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                yield break;
            }
            this.isLoadLuatChoi = true;
            // The sprite covers the whole downloaded texture with its pivot at the bottom-left
            // corner (0,0).
            this.imgLuatChoi.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
            www.Dispose();

        }
    }
}
