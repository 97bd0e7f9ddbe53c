using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Encryption of the gifting server traffic ("RJ256": Rijndael with a 256 bit key, base64 text).
/// .NET only has Rijndael with 128 bit blocks (AES), so this is AES-256-CBC: the key is the caller's key,
/// zero padded or cut to 32 bytes, the IV the caller's IV, zero padded or cut to 16 bytes.
/// </summary>
public static class Encrypt
{
	private const int KeyLength = 32;
	private const int IvLength = 16;

	public static string EncryptRJ256(string key, string iv, string plainText)
	{
		if (plainText == null)
			return null;

		using (Aes aes = CreateAes(key, iv))
		{
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV, PaddingMode.PKCS7);
			return Convert.ToBase64String(cipher);
		}
	}

	/// <summary>
	/// Decrypts what EncryptRJ256 made with the same key and IV; null when it can't be decrypted (wrong key, damaged text).
	/// </summary>
	public static string DecryptRJ256(string key, string iv, string cipherText)
	{
		if (string.IsNullOrEmpty(cipherText))
			return null;

		try
		{
			using (Aes aes = CreateAes(key, iv))
			{
				byte[] plain = aes.DecryptCbc(Convert.FromBase64String(cipherText.Trim()), aes.IV, PaddingMode.PKCS7);
				return Encoding.UTF8.GetString(plain);
			}
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("DecryptRJ256: " + ex.Message);
			return null;
		}
	}

	private static Aes CreateAes(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.KeySize = KeyLength * 8;
		aes.Key = FitBytes(key, KeyLength);
		aes.IV = FitBytes(iv, IvLength);
		return aes;
	}

	private static byte[] FitBytes(string text, int length)
	{
		byte[] result = new byte[length];
		if (text != null)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			Buffer.BlockCopy(bytes, 0, result, 0, Math.Min(bytes.Length, length));
		}
		return result;
	}
}
