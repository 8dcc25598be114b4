/*
 * Checks the encrypted configuration string's round trip through ConfigurationManager. Encrypt
 * builds a string in the format the manager accepts. The first test saves it, finds it unchanged
 * in the registry and reads it back as a typed ExtractorConfiguration. The other two expect a
 * changed checksum or an empty string to give no configuration. The Registry collection keeps
 * these tests from running in parallel with others in that collection.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Allania.BodyCam.Sync.Models;
using DALROTO.Middleware.GlobalConfigurationManager.Configuration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace AllaniaBodyCamSync.Tests
{
    [Collection("Registry")]
    public class ConfigurationTests
    {
        /// <summary>
        /// The configuration format: base64 of SHA-256(contents) + contents, where contents is the
        /// 16-character password and the AES-CBC text encrypted with it.
        /// </summary>
        internal static string Encrypt(string json, string password = "0123456789ABCDEF")
        {
            using (var aes = Aes.Create())
            {
                // The 16-character default password gives a 16-byte key, so AES-128; a password of
                // another byte length makes the Key setter throw.
                aes.Key = Encoding.UTF8.GetBytes(password);
                aes.IV = Encoding.UTF8.GetBytes("AES_IV_PLACEHOLD");
                aes.Padding = PaddingMode.ANSIX923;
                var plain = Encoding.UTF8.GetBytes(json);
                var cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // The password goes into the contents in clear text ahead of the base64 cipher
                // text, so the checksum covers both.
                var contents = Encoding.UTF8.GetBytes(password + Convert.ToBase64String(cipher));
                using (var sha = SHA256.Create())
                {
                    // The 32-byte hash comes first, then the contents, and the whole is base64
                    // encoded once more.
                    return Convert.ToBase64String(sha.ComputeHash(contents).Concat(contents).ToArray());
                }
            }
        }

        /// <summary>
        /// The path written here as "\\\\recordings" is the JSON text \\recordings, which
        /// deserializes to \recordings, the value asserted below.
        /// </summary>
        private const string Json = "{\"FileSystemSetting\":{\"IpAddress\":\"127.0.0.1\",\"Path\":\"\\\\recordings\",\"Username\":\"sync\",\"Password\":\"secret\"}}";

        [Fact]
        public void Configuration_is_saved_validated_and_read_back_typed()
        {
            var manager = new ConfigurationManager();
            var configuration = Encrypt(Json);

            Assert.True(manager.IsValidConfigurationString(configuration));
            manager.SaveConfiguration(configuration);

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Allania Enterprises"))
            {
                // The saved string is expected under HKLM SOFTWARE\Allania Enterprises as
                // ConnectionString, byte for byte, so the test needs write access to HKLM.
                Assert.Equal(configuration, key.GetValue("ConnectionString"));
            }
            // The parameterless overload reads the stored registry value, as the read after the
            // tampered save below also relies on.
            var read = manager.GetConfiguration<ExtractorConfiguration>();
            Assert.Equal("127.0.0.1", read.FileSystemSetting.IpAddress);
            Assert.Equal("\\recordings", read.FileSystemSetting.Path);
            Assert.Equal("secret", read.FileSystemSetting.Password);
        }

        [Fact]
        public void A_wrong_checksum_is_invalid_and_gives_no_configuration()
        {
            var manager = new ConfigurationManager();
            var bytes = Convert.FromBase64String(Encrypt(Json));
            // Flipping the first byte changes only the stored hash, so contents and cipher stay
            // intact and only the checksum comparison fails.
            bytes[0] ^= 0xFF;
            var tampered = Convert.ToBase64String(bytes);

            Assert.False(manager.IsValidConfigurationString(tampered));
            // Saving an invalid string is expected not to throw; the failure only shows when the
            // typed read returns null.
            manager.SaveConfiguration(tampered);
            Assert.Null(manager.GetConfiguration<ExtractorConfiguration>());
        }

        [Fact]
        public void An_empty_string_gives_default_and_cannot_be_saved()
        {
            var manager = new ConfigurationManager();
            // An empty string reads as null and is invalid, but saving it throws
            // ArgumentNullException.
            Assert.Null(manager.GetConfiguration<ExtractorConfiguration>(""));
            Assert.False(manager.IsValidConfigurationString(""));
            Assert.Throws<ArgumentNullException>(() => manager.SaveConfiguration(""));
        }
    }
}
