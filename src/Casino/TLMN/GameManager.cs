using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Casino.TLMN
{
    /// <summary>
    /// Bàn Tiến Lên Miền Nam (tag "GameManager"): ghế của những người trong phòng, chủ phòng.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public Player[] _players;

        private SmartFox sfs;

        void Awake()
        {
            if (!ConnectionManager.IsInitialized || ConnectionManager.Connection.LastJoinedRoom == null)
            {
                SceneManager.LoadScene(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs = ConnectionManager.Connection;
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterExit);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserEnterExit);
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

        // Ghế theo thứ tự vào phòng (PlayerId), mình ở ghế 0; chủ phòng là người vào đầu tiên
        private void XepCho()
        {
            User[] seats = BasePlayer.XepCho(_players, sfs.LastJoinedRoom, sfs.MySelf, out User chuPhong);
            for (int i = 0; i < _players.Length; i++)
                if (seats[i] != null)
                    _players[i].SetPlayerExtraInfo(i, false, false, seats[i] == chuPhong);
        }
    }
}
