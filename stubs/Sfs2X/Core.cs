// Stand-in for the SmartFox 2X client API: events (Sfs2X.Core) and connection settings (Sfs2X.Util).
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; }
        public IDictionary<string, object> Params { get; }
        public BaseEvent(string type, IDictionary<string, object> args = null)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }
    }

    public class SFSEvent : BaseEvent
    {
        public static readonly string CONNECTION = "connection";
        public static readonly string CONNECTION_LOST = "connectionLost";
        public static readonly string CONNECTION_RETRY = "connectionRetry";
        public static readonly string CONNECTION_RESUME = "connectionResume";
        public static readonly string LOGIN = "login";
        public static readonly string LOGIN_ERROR = "loginError";
        public static readonly string LOGOUT = "logout";
        public static readonly string EXTENSION_RESPONSE = "extensionResponse";
        public static readonly string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public static readonly string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public static readonly string PUBLIC_MESSAGE = "publicMessage";
        public static readonly string ROOM_JOIN = "roomJoin";
        public static readonly string ROOM_JOIN_ERROR = "roomJoinError";
        public static readonly string ROOM_ADD = "roomAdd";
        public static readonly string ROOM_REMOVE = "roomRemove";
        public static readonly string ROOM_GROUP_SUBSCRIBE = "roomGroupSubscribe";
        public static readonly string ROOM_GROUP_UNSUBSCRIBE = "roomGroupUnsubscribe";
        public static readonly string USER_ENTER_ROOM = "userEnterRoom";
        public static readonly string USER_EXIT_ROOM = "userExitRoom";
        public static readonly string USER_COUNT_CHANGE = "userCountChange";
        public static readonly string INVITATION = "invitation";

        public SFSEvent(string type, IDictionary<string, object> args = null) : base(type, args) { }
    }
}

namespace Sfs2X.Util
{
    public enum UseWebSocket { WS, WSS, WS_BIN, WSS_BIN }

    public class ConfigData
    {
        public string Host = "127.0.0.1";
        public int Port = 9933;
        public string Zone;
    }
}
