/*
 * Keeps one Chan seat in step with the server and the screen. It takes a player's identity and
 * cash from the room user's variables, choosing the cash variable by CurrencyCode. Setters for
 * IsReady, UserCash and TienGa update their labels, so callers only assign values. CopyPlayerInfo
 * moves a player from another seat by replaying its saved fields. LeaveRoom and ClearGameInfo
 * reset the seat. ShowWin, ShowLose and ShowCashAffect run short timed coroutines on the seat's
 * own texts.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Chan
{
    /// <summary>
    /// Ghế người chơi Chắn: người ngồi, bài trên tay, chiếu bài (bài ăn, lá chíu, lá đánh/bốc), gà góp, thắng thua.
    /// </summary>
    public class Player : BasePlayer
    {
        public Image progressTimer;
        public GameObject imgReady;
        public GameObject[] CardHolderBackground; // [0]: chỗ bài ăn, [1]: chỗ lá đánh, bốc chưa ai ăn
        public Text txtTienGa, txtMessage, txtResult, txtCashAffect;
        public string CurrencyCode;
        public int Index = -1; // thứ tự trên server, -1: ghế trống
        public bool LoiDuoiNoc;
        public List<int> CardInHand = new List<int>();
        public List<int> CardLeft = new List<int>();
        /// <summary>
        /// Utils.CoChiu reads this list with CardLeft: it is true when a card here shares its id /
        /// 4 group with four cards in CardLeft.
        /// </summary>
        public List<int> CardChiu = new List<int>();
        public List<int> CardRight = new List<int>();
        public List<CardHistory> ListCardHistory = new List<CardHistory>();

        /// <summary>
        /// Kept only so CopyPlayerInfo can pass them to another seat's SetPlayerInfo.
        /// </summary>
        private string playerID, displayName, avatar;
        private int sex, vip;
        private double star, tienGa;

        public Text txtDisplayName
        {
            get { return txtName; }
        }

        public override bool IsReady
        {
            get { return base.IsReady; }
            set
            {
                base.IsReady = value;
                // imgReady follows the flag on every assignment, including the one at the end of
                // SetPlayerInfo.
                imgReady.SetActive(value);
            }
        }

        public override double UserCash
        {
            get { return base.UserCash; }
            set
            {
                base.UserCash = value;
                txtCash.text = Commons.GetFriendlyNumber(value);
            }
        }

        public double TienGa
        {
            get { return tienGa; }
            set
            {
                tienGa = value;
                // Only a positive amount is shown; zero or a negative value clears the label, so
                // LeaveRoom's SetPlayerExtraInfo(-1, 0) hides it.
                txtTienGa.text = value > 0 ? "$" + Commons.GetFriendlyNumber(value) : string.Empty;
            }
        }

        public bool IsActive()
        {
            // This uses activeSelf, so a seat under an inactive parent still counts as active.
            return gameObject.activeSelf;
        }

        public void SetActive(bool isActive)
        {
            HidePlayer(isActive);
        }

        // Thông tin từ biến của user trong zone game; tiền theo loại tiền của bàn
        public void SetPlayerInfo(User user, bool isReady)
        {
            // Only the exact code "gold" reads PARS_USER_CASH; any other code, null included,
            // reads PARS_USER_CASH_S.
            string cash = "gold".Equals(CurrencyCode) ? Constants.PARS_USER_CASH : Constants.PARS_USER_CASH_S;
            SetPlayerInfo(user.GetVariable(Constants.PARS_USER_ID).GetStringValue(), user.Name,
                user.GetVariable(Constants.PARS_DISPLAY_NAME).GetStringValue(), user.GetVariable(cash).GetDoubleValue(),
                user.GetVariable(Constants.PARS_USER_AVATAR).GetStringValue(), user.GetVariable(Constants.PARS_USER_SEX).GetIntValue(),
                user.GetVariable(Constants.PARS_USER_VIP).GetIntValue(), user.GetVariable(Constants.PARS_USER_STAR).GetDoubleValue(), isReady);
        }

        public void SetPlayerInfo(string playerID, string userName, string displayName, double cash, string avatar, int sex, int vip, double star, bool isReady)
        {
            this.playerID = playerID;
            this.displayName = displayName;
            this.avatar = avatar;
            this.sex = sex;
            this.vip = vip;
            this.star = star;
            UserName = userName;
            txtName.text = displayName;
            UserCash = cash;
            // The sprite comes from Resources at "Sprites/Avatar/" plus the avatar string; if no
            // such sprite exists, Resources.Load returns null and the image gets no sprite.
            imgAvatar.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Avatar/" + avatar);
            IsReady = isReady;
        }

        public void SetPlayerExtraInfo(int index, double tienGa)
        {
            Index = index;
            TienGa = tienGa;
        }

        // Nhận người chơi của ghế khác khi xếp lại chỗ ngồi
        public void CopyPlayerInfo(Player player)
        {
            // It goes through the setters, so this seat's labels, ready mark and Index refresh
            // just as for a new player.
            SetPlayerInfo(player.playerID, player.UserName, player.displayName, player.UserCash, player.avatar, player.sex, player.vip, player.star, player.IsReady);
            SetPlayerExtraInfo(player.Index, player.TienGa);
        }

        public void LeaveRoom()
        {
            // Index -1 marks the seat as empty, and TienGa 0 clears its label.
            SetPlayerExtraInfo(-1, 0);
            ClearGameInfo();
            Leave();
            // UserName ends as an empty string, not null.
            UserName = string.Empty;
        }

        public void ClearGameInfo()
        {
            // New lists are made rather than cleared, so a list reference held elsewhere keeps its
            // old cards.
            CardInHand = new List<int>();
            CardLeft = new List<int>();
            CardChiu = new List<int>();
            CardRight = new List<int>();
            ListCardHistory = new List<CardHistory>();
            LoiDuoiNoc = false;
            txtMessage.text = string.Empty;
            progressTimer.fillAmount = 0;
        }

        public void SetMessage(string msg)
        {
            txtMessage.text = msg;
        }

        public void ShowWin(string msg)
        {
            StartCoroutine(ShowResult(msg, Color.yellow));
        }

        public void ShowLose(string msg)
        {
            StartCoroutine(ShowResult(msg, Color.gray));
        }

        /// <summary>
        /// Each call runs on its own. A second call within 3 s replaces the text and color, but the
        /// first coroutine still blanks the text at its own 3 s mark.
        /// </summary>
        IEnumerator ShowResult(string msg, Color color)
        {
            txtResult.text = msg;
            txtResult.color = color;
            yield return new WaitForSeconds(3f);
            txtResult.text = string.Empty;
        }

        // Số tiền thắng thua bay lên distance trong time giây
        public void ShowCashAffect(double cash, float time, float distance)
        {
            StartCoroutine(CashAffect(cash, time, distance));
        }

        IEnumerator CashAffect(double cash, float time, float distance)
        {
            GameObject go = txtCashAffect.gameObject;
            Vector3 pos = go.transform.localPosition;
            // Only a positive amount gets a plus sign; for example 5000 is shown with "+" in
            // front, while 0 is not.
            txtCashAffect.text = (cash > 0 ? "+" : string.Empty) + Commons.GetFriendlyNumber(cash);
            yield return Commons.MoveObjectToLocalPos(go, pos + new Vector3(0, distance), Vector3.one, time, true);
            go.SetActive(false);
            // The start position is restored after hiding, so the next call rises from the same
            // place.
            go.transform.localPosition = pos;
        }
    }
}
