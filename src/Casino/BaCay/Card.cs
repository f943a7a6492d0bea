/*
 * Drives one card's face and back in a Unity UI. Setting cardNumber shows or hides the object and,
 * for a non-negative number, loads sprites from Resources onto the four children of cardFront.
 * Flip runs a two-phase scale animation. Update hit-tests mouse presses against cardBack and lets
 * MouseDown reveal the card at once, then tells the GameManager. The _isFlip flag gates both
 * reveal paths. Setting cardNumber resets it, except when the same non-negative number is set
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using System;

namespace Casino.BaCay
{
    public class Card : MonoBehaviour
    {

        private Vector3 screenPoint;
        private Vector3 offset;
        private Vector3 curScreenPoint;
        private Vector3 curPosition;
        private bool isDraging;
        /// <summary>
        /// Full scale for both faces. Every flip animates a face's x scale between 0 and this
        /// value.
        /// </summary>
        private Vector3 cardScale = Vector3.one;
        /// <summary>
        /// MouseDown does nothing unless this is true.
        /// </summary>
        public bool isCardInHand = false;
        /// <summary>
        /// While false, Update ignores all mouse input.
        /// </summary>
        public bool _canFlip = true;
        public Transform cardFront;
        public Transform cardBack;

        #region Define Properties

        private int _cardNumber;
        public int cardNumber
        {
            get { return _cardNumber; }
            set
            {
                // A negative number hides the card and is stored without loading sprites.
                if (value < 0)
                {
                    this.gameObject.SetActive(false);
                    _cardNumber = value;
                }
                else
                {
                    this.gameObject.SetActive(true);
                    // Setting the same non-negative number again returns here, before _isFlip is
                    // reset, so a revealed card stays revealed.
                    if (_cardNumber == value)
                        return;
                    cardBack.localScale = cardScale;
                    cardFront.localScale = cardScale;
                    _cardNumber = value;
                    _loadCard();
                }
                // Clears the flag so the new card can be flipped again.
                _isFlip = false;
            }
        }

        public bool _isFlip = false;

        /// <summary>
        /// Write-only. True gives half alpha. It collapses the back and fades the front's four
        /// children when cardNumber is above 0, and otherwise fades the back and collapses the
        /// front. False restores full alpha but leaves both scales as they were.
        /// </summary>
        public bool isTransparent
        {
            set
            {
                Color newColor = Color.white;
                if (value)
                {
                    newColor.a = 0.5f;
                    if (cardNumber > 0)
                    {
                        cardBack.localScale = new Vector3(0f, cardScale.y);
                        for (int i = 0; i < 4; i++)
                            cardFront.GetChild(i).GetComponent<Image>().color = newColor;
                    }
                    else
                    {
                        cardBack.GetComponent<Image>().color = newColor;
                        cardFront.localScale = new Vector3(0f, cardScale.y);
                    }
                }
                else
                {
                    newColor.a = 1f;
                    cardBack.GetComponent<Image>().color = newColor;
                    for (int i = 0; i < 4; i++)
                        cardFront.GetChild(i).GetComponent<Image>().color = newColor;
                }
            }
        }
        #endregion

        #region Define Function

        /// <summary>
        /// Saves the current position as the destination, shrinks the card to 0.2 and jumps it to
        /// the object tagged Stilt. It then starts Commons.MoveObjectToPos with that destination,
        /// cardScale and 0.3. A Stilt-tagged object must exist.
        /// </summary>
        public void MoveCard()
        {
            var desPost = transform.position;
            transform.localScale = new Vector3(.2f, 0.2f);
            RectTransform sltStilt = GameObject.FindGameObjectWithTag("Stilt").GetComponent<RectTransform>();
            transform.transform.position = sltStilt.position;
            StartCoroutine(Commons.MoveObjectToPos(this.gameObject, desPost, cardScale, 0.3f));

        }

        public void Flip()
        {
            // Setting _isFlip before starting the coroutine keeps repeated calls from running a
            // second animation.
            if (_isFlip)
                return;
            cardBack.position = cardFront.position;
            _isFlip = true;
            StartCoroutine(_flip());
        }

        /// <summary>
        /// Time advances at double speed against timeOpen 0.5, so each phase lasts about 0.25 s.
        /// Phase one shrinks the back to x 0, and phase two grows the front from x 0 to full.
        /// Clamping the fraction to 1 lands Lerp on the end scale, which meets each loop's exit
        /// check.
        /// </summary>
        private IEnumerator _flip()
        {
            float timeOpen = 0.5f;
            float timeCount = 0.0f;
            cardBack.localScale = cardScale;
            cardFront.localScale = new Vector3(0f, cardScale.y);
            var newScale = new Vector3(0f, cardScale.y);
            while (true)
            {
                timeCount = timeCount + Time.deltaTime * 2;
                float fracJourney = timeCount / timeOpen;
                if (fracJourney > 1)
                    fracJourney = 1;
                cardBack.localScale = Vector3.Lerp(cardScale, newScale, fracJourney);
                if (cardBack.localScale.x == 0f)
                    break;
                yield return null;
            }
            timeCount = 0f;
            while (true)
            {
                timeCount = timeCount + Time.deltaTime * 2;
                float fracJourney = timeCount / timeOpen;
                if (fracJourney > 1)
                    fracJourney = 1;
                cardFront.localScale = Vector3.Lerp(newScale, cardScale, fracJourney);
                if (cardFront.localScale.x == cardScale.x)
                    break;
                yield return null;
            }
        }

        private void _loadCard()
        {
            // The suit comes from the number mod 4. For example, 5 % 4 = 1 picks bich and den.
            int pic = (_cardNumber % 4);
            string color = string.Empty;
            string chat = string.Empty;
            switch (pic)
            {
                case 0:
                    chat = "ro";
                    color = "do";
                    break;
                case 1:
                    chat = "bich";
                    color = "den";
                    break;
                case 2:
                    chat = "tep";
                    color = "den";
                    break;
                case 3:
                    chat = "co";
                    color = "do";
                    break;
            }
            // The rank is ceil(n / 4), so numbers 1–4 give rank 1 and 5 gives 2, which yields
            // 2den. Ranks 14–26 drop by 13 once. Number 0 gives rank 0, which matches no case and
            // leaves strso empty.
            int so = (int)Math.Ceiling(_cardNumber / 4f);
            if(so > 13)
            {
                so -= 13;
            }
            string strso = string.Empty;
            switch (so)
            {
                case 1:
                    strso = string.Format("at{0}", color);
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    strso = string.Format("{0}{1}", so, color);
                    break;
                case 11:
                    strso = string.Format("j{0}", color);
                    break;
                case 12:
                    strso = string.Format("q{0}", color);
                    break;
                case 13:
                    strso = string.Format("k{0}", color);
                    break;
            }
            // Child 0 shows the rank sprite and child 1 the small suit sprite. Each lookup reloads
            // the whole quanbai sprite set and matches by name.
            var so1 = cardFront.GetChild(0).GetComponent<Image>();
            so1.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai")
                .FirstOrDefault(p => p.name.Equals(strso));

            var matchu1 = cardFront.GetChild(1).GetComponent<Image>();
            matchu1.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai")
                .FirstOrDefault(p => p.name.Equals(chat + "be"));

            var so2 = cardFront.GetChild(2).GetComponent<Image>();
            var matchu2 = cardFront.GetChild(3).GetComponent<Image>();
            // Ranks below 11 put the large suit in child 2 and the 1pixel sprite in child 3. Ranks
            // 11–13 swap this: child 2 gets 1pixel, and child 3 gets the quan-prefixed sprite for
            // the rank name.
            if(so < 11)
            {
                so2.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai")
                    .FirstOrDefault(p => p.name.Equals(chat + "to"));
                matchu2.sprite = Resources.Load<Sprite>("Sprites/Background/1pixel");
            }
            else
            {
                so2.sprite = Resources.Load<Sprite>("Sprites/Background/1pixel");

                matchu2.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai")
                    .FirstOrDefault(p => p.name.Equals(string.Format("quan{0}", strso)));
            }
        }
        #endregion
        // Update is called once per frame
        void Update()
        {

            // A revealed or locked card takes no clicks.
            if (_isFlip || !_canFlip) return;
            if (Input.GetMouseButtonDown(0))
            {
                RectTransform spriteRect = cardBack.GetComponent<RectTransform>();
                var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3[] fourCorners = new Vector3[4];
                spriteRect.GetWorldCorners(fourCorners);
                // Compares the mouse's world point with the bottom-left corner (index 0) and
                // top-right corner (index 2) of cardBack. This needs a camera tagged MainCamera.
                if (mousePos.x >= fourCorners[0].x && mousePos.x < fourCorners[2].x && mousePos.y >= fourCorners[0].y && mousePos.y < fourCorners[2].y)
                {
                    MouseDown();
                }
            }
            else if (Input.GetMouseButton(0))
            {
                // Dragging and release only run while isDraging is true.
                if (isDraging)
                {
                    MouseDrag();
                }

            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (isDraging)
                    MouseUp();
            }
        }

        /// <summary>
        /// Unlike Flip, this reveals with no animation. It collapses the back to x 0 and leaves the
        /// front's scale as it is. It then needs an object tagged GameManager so it can disable the
        /// flip-card button.
        /// </summary>
        void MouseDown()
        {
            if (!isCardInHand)
                return;
            if (_isFlip)
                return;
            _isFlip = true;
            cardBack.localScale = new Vector3(0f, cardScale.y, 1f);
            cardBack.position = cardFront.position;
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            gm.DisActiveFlipCardButton();
        }

        /// <summary>
        /// Update calls this each frame while the button is held and isDraging is true. It has no
        /// body.
        /// </summary>
        void MouseDrag()
        {
        }

        void MouseUp()
        {
        }


    }
}
