// Stand-in for SimpleJSON, which NuGet does not serve: JSON.Parse, node["key"], AsInt and AsFloat,
// handed on to System.Text.Json. Like the library, Parse gives null for an empty text, and here for
// any text that isn't JSON; a missing key reads 0; numbers may come as JSON numbers or as numeric
// strings.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;

        public JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement value = default;
                if (element.ValueKind == JsonValueKind.Object)
                {
                    element.TryGetProperty(key, out value);
                }
                return new JSONNode(value);
            }
        }

        public int AsInt { get { return (int)Number; } }

        public float AsFloat { get { return (float)Number; } }

        double Number
        {
            get
            {
                double number;
                if (element.ValueKind == JsonValueKind.Number)
                {
                    return element.GetDouble();
                }
                if (element.ValueKind == JsonValueKind.String && double.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                return 0;
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            try
            {
                return new JSONNode(JsonDocument.Parse(text).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
