// Stand-in for the game's customised third-party JSONObject class (a JSON tree). Written from its
// callers in src/; parses with System.Text.Json. Text that does not parse gives a NULL-type object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public string str;
    public double n;
    public long l;
    public int n1;
    public bool b;
    public List<string> keys = new List<string>();
    List<JSONObject> list = new List<JSONObject>();
    bool is_int;

    public int keys_count { get { return keys.Count; } }

    public JSONObject(Type t) { type = t; }
    public JSONObject(bool v) { type = Type.BOOL; b = v; }
    public JSONObject(int v) : this((long)v) { }
    public JSONObject(long v) { type = Type.NUMBER; is_int = true; l = v; n = v; n1 = (int)v; }

    public JSONObject(string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) { From(doc.RootElement); }
        }
        catch (Exception) { type = Type.NULL; }
    }

    public JSONObject(byte[] utf8_json, bool unused)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(new MemoryStream(utf8_json))) { From(doc.RootElement); }
        }
        catch (Exception) { type = Type.NULL; }
    }

    JSONObject(JsonElement e) { From(e); }

    void From(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = e.GetDouble();
                is_int = e.TryGetInt64(out l);
                if (!is_int) l = (long)n;
                n1 = (int)l;
                break;
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement v in e.EnumerateArray()) list.Add(new JSONObject(v));
                break;
            default: type = Type.NULL; break;
        }
    }

    public static JSONObject StringJson(string s)
    {
        JSONObject o = new JSONObject(Type.STRING);
        o.str = s;
        return o;
    }

    public static bool IsObject(JSONObject o) { return o != null && o.type == Type.OBJECT; }
    public static bool IsValid(JSONObject o) { return o != null && o.type != Type.NULL; }

    public JSONObject this[string key]
    {
        get { int i = keys.IndexOf(key); return i < 0 ? null : list[i]; }
    }

    public bool HasField(string key) { return keys.Contains(key); }
    public JSONObject GetField(string key) { return this[key]; }

    public void SetField(string key, JSONObject val)
    {
        if (val == null) val = new JSONObject(Type.NULL);
        int i = keys.IndexOf(key);
        if (i < 0) { keys.Add(key); list.Add(val); }
        else list[i] = val;
    }

    public void AddField(string key, string val) { SetField(key, StringJson(val)); }
    public void AddField(string key, int val) { SetField(key, new JSONObject(val)); }

    public int AsInt() { return n1; }
    public List<JSONObject> AsArray() { return list; }

    public override string ToString()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms)) { Write(w); }
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.STRING: w.WriteStringValue(str); break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            case Type.NUMBER: if (is_int) w.WriteNumberValue(l); else w.WriteNumberValue(n); break;
            case Type.OBJECT:
                w.WriteStartObject();
                for (int i = 0; i < keys.Count; i++) { w.WritePropertyName(keys[i]); list[i].Write(w); }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject v in list) v.Write(w);
                w.WriteEndArray();
                break;
            default: w.WriteNullValue(); break;
        }
    }
}
