/*
 * Shows one playing card on a Unity UI canvas, with a front and a back transform stacked at the
 * same spot. Setting cardNumber hides the object for negative values. For a new non-negative value
 * it resets both faces to full size and builds the front from sprites chosen by suit (number mod
 * 4) and rank (number divided by 4, rounded up). The _isFlip flag is shared by Flip, the setter
 * and the click path. Flip animates the back narrowing and then the front widening. A click on the
 * back of a card in hand hides the back at once and tells the GameManager to disable its flip
 * button.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Casino.Lieng
{
    public class Card : MonoBehaviour
    {
        private Vector3 screenPoint;
        private Vector3 offset;
        private Vector3 curScreenPoint;
        private Vector3 curPosition;
        private bool isDraging;

        public bool IsInHand;

        public Transform cardFront;
        public Transform cardBack;

        /// <summary>
        /// The full size that every scale reset and every animation returns to; a width of 0 is how
        /// a face is hidden.
        /// </summary>
        private Vector3 cardScale = Vector3.one;

        private int _cardNumber;
        /// <summary>
        /// Once true, Update ignores all mouse input and Flip does nothing; only assigning a
        /// negative or a changed cardNumber clears it.
        /// </summary>
        public bool _isFlip;

        public int cardNumber {
            get { return this._cardNumber;}
            set {
                if (value < 0)
                {
                    gameObject.SetActive(false);
                    this._cardNumber = value;
                }
                else
                {
                    gameObject.SetActive(true);

                    // Returning here skips both the scale reset and the _isFlip reset below, so
                    // assigning the same number again leaves a flipped card flipped.
                    if (_cardNumber == value) return;

                    cardBack.localScale = cardScale;
                    cardFront.localScale = cardScale;

                    this._cardNumber = value;
                    _loadCard();                    
                }
                this._isFlip = false;
            } 
        }

        /// <summary>
        /// Half transparency hides one face by collapsing its width. A cardNumber of 0 or less
        /// counts as face down, so the back stays visible. Setting false restores full alpha but
        /// leaves both widths as they are.
        /// </summary>
        public bool isTransparent
        {
            set
            {
                Color _color = Color.white;
                if (value)
                {
                    _color.a = 0.5f;
                    if (cardNumber > 0)
                    {
                        cardBack.localScale = new Vector3(0, cardScale.y);
                        // Assumes the front has at least four children, the four images that
                        // _loadCard fills.
                        for (int i = 0; i < 4; i++)
                        {
                            cardFront.GetChild(i).GetComponent<Image>().color = _color;
                        }
                    }
                    else
                    {
                        cardBack.GetComponent<Image>().color = _color;
                        cardFront.localScale = new Vector3(0, cardScale.y);
                    }
                }
                else
                {
                    _color.a = 1;
                    cardBack.GetComponent<Image>().color = _color;
                    for (int i = 0; i < 4; i++)
                    {
                        cardFront.GetChild(i).GetComponent<Image>().color = _color;
                    }
                }
            }
        }

        public void MoveCard()
        {
            // The target is read before the card is moved, so the card flies from the stilt back
            // to where it was placed. It grows from 0.2 to cardScale over 0.5 seconds.
            Vector3 _targetPosition = transform.position;
            transform.localScale = new Vector3(0.2f, 0.2f);

            RectTransform _stiltTransform = GameObject.FindGameObjectWithTag("Stilt").GetComponent<RectTransform>();
            transform.position = _stiltTransform.position;

            StartCoroutine(Commons.MoveObjectToPos(this.gameObject, _targetPosition, cardScale, 0.5f, true, false, 0f));
        }
        
        public void Flip()
        {
            // _isFlip is set before the coroutine starts, so a second call or a click during the
            // animation is ignored.
            if (_isFlip) return;

            // Lining the back up with the front makes the shrinking and the growing happen in the
            // same place.
            this.cardBack.position = this.cardFront.position;
            this._isFlip = true;
            StartCoroutine(_flip());
        }

        IEnumerator _flip()
        {
            float timeOpen = 0.5f;
            float timeCount = 0;
            cardBack.localScale = cardScale;
            cardFront.localScale = new Vector3(0, cardScale.y); ;
            Vector3 newScale = new Vector3(0, cardScale.y);
            while (true)
            {
                // deltaTime is doubled against a 0.5 second span, so each phase lasts about 0.25
                // seconds. At 60 fps each frame adds about 0.067 to the fraction, which is about
                // 15 frames per phase.
                timeCount = timeCount + Time.deltaTime * 2;
                float fracJourney = timeCount / timeOpen;
                // Clamping makes the Lerp land exactly on its end value, so the equality checks
                // that end each loop are reached.
                if (fracJourney > 1) fracJourney = 1;
                cardBack.localScale = Vector3.Lerp(cardScale, newScale, fracJourney);
                if (cardBack.localScale.x == 0) break;
                yield return null;
            }
            timeCount = 0;
            while (true)
            {
                timeCount = timeCount + Time.deltaTime * 2;
                float fracJourney = timeCount / timeOpen;
                if (fracJourney > 1) fracJourney = 1;
                cardFront.localScale = Vector3.Lerp(newScale, cardScale, fracJourney);
                if (cardFront.localScale.x == cardScale.x) break;
                yield return null;
            }
        }

        /// <summary>
        /// Example: 7 gives 7 % 4 = 3 (co, do) and rank ceil(7/4) = 2, so the sprite is "2do". 45
        /// gives suit 1 (bich, den) and rank ceil(11.25) = 12, so the sprite is "qden".
        /// </summary>
        private void _loadCard()
        {
            int catId = this.cardNumber % 4;
            string sChat = string.Empty;
            string sColor = string.Empty;
            switch (catId)
            {
                case 0:
                    sChat = "ro";
                    sColor = "do";
                    break;
                case 1:
                    sChat = "bich";
                    sColor = "den";
                    break;
                case 2:
                    sChat = "tep";
                    sColor = "den";
                    break;
                case 3:
                    sChat = "co";
                    sColor = "do";
                    break;
            }

            int so = (int)Math.Ceiling(this.cardNumber / 4f);
            // Ranks above 13 wrap around, so ceil(53/4) = 14 becomes 1 and uses the "at" sprite.
            if (so > 13)
                so -= 13;

            string sSo = string.Empty;
            switch (so)
            {
                case 1:
                    sSo = string.Format("at{0}", sColor);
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
                    sSo = string.Format("{0}{1}", so, sColor);
                    break;
                case 11:
                    sSo = string.Format("j{0}", sColor);
                    break;
                case 12:
                    sSo = string.Format("q{0}", sColor);
                    break;
                case 13:
                    sSo = string.Format("k{0}", sColor);
                    break;
            }

            Image so_pic = cardFront.GetChild(0).GetComponent<Image>();
            so_pic.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sSo));

            Image chat = cardFront.GetChild(1).GetComponent<Image>();
            chat.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "be"));

            Image bg_chat;
            Image bg_card; 
            bg_chat = cardFront.GetChild(2).GetComponent<Image>();
            bg_card = cardFront.GetChild(3).GetComponent<Image>();
            // Ranks 1 to 10 show a large suit sprite over a blank card background. J, Q and K
            // blank the suit image and show the "quan" art for their rank instead.
            if (so < 11)
            {
                bg_chat.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "to"));
                bg_card.sprite = Resources.Load<Sprite>("Sprites/Background/1pixel");
            }
            else
            {
                bg_chat.sprite = Resources.Load<Sprite>("Sprites/Background/1pixel");
                bg_card.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals("quan"+sSo));
            }
        }

        void Update()
        {
            if (_isFlip) return;
            if (Input.GetMouseButtonDown(0))
            {
                RectTransform _child = cardBack.GetComponent<RectTransform>();
                // The click is tested against the world corners of the back, where corner 0 is
                // bottom-left and corner 2 is top-right. The test includes the left and bottom
                // edges and leaves out the right and top edges.
                Vector3 _mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3[] _corners = new Vector3[4];
                _child.GetWorldCorners(_corners);
                if (_mousePos.x >= _corners[0].x && _mousePos.x < _corners[2].x && 
                    _mousePos.y >= _corners[0].y && _mousePos.y < _corners[2].y)
                {
                    MouseDown();
                }
            }
            else if (Input.GetMouseButton(0))
            {
                if (isDraging)
                {
                    MouseDrag();
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (isDraging)
                {
                    MouseUp();
                }
            }
        }

        void MouseDown()
        {
            // Cards not in hand ignore clicks, so they never start a drag or reveal their front.
            if (!IsInHand) return;
            this.isDraging = true;
            Vector3 _mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Stores the distance from the pointer to the back so the card can keep that distance
            // while being dragged.
            offset = cardBack.transform.position - _mousePos;
            

            if (_isFlip) return;

            this._isFlip = true;
            // The reveal is instant, with no animation. Only the back is collapsed, since the
            // front keeps whatever width it already has.
            cardBack.localScale = new Vector3(0, cardScale.y, 1f);
            cardBack.position = cardFront.position;
            // The GameManager is found by its tag on each reveal, so an object with that tag must
            // exist in the scene.
            GameManager _gameMan = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            _gameMan.DisActiveFlipCardButton();
        }

        void MouseDrag()
        {

        }

        void MouseUp()
        {

        }
    }

}
