/*
 * Converts between UTF-8 text or byte buffers and Base64. Every method wraps its work in a
 * catch-all block and returns null on any exception, so callers must test for null rather than
 * expect an exception. Null input, malformed Base64 and bad UTF-8 all end in that null result.
 */
using System;
using System.Text;

namespace Valvobex.utils
{
    /// <summary>
    /// 字符Base64编解码类
    /// </summary>
    class Base64Utils
    {
        /// <summary>
        /// 字符Base64解码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string decode(string s)
        {	
        	byte[] bytes;
            string decode;
            try
            {
                // Text that is not valid Base64 (wrong length or characters) throws
                // FormatException here. That exception, or a null s, is caught below and gives
                // null.
                bytes = Convert.FromBase64String(s);
                decode = Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                decode = null;
            }

            return decode;
        }

        /// <summary>
        /// 字符Base64解码为数据流
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] decodeBytes(string s)
        {
            byte[] b;
            try
            {
                // Works like decode(string) but stops at the raw bytes, so binary content is never
                // forced through UTF-8.
                b = Convert.FromBase64String(s);
            }
            catch
            {
                b = null;
            }
            return b;
        }

        /// <summary>
        /// 数据流Base64解码
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string decode(byte[] bytes)
        {         
        	byte[] newBytes;
            string decode;
            try
            {
                // Each input byte is read as one ASCII character of Base64 text, so bytes.Length
                // is also the character count. For example, the bytes of "aGk=" decode to "hi".
                newBytes = Convert.FromBase64CharArray(Encoding.ASCII.GetChars(bytes), 0, bytes.Length);
                decode = Encoding.UTF8.GetString(newBytes);
            }
            catch
            {
                decode = null;
            }
            return decode;
        }

        /// <summary>
        /// 字符Base64加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string encode(string s)
        {
            byte[] encode;
            string str;
            try
            {
                encode = Encoding.UTF8.GetBytes(s);
                // The text goes to UTF-8 first and then to Base64, so "hi" becomes "aGk=". A null
                // s is caught and gives null.
                str = Convert.ToBase64String(encode, 0, encode.Length);
            }
            catch
            {
                str = null;
            }
            return str;
        }

        /// <summary>
        /// 数据Base64加密
        /// </summary>
        /// <param name="bytedata"></param>
        /// <returns></returns>
        public static string encode(byte[] bytedata)
        {
            string encode;
            try
            {                
                // A null array reaches the catch and returns null; an empty array returns an empty
                // string.
                encode = Convert.ToBase64String(bytedata, 0, bytedata.Length);
            }
            catch
            {
                encode = null;
            }
            return encode;
        }
    }
}
