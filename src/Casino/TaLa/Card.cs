using System;
using System.Linq;
using UnityEngine;

namespace Casino.TaLa
{
    /// <summary>
    /// Lá bài Tá Lả: lá 1..52, số = ceil(lá/4) (A = 1 .. K = 13), chất = lá % 4 (bích, cơ, rô, tép).
    /// </summary>
    public class Card : MonoBehaviour
    {
        public SpriteRenderer So;
        public SpriteRenderer HoaNho;
        public SpriteRenderer HoaTo;
        public SpriteRenderer Anh;
        public SpriteRenderer Border;
        public bool _wasSeleted; // đang được chọn (nhô lên)
        public bool inUser; // bài trên tay mình
        private int _cardNumber;
        private Coroutine _coroutine;

        public int cardNumber
        {
            get { return _cardNumber; }
            set { _cardNumber = value; LoadCard(); }
        }

        // Viền sáng (phỏm đang được gửi bài, cây đã ăn)
        public void SetHighlight(bool isHighlight)
        {
            Border.gameObject.SetActive(isHighlight);
        }

        // Chạm vào lá bài trên tay: chọn hoặc bỏ chọn
        private void MouseUp()
        {
            ChatManager cm = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
            if (!inUser || cm._panelContent.activeSelf)
                return;
            _wasSeleted = !_wasSeleted;
            GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().MoveUserCardToPos();
        }

        public void MoveCard(Vector3 newPos, Vector3 newScale)
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = StartCoroutine(Commons.MoveObjectToPos(gameObject, newPos, newScale, 0.3f));
        }

        private void LoadCard()
        {
            string chat = new[] { "bich", "co", "ro", "tep" }[_cardNumber % 4];
            string mau = chat == "co" || chat == "ro" ? "do" : "den";
            int so = (int)Math.Ceiling(_cardNumber / 4f);
            string ten = (so == 1 ? "at" : so == 11 ? "j" : so == 12 ? "q" : so == 13 ? "k" : so.ToString()) + mau;
            Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Cards/quanbai");
            So.sprite = sprites.FirstOrDefault(p => p.name == ten);
            HoaNho.sprite = sprites.FirstOrDefault(p => p.name == chat + "be");
            HoaTo.sprite = so < 11 ? sprites.FirstOrDefault(p => p.name == chat + "to") : null;
            Anh.sprite = so < 11 ? null : sprites.FirstOrDefault(p => p.name == "quan" + ten);
        }
    }
}
