/*
 * Drives one seat's display at the XiTo table: five card slots, a bet chip showing an amount and a
 * coin sprite, an owner badge and a two-second action caption. SetPlayerExtraInfo fills the seat
 * from a card list, bet and action, and it goes through the property setters, so each assignment
 * also updates the UI. ClearGameInfo empties the seat, and Leave does that too before the base
 * class runs. Awake must run before totalBet is set, because the setter uses the text and image
 * that Awake caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Casino.XiTo
{
    public class Player : BasePlayer
    {
        public Card[] cardsArray;

        public GameObject TotalBet;
        private Text _txtTotalBet;
        private Image _imgTotalBet;

        public Image imgAction;
        public Image progressTimer;
        public Image imgChuPhong;

        public int NoPlayer;

        /// <summary>
        /// A value of -1 means no bet. The setter treats any negative value this way and hides the
        /// chip.
        /// </summary>
        private double _totalBet = -1.0F;

        private ActionType _actionType;

        private bool _isOwner;

        public double totalBet
        {
            get { return _totalBet; }
            set
            {
                // A negative value hides the chip with no animation. ClearGameInfo passes -1 to
                // reach this path.
                if (value < 0.0F)
                {
                    _totalBet = value;
                    TotalBet.SetActive(false);
                    return;
                }

                TotalBet.SetActive(true);
                // The animation runs for one second from the old amount to the new one. It reads
                // _totalBet before the next line overwrites it, so these two lines must stay in
                // this order.
                StartCoroutine(Commons.CurrencyChange(_txtTotalBet, _totalBet, value, 1f, true));
                _totalBet = value;

                var gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
                // The sprite comes from the bet as a multiple of the table's GameCash. For
                // example, a bet of 500 at a GameCash of 100 passes 5 to GetCoinSprite.
                _imgTotalBet.sprite = Commons.GetCoinSprite(_totalBet / gameManager.GameCash);
            }
        }


        public ActionType actionType
        {
            get { return _actionType; }
            set
            {
                _actionType = value;
                // The enum value is used as an index into TEN_ACTION. If that entry is an empty
                // string, _showAction returns at once and no caption appears.
                StartCoroutine(_showAction(Constants.TEN_ACTION[(int) value]));
            }
        }

        public string Action
        {
            set { StartCoroutine(_showAction(value)); }
        }

        public bool isOwner
        {
            get { return _isOwner; }
            set
            {
                _isOwner = value;
                imgChuPhong.gameObject.SetActive(value);
            }
        }

        void Awake()
        {
            // This relies on the child order of TotalBet: child 0 holds the Text and child 1 holds
            // the Image.
            _txtTotalBet = TotalBet.transform.GetChild(0).GetComponent<Text>();
            _imgTotalBet = TotalBet.transform.GetChild(1).GetComponent<Image>();
        }

        public void SetPlayerExtraInfo(int noPlayer, List<int> cardList, double totalBet, ActionType action,
            bool isChuPhong)
        {
            isOwner = isChuPhong;
            NoPlayer = noPlayer;

            // All five slots are always written. Slots beyond the list get -1, and list entries
            // past the fifth are ignored.
            for (int i = 0; i < 5; i++)
            {
                if (i < cardList.Count)
                {
                    cardsArray[i].cardNumber = cardList[i];

                    // Only slot 0 is ever marked transparent, and only when its number is
                    // positive. Nothing here sets it back to false.
                    if (i == 0 && cardList[i] > 0)
                    {
                        cardsArray[i].isTransparent = true;
                    }
                }
                else
                {
                    cardsArray[i].cardNumber = -1;
                }
            }

            this.totalBet = totalBet;
            actionType = action;
        }

        public void ClearGameInfo()
        {
            for (int i = 0; i < 5; i++)
            {
                cardsArray[i].cardNumber = -1;
            }

            progressTimer.fillAmount = 0.0F;
            totalBet = -1.0F;
        }

        public override void Leave()
        {
            NoPlayer = -1;
            ClearGameInfo();
            base.Leave();
        }

        /// <summary>
        /// Each call starts its own coroutine. When two captions come within two seconds, the
        /// second replaces the text, but the first coroutine still hides the image when its own two
        /// seconds end.
        /// </summary>
        IEnumerator _showAction(string msg)
        {
            if (msg.Length == 0)
            {
                yield break;
            }

            imgAction.gameObject.SetActive(true);
            var txt = imgAction.GetComponentInChildren<Text>();
            txt.text = msg;
            txt.color = new Color32(255, 255, 255, 255);
            imgAction.GetComponentInChildren<Outline>().effectColor = new Color32(178, 71, 0, 255);

            yield return new WaitForSeconds(2);

            imgAction.gameObject.SetActive(false);
        }
    }
}
