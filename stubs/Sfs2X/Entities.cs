// Stand-in for the SmartFox 2X client API: users, rooms, their variables, invitations and the room manager.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities.Variables
{
    public enum VariableType { NULL, BOOL, INT, DOUBLE, STRING, OBJECT, ARRAY }

    public class UserVariable
    {
        public string Name { get; }
        public object Value { get; }
        public VariableType Type { get; }

        public UserVariable(string name, SFSDataWrapper w)
        {
            Name = name;
            Value = w.Data;
            Type = w.Data switch
            {
                null => VariableType.NULL, bool _ => VariableType.BOOL, int _ => VariableType.INT, string _ => VariableType.STRING,
                ISFSObject _ => VariableType.OBJECT, ISFSArray _ => VariableType.ARRAY, _ => VariableType.DOUBLE
            };
        }

        public bool IsNull() => Value == null;
        public bool GetBoolValue() => SFSDataWrapper.As<bool>(Value);
        public int GetIntValue() => SFSDataWrapper.As<int>(Value);
        public double GetDoubleValue() => SFSDataWrapper.As<double>(Value);
        public string GetStringValue() => Value as string;
    }

    public class RoomVariable : UserVariable
    {
        public RoomVariable(string name, SFSDataWrapper w) : base(name, w) { }
    }
}

namespace Sfs2X.Entities.Invitation
{
    public class Invitation
    {
        public User Inviter { get; internal set; }
        public ISFSObject Params { get; internal set; }
    }
}

namespace Sfs2X.Entities
{
    public class User
    {
        internal readonly Dictionary<string, UserVariable> vars = new Dictionary<string, UserVariable>();
        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public int PlayerId { get; internal set; }
        public bool IsItMe { get; internal set; }

        public UserVariable GetVariable(string name) => vars.TryGetValue(name, out var v) ? v : null;
        public bool ContainsVariable(string name) => vars.ContainsKey(name);
        public List<UserVariable> GetVariables() => vars.Values.ToList();
    }

    public class Room
    {
        internal readonly Dictionary<string, RoomVariable> vars = new Dictionary<string, RoomVariable>();
        internal readonly List<User> users = new List<User>();
        internal int count;
        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public string GroupId { get; internal set; }
        public int MaxUsers { get; internal set; }
        public bool IsGame { get; internal set; }
        public bool IsPasswordProtected { get; internal set; }
        public bool IsJoined { get; internal set; }
        public int UserCount => IsJoined ? users.Count : count;
        public List<User> UserList => users.ToList();

        public RoomVariable GetVariable(string name) => vars.TryGetValue(name, out var v) ? v : null;
        public bool ContainsVariable(string name) => vars.ContainsKey(name);
    }

    public class SFSRoomManager
    {
        internal readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();

        public List<Room> GetRoomListFromGroup(string groupId) => rooms.Values.Where(r => r.GroupId == groupId).ToList();
        public List<Room> GetJoinedRooms() => rooms.Values.Where(r => r.IsJoined).ToList();
        public Room GetRoomById(int id) => rooms.TryGetValue(id, out var r) ? r : null;
    }
}
