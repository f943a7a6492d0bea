// Stand-in for the casino's game server: reads the data file's plain-JSON notation into SFS values (see "_notation" in server-data.json).
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace GameServer
{
    public static class Notation
    {
        public static SFSObject Object(JsonNode n)
        {
            var o = new SFSObject();
            if (n is JsonObject j)
                foreach (var kv in j)
                {
                    int c = kv.Key.LastIndexOf(':');
                    o.Put(c < 0 ? kv.Key : kv.Key.Substring(0, c), Value(kv.Value, c < 0 ? null : kv.Key.Substring(c + 1)));
                }
            return o;
        }

        // Copies the entries of `from` over `into`.
        public static SFSObject Merge(SFSObject into, ISFSObject from)
        {
            if (from != null) foreach (var k in from.GetKeys()) into.Put(k, from.GetData(k));
            return into;
        }

        static bool IsDecimal(JsonNode n) => n.ToJsonString().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0;
        static bool FitsInt(JsonNode n) => !IsDecimal(n) && n.GetValue<decimal>() is decimal d && d >= int.MinValue && d <= int.MaxValue;

        static bool All(System.Collections.Generic.List<JsonNode> items, params JsonValueKind[] kinds) =>
            items.Count > 0 && items.All(x => x != null && kinds.Contains(x.GetValueKind()));

        public static SFSDataWrapper Value(JsonNode n, string tag = null)
        {
            if (n == null) return new SFSDataWrapper(SFSDataType.NULL, null);
            if (tag == "array") return new SFSDataWrapper(SFSDataType.SFS_ARRAY, Array(n.AsArray()));
            if (tag == "object") return new SFSDataWrapper(SFSDataType.SFS_OBJECT, Object(n));
            if (tag != null)
            {
                var t = Wire.TypeOf(tag);
                return new SFSDataWrapper(t, tag.EndsWith("[]") ? Wire.Untag(new JsonObject { ["t"] = tag, ["v"] = n.DeepClone() }).Data : Scalar(n, t));
            }
            switch (n)
            {
                case JsonObject _: return new SFSDataWrapper(SFSDataType.SFS_OBJECT, Object(n));
                case JsonArray a:
                    var items = a.ToList();
                    if (All(items, JsonValueKind.String)) return Value(n, "utf[]");
                    if (All(items, JsonValueKind.Number)) return Value(n, items.All(FitsInt) ? "int[]" : items.Any(IsDecimal) ? "double[]" : "long[]");
                    if (All(items, JsonValueKind.True, JsonValueKind.False)) return Value(n, "bool[]");
                    return Value(n, "array");
                default:
                    switch (n.GetValueKind())
                    {
                        case JsonValueKind.String: return Value(n, "utf");
                        case JsonValueKind.Number: return Value(n, IsDecimal(n) ? "double" : FitsInt(n) ? "int" : "long");
                        default: return Value(n, "bool");
                    }
            }
        }

        static object Scalar(JsonNode n, SFSDataType t) => t switch
        {
            SFSDataType.BOOL => n.GetValue<bool>(),
            SFSDataType.INT => (int)n.GetValue<decimal>(),
            SFSDataType.LONG => (long)n.GetValue<decimal>(),
            SFSDataType.FLOAT => n.GetValue<float>(),
            SFSDataType.DOUBLE => n.GetValue<double>(),
            SFSDataType.UTF_STRING => n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString(),
            _ => throw new FormatException("not a plain type: " + t)
        };

        static SFSArray Array(JsonArray a)
        {
            var r = new SFSArray();
            foreach (var x in a) r.Add(Value(x));
            return r;
        }
    }
}
