/*
 * Pretty-prints compact JSON text for files people read: one member or element a line, nested
 * levels indented by a tab, a space after each colon. Text inside strings, escapes included, is
 * copied unchanged.
 */
using System.Text;

namespace TorreDor
{
    public static class JsonFormatter
    {
        private const string INDENT = "\t";

        /// <summary>
        /// Makes one pass with a depth counter and an in-string flag; outside strings the input's
        /// whitespace is dropped, and line breaks come only from brackets and commas. Example:
        /// {"a":[1,2]} becomes six lines: {, then \t"a": [, \t\t1, \t\t2, \t], and }.
        /// </summary>
        public static string FormatJson(string json)
        {
            // Null is returned as null; without this check json.Length would throw.
            if (string.IsNullOrEmpty(json))
            {
                return json;
            }
            var sb = new StringBuilder(json.Length * 2);
            int depth = 0;
            bool inString = false;
            for (int i = 0; i < json.Length; i++)
            {
                char c = json[i];
                if (inString)
                {
                    sb.Append(c);
                    // The character after a backslash is copied without being tested, so an
                    // escaped quote does not end the string.
                    if (c == '\\' && i + 1 < json.Length)
                    {
                        sb.Append(json[++i]);
                    }
                    else if (c == '"')
                    {
                        inString = false;
                    }
                    continue;
                }
                switch (c)
                {
                    case '"':
                        inString = true;
                        sb.Append(c);
                        break;
                    case '{':
                    case '[':
                        sb.Append(c);
                        // An empty object or array stays on one line.
                        int next = SkipWhiteSpace(json, i + 1);
                        if (next < json.Length && (json[next] == '}' || json[next] == ']'))
                        {
                            sb.Append(json[next]);
                            // Moving i to the closing bracket makes the loop step past it, leaving
                            // depth unchanged for the pair.
                            i = next;
                            break;
                        }
                        depth++;
                        NewLine(sb, depth);
                        break;
                    case '}':
                    case ']':
                        // Depth drops before the line break, so the closing bracket lines up with
                        // the line that opened its level.
                        depth--;
                        NewLine(sb, depth);
                        sb.Append(c);
                        break;
                    case ',':
                        sb.Append(c);
                        NewLine(sb, depth);
                        break;
                    case ':':
                        sb.Append(": ");
                        break;
                    default:
                        // Numbers and true, false or null are copied character by character; only
                        // whitespace is lost here.
                        if (!char.IsWhiteSpace(c))
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        private static int SkipWhiteSpace(string json, int index)
        {
            // Returns json.Length when nothing but whitespace remains, which the caller's bounds
            // check handles.
            while (index < json.Length && char.IsWhiteSpace(json[index]))
            {
                index++;
            }
            return index;
        }

        private static void NewLine(StringBuilder sb, int depth)
        {
            // Line feed only, then one tab per level; depth 0 gives a bare line break.
            sb.Append('\n');
            for (int i = 0; i < depth; i++)
            {
                sb.Append(INDENT);
            }
        }
    }
}
