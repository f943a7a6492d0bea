/*
 * Draws one card from its number. Setting cardNumber hides the object for negative values, shows
 * only the back for 0, and otherwise loads the face sprites by name from the card sprite sheet. A
 * number n gives suit n % 4 and rank ceil(n / 4), and ranks above 13 are folded back by 13.
 * isTransparent sets half alpha on the back and the four face images.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.XiTo
{
    /// <summary>
    /// Lá bài Xì Tố (như Ba Cây): -1 là không có bài, 0 là bài úp, còn lại là mặt bài.
    /// </summary>
    public class Card : MonoBehaviour
    {
        public Transform cardFront;
        public Transform cardBack;
        private int _cardNumber = -1;

        public int cardNumber
        {
            get { return _cardNumber; }
            set
            {
                _cardNumber = value;
                gameObject.SetActive(value >= 0);
                if (value < 0)
                    return;
                // Every non-negative value clears the fading, so a dimmed card must be dimmed
                // again after each change of value.
                isTransparent = false;
                cardBack.gameObject.SetActive(value == 0);
                cardFront.gameObject.SetActive(value > 0);
                if (value > 0)
                    LoadCard();
            }
        }

        // Lá tẩy: mờ đi, chỉ mình thấy
        public bool isTransparent
        {
            set
            {
                Color c = Color.white;
                c.a = value ? 0.5f : 1f;
                cardBack.GetComponent<Image>().color = c;
                // Expects cardFront to hold at least four Image children in this order: rank,
                // small suit, large suit, court picture.
                for (int i = 0; i < 4; i++)
                    cardFront.GetChild(i).GetComponent<Image>().color = c;
            }
        }

        void LoadCard()
        {
            string chat = new[] { "ro", "bich", "tep", "co" }[_cardNumber % 4];
            string mau = chat == "ro" || chat == "co" ? "do" : "den";
            // Example: 5 gives suit 5 % 4 = 1, "bich" in black, and rank ceil(1.25) = 2, named
            // "2den". 52 gives suit "ro" in red and rank 13, named "kdo". 53 gives ceil(13.25) =
            // 14, which folds to 1, named "atden".
            int so = (int)Math.Ceiling(_cardNumber / 4f);
            if (so > 13)
                so -= 13;
            string ten = (so == 1 ? "at" : so == 11 ? "j" : so == 12 ? "q" : so == 13 ? "k" : so.ToString()) + mau;
            Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai");
            cardFront.GetChild(0).GetComponent<Image>().sprite = sprites.FirstOrDefault(p => p.name == ten);
            cardFront.GetChild(1).GetComponent<Image>().sprite = sprites.FirstOrDefault(p => p.name == chat + "be");
            // Ranks 2 to 10 show the large suit sprite, and court ranks show the picture "quan"
            // plus the rank name instead. A sprite name that is not in the sheet leaves the Image
            // with a null sprite.
            cardFront.GetChild(2).GetComponent<Image>().sprite = so < 11 ? sprites.FirstOrDefault(p => p.name == chat + "to") : null;
            cardFront.GetChild(3).GetComponent<Image>().sprite = so < 11 ? null : sprites.FirstOrDefault(p => p.name == "quan" + ten);
        }
    }
}
