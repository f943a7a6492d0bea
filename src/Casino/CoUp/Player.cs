/*
 * Shows one player's seat in the match: the side it plays, a countdown for the current turn, its
 * total play time and a row of icons for captured pieces. SetPlayerExtraInfo sets the side and the
 * turn length, then resets the display. ClearGameInfo also runs on Leave, before the base class
 * handles leaving.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Casino;

namespace Casino.CoUp
{
    public class Player : BasePlayer
    {
        public GameObject QuanAnHolder;
        public Image turnActive;

        public ePhe Phe;
        public Text txtTimeTurn;
        public Text txtTimePlay;

        /// <summary>
        /// Full turn length, used as the base for the colour thresholds in TimeTurn. It stays 0
        /// until SetPlayerExtraInfo runs, and until then every non-negative value shows green.
        /// </summary>
        private float _timeWaiting;

        private float _timeTurn;
        public float TimeTurn
        {
            get { return _timeTurn; }
            set
            {
                _timeTurn = value;
                Color32 color = new Color32(35, 201, 37, 255);

                // Any negative value means no turn is running and shows "--". ClearGameInfo uses
                // -1 for this.
                if (_timeTurn < 0)
                {
                    txtTimeTurn.text = "--";
                    txtTimeTurn.color = Color.white;
                    return;
                }
                // A value below a quarter of the turn length shows red, below half shows orange,
                // and anything else green. Example with a 60 second turn: 14 is red, 25 is orange
                // and 40 is green.
                if (_timeTurn < _timeWaiting / 4)
                {
                    color = new Color32(195, 21, 13, 255);
                }
                else if (_timeTurn < _timeWaiting / 2)
                {
                    color = new Color32(201, 135, 35, 255);
                }

                // Math.Round rounds halves to even by default, so 2.5 shows as 2.
                txtTimeTurn.text = Math.Round(_timeTurn).ToString();
                txtTimeTurn.color = color;
            }
        }

        private float _timePlay;
        public float TimePlay
        {
            get { return _timePlay; }
            set
            {
                _timePlay = value;
                // The cast truncates fractions. Example: 125.7 gives 2 minutes and 5 seconds,
                // shown as "2:05".
                int minute = (int)value / 60;
                int second = (int)value - (minute * 60);
                txtTimePlay.text = String.Format("{0}:{1:00}", minute, second);
            }
        }

        public void SetPlayerExtraInfo(ePhe phe, float timeWaiting)
        {
            this.Phe = phe;
            this._timeWaiting = timeWaiting;
            ClearGameInfo();
        }

        public void ClearGameInfo()
        {
            // Children are destroyed from last to first. After that both timers are reset to their
            // idle display: "0:00" and "--".
            int i = QuanAnHolder.transform.childCount - 1;
            for (; i >= 0; i--)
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

        /// <summary>
        /// Adds one captured-piece icon under QuanAnHolder. The sprite key takes the suffix of the
        /// other side, so for a DO player an enum value named ABC gives the key "abc_den". When
        /// dangUp is set, the icon is drawn at 80% opacity.
        /// </summary>
        public void AddQuanAn(eQuanCo ten, bool dangUp)
        {
            GameObject unit = new GameObject("QuanBiAn");
            unit.transform.SetParent(QuanAnHolder.transform);
            unit.transform.localScale = Vector3.one;

            Image image = unit.AddComponent<Image>();
            // An empty-square value uses the key "up" plus the suffix instead, and returns before
            // the opacity step.
            if (ten == eQuanCo.KHONG_CO)
            {
                string name = "up";
                if (this.Phe == ePhe.DO)
                {
                    name += "_den";
                }
                else if (this.Phe == ePhe.DEN)
                {
                    name += "_do";
                }
                image.sprite = BanCo.coTuongSprites[name];
                return;
            }

            string thisName = ten.ToString().ToLower();
            if (this.Phe == ePhe.DO)
            {
                thisName += "_den";
            }
            else if (this.Phe == ePhe.DEN)
            {
                thisName += "_do";
            }

            image.sprite = BanCo.coTuongSprites[thisName];
            if (dangUp)
            {
                Color color = image.color;
                color.a = 0.8f;
                image.color = color;
            }
        }
    }
}
