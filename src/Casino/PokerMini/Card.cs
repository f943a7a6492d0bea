/*
 * Shows one playing card from an integer: setting cardNumber redraws it at once through LoadCard.
 * The number's remainder by 4 picks the suit and colour names, and the number divided by 4 and
 * rounded up picks the rank. Both build sprite names that are looked up in the quanbai sprite
 * sheet.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Casino.PokerMini
{
    public class Card : MonoBehaviour
    {
        public Image So;
        public Image HoaNho;
        public Image HoaTo;
        public Image Anh;

        int _cardNumber;

        public int cardNumber
        {
            get { return _cardNumber; }
            set
            {
                _cardNumber = value;
                LoadCard();
            }
        }

        private Coroutine _coroutine;

        private void LoadCard()
        {
            // C# keeps the sign in %, so a negative number such as -1 gives -1, falls to default
            // and leaves both suit names empty.
            var chat = _cardNumber % 4;
            string sChat = string.Empty, cChat = string.Empty;
            switch (chat)
            {
                case 0:
                    sChat = "co"; cChat = "do";
                    break;
                case 1:
                    sChat = "bich"; cChat = "den";
                    break;
                case 2:
                    sChat = "tep"; cChat = "den";
                    break;
                case 3:
                    sChat = "ro"; cChat = "do";
                    break;
                default:
                    break;
            }

            // For example, 5 gives suit 1 (bich, den) and rank ceil(1.25) = 2, so the name is
            // 2den. 4 gives suit 0 and rank 1, so the name is atdo.
            int so = (int)System.Math.Ceiling(_cardNumber / 4f);

            // Numbers above 52 wrap back by one deck, so 53 gives rank 14 and then 1.
            if (so > 13)
                so -= 13;

            string sSo = string.Empty;
            switch (so)
            {
                case 1:
                    sSo = string.Format("at{0}", cChat); break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    sSo = string.Format("{0}{1}", so, cChat);
                    break;
                case 11:
                    sSo = string.Format("j{0}", cChat); break;
                case 12:
                    sSo = string.Format("q{0}", cChat); break;
                case 13:
                    sSo = string.Format("k{0}", cChat); break;
                default:
                    break;
            }


            So.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sSo));
            HoaNho.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "be"));

            // Ranks below 11 show the large suit image and ranks 11 to 13 show the face image.
            // Only the sprite of the image being shown is refreshed.
            if (so < 11)
                HoaTo.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals(sChat + "to"));
            else
                Anh.sprite = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai").FirstOrDefault(p => p.name.Equals("quan" + sSo));

            Anh.gameObject.SetActive(so >= 11);
            HoaTo.gameObject.SetActive(so < 11);
        }
    }
}
