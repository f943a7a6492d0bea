// Stand-in for the casino's game server: accounts, connected clients, zones and rooms (in memory only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace GameServer
{
    class Account
    {
        public string Name, PassMd5, TradePassMd5;
        public SFSObject Info; // what GET_USER_INFO answers and the user variables come from
        public SFSObject Vars; // extra user variables
        public SFSObject Mail; // its mailbox, made from the data file on first use

        public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s ?? ""))).ToLowerInvariant();

        // user variable <- account key, with the type the client reads
        static readonly (string v, string k, SFSDataType t)[] VarMap =
        {
            ("DisplayName", "displayName", SFSDataType.UTF_STRING), ("UserAvatar", "userAvatar", SFSDataType.UTF_STRING),
            ("UserCash", "userCash", SFSDataType.DOUBLE), ("UserCash_S", "userCash_S", SFSDataType.DOUBLE),
            ("UserID", "userID", SFSDataType.UTF_STRING), ("UserVipName", "vipName", SFSDataType.UTF_STRING),
            ("Star", "star", SFSDataType.DOUBLE), ("UserRole", "userRole", SFSDataType.INT), ("UserVerified", "userVerified", SFSDataType.BOOL),
            // the names the game zones' tables read (Chắn)
            ("userCash", "userCash", SFSDataType.DOUBLE), ("userAvatar", "userAvatar", SFSDataType.UTF_STRING), ("displayName", "displayName", SFSDataType.UTF_STRING),
            ("Sex", "sex", SFSDataType.INT), ("vipID", "vipID", SFSDataType.INT), ("star", "star", SFSDataType.DOUBLE)
        };

        public SFSObject UserVariables(int port)
        {
            var o = new SFSObject();
            foreach (var (v, k, t) in VarMap)
                o.Put(v, new SFSDataWrapper(t, t switch
                {
                    SFSDataType.DOUBLE => Info.GetDouble(k), SFSDataType.INT => Info.GetInt(k), SFSDataType.BOOL => Info.GetBool(k), _ => (object)(Info.GetUtfString(k) ?? "")
                }));
            o.PutUtfString("UserGameHost", "127.0.0.1");
            o.PutInt("UserGamePort", port);
            return Notation.Merge(o, Vars);
        }
    }

    class Session
    {
        public readonly TcpClient Tcp;
        readonly StreamWriter writer;
        public int Id, PlayerId;
        public Account Account;
        public Zone Zone;
        public Room Room;
        public SFSObject Vars = new SFSObject();
        public readonly HashSet<string> Groups = new HashSet<string>();
        public string Name => Account?.Name;

        public Session(TcpClient tcp)
        {
            Tcp = tcp;
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        public void Send(JsonObject msg)
        {
            lock (writer)
            {
                try { writer.WriteLine(Wire.Line(msg)); }
                catch (Exception) { } // the client is gone; its reader thread cleans up
            }
        }

        public JsonObject Json() => new JsonObject { ["id"] = Id, ["name"] = Name, ["pid"] = PlayerId, ["vars"] = Wire.Encode(Vars) };
    }

    class Zone
    {
        public string Name;
        public readonly List<Room> Rooms = new List<Room>();
    }

    class Room
    {
        public int Id, Max;
        public string Name, Group, Password;
        public bool IsGame, Created; // Created: made by CREATE_TABLE, goes away when empty
        public SFSObject Vars;
        public readonly List<Session> Users = new List<Session>();

        public JsonObject Json(bool withUsers)
        {
            var j = new JsonObject
            {
                ["id"] = Id, ["name"] = Name, ["group"] = Group, ["max"] = Max, ["game"] = IsGame,
                ["pwd"] = !string.IsNullOrEmpty(Password), ["count"] = Users.Count, ["vars"] = Wire.Encode(Vars)
            };
            if (withUsers) j["users"] = new JsonArray(Users.Select(u => (JsonNode)u.Json()).ToArray());
            return j;
        }
    }
}
