// Stand-in for the "JSONObject" JSON tree class for Unity (global namespace), the game's save-file format:
// a real JSON tree that parses (through System.Text.Json) and prints compact JSON, keeping keys in insertion order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject {
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    // STRING and BAKED: the text; NUMBER: the number as JSON text (invariant culture).
    private string text;
    private bool boolValue;
    private List<JSONObject> values;
    private List<string> names;

    public Type type { get; private set; }

    public JSONObject(Type t) {
        type = t;
        if (t == Type.OBJECT) {
            values = new List<JSONObject>();
            names = new List<string>();
        }
        else if (t == Type.ARRAY) {
            values = new List<JSONObject>();
        }
        else if (t == Type.NUMBER) {
            text = "0";
        }
    }

    /// <summary>
    /// Parses JSON text. Null, empty or blank text gives a NULL node; malformed text throws FormatException.
    /// </summary>
    public JSONObject(string s) {
        type = Type.NULL;
        if (string.IsNullOrWhiteSpace(s))
            return;

        JsonDocument doc;
        try {
            doc = JsonDocument.Parse(s, new JsonDocumentOptions {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 512
            });
        }
        catch (JsonException e) {
            throw new FormatException("JSONObject: malformed JSON: " + e.Message, e);
        }

        using (doc) {
            CopyFrom(FromElement(doc.RootElement));
        }
    }

    public static JSONObject Create(Type t) {
        return new JSONObject(t);
    }

    /// <summary>A new, empty ARRAY node on every read.</summary>
    public static JSONObject arr {
        get { return new JSONObject(Type.ARRAY); }
    }

    public static JSONObject StringObject(string v) {
        JSONObject o = new JSONObject(Type.STRING);
        o.text = v;
        return o;
    }

    /// <summary>The null test: true for any node, false for a null reference.</summary>
    public static implicit operator bool(JSONObject o) {
        return !ReferenceEquals(o, null);
    }

    /// <summary>The text of a STRING (or BAKED) node; null for every other type.</summary>
    public string str {
        get { return type == Type.STRING || type == Type.BAKED ? text : null; }
    }

    /// <summary>
    /// The number of a NUMBER node. A STRING holding a number (invariant culture, also "NaN"/"Infinity")
    /// reads as that number; everything else reads 0.
    /// </summary>
    public float n {
        get {
            if (type != Type.NUMBER && type != Type.STRING)
                return 0f;
            float v;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
        }
    }

    public float f {
        get { return n; }
    }

    /// <summary>The value of a BOOL node; a STRING "true" (any case) reads true; everything else false.</summary>
    public bool b {
        get {
            if (type == Type.BOOL)
                return boolValue;
            return type == Type.STRING && string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Values of an OBJECT (parallel to keys) or ARRAY; null for other types. Live list.</summary>
    public List<JSONObject> list {
        get { return values; }
    }

    /// <summary>Keys of an OBJECT in insertion order; null for other types. Live list.</summary>
    public List<string> keys {
        get { return names; }
    }

    /// <summary>Number of fields (OBJECT) or elements (ARRAY); 0 otherwise.</summary>
    public int Count {
        get { return values == null ? 0 : values.Count; }
    }

    /// <summary>Element of an ARRAY (or value of an OBJECT by position); null when out of range.</summary>
    public JSONObject this[int i] {
        get {
            if (values == null || i < 0 || i >= values.Count)
                return null;
            return values[i];
        }
    }

    /// <summary>Field of an OBJECT; null when missing or when this is not an OBJECT. The setter adds or replaces.</summary>
    public JSONObject this[string k] {
        get {
            if (names == null)
                return null;
            int i = names.IndexOf(k);
            return i < 0 ? null : values[i];
        }
        set { SetField(k, value); }
    }

    public void SetField(string n, JSONObject o) {
        if (type == Type.NULL) {
            type = Type.OBJECT;
            values = new List<JSONObject>();
            names = new List<string>();
        }
        if (type != Type.OBJECT)
            throw new InvalidOperationException("JSONObject.SetField on a " + type + " node");

        int i = names.IndexOf(n);
        if (i < 0) {
            names.Add(n);
            values.Add(o);
        }
        else {
            values[i] = o;
        }
    }

    public void SetField(string n, string v) { SetField(n, StringObject(v)); }
    public void SetField(string n, bool v) { SetField(n, BoolNode(v)); }
    public void SetField(string n, int v) { SetField(n, NumberNode(v.ToString(CultureInfo.InvariantCulture))); }
    public void SetField(string n, float v) { SetField(n, FloatNode(v)); }

    public void Add(string v) { AddNode(StringObject(v)); }
    public void Add(bool v) { AddNode(BoolNode(v)); }
    public void Add(int v) { AddNode(NumberNode(v.ToString(CultureInfo.InvariantCulture))); }
    public void Add(float v) { AddNode(FloatNode(v)); }

    /// <summary>Compact JSON; parsing it with new JSONObject(string) gives back an equal tree.</summary>
    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        Print(this, sb);
        return sb.ToString();
    }

    // ---- helpers ----

    private void AddNode(JSONObject o) {
        if (type == Type.NULL) {
            type = Type.ARRAY;
            values = new List<JSONObject>();
        }
        if (type != Type.ARRAY)
            throw new InvalidOperationException("JSONObject.Add on a " + type + " node");
        values.Add(o);
    }

    private static JSONObject BoolNode(bool v) {
        JSONObject o = new JSONObject(Type.BOOL);
        o.boolValue = v;
        return o;
    }

    private static JSONObject NumberNode(string jsonNumber) {
        JSONObject o = new JSONObject(Type.NUMBER);
        o.text = jsonNumber;
        return o;
    }

    // JSON has no NaN or infinities: those are kept as the strings "NaN", "Infinity", "-Infinity", which n/f read back.
    private static JSONObject FloatNode(float v) {
        string s = v.ToString("R", CultureInfo.InvariantCulture);
        return float.IsFinite(v) ? NumberNode(s) : StringObject(s);
    }

    private void CopyFrom(JSONObject o) {
        type = o.type;
        text = o.text;
        boolValue = o.boolValue;
        values = o.values;
        names = o.names;
    }

    private static JSONObject FromElement(JsonElement e) {
        switch (e.ValueKind) {
            case JsonValueKind.Object: {
                JSONObject o = new JSONObject(Type.OBJECT);
                foreach (JsonProperty p in e.EnumerateObject()) {
                    o.names.Add(p.Name);
                    o.values.Add(FromElement(p.Value));
                }
                return o;
            }
            case JsonValueKind.Array: {
                JSONObject o = new JSONObject(Type.ARRAY);
                foreach (JsonElement item in e.EnumerateArray())
                    o.values.Add(FromElement(item));
                return o;
            }
            case JsonValueKind.String:
                return StringObject(e.GetString());
            case JsonValueKind.Number:
                return NumberNode(e.GetRawText());
            case JsonValueKind.True:
                return BoolNode(true);
            case JsonValueKind.False:
                return BoolNode(false);
            default:
                return new JSONObject(Type.NULL);
        }
    }

    private static void Print(JSONObject o, StringBuilder sb) {
        if (ReferenceEquals(o, null)) {
            sb.Append("null");
            return;
        }
        switch (o.type) {
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < o.values.Count; ++i) {
                    if (i > 0)
                        sb.Append(',');
                    PrintString(o.names[i], sb);
                    sb.Append(':');
                    Print(o.values[i], sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < o.values.Count; ++i) {
                    if (i > 0)
                        sb.Append(',');
                    Print(o.values[i], sb);
                }
                sb.Append(']');
                break;
            case Type.STRING:
                if (o.text == null)
                    sb.Append("null");
                else
                    PrintString(o.text, sb);
                break;
            case Type.NUMBER:
                sb.Append(o.text);
                break;
            case Type.BOOL:
                sb.Append(o.boolValue ? "true" : "false");
                break;
            case Type.BAKED:
                sb.Append(o.text ?? "null");
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void PrintString(string s, StringBuilder sb) {
        sb.Append('"');
        foreach (char c in s) {
            switch (c) {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
