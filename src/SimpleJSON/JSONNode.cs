/*
 * Every member of this base class gives an empty result (null, "", 0 or no children), and the
 * subclasses override the members they support, so code can read any path without casting. The As*
 * properties parse the node's Value string and fall back to 0 or false when it does not parse.
 * Parse is a recursive descent over one string that shares the index i: ParseValue chooses a
 * branch by the first non-space character, and objects and arrays recurse into ParseValue for each
 * member, with NextItem consuming the separators. Escape writes the escapes that ParseString
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every JSON node. Values are kept as strings and converted on read (As*); a missing
    /// key reads as a JSONLazyCreator, which compares equal to null.
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// Here any key or index reads as null and writes are dropped; the subclasses that hold
        /// children override these.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        /// <summary>
        /// Value is the string that every As* getter parses; on the base it is empty, so every
        /// conversion gives 0 or false.
        /// </summary>
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }

        /// <summary>
        /// Does nothing on the base; JSONArray appends and ignores the key.
        /// </summary>
        public virtual void Add(string aKey, JSONNode aItem)
        {
        }
        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }
        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }
        public virtual JSONNode Remove(JSONNode aNode)
        {
            return aNode;
        }
        /// <summary>
        /// Yields nothing on the base, so a foreach over a leaf's Childs runs zero times.
        /// </summary>
        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }
        public override string ToString()
        {
            return "JSONNode";
        }
        public virtual string ToString(string aPrefix)
        {
            return "JSONNode";
        }
        public virtual void Serialize(System.IO.BinaryWriter aWriter)
        {
        }

        #region conversions
        // The setters write through the virtual Value, which JSONData's constructors rely on.
        public int AsInt
        {
            // Parses as a double and truncates toward zero, so "3.9" gives 3, "-3.9" gives -3 and
            // "abc" gives 0.
            get { return (int)AsDouble; }
            set { Value = value.ToString(); }
        }
        public float AsFloat
        {
            // TryParse uses the current culture, so the decimal separator in effect decides how
            // "1.5" reads. The setter also writes with the current culture, so a value round-trips
            // while the culture stays the same.
            get { float v; return float.TryParse(Value, out v) ? v : 0f; }
            set { Value = value.ToString(); }
        }
        public double AsDouble
        {
            get { double v; return double.TryParse(Value, out v) ? v : 0.0; }
            set { Value = value.ToString(); }
        }
        public bool AsBool
        {
            // bool.TryParse accepts "true" and "false" in any case. Other text falls back to the
            // number, so "1" and "2.5" give true, and "0" or "abc" give false.
            get { bool v; return bool.TryParse(Value, out v) ? v : AsDouble != 0.0; }
            set { Value = value ? "true" : "false"; }
        }
        public virtual JSONArray AsArray
        {
            // Casts rather than converts: any node that is not a JSONArray gives null, except
            // JSONLazyCreator, which overrides this to give an empty array.
            get { return this as JSONArray; }
        }

        /// <summary>
        /// Lets a string stand where a node is expected, as in node["k"] = "text", by wrapping it
        /// in a JSONData.
        /// </summary>
        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }
        public static implicit operator string(JSONNode d)
        {
            // ReferenceEquals skips the overloaded == below. A null node gives a null string,
            // while a lazy creator counts as non-null here and gives its Value, "".
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        // A lazy creator (missing key) equals null; everything else compares by reference.
        public static bool operator ==(JSONNode a, object b)
        {
            // b is typed object, so b == null is the built-in reference test and does not recurse
            // into this operator.
            if (b == null && a is JSONLazyCreator)
                return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Equals stays reference equality, unlike ==, so a lazy creator is not Equals(null), and
        /// two nodes with the same text are different keys in a hash set.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion conversions

        protected static string Escape(string aText)
        {
            var result = new StringBuilder();
            foreach (char c in aText ?? "")
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        #region parser
        /// <summary>
        /// Objects, arrays and strings become JSONClass, JSONArray and JSONData; a bare number, true,
        /// false or null is kept as its text in a JSONData. Blank input gives null; bad input throws.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            // SkipSpace moves i past leading whitespace, so null input and all-blank input both
            // give null rather than an error.
            if (aJSON == null || SkipSpace(aJSON, ref i) >= aJSON.Length)
                return null;
            JSONNode node = ParseValue(aJSON, ref i);
            // Anything other than whitespace after the first value fails, so "{} x" throws instead
            // of returning the object.
            if (SkipSpace(aJSON, ref i) < aJSON.Length)
                throw Error(aJSON, i);
            return node;
        }

        /// <summary>
        /// Returns the advanced index so that callers can compare it with the length in the same
        /// expression.
        /// </summary>
        static int SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
            return i;
        }

        static Exception Error(string s, int i)
        {
            // The message names the offending character and its offset, or "end" when the input
            // ran out.
            return new Exception("JSON Parse: unexpected " + (i < s.Length ? "'" + s[i] + "'" : "end") + " at " + i);
        }

        static void Expect(string s, ref int i, char c)
        {
            // Skips whitespace, then consumes exactly c, or throws at whatever character is found
            // there.
            if (SkipSpace(s, ref i) >= s.Length || s[i] != c)
                throw Error(s, i);
            i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            if (SkipSpace(s, ref i) >= s.Length)
                throw Error(s, i);
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONClass();
                i++;
                // An empty object is handled before the loop, because the loop always reads at
                // least one key.
                if (SkipSpace(s, ref i) < s.Length && s[i] == '}')
                {
                    i++;
                    return obj;
                }
                do
                {
                    // ParseString does not skip whitespace itself, so this puts i on the key's
                    // opening quote.
                    SkipSpace(s, ref i);
                    string key = ParseString(s, ref i);
                    Expect(s, ref i, ':');
                    // Each member value recurses, so nested objects and arrays are built depth
                    // first.
                    obj[key] = ParseValue(s, ref i);
                }
                while (NextItem(s, ref i, '}'));
                return obj;
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++;
                if (SkipSpace(s, ref i) < s.Length && s[i] == ']')
                {
                    i++;
                    return arr;
                }
                do
                {
                    // The null key is ignored by JSONArray.Add, which appends in order.
                    arr.Add(null, ParseValue(s, ref i));
                }
                while (NextItem(s, ref i, ']'));
                return arr;
            }
            if (c == '"')
                return new JSONData(ParseString(s, ref i));

            // Anything else is read as a run of letters, digits, '-', '+' and '.', so true, null,
            // 12 and -1.5e+3 are each kept as their text.
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.'))
                i++;
            // An empty run means the character cannot start any value, such as ']' or ':', so the
            // input is rejected here.
            if (i == start)
                throw Error(s, i);
            return new JSONData(s.Substring(start, i - start));
        }

        // After an item: true on ',' (another follows), false on the closing bracket.
        static bool NextItem(string s, ref int i, char close)
        {
            // Consumes the ',' or the closing bracket. After a trailing comma, the next ParseValue
            // or ParseString meets the bracket and throws.
            if (SkipSpace(s, ref i) < s.Length && (s[i] == ',' || s[i] == close))
                return s[i++] == ',';
            throw Error(s, i);
        }

        static string ParseString(string s, ref int i)
        {
            // Called with i on the opening quote; on success i ends just past the closing quote.
            if (i >= s.Length || s[i] != '"')
                throw Error(s, i);
            var result = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"')
                {
                    i++;
                    return result.ToString();
                }
                // ++i steps onto the escaped character. A backslash at the very end leaves i at
                // the length, the loop ends, and the unterminated-string error below is thrown.
                if (c == '\\' && ++i < s.Length)
                {
                    c = s[i];
                    // Escaped characters without a case here, such as '"', '\\' and '/', are
                    // appended as themselves.
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u':
                            if (i + 4 >= s.Length)
                                throw Error(s, i);
                            c = (char)Convert.ToInt32(s.Substring(i + 1, 4), 16);
                            i += 4;
                            break;
                    }
                }
                result.Append(c);
            }
            // Reached when the input ends before a closing quote.
            throw Error(s, i);
        }
        #endregion parser
    }
}
