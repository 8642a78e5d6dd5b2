using System;

namespace Valvobex.utils
{
	/// <summary>
	/// Computes a CRC-16/MODBUS over the reflected polynomial 0xA001 with a starting value of 0xFFFF
	/// and no final inversion.
	/// </summary>
	public class CRC16
	{
		/// <summary>
		/// Covers index start up to, not including, index len, as CryptUtils' other sums do.
		/// </summary>
		public static int calcCrc16(Byte[] bytes, int start, int len)
		{
			int crc = 0xFFFF;

			for (int i = start; i < len; i++)
			{
				crc ^= bytes[i];
				for (int j = 8; j > 0; j--)
				{
					if ((crc & 1) != 0)
						crc = (crc >> 1) ^ 0xA001;
					else
						crc >>= 1;
				}
			}

			return crc;
		}
	}
}
