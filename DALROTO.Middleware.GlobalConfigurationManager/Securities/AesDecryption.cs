/*
 * Validates and decrypts a blob that is Base64 of three concatenated parts: a 32-byte SHA-256 hash
 * of everything after it, a 16-byte password, and the UTF-8 text of a Base64 AES ciphertext.
 * DecryptText splits the blob and checks the hash, then decrypts with the password as key and a
 * fixed IV. IsValidContents runs only the split and hash check. Parse or length failures become
 * false, or null from DecryptText, while errors during decryption itself propagate.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DALROTO.Middleware.GlobalConfigurationManager.Securities
{
    internal sealed class AesDecryption
    {
        public string DecryptText(string input)
        {
            if (TryGetEncryptionString(input, out string encryptContent, out string password))
            {
                return DecryptText(encryptContent, password);
            }
            else
            {
                return null;
            }
        }

        public string DecryptText(string input, string password)
        {
            // The UTF-8 bytes of this constant become the IV, which AES with 128-bit blocks
            // requires to be exactly 16 bytes; every blob shares it.
            var aesIV = Encoding.UTF8.GetString(Convert.FromBase64String("QUVTX0lWX1BMQUNFSE9MRA=="));
            return Decrypt(input, aesIV, password);
        }

        public bool IsValidContents(string encryptString)
        {
            return TryGetEncryptionString(encryptString);
        }

        private static string Decrypt(byte[] toDecrypt, string aesIV, string aesKey)
        {
            using (var aesCryptoServiceProvider = new AesCryptoServiceProvider())
            {
                aesCryptoServiceProvider.KeySize = 128;
                aesCryptoServiceProvider.BlockSize = 128;
                aesCryptoServiceProvider.IV = Encoding.UTF8.GetBytes(aesIV);
                // The key is the password's UTF-8 bytes, so a 16-character single-byte password
                // gives the declared 128 bits; lengths other than 16, 24 or 32 bytes make this
                // setter throw.
                aesCryptoServiceProvider.Key = Encoding.UTF8.GetBytes(aesKey);
                aesCryptoServiceProvider.Mode = CipherMode.CBC;
                // The padding mode must match the encryptor, since TransformFinalBlock strips
                // padding by the length in the last byte and throws on an invalid value.
                aesCryptoServiceProvider.Padding = PaddingMode.ANSIX923;

                using (var iCryptoTransform = aesCryptoServiceProvider.CreateDecryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV))
                {
                    // The whole ciphertext is decrypted in one call, so its length must be a
                    // multiple of 16 bytes.
                    var resultArrayByte = iCryptoTransform.TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);
                    return Encoding.UTF8.GetString(resultArrayByte);
                }
            }

        }

        private static string Decrypt(string encryptString, string aesIV, string aesKey)
        {
            return Decrypt(Convert.FromBase64String(encryptString), aesIV, aesKey);
        }

        private bool TryGetEncryptionString(string encryptString, out string encryptContent, out string password)
        {
            encryptContent = null;
            password = null;

            try
            {
                // パスワード及び暗号化した文字列(ハッシュ+パスワード+暗号化文字列)を取得
                var encryptBytes = Convert.FromBase64String(encryptString);

                //ハッシュ取得
                var stringChecksum = new byte[32];
                // Fewer than 32 decoded bytes make Array.Copy throw, which the catch turns into
                // false.
                Array.Copy(encryptBytes, 0, stringChecksum, 0, stringChecksum.Length);

                // パスワード及び暗号化した文字列を取得
                var contentsBytes = new byte[encryptBytes.Length - stringChecksum.Length];
                // Example: 100 decoded bytes give a 32-byte hash and 68 content bytes, of which 16
                // form the password and 52 the ciphertext text.
                Array.Copy(encryptBytes, stringChecksum.Length, contentsBytes, 0, contentsBytes.Length);

                // 有効なハッシュ値か判定
                if (IsValidContents(contentsBytes, stringChecksum))
                {
                    // パスワードのバイト配列を取得し文字列に変換
                    var passwordBytes = new byte[16];
                    // Content shorter than 16 bytes makes this copy throw, so at least 48 decoded
                    // bytes are needed to succeed here.
                    Array.Copy(contentsBytes, 0, passwordBytes, 0, passwordBytes.Length);
                    password = Encoding.UTF8.GetString(passwordBytes);

                    // 暗号化された文字列のバイト配列を取得し文字列に変換
                    var encryptedContent = new byte[contentsBytes.Length - passwordBytes.Length];
                    Array.Copy(contentsBytes, passwordBytes.Length, encryptedContent, 0, encryptedContent.Length);
                    // These bytes are Base64 text that Decrypt(string, ...) decodes a second time.
                    encryptContent = Encoding.UTF8.GetString(encryptedContent);
                    return true;
                }
            }
            catch
            {
                // Outputs are empty here but null on a hash mismatch; DecryptText reads them only
                // when the result is true.
                password = string.Empty;
                encryptContent = string.Empty;
                return false;
            }
            return false;
        }

        private bool TryGetEncryptionString(string encryptString)
        {
            try
            {
                // パスワード及び暗号化した文字列(ハッシュ+パスワード+暗号化文字列)を取得
                var encryptBytes = Convert.FromBase64String(encryptString);

                //ハッシュ取得
                var stringChecksum = new byte[32];
                Array.Copy(encryptBytes, 0, stringChecksum, 0, stringChecksum.Length);

                // パスワード及び暗号化した文字列を取得
                var contentsBytes = new byte[encryptBytes.Length - stringChecksum.Length];
                Array.Copy(encryptBytes, stringChecksum.Length, contentsBytes, 0, contentsBytes.Length);

                // 有効なハッシュ値か判定
                return IsValidContents(contentsBytes, stringChecksum);
            }
            catch
            {
                return false;
            }
        }

        private bool IsValidContents(byte[] contentsBytes, byte[] stringChecksum)
        {
            // 残りの部分からハッシュを計算
            using (var sha256 = SHA256.Create())
            {
                var computeHash = sha256.ComputeHash(contentsBytes);
                // Comparing the Base64 forms of the two 32-byte arrays amounts to comparing them
                // byte for byte.
                return (Convert.ToBase64String(stringChecksum) == Convert.ToBase64String(computeHash));
            }
        }
    }
}
