/*
 * Persists one XML-serializable object of type T as a string in PlayerPrefs, keyed by
 * Utils.streamAssets joined with the given path. Load turns the stored string back into bytes and
 * deserializes it, and Save does the reverse. document stays null until Load succeeds or a caller
 * assigns one. Encrypt and Decrypt wrap bytes in Rijndael CBC with a key derived from K2,
 * exchanging Base64 text, and Decrypt can echo the plain bytes to the log.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.SaveDatas
{
	class SaveCode<T> where T : class
	{
		static readonly string K2 = "ENCRYPTION_KEY_PLACEHOLDER";
		
		bool isViewFile;
		XmlSerializer xmlSerializer;
		string dataLocation;
		
		T _document;
		
		public T document
		{
			get
			{
				return _document;
			}
			set
			{
				_document = value;
			}
		}
		
		public string error
		{
			get;
			private set;
		}
		
		public SaveCode(string dataLocation, bool isViewFile = false)
		{
			xmlSerializer = new XmlSerializer(typeof(T));
			
			this.dataLocation = Utils.streamAssets + dataLocation;
			this.isViewFile = isViewFile;
		}
		
		public bool Load()
		{
			// A missing or empty entry leaves document null and returns false, which callers take
			// as the cue to build default data.
			_document = null;
			string data = PlayerPrefs.GetString(dataLocation, string.Empty);
			
			if (!string.IsNullOrEmpty(data))
			{
				var stream = new MemoryStream(Utils.GetBytesArray(data));
				stream.Flush();
				_document = xmlSerializer.Deserialize(stream) as T;
				stream.Close();
			}
			
			return _document != null;
		}
		
		public void Save()
		{
			var stream = new MemoryStream();
			xmlSerializer.Serialize(stream, _document);
			stream.Flush();
			stream.Close();
			
			// MemoryStream.ToArray still works after Close, so the serialized bytes can be read
			// here.
			PlayerPrefs.SetString(dataLocation, Utils.GetStringFromBytes(stream.ToArray()));
		}
		
		MemoryStream Decrypt(string val)
		{
			byte[] cryptedBytes = Convert.FromBase64String(val);
			var result = new byte[0];
			
			using (var memory = new MemoryStream())
			{
				using (var cryptoStream = new CryptoStream(memory, GetEncryptor().CreateDecryptor(), CryptoStreamMode.Write))
				{
					cryptoStream.Write(cryptedBytes, 0, cryptedBytes.Length);
					cryptoStream.FlushFinalBlock();
					cryptoStream.Close();
				}
				
				result = memory.ToArray();
			}
			
			if (isViewFile)
			{
				PrintLog(result);
			}
			
			return new MemoryStream(result);
		}
		
		string Encrypt(MemoryStream val)
		{
			byte[] decryptData = val.ToArray();
			string result = string.Empty;
			
			using (MemoryStream memory = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memory, GetEncryptor().CreateEncryptor(), CryptoStreamMode.Write))
				{
					cryptoStream.Write(decryptData, 0, decryptData.Length);
					cryptoStream.FlushFinalBlock();
					cryptoStream.Close();
				}
				memory.Flush();
				memory.Close();
				
				result =  Convert.ToBase64String(memory.ToArray());
			}
			
			return result;
		}
		
		Rijndael GetEncryptor()
		{
			// PBKDF2 uses K2 as the password, its UTF-16 bytes as the salt and 2 iterations. A
			// fresh generator on each call gives the same key and IV every time.
			Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(K2, Encoding.Unicode.GetBytes(K2), 2);
			Rijndael encryptor = Rijndael.Create();
			
			encryptor.Mode = CipherMode.CBC;
			encryptor.Padding = PaddingMode.ISO10126;
			// With a 256-bit block, the IV set below must be 32 bytes.
			encryptor.BlockSize = 256;
			encryptor.KeySize = 256;
			// The key takes the first 32 derived bytes and the IV the next 32, so the order of
			// these two lines matters.
			encryptor.Key = keyGenerator.GetBytes(32);
			encryptor.IV = keyGenerator.GetBytes(32);
			
			return encryptor;
		}
		
		void PrintLog(byte[] result)
		{
			var stringBuilder = new StringBuilder();
			
			for(int i = 0, count = result.Length; i < count; i++)
			{
				// Each byte becomes one char, so only single-byte text reads correctly in the log.
				stringBuilder.Append((char)result[i]);
			}
			
			stringBuilder.Append("\n\n\n ---------- END ------------ ");
			
			Debug.Log(stringBuilder.ToString());
		}
	}
}
