// Stand-in for the SmartFox 2X client API: the wire codec shared by the client stand-in and the game server stand-in.
// One JSON object per line. SFS values are tagged: {"t":"int","v":3}; an SFSObject is {key: tagged, ...}, an SFSArray [tagged, ...].
// Client -> server: {"op":"login","user","pass","zone","params"} | {"op":"ext","cmd","params","room"?} | {"op":"pubmsg","msg","params","room"?}
//   | {"op":"subscribe"|"unsubscribe","group"}.
// Server -> client: {"ev":SFSEvent value, ...}: connection {success} | connectionLost {reason} (both made by the client itself)
//   | login {zone,user,data} | loginError {msg,code} | extensionResponse {cmd,params,room?} | userVariablesUpdate {user,changed}
//   | roomVariablesUpdate {room,changed} | publicMessage {user,msg,data,room} | roomJoin {room} | roomAdd {room} | roomRemove {room:id}
//   | roomGroupSubscribe {group,rooms} | roomGroupUnsubscribe {group} | userEnterRoom / userExitRoom {user,room:id} | invitation {user,params}.
// A user is {id,name,pid,vars}; a room is {id,name,group,max,game,pwd,count,vars,users?:[user]}; vars are an SFSObject (a null value deletes).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;

namespace Sfs2X
{
    public static class Wire
    {
        /// <summary>
        /// Unlike the SmartFox protocol, there are no byte or short types here, so Tag throws for a
        /// byte or short value.
        /// </summary>
        static readonly string[] Tags = { "null", "bool", "int", "long", "float", "double", "utf", "bool[]", "int[]", "long[]", "float[]", "double[]", "utf[]", "array", "object" };

        public static SFSDataType TypeOf(string tag)
        {
            int i = Array.IndexOf(Tags, tag);
            if (i < 0) throw new FormatException("unknown SFS type tag: " + tag);
            return (SFSDataType)i;
        }

        public static JsonObject Encode(ISFSObject o)
        {
            var j = new JsonObject();
            if (o != null) foreach (var k in o.GetKeys()) j[k] = Tag(o.GetData(k));
            return j;
        }

        public static JsonArray EncodeArray(ISFSArray a)
        {
            var j = new JsonArray();
            for (int i = 0; i < a.Size(); i++) j.Add(Tag(a.GetWrappedElementAt(i)));
            return j;
        }

        public static JsonObject Tag(SFSDataWrapper w)
        {
            JsonNode v = w.Data switch
            {
                null => null,
                ISFSObject o => Encode(o),
                ISFSArray a => EncodeArray(a),
                bool b => b, int i => i, long l => l, float f => f, double d => d, string s => s,
                bool[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                int[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                long[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                float[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                double[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                string[] a => new JsonArray(a.Select(x => (JsonNode)x).ToArray()),
                _ => throw new ArgumentException("not an SFS value: " + w.Data.GetType())
            };
            return new JsonObject { ["t"] = Tags[(int)w.Type], ["v"] = v };
        }

        public static SFSObject Decode(JsonNode n)
        {
            var o = new SFSObject();
            if (n is JsonObject j) foreach (var kv in j) o.Put(kv.Key, Untag(kv.Value));
            return o;
        }

        public static SFSArray DecodeArray(JsonNode n)
        {
            var a = new SFSArray();
            if (n is JsonArray j) foreach (var x in j) a.Add(Untag(x));
            return a;
        }

        static T[] Arr<T>(JsonNode v) => v.AsArray().Select(x => x == null ? default(T) : x.GetValue<T>()).ToArray();

        public static SFSDataWrapper Untag(JsonNode n)
        {
            var t = TypeOf((string)n["t"]);
            JsonNode v = n["v"];
            if (v == null) return new SFSDataWrapper(SFSDataType.NULL, null);
            object d = t switch
            {
                SFSDataType.BOOL => v.GetValue<bool>(),
                SFSDataType.INT => v.GetValue<int>(),
                SFSDataType.LONG => v.GetValue<long>(),
                SFSDataType.FLOAT => v.GetValue<float>(),
                SFSDataType.DOUBLE => v.GetValue<double>(),
                SFSDataType.UTF_STRING => v.GetValue<string>(),
                SFSDataType.BOOL_ARRAY => Arr<bool>(v),
                SFSDataType.INT_ARRAY => Arr<int>(v),
                SFSDataType.LONG_ARRAY => Arr<long>(v),
                SFSDataType.FLOAT_ARRAY => Arr<float>(v),
                SFSDataType.DOUBLE_ARRAY => Arr<double>(v),
                SFSDataType.UTF_STRING_ARRAY => Arr<string>(v),
                SFSDataType.SFS_ARRAY => DecodeArray(v),
                SFSDataType.SFS_OBJECT => Decode(v),
                _ => null
            };
            return new SFSDataWrapper(t, d);
        }

        public static string Line(JsonObject msg) => msg.ToJsonString();
        public static JsonObject Parse(string line) => JsonNode.Parse(line) as JsonObject;
    }
}
