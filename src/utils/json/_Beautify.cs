/*
 * Pretty-prints a Json tree through mutual recursion: parseObj walks keys in insertion order and
 * parseArr walks list items. Each sends a nested Json to parseObj and a nested ArrayList to
 * parseArr, growing the indent by one step. Both append to the same StringBuilder and return it.
 * Strings are wrapped in quotes, and other values are written in invariant culture and lowercased.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Valvobex.utils.json
{
    class _Beautify
    {
        public static StringBuilder beautify(Json json, bool isHtml = false)
        {
            StringBuilder sb = new StringBuilder();
            if (json.isArray)
            {
                // An array-shaped Json prints as a bare list, not as an object with an ARRAY_KEY
                // member.
                parseArr(json.getArray(Json.ARRAY_KEY), sb, "", isHtml);
            }
            else
            {
                parseObj(json, sb, "", isHtml);
            }
            return sb;
        }

        /// <summary>
        /// 解析数组，编码成json对象。
        /// </summary>
        /// <returns></returns>
        public static StringBuilder parseArr(ArrayList arr, StringBuilder sb, string prev, bool isHtml = false)
        {
            if (arr.Count == 0)
            {
                return sb.Append("[]");
            }
            string crlf = "\n";
            if (isHtml)
            {
                // In HTML mode line breaks become <p> and each indent step is four &nbsp;.
                crlf = "<p>";
            }
            sb.Append("[" + crlf);
            // prev is the indent of the enclosing line and tab is the indent of the items. The
            // closing bracket goes back to prev, so a top-level list has items at four spaces and
            // its bracket at column zero.
            string tab = prev + (isHtml ? "&nbsp;&nbsp;&nbsp;&nbsp;" : "    ");
            object o;
            int len = arr.Count;
            for (int i = 0; i < len; i++)
            {
                o = arr[i];
                if (i > 0) sb.Append("," + crlf);
                sb.Append(tab);
                if (o is Json)
                {
                    parseObj((Json)o, sb, tab, isHtml);
                    continue;
                }
                if (o is ArrayList)
                {
                    parseArr((ArrayList)o, sb, tab, isHtml);
                    continue;
                }
                // Non-strings are lowercased after invariant formatting, so booleans print as true
                // and false, and 1E+20 prints as 1e+20.
                if (o is String)
                {
                    sb.Append("\"").Append(o).Append("\"");
                }
                else sb.Append(o == null ? "null" : Convert.ToString(o, CultureInfo.InvariantCulture).ToLower());
            }
            sb.Append(crlf ?? "").Append(prev).Append("]");
            return sb;
        }
        /// <summary>
        /// 解析对象
        /// </summary>
        /// <returns></returns>
        public static StringBuilder parseObj(Json json, StringBuilder sb, string prev, bool isHtml = false)
        {
            ArrayList arr = json.getAllKeys();
            if (arr.Count == 0)
            {
                // An object with no keys prints {} on the same line as its key, just as an empty
                // list prints [].
                return sb.Append("{}");
            }
            string crlf = "\n";
            if (isHtml)
                crlf = "<p>";
            sb.Append("{" + crlf);
            string tab = prev + (isHtml ? "&nbsp;&nbsp;&nbsp;&nbsp;" : "    ");
            object o;
            bool flag = false;
            foreach (String k in arr)
            {
                // flag puts a comma and a line break before every entry but the first.
                if (flag) sb.Append("," + crlf);
                flag = true;
                sb.Append(tab).Append('"').Append(k).Append("\":");
                o = json.get(k);
                if (o is Json)
                {
                    parseObj((Json)o, sb, tab, isHtml);
                    continue;
                }
                if (o is ArrayList)
                {
                    parseArr((ArrayList)o, sb, tab, isHtml);
                    continue;
                }
                if (o is String)
                {
                    sb.Append("\"").Append(o).Append("\"");
                }
                else sb.Append(o == null ? "null" : Convert.ToString(o, CultureInfo.InvariantCulture).ToLower());

            }
            sb.Append(crlf ?? "").Append(prev).Append("}");
            return sb;
        }
    }
}
