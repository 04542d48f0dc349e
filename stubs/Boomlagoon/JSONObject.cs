// Stand-in for the Boomlagoon JSON plug-in's JSONObject, handing on to System.Text.Json.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        JsonElement root;

        public JSONObject()
        {
            root = JsonDocument.Parse("{}").RootElement.Clone();
        }

        JSONObject(JsonElement element)
        {
            root = element;
        }

        // Null when the text is not a JSON object.
        public static JSONObject Parse(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    return new JSONObject(doc.RootElement.Clone());
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // The string value of key, or null when missing or not a string.
        public string GetString(string key)
        {
            JsonElement value;
            if (root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            return null;
        }
    }
}
