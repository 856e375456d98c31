/*
 * Triple DES encryption and decryption of byte arrays, with the key and initialisation vector
 * taken from strings as UTF-16 bytes. Both methods pipe the whole input through a CryptoStream
 * into a memory buffer and return its contents. Decrypt reverses Encrypt only when given the same
 * key and vector strings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Data;
using System.IO;
using System.Data.SqlClient;

namespace Klasses
{
	public static class ByteRoutines
	{
		public static byte[] Encrypt(string key, string vector, byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
			// UTF-16 gives two bytes per ordinary character. Triple DES therefore needs a key
			// string of 8 or 12 characters (16 or 24 bytes) and a vector of 4 characters (8
			// bytes), and other lengths make CreateEncryptor throw.
			byte[] keys = unicodeEncoding.GetBytes(key);
			byte[] vectors = unicodeEncoding.GetBytes(vector);

			MemoryStream memoryStream = new MemoryStream();
			using (TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider())
			using (ICryptoTransform iCryptoTransform = tdsp.CreateEncryptor(keys, vectors))
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, iCryptoTransform, CryptoStreamMode.Write))
			{
				cryptoStream.Write(data, 0, data.Length);
				// FlushFinalBlock writes the padded last block; ToArray still works after
				// disposing the CryptoStream closes memoryStream.
				cryptoStream.FlushFinalBlock();
			}

			return memoryStream.ToArray();
		}

		public static byte[] Decrypt(string key, string vector, byte[] dataToDecode)
		{
			if (dataToDecode == null)
			{
				throw new ArgumentNullException("dataToDecode");
			}

			UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
			byte[] keys = unicodeEncoding.GetBytes(key);
			byte[] vectors = unicodeEncoding.GetBytes(vector);

			MemoryStream memoryStream = new MemoryStream();
			using (TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider())
			using (ICryptoTransform iCryptoTransform = tdsp.CreateDecryptor(keys, vectors))
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, iCryptoTransform, CryptoStreamMode.Write))
			{
				cryptoStream.Write(dataToDecode, 0, dataToDecode.Length);
				// A wrong key or vector normally surfaces here as a CryptographicException for bad
				// padding.
				cryptoStream.FlushFinalBlock();
			}

			return memoryStream.ToArray();
		}
	}
}
