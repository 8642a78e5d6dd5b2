/*
 * Computes a reflected CRC-32 with polynomial 0xEDB88320 over the first ulCount bytes of a buffer.
 * It starts from 0 and applies no final inversion, and CRC32Value recomputes each byte's table
 * entry bit by bit.
 */
using System;

namespace Valvobex.utils
{
	public class CRC32
	{

		private static  ulong CRC32Value(Int32 i)
		{
			Int32 j;

			ulong ulCRC = (ulong)i;

			for (j = 8; j > 0; j--)
			{
				if ((ulCRC & 1) != 0)
					ulCRC = (ulCRC >> 1) ^ 0xEDB88320;
				else
					ulCRC >>= 1;
			}

			return ulCRC;
		}

		public static ulong CalculateBlockCRC32(ulong ulCount, Byte[] ucbuffer)
		{
			{ 
				Int32 l = 0;
				ulong tmp, tmp1;
				ulong ulTemp2 = 0;
				while (ulCount-- != 0)
				{
					tmp = ulTemp2 >> 8 & 0x00FFFFFF;
					// The low byte of the running value XOR the next input byte picks the entry,
					// which is XORed with the value shifted right by 8.
					tmp1 = CRC32Value(((Int32)ulTemp2 ^ ucbuffer[l++]) & 0xff);
					ulTemp2 = (tmp ^ tmp1);

				}
				return ulTemp2;
			}
		}
	}
}
