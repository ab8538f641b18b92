/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a 256-bit key derived from a
 * passphrase by PasswordDeriveBytes and a fixed IV, and carries the ciphertext as Base64. Both
 * methods repeat the same key and IV setup, so text decrypts only with the passphrase it was
 * encrypted with. Any exception in either method produces an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public static class StringCipher
{
  // This constant is used to determine the keysize of the encryption algorithm in bits.
  // We divide this by 8 within the code below to get the equivalent number of bytes.
  private const int keysize = 256;
  /// <summary>
  /// Shared by both methods; changing these bytes makes earlier ciphertext undecryptable.
  /// </summary>
  private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");
   
  public static string Encrypt(string plainText, string passPhrase)
  {
    try
    {
      var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
      // With a null salt, the same passphrase always derives the same key, and that is what lets
      // Decrypt rebuild it.
      var password = new PasswordDeriveBytes(passPhrase, null);
      var keyBytes = password.GetBytes(keysize / 8);
      using (var symmetricKey = new RijndaelManaged())
      {
        symmetricKey.Mode = CipherMode.CBC;
        using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
        {
          using (var memoryStream = new MemoryStream())
          {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
              cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
              // Writes the final padded block; without this call, the last block would be missing
              // from memoryStream.
              cryptoStream.FlushFinalBlock();
              var cipherTextBytes = memoryStream.ToArray();
              return Convert.ToBase64String(cipherTextBytes);
            }
          }
        }
      }
    }
    catch
    {
      return string.Empty;
    }
  }
   
  public static string Decrypt(string cipherText, string passPhrase)
  {
    try
    {
      var cipherTextBytes = Convert.FromBase64String(cipherText);
      var password = new PasswordDeriveBytes(passPhrase, null);
      var keyBytes = password.GetBytes(keysize / 8);
      using (var symmetricKey = new RijndaelManaged())
      {
        symmetricKey.Mode = CipherMode.CBC;
        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
        {
          using (var memoryStream = new MemoryStream(cipherTextBytes))
          {
            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
              // Padded ciphertext is never shorter than its plaintext, so this buffer is large
              // enough: "hello" becomes one 16-byte block and decrypts to 5 bytes.
              var plainTextBytes = new byte[cipherTextBytes.Length];
              var decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
              return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
            }
          }
        }
      }
    }
    catch
    {
      return string.Empty;
    }
  }
}
