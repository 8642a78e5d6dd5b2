using System;

namespace Valvobex.utils
{
	/// <summary>
	/// Computes a CRC-16/CCITT-FALSE over the polynomial 0x1021, not reflected, with a starting value
	/// of 0xFFFF and no final inversion.
	/// </summary>
	public class Crc16CCITT
	{
		/// <summary>
		/// Covers index start up to, not including, index len, as CryptUtils' other sums do.
		/// </summary>
		public static int calc(Byte[] bytes, int start, int len)
		{
			int crc = 0xFFFF;

			for (int i = start; i < len; i++)
			{
				crc ^= bytes[i] << 8;
				for (int j = 8; j > 0; j--)
				{
					if ((crc & 0x8000) != 0)
						crc = ((crc << 1) ^ 0x1021) & 0xFFFF;
					else
						crc = (crc << 1) & 0xFFFF;
				}
			}

			return crc;
		}
	}
}
