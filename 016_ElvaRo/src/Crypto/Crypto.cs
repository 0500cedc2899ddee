using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace ElvaRo.Crypto
{
	internal class CryptoVersion
	{
		public int version;
	}


	/// <summary>
	/// Cryptology specific nasty elements, functions and helpers...
	/// </summary>
	internal class CryptoUtilsBase : IDisposable
	{
		/// <summary>
		/// ASCII encoding turns any non-ASCII character into '?', so such text does not survive a
		/// round trip.
		/// </summary>
		protected static Encoding m_Encoding = System.Text.Encoding.ASCII;

		AesCryptoServiceProvider m_cryptoRij = null;

		public static CryptoVersion Version
		{
			get
			{
				CryptoVersion ver = new CryptoVersion();
				ver.version = 1;
				return ver;
			}
		}

		protected CryptoUtilsBase()
		{
			InitCrypto();
		}

		private void InitCrypto()
		{
			// Calling this twice without DeInitCrypto throws, which is why RunInternalTests
			// de-initializes before re-initializing.
			if (m_cryptoRij != null)
				throw new Exception("Initializing already initialized crypto system!");

			m_cryptoRij = new AesCryptoServiceProvider();
			// placeholder key material
			byte[] here_lies_key = new byte[32];
			byte[] here_lies_iv = new byte[16];


			int Dancers = 123;
			for (int i = 0; i < here_lies_key.Length; ++i)
			{
				// IV
				if (i < here_lies_iv.Length)
				{
					// Key
					here_lies_key[i] = (byte)(here_lies_key[i] ^ (Dancers++));
					here_lies_iv[i] = (byte)(here_lies_iv[i] ^ (Dancers++));

					if (i % 3 == 0)
					{ // swap some
						byte temp = here_lies_key[i];
						here_lies_key[i] = here_lies_iv[i];
						here_lies_iv[i] = temp;
					}
				}
				else
				{ // Only Key
					here_lies_key[i] = (byte)(here_lies_key[i] ^ (Dancers++));
				}
			}

			// The same key and IV are produced on every initialization, so text encrypted by one
			// instance can be decrypted by any other.
			m_cryptoRij.Key = here_lies_key;
			m_cryptoRij.IV = here_lies_iv;
			// just to cover up tracks
			for (int i = 0; i < here_lies_key.Length; ++i)
			{
				if (i < here_lies_iv.Length)
					here_lies_iv[i] = 0x0;
				here_lies_key[i] = 0x0;
			}
		}


		private void DeInitCrypto(bool Disposing)
		{
			if (Disposing)
			{
				m_cryptoRij.Clear();
				m_cryptoRij.Dispose();
			}

			m_cryptoRij = null;
		}

		///<summary>
		/// Frees the resources used by the object of this class.
		///</summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		private void Dispose(bool Disposing)
		{
			DeInitCrypto(Disposing);
		}


		/// <summary>
		/// Both directions use write mode: the input is written through the transform and the
		/// output collects in Target.
		/// </summary>
		private CryptoStream GetStream(Stream Target, bool Encrypt)
		{
			CryptoStream RES;

			if (Encrypt)
			{
				RES = new CryptoStream(Target, m_cryptoRij.CreateEncryptor(),
				  CryptoStreamMode.Write);
			}
			else
			{
				RES = new CryptoStream(Target, m_cryptoRij.CreateDecryptor(),
				  CryptoStreamMode.Write);
			}

			return RES;
		}

		protected string Transform(string input, bool Encrypt)
		{

			string RET = "";
			using (MemoryStream msIn = new MemoryStream())
			{
				CryptoStream cryptStream = GetStream(msIn, Encrypt);

				byte[] bin; 
				if (Encrypt)
				 	bin = m_Encoding.GetBytes(input);
				else
				 	bin = Convert.FromBase64String(input); 

				// Decrypt input must be valid Base64, otherwise Convert throws FormatException.
				cryptStream.Write(bin,0,bin.Length);

				// Close flushes the final padded block. msIn must be read only after this point,
				// or the last block would be missing.
				cryptStream.Close();
				if (Encrypt)
					RET = Convert.ToBase64String(msIn.ToArray());
				else
					RET = m_Encoding.GetString(msIn.ToArray());
				cryptStream.Clear();
				cryptStream.Dispose();

			}
			return RET;
		}

		/// <summary>
		/// Initialization / Destruction order....
		/// </summary>
		public bool RunInternalTests()
		{
			System.Boolean retVal = true;
			if (m_cryptoRij == null)
			{ // is it not initialized??
				InitCrypto();
				retVal = false;
			}
			string test = "testing stuff";
			string encr = Transform(test, true);

			// destroy it and test it again
			DeInitCrypto(true);

			InitCrypto();

			string retro = Transform(encr, false);

			bool doesMatch = (test == retro);

			if (!retVal)
				DeInitCrypto(true);

			return doesMatch;
		}

	}// CryptoUtilsBase ENDS
       
	
	/// <summary>
	/// Byte-sized encryptions.
	/// In case of long plaintexts (for example binarized lists or tables) use partial or sequental encryptions.
	/// </summary>
	internal sealed class EncryptionUtils : CryptoUtilsBase
	{
		/// <summary>
		/// Encrypted string
		/// </summary>
		/// <param name="ShaderCode"></param>
		/// <returns></returns>
		internal string EncryptShader(string ShaderCode)
		{
			return Transform(ShaderCode,true);
		}
	}// CryptoUtils ENDS

	internal sealed class DecryptionUtils : CryptoUtilsBase
	{
		public string DecryptShader(string ShaderCode)
		{
			return Transform(ShaderCode, false);
		}
	}
}
