using Allania.BodyCam.Sync.Engines.Utils;

namespace Allania.BodyCam.Sync.Engines.Security
{
    public static class SecurityEngine
    {
        /// <summary>
        /// Decrypts a setting stored as AesEncrypter's base64 text.
        /// </summary>
        public static string FromBase64Decrypted(string value)
        {
            return AesEncrypter.DecryptUsingCBC(value);
        }
    }
}
