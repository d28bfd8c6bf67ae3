// Stand-in for the SimpleJSON library (namespace SimpleJSON): turns JSON text into a node tree. The framework's JSON
// reader does the tokenizing; numbers keep the text they were written with.
using System;
using System.Text.Json;

namespace SimpleJSON
{
    internal static class JSONParser
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 256
        };

        internal static JSONNode Parse(string text, bool strict)
        {
            if (string.IsNullOrWhiteSpace(text))
                return strict ? null : new JSONClass();
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, Options))
                    return Convert(doc.RootElement);
            }
            catch (JsonException e)
            {
                if (strict)
                    throw new FormatException("JSON parse error: " + e.Message, e);
                return new JSONClass();
            }
        }

        static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        obj.Add(p.Name, Convert(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        arr.Add(Convert(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString(), JSONData.Kind.String);
                case JsonValueKind.Number:
                    // Numbers keep their written text under a number kind and are written back
                    // unquoted; the library stores parsed numbers as plain text and writes them
                    // quoted.
                    return new JSONData(e.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True:
                    return new JSONData("true", JSONData.Kind.Bool);
                case JsonValueKind.False:
                    return new JSONData("false", JSONData.Kind.Bool);
                default:
                    return new JSONData(null, JSONData.Kind.Null);
            }
        }
    }
}
