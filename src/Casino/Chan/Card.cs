/*
 * Drives one on-screen card: setting CardId maps the id to a value, a CARD_NAME and a sprite,
 * Update turns left clicks inside the card's rect into selection toggles, and MoveCard animates
 * the card to a target position and scale. Clicks toggle the state only when CanSelect is true.
 * Selecting enlarges the card, and deselecting restores the scale that LoadCard captured, so
 * CardId should be set while Img is assigned before any deselect. Ids from the owner's CardInHand
 * index GameManager.ListCards to reach the other cards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Casino.Chan
{
    public class Card : MonoBehaviour
    {
        public Image Img;
        /// <summary>
        /// Base scale, captured by LoadCard only when Img is set; it is Vector3.zero until then,
        /// and deselection restores it.
        /// </summary>
        Vector3 localScale;
        bool wasSelected;
        public Image ProgressTimer;
        int cardId;
        int cardValue;
        CARD_NAME cardName;
        public bool CanSelect = false;
        /// <summary>
        /// Handle of the running moveCard coroutine, kept so MoveCard can stop it before starting
        /// another.
        /// </summary>
        private Coroutine _coroutine;

        public bool WasSelected
        {
            get
            {
                return wasSelected;
            }
            set
            {
                if (value)
                {
					// Selecting clears each card in the owner's hand first; if this card is one of
					// them, its scale drops back to the base, so the growth below does not stack.
					// When CanSelect is false that reset is skipped.
					if (this.CanSelect)
					{
						//here unselected all other cards
						GameManager gameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
						// Both lookups run on every select; if either object is absent,
						// GetComponent is called on null and throws.
						Player ownerPlayer = GameObject.Find("OwnerPlayer").GetComponent<Player>();
						foreach (int iCardId in ownerPlayer.CardInHand)
						{
							gameMgr.ListCards[iCardId].GetComponent<Card>().WasSelected = false;
						}
					}
					// The two-argument constructor sets z to 0; x and y grow by 0.025, so a base
					// of 1 becomes 1.025.
					transform.localScale = new Vector3(transform.localScale.x + 0.025f,transform.localScale.y + 0.025f);
                }
                else
                {
                    transform.localScale = localScale;
                }

                wasSelected = value;
            }
        }

        public int CardId
        {
            get
            {
                return cardId;
            }
            set
            {
                cardId = value;
                // Every assignment, even of the same id, reruns LoadCard, reloads the sprite and
                // overwrites any value set through CardValue.
                LoadCard();
            }
        }

        public int CardValue
        {
            set
            {
                cardValue = value;
            }
            get
            {
                return cardValue;
            }
        }


        public CARD_NAME GetName
        {
            get
            {
                return cardName;
            }
        }

        void Start()
        {
			
        }

        void Update()
        {

            // Polls the left button each frame and hit-tests the mouse position against this
            // card's RectTransform using Camera.main.
            if (Input.GetMouseButtonDown(0))
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
                {
                    MouseDown();
                }
            }
        }

        void LoadCard()
        {
            // Ids form blocks of four that share one value and name: 0 to 3 give value 1, then
            // each value from 2 to 9 spans three blocks. Example: id 17 falls in 16 to 19, giving
            // value 3 and TAM_VAWN.
            switch (cardId)
            {
                case 0: case 1: case 2: case 3:
                    cardValue = 1;
                    cardName = CARD_NAME.CHI_VAWN;
                    break;
                case 4: case 5: case 6: case 7:
                    cardValue = 2;
                    cardName = CARD_NAME.NHI_VAWN;
                    break;
                case 8: case 9: case 10: case 11:
                    cardValue = 2;
                    cardName = CARD_NAME.NHI_VAJN;
                    break;
                case 12: case 13: case 14: case 15:
                    cardValue = 2;
                    cardName = CARD_NAME.NHI_SACH;
                    break;
                case 16: case 17: case 18: case 19:
                    cardValue = 3;
                    cardName = CARD_NAME.TAM_VAWN;
                    break;
                case 20: case 21: case 22: case 23:
                    cardValue = 3;
                    cardName = CARD_NAME.TAM_VAJN;
                    break;
                case 24: case 25: case 26: case 27:
                    cardValue = 3;
                    cardName = CARD_NAME.TAM_SACH;
                    break;
                case 28: case 29: case 30: case 31:
                    cardValue = 4;
                    cardName = CARD_NAME.TU_VAWN;
                    break;
                case 32: case 33: case 34: case 35:
                    cardValue = 4;
                    cardName = CARD_NAME.TU_VAJN;
                    break;
                case 36: case 37: case 38: case 39:
                    cardValue = 4;
                    cardName = CARD_NAME.TU_SACH;
                    break;
                case 40: case 41: case 42: case 43:
                    cardValue = 5;
                    cardName = CARD_NAME.NGU_VAWN;
                    break;
                case 44: case 45: case 46: case 47:
                    cardValue = 5;
                    cardName = CARD_NAME.NGU_VAJN;
                    break;
                case 48: case 49: case 50: case 51:
                    cardValue = 5;
                    cardName = CARD_NAME.NGU_SACH;
                    break;
                case 52: case 53: case 54: case 55:
                    cardValue = 6;
                    cardName = CARD_NAME.LUC_VAWN;
                    break;
                case 56: case 57: case 58: case 59:
                    cardValue = 6;
                    cardName = CARD_NAME.LUC_VAJN;
                    break;
                case 60: case 61: case 62: case 63:
                    cardValue = 6;
                    cardName = CARD_NAME.LUC_SACH;
                    break;
                case 64: case 65: case 66: case 67:
                    cardValue = 7;
                    cardName = CARD_NAME.THAT_VAWN;
                    break;
                case 68: case 69: case 70: case 71:
                    cardValue = 7;
                    cardName = CARD_NAME.THAT_VAJN;
                    break;
                case 72: case 73: case 74: case 75:
                    cardValue = 7;
                    cardName = CARD_NAME.THAT_SACH;
                    break;
                case 76: case 77: case 78: case 79:
                    cardValue = 8;
                    cardName = CARD_NAME.BAT_VAWN;
                    break;
                case 80: case 81: case 82: case 83:
                    cardValue = 8;
                    cardName = CARD_NAME.BAT_VAJN;
                    break;
                case 84: case 85: case 86: case 87:
                    cardValue = 8;
                    cardName = CARD_NAME.BAT_SACH;
                    break;
                case 88: case 89: case 90: case 91:
                    cardValue = 9;
                    cardName = CARD_NAME.CUU_VAWN;
                    break;
                case 92: case 93: case 94: case 95:
                    cardValue = 9;
                    cardName = CARD_NAME.CUU_VAJN;
                    break;
                case 96: case 97: case 98: case 99:
                    cardValue = 9;
                    cardName = CARD_NAME.CUU_SACH;
                    break;
                default:
                    // Any id outside 0 to 99, negatives included, rewrites cardId to -1, so CardId
                    // then reads -1.
                    this.cardValue = -1;
                    this.cardName = CARD_NAME.NULL;
                    this.cardId = -1;
                    break;
            }
			if (Img != null)
			{
   				// The path is the lowercased enum name, so TAM_VAWN loads
   				// Sprites/ChanCards/tam_vawn and an invalid card asks for null; Resources.Load
   				// returns null when nothing is found.
   				Img.sprite = Resources.Load<Sprite>(string.Format("Sprites/ChanCards/{0}", cardName.ToString().ToLower()));
	            this.localScale = this.transform.localScale;
			}
        }

        void MouseDown()
        {
            if (!CanSelect)
            {
                return;
            }
			this.WasSelected = !WasSelected;
        }

        public void MoveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            //Lam mượt chuyển động của card
            if (_coroutine != null)
            {
                // Stopping the earlier move keeps two coroutines from lerping the same transform
                // toward different targets.
                StopCoroutine(this._coroutine);
            }
            this._coroutine = StartCoroutine(moveCard(newPos, newScale, isDestroy));
        }


        IEnumerator moveCard(Vector3 newPos, Vector3 newScale, bool isDestroy)
        {
            float timeSinceStarted = 0f;

            while (true)
            {
                timeSinceStarted += Time.deltaTime;
                // Lerp clamps t to 0..1 and t grows by deltaTime, so each frame covers a growing
                // share of the remaining distance, about 1.7 percent on the first frame at 60 fps;
                // once a second has passed t is 1 and the card lands on newPos.
                transform.position = Vector3.Lerp(transform.position, newPos, timeSinceStarted);
                transform.localScale = Vector3.Lerp(transform.localScale, newScale, timeSinceStarted);
                // Vector3 equality is approximate, and if the card already sits at newPos the loop
                // ends after one frame with scale barely changed.
                if (transform.position == newPos)
                {
                    if (isDestroy)
                    {
						// Destroy takes effect at the end of the frame, so deactivating first
						// hides the card at once.
						this.gameObject.SetActive(false);
						Destroy(this.gameObject);
                    }     
                    yield break;
                }
                yield return null;
            }
        }
    }
}
