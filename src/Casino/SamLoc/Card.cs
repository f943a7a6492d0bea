/*
 * A card view built from a card number. The suit comes from number % 4 and the rank from
 * ceil(number / 4), wrapped once past 13, and together they pick sprites from one sprite sheet.
 * Sorting order keeps each card's overlays just above its own background. The mouse handlers let
 * the local player drag a card and toggle its selection, and SwapCard reorders player 0's hand
 * from bounds overlap. Every hand operation reads GameManager by tag and maps card numbers to
 * _cards at number minus 9. Movement runs through a single coroutine slot, so a new move replaces
 * an unfinished one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Casino.SamLoc
{

    public class Card : MonoBehaviour
    {

        /// <summary>
        /// Set on press: screenPoint keeps the card's screen depth, and offset keeps the gap
        /// between the pointer and the card so the grab point stays put while dragging.
        /// </summary>
        private Vector3 screenPoint;
        private Vector3 offset;
        private Vector3 curScreenPoint;
        private Vector3 curPosition;
        /// <summary>
        /// SwapCard compares oldPosition with curPosition to decide which direction to scan the
        /// hand.
        /// </summary>
        private Vector3 oldPosition;

        public SpriteRenderer So;
        public SpriteRenderer HoaNho;
        public SpriteRenderer HoaTo;
        public SpriteRenderer Anh;
        public SpriteRenderer Border;
        private int _cardNumber;
        private int _orderInLayer;

        public CardState cardState;
        public bool inUser;
        public bool wasSelected;

        /// <summary>
        /// Recomputed on every MouseDown from whether the chat panel is open.
        /// </summary>
        private bool CanSelect = true;

        /// <summary>
        /// Handle to the running move coroutine. Starting a new move stops it, so two lerps never
        /// fight over the transform.
        /// </summary>
        private Coroutine _coroutine;

        public int cardNumber
        {
            get { return _cardNumber; }
            // Assigning a number reloads all sprites at once.
            set { _cardNumber = value; LoadCard(); }
        }

        public int orderInLayer
        {
            get { return _orderInLayer; }
            set
            {
                _orderInLayer = value;

                // Doubling gives each card two slots. Layer 3 puts the background at 6 and the
                // overlays at 7, and layer 4's background at 8 then covers all of card 3.
                GetComponent<SpriteRenderer>().sortingOrder = value * 2;

                So.sortingOrder = value * 2 + 1;
                HoaNho.sortingOrder = value * 2 + 1;
                HoaTo.sortingOrder = value * 2 + 1;
                Anh.sortingOrder = value * 2 + 1;
                Border.sortingOrder = value * 2 + 1;
            }
        }

        private void LoadCard()
        {
            // The suit cycles every four numbers: 0 bich, 1 co, 2 ro, 3 tep.
            var numMod = _cardNumber % 4;
            string chat = string.Empty;
            string mau = string.Empty;
            switch (numMod)
            {
                case 0:
                    chat = "bich";
                    mau = "den";
                    break;
                case 1:
                    chat = "co";
                    mau = "do";
                    break;
                case 2:
                    chat = "ro";
                    mau = "do";
                    break;
                case 3:
                    chat = "tep";
                    mau = "den";
                    break;
            }
            // Rank is ceil(n / 4). For n = 9: 9 % 4 = 1 gives co, and ceil(2.25) = 3 gives "3do".
            // For n = 52: rank 13 with bich gives "kden". For n = 53: ceil(13.25) = 14 wraps to 1,
            // giving "atdo".
            var numDiv = (int)Math.Ceiling(_cardNumber / 4f);

            if (numDiv > 13)
            {
                numDiv -= 13;
            }

            // When numDiv is outside 1–13, so stays empty, no sprite name matches, and So gets a
            // null sprite.
            string so = string.Empty;
            switch (numDiv)
            {
                case 1:
                    so = string.Format("at{0}", mau);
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
                    so = string.Format("{0}{1}", numDiv, mau);
                    break;
                case 11:
                    so = string.Format("j{0}", mau);
                    break;
                case 12:
                    so = string.Format("q{0}", mau);
                    break;
                case 13:
                    so = string.Format("k{0}", mau);
                    break;
            }
            // Each lookup loads the whole quanbai sheet and picks the first sprite whose name
            // matches exactly.
            So.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(so));
            HoaNho.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(chat + "be"));
            // Ranks up to 10 get the large suit sprite; ranks 11–13 get a face picture named
            // "quan" plus the rank string.
            if (numDiv < 11)
            {
                HoaTo.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(chat + "to"));
            }
            else
            {
                Anh.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals("quan" + so));
            }
        }

        private void MouseDown()
        {
            ChatManager cm = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            // Selection is blocked whenever the chat panel is showing, and re-enabled when it
            // closes.
            if (cm._panelContent.activeSelf)
            {
                CanSelect = false;
            }
            else
            {
                CanSelect = true;
            }
            if (!inUser || !CanSelect)
            {
                return;
            }
            oldPosition = transform.position;
            screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            // The pointer is projected at the card's own screen depth, so the offset has no depth
            // error and only the x/y grab gap remains.
            offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        private void MouseDrag()
        {
            if (!inUser || !CanSelect)
            {
                return;
            }
            // Raises the dragged card to 999, which puts its background at 1998, above any normal
            // hand layer.
            if (orderInLayer != 999)
            {
                orderInLayer = 999;
            }

            curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
            transform.position = curPosition;
        }

        private void MouseUp()
        {
            if (!inUser || !CanSelect)
            {
                return;
            }

            // The release position is rebuilt from the last drag point. The release only toggles
            // selection; it does not call SwapCard.
            curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
            SelectCardForThrow();


        }

        /// <summary>
        /// Toggles this card's selection. Selecting also calls GuideCardSelect, and both branches
        /// lay out the hand again. After a deselect, the scan returns early if any card is still
        /// selected, so the deselect button is hidden only when none remain.
        /// </summary>
        private void SelectCardForThrow()
        {
            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (!wasSelected)
            {
                wasSelected = true;
                gm.GuideCardSelect();
                gm.MoveUserCardToPos(0);
            }
            else
            {
                wasSelected = false;
                gm.MoveUserCardToPos(0);
                for (int i = 0; i < gm._players[0].CardInHand.Count; i++)
                {
                    int cardnumber = gm._players[0].CardInHand[i];
                    Card card = gm._cards[cardnumber - 9].GetComponent<Card>();
                    if (card.wasSelected)
                    {
                        return;
                    }
                }
                gm._btnBoChon.SetActive(false);
            }
        }

        /// <summary>
        /// Moves the dragged card to the slot of the first card whose bounds overlap it, in scan
        /// order. All selection flags are cleared along the way.
        /// </summary>
        private void SwapCard()
        {
            int indexCurCard = -1;
            int curCardNumber = -1;

            int collidingElement = -1;


            bool collidingSomething = false;

            GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            int cardCount = gm._players[0].CardInHand.Count;
            // A leftward drag scans from the end of the hand and any other drag from the start, so
            // the overlap found first depends on the drag direction.
            if (oldPosition.x > curPosition.x)
            {
                for (int i = cardCount - 1; i >= 0; i--)
                {
                    int cardnumber = gm._players[0].CardInHand[i];
                    Card card = gm._cards[cardnumber - 9].GetComponent<Card>();
                    card.wasSelected = false;

                    if (this.name == card.name)
                    {
                        indexCurCard = i;
                        curCardNumber = cardnumber;
                    }
                    else
                    {
                        Bounds b1 = GetComponent<Renderer>().bounds;
                        if (b1.Intersects(card.gameObject.GetComponent<Renderer>().bounds) && !collidingSomething)
                        {
                            //swap
                            collidingElement = i;
                            collidingSomething = true;
                        }
                    }

                }
            }
            else
            {
                for (int i = 0; i < cardCount; i++)
                {
                    int cardnumber = gm._players[0].CardInHand[i];
                    Card card = gm._cards[cardnumber - 9].GetComponent<Card>();
                    card.wasSelected = false;

                    if (this.name == card.name)
                    {
                        indexCurCard = i;
                        curCardNumber = cardnumber;
                    }
                    else
                    {
                        if (GetComponent<Renderer>().bounds.Intersects(card.gameObject.GetComponent<Renderer>().bounds) && !collidingSomething)
                        {
                            //swap
                            collidingElement = i;
                            collidingSomething = true;
                        }
                    }
                }
            }

            if (collidingSomething)
            {
                // Cards between the two slots shift one step toward the old slot. Dragging a
                // (index 0) onto c (index 2) turns [a,b,c,d] into [b,c,a,d]. Dragging d (index 3)
                // onto b (index 1) gives [a,d,b,c].
                if (indexCurCard < collidingElement)
                {
                    for (int i = indexCurCard; i < collidingElement; i++)
                    {
                        gm._players[0].CardInHand[i] = gm._players[0].CardInHand[i + 1];
                    }
                    gm._players[0].CardInHand[collidingElement] = curCardNumber;
                }
                else
                {
                    for (int i = indexCurCard; i > collidingElement; i--)
                    {
                        gm._players[0].CardInHand[i] = gm._players[0].CardInHand[i - 1];
                    }
                    gm._players[0].CardInHand[collidingElement] = curCardNumber;
                }
            }
            // Layout runs even with no overlap, so an unmatched drag snaps the card back into
            // line.
            gm.MoveUserCardToPos(0);
        }

        public void MoveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = StartCoroutine(moveCard(newPos, newScale, isDestroy));
        }

        private IEnumerator moveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            float timeSinceStarted = 0f;
            while (true)
            {
                // t grows at twice the frame time, and each step lerps from the current position.
                // Once t reaches 1, about half a second in, Lerp lands exactly on newPos and the
                // loop ends.
                timeSinceStarted = timeSinceStarted + Time.deltaTime * 2;
                transform.position = Vector3.Lerp(transform.position, newPos, timeSinceStarted);
                transform.localScale = Vector3.Lerp(transform.localScale, newScale, timeSinceStarted);
                if (transform.position == newPos)
                {
                    if (isDestroy)
                    {
                        // The card is deactivated first so it disappears that frame; Destroy
                        // itself completes later in the frame.
                        gameObject.SetActive(false);
                        Destroy(gameObject);
                    }
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Same single-slot handling as MoveCard, with a start delay and a move duration added.
        /// </summary>
        public void MoveCardChiaBai(Vector3 newPos, Vector3 newScale, bool isDestroy, float timeDelay, float timeMove)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = StartCoroutine(moveCardChiaBai(newPos, newScale, isDestroy, timeDelay, timeMove));
        }

        private IEnumerator moveCardChiaBai(Vector3 newPos, Vector3 newScale, bool isDestroy, float timeDelay, float timeMove)
        {
            float timeSinceStarted = 0f;
            while (true)
            {
                timeSinceStarted = timeSinceStarted + Time.deltaTime;
                if (timeSinceStarted >= timeDelay)
                {
                    // The factor counts from the start of the coroutine, including the delay. With
                    // delay 0.3 and move 0.5, the first moving frame uses about 0.6, and the card
                    // snaps to its target at 0.5 s. If the delay is at least the move time, the
                    // factor is 1 on the first moving frame.
                    float a = timeSinceStarted / timeMove;
                    if (a > 1f)
                    {
                        a = 1f;
                    }
                    transform.position = Vector3.Lerp(transform.position, newPos, a);
                    transform.localScale = Vector3.Lerp(transform.localScale, newScale, a);
                    if (transform.position == newPos)
                    {
                        if (isDestroy)
                        {
                            gameObject.SetActive(false);
                            Destroy(gameObject);
                        }
                        yield break;
                    }
                }
                yield return null;
            }
        }
    }

}
