/*
 * Computes the MD5 digest of a file; GetMD5 is the only public entry. It keeps the state in one
 * local struct and passes it by pointer through Init, then Update for each chunk read, then Final,
 * in that order. Update calls Transform each time 64 bytes have gathered. Final feeds the padding
 * and the bit length through Update itself, then turns the four digest words into hex.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

// The state of an MD5 computation: the 64-byte input block, the bit count in two words and the four
// words of the digest. Module's helpers (FF, GG, HH, II, ByteToDWord, DWordToByte) work its rounds.
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CMD5Checksum
{
	/// <summary>
	/// Holds the bytes of an unfinished block between Update calls; only the first (byte count mod
	/// 64) of them are meaningful.
	/// </summary>
	public fixed byte m_lpszBuffer[64];

	/// <summary>
	/// Word 0 is the low 32 bits of the message length in bits and word 1 the high bits, so lengths
	/// of 512 MiB and more still count right.
	/// </summary>
	public fixed uint m_nCount[2];

	public fixed uint m_lMD5[4];

	/// <summary>
	/// The MD5 checksum of a file's contents as 32 lowercase hexadecimal digits.
	/// </summary>
	public static string GetMD5(string strFilePath)
	{
		CMD5Checksum checksum;
		// Every helper works through this pointer on the one local state, which stays on the stack
		// for the whole call.
		CMD5Checksum* self = &checksum;
		CMD5Checksum.Init(self);
		using (FileStream file = File.OpenRead(strFilePath))
		{
			byte[] buffer = new byte[4096];
			int length;
			// For an empty file Update is never called, and Final still pads one full block from
			// an empty buffer.
			while ((length = file.Read(buffer, 0, buffer.Length)) > 0)
			{
				// Only length bytes are passed, so a short last read feeds no stale bytes left in
				// the buffer.
				fixed (byte* input = buffer)
				{
					CMD5Checksum.Update(self, input, (uint)length);
				}
			}
		}
		return CMD5Checksum.Final(self);
	}

	private static void Init(CMD5Checksum* self)
	{
		for (int i = 0; i < 64; i++)
		{
			self->m_lpszBuffer[i] = 0;
		}
		self->m_nCount[0] = 0;
		self->m_nCount[1] = 0;
		// These are the standard MD5 starting values of the four digest words.
		self->m_lMD5[0] = 0x67452301;
		self->m_lMD5[1] = 0xefcdab89;
		self->m_lMD5[2] = 0x98badcfe;
		self->m_lMD5[3] = 0x10325476;
	}

	/// <summary>
	/// Runs four rounds of 16 steps over one 64-byte block. From step to step the register being
	/// changed rotates through a, d, c, b.
	/// </summary>
	private static void Transform(CMD5Checksum* self, byte* Block)
	{
		uint a = self->m_lMD5[0];
		uint b = self->m_lMD5[1];
		uint c = self->m_lMD5[2];
		uint d = self->m_lMD5[3];
		uint* X = stackalloc uint[16];
		// X receives the 16 words of the block, and the steps below pick them by index.
		Module.ByteToDWord(self, X, Block, 64);

		Module.FF(self, &a, b, c, d, X[0], 7, 0xD76AA478);
		Module.FF(self, &d, a, b, c, X[1], 12, 0xE8C7B756);
		Module.FF(self, &c, d, a, b, X[2], 17, 0x242070DB);
		Module.FF(self, &b, c, d, a, X[3], 22, 0xC1BDCEEE);
		Module.FF(self, &a, b, c, d, X[4], 7, 0xF57C0FAF);
		Module.FF(self, &d, a, b, c, X[5], 12, 0x4787C62A);
		Module.FF(self, &c, d, a, b, X[6], 17, 0xA8304613);
		Module.FF(self, &b, c, d, a, X[7], 22, 0xFD469501);
		Module.FF(self, &a, b, c, d, X[8], 7, 0x698098D8);
		Module.FF(self, &d, a, b, c, X[9], 12, 0x8B44F7AF);
		Module.FF(self, &c, d, a, b, X[10], 17, 0xFFFF5BB1);
		Module.FF(self, &b, c, d, a, X[11], 22, 0x895CD7BE);
		Module.FF(self, &a, b, c, d, X[12], 7, 0x6B901122);
		Module.FF(self, &d, a, b, c, X[13], 12, 0xFD987193);
		Module.FF(self, &c, d, a, b, X[14], 17, 0xA679438E);
		Module.FF(self, &b, c, d, a, X[15], 22, 0x49B40821);

		Module.GG(self, &a, b, c, d, X[1], 5, 0xF61E2562);
		Module.GG(self, &d, a, b, c, X[6], 9, 0xC040B340);
		Module.GG(self, &c, d, a, b, X[11], 14, 0x265E5A51);
		Module.GG(self, &b, c, d, a, X[0], 20, 0xE9B6C7AA);
		Module.GG(self, &a, b, c, d, X[5], 5, 0xD62F105D);
		Module.GG(self, &d, a, b, c, X[10], 9, 0x02441453);
		Module.GG(self, &c, d, a, b, X[15], 14, 0xD8A1E681);
		Module.GG(self, &b, c, d, a, X[4], 20, 0xE7D3FBC8);
		Module.GG(self, &a, b, c, d, X[9], 5, 0x21E1CDE6);
		Module.GG(self, &d, a, b, c, X[14], 9, 0xC33707D6);
		Module.GG(self, &c, d, a, b, X[3], 14, 0xF4D50D87);
		Module.GG(self, &b, c, d, a, X[8], 20, 0x455A14ED);
		Module.GG(self, &a, b, c, d, X[13], 5, 0xA9E3E905);
		Module.GG(self, &d, a, b, c, X[2], 9, 0xFCEFA3F8);
		Module.GG(self, &c, d, a, b, X[7], 14, 0x676F02D9);
		Module.GG(self, &b, c, d, a, X[12], 20, 0x8D2A4C8A);

		Module.HH(self, &a, b, c, d, X[5], 4, 0xFFFA3942);
		Module.HH(self, &d, a, b, c, X[8], 11, 0x8771F681);
		Module.HH(self, &c, d, a, b, X[11], 16, 0x6D9D6122);
		Module.HH(self, &b, c, d, a, X[14], 23, 0xFDE5380C);
		Module.HH(self, &a, b, c, d, X[1], 4, 0xA4BEEA44);
		Module.HH(self, &d, a, b, c, X[4], 11, 0x4BDECFA9);
		Module.HH(self, &c, d, a, b, X[7], 16, 0xF6BB4B60);
		Module.HH(self, &b, c, d, a, X[10], 23, 0xBEBFBC70);
		Module.HH(self, &a, b, c, d, X[13], 4, 0x289B7EC6);
		Module.HH(self, &d, a, b, c, X[0], 11, 0xEAA127FA);
		Module.HH(self, &c, d, a, b, X[3], 16, 0xD4EF3085);
		Module.HH(self, &b, c, d, a, X[6], 23, 0x04881D05);
		Module.HH(self, &a, b, c, d, X[9], 4, 0xD9D4D039);
		Module.HH(self, &d, a, b, c, X[12], 11, 0xE6DB99E5);
		Module.HH(self, &c, d, a, b, X[15], 16, 0x1FA27CF8);
		Module.HH(self, &b, c, d, a, X[2], 23, 0xC4AC5665);

		Module.II(self, &a, b, c, d, X[0], 6, 0xF4292244);
		Module.II(self, &d, a, b, c, X[7], 10, 0x432AFF97);
		Module.II(self, &c, d, a, b, X[14], 15, 0xAB9423A7);
		Module.II(self, &b, c, d, a, X[5], 21, 0xFC93A039);
		Module.II(self, &a, b, c, d, X[12], 6, 0x655B59C3);
		Module.II(self, &d, a, b, c, X[3], 10, 0x8F0CCC92);
		Module.II(self, &c, d, a, b, X[10], 15, 0xFFEFF47D);
		Module.II(self, &b, c, d, a, X[1], 21, 0x85845DD1);
		Module.II(self, &a, b, c, d, X[8], 6, 0x6FA87E4F);
		Module.II(self, &d, a, b, c, X[15], 10, 0xFE2CE6E0);
		Module.II(self, &c, d, a, b, X[6], 15, 0xA3014314);
		Module.II(self, &b, c, d, a, X[13], 21, 0x4E0811A1);
		Module.II(self, &a, b, c, d, X[4], 6, 0xF7537E82);
		Module.II(self, &d, a, b, c, X[11], 10, 0xBD3AF235);
		Module.II(self, &c, d, a, b, X[2], 15, 0x2AD7D2BB);
		Module.II(self, &b, c, d, a, X[9], 21, 0xEB86D391);

		// Adding instead of assigning chains this block onto all the blocks before it.
		self->m_lMD5[0] += a;
		self->m_lMD5[1] += b;
		self->m_lMD5[2] += c;
		self->m_lMD5[3] += d;
	}

	private static void Update(CMD5Checksum* self, byte* Input, uint nInputLen)
	{
		// The bytes already in the block, then the bit count grows (carrying into the high word).
		uint nIndex = (self->m_nCount[0] >> 3) & 0x3F;
		self->m_nCount[0] += nInputLen << 3;
		// If the low word wrapped around, its new value is below the amount added, so one is
		// carried into the high word.
		if (self->m_nCount[0] < (nInputLen << 3))
		{
			self->m_nCount[1]++;
		}
		// The top three bits of the byte count are lost by the shift above, so they are added to
		// the high word here.
		self->m_nCount[1] += nInputLen >> 29;

		uint i = 0;
		uint nPartLen = 64 - nIndex;
		if (nInputLen >= nPartLen)
		{
			for (uint k = 0; k < nPartLen; k++)
			{
				self->m_lpszBuffer[nIndex + k] = Input[k];
			}
			CMD5Checksum.Transform(self, self->m_lpszBuffer);
			// Example: with 10 bytes buffered and 4096 coming in, 54 bytes complete the buffered
			// block. This loop then transforms 63 blocks straight from Input, i ends at 4086, and
			// the last 10 bytes are buffered below.
			for (i = nPartLen; i + 63 < nInputLen; i += 64)
			{
				CMD5Checksum.Transform(self, Input + i);
			}
			nIndex = 0;
		}
		for (uint k = 0; i + k < nInputLen; k++)
		{
			self->m_lpszBuffer[nIndex + k] = Input[i + k];
		}
	}

	private static string Final(CMD5Checksum* self)
	{
		byte* Bits = stackalloc byte[8];
		// The length is read before padding, because the Update calls below raise the count.
		Module.DWordToByte(self, Bits, self->m_nCount, 8);

		// Padding up to 56 bytes of the block: one 0x80 byte, then zeros; then the bit count.
		uint nIndex = (self->m_nCount[0] >> 3) & 0x3f;
		// The padding brings the buffered bytes to 56 mod 64, leaving 8 bytes for the length. At
		// 10 buffered bytes it is 46; at 60 it is 60, which spills into a second block.
		uint nPadLen = (nIndex < 56) ? (56 - nIndex) : (120 - nIndex);
		byte* Padding = stackalloc byte[64];
		Padding[0] = 0x80;
		for (int k = 1; k < 64; k++)
		{
			Padding[k] = 0;
		}
		CMD5Checksum.Update(self, Padding, nPadLen);
		// The eight length bytes complete the last block, so Update transforms it and nothing
		// stays buffered.
		CMD5Checksum.Update(self, Bits, 8);

		byte* lpszMD5 = stackalloc byte[16];
		Module.DWordToByte(self, lpszMD5, self->m_lMD5, 16);
		StringBuilder strMD5 = new StringBuilder();
		for (int k = 0; k < 16; k++)
		{
			// Each byte becomes two lowercase hex digits, so the 16 bytes give 32 characters.
			strMD5.Append(lpszMD5[k].ToString("x2"));
		}
		return strMD5.ToString();
	}
}
