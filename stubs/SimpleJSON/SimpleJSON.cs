// Stand-in for the SimpleJSON library: a small JSON reader and writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get => new JSONNode();
            set { }
        }

        public virtual JSONNode this[int index] => new JSONNode();
        public virtual int Count => 0;
        public virtual string Value => "";
        /// <summary>
        /// Goes through float, so whole numbers above 16777216 lose precision (16777217 reads as
        /// 16777216); SimpleJSON goes through double.
        /// </summary>
        public int AsInt => (int)AsFloat;
        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0;
        /// <summary>
        /// A value other than true or false counts as true only when it parses as a nonzero number,
        /// so "0" and "abc" give false here; SimpleJSON gives true for any non-empty value.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool b) ? b : AsFloat != 0;
        public JSONArray AsArray => this as JSONArray ?? new JSONArray();

        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            int i = 0;
            return Read(text, ref i);
        }

        public override string ToString() => "null";

        public static implicit operator JSONNode(string s) => new JSONString(s);

        private static JSONNode Read(string s, ref int i)
        {
            Skip(s, ref i);
            char c = s[i];
            if (c == '{')
            {
                JSONObject obj = new JSONObject();
                i++;
                while (Skip(s, ref i) != '}')
                {
                    string key = ReadString(s, ref i);
                    Skip(s, ref i);
                    i++;
                    obj[key] = Read(s, ref i);
                    if (Skip(s, ref i) == ',')
                    {
                        i++;
                    }
                }
                i++;
                return obj;
            }
            if (c == '[')
            {
                JSONArray arr = new JSONArray();
                i++;
                while (Skip(s, ref i) != ']')
                {
                    arr.Add(Read(s, ref i));
                    if (Skip(s, ref i) == ',')
                    {
                        i++;
                    }
                }
                i++;
                return arr;
            }
            if (c == '"')
            {
                return new JSONString(ReadString(s, ref i));
            }
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0)
            {
                i++;
            }
            string word = s.Substring(start, i - start);
            if (word == "null")
            {
                return new JSONNode();
            }
            return word == "true" || word == "false" ? new JSONBool(word == "true") : new JSONNumber(word);
        }

        private static char Skip(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            return i < s.Length ? s[i] : '}';
        }

        private static string ReadString(string s, ref int i)
        {
            StringBuilder sb = new StringBuilder();
            for (i++; s[i] != '"'; i++)
            {
                if (s[i] != '\\')
                {
                    sb.Append(s[i]);
                    continue;
                }
                char e = s[++i];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            i++;
            return sb.ToString();
        }

        protected static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            // A missing key gives a plain JSONNode with Value "" that is not equal to null; in
            // SimpleJSON it gives a lazy node that compares equal to null, so checks such as
            // json[key] == null turn out differently here.
            get => items.TryGetValue(key, out JSONNode n) ? n : new JSONNode();
            set => items[key] = value;
        }

        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items.Values.ElementAt(index) : new JSONNode();
        public override int Count => items.Count;
        public override string ToString() => "{" + string.Join(",", items.Select(kv => Quote(kv.Key) + ":" + kv.Value)) + "}";
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public void Add(JSONNode node)
        {
            items.Add(node);
        }

        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONNode();
        public override int Count => items.Count;
        public override string ToString() => "[" + string.Join(",", items) + "]";
    }

    public class JSONString : JSONNode
    {
        private readonly string value;

        public JSONString(string value)
        {
            this.value = value;
        }

        public override string Value => value;
        public override string ToString() => Quote(value);
    }

    public class JSONNumber : JSONNode
    {
        private readonly string value;

        public JSONNumber(string value)
        {
            this.value = value;
        }

        public override string Value => value;
        public override string ToString() => value;
    }

    public class JSONBool : JSONNode
    {
        private readonly bool value;

        public JSONBool(bool value)
        {
            this.value = value;
        }

        public override string Value => value ? "true" : "false";
        public override string ToString() => Value;
    }
}
