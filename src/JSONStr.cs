using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Builds a flat JSON object of string values, in the order they are added.
/// </summary>
public class JSONStr {

    Dictionary<string, string> values = new Dictionary<string, string>();

    public void Add(string key, string value)
    {
        values[key] = value;
    }

    /// <summary>
    /// The JSON object text, its keys and values escaped.
    /// </summary>
    public override string ToString()
    {
        return JsonSerializer.Serialize(values);
    }
}
