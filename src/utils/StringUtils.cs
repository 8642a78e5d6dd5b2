using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Valvobex.utils
{
    public class StringUtils
    {
        /// <summary>
        /// The bitmap only gives Graphics.FromImage a surface to measure on, and every getStrSize
        /// call shares it.
        /// </summary>
        private static Image image = new Bitmap(1, 1);
        /// <summary>
        /// 获取一个byte里面的8位0，1标识
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string toBinaryStr(byte b)
        {
            string str = "";
            // Each bit is prepended, so bit 0 ends up rightmost; 5 gives "00000101".
            for (int i = 0; i < 8; i++)
                str = ((1 << i & b) > 0 ? "1" : "0") + str;
            return str;
        }
        /// <summary>
        /// *  负数无法转换
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string toBinaryStr(ushort b)
        {
            String str = "";
            for (int i = 0; i < 16; i++)
            {

                //1乘以2的i次方和后几位相与，为0则那一位为0，否则为1  
                str = ((1 << i & b) > 0 ? "1" : "0") + str;
            }
            return str;
        }
        public static string toBinaryStr(int b)
        {
            String str = "";
            for (int i = 0; i < 32; i++)
            {

                //1乘以2的i次方和后几位相与，为0则那一位为0，否则为1  
                str = ((1 << i & b) != 0 ? "1" : "0") + str;
            }
            return str;
        }

        public static string toHexStr(string s)
        {
            if (s == null) return "";
            StringBuilder sb = new StringBuilder();
            // The text is encoded as UTF-8 first, so a non-ASCII character produces several bytes:
            // "é" gives "C3 A9".
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(get16Two(bytes[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 将字节数组变成UTF8格式的字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string toStr(byte[] bytes, int len)
        {
            return Encoding.UTF8.GetString(bytes, 0, len);
        }

        public static string toHexStr(byte[] bytes, int len)
        {
            if (bytes == null) return "";
            StringBuilder sb = new StringBuilder();
            // A len of 0 or below means the whole array.
            if (len < 1) len = bytes.Length;
            for (int i = 0; i < len; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(get16Two(bytes[i]));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Works like toHexStr(byte[], int) but adds no separators and has no whole-array fallback,
        /// so len must be given; {0x1F, 0xA0} with len 2 gives "1FA0".
        /// </summary>
        public static string toHexStr2(byte[] bytes, int len)
        {
            if (bytes == null) return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                sb.Append(get16Two(bytes[i]));
            }
            return sb.ToString();
        }

        public static byte[] toBytes(string s)
        {
            if (s == null) return null;
            s = s.Trim();
            if (s.Length == 0) return null;
            string[] arr = splits(s, " ");
            // Input is either space-separated pairs such as "0A 1B" or one packed run such as
            // "0A1B". A single token longer than two characters is cut into pairs, so "0A1B"
            // becomes {"0A","1B"}. With an odd length, the integer division drops the last
            // character.
            if (arr.Length == 1 && s.Length > 2)
            {//如果分割一个字节组成的，但是自己有两个字符，那么要自己分隔
                arr = new String[s.Length / 2];
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = s.Substring(i * 2, 2);
                }
            }
            byte[] out_ = new byte[arr.Length];
            try
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    // If any token fails to parse as a hex byte, such as "G1" or "1FF", the method
                    // returns null instead of a partial array.
                    out_[i] = Convert.ToByte(arr[i], 16);
                }
            }
            catch
            {
                return null;
            }
            return out_;
        }

        public static SizeF getStrSize(string str, string font, int fontSize)
        {
            // Measures with the given font in points.
            Graphics g = Graphics.FromImage(image);
            SizeF sizeF;
            using (Font f = new Font(font, fontSize))
                sizeF = g.MeasureString(str, f);
            g.Dispose();
            return sizeF;
        }

        /// <summary>
        /// 是不是数字
        /// </summary>
        public static bool isNum(string s)
        {
            if (s == null || s == "") return false;
            double d = 0;
            // TryParse uses the current culture's number format, so the result for text such as
            // "1,5" depends on machine settings.
            if (!double.TryParse(s, out d))
                return false;
            return true;
        }

        /// <summary>
        /// 是不是空，null或长度为0
        /// </summary>
        public static bool isEmpty(string s)
        {
            return (s == null || s == "");
        }

        /// <summary>
        /// 将xml中的空格、换行全部去掉
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static string clearEmpty(string xml)
        {
            string str = "";
            // isInLabel starts true, meaning outside any tag. Whitespace is dropped only outside
            // tags, and everything from '<' through '>' is kept. So "<a x='1'>\n <t>a b</t>"
            // becomes "<a x='1'><t>ab</t>": whitespace inside text content is removed too.
            bool isInLabel = true;
            int len = xml.Length;
            for (int i = 0; i < len; i++)
            {
                char c = xml[i];
                if (c == '<')
                {//进入某个标签内部
                    isInLabel = false;
                }
                if (isInLabel == true)
                {//如果不在标签内部，才需要判断
                    if (c == ' ' || c == '\n' || c == '\r' || c == '\t')
                    {
                        continue;
                    }
                }
                str += c;
                if (c == '>') isInLabel = true;//走出某个标签
            }

            return str;
        }
        /// <summary>
        /// 是否是合法的，只包含字母、数字、下划线、中划线的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool isLegal(string value)
        {
            if (value == null) return false;
            if (value == "") return false;
            int len = value.Length;
            char c;
            for (int i = 0; i < len; i++)
            {
                c = value[i];
                // Only ASCII letters, digits, underscore and hyphen pass; the first other
                // character, such as a space or an accented letter, returns false.
                if (c == '_' || c == '-' || (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {

                }
                else return false;
            }
            return true;
        }
        /// <summary>
        /// 将一个数变成字符串然后不足2位则补0
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getTwo(int s)
        {
            return getTwo(s.ToString());
        }
        /// <summary>
        /// 将一个byte变成int,然后再变成字符串，然后不足2位则补0
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getTwo(byte s)
        {
            return getTwo(s & 0xFF);
        }
        public static string get16Two(byte s)
        {
            // Formats as unpadded uppercase hex, and getTwo then adds the leading zero: 10 gives
            // "A", then "0A".
            return getTwo((s & 0xFF).ToString("X"));
        }
        /// <summary>
        /// 当一个字符串不足2位时则补足到2位
        /// </summary>
        public static string getTwo(string s)
        {
            // Only strings of length 0 or 1 are padded, so "" becomes "0" and "123" is returned
            // unchanged.
            if (s.Length > 1) return s;
            else return "0" + s;
        }
        /// <summary>
        /// 获取一个字符串的字节长度
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int getStrLen(string s)
        {
            return Encoding.UTF8.GetByteCount(s);
        }

        /// <summary>
        /// 通过问号分成两段
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string[] splitHtml(string url)
        {
            // Only the first '?' splits: "a?b?c" yields {"a","b?c"}, and a string with no '?'
            // yields a one-element array.
            int index = url.IndexOf('?');
            if (index != -1)
            {
                string[] out_ = new string[2];
                out_[0] = url.Substring(0, index);
                out_[1] = url.Substring(index + 1);
                return out_;
            }
            else return new String[] { url };
        }

        /// <summary>
        /// 将\u开头的替换掉，变成正常的字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string uncode(string str)
        {
            Regex reg = new Regex(@"(?i)\\u([0-9a-f]{4})");
            return reg.Replace(str, delegate(Match m1) { return ((char)Convert.ToInt32(m1.Groups[1].Value, 16)).ToString(); });
        }

        public static string[] splits(string str, string reg)
        {
            List<string> list = new List<string>();
            int pre = 0;
            int index = 0;
            int len = reg.Length;
            // The separator is literal text, not a regex, and empty pieces are kept: "a  b" split
            // on " " gives {"a","","b"}. A trailing separator adds a final empty string.
            while ((index = str.IndexOf(reg, index)) != -1)
            {
                list.Add(str.Substring(pre, index - pre));
                index += len;
                pre = index;
            }
            list.Add(str.Substring(pre));
            return list.ToArray();
        }

        public static string[] split(string target, Regex regex)
        {
            List<string> list = new List<string>();
            MatchCollection mc = regex.Matches(target);
            int preIndex = 0;
            foreach (Match m in mc)
            {
                // Unlike splits, this skips empty pieces, so adjacent matches or matches at either
                // end add nothing; ",a,,b," split on "," gives {"a","b"}.
                if (m.Index != preIndex)
                {
                    list.Add(target.Substring(preIndex, m.Index - preIndex));
                }
                preIndex = m.Index + m.Length;
            }
            if (target.Length > preIndex)
            {
                list.Add(target.Substring(preIndex));
            }
            return list.ToArray();
        }
    }
}
