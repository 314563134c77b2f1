// Stand-in for SimpleJSON (the real script is not on this machine): JSON.Parse and a JSONNode reader over
// System.Text.Json, with the members the game calls. A missing key or index reads as an empty node ("", 0).
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>The parsed document; null for empty text.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using (var doc = JsonDocument.Parse(aJSON)) return new JSONNode(doc.RootElement.Clone());
        }
    }

    public class JSONNode
    {
        readonly JsonElement? element;

        internal JSONNode(JsonElement? element) { this.element = element; }

        public JSONNode this[string aKey]
        {
            get
            {
                return new JSONNode(element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out var e) ? e : (JsonElement?)null);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                return new JSONNode(element?.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.Value.GetArrayLength()
                    ? element.Value[aIndex] : (JsonElement?)null);
            }
        }

        string Value
        {
            get
            {
                if (element == null) return "";
                var e = element.Value;
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
            }
        }

        public int AsInt { get { return (int)AsFloat; } }

        public float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f; }
        }

        public static implicit operator string(JSONNode d) { return d?.Value; }
    }
}
