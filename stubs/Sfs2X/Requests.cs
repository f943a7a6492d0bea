// Stand-in for the SmartFox 2X client API: the requests the code sends (Sfs2X.Requests), as wire messages.
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        JsonObject Message(SmartFox sfs);
    }

    public class LoginRequest : IRequest
    {
        readonly string user, pass, zone;
        readonly ISFSObject prms;
        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
        {
            user = userName; pass = password; zone = zoneName; prms = parameters;
        }
        public JsonObject Message(SmartFox sfs) => new JsonObject
        {
            ["op"] = "login", ["user"] = user, ["pass"] = pass,
            ["zone"] = string.IsNullOrEmpty(zone) ? sfs.Config?.Zone : zone, ["params"] = Wire.Encode(prms)
        };
    }

    public class ExtensionRequest : IRequest
    {
        readonly string cmd;
        readonly ISFSObject prms;
        readonly Room room;
        public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null)
        {
            cmd = extCmd; prms = parameters; this.room = room;
        }
        public JsonObject Message(SmartFox sfs) => new JsonObject
        {
            ["op"] = "ext", ["cmd"] = cmd, ["params"] = Wire.Encode(prms), ["room"] = room?.Id
        };
    }

    public class PublicMessageRequest : IRequest
    {
        readonly string msg;
        readonly ISFSObject prms;
        readonly Room room;
        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
        {
            msg = message; prms = parameters; room = targetRoom;
        }
        /// <summary>
        /// No checks run here, so an empty message or a missing room is sent as it is; the real
        /// request fails validation for an empty public message, or when no room is given and none
        /// has been joined.
        /// </summary>
        public JsonObject Message(SmartFox sfs) => new JsonObject
        {
            ["op"] = "pubmsg", ["msg"] = msg, ["params"] = Wire.Encode(prms), ["room"] = (room ?? sfs.LastJoinedRoom)?.Id
        };
    }

    public class SubscribeRoomGroupRequest : IRequest
    {
        readonly string group;
        public SubscribeRoomGroupRequest(string groupId) { group = groupId; }
        public JsonObject Message(SmartFox sfs) => new JsonObject { ["op"] = "subscribe", ["group"] = group };
    }

    public class UnsubscribeRoomGroupRequest : IRequest
    {
        readonly string group;
        public UnsubscribeRoomGroupRequest(string groupId) { group = groupId; }
        public JsonObject Message(SmartFox sfs) => new JsonObject { ["op"] = "unsubscribe", ["group"] = group };
    }
}
