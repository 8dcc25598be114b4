/*
 * Stores configuration values as named values under one subkey of HKEY_LOCAL_MACHINE. Read opens
 * the subkey read-only and throws if it is absent. TryRead wraps Read and reports missing,
 * non-string or unreadable values as false. Write creates the subkey when needed and overwrites
 * the named value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DALROTO.Middleware.GlobalConfigurationManager.ConfigurationParser
{
    internal class RegistryConfigurationManager : IConfigurationParser
    {
        /// <summary>
        /// Path relative to HKEY_LOCAL_MACHINE; writing there normally needs administrator rights.
        /// </summary>
        public const string _parentKey = @"SOFTWARE\Allania Enterprises";

        public string Read(string key)
        {
            try
            {
                using (var registry = Registry.LocalMachine.OpenSubKey(_parentKey))
                {
                    if (registry == null)
                    {
                        throw new KeyNotFoundException();
                    }

                    // Null when the value is absent or not stored as a string, for example a
                    // DWORD.
                    return registry.GetValue(key) as string;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool TryRead(string key, out string value)
        {
            try
            {
                value = Read(key);
                return value != null;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        public void Write(string key, string value)
        {
            try
            {
                using (var registry = Registry.LocalMachine.CreateSubKey(_parentKey))
                {
                    if (registry == null)
                    {
                        throw new KeyNotFoundException(); 
                    }

                    registry.SetValue(key, value);
                    registry.Close();
                }
            }
            catch(UnauthorizedAccessException ex)
            {
                // Only access-denied errors reach the caller; any other write failure is ignored.
                throw ex;
            }
            catch (Exception)
            {
            }
        }
    }
}
