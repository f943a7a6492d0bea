// Stand-in for the SmartFox 2X client API: the SmartFox client, over one TCP line-per-message connection (see Wire.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly object sendLock = new object();
        TcpClient tcp;
        StreamWriter writer;
        int open; // 1 while connected; whoever sets it back to 0 queues CONNECTION_LOST
        bool dispatching;

        /// <summary>
        /// Setting this to false changes nothing here, and events still wait for ProcessEvents; in
        /// SmartFox, false dispatches events at once on the network thread.
        /// </summary>
        public bool ThreadSafeMode { get; set; } = true; // events always wait for ProcessEvents
        public ConfigData Config { get; private set; }
        public bool IsConnected => open == 1;
        public User MySelf { get; private set; }
        public Room LastJoinedRoom { get; set; }
        public string CurrentZone { get; private set; }
        public SFSRoomManager RoomManager { get; private set; } = new SFSRoomManager();
        Dictionary<int, User> users = new Dictionary<int, User>();
        public List<Room> JoinedRooms => RoomManager.GetJoinedRooms();

        public void Connect(ConfigData cfg)
        {
            Config = cfg;
            // Connects over plain TCP on a background thread and exchanges one text message per
            // line, in place of SmartFox's binary protocol.
            new Thread(() => Read(cfg.Host, cfg.Port)) { IsBackground = true, Name = "SmartFox reader" }.Start();
        }

        void Read(string host, int port)
        {
            var c = new TcpClient();
            try { c.Connect(host, port); }
            catch (Exception e)
            {
                c.Dispose();
                inbox.Enqueue(new JsonObject { ["ev"] = SFSEvent.CONNECTION, ["success"] = false, ["msg"] = e.Message });
                return;
            }
            var stream = c.GetStream();
            lock (sendLock) { tcp = c; writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" }; }
            open = 1;
            inbox.Enqueue(new JsonObject { ["ev"] = SFSEvent.CONNECTION, ["success"] = true });
            try
            {
                var reader = new StreamReader(stream, Encoding.UTF8);
                for (string line; (line = reader.ReadLine()) != null;)
                    if (line.Length > 0) inbox.Enqueue(Wire.Parse(line));
            }
            catch (Exception) { }
            Close("unknown");
        }

        void Close(string reason)
        {
            if (Interlocked.Exchange(ref open, 0) == 1)
                inbox.Enqueue(new JsonObject { ["ev"] = SFSEvent.CONNECTION_LOST, ["reason"] = reason });
            TcpClient c;
            lock (sendLock) { c = tcp; tcp = null; writer = null; }
            c?.Close();
        }

        public void Disconnect() => Close("manual");

        public void KillConnection()
        {
            lock (sendLock) tcp?.Client.Shutdown(SocketShutdown.Both);
        }

        public void Send(IRequest request)
        {
            string line = Wire.Line(request.Message(this));
            lock (sendLock)
            {
                try { writer?.WriteLine(line); }
                catch (Exception) { }
            }
        }

        public void AddEventListener(string type, EventListenerDelegate listener)
        {
            listeners[type] = listeners.TryGetValue(type, out var d) ? d + listener : listener;
        }

        public void RemoveEventListener(string type, EventListenerDelegate listener)
        {
            if (listeners.TryGetValue(type, out var d)) listeners[type] = d - listener;
        }

        public void RemoveAllEventListeners() => listeners.Clear();

        // Dispatches what arrived, on the calling thread; a call made from inside a listener returns at once.
        public void ProcessEvents()
        {
            if (dispatching) return;
            dispatching = true;
            try
            {
                while (inbox.TryDequeue(out var msg))
                {
                    var evt = Apply(msg);
                    if (listeners.TryGetValue(evt.Type, out var d) && d != null) d(evt);
                }
            }
            finally { dispatching = false; }
        }

        // Brings the client's users and rooms up to date with a message and makes its event.
        SFSEvent Apply(JsonObject m)
        {
            string ev = (string)m["ev"];
            var p = new Dictionary<string, object>();
            Room room = m["room"] is JsonValue id ? RoomManager.GetRoomById((int)id) : null;
            switch (ev)
            {
                case "connection":
                    p["success"] = (bool)m["success"];
                    if (m["msg"] != null) p["errorMessage"] = (string)m["msg"];
                    break;
                case "connectionLost":
                    p["reason"] = (string)m["reason"];
                    MySelf = null; LastJoinedRoom = null; CurrentZone = null;
                    RoomManager = new SFSRoomManager(); users = new Dictionary<int, User>();
                    break;
                case "login":
                    CurrentZone = (string)m["zone"];
                    MySelf = UserOf(m["user"]);
                    MySelf.IsItMe = true;
                    p["user"] = MySelf; p["zone"] = CurrentZone; p["data"] = Wire.Decode(m["data"]);
                    break;
                case "loginError":
                    p["errorMessage"] = (string)m["msg"]; p["errorCode"] = (short)(int)(m["code"] ?? 0);
                    break;
                case "extensionResponse":
                    p["cmd"] = (string)m["cmd"]; p["params"] = Wire.Decode(m["params"]);
                    if (room != null) p["room"] = room;
                    break;
                case "userVariablesUpdate":
                    p["user"] = UserOf(m["user"]); p["changedVars"] = Names(m["changed"]);
                    break;
                case "roomVariablesUpdate":
                    p["room"] = RoomOf(m["room"]); p["changedVars"] = Names(m["changed"]);
                    break;
                case "publicMessage":
                    p["sender"] = UserOf(m["user"]); p["message"] = (string)m["msg"]; p["data"] = Wire.Decode(m["data"]); p["room"] = room;
                    break;
                case "roomJoin":
                    room = RoomOf(m["room"]);
                    room.IsJoined = true;
                    LastJoinedRoom = room;
                    p["room"] = room;
                    break;
                case "roomAdd":
                    p["room"] = RoomOf(m["room"]);
                    break;
                case "roomRemove":
                    if (room != null) RoomManager.rooms.Remove(room.Id);
                    if (LastJoinedRoom == room) LastJoinedRoom = null;
                    p["room"] = room;
                    break;
                case "roomGroupSubscribe":
                    p["groupId"] = (string)m["group"];
                    p["newRooms"] = m["rooms"].AsArray().Select(RoomOf).ToList();
                    break;
                case "roomGroupUnsubscribe":
                    string g = (string)m["group"];
                    foreach (var r in RoomManager.GetRoomListFromGroup(g).Where(r => !r.IsJoined)) RoomManager.rooms.Remove(r.Id);
                    p["groupId"] = g;
                    break;
                case "userEnterRoom":
                case "userExitRoom":
                    var u = UserOf(m["user"]);
                    p["user"] = u; p["room"] = room;
                    if (room == null) break;
                    room.users.Remove(u);
                    if (ev == "userEnterRoom") room.users.Add(u);
                    else if (u == MySelf)
                    {
                        room.IsJoined = false;
                        if (LastJoinedRoom == room) LastJoinedRoom = JoinedRooms.LastOrDefault();
                    }
                    break;
                case "invitation":
                    p["invitation"] = new Entities.Invitation.Invitation { Inviter = UserOf(m["user"]), Params = Wire.Decode(m["params"]) };
                    break;
            }
            return new SFSEvent(ev, p);
        }

        static List<string> Names(JsonNode n) => n?.AsArray().Select(x => (string)x).ToList() ?? new List<string>();

        // Variables sent with a null value are deleted.
        static void Merge<V>(Dictionary<string, V> vars, JsonNode sent, Func<string, SFSDataWrapper, V> make)
        {
            var o = Wire.Decode(sent);
            foreach (var k in o.GetKeys())
                if (o.IsNull(k)) vars.Remove(k);
                else vars[k] = make(k, o.GetData(k));
        }

        User UserOf(JsonNode j)
        {
            int id = (int)j["id"];
            if (!users.TryGetValue(id, out var u)) users[id] = u = new User { Id = id };
            u.Name = (string)j["name"];
            if (j["pid"] != null) u.PlayerId = (int)j["pid"];
            Merge(u.vars, j["vars"], (k, w) => new UserVariable(k, w));
            return u;
        }

        Room RoomOf(JsonNode j)
        {
            int id = (int)j["id"];
            var r = RoomManager.GetRoomById(id);
            if (r == null) RoomManager.rooms[id] = r = new Room { Id = id };
            r.Name = (string)j["name"]; r.GroupId = (string)j["group"]; r.MaxUsers = (int)j["max"];
            r.IsGame = (bool)j["game"]; r.IsPasswordProtected = (bool)j["pwd"]; r.count = (int?)j["count"] ?? r.count;
            Merge(r.vars, j["vars"], (k, w) => new RoomVariable(k, w));
            if (j["users"] is JsonArray us)
            {
                r.users.Clear();
                r.users.AddRange(us.Select(UserOf));
            }
            return r;
        }
    }
}
