using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ObsaDex.Jing.Engine
{
	public static class Cryptographer
	{
		/// <summary>
		/// Used to Encrypt a password
		/// Static to allow outside methods (like FTPTarget) to encrypt passwords without 
		/// instantiating an Ftp Share Target
		/// </summary>
		/// <param name="password">Password to encrypt</param>
		/// <returns>Byte[] from encrypting</returns>
		public static byte[] Encrypt(string password)
		{
			if (string.IsNullOrEmpty(password))
				throw new ArgumentException("password");
			MemoryStream byteStream = new MemoryStream();
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();

			// The key needs to be 8 bytes, so keyString must be 8 characters
			cryptoProvider.Key = Encoding.ASCII.GetBytes("KEYPLACE");
			// The IV needs to be 8 bytes, so IVString must be 8 characters
			cryptoProvider.IV = Encoding.ASCII.GetBytes("IVPLACE0");

			CryptoStream cryptoStream = new CryptoStream(
				byteStream,
				cryptoProvider.CreateEncryptor(),
				CryptoStreamMode.Write);

			byte[] bytes = Encoding.ASCII.GetBytes(password);
			cryptoStream.Write(bytes, 0, bytes.Length);
			cryptoStream.Close();
			byteStream.Close();

			return byteStream.ToArray();
		}

		/// <summary>
		/// Used to Decrypt a password
		/// Static to allow outside methods (like FTPTarget) to encrypt passwords without 
		/// instantiating an Ftp Share Target
		/// </summary>
		/// <param name="bytes">Byte[] resulting from an Encryption</param>
		/// <returns>Password in plain text (string)</returns>
		public static string Decrypt(byte[] bytes)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes");

			MemoryStream byteStream = new MemoryStream(bytes);
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();

			// The key needs to be 8 bytes, so keyString must be 8 characters
			cryptoProvider.Key = Encoding.ASCII.GetBytes("KEYPLACE");
			// The IV to be 8 bytes, so IVString must be 8 characters
			cryptoProvider.IV = Encoding.ASCII.GetBytes("IVPLACE0");

			CryptoStream cryptoStream = new CryptoStream(
				byteStream,
				cryptoProvider.CreateDecryptor(),
				CryptoStreamMode.Read);
			byte[] readBytes = new byte[byteStream.Length];
			cryptoStream.Read(readBytes, 0, (int)byteStream.Length);
			string decryptedPassword = ASCIIEncoding.ASCII.GetString(readBytes);
			string decryptedTrimmedPassword = decryptedPassword.TrimEnd(new char[] { '\0' });
			byteStream.Close();
			return decryptedTrimmedPassword;
		}
	}
}
