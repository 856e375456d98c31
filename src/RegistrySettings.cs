using System;

namespace Klasses
{
    /// <summary>
    /// Abstract class meant to be base of an application 
    /// settings class that uses the 
    /// Windows Registry for storing application settings.    
    /// 
    /// <para>Derived classes see class definition for example.</para>
    /// </summary>
    /// <example>
    ///     public class Settings : RegistrySettings
    ///     {
    ///         private string property1 = string.Empty;
    ///         private bool property2 = false;
    /// 
    ///         public string Property1
    ///         {
    ///             get
    ///             {
    ///                 return property1;
    ///             }
    ///             set
    ///             {
    ///                 property1 = value;
    ///             }
    ///         }
    /// 
    ///         public bool Property2
    ///         {
    ///             get
    ///             {
    ///                 return property2;
    ///             }
    ///             set
    ///             {
    ///                 property2 = value;
    ///             }
    ///         }
    /// 
    ///         public override string RegistryKey
    ///         {
    ///             get
    ///             {
    ///                 return "Software\\My\\Reg\\Space";
    ///             }
    ///         }
    /// 
    ///         public override Int32 StartKey
    ///         {
    ///             get
    ///             {
    ///                 return RegistryHelper.HKEY_CURRENT_USER;
    ///             }
    ///         }
    /// 
    ///         public override void Load()
    ///         {
    ///             Property1 = GetKeyString("lastFile");
    ///             Property2 = GetKeyBoolean("wordWrap");
    ///         }
    /// 
    ///         public override void Save()
    ///         {
    ///             SetKeyString("lastFile", Property1);
    ///             SetKeyBoolean("wordWrap", Property2);
    ///         }
    /// 
    ///         public Settings()
    ///             : base()
    ///         {
    ///         }
    ///     }
    /// </example>
    public abstract class RegistrySettings
    {        
        /// <summary>
        /// Override to provide property returning the full key location
        /// to your Registry key space.
        /// </summary>
        public abstract string RegistryKey
        {
            get;
        }

        /// <summary>
        /// Override to provide property returning the root
        /// Registry key.
        /// </summary>
        public abstract int StartKey
        {
            get;
        }

        /// <summary>
        /// Gets called during Load. Override as needed.
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Gets called during Save. Override as needed.
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Gets a string key from the Registry.
        /// </summary>
        /// <param name="key">The name of the Registry key value to retrieve.</param>
        /// <returns>The retrieved value, or an empty string if nothing retrieved.</returns>
        protected string GetKeyString(string key)
        {
            RegistryHelper reg = new RegistryHelper(StartKey, RegistryKey);
            // A new RegistryHelper is made per call, so a changed RegistryKey or StartKey applies
            // to the next read or write.
            return reg.GetKeyString(key, true);
        }

        /// <summary>
        /// Saves a string key to the Registry.
        /// </summary>
        /// <param name="key">The name of the Registry key value to save.</param>
        /// <param name="value">The value to save in the Registry.</param>
        protected void SetKeyString(string key, string value)
        {
            RegistryHelper reg = new RegistryHelper(StartKey, RegistryKey);
            reg.SetKey(key, value);
        }

        /// <summary>
        /// Gets a boolean key from the Registry.
        /// </summary>
        /// <param name="key">The name of the Registry key value to retrieve.</param>
        /// <returns>The retrieved value, or false if nothing retrieved.</returns>
        protected bool GetKeyBoolean(string key)
        {
            return GetKeyBoolean(key, false);
        }

        /// <summary>
        /// Gets a boolean key from the Registry.
        /// </summary>
        /// <param name="key">The name of the Registry key value to retrieve.</param>
        /// <param name="defaultValue">The value returned if nothing retrieved.</param>
        /// <returns>The retrieved value, or <c>defaultValue</c> if nothing retrieved.</returns>
        protected bool GetKeyBoolean(string key, bool defaultValue)
        {
            RegistryHelper reg = new RegistryHelper(StartKey, RegistryKey);
            // Booleans are stored as integers 1 or 0; any stored value other than 1 reads as
            // false.
            return (reg.GetKeyInteger(key, (defaultValue) ? 1 : 0) == 1);
        }

        /// <summary>
        /// Saves a boolean key to the Registry.
        /// </summary>
        /// <param name="key">The name of the Registry key value to save.</param>
        /// <param name="value">The value to save in the Registry.</param>
        protected void SetKeyBoolean(string key, bool value)
        {
            RegistryHelper reg = new RegistryHelper(StartKey, RegistryKey);
            reg.SetKey(key, (value) ? 1 : 0);
        }

        /// <summary>
        /// Simply calls Load, for your convenience.
        /// </summary>
        public RegistrySettings()
        {
            // Load is virtual and runs before the derived constructor, so derived field
            // initializers have run but derived constructor code has not.
            Load();
        }
    }
}
