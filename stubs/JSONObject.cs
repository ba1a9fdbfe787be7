// Stand-in for JSONObject, not on NuGet: the members the game calls, parsing handed on to System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    JsonElement element;

    public JSONObject(string json)
    {
        element = JsonDocument.Parse(json).RootElement;
    }

    JSONObject(JsonElement element)
    {
        this.element = element;
    }

    public bool b => element.ValueKind == JsonValueKind.True;
    public string str => element.ValueKind == JsonValueKind.String ? element.GetString() : null;
    public long i => element.ValueKind == JsonValueKind.Number ? (long)element.GetDouble() : 0;

    public JSONObject GetField(string name)
    {
        return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out JsonElement field) ? new JSONObject(field) : null;
    }
}
