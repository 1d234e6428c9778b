/*
 * Encrypts and decrypts strings with one shared static TripleDES provider, turning a fixed key
 * string and a fixed IV string into byte arrays of the lengths the provider expects. Encrypto
 * encodes the text as UTF-8, pushes it through a write-mode CryptoStream and returns Base64.
 * Decrypto decodes the Base64 and reads the plaintext back through a read-mode CryptoStream. Both
 * set Key and IV on the shared provider before creating their transform, so each call depends on
 * that shared state.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
namespace Fortius
{
	/// <summary>
	/// summary
	/// </summary>
	public class Encrypter
	{
		/// <summary>
		/// constr
		/// </summary>
		public Encrypter()
		{}
		
		/// <summary>
		/// get legal key
		/// </summary>
		private static byte[] GetLegalKey()
		{
			string sTemp = Key;
		
			// GenerateKey is called only so the provider's key length can be read; the generated
			// key bytes are not what this method returns.
			mobjCryptoService.GenerateKey();
			byte[] bytTemp = mobjCryptoService.Key;
			int KeyLength = bytTemp.Length;
		
			// The string is cut or space-padded to exactly KeyLength characters; with a 24-byte
			// key, a 10-character string gets 14 trailing spaces. ASCII gives one byte per
			// character, so the byte count equals KeyLength.
			if (sTemp.Length>KeyLength)
				sTemp = sTemp.Substring(0,KeyLength);
			else
				if (sTemp.Length<KeyLength)
				sTemp = sTemp.PadRight(KeyLength,' ');
			return ASCIIEncoding.ASCII.GetBytes(sTemp);
		}
		
		/// <summary>
		/// get legal IV
		/// </summary>
		private static byte[] GetLegalIV()
		{
			string sTemp = "IV_PLACEHOLDER";
			
			// As with the key, GenerateIV is used only to learn the IV length; the fixed string is
			// then fitted to that length the same way.
			mobjCryptoService.GenerateIV();
			byte[] bytTemp = mobjCryptoService.IV;
			int IVLength = bytTemp.Length;
			
			if (sTemp.Length > IVLength)
				sTemp = sTemp.Substring(0, IVLength);
			else if (sTemp.Length < IVLength)
				sTemp = sTemp.PadRight(IVLength, ' ');
			
			return ASCIIEncoding.ASCII.GetBytes(sTemp);
		}
		/// <summary>
		/// A static initializer, so the provider exists before any static method above runs.
		/// </summary>
		private static SymmetricAlgorithm mobjCryptoService = new TripleDESCryptoServiceProvider();
		private static String Key = "ENCRYPTION_KEY_PLACEHOLDER";
		
		/// <summary>
		/// encrypt a given string
		/// </summary>
		public static string Encrypto(string Source)
		{
			byte[] bytIn = UTF8Encoding.UTF8.GetBytes(Source);
			
			MemoryStream ms = new MemoryStream();
			// Key and IV are set on every call because the provider is shared, and Decrypto must
			// derive the same bytes for the round trip to match.
			mobjCryptoService.Key = GetLegalKey();
			mobjCryptoService.IV = GetLegalIV();
			ICryptoTransform encrypto = mobjCryptoService.CreateEncryptor();
			CryptoStream cs = new CryptoStream(ms,encrypto,CryptoStreamMode.Write);
			
			cs.Write(bytIn, 0, bytIn.Length);
			
			// FlushFinalBlock writes the last padded block; without it the output would be missing
			// its final block and could not be decrypted.
			cs.FlushFinalBlock();
			ms.Close();
			
			// MemoryStream.ToArray still returns the written bytes after Close.
			byte[] bytOut = ms.ToArray();
			
			return Convert.ToBase64String(bytOut);
		}
		/// <summary>
		/// decrypt a given string
		/// </summary>
		public static string Decrypto(string Source)
		{
			byte[] bytIn = Convert.FromBase64String(Source);
			
			MemoryStream ms = new MemoryStream(bytIn, 0, bytIn.Length);
			mobjCryptoService.Key = GetLegalKey();
			mobjCryptoService.IV = GetLegalIV();
			ICryptoTransform encrypto = mobjCryptoService.CreateDecryptor();
			CryptoStream cs = new CryptoStream(ms,encrypto,CryptoStreamMode.Read);
			
			// StreamReader decodes as UTF-8 by default, which matches the UTF-8 encoding used in
			// Encrypto.
			StreamReader sr = new StreamReader(cs);
			return sr.ReadToEnd();
		}
	}
}
