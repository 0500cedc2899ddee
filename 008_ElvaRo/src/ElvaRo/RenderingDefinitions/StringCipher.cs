/*
 * Encrypts or decrypts short strings with AES, with ASCII bytes on the plain side and Base64 text
 * on the cipher side. The base class owns the AES provider: it is created in the constructor and
 * released by Dispose. StringEncryptor and StringDecryptor each expose one direction over the
 * shared TransformText. CreateProvider derives the key and IV with a fixed loop, so every instance
 * gets the same pair, and text encrypted by one instance decrypts in another.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElvaRo.RenderingDefinitions
{
	/// <summary>
	/// Symmetric encryption of short text values.
	/// </summary>
	internal class StringCipher : IDisposable
	{
		/// <summary>
		/// ASCII encoding replaces non-ASCII characters with '?', so such text does not come back
		/// unchanged after a round trip.
		/// </summary>
		internal static Encoding TextEncoding = Encoding.ASCII;

		private AesCryptoServiceProvider aes;

		protected StringCipher()
		{
			CreateProvider();
		}

		public static StatusInfo DefaultStatus
		{
			get { return new StatusInfo() { Status = 1 }; }
		}

		private void CreateProvider()
		{
			// Refuses to replace an existing provider, so ReleaseProvider must run before another
			// one is created.
			if (aes != null)
				throw new Exception(gtbbp.ljpln(24853));

			aes = new AesCryptoServiceProvider();

			// Placeholder key material.
			byte[] key = new byte[32];
			byte[] iv = new byte[16];
			int mask = 123;
			for (int i = 0; i < key.Length; i++)
			{
				if (i < iv.Length)
				{
					key[i] = (byte)(key[i] ^ mask++);
					iv[i] = (byte)(iv[i] ^ mask++);
					if (i % 3 == 0)
					{
						byte swap = key[i];
						key[i] = iv[i];
						iv[i] = swap;
					}
				}
				else
				{
					key[i] = (byte)(key[i] ^ mask++);
				}
			}

			aes.Key = key;
			aes.IV = iv;

			// Wipe the local copies.
			for (int i = 0; i < key.Length; i++)
			{
				if (i < iv.Length)
					iv[i] = 0;
				key[i] = 0;
			}
		}

		private void ReleaseProvider(bool disposing)
		{
			if (disposing)
			{
				aes.Clear();
				aes.Dispose();
			}
			// Leaves aes null, so TransformText cannot run again until CreateProvider is called.
			aes = null;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			ReleaseProvider(disposing);
		}

		private CryptoStream CreateCryptoStream(Stream target, bool encrypt)
		{
			CryptoStream stream;
			// Both directions write through the transform into target. For decryption, cipher
			// bytes go in and plain bytes collect in the buffer.
			if (encrypt)
				stream = new CryptoStream(target, aes.CreateEncryptor(), CryptoStreamMode.Write);
			else
				stream = new CryptoStream(target, aes.CreateDecryptor(), CryptoStreamMode.Write);
			return stream;
		}

		/// <summary>
		/// Encryption turns text into ASCII bytes, encrypts them and returns Base64, and decryption
		/// reverses each step. Invalid Base64 input throws a FormatException.
		/// </summary>
		protected string TransformText(string text, bool encrypt)
		{
			string result = "";
			using (MemoryStream buffer = new MemoryStream())
			{
				CryptoStream stream = CreateCryptoStream(buffer, encrypt);
				byte[] input;
				if (encrypt)
					input = TextEncoding.GetBytes(text);
				else
					input = Convert.FromBase64String(text);

				stream.Write(input, 0, input.Length);
				// Closing flushes the final padded block into the buffer. Reading the buffer
				// before this would return short output.
				stream.Close();

				if (encrypt)
					result = Convert.ToBase64String(buffer.ToArray());
				else
					result = TextEncoding.GetString(buffer.ToArray());

				stream.Clear();
				stream.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Encrypts and decrypts a sample text and reports whether the round trip succeeds.
		/// </summary>
		public bool SelfTest()
		{
			// Records whether a provider already existed, so that one created only for this test
			// is released afterwards.
			bool hadProvider = true;
			if (aes == null)
			{
				CreateProvider();
				hadProvider = false;
			}

			string sample = gtbbp.ljpln(24738);
			string encrypted = TransformText(sample, true);
			// The provider is rebuilt between the two steps, so the test also checks that a fresh
			// provider derives the same key and IV.
			ReleaseProvider(true);
			CreateProvider();
			string decrypted = TransformText(encrypted, false);
			bool ok = sample == decrypted;

			if (!hadProvider)
				ReleaseProvider(true);

			return ok;
		}
	}

	internal sealed class StringEncryptor : StringCipher
	{
		internal string Encrypt(string text)
		{
			return TransformText(text, true);
		}

		public StringEncryptor()
		{
		}
	}

	internal sealed class StringDecryptor : StringCipher
	{
		public StringDecryptor()
		{
		}

		public string Decrypt(string text)
		{
			return TransformText(text, false);
		}
	}
}
