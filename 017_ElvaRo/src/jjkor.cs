/*
 * Encrypts ASCII strings to Base64 text and back with AES, using a key and IV derived in
 * InitializeAes. The base class owns the AES instance and the shared Transform routine, and the
 * two sealed subclasses only choose the direction. SelfTest encrypts a fixed string, re-derives
 * the key, decrypts, and checks that the input comes back.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

internal class CipherInfo
{
    public int FormatVersion;
}

internal class AesStringCipher : IDisposable
{
    private AesCryptoServiceProvider m_aes;

    protected static Encoding TextEncoding = Encoding.ASCII;

    protected AesStringCipher()
    {
        InitializeAes();
    }

    private void InitializeAes()
    {
        // The instance must be released with ReleaseAes before it can be initialized again.
        if (m_aes != null)
        {
            throw new Exception(jjkxj.mudtt(1956));
        }
        m_aes = new AesCryptoServiceProvider();
        // Placeholder key material; supply the real values.
        byte[] key = new byte[32];
        // Placeholder IV material; supply the real values.
        byte[] iv = new byte[16];
        int mask = 123;
        // The first 16 positions XOR the key and IV bytes with successive mask values, two per
        // index, and swap the pair whenever the index is a multiple of three. The remaining key
        // bytes use one mask value each.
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
        m_aes.Key = key;
        m_aes.IV = iv;
        // Clears the local buffers once their contents have been assigned.
        for (int j = 0; j < key.Length; j++)
        {
            if (j < iv.Length)
            {
                iv[j] = 0;
            }
            key[j] = 0;
        }
    }

    private void ReleaseAes(bool disposing)
    {
        if (disposing)
        {
            m_aes.Clear();
            m_aes.Dispose();
        }
        m_aes = null;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        DisposeCore(true);
    }

    private void DisposeCore(bool disposing)
    {
        ReleaseAes(disposing);
    }

    private CryptoStream CreateCryptoStream(Stream target, bool encrypt)
    {
        // Both directions use write mode, so bytes written to the stream pass through the
        // transform into target.
        return (!encrypt) ? new CryptoStream(target, m_aes.CreateDecryptor(), CryptoStreamMode.Write) : new CryptoStream(target, m_aes.CreateEncryptor(), CryptoStreamMode.Write);
    }

    protected string Transform(string input, bool encrypt)
    {
        string text = "";
        using (MemoryStream memoryStream = new MemoryStream())
        {
            CryptoStream cryptoStream = CreateCryptoStream(memoryStream, encrypt);
            byte[] bytes;
            if (encrypt)
            {
                // Encoding.ASCII turns characters outside ASCII into '?', so such text does not
                // survive a round trip.
                bytes = TextEncoding.GetBytes(input);
            }
            else
            {
                bytes = Convert.FromBase64String(input);
            }
            cryptoStream.Write(bytes, 0, bytes.Length);
            // Closing flushes the final padded block into the memory stream, and ToArray still
            // works on the closed stream.
            cryptoStream.Close();
            text = ((!encrypt) ? TextEncoding.GetString(memoryStream.ToArray()) : Convert.ToBase64String(memoryStream.ToArray()));
            cryptoStream.Clear();
            cryptoStream.Dispose();
        }
        return text;
    }

    public bool SelfTest()
    {
        bool wasInitialized = true;
        if (m_aes == null)
        {
            InitializeAes();
            wasInitialized = false;
        }
        string original = jjkxj.mudtt(1940);
        string encrypted = Transform(original, true);
        // Re-deriving the key between the two steps checks that the derivation repeats exactly. An
        // instance that was already set up stays initialized afterwards.
        ReleaseAes(true);
        InitializeAes();
        string decrypted = Transform(encrypted, false);
        bool matches = original == decrypted;
        if (!wasInitialized)
        {
            ReleaseAes(true);
        }
        return matches;
    }

    /// <summary>
    /// Returns a new object on every access.
    /// </summary>
    public static CipherInfo Info => new CipherInfo
    {
        FormatVersion = 1
    };
}

internal sealed class AesStringEncryptor : AesStringCipher
{
    internal string Encrypt(string plainText)
    {
        return Transform(plainText, true);
    }
}

internal sealed class AesStringDecryptor : AesStringCipher
{
    public string Decrypt(string cipherText)
    {
        return Transform(cipherText, false);
    }
}
