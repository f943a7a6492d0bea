using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Ghế người chơi trên bàn: sẵn sàng, tiền, ẩn hiện; mỗi game kế thừa.
    /// </summary>
    public class BasePlayer : MonoBehaviour
    {
        public GameObject imgAvatar;
        public virtual bool IsReady { get; set; }
        public virtual double UserCash { get; set; }
        public string UserName;
        public Text txtName;
        public Text txtCash;

        /// <summary>
        /// Ngồi vào ghế: tên, tiền (biến của user) rồi hiện ghế.
        /// </summary>
        public void SetPlayerInfo(User user)
        {
            UserName = user.Name;
            txtName.text = user.ContainsVariable("DisplayName") ? user.GetVariable("DisplayName").GetStringValue() : user.Name;
            UserCash = user.ContainsVariable("UserCash") ? user.GetVariable("UserCash").GetDoubleValue() : 0;
            txtCash.text = Commons.GetFriendlyNumber(UserCash);
            HidePlayer(true);
        }

        /// <summary>
        /// Xếp người trong phòng vào các ghế theo thứ tự vào phòng (PlayerId), mình ở ghế 0; ghế thừa để trống, giữ trạng thái sẵn sàng.
        /// Trả về người ở mỗi ghế (null: ghế trống); chuPhong là người vào phòng đầu tiên.
        /// </summary>
        public static User[] XepCho(BasePlayer[] players, Room room, User me, out User chuPhong)
        {
            List<string> ready = players.Where(x => x.IsReady).Select(x => x.UserName).ToList();
            List<User> users = room.UserList.Where(u => u.PlayerId > 0).OrderBy(u => u.PlayerId).ToList();
            int index = Math.Max(0, users.FindIndex(u => u.Name == me.Name));
            User[] seats = new User[players.Length];
            for (int i = 0; i < players.Length; i++)
            {
                if (i >= users.Count)
                {
                    players[i].Leave();
                    continue;
                }
                seats[i] = users[(index + i) % users.Count];
                players[i].SetPlayerInfo(seats[i]);
                players[i].IsReady = ready.Contains(seats[i].Name);
            }
            chuPhong = users.FirstOrDefault();
            return seats;
        }

        public void HidePlayer(bool isShow)
        {
            gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Người chơi rời bàn: ghế trống.
        /// </summary>
        public virtual void Leave()
        {
            IsReady = false;
            UserCash = 0;
            UserName = null;
            HidePlayer(false);
        }
    }
}
