// Stand-in for the casino's game server: listens on 127.0.0.1, logs users in, joins rooms and answers extension commands from its data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace GameServer
{
    public class Server
    {
        readonly string dataFile;
        readonly object gate = new object(); // guards everything below; each client has its own thread
        readonly List<Session> sessions = new List<Session>();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Zone> zones = new Dictionary<string, Zone>();
        readonly Random random = new Random();
        JsonObject data;
        TcpListener listener;
        int lastUserId, lastRoomId;

        public int Port { get; private set; }
        public TextWriter Log; // traces what clients send, when set

        public Server(int port = 9933, string dataFile = null)
        {
            Port = port;
            this.dataFile = dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "server-data.json");
        }

        public void Start()
        {
            data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            lock (gate)
            {
                accounts.Clear();
                zones.Clear();
                foreach (var j in data["accounts"]?.AsArray() ?? new JsonArray())
                {
                    var info = j.DeepClone().AsObject();
                    info.Remove("password");
                    info.Remove("vars");
                    var a = new Account { Name = (string)j["userName"], PassMd5 = Account.Md5((string)j["password"]), Info = Notation.Object(info), Vars = Notation.Object(j["vars"]) };
                    accounts[a.Name] = a;
                }
            }
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "GameServer accept" }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            lock (gate)
            {
                foreach (var s in sessions) s.Tcp.Close();
                sessions.Clear();
            }
        }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception) { return; } // stopped
                var s = new Session(c);
                lock (gate) sessions.Add(s);
                new Thread(() => Serve(s)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        void Serve(Session s)
        {
            try
            {
                var reader = new StreamReader(s.Tcp.GetStream(), Encoding.UTF8);
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    if (line.Length == 0) continue;
                    Log?.WriteLine("[server] " + (s.Name ?? "-") + " > " + line);
                    lock (gate)
                    {
                        try { Handle(s, Wire.Parse(line)); }
                        catch (Exception e) { Console.Error.WriteLine("[server] request failed: " + e.Message + "\n" + line); }
                    }
                }
            }
            catch (Exception) { } // connection closed
            lock (gate)
            {
                Leave(s);
                sessions.Remove(s);
            }
            s.Tcp.Close();
        }

        void Handle(Session s, JsonObject m)
        {
            var p = Wire.Decode(m["params"]);
            switch ((string)m["op"])
            {
                case "login": Login(s, (string)m["user"], (string)m["pass"], (string)m["zone"] ?? "InitZone", p); break;
                case "ext": if (s.Account != null) Extension(s, (string)m["cmd"], p, (int?)m["room"]); break;
                case "pubmsg": if (s.Account != null) PublicMessage(s, (string)m["msg"], p, (int?)m["room"]); break;
                case "subscribe":
                    string g = (string)m["group"];
                    s.Groups.Add(g);
                    s.Send(new JsonObject { ["ev"] = "roomGroupSubscribe", ["group"] = g, ["rooms"] = new JsonArray(s.Zone?.Rooms.Where(r => r.Group == g).Select(r => (JsonNode)r.Json(false)).ToArray() ?? new JsonNode[0]) });
                    break;
                case "unsubscribe":
                    s.Groups.Remove((string)m["group"]);
                    s.Send(new JsonObject { ["ev"] = "roomGroupUnsubscribe", ["group"] = (string)m["group"] });
                    break;
            }
        }

        void Login(Session s, string name, string password, string zone, SFSObject p)
        {
            string type = p.GetUtfString("type"), pass = p.GetUtfString("pass");
            accounts.TryGetValue(name ?? "", out var a);
            string error = null;
            if (type == "register")
            {
                if (string.IsNullOrEmpty(name)) error = "Tên đăng nhập không hợp lệ";
                else if (a != null) error = "Tên đăng nhập đã tồn tại";
                else a = Register(name, pass ?? password);
            }
            else if (type == null) { if (a == null) error = "Tài khoản không tồn tại"; } // re-login to a game zone
            else if (a == null || !string.Equals(a.PassMd5, pass, StringComparison.OrdinalIgnoreCase)) error = "Tên đăng nhập hoặc mật khẩu không đúng!";
            if (error != null)
            {
                s.Send(new JsonObject { ["ev"] = "loginError", ["msg"] = error, ["code"] = 2 });
                return;
            }
            Leave(s);
            s.Groups.Clear();
            if (s.Id == 0) s.Id = ++lastUserId;
            s.Account = a;
            s.Zone = ZoneNamed(zone);
            s.Vars = a.UserVariables(Port);
            var d = Notation.Object(data["login"]);
            foreach (var k in new[] { "token", "userID", "userAvatar" }) d.PutUtfString(k, a.Info.GetUtfString(k));
            s.Send(new JsonObject { ["ev"] = "login", ["zone"] = zone, ["user"] = s.Json(), ["data"] = Wire.Encode(d) });
        }

        Account Register(string name, string passMd5)
        {
            var info = Notation.Object(data["newAccount"]);
            int id = 1 + accounts.Values.Select(x => int.TryParse(x.Info.GetUtfString("userID"), out int n) ? n : 0).DefaultIfEmpty(1000).Max();
            info.PutUtfString("userName", name);
            info.PutUtfString("userID", id.ToString());
            info.PutUtfString("displayName", name);
            info.PutUtfString("token", "token-" + name);
            var a = new Account { Name = name, PassMd5 = passMd5, Info = info, Vars = new SFSObject() };
            return accounts[name] = a;
        }

        Zone ZoneNamed(string name)
        {
            if (zones.TryGetValue(name, out var z)) return z;
            zones[name] = z = new Zone { Name = name };
            foreach (var r in data["rooms"]?.AsArray() ?? new JsonArray())
                if (r["zone"] == null || (string)r["zone"] == name)
                    AddRoom(z, (string)r["name"], (string)r["groupId"] ?? "default", (int?)r["maxUsers"] ?? 4, (bool?)r["isGame"] ?? true, (string)r["password"], Notation.Object(r["variables"]));
            return z;
        }

        Room AddRoom(Zone z, string name, string group, int max, bool isGame, string password, SFSObject vars)
        {
            var r = new Room { Id = ++lastRoomId, Name = name, Group = group, Max = max, IsGame = isGame, Password = password ?? "", Vars = vars };
            if (isGame)
            {
                vars.PutInt("totalUser", 0); // the lobby's table list reads totalUser and cash
                if (!vars.ContainsKey("cash")) vars.PutDouble("cash", 0);
            }
            z.Rooms.Add(r);
            var added = new JsonObject { ["ev"] = "roomAdd", ["room"] = r.Json(false) };
            foreach (var s in sessions.Where(x => x.Zone == z && x.Groups.Contains(group))) s.Send(added);
            return r;
        }

        void Extension(Session s, string cmd, SFSObject p, int? room)
        {
            // a reply may be another command's name: answered with that command and its reply
            string answer = data["replies"]?[cmd] is JsonValue other ? (string)other : cmd;
            if (cmd == "GET_EMAIL_LIST") answer = MailReplies.TryGetValue(p.GetUtfString("emailAction") ?? "", out var mail) ? mail : cmd; // the badge's count, POST_EMAIL_READ, ...
            SFSObject r = cmd == "USER_JOIN_ROOM" ? JoinRoom(s, p) : cmd == "CREATE_TABLE" ? CreateTable(s, p) : Reply(answer, p);
            if (cmd == "GET_EMAIL_LIST") Mail(s.Account, p, r);
            string refused = cmd == "ROOM_TAIXIU_CONFIG" ? TaiXiuConfig(s, p, r) : AccountAction(s, cmd, p, r);
            if (refused != null) { r.PutBool("status", false); r.PutUtfString("message", refused); }
            if (cmd == "GET_USER_INFO")
            {
                string who = p.GetUtfString("userName");
                Notation.Merge(r, (who != null && accounts.TryGetValue(who, out var a) ? a : s.Account).Info);
            }
            if (cmd == "SEND_INVITE_REQUEST")
            {
                var inv = Notation.Merge(new SFSObject(), p.GetSFSObject("inviteParam"));
                if (!inv.ContainsKey("zone_name")) inv.PutUtfString("zone_name", p.GetUtfString("zone_name") ?? s.Zone.Name);
                var msg = new JsonObject { ["ev"] = "invitation", ["user"] = s.Json(), ["params"] = Wire.Encode(inv) };
                foreach (var t in sessions.Where(x => string.Equals(x.Name, p.GetUtfString("userName"), StringComparison.OrdinalIgnoreCase))) t.Send(msg);
            }
            if (cmd == "PLAYER_READY" && !r.ContainsKey("userName"))
                r.PutUtfString("userName", s.Name); // the ready answer names who is ready (Chắn tells its own by it)
            if (cmd == "USER_SUBSCRIBE_GROUP_ID")
            {
                // the group the lobby reads back as the chosen one
                s.Vars.PutUtfString("UserSubscribeGroupId", p.GetUtfString("userSubscribeGroupId"));
                s.Send(new JsonObject { ["ev"] = "userVariablesUpdate", ["user"] = s.Json(), ["changed"] = new JsonArray("UserSubscribeGroupId") });
            }
            if (cmd == "GET_CONFIG" && p.GetUtfString("configKey") is string key)
            {
                // the asked key only (a game's rules)
                int i = Array.IndexOf(r.GetUtfStringArray("arrConfigKey") ?? new string[0], key);
                r.PutUtfStringArray("arrConfigValue", i < 0 ? new string[0] : new[] { r.GetUtfStringArray("arrConfigValue")[i] });
                r.PutUtfStringArray("arrConfigKey", i < 0 ? new string[0] : new[] { key });
            }
            if (cmd == "CHAT_SEND_MSG")
            {
                // zone chat popup: the sender and the time, to everyone in the zone (the sender by the reply)
                foreach (var k in new[] { "displayName", "userAvatar" }) r.PutUtfString(k, s.Account.Info.GetUtfString(k));
                r.PutUtfString("userName", s.Name);
                r.PutUtfString("thoiGian", DateTime.Now.ToString("HH:mm"));
                foreach (var t in sessions.Where(x => x != s && x.Zone == s.Zone)) t.Send(Response(cmd, r, null));
            }
            if (cmd == "TAIXIU_CHAT" || cmd == "ZONE_INIT_CHAT")
            {
                // Tài Xỉu mini chat and zone chat: to everyone in the zone, with the sender's name
                r.PutUtfString("playerName", s.Account.Info.GetUtfString("displayName"));
                foreach (var t in sessions.Where(x => x != s && x.Zone == s.Zone)) t.Send(Response(cmd, r, null));
            }
            string me = s.Account.Info.GetUtfString("userID");
            if (cmd == "PLAYER_CHANGE_STATE")
            {
                // a user's state: to every other user, for their friend lists
                r.PutUtfString("userId", me);
                foreach (var t in sessions.Where(x => x.Account != null && x.Account.Info.GetUtfString("userID") != me)) t.Send(Response(cmd, r, null));
            }
            if (cmd == "FRIEND_REQUEST_NOTIFY" || cmd == "USER_RELATIONSHIP_UPDATE" || cmd == "FRIEND_REQUEST_INVITE_GAME")
            {
                // friend requests and answers, game invitations: to the user toUserID only
                foreach (var t in sessions.Where(x => x.Account != null && x.Account.Info.GetUtfString("userID") == p.GetUtfString("toUserID"))) t.Send(Response(cmd, r, null));
                return;
            }
            s.Send(Response(answer, r, room));
        }

        static JsonObject Response(string cmd, ISFSObject p, int? room) =>
            new JsonObject { ["ev"] = "extensionResponse", ["cmd"] = cmd, ["params"] = Wire.Encode(p), ["room"] = room };

        // The request's params, status true, then what the data file says for this command.
        SFSObject Reply(string cmd, ISFSObject request)
        {
            var r = Notation.Merge(new SFSObject(), request);
            r.PutBool("status", true);
            return Notation.Merge(r, Notation.Object(data["replies"]?[cmd]));
        }

        // Account commands the server acts on (account screen, profile): avatar, passwords, transfers, a guest's own name;
        // transactions of the asked type. Returns why a request is refused, or null.
        string AccountAction(Session s, string cmd, SFSObject p, SFSObject r)
        {
            Account a = s.Account;
            bool Is(string md5, string pass) => md5 != null && string.Equals(md5, pass, StringComparison.OrdinalIgnoreCase);
            string key = p.GetUtfString("currencyCode") == "silver" ? "userCash_S" : "userCash", name = p.GetUtfString("userName") ?? "";
            switch (cmd)
            {
                case "CHANGE_USER_AVATAR":
                    SetAccount(a, "userAvatar", p.GetData("userAvatar"), "UserAvatar", "userAvatar");
                    break;
                case "UPDATE_USER_INFO": // profile: the new name, phone, email, sex
                    foreach (var k in new[] { "displayName", "mobile", "email" })
                        if (!string.IsNullOrEmpty(p.GetUtfString(k))) SetAccount(a, k, p.GetData(k), k == "displayName" ? new[] { "DisplayName", "displayName" } : new string[0]);
                    if (p.ContainsKey("sex")) SetAccount(a, "sex", p.GetData("sex"), "Sex");
                    break;
                case "CHANGE_PASS":
                    if (!Is(a.PassMd5, p.GetUtfString("oldPass"))) return "Mật khẩu cũ không đúng";
                    a.PassMd5 = p.GetUtfString("newPass");
                    break;
                case "CREATE_TRADE_PASS":
                case "CHANGE_TRADE_PASS":
                    bool create = cmd == "CREATE_TRADE_PASS";
                    if (!Is(create ? a.PassMd5 : a.TradePassMd5, p.GetUtfString("oldPass"))) return create ? "Mật khẩu đăng nhập không đúng" : "Mật khẩu giao dịch không đúng";
                    a.TradePassMd5 = p.GetUtfString("newPass");
                    a.Info.PutBool("hasTradePass", true);
                    break;
                case "TRADE_CASH":
                    var to = accounts.Values.FirstOrDefault(x => x != a && x.Info.GetUtfString("userID") == p.GetUtfString("userID"));
                    double cash = p.GetDouble("tradeCash");
                    if (!Is(a.TradePassMd5, p.GetUtfString("tradePass"))) return "Mật khẩu giao dịch không đúng";
                    if (to == null) return "ID người nhận không tồn tại";
                    if (cash <= 0 || cash > a.Info.GetDouble(key)) return "Số tiền chuyển không hợp lệ";
                    AddCash(a, key, -cash);
                    AddCash(to, key, cash);
                    break;
                case "CREATE_USER":
                    if (name == "" || accounts.ContainsKey(name)) return "Tên đăng nhập đã tồn tại";
                    accounts.Remove(a.Name);
                    accounts[a.Name = name] = a;
                    a.PassMd5 = p.GetUtfString("newPass");
                    a.Info.PutUtfString("userName", name);
                    break;
                case "GET_GIAO_DICH":
                    ISFSArray all = r.GetSFSArray("transList"), list = new SFSArray();
                    for (int i = 0; i < (all?.Count ?? 0); i++)
                        if (all.GetSFSObject(i).GetInt("transType") == p.GetInt("transType")) list.AddSFSObject(all.GetSFSObject(i));
                    r.PutSFSArray("transList", list);
                    break;
            }
            return null;
        }

        // An account's key and the user variables that follow it, on each of its sessions.
        void SetAccount(Account a, string key, SFSDataWrapper v, params string[] vars)
        {
            a.Info.Put(key, v);
            foreach (var t in sessions.Where(x => x.Account == a))
            {
                foreach (var n in vars) t.Vars.Put(n, v);
                t.Send(new JsonObject { ["ev"] = "userVariablesUpdate", ["user"] = t.Json(), ["changed"] = new JsonArray(vars.Select(n => (JsonNode)n).ToArray()) });
            }
        }

        void AddCash(Account a, string key, double amount) =>
            SetAccount(a, key, new SFSDataWrapper(SFSDataType.DOUBLE, a.Info.GetDouble(key) + amount), key == "userCash" ? new[] { "UserCash", "userCash" } : new[] { "UserCash_S" });

        SFSObject taiXiu; // the Tài Xỉu room's config, state and jar: the data file's ROOM_TAIXIU_CONFIG reply, then what the admin panel sets

        // ROOM_TAIXIU_CONFIG (Tài Xỉu admin panel, admins only): keeps the config and the state, hands the jar to a user by id; each answer carries them.
        string TaiXiuConfig(Session s, SFSObject p, SFSObject r)
        {
            taiXiu ??= Notation.Object(data["replies"]?["ROOM_TAIXIU_CONFIG"]);
            if (s.Account.Info.GetInt("userRole") != 2) return "Bạn không có quyền quản trị";
            switch (p.GetUtfString("action"))
            {
                case "UpdateConfig":
                    foreach (var k in new[] { "cash", "betTime", "resultTime" }) taiXiu.Put(k, p.GetData(k));
                    break;
                case "ChangeState":
                    taiXiu.PutInt("state", p.GetInt("state"));
                    break;
                case "JarDelivery":
                    var to = accounts.Values.FirstOrDefault(x => x.Info.GetUtfString("userID") == p.GetUtfString("toUserId"));
                    if (to == null) return "ID người nhận không tồn tại";
                    AddCash(to, "userCash", taiXiu.GetDouble("jarAmt"));
                    taiXiu.PutDouble("jarAmt", 0);
                    break;
            }
            Notation.Merge(r, taiXiu);
            return null;
        }

        static readonly Dictionary<string, string> MailReplies = new Dictionary<string, string>
        {
            ["countunread"] = "GET_COUNT_EMAIL_UNREAD", ["read"] = "POST_EMAIL_READ", ["readAll"] = "POST_EMAIL_READ_ALL", ["delete"] = "POST_EMAIL_DELETE", ["deleteAll"] = "POST_EMAIL_DELETE_ALL"
        };

        // The account's mailbox: its own copy of the data file's GET_EMAIL_LIST (parallel arrays), listed, counted, read and deleted.
        void Mail(Account a, SFSObject p, SFSObject r)
        {
            var box = a.Mail ??= Notation.Object(data["replies"]?["GET_EMAIL_LIST"]);
            string action = p.GetUtfString("emailAction") ?? "list";
            int[] ids = box.GetIntArray("arrEmailID") ?? new int[0], status = box.GetIntArray("arrEmailStatus") ?? new int[ids.Length];
            bool Hit(int i) => action.EndsWith("All") || ids[i] == p.GetInt("id");
            if (action.StartsWith("read")) for (int i = 0; i < ids.Length; i++) if (Hit(i)) status[i] = 1;
            if (action.StartsWith("delete"))
                foreach (var k in box.GetKeys())
                    if (box.GetData(k).Data is Array old && old.Length == ids.Length)
                    {
                        var kept = Enumerable.Range(0, ids.Length).Where(i => !Hit(i)).ToArray();
                        var arr = Array.CreateInstance(old.GetType().GetElementType(), kept.Length);
                        for (int j = 0; j < kept.Length; j++) arr.SetValue(old.GetValue(kept[j]), j);
                        box.Put(k, new SFSDataWrapper(box.GetData(k).Type, arr));
                    }
            if (action == "list") Notation.Merge(r, box);
            if (action == "countunread") r.PutInt("countEmailUnread", status.Count(x => x == 0));
        }

        SFSObject JoinRoom(Session s, SFSObject p)
        {
            var rooms = s.Zone.Rooms;
            Room room;
            if (p.GetBool("isplayrandom"))
            {
                string g = p.GetUtfString("randomGroupName");
                room = rooms.Where(x => x.IsGame && (g == null || x.Group == g) && x.Users.Count < x.Max && x.Password == "").OrderBy(_ => random.Next()).FirstOrDefault();
            }
            else if (p.GetUtfString("taiXiuRoomName") is string n) room = rooms.FirstOrDefault(x => x.Name == n);
            else if (p.GetBool("islobby")) room = rooms.FirstOrDefault(x => !x.IsGame) ?? AddRoom(s.Zone, "Lobby", "lobby", 1000, false, "", new SFSObject());
            else room = rooms.FirstOrDefault(x => x.Id == p.GetInt("roomid"));

            var r = Reply("USER_JOIN_ROOM", p);
            if (!r.ContainsKey("islobby")) r.PutBool("islobby", false);
            bool badPassword = room != null && room.Password != "" && room.Password != p.GetUtfString("password");
            bool poor = room != null && Poor(s, room.Vars.GetDouble("cash"), room.Vars.GetUtfString("currencyCode") ?? p.GetUtfString("currencyCode"));
            string error = room == null ? "Phòng không tồn tại" : room == s.Room ? null : badPassword ? "Sai mật khẩu phòng"
                : room.Users.Count >= room.Max ? "Phòng đã đầy" : poor ? NotEnoughMoney : null;
            if (error != null)
            {
                r.PutBool("status", false);
                r.PutUtfString("message", error);
                if (badPassword) { r.PutBool("passwordrequire", true); r.PutInt("roomID", room.Id); }
                if (error == NotEnoughMoney) r.PutInt("statusCode", 1);
                return r;
            }
            Join(s, room);
            return r;
        }

        const string NotEnoughMoney = "Số tiền của bạn không đủ để chơi bàn này";

        // A table asks for ten times its stake, in its currency (gold or silver).
        static bool Poor(Session s, double cash, string currency) => s.Vars.GetDouble(currency == "silver" ? "UserCash_S" : "UserCash") < cash * 10;

        // CREATE_TABLE: a new table in the group, its creator in it; the client then sends USER_JOIN_ROOM for it.
        SFSObject CreateTable(Session s, SFSObject p)
        {
            var r = Reply("CREATE_TABLE", p);
            string currency = p.GetUtfString("currencyCode") ?? "gold";
            if (Poor(s, p.GetDouble("roomcash"), currency))
            {
                r.PutBool("status", false);
                r.PutUtfString("message", NotEnoughMoney);
                return r;
            }
            var vars = new SFSObject();
            vars.PutUtfString("roomname", p.GetUtfString("roomname") ?? "");
            vars.PutDouble("cash", p.GetDouble("roomcash"));
            vars.PutUtfString("currencyCode", currency);
            var room = AddRoom(s.Zone, p.GetUtfString("roomname") ?? "", p.GetUtfString("groupid") ?? "default", p.GetInt("maxuser") > 0 ? p.GetInt("maxuser") : 4, true, p.GetUtfString("password"), vars);
            room.Created = true;
            Join(s, room);
            r.PutInt("roomID", room.Id);
            r.PutUtfString("password", room.Password);
            return r;
        }

        void Join(Session s, Room room)
        {
            if (s.Room == room) return;
            Leave(s);
            s.PlayerId = room.IsGame ? Enumerable.Range(1, room.Max).First(i => room.Users.All(u => u.PlayerId != i)) : 0;
            room.Users.Add(s);
            s.Room = room;
            Changed(s.Zone, room, s);
            s.Send(new JsonObject { ["ev"] = "roomJoin", ["room"] = room.Json(true) });
            var entered = new JsonObject { ["ev"] = "userEnterRoom", ["user"] = s.Json(), ["room"] = room.Id };
            foreach (var u in room.Users.Where(u => u != s)) u.Send(entered);
        }

        void Leave(Session s)
        {
            var room = s.Room;
            if (room == null) return;
            var exited = new JsonObject { ["ev"] = "userExitRoom", ["user"] = s.Json(), ["room"] = room.Id };
            foreach (var u in room.Users) u.Send(exited);
            room.Users.Remove(s);
            s.Room = null;
            s.PlayerId = 0;
            if (room.Created && room.Users.Count == 0)
            {
                s.Zone.Rooms.Remove(room);
                var removed = new JsonObject { ["ev"] = "roomRemove", ["room"] = room.Id };
                foreach (var u in sessions.Where(x => x.Zone == s.Zone && x.Groups.Contains(room.Group))) u.Send(removed);
            }
            else Changed(s.Zone, room);
        }

        // totalUser follows the players; the room's users and its group's subscribers (but `skip`) get the update.
        void Changed(Zone z, Room room, Session skip = null)
        {
            if (!room.IsGame) return;
            room.Vars.PutInt("totalUser", room.Users.Count);
            var m = new JsonObject { ["ev"] = "roomVariablesUpdate", ["room"] = room.Json(false), ["changed"] = new JsonArray("totalUser") };
            foreach (var u in sessions.Where(x => x != skip && x.Zone == z && (x.Room == room || x.Groups.Contains(room.Group)))) u.Send(m);
        }

        void PublicMessage(Session s, string msg, SFSObject p, int? roomId)
        {
            var room = s.Zone.Rooms.FirstOrDefault(x => x.Id == roomId && x.Users.Contains(s)) ?? s.Room;
            var m = new JsonObject { ["ev"] = "publicMessage", ["user"] = s.Json(), ["msg"] = msg, ["data"] = Wire.Encode(p), ["room"] = room?.Id };
            foreach (var u in room?.Users ?? new List<Session> { s }) u.Send(m);
        }

        // Sends an extension response to a user, else a room, else a zone (by name). json: the params in the data file's notation.
        public string Push(string target, string cmd, string json)
        {
            var p = Notation.Object(JsonNode.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json));
            if (!p.ContainsKey("status")) p.PutBool("status", true);
            lock (gate)
            {
                var users = sessions.Where(s => string.Equals(s.Name, target, StringComparison.OrdinalIgnoreCase)).ToList();
                var rooms = zones.Values.SelectMany(z => z.Rooms).Where(r => r.Name == target).ToList();
                var zoned = sessions.Where(s => s.Zone?.Name == target).ToList();
                // a push to a user with userCash / userCash_S sets the account's cash and its user variables first
                foreach (var s in users)
                    foreach (var (k, v) in new[] { ("userCash", "UserCash"), ("userCash_S", "UserCash_S") })
                        if (p.ContainsKey(k))
                        {
                            s.Account.Info.PutDouble(k, p.GetDouble(k));
                            s.Vars.PutDouble(v, p.GetDouble(k));
                            s.Send(new JsonObject { ["ev"] = "userVariablesUpdate", ["user"] = s.Json(), ["changed"] = new JsonArray(v) });
                        }
                if (users.Count > 0) foreach (var s in users) s.Send(Response(cmd, p, null));
                else if (rooms.Count > 0) foreach (var r in rooms) foreach (var s in r.Users) s.Send(Response(cmd, p, r.Id));
                else if (zoned.Count > 0) foreach (var s in zoned) s.Send(Response(cmd, p, null));
                else return "no user, room or zone named " + target;
                string kind = users.Count > 0 ? "user" : rooms.Count > 0 ? "room" : "zone";
                int n = users.Count > 0 ? users.Count : rooms.Count > 0 ? rooms.Sum(r => r.Users.Count) : zoned.Count;
                return "pushed " + cmd + " to " + kind + " " + target + " (" + n + " client" + (n == 1 ? ")" : "s)");
            }
        }

        // The host's text command: push <user|room|zone> <cmd> <json>
        public string Command(string line)
        {
            var parts = (line ?? "").Trim().Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || parts[0] != "push") return "usage: push <user|room|zone> <cmd> <json>";
            try { return Push(parts[1], parts[2], parts.Length > 3 ? parts[3] : "{}"); }
            catch (Exception e) { return "push failed: " + e.Message; }
        }
    }
}
