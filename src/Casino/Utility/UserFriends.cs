using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Scripts.Network;
using Sfs2X;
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

        // quan hệ: bạn, mình đã gửi lời mời, chờ mình đồng ý
        public const int RELATION_TYPE_NOT_FRIEND = -1;
        public const int RELATION_TYPE_FRIEND = 0;
        public const int RELATION_TYPE_REQUEST_AWAIT = 1;
        public const int RELATION_TYPE_ACCEPT_AWAIT = 2;

        public const int USERFRIEND_ACTION_ACCEPT = 1;
        public const int USERFRIEND_ACTION_REJECT = 2;
        public const int USERFRIEND_ACTION_DELETE = 3;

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

        public static int IsFriend(string uid)
        {
            UserEntity user;
            return uid != null && USER_FRIENDS.TryGetValue(uid, out user) ? user.type : RELATION_TYPE_NOT_FRIEND;
        }

        public static List<UserEntity> GetFriendsByRelationType(int type)
        {
            return USER_FRIENDS.Values.Where(u => u.type == type).ToList();
        }

        public static List<UserEntity> GetFriendsByRelationTypeAndState(int type, int state)
        {
            return USER_FRIENDS.Values.Where(u => u.type == type && u.state == state).ToList();
        }

        /// <summary>
        /// Gửi lời mời kết bạn tới uid (server chuyển FRIEND_REQUEST_NOTIFY cho người đó); star, avatar là của mình.
        /// </summary>
        public static void AddFriends(string myUid, string myName, string uid, string userName, string displayName, float star, string avatar)
        {
            SmartFox sfs = ConnectionManager.Connection;
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("toUserID", uid);
            obj.PutUtfString("userId", myUid);
            obj.PutUtfString("username", myName);
            obj.PutUtfString("displayName", sfs.MySelf != null && sfs.MySelf.ContainsVariable("DisplayName") ? sfs.MySelf.GetVariable("DisplayName").GetStringValue() : myName);
            obj.PutFloat("star", star);
            obj.PutUtfString("avatar", avatar);
            obj.PutInt("state", USER_STATE_ONLINE);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_FRIEND_REQUEST_NOTIFY, obj);
            USER_FRIENDS[uid] = new UserEntity { userId = uid, username = userName, displayName = displayName, avatar = string.Empty, state = USER_STATE_ONLINE, type = RELATION_TYPE_REQUEST_AWAIT };
        }

        /// <summary>
        /// Đồng ý / từ chối / hủy kết bạn với uid: báo người đó qua server rồi cập nhật danh sách của mình.
        /// </summary>
        public static IEnumerator FriendsAction(string myUid, string uid, int action, Action<bool> callBack)
        {
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("toUserID", uid);
            obj.PutUtfString("userId", myUid);
            obj.PutInt("action", action);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_USER_RELATIONSHIP_UPDATE, obj);
            ChangeUserRelation(uid, action);
            if (callBack != null)
                callBack(true);
            yield break;
        }

        /// <summary>
        /// Bạn uid mời được khi đang online: trả về uid, không thì chuỗi rỗng.
        /// </summary>
        public static IEnumerator CheckInviteFriend(string uid, Action<string> callBack)
        {
            callBack(GetFriendsByRelationTypeAndState(RELATION_TYPE_FRIEND, USER_STATE_ONLINE).Any(u => u.userId == uid) ? uid : string.Empty);
            yield break;
        }

        /// <summary>
        /// Mời bạn uid vào bàn đang chơi (server chuyển FRIEND_REQUEST_INVITE_GAME cho người đó).
        /// </summary>
        public static IEnumerator SendInviteRequest(string uid)
        {
            SmartFox sfs = ConnectionManager.Connection;
            Sfs2X.Entities.Room room = sfs.LastJoinedRoom;
            string gameName = Util.GetGameName(sfs.CurrentZone);
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("toUserID", uid);
            obj.PutUtfString("msg", string.Format("{0} mời bạn chơi {1} mức cược {2} {3}", sfs.MySelf.GetVariable("DisplayName").GetStringValue(), gameName,
                room.GetVariable("cash").Value, Util.GetCurrencyName(room.GetVariable("currencyCode").GetStringValue())));
            obj.PutUtfString("zone_name", sfs.CurrentZone);
            obj.PutUtfString("gameName", gameName);
            obj.PutUtfString("game_server_id", GameUserData.GetGameServerId());
            obj.PutUtfString("host", GameUserData.GetSfsHost());
            obj.PutInt("port", GameUserData.GetSfsPort());
            obj.PutInt("roomID", room.Id);
            obj.PutUtfString("password", room.ContainsVariable("password") ? room.GetVariable("password").GetStringValue() : string.Empty);
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_FRIEND_REQUEST_INVITE_GAME, obj);
            yield break;
        }

        // Các thông báo của server (PLAYER_CHANGE_STATE, FRIEND_REQUEST_NOTIFY, USER_RELATIONSHIP_UPDATE).
        public static void UpdateFriendState(string userId, int state)
        {
            if (userId != null && USER_FRIENDS.ContainsKey(userId))
                USER_FRIENDS[userId].state = state;
        }

        public static void AddFriendRequest(string userId, string userName, string displayName, float star, string avatar, int state)
        {
            // hai người cùng mời nhau thì thành bạn
            int type = IsFriend(userId) == RELATION_TYPE_FRIEND || IsFriend(userId) == RELATION_TYPE_REQUEST_AWAIT ? RELATION_TYPE_FRIEND : RELATION_TYPE_ACCEPT_AWAIT;
            USER_FRIENDS[userId] = new UserEntity { userId = userId, username = userName, displayName = displayName, star = star, avatar = avatar ?? string.Empty, state = state, type = type };
        }

        public static void ChangeUserRelation(string userId, int action)
        {
            if (userId == null || !USER_FRIENDS.ContainsKey(userId))
                return;
            if (action == USERFRIEND_ACTION_ACCEPT)
                USER_FRIENDS[userId].type = RELATION_TYPE_FRIEND;
            else
                USER_FRIENDS.Remove(userId);
        }
    }
}
