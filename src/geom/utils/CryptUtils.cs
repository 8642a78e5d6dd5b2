/*
 * Checksum helpers that each return a new array: the input's first len bytes followed by a
 * checksum over bytes[start] up to bytes[len - 1]. len is the end index of the summed range, not a
 * count from start, and the input must hold at least len bytes or Array.Copy throws. The variants
 * are one- or two-byte sums, XOR, CRC16, CRC16-CCITT and CRC32, which differ in width and byte
 * order.
 */
using Valvobex.utils;

namespace Valvobex.geom.utils
{
    /// <summary>
    /// 校验工具类
    /// </summary>
    public class CryptUtils
    {
        /// <summary>
        /// 累加和校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] add8(byte[] bytes, int start, int len)
        {
            // For example, with bytes {0x10, 0xF5}, start 0 and len 2, the byte sum 0x105 wraps to
            // 0x05, giving {0x10, 0xF5, 0x05}.
            byte[] crypt = new byte[len + 1];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            byte tmp = 0;
            for (int i = start; i < len; i++)
            {
                tmp += bytes[i];
            }
            crypt[len] = tmp;
            return crypt;
            
        }
        
        /// <summary>
        /// 累加和的补码校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] add08(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 1];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            byte tmp = 0;
            for (int i = start; i < len; i++)
            {
                // 256 - b as a byte is the two's-complement negation (0 stays 0), so the result is
                // minus the plain sum. The same example gives 0xF0 + 0x0B = 0xFB, and 0x05 + 0xFB
                // wraps to zero.
                tmp += (byte)((255 - bytes[i] + 1));
            }
            crypt[len] = tmp;
            return crypt;
        }
        
        /// <summary>
        /// 异或校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] xor8(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 1];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            byte tmp = 0;
            for (int i = start; i < len; i++)
            {
                // XOR of the range; an empty range (start >= len) leaves 0.
                tmp ^= bytes[i];
            }
            crypt[len] = tmp;
            return crypt;
        }
        
        /// <summary>
        /// 16位累加校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] add16(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 2];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            // Summed in an int, then the low 16 bits are written high byte first, so the example
            // sum 0x105 appends 0x01, 0x05.
            int tmp = 0;
            for (int i = start; i < len; i++)
            {
                tmp += bytes[i];
            }
            crypt[len] = (byte)(tmp >> 8);
            crypt[len + 1] = (byte)(tmp);
            return crypt;
        }
        
        /// <summary>
        /// CRC16校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] crc16(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 2];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            int tmp = CRC16.calcCrc16(bytes, start, len);
            // Low byte first, the reverse of crc16CCITT below.
            crypt[len] = (byte)(tmp & 0xff);
            crypt[len + 1] = (byte)((tmp >> 8) & 0xff);
            return crypt;
        }
        
        /// <summary>
        /// 高低CRC16CCITT校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] crc16CCITT(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 2];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            int tmp = Crc16CCITT.calc(bytes, start, len);
            crypt[len] = (byte)((tmp >> 8) & 0xff);
            crypt[len + 1] = (byte)(tmp & 0xff);
            return crypt;
        }
        
        
        /// <summary>
        /// CRC32校验
        /// </summary>
        /// <param name="bytes">目标字节序列</param>
        /// <param name="start">起始点</param>
        /// <param name="len">长度</param>
        /// <returns>校验后的字节序列</returns>
        public static byte[] crc32(byte[] bytes, int start, int len)
        {
            byte[] crypt = new byte[len + 4];
            System.Array.Copy(bytes, 0, crypt, 0, len);
            int i, j;
            // Bitwise reflected CRC-32: the register starts at all ones, each byte is XORed into
            // its low bits, and eight shift steps follow.
            long crc = 0xFFFFFFFF;

            for (i = start; i < len; i++)
            {
                crc ^= bytes[i];
                for (j = 7; j >= 0; j--)    // Do eight times.
                {
                    // mask is 0 or -1 depending on the low bit, so the polynomial is XORed in only
                    // when a 1 bit is shifted out; the long register stays non-negative, so the
                    // shift stays unsigned.
                    long mask = -(crc & 1);
                    crc = (crc >> 1) ^ (0xEDB88320 & mask);
                }
            }

            // Final inversion: the complemented long turns negative, but only its low 32 bits are
            // used, written least significant byte first.
            crc = ~crc;
            crypt[len] = (byte)(crc & 0x000000ff);
	        crypt[len + 1] = (byte)((crc >> 8 ) & 0x000000ff);
	        crypt[len + 2] = (byte)((crc >> 16) & 0x000000ff);
	        crypt[len + 3] = (byte)((crc >> 24) & 0x000000ff);

            return crypt;
        }
        
    }
}
