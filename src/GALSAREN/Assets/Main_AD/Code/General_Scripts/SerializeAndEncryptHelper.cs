using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// XML (de)serialization of single objects, and saving/loading them, optionally encrypted, to Application.persistentDataPath
/// (IAP history, check-ins, rewards, score).
/// Encrypted data is AES-256 (CBC) with an HMAC-SHA256 over it, base64 encoded; data encrypted with another key is refused.
/// </summary>
public static class SerializeAndEncryptHelper
{
	public static readonly string EncryptionKEY = "GALSAREN-AM-PersistentData-2014";

	private const int IvLength = 16;
	private const int MacLength = 32;

	#region XML
	/// <summary>
	/// Serializes an object into an XML string, null on error.
	/// </summary>
	public static string SerializeXML<T>(T dataObject, Type[] includedTypes = null)
	{
		if (dataObject == null)
			return null;

		try
		{
			XmlSerializer serializer = includedTypes != null ? new XmlSerializer(typeof(T), includedTypes) : new XmlSerializer(typeof(T));
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, dataObject);
				return writer.ToString();
			}
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("SerializeXML<" + typeof(T).Name + ">: " + ex.Message + ex.StackTrace);
			return null;
		}
	}

	/// <summary>
	/// Deserializes an XML string into an object, the default value on error.
	/// </summary>
	public static T DeserializeXML<T>(string xml, Type[] includedTypes = null)
	{
		if (string.IsNullOrEmpty(xml))
			return default(T);

		try
		{
			XmlSerializer serializer = includedTypes != null ? new XmlSerializer(typeof(T), includedTypes) : new XmlSerializer(typeof(T));
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.XmlResolver = null;
			using (StringReader reader = new StringReader(xml))
			using (XmlReader xmlReader = XmlReader.Create(reader, settings))
			{
				return (T)serializer.Deserialize(xmlReader);
			}
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("DeserializeXML<" + typeof(T).Name + ">: " + ex.Message);
			return default(T);
		}
	}
	#endregion

	#region Encryption
	/// <summary>
	/// Encrypts a string with the key; the result is base64 text.
	/// </summary>
	public static string EncryptData(string data, string key)
	{
		if (data == null || string.IsNullOrEmpty(key))
			return null;

		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(key, "enc");
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV, PaddingMode.PKCS7);

			byte[] result = new byte[IvLength + cipher.Length + MacLength];
			Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
			Buffer.BlockCopy(cipher, 0, result, IvLength, cipher.Length);
			byte[] mac = ComputeMac(key, result, IvLength + cipher.Length);
			Buffer.BlockCopy(mac, 0, result, IvLength + cipher.Length, MacLength);

			return Convert.ToBase64String(result);
		}
	}

	/// <summary>
	/// Decrypts what EncryptData made with the same key; null when the data is damaged or was encrypted with another key.
	/// </summary>
	public static string DecryptData(string data, string key)
	{
		if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(key))
			return null;

		try
		{
			byte[] raw = Convert.FromBase64String(data.Trim());
			if (raw.Length < IvLength + MacLength + 16)
			{
				if (DebugMaster.LOGS_LEVEL >= 2)
					Debug.LogWarning("DecryptData: data too short");
				return null;
			}

			int cipherLength = raw.Length - IvLength - MacLength;
			byte[] mac = ComputeMac(key, raw, IvLength + cipherLength);
			byte[] storedMac = new byte[MacLength];
			Buffer.BlockCopy(raw, IvLength + cipherLength, storedMac, 0, MacLength);
			if (!CryptographicOperations.FixedTimeEquals(mac, storedMac))
			{
				if (DebugMaster.LOGS_LEVEL >= 2)
					Debug.LogWarning("DecryptData: wrong key or damaged data, refused");
				return null;
			}

			byte[] iv = new byte[IvLength];
			byte[] cipher = new byte[cipherLength];
			Buffer.BlockCopy(raw, 0, iv, 0, IvLength);
			Buffer.BlockCopy(raw, IvLength, cipher, 0, cipherLength);

			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(key, "enc");
				return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
			}
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
				Debug.LogWarning("DecryptData: " + ex.Message);
			return null;
		}
	}

	private static byte[] DeriveKey(string key, string purpose)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(purpose + ":" + key));
		}
	}

	private static byte[] ComputeMac(string key, byte[] data, int length)
	{
		using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(key, "mac")))
		{
			return hmac.ComputeHash(data, 0, length);
		}
	}
	#endregion

	#region Save & Load
	/// <summary>
	/// Serializes an object to XML and saves it (encrypted with EncryptionKEY when encrypt is set) as fileName in Application.persistentDataPath.
	/// </summary>
	public static bool SerializeAndSaveXML<T>(T dataObject, string fileName, Type[] includedTypes, bool encrypt)
	{
		string xml = SerializeXML<T>(dataObject, includedTypes);
		if (xml == null)
			return false;

		string data = encrypt ? EncryptData(xml, EncryptionKEY) : xml;
		if (data == null)
			return false;

		return PersistenceHelper.SaveToPersistentDataPath(fileName, data);
	}

	/// <summary>
	/// Loads fileName from Application.persistentDataPath (decrypting it with EncryptionKEY when encrypted is set) and deserializes it;
	/// the default value when the file is missing, damaged or not ours.
	/// </summary>
	public static T LoadAndDeserializeXML<T>(string fileName, Type[] includedTypes, bool encrypted)
	{
		object loaded;
		if (!PersistenceHelper.LoadFromPersistentDataPath(fileName, out loaded, false) || loaded == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
				Debug.Log("LoadAndDeserializeXML: no file " + fileName);
			return default(T);
		}

		string xml = (string)loaded;
		if (encrypted)
		{
			xml = DecryptData(xml, EncryptionKEY);
			if (xml == null)
			{
				if (DebugMaster.LOGS_LEVEL >= 1)
					Debug.LogError("LoadAndDeserializeXML: " + fileName + " could not be decrypted");
				return default(T);
			}
		}

		return DeserializeXML<T>(xml, includedTypes);
	}
	#endregion
}
