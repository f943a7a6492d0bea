using System.Collections;
using System.Collections.Generic;
using Scripts.Network;
using Sfs2X.Entities.Data;

namespace Casino.Utility
{
    /// <summary>
    /// Danh sách bạn bè của người dùng, theo userId; server báo thay đổi trạng thái và quan hệ.
    /// </summary>
    public class UserFriends
    {
        public const int USER_STATE_OFFLINE = 0;
        public const int USER_STATE_ONLINE = 1;

        public static Dictionary<string, UserEntity> USER_FRIENDS = new Dictionary<string, UserEntity>();

        /// <summary>
        /// Báo server trạng thái của mình (online/offline) trên game server serverId.
        /// </summary>
        public static IEnumerator ChangeState(int state, string serverId)
        {
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("userID", GameUserData.GetUserID());
            obj.PutInt("state", state);
            obj.PutUtfString("game_server_id", serverId);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_PLAYER_CHANGE_STATE, obj);
            yield break;
        }

        public static void CleanFriendList()
        {
            USER_FRIENDS.Clear();
        }
    }
}
