using UnityEngine.UI;

namespace Casino.Lieng
{
    /// <summary>
    /// Ghế người chơi Liêng: ba lá bài, hành động vừa làm và tên bộ bài khi lật.
    /// </summary>
    public class Player : BasePlayer
    {
        public Text txtAction, txtPair;
        public Card[] cards;

        public void ClearGameInfo()
        {
            IsReady = false;
            txtAction.text = txtPair.text = string.Empty;
            foreach (Card c in cards)
                c.cardNumber = -1;
        }

        public override void Leave()
        {
            ClearGameInfo();
            base.Leave();
        }
    }
}
