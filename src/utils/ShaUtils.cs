/*
 * Computes HMAC-SHA256 over the UTF-8 bytes of a message in two forms. encrypt uses the UTF-8
 * bytes of the secret as the key and returns the digest as uppercase hex. The byte-returning
 * method uses the Base64-decoded secret as the key and returns the raw 32-byte digest. A null
 * secret becomes an empty string in both.
 */
using System.Text;
using System.Security.Cryptography;

namespace Valvobex.utils
{
    public class ShaUtils
    {
        /// <summary>
        /// 普通的加密，返回加密后的字符串
        /// </summary>
        /// <param name="secret"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string encrypt(string secret, string message)
        {
            // GetBytes does not accept null, so a null secret becomes an empty string and then a
            // zero-length key.
            secret = secret ?? "";
            UTF8Encoding encode = new UTF8Encoding();
            byte[] keyByte = encode.GetBytes(secret);
            byte[] messageBytes = encode.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashmessage.Length; i++)
                {
                    // X2 writes two uppercase hex digits per byte, so the 32-byte digest becomes a
                    // 64-character string; byte 0x0A becomes "0A".
                    sb.Append(hashmessage[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// 按OneNet的加密规则进行加密
        /// </summary>
        /// <param name="secret"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static byte[] encryptOneNet(string secret, string message)
        {
            // The key is the Base64-decoded bytes of the secret.
            secret = secret ?? "";
            byte[] keyByte = Base64Utils.decodeBytes(secret);
            UTF8Encoding encode = new UTF8Encoding();
            byte[] messageBytes = encode.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                return hashmessage;
            }
        }
    }
}
