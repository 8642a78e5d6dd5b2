/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Valvobex.utils
{
	internal class MD5Utils
	{
		static char[] hexDigits = {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e',
            'f'
        };

        public static string MD5Encrypt(String strText)
        {
            MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            byte[] bRet = m.ComputeHash(Encoding.UTF8.GetBytes(strText));
            char[] str = new char[32];

           int k = 0;
           for (int i = 0; i < 16; i++)
           {
               byte b = bRet[i];
               // The high nibble comes first, then the low nibble, so 0xA5 becomes "a5".
               str[k++] = hexDigits[b >> 4 & 0xf];
               str[k++] = hexDigits[b & 0xf];
           }
           return new String(str);
        }
	}
}
