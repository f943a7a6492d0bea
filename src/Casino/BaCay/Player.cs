/*
 * Holds one Ba Cây seat's three cards and bet amounts; setting totalBet animates its label, while
 * ClearGameInfo, which Leave also runs, resets everything without animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casino.BaCay
{
    /// <summary>
    /// Ghế người chơi Ba Cây: ba lá bài, tiền cược, cược biên và kê cửa với mình.
    /// </summary>
    public class Player : BasePlayer
    {
        public Card[] cards;
        public GameObject TotalBet;
        public double CuocBien, KeCua;

        private double _totalBet;

        public double totalBet
        {
            get { return _totalBet; }
            set
            {
                TotalBet.SetActive(value > 0);
                // The old _totalBet is passed before it is overwritten, so the label counts from
                // the previous amount to the new one.
                StartCoroutine(Commons.CurrencyChange(TotalBet.GetComponentInChildren<Text>(), _totalBet, value));
                _totalBet = value;
            }
        }

        public void ClearGameInfo()
        {
            IsReady = false;
            CuocBien = KeCua = 0;
            // Writes the field rather than the property, so no count animation starts.
            _totalBet = 0;
            TotalBet.SetActive(false);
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
