/*
 * Turns byte buffers into space-separated text through StringUtils.get16Two, one token per byte.
 * It also splits integers into byte arrays lowest byte first by shifting and masking. getShort
 * reads two bytes back with BitConverter, which uses the machine's byte order.
 */
using System;
using System.Text;

namespace Valvobex.utils
{
	/// <summary>
	/// 字节数组操作类
	/// </summary>
	class ByteUtils
	{				
        /// <summary>
        /// 打印查看字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
		public static String trace(byte[] bytes)
        {
            StringBuilder print = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0)
                    print.Append(" ");
                print.Append(StringUtils.get16Two(bytes[i]));
            }
            return print.ToString();
        }
        
        /// <summary>
        /// 打印查看字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static String trace(ByteArray bytes)
        {
            StringBuilder print = new StringBuilder();
            // Resets the caller's read position to 0 and leaves it at the end, so the buffer's
            // position moves as a side effect.
            bytes.position = 0;
            for (int i = 0; i < bytes.length; i++)
            {
                if (i > 0)
                    print.Append(" ");
                print.Append(StringUtils.get16Two((byte)bytes.readByte()));
            }
            return print.ToString();
        }
		
		public static byte[] getBytes(short data)
        {
            byte[] bytes =  new byte[2];         
            bytes[0] = (byte) (data & 0x00ff);
            // Low byte comes first: 0x1234 gives {0x34, 0x12}.
            bytes[1] = (byte) ((data & 0xff00) >> 8);                    
            return bytes;
        }

        public static byte[] getBytes(char data)
        {
            byte[] bytes = new byte[2];   
            // The cast keeps only the low 8 bits, and the shift supplies the high 8.
            bytes[0] = (byte) data;
            bytes[1] = (byte) (data >> 8);
            return bytes;
        }

        public static byte[] getBytes(int data)
        {
            byte[] bytes = new byte[4];        
            bytes[0] = (byte) (data & 0x00ff);
            bytes[1] = (byte) ((data & 0xff00) >> 8);
            bytes[2] = (byte) ((data & 0xff0000) >> 16);
            // The shifts keep only bits 24 to 31, so negative values still give bytes in 0..255.
            // For example, -1 gives {0xFF, 0xFF, 0xFF, 0xFF}.
            bytes[3] = (byte) ((data & 0xff000000) >> 24);
            return bytes;
        }

        public static byte[] getBytes(long data)
        {
            byte[] bytes = new byte[8];        
            bytes[0] = (byte) (data & 0xff);
            bytes[1] = (byte) (data >> 8 & 0xff);
            bytes[2] = (byte) (data >> 16 & 0xff);
            bytes[3] = (byte) (data >> 24 & 0xff);
            bytes[4] = (byte) (data >> 32 & 0xff);
            bytes[5] = (byte) (data >> 40 & 0xff);
            bytes[6] = (byte) (data >> 48 & 0xff);
            bytes[7] = (byte) (data >> 56 & 0xff);
            return bytes;
        }

        public static short getShort(byte[] bytes)
        {
            // Reads only the first two bytes. On a little-endian machine {0x34, 0x12} gives
            // 0x1234, which reverses getBytes(short).
            return BitConverter.ToInt16(bytes, 0);
        }
	}
}
