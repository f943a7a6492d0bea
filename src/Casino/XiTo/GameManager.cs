using Scripts.Network;
using UnityEngine;

namespace Casino.XiTo
{
    /// <summary>
    /// Bàn Xì Tố (tag "GameManager"): mức cược của bàn, lấy từ biến "cash" của phòng.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public double GameCash;

        void Awake()
        {
            if (!ConnectionManager.IsInitialized || ConnectionManager.Connection.LastJoinedRoom == null)
                return;
            Sfs2X.Entities.Room room = ConnectionManager.Connection.LastJoinedRoom;
            if (room.ContainsVariable("cash"))
                GameCash = room.GetVariable("cash").GetDoubleValue();
        }
    }
}
