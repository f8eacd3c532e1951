// Stand-in for SimpleJSON (a small JSON reader): JSON.Parse gives a JSONNode tree, handed on to
// System.Text.Json. Text that is not JSON parses to an empty node; a missing key or index gives an
// empty node (Value ""), never null.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static partial class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try { return new JSONNode(JsonNode.Parse(aJSON ?? "")); }
            catch (System.Text.Json.JsonException) { return new JSONNode(null); }
        }
    }

    public partial class JSONNode
    {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }

        public IEnumerable<string> Keys => node is JsonObject o ? o.Select(p => p.Key).ToList() : new List<string>();

        public int Count => node is JsonObject o ? o.Count : node is JsonArray a ? a.Count : 0;

        public JSONNode this[string aKey] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(aKey, out var v) ? v : null);

        public JSONNode this[int aIndex] => new JSONNode(node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);

        /// <summary>A string's text, a number's or a boolean's JSON text; "" for objects, arrays, null and missing nodes.</summary>
        public string Value => node is JsonValue v
            ? (v.TryGetValue(out string s) ? s : v.ToJsonString())
            : "";

        public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i
            : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : 0;

        public override string ToString() => node?.ToJsonString() ?? "";
    }
}
