/*
 * Converts a string to Base64 text and back using a key derived from a passphrase with
 * Rfc2898DeriveBytes over 1000 iterations, and Rijndael in CBC mode with PKCS7 padding and 256-bit
 * blocks. Encrypt draws a fresh random 32-byte salt and IV on each call, so the same input gives
 * different output each time. Decrypt reads the salt and IV back from the fixed layout of salt,
 * IV, ciphertext. The one-argument overloads supply their own passphrase.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using static System.Convert;

namespace Jalvorix.Smartsuit.Studio.Security {

/// <summary>
/// Encrypt / Decrypt.
/// </summary>
	public static class StudioSecurity {
		/// <summary>
		/// Serves as both key size and block size in bits; Keysize / 8 = 32 bytes is also the salt
		/// and IV length and drives the offset math in Decrypt.
		/// </summary>
		private const int Keysize = 256;

		private const int DerivationIterations = 1000;

		public static string Encrypt (string plainText) => Encrypt(plainText, "<PASSPHRASE>");
		public static string Decrypt (string cipherText) => Decrypt(cipherText, "");

		public static string Encrypt (string plainText, string passPhrase){
			var saltStringBytes = Generate256BitsOfRandomEntropy();
			var ivStringBytes = Generate256BitsOfRandomEntropy();
			var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			using(var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations)){
				// The first 32 derived bytes form the key, and Decrypt reproduces them only with
				// the same salt and iteration count.
				var keyBytes = password.GetBytes(Keysize / 8);
				using(var symmetricKey = new RijndaelManaged()){
					symmetricKey.BlockSize = Keysize;
					symmetricKey.Mode = CipherMode.CBC;
					symmetricKey.Padding = PaddingMode.PKCS7;
					using(var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes)){
						using(var memoryStream = new MemoryStream()){
							using(var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)){
								cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
								// Writes the final padded block before the buffer is read; without
								// it the last block would be missing from memoryStream.
								cryptoStream.FlushFinalBlock();
								// Output layout is bytes 0-31 salt, 32-63 IV, then ciphertext. For
								// example, 16 bytes of UTF-8 input pad to one 32-byte block,
								// giving 96 bytes before Base64.
								var cipherTextBytes = saltStringBytes;
								cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
								cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
								memoryStream.Close();
								cryptoStream.Close();
								return ToBase64String(cipherTextBytes);
							}
						}
					}
				}
			}
		}

		public static string Decrypt (string cipherText, string passPhrase){
			var cipherTextBytesWithSaltAndIv = FromBase64String(cipherText);
			var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
			var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
			// Everything after the first 64 bytes is ciphertext.
			var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
			using(var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations)){
				var keyBytes = password.GetBytes(Keysize / 8);
				using(var symmetricKey = new RijndaelManaged()){
					symmetricKey.BlockSize = Keysize;
					symmetricKey.Mode = CipherMode.CBC;
					symmetricKey.Padding = PaddingMode.PKCS7;
					using(var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes)){
						using(var memoryStream = new MemoryStream(cipherTextBytes)){
							using(var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)){
								// The buffer is sized to the ciphertext, which PKCS7 padding keeps
								// longer than the plaintext; the returned byte count trims the
								// padding.
								var plainTextBytes = new byte[cipherTextBytes.Length];
								var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
								memoryStream.Close();
								cryptoStream.Close();
								return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
							}
						}
					}
				}
			}
		}

		private static byte[] Generate256BitsOfRandomEntropy(){
			var randomBytes = new byte[32];
			using(var rngCsp = new RNGCryptoServiceProvider()){
				rngCsp.GetBytes(randomBytes);
			}

			return randomBytes;
		}
	}
}
