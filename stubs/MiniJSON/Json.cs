// Stand-in for MiniJSON: Json.Deserialize/Serialize, handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace MiniJSON;

public static class Json
{
    // Objects as Dictionary<string, object>, arrays List<object>, integers long, other numbers double; invalid JSON null.
    public static object Deserialize(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Read(JsonElement e) => e.ValueKind switch
    {
        JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value)),
        JsonValueKind.Array => e.EnumerateArray().Select(Read).ToList(),
        JsonValueKind.String => e.GetString(),
        JsonValueKind.Number => e.TryGetInt64(out long l) ? l : (object)e.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        _ => null
    };

    public static string Serialize(object obj)
    {
        var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream))
            Write(writer, obj);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    static void Write(Utf8JsonWriter w, object obj)
    {
        switch (obj)
        {
            case null: w.WriteNullValue(); break;
            case string s: w.WriteStringValue(s); break;
            case bool b: w.WriteBooleanValue(b); break;
            case Enum e: w.WriteStringValue(e.ToString()); break;
            // Dates are written in round-trip "o" format, where MiniJSON writes them as ToString()
            // text.
            case DateTime d: w.WriteStringValue(d.ToString("o")); break;
            case IDictionary dict:
                w.WriteStartObject();
                foreach (DictionaryEntry kv in dict)
                {
                    w.WritePropertyName(kv.Key.ToString());
                    Write(w, kv.Value);
                }
                w.WriteEndObject();
                break;
            case IEnumerable list:
                w.WriteStartArray();
                foreach (object item in list) Write(w, item);
                w.WriteEndArray();
                break;
            // Other objects go to System.Text.Json, which also writes a class's public properties
            // as an object; MiniJSON writes non-numbers as ToString() strings.
            default: JsonSerializer.Serialize(w, obj, obj.GetType()); break; // numbers
        }
    }
}
