/*
 * Parses JSON text into Json objects with a hand-written index scanner. parse handles the top
 * level and objects, parseArray handles arrays, findArray cuts out a balanced nested object or
 * array for a recursive call, and findYinhao finds a string's closing quote by counting the
 * backslashes before each candidate. Scalars go through parseSimpleValue and strings through ds
 * for unescaping. Tokens must be adjacent with no whitespace between them unless parse is asked to
 * strip it first, and malformed input ends in the exception thrown by error.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Valvobex.utils.json
{
	class _Decoder
	{
		bool _zhuanyi = true;
        public _Decoder(bool zhuanyi=true)
		{
			this._zhuanyi = zhuanyi;
		}

		/// <summary>
		/// Removes spaces, CR, LF, tab and backspace outside string literals: a quoted run is
		/// copied up to its closing quote, which the loop then appends as the current quote
		/// character, so { "a b" : 1 } becomes {"a b":1}; an unclosed quote gives null.
		/// </summary>
		private static string removeInvalidChar(string s)
		{
			StringBuilder tempSB = new StringBuilder();
			char tempChar;

			int yinhaoEndPos, yinhaoStartPos;
			int len = s.Length;
			for (int i = 0; i < len; i++)
			{
				tempChar = s[i];
				if (tempChar == '"')
				{
					yinhaoStartPos = i;
					yinhaoEndPos = findYinhao(s, yinhaoStartPos);
					if (yinhaoEndPos != -1)
					{
						yinhaoStartPos = i;
						while (yinhaoStartPos < yinhaoEndPos)
						{
							tempSB.Append(s[yinhaoStartPos]);
							yinhaoStartPos++;
						}
						i = yinhaoEndPos;
					}
					else
					{
						return null;
					}

				}

				if (tempChar == ' ' ||
					tempChar == '\r' ||
					tempChar == '\n' ||
					tempChar == '\t' ||
					tempChar == 8)
				{
					continue;
				}
				else
				{
					tempSB.Append(tempChar);
				}
			}
			return tempSB.ToString();
		}

		/// <summary>
		/// Returns the index of the next unescaped quote after t, or -1; e.g. in "a\"b" the quote
		/// at 3 follows one backslash and is skipped, and the one at 5 is returned.
		/// </summary>
		static int findYinhao(string s, int t)
		{
			while (true)
			{
				t = s.IndexOf('"', t + 1);
				if (t == -1)
					return -1;
				int preCount = 0;
				for (int i = t; i > 1; i--)
				{
					if (s[i - 1] == '\\')
						preCount++;
					else
					{
						break;
					}
				}
				// An even run, such as \\ before the quote, only escapes itself, so the quote ends
				// the string.
				if ((preCount % 2) == 0)
				{
					return t;
				}
			}
		}

		/// <summary>
		/// e is exclusive: substr("abc", 1, 2) is "b".
		/// </summary>
		string substr(string s, int b, int e)
		{
			return s.Substring(b, e - b);
		}

		/// <summary>
		/// Undoes the five escapes _Encoder writes, with \\ handled last, while convert leaves a
		/// sequence alone after an odd backslash run; any other backslash sequence is kept as
		/// written.
		/// </summary>
		string ds(string s)
		{
            if (_zhuanyi)
            {
				s = _Encoder.convert(s, "\\\"", "\"");
				s = _Encoder.convert(s, "\\r", "\r");
				s = _Encoder.convert(s, "\\n", "\n");
				s = _Encoder.convert(s, "\\t", "\t");
				s =  _Encoder.convert(s, "\\\\", "\\");
			}
		   
			return s;
		}

		/// <summary>
		/// Returns null only when stripping finds an unclosed quote, and an empty string fails at
		/// str[0] with an index exception. A leading '[' gives a Json with isArray set and the list
		/// under Json.ARRAY_KEY; that check runs before the trim, so an array must start at index
		/// 0.
		/// </summary>
		public Json parse(string str,bool needRemoveInvalidChar = false)
		{
			char tempch = '\0';
			int jie = 0;

			int yinhaoStart = 0, yinhaoEnd = 0;
			if (needRemoveInvalidChar)
				str = removeInvalidChar(str);
			if (str == null)
				return null;
			Json json = new Json();

			tempch = str[0];

			int maxStrLen;
			string tempStr;
			if (tempch == '[')
			{
				json.isArray = true;
				json.put(Json.ARRAY_KEY, parseArray(str));
				return json;
			}
			else
			{
				str = str.Trim();
				maxStrLen = str.Length;
				tempch = str[0];
				if (tempch != '{')
					goto Error;

				tempch = str[1];
				if (tempch == '}')
					return json;

				// jie is where the next key's opening quote must be.
				jie = 1;
				while (true)
				{
					tempch = str[jie];
					if (tempch == '\"')
					{
						yinhaoStart = jie;
						yinhaoEnd = findYinhao(str, yinhaoStart);
						if (yinhaoEnd != -1)
						{
							String key = substr(str, yinhaoStart + 1, yinhaoEnd);

							// For {"a":"b"} the key's closing quote is at 3, so ':' must be at 4
							// and the value starts at 5; the string branch then finds its end at 7
							// and takes index 6.
							if (str[yinhaoEnd + 1] != ':')
								goto Error;

							tempch = str[yinhaoEnd + 2];
							object tempValue;
							if (tempch == '\"')
							{
								yinhaoStart = yinhaoEnd;
								yinhaoEnd = findYinhao(str, yinhaoStart + 2);
								if (yinhaoEnd != -1)
								{
									tempValue = ds(substr(str, yinhaoStart + 3, yinhaoEnd));

									json.put(key, (string)tempValue);

								}
								else
								{
									goto Error;
								}
							}
							else if (tempch == '{')
							{
								tempStr = findArray(str, (yinhaoEnd + 2), true);
								if (tempStr != null)
								{
									tempValue = parse(tempStr);
									json.put(key, (Json)tempValue);
									// yinhaoEnd moves to the nested value's last character, so the
									// shared check below reads the following ',' or '}'.
									yinhaoEnd = (yinhaoEnd + 2) + tempStr.Length - 1;
								}
								else
								{
									goto Error;
								}
							}
							else if (tempch == '[')
							{
								tempStr = findArray(str, (yinhaoEnd + 2), false);
								if (tempStr != null)
								{
									tempValue = parseArray(tempStr);
									json.put(key, (ArrayList)tempValue);
									yinhaoEnd = (yinhaoEnd + 2) + tempStr.Length - 1;
								}
								else
								{
									goto Error;
								}
							}
							else if (tempch == 'n')
							{
								// Only the first letter is checked; four characters are skipped as
								// the word null.
								json.putNull(key);
								yinhaoEnd = (yinhaoEnd + 2) + 4 - 1;
							}
							else
							{
								yinhaoStart = yinhaoEnd;
								// A scalar runs to the next comma, or to '}' when no comma
								// follows; e.g. in {"a":1,"b":2} the text "1" is cut from 5 up to
								// the comma at 6.
								yinhaoEnd = str.IndexOf(',', yinhaoStart + 2);
								if (yinhaoEnd == -1)
									yinhaoEnd = str.IndexOf('}', yinhaoStart + 2);
								if (yinhaoEnd != -1)
								{
									tempStr = substr(str, yinhaoStart + 2, yinhaoEnd);
									tempValue = parseSimpleValue(tempStr);
									if (tempValue == null)
										goto Error;
									int type = (int)((ArrayList)tempValue)[0];
									tempValue = ((ArrayList)tempValue)[1];
									if (type == 0)
									{ //long
										json.put(key, (long)tempValue);
									}
									else if (type == 1)
									{ //double
										json.put(key, (double)tempValue);
									}
									else if (type == 2)
									{ //bool
										json.put(key, (bool)tempValue);
									}
								}
								else
								{
									goto Error;
								}
								if (str[yinhaoEnd] == '}')
								{ //}结束符
									break;
								}
								else
								{

									// Backing up one leaves the comma at yinhaoEnd + 1, where the
									// shared check expects it.
									yinhaoEnd--;
								}
							}
						}
						else
						{
							goto Error;
						}

						tempch = str[yinhaoEnd + 1];
						if (tempch == ',')
						{
							jie = yinhaoEnd + 2;
							// A comma as the last character is rejected.
							if (jie >= maxStrLen)
								goto Error;
						}
						else if (tempch == '}')
						{
							break;
						}
						else
							goto Error;
					}
					else
					{
						goto Error;
					}
				}

				return json;
			}
		// error always throws, so for bad input the return after this label never runs.
		Error:
			{
				error();
			}
			return json;
		}
		/// <summary>
		/// index must point at the opening bracket and j counts depth from 1. Only brackets of the
		/// requested kind are counted and quoted text is skipped, so in {"a":"}"} the quoted brace
		/// is ignored. Returns the text through the matching bracket, or null if the string ends
		/// first.
		/// </summary>
		string findArray(string str, int index, bool isObject)
		{
			int maxLen = str.Length;
			int j = 1;
			char tempCh;
			int start = index;
			int yinhaoEnd, yinhaoStart;
			char startChar = '[', endChar = ']';
			if (isObject)
			{
				startChar = '{';
				endChar = '}';
			}
			index++;
			while (index < maxLen)
			{
				tempCh = str[index];
				if (tempCh == '\"')
				{
					yinhaoStart = index;
					yinhaoEnd = findYinhao(str, yinhaoStart);
					if (yinhaoEnd != -1)
					{
						index = yinhaoEnd;
						goto IN;
					}
					else
					{
						error();

					}
				}

				if (tempCh == startChar)
				{
					j++;

				}
				else if (tempCh == endChar)
				{
					j--;

				}
				if (j < 1)
				{
					return substr(str, start, index + 1);
				}

			IN:
				index++;
			}
			return null;
		}

		/// <summary>
		/// Walks elements as parse walks pairs, with yinhao as the index of the current element's
		/// last character. An empty slot (',' or ']' where a value should start) or a value
		/// starting with 'n' becomes a null element, and scalars are added without their type code.
		/// </summary>
		ArrayList parseArray(string str)
		{
			ArrayList arr = new ArrayList();
			//[""a""b"",{"key":"value"},[1,2,3]]
			char ch;

			int jie = 0;

			int yinhao = 0;

			string t;

			int maxLen = str.Length;

			ch = str[0];
			if (ch != '[')
				goto Error;

			ch = str[1];
			if (ch == ']')
				return arr;
			jie = 1;
			while (true)
			{
				ch = str[jie];
				object tempValue;
				if (ch == '"')
				{
					yinhao = findYinhao(str, jie);
					if (yinhao != -1)
					{
						tempValue = ds(substr(str, jie + 1, yinhao));

						arr.Add(tempValue);

					}
					else
					{
						error();
					}


				}
				else if (ch == '{')
				{
					t = findArray(str, jie, true);
					if (t != null)
					{
						tempValue = parse(t);
						arr.Add(tempValue);
						yinhao = jie + t.Length - 1;
					}
					else
					{
						error();

					}
				}
				else if (ch == '[')
				{
					t = findArray(str, jie, false);
					if (t != null)
					{
						tempValue = parseArray(t);
						arr.Add(tempValue);
						yinhao = jie + t.Length - 1;
					}
					else
					{
						error();

					}
				}
				else if (ch == ',' || ch == ']' || ch == 'n')
				{
					arr.Add(null);
					if (ch == 'n')
						yinhao = jie + 3;
					else
						yinhao++;
				}
				else
				{
					// As in objects, the scalar ends at the next comma, or at ']' when none
					// follows.
					yinhao = str.IndexOf(',', jie + 1);
					if (yinhao == -1)
					{
						yinhao = str.IndexOf(']', jie + 1);
					}
					if (yinhao != -1)
					{
						t = substr(str, jie, yinhao);
						tempValue = parseSimpleValue(t);
						if (tempValue == null)
							goto Error;
						tempValue = (((ArrayList)tempValue)[1]);
						arr.Add(tempValue);
					}
					else
					{
						error();
					}
					if (str[yinhao] == ']')
					{ //]结束符
						break;
					}
					else
					{

						yinhao--;
					}
				}
				ch = str[yinhao + 1];
				if (ch == ',')
				{
					jie = yinhao + 2;
					if (jie >= maxLen)
						goto Error;

				}
				else if (ch == ']')
				{
					break;
				}
				else
					goto Error;
			}

			return arr;
		Error:
			{
				error();
			}
			return arr;
		}

		/// <summary>
		/// Returns [type, value]: a '.' anywhere means double ("3.0" gives 3.0), true or false in
		/// any case means bool, and anything else goes to long.Parse, whose FormatException or
		/// OverflowException propagates instead of the json error.
		/// </summary>
		ArrayList parseSimpleValue(string str)
		{
			ArrayList arr = new ArrayList();
			if (str.IndexOf('.') != -1)
			{
				arr.Add(1);

				arr.Add((double.Parse(str, CultureInfo.InvariantCulture)));
			}
			else
			{
				if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					arr.Add(2);
					arr.Add(true);
				}
				else if (str.Equals("false", StringComparison.OrdinalIgnoreCase))
				{
					arr.Add(2);
					arr.Add(false);
				}
				else
				{
					arr.Add(0);
					arr.Add(long.Parse(str));
				}
			}

			if (arr.Count > 0)
				return arr;
			return null;
		}

		void error()
		{
			throw new Exception("json字符串有 错误");
		}
	}
}
