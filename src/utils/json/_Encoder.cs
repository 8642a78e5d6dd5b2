/*
 * Serializes a Json and its nested values back to JSON text, choosing each value's format from its
 * runtime type name. Numbers and bools are written with the invariant culture and lowercased,
 * strings and chars are quoted and escaped by ps, nested Json and ArrayList values recurse, and
 * null becomes null. The static convert is also used by _Decoder to undo the same escapes.
 */
using System.Collections;
using System.Globalization;

namespace Valvobex.utils.json
{
	class _Encoder
	{
        bool _zhuanyi = true;
		public _Encoder(bool zhuanyi=true)
		{
			this._zhuanyi = zhuanyi;
		}
		public string parse(Json json)
		{
			string s = "{";
			// Keys are written in the order getAllKeys returns them.
			var list = json.getAllKeys();
			int i, total = list.Count;
			for (i = 0; i < total; i++)
			{
				string k = (string)list[i];
				object v = json.get(k);

				if (s.Length > 1)
					s += ",";

				s += parseKeyValue(k, v);
			}

			s += "}";
			return s;
		}

		string parseKeyValue(object k, object v)
		{
			string baseType = (v == null ? "null" : (v.GetType().Name));
			string t = "";
			// Matching is by substring of the type name, so Int32, Int64 and UInt16 all count as
			// numbers; Convert plus ToLower turns True into true and 1E+20 into 1e+20.
			if (baseType.IndexOf("Int") != -1 ||
				baseType.IndexOf("Boolean") != -1 ||
				baseType.IndexOf("Long") != -1 ||
				baseType.IndexOf("Single") != -1 ||
				baseType.IndexOf("Double") != -1)
			{
				t += simpleValue(k, v);

			}
			else if (baseType.IndexOf("String") != -1 || baseType.IndexOf("Char") != -1)
			{
				t += parseStr(k, v);
			}
			else if (baseType.IndexOf("Json") != -1)
			{
				t += "\"" + k?.ToString() + "\":" + parse((Json)v);

			}
			else if (baseType.IndexOf("Array") != -1)
			{
				t += "\"" + k?.ToString() + "\":" + parseArr((ArrayList)v);

			}
			else if (baseType.Equals("null"))
			{
				t += "\"" + k?.ToString() + "\":null";
			}

			return t;
		}

		/// <summary>
		/// Applies the same type rules as parseKeyValue to each element, but writes null for any
		/// type it does not recognize.
		/// </summary>
		string parseArr(ArrayList arr)
		{
			int i, total = arr.Count;
			string s = "[";

			for (i = 0; i < total; i++)
			{
				var v = arr[i];
				if (s.Length > 1)
					s += ",";
				string baseType = (v == null ? "null" : (v.GetType().Name));
				if (baseType.IndexOf("Int") != -1 ||
				baseType.IndexOf("Boolean") != -1 ||
				baseType.IndexOf("Long") != -1 ||
				baseType.IndexOf("Single") != -1 ||
				baseType.IndexOf("Double") != -1)
				{
					s += System.Convert.ToString(v, CultureInfo.InvariantCulture).ToLower();
				}
				else if (baseType.IndexOf("String") != -1 || baseType.IndexOf("Char") != -1)
				{
					s += "\"" + ps(v) + "\"";
				}
				else if (baseType.IndexOf("Json") != -1)
				{
					s += parse((Json)v);
				}
				else if (baseType.IndexOf("Array") != -1)
				{
					s += parseArr((ArrayList)v);

				}
				else
					s += "null";
			}
			s += "]";
			return s;
		}

		string simpleValue(object key, object value)
		{
			return "\"" + key?.ToString() + "\":" + System.Convert.ToString(value, CultureInfo.InvariantCulture).ToLower();
		}

		/// <summary>
		/// Backslashes are doubled first so those added next are not doubled again; e.g. a\"b
		/// becomes a\\"b and then a\\\"b, because the quote now follows an even run.
		/// </summary>
		string ps(object value)
		{
			string s = value.ToString();
            if (_zhuanyi)
            {
				s = convert(s, "\\", "\\\\");
				s = convert(s, "\"", "\\\"");
				s = convert(s, "\r", "\\r");
				s = convert(s, "\n", "\\n");
				s = convert(s, "\t", "\\t");
			}
			return s;
		}

		/// <summary>
		/// Replaces each sc with t, except where the text before it ends in an odd number of
		/// backslashes, which escape it; there sc is kept as it is.
		/// </summary>
		public static string convert(string v, string sc,string t)
		{
			var arr = StringUtils.splits(v, sc);
			v = "";
			for (int i = 0; i < arr.Length; i++)
			{
				if (i > 0)
				{
					// The length difference is the number of trailing backslashes on the previous
					// piece; e.g. a piece ending in x\\ gives 2, which is even, so t is written.
					if ((arr[i - 1].Length - arr[i - 1].TrimEnd('\\').Length) % 2 == 0)
						v += t;
					else
						v += sc;
				}
				v += arr[i];
			}
			return v;
		}

		string parseStr(object key, object value)
		{
			return "\"" + key?.ToString() + "\":\"" + ps(value) + "\"";
		}
	}
}
