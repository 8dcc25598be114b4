/*
 * Loads a typed configuration object from one stored string. The parser returns the value under a
 * fixed key, AesDecryption checks and decrypts it, and Json.NET maps the resulting JSON onto T.
 * Without arguments the registry parser is used. SaveConfiguration stores the caller's string
 * unchanged under the same key, so it reads back only if it is already in that encrypted form.
 */
using System;
using Newtonsoft.Json;
using DALROTO.Middleware.GlobalConfigurationManager.ConfigurationParser;
using DALROTO.Middleware.GlobalConfigurationManager.Securities;

namespace DALROTO.Middleware.GlobalConfigurationManager.Configuration
{
    public class ConfigurationManager : IConfigurationManager
    {
        /// <summary>
        /// Value name under which the encrypted string is both read and written.
        /// </summary>
        private const string _configurationKey = "ConnectionString";
        
        private readonly IConfigurationParser _configurationParser;

        public ConfigurationManager():this(new RegistryConfigurationManager())
        {
        }

        public ConfigurationManager(IConfigurationParser configurationParser)
        {
            _configurationParser = configurationParser;
        }

        public T GetConfiguration<T>()
        {
            try
            {
                // Any exception from reading, decrypting or deserializing is caught below and
                // yields default(T).
                var connectionString = _configurationParser.Read(_configurationKey);
                return GetConfiguration<T>(connectionString);
            }
            catch(Exception)
            {
            }

            return default(T);
        }

        public T GetConfiguration<T>(string globalConfigurationString)
        {
            if (string.IsNullOrEmpty(globalConfigurationString))
            {
                return default(T);
            }

            var aesDecryption = new AesDecryption();
            var decryptText = aesDecryption.DecryptText(globalConfigurationString);
            // Null means the embedded checksum did not match or the blob could not be split into
            // its parts.
            if (string.IsNullOrEmpty(decryptText))
            {
                throw new Exception("globalConfigurationString is invalid format.");
            }

            return JsonConvert.DeserializeObject<T>(decryptText);
        }

        public void SaveConfiguration(string globalConfiguration)
        {
            if (string.IsNullOrEmpty(globalConfiguration))
            {
                throw new ArgumentNullException("globalConfiguration cannot be null.");
            }

            _configurationParser.Write(_configurationKey,globalConfiguration);
        }

        public bool IsValidConfigurationString(string globalConfiguration)
        {
            var aesDecryption = new AesDecryption();
            return aesDecryption.IsValidContents(globalConfiguration);
        }
    }
}
