using System;

namespace Fortius.brarelio
{
	/// <summary>
	/// Standard CRC-32 (polynomial 0x04C11DB7, reflected as 0xEDB88320, start value and final
	/// xor 0xFFFFFFFF), so "123456789" gives 0xCBF43926. init() builds the table; each
	/// calc_crc32 call starts afresh, so the result depends only on the bytes given.
	/// </summary>
	public class CRC32
	{
		private const uint CRC32_POLYNOMIAL = 0xEDB88320;

		private static uint[] crc_table = null;

		public static void init()
		{
			uint[] table = new uint[256];
			for (uint i=0; i<256; i++)
			{
				uint crc = i;
				for (int j=0; j<8; j++)
				{
					if ((crc & 1) != 0)
						crc = (crc >> 1) ^ CRC32_POLYNOMIAL;
					else
						crc >>= 1;
				}
				table[i] = crc;
			}
			crc_table = table;
		}

		public static uint calc_crc32(byte[] buffer)
		{
			if (crc_table == null)
				init();

			uint crc = 0xFFFFFFFF;
			for (int i=0; i<buffer.Length; i++)
				crc = (crc >> 8) ^ crc_table[(crc ^ buffer[i]) & 0xFF];

			return crc ^ 0xFFFFFFFF;
		}
	}
}
