using System;
using Microsoft.Win32;

namespace Klasses
{
    /// <summary>
    /// Reads and writes named values under a subkey of a Registry root.
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// The Win32 value of the HKEY_CURRENT_USER root.
        /// </summary>
        public const int HKEY_CURRENT_USER = unchecked((int)0x80000001);

        private int _startKey;
        private string _subKey;

        /// <summary>
        /// Initializes a helper for the subkey of the root that startKey names.
        /// </summary>
        /// <param name="startKey">The Win32 value of the root, such as HKEY_CURRENT_USER.</param>
        /// <param name="subKey">The subkey that holds the values.</param>
        public RegistryHelper(int startKey, string subKey)
        {
            _startKey = startKey;
            _subKey = subKey;
        }

        /// <summary>
        /// Gets a string value.
        /// </summary>
        /// <param name="name">The name of the value.</param>
        /// <param name="emptyIfMissing">Whether a missing value gives "" instead of null.</param>
        public string GetKeyString(string name, bool emptyIfMissing)
        {
            object value = GetValue(name);

            if (value == null)
            {
                return (emptyIfMissing) ? string.Empty : null;
            }

            return value.ToString();
        }

        /// <summary>
        /// Gets an integer value, or defaultValue when it is missing.
        /// </summary>
        public int GetKeyInteger(string name, int defaultValue)
        {
            object value = GetValue(name);

            return (value == null) ? defaultValue : Convert.ToInt32(value);
        }

        /// <summary>
        /// Saves a string value.
        /// </summary>
        public void SetKey(string name, string value)
        {
            SetValue(name, value, RegistryValueKind.String);
        }

        /// <summary>
        /// Saves an integer value.
        /// </summary>
        public void SetKey(string name, int value)
        {
            SetValue(name, value, RegistryValueKind.DWord);
        }

        private object GetValue(string name)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey((RegistryHive)_startKey, RegistryView.Default))
            using (RegistryKey key = root.OpenSubKey(_subKey))
            {
                return (key == null) ? null : key.GetValue(name);
            }
        }

        private void SetValue(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey((RegistryHive)_startKey, RegistryView.Default))
            using (RegistryKey key = root.CreateSubKey(_subKey))
            {
                key.SetValue(name, value, kind);
            }
        }
    }
}
