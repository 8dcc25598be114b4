/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with ANSI X9.23 padding, turning text, IV
 * and key into bytes as UTF-8. Overloads without an IV and key use the class constants, and the
 * string forms carry the cipher bytes as Base64. Where a method catches, it logs the error with
 * its stack trace and rethrows a plain Exception holding that text, so the original exception type
 * does not reach the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Allania.BodyCam.Sync.Engines.Utils
{
    using Log4Net = Allania.BodyCam.Sync.Engines.Log4Net.Log4NetEngine;

    public static class AesEncrypter
    {
        // 16 character string size
        private const string AES_IV = @"AES_IV_PLACEHOLD";
        // 16 character string size
        private const string AES_KEY = @"AES_KEYPLACEHOLD";

        public static byte[] EncryptToBytesUsingCBC(string toEncrypt)
        {
            return EncryptToBytesUsingCBC(toEncrypt, AES_IV, AES_KEY);
        }
        /// <summary>
        /// 128 bit AES using a 128 bit key, a CBC block cipher mode and an ANSIX923 padding mode.
        /// </summary>
        /// <param name="toEncrypt">unencrypted Text</param>
        /// <returns>encrypted bytes</returns>
        public static byte[] EncryptToBytesUsingCBC(string toEncrypt, string AesIV ,string AesKey)
        {
            Log4Net.WriteLog4Net(Log4Net.LogType.Info, "prepare --> EncryptToBytesUsingCBC");
            byte[] toEncryptBytes = Encoding.UTF8.GetBytes(toEncrypt);
            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            {
                aes.BlockSize = 128;
                aes.KeySize = 128;
                // The IV must be exactly 16 bytes to match the block size; the Key setter accepts
                // 16, 24 or 32 bytes and resets KeySize to match, overriding the 128 set above.
                aes.IV = Encoding.UTF8.GetBytes(AesIV);
                aes.Key = Encoding.UTF8.GetBytes(AesKey);
                aes.Mode = CipherMode.CBC;
                // ANSI X9.23 pads with zero bytes and a final length byte and always adds at least
                // one byte: 5 input bytes give 16 cipher bytes, 16 give 32, and empty text gives
                // 16.
                aes.Padding = PaddingMode.ANSIX923;

                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    Log4Net.WriteLog4Net(Log4Net.LogType.Info, "pass --> EncryptToBytesUsingCBC");
                    return encryptor.TransformFinalBlock(toEncryptBytes, 0, toEncryptBytes.Length);
                }
            }
        }
        /// <summary>
        /// 128 bit AES using a 128 bit key, a CBC block cipher mode and an ANSIX923 padding mode.
        /// </summary>
        /// <param name="toEncrypt">unencrypted Text</param>
        /// <returns>encrypted Text (Base64 encoded)</returns>
        public static string EncryptUsingCBC(string toEncrypt)
        {
            try
            {
                return Convert.ToBase64String(EncryptToBytesUsingCBC(toEncrypt, AES_IV, AES_KEY));
            }
            catch (Exception e)
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Error, "Error EncryptUsingCBC " + e.Message + e.StackTrace);
                throw new Exception(e.Message + e.StackTrace);
            }

        }
        /// <summary>
        /// 128 bit AES using a 128 bit key, a CBC block cipher mode and an ANSIX923 padding mode.
        /// </summary>
        public static string EncryptUsingCBC(string toEncrypt, string AesIV, string AesKey)
        {
            return Convert.ToBase64String(EncryptToBytesUsingCBC(toEncrypt, AesIV, AesKey));
        }
        /// <summary>
        /// Invalid Base64 throws straight from FromBase64String here, without the logging and
        /// rewrapping done by the three-argument overload.
        /// </summary>
        public static string DecryptUsingCBC(string toDecrypt)
        {
            return DecryptToBytesUsingCBC(Convert.FromBase64String(toDecrypt), AES_IV, AES_KEY);
        }
        public static string DecryptToBytesUsingCBC(byte[] toDecrypt,string AesIV, string AesKey)
        {
            try
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Info, "prepare --> DecryptToBytesUsingCBC");
                using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    aes.BlockSize = 128;
                    aes.KeySize = 128;
                    aes.IV = Encoding.UTF8.GetBytes(AesIV);
                    aes.Key = Encoding.UTF8.GetBytes(AesKey);
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.ANSIX923;

                    using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                    {
                        // Throws when the input length is not a multiple of 16 or the padding
                        // fails its check, as can follow a wrong key or IV; the catch below logs
                        // and rewraps the error.
                        byte[] r = decryptor.TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);
                        Log4Net.WriteLog4Net(Log4Net.LogType.Info, "pass --> DecryptToBytesUsingCBC");
                        return Encoding.UTF8.GetString(r);
                    }
                }
            }
            catch (Exception e)
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Error, "Error  DecryptToBytesUsingCBC " + e.Message + e.StackTrace);
                throw new Exception(e.Message + e.StackTrace);
            }
        }
        public static string DecryptUsingCBC(string toDecrypt, string AesIV, string AesKey)
        {
            try
            {
                return DecryptToBytesUsingCBC(Convert.FromBase64String(toDecrypt), AesIV, AesKey);
            }
            catch (Exception e)
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Error, "Error DecryptUsingCBC " + e.Message + e.StackTrace);
                throw new Exception(e.Message + e.StackTrace);
            }
        }
    }
}
