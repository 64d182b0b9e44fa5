using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DbStudio.Core
{
	/// <summary>
	/// Encrypts saved passwords with AES. The key text is stretched into the AES key, and each
	/// cipher text carries its own random salt and IV, so the same password never gives the same
	/// text twice.
	/// </summary>
	internal static class CryptoService
	{
		const int SaltLength = 16;

		internal static string Key
		{
			get { return ApplicationEx.ProductName + "/" + Environment.UserName; }
		}

		internal static string Encrypt(string plain, string key)
		{
			byte[] salt = new byte[SaltLength];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(salt);

			using (Aes aes = CreateAes(key, salt))
			using (MemoryStream stream = new MemoryStream())
			{
				aes.GenerateIV();
				stream.Write(salt, 0, salt.Length);
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(plain ?? string.Empty);
					crypto.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// Throws when the text was not made by Encrypt with the same key.
		/// </summary>
		internal static string Decrypt(string cipher, string key)
		{
			byte[] data = Convert.FromBase64String(cipher);
			byte[] salt = new byte[SaltLength];
			Array.Copy(data, salt, SaltLength);

			using (Aes aes = CreateAes(key, salt))
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, SaltLength, iv, 0, iv.Length);
				aes.IV = iv;
				int start = SaltLength + iv.Length;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(data, start, data.Length - start);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}

		static Aes CreateAes(string key, byte[] salt)
		{
			Aes aes = Aes.Create();
			using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt, 1000))
				aes.Key = derive.GetBytes(32);
			return aes;
		}
	}
}
