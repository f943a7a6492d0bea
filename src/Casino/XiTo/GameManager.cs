using System.Collections.Generic;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using UnityEngine;

namespace Casino.XiTo
{
    /// <summary>
    /// Bàn Xì Tố (tag "GameManager"): mức cược của bàn, lấy từ biến "cash" của phòng; ghế của những người trong phòng, chủ phòng.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Player[] _players;
        public double GameCash;

        private SmartFox sfs;

        void Awake()
        {
            if (!ConnectionManager.IsInitialized || ConnectionManager.Connection.LastJoinedRoom == null)
                return;
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterExit);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserEnterExit);
            Sfs2X.Entities.Room room = ConnectionManager.Connection.LastJoinedRoom;
            if (room.ContainsVariable("cash"))
                GameCash = room.GetVariable("cash").GetDoubleValue();
            XepCho();
        }

        void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        private void OnUserEnterExit(BaseEvent evt)
        {
            XepCho();
        }

        // Ghế theo thứ tự vào phòng (PlayerId), mình ở ghế 0; chủ phòng là người vào đầu tiên; chưa có bài, chưa cược
        private void XepCho()
        {
            User[] seats = BasePlayer.XepCho(_players, sfs.LastJoinedRoom, sfs.MySelf, out User chuPhong);
            for (int i = 0; i < _players.Length; i++)
                if (seats[i] != null)
                    _players[i].SetPlayerExtraInfo(i, new List<int>(), -1, ActionType.NONE, seats[i] == chuPhong);
        }
    }
}
