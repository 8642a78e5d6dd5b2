/*
 * Builds a four-byte command from a decimal number 1-255 given as a string: [number, 0x06, 0x02,
 * checksum]. Other numbers give null. The checksum makes the sum of all four bytes 0 modulo 256.
 */
using System;

namespace Valvobex.utils
{
    class GlsbUtils
    {
        public static byte[] getCmd(String sn) {
            int n = Convert.ToInt32(sn, 10);

            if (n > 0 && n < 256)
            {
                byte b = (byte)(n & 0xff);
                byte[] cmd = { b, 0x06, 0x02, 0x00 };

                cal(cmd);

                return cmd;
            }
            else return null;
        }

        /**
         * 最后一位的和取反
         * @param bytes
         */

        private static void cal(byte[] bytes) {
            int n = bytes.Length;
            int v = 0;

            for (int i = 0; i < n - 1; i++)
            {
                v += bytes[i];
            }

            // Negating the sum as ~v then +1 is two's complement. For sn "1", 1+6+2 = 9, and -9 &
            // 0xff = 0xF7.
            v = ~v;

            v++;

            bytes[n-1] = (byte)(v & 0xff);
        
        }
    }
}
