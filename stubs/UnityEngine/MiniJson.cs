// Stand-in for the MiniJson helper bundled with the store plugin: JsonDecode hands on to System.Text.Json
// (objects become Dictionary<string, object>, arrays List<object>, numbers long or double).
using System.Collections.Generic;
using System.Text.Json;

public static class MiniJson
{
    /// <summary>Parses json into dictionaries, lists, strings, numbers, bools and nulls; null when it is not valid json.</summary>
    public static object JsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            return Convert(document.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var dictionary = new Dictionary<string, object>();
                foreach (JsonProperty property in element.EnumerateObject())
                    dictionary[property.Name] = Convert(property.Value);
                return dictionary;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (JsonElement item in element.EnumerateArray())
                    list.Add(Convert(item));
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
