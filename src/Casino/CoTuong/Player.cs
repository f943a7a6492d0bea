/*
 * Shows one seat's side, its captured pieces and two clocks in a Unity UI. SetPlayerExtraInfo
 * stores the side and the turn length, then ClearGameInfo empties the captured-piece row and
 * resets both clock texts. The TimeTurn and TimePlay setters redraw their Text each time they are
 * assigned.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace Casino.CoTuong
{
    public class Player : BasePlayer
    {
        public GameObject QuanAnHolder;
        public Image turnActive;
        public ePhe Phe;
        public Text txtTimeTurn, txtTimePlay;
        /// <summary>
        /// Full length of one turn, used for the quarter and half thresholds in TimeTurn. While it
        /// is still 0, before SetPlayerExtraInfo, every non-negative time shows green.
        /// </summary>
        private float _timeWaiting;
        private float _timeTurn;
        private float _timePlay;

        public float TimeTurn
        {
            get
            {
                return this._timeTurn;
            }

            set
            {
                this._timeTurn = value;
                Color32 color = new Color32(35, 201, 37, 255);
                // A negative value means no running turn and shows "--" in white. With a 60-second
                // turn, 40 shows green, 25 orange (below 30) and 14 red (below 15). Math.Round
                // rounds halves to even, so 2.5 shows as 2.
                if (_timeTurn < 0)
                {
                    txtTimeTurn.text = "--";
                    txtTimeTurn.color = Color.white;
                }
                else
                {
                    if (_timeTurn < _timeWaiting / 4f)
                    {
                        color = new Color32(195, 21, 13, 255);
                    }
                    else if (_timeTurn < _timeWaiting / 2f)
                    {
                        color = new Color32(201, 135, 35, 255);
                    }
                    txtTimeTurn.text = Math.Round(_timeTurn).ToString();
                    txtTimeTurn.color = color;
                }
            }
        }
        public float TimePlay
        {
            get
            {
                return this._timePlay;
            }

            set
            {
                this._timePlay = value;
                // The cast happens before the division. For example, 125.7 gives 2 minutes and 5
                // seconds, shown as "2:05".
                int p = (int)value / 60;
                int s = (int)value - p * 60;
                txtTimePlay.text = string.Format("{0}:{1:00}", p, s);
            }
        }

        public void SetPlayerExtraInfo(ePhe phe, float timeWaiting)
        {
            Phe = phe;
            _timeWaiting = timeWaiting;

            ClearGameInfo();
        }

        public void ClearGameInfo()
        {
            // Children are destroyed from the last index down to 0. ClearGameInfo then resets the
            // clocks to "0:00" and "--".
            int length = QuanAnHolder.transform.childCount - 1;
            for (int i = length; i >= 0; i--)
            {
                Destroy(QuanAnHolder.transform.GetChild(i).gameObject);
            }
            TimePlay = 0;
            TimeTurn = -1;
        }

        public override void Leave()
        {
            ClearGameInfo();
            base.Leave();
        }

        public void AddQuanAn(eQuanCo ten)
        {
            GameObject q = new GameObject("QuanBiAn");
            q.transform.SetParent(QuanAnHolder.transform);
            // Scale is reset after parenting because SetParent keeps the world scale by default.
            q.transform.localScale = Vector3.one;
            Image image = q.AddComponent<Image>();
            // The icon of a captured piece uses the opposite side's suffix from this player's Phe.
            // A player whose Phe is neither DO nor DEN gets no suffix.
            string name = ten.ToString().ToLower();
            if (Phe == ePhe.DO)
            {
                name += "_den";
            }
            else if (Phe == ePhe.DEN)
            {
                name += "_do";
            }
            image.sprite = BanCo.coTuongSprites[name];
        }
    }
}
