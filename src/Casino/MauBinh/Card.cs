/*
 * Drives one playing-card object: it draws the card's face from a card number, animates a flip and
 * moves, and lets the user drag a card in hand to reorder it. Setting cardNumber calls LoadCard,
 * which picks sprites by name from one sprite sheet, and it clears the flip flag so Flip can
 * animate again. MouseDown, MouseDrag and MouseUp must run in that order, because they share the
 * grab offset, screen depth, start position and CanSelect. On release, SwapCard finds the nearest
 * card listed in the GameManager's _cardInHand, may swap the two entries, and asks the GameManager
 * to lay the hand out again. MoveCard and MoveCardChiaBai share one coroutine slot, so a new move
 * cancels the running one.
 */
using Casino.MauBinh;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.MauBinh
{
    public class Card : MonoBehaviour {

        /// <summary>
        /// Drag state written by MouseDown and MouseDrag and read by MouseUp: the card's screen
        /// depth, the gap between the card and the pointer, and the position before the drag.
        /// </summary>
        private Vector3 screenPoint;
        private Vector3 offset;
        private Vector3 curScreenPoint;
        private Vector3 curPosition;
        private Vector3 oldPosition;

        public Transform cardFront;
        public Transform cardBack;
        /// <summary>
        /// Set while a flip has started, so Flip runs only once per card value; the cardNumber
        /// setter clears it when the value changes.
        /// </summary>
        public bool _isFlip;
        public SpriteRenderer So;
        public SpriteRenderer HoaNho;
        public SpriteRenderer HoaTo;
        public SpriteRenderer Anh;
        public SpriteRenderer Border;
        public SpriteRenderer Overlay;
        private bool _isOverlay = false;

        private int _cardNumber;

        private Vector3 cardScale = Vector3.one;
        public bool _canFlip = true;

        private int _orderInLayer;

        /// <summary>
        /// When false, MouseDown, MouseDrag and MouseUp return at once, so only cards with this set
        /// can be dragged or swapped.
        /// </summary>
        public bool inUser = false;

        public void Flip(int index = 0)
        {
            if (_isFlip)
            {
                return;
            }

            // Places the back over the front so the two halves of the animation line up on screen.
            cardBack.position = cardFront.position;

            _isFlip = true;
            StartCoroutine(_flip(index));
        }

        public void SetSiblingIndex(int index)
        {
            gameObject.transform.SetSiblingIndex(index);
        }

        private IEnumerator _flip(int index)
        {
            // timeCount grows at twice the frame time against timeOpen of 0.5, so each half of the
            // flip takes about 0.25 seconds.
            float timeOpen = 0.5f;
            float timeCount = 0;
            cardBack.localScale = cardScale;
            // The front starts with zero width so it stays hidden while the back shrinks. Its z
            // scale also becomes 0, because only x and y are given.
            cardFront.localScale = new Vector3(0, cardScale.y);
            Vector3 newScale = new Vector3(0, cardScale.y);

            while (true)
            {

                timeCount = timeCount + Time.deltaTime * 2f;

                var fracJourney = timeCount / timeOpen;
                // Capping the fraction at 1 makes the Lerp land exactly on the end scale, so the
                // exact-equality exit tests below are reached.
                if (fracJourney > 1)
                {
                    fracJourney = 1;
                }

                cardBack.localScale = Vector3.Lerp(cardScale, newScale, fracJourney);

                if (cardBack.localScale.x == 0)
                {
                    break;
                }

                yield return null;
            }

            timeCount = 0;
            while (true)
            {

                timeCount = timeCount + Time.deltaTime * 2f;

                var fracJourney = timeCount / timeOpen;
                if (fracJourney > 1)
                {
                    fracJourney = 1;
                }

                // Second half: the front widens from 0 back to cardScale, which gives the look of
                // the card turning over.
                cardFront.localScale = Vector3.Lerp(newScale, cardScale, fracJourney);

                if (cardFront.localScale.x == cardScale.x)
                {
                    break;
                }
                // Reapplied on every frame of the second half except the last, which keeps the
                // card at the requested place among its siblings.
                gameObject.transform.SetSiblingIndex(index);
                yield return null;
            }
        }

        public bool isOverlay
        {
            get { return _isOverlay; }
            set
            {
                _isOverlay = value;
                // Toggles the fifth child of cardFront, not the Overlay renderer field.
                cardFront.GetChild(4).GetComponent<Image>().gameObject.SetActive(value);
            }

        }

        public int cardNumber
        {
            get { return _cardNumber; }
            set
            {
                // Runs before the equality check, so a negative number always hides the card, and
                // repeating the same number still updates whether the card is shown.
                gameObject.SetActive(value >= 0);
                // The same value skips the reload. Because _cardNumber starts at 0, a first
                // assignment of 0 draws nothing.
                if (_cardNumber == value) {
                    return;
                }
                if (cardBack != null)
                {
                    // Scales are reset so a card left halfway through a flip shows whole halves
                    // for its new value.
                    cardBack.localScale = cardScale;
                }
                if (cardFront != null)
                {
                    cardFront.localScale = cardScale;
                }
                _cardNumber = value;
                LoadCard();
                _isFlip = false;
            }
        }

        public int orderInLayer
        {
            get { return _orderInLayer; }
            set
            {
                _orderInLayer = value;
                // The card's own renderer gets 2n and its face parts get 2n+1, so the parts draw
                // above the body. Neighbours do not interleave: card 3 uses 6 and 7, and card 4
                // starts at 8.
                GetComponent<SpriteRenderer>().sortingOrder = value * 2;
                So.sortingOrder = value * 2 + 1;
                HoaNho.sortingOrder = value * 2 + 1;
                HoaTo.sortingOrder = value * 2 + 1;
                Anh.sortingOrder = value * 2 + 1;
                Border.sortingOrder = value * 2 + 1;
            }
        }

        void LoadCard()
        {
            // The remainder picks the suit fragments. For example, 5 % 4 = 1 selects "bich" and
            // "den".
            int id = _cardNumber % 4;

            string sChat = string.Empty;
            string sColor = string.Empty;
            switch (id)
            {
                case 0: sChat = "co"; sColor = "do"; break;
                case 1: sChat = "bich"; sColor = "den"; break;
                case 2: sChat = "tep"; sColor = "den"; break;
                case 3: sChat = "ro"; sColor = "do"; break;
            }
            // Cards come four per rank, numbered from 1. For 5, ceil(5 / 4) = 2 gives "2den"; 4
            // gives rank 1, "atdo"; 52 gives rank 13 with suit 0, "kdo". Ranks 14 to 26 (numbers
            // 53 to 104) map back to 1 to 13 by one subtraction.
            int val = (int)System.Math.Ceiling(_cardNumber / 4f);
            if (val > 13)
            {
                val -= 13;
            }
            string sSo = string.Empty;

            switch (val)
            {
                case 1: sSo = string.Format("at{0}", sColor); break;
                case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 10: sSo = string.Format("{0}{1}", val, sColor); break;
                case 11: sSo = string.Format("j{0}", sColor); break;
                case 12: sSo = string.Format("q{0}", sColor); break;
                case 13: sSo = string.Format("k{0}", sColor); break;
            }

            // With no So renderer, the face is built from UI Images in the first four children of
            // cardFront instead of SpriteRenderers.
            if (So == null)
            {
                Image BaiHoa = cardFront.GetChild(0).GetComponent<Image>();
                Image BaiChat1 = cardFront.GetChild(1).GetComponent<Image>();
                Image BaiChat2 = cardFront.GetChild(2).GetComponent<Image>();
                Image BaiChat3 = cardFront.GetChild(3).GetComponent<Image>();

                // Each lookup loads the whole sheet again and takes the first sprite whose name
                // matches. A name with no match gives a null sprite.
                BaiHoa.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sSo));
                BaiChat1.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "be"));
                // Ranks below 11 show the "to" suit sprite. Ranks 11 to 13 show a "quan"-prefixed
                // picture sprite and hide the other slot.
                if (val < 11)
                {
                    BaiChat2.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "to"));
                    BaiChat2.gameObject.SetActive(true);
                    BaiChat3.gameObject.SetActive(false);
                }
                else
                {
                    BaiChat3.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals("quan" + sSo));
                    BaiChat3.gameObject.SetActive(true);
                    BaiChat2.gameObject.SetActive(false);
                }
            }
            else
            {
                So.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sSo));
                HoaNho.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "be"));

                // The same rank split as the UI branch; the unused renderer gets a null sprite so
                // nothing from the previous value stays visible.
                if (val < 11)
                {
                    HoaTo.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "to"));
                    Anh.sprite = null;
                }
                else
                {
                    Anh.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals("quan" + sSo));
                    HoaTo.sprite = null;
                }
            }
            
        }

        /// <summary>
        /// Recomputed only in MouseDown, so MouseDrag and MouseUp follow the check made when the
        /// press began.
        /// </summary>
        bool CanSelect = true;
        
        void MouseDown()
        {
            ChatManager ChatMgr = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            GameManager GameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            // Dragging is blocked while the chat panel is open or after the first player has
            // confirmed.
            if (ChatMgr._panelContent.activeSelf || GameMgr._players[0].IsConfirm)
            {
                CanSelect = false;
            }
            else
            {
                CanSelect = true;
            }
            if (!inUser) return;
            if (!CanSelect) return;
            oldPosition = transform.position;
            // Keeps the card's screen depth so pointer positions convert back to world points in
            // the card's plane.
            screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            // The offset keeps the grab point under the pointer, so the card does not jump to
            // centre on it.
            offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        void MouseDrag()
        {
            if (!inUser) return;
            if (!CanSelect) return;
            if (orderInLayer != 999)
            {
                // Sorting order 999 puts the body at 1998 and the face at 1999, above cards with
                // lower orders while dragging.
                orderInLayer = 999;
            }
            curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
            transform.position = curPosition;
        }

        private void MouseUp()
        {
            Commons.WriteLog("MouseUp");
            if (!inUser) return;
            if (!CanSelect) return;
            
            // Uses the pointer position saved by the last MouseDrag.
            curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
            // Both tests together mean the card moved no more than 0.3 units on each axis. From
            // (1, 1), a release at (1.2, 0.9) counts as no move and returns; (1.5, 1) goes on to
            // SwapCard.
            if ((oldPosition.x <= curPosition.x && (oldPosition.x + 0.3f) >= curPosition.x) || (oldPosition.x >= curPosition.x && (oldPosition.x - 0.3f) <= curPosition.x))
            {
                if ((oldPosition.y <= curPosition.y && (oldPosition.y + 0.3f) >= curPosition.y) || (oldPosition.y >= curPosition.y && (oldPosition.y - 0.3f) <= curPosition.y))
                {
                    Commons.WriteLog("MouseUp NoSwap");
                    return;
                }
            }
            SwapCard();
        }

        private void SwapCard()
        {
            Commons.WriteLog("SwapCard");
            Card destinationCard = null;
            int selectIndex = -1;
            int swapIndex = -1;
            GameManager GameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            
            // Each entry in _cardInHand is a card value, and subtracting deltaValue gives its slot
            // in _cards. The loop records this card's position in the hand and the nearest other
            // card. Because of <=, a tie goes to the later card.
            foreach (var index in GameMgr._cardInHand)
            {
                Card ct = GameMgr._cards[index - GameMgr.deltaValue].GetComponent<Card>();
                if (this == ct)
                {
                    Commons.WriteLog("SwapCard selectedIndex = " + GameMgr._cardInHand.IndexOf(index));
                    // IndexOf returns the first position that holds this value.
                    selectIndex = GameMgr._cardInHand.IndexOf(index);
                }
                else if (destinationCard == null)
                {
                    destinationCard = ct;
                    Commons.WriteLog("SwapCard swapIndex(n) = " + GameMgr._cardInHand.IndexOf(index));
                    swapIndex = GameMgr._cardInHand.IndexOf(index);
                }
                else if (Vector3.Distance(transform.position, ct.transform.position) <= Vector3.Distance(transform.position, destinationCard.transform.position))
                {
                    destinationCard = ct;
                    Commons.WriteLog("SwapCard swapIndex = " + GameMgr._cardInHand.IndexOf(index));
                    swapIndex = GameMgr._cardInHand.IndexOf(index);
                }
            }

            Commons.WriteLog("SwapCard t " + gameObject.GetComponent<Renderer>().bounds);
            Commons.WriteLog("SwapCard c " + destinationCard.gameObject.GetComponent<Renderer>().bounds);
            
            // The swap happens only if one corner of this card's bounds lies strictly inside the
            // nearest card's bounds, checking in turn (min x, min y), (max x, max y), (min x, max
            // y) and (max x, min y). With the target spanning x 0 to 1 and y 0 to 1.5, a corner at
            // (0.6, 0.4) qualifies.
            if ((destinationCard.gameObject.GetComponent<Renderer>().bounds.min.x < gameObject.GetComponent<Renderer>().bounds.min.x 
                && gameObject.GetComponent<Renderer>().bounds.min.x < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.x 
                && destinationCard.gameObject.GetComponent<Renderer>().bounds.min.y < gameObject.GetComponent<Renderer>().bounds.min.y 
                && gameObject.GetComponent<Renderer>().bounds.min.y < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.y) 
                ||(destinationCard.gameObject.GetComponent<Renderer>().bounds.min.x < gameObject.GetComponent<Renderer>().bounds.max.x 
                && gameObject.GetComponent<Renderer>().bounds.max.x < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.x
                && destinationCard.gameObject.GetComponent<Renderer>().bounds.min.y < gameObject.GetComponent<Renderer>().bounds.max.y
                && gameObject.GetComponent<Renderer>().bounds.max.y < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.y) 
                ||(destinationCard.gameObject.GetComponent<Renderer>().bounds.min.x < gameObject.GetComponent<Renderer>().bounds.min.x
                && gameObject.GetComponent<Renderer>().bounds.min.x < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.x
                && destinationCard.gameObject.GetComponent<Renderer>().bounds.min.y < gameObject.GetComponent<Renderer>().bounds.max.y
                && gameObject.GetComponent<Renderer>().bounds.max.y < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.y) 
                || (destinationCard.gameObject.GetComponent<Renderer>().bounds.min.x < gameObject.GetComponent<Renderer>().bounds.max.x 
                && gameObject.GetComponent<Renderer>().bounds.max.x < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.x 
                && destinationCard.gameObject.GetComponent<Renderer>().bounds.min.y < gameObject.GetComponent<Renderer>().bounds.min.y 
                && gameObject.GetComponent<Renderer>().bounds.min.y < destinationCard.gameObject.GetComponent<Renderer>().bounds.max.y))
            {
                Commons.WriteLog("SwapCard Do");
                // Only the two entries in _cardInHand swap. HienTen3Chi is called only after a
                // swap.
                int temp = GameMgr._cardInHand[selectIndex];
                GameMgr._cardInHand[selectIndex] = GameMgr._cardInHand[swapIndex];
                GameMgr._cardInHand[swapIndex] = temp;
                GameMgr.HienTen3Chi();
            }
            // Runs whether or not a swap took place.
            GameMgr.MoveUserCardToPos();
        }

        /// <summary>
        /// Holds the running move coroutine for MoveCard and MoveCardChiaBai, so a new move stops
        /// the old one first.
        /// </summary>
        Coroutine _coroutine;
        
        /// <summary>
        /// Di chuyển và xóa bỏ
        /// </summary>
        public void MoveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            // Stops any move still running, so two coroutines never pull the card toward different
            // targets.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            _coroutine = StartCoroutine(moveCard(newPos, newScale, isDestroy));
        }

        /// <summary>
        /// Di chuyển và xóa bỏ
        /// </summary>
        IEnumerator moveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            float timeSinceStarted = 0f;
            while (true)
            {
                timeSinceStarted = timeSinceStarted + Time.deltaTime;
                // Each frame lerps from the current position with t equal to the time elapsed, so
                // the card eases in. Unity clamps t to 1, so after about one second the card is
                // exactly at newPos. At 0.5 seconds, one frame covers half the distance that is
                // left.
                transform.position = Vector3.Lerp(transform.position, newPos, timeSinceStarted);
                transform.localScale = Vector3.Lerp(transform.localScale, newScale, timeSinceStarted);
                // If the object has arrived, stop the coroutine
                if (transform.position == newPos)
                {
                    if (isDestroy)
                    {
                        // The object is deactivated before Destroy so it disappears this frame;
                        // Destroy itself takes effect later.
                        gameObject.SetActive(false);
                        Destroy(gameObject);
                    }
                    yield break;
                }

                // Otherwise, continue next frame
                yield return null;
            }
        }

        public void MoveCardChiaBai(Vector3 newPos, Vector3 newScale, bool isDestroy, float timeDelay, float timeMove)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            _coroutine = StartCoroutine(moveCardChiaBai(newPos, newScale, isDestroy, timeDelay, timeMove));
        }

        IEnumerator moveCardChiaBai(Vector3 newPos, Vector3 newScale, bool isDestroy, float timeDelay, float timeMove)
        {
            float timeSinceStarted = 0f;
            while (true)
            {
                timeSinceStarted = timeSinceStarted + Time.deltaTime;
                // Nothing moves until timeDelay has passed, so cards dealt in a row can start one
                // after another.
                if (timeSinceStarted >= timeDelay)
                {
                    // Progress is the time after the delay divided by timeMove, capped at 1. With
                    // a delay of 0.2 and timeMove of 0.5, rate is 0.5 at 0.45 seconds and reaches
                    // 1 at 0.7 seconds, when the card lands on newPos.
                    float rate = (timeSinceStarted - timeDelay) / timeMove;
                    if (rate > 1) rate = 1;
                    // As in moveCard, each step lerps from where the card is now, so the motion
                    // eases and is complete by the time rate reaches 1.
                    transform.position = Vector3.Lerp(transform.position, newPos, rate);
                    transform.localScale = Vector3.Lerp(transform.localScale, newScale, rate);
                    // If the object has arrived, stop the coroutine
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
                

                // Otherwise, continue next frame
                yield return null;
            }
        }
    }
}
