// Stand-in for the SimpleJSON plugin: JSON.Parse hands on to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected readonly JsonNode node;
        public JSONNode(JsonNode node) { this.node = node; }

        public virtual JSONNode this[int i] => new JSONNode((node as JsonArray)?[i]);
        public virtual JSONNode this[string key] => new JSONNode((node as JsonObject)?[key]);
        public string Value => node == null ? string.Empty : node is JsonValue v && v.TryGetValue(out string s) ? s : node.ToJsonString();
        /// <summary>
        /// A node that is not an array gives an empty array here; SimpleJSON's AsArray gives null.
        /// </summary>
        public JSONArray AsArray => new JSONArray(node as JsonArray ?? new JsonArray());
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JsonArray()) { }
        public JSONArray(JsonArray array) : base(array) { }
        public int Count => ((JsonArray)node).Count;
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(string.IsNullOrEmpty(json) ? null : JsonNode.Parse(json));
    }
}
