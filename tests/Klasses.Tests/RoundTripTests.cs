/*
 * Round-trips text through StringRoutines.Encrypt and Decrypt. It also round-trips settings
 * through a RegistrySettings subclass, writing them to the current user's registry hive and
 * reading them back.
 */
using System;
using Klasses;
using Xunit;

namespace Klasses.Tests
{
    public class RoundTripTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            // Decrypt must be given the same first two arguments as Encrypt to get the text back.
            string secret = StringRoutines.Encrypt("twelve chars", "four", "Proofs and algorithms");

            Assert.NotEqual("Proofs and algorithms", secret);
            Assert.Equal("Proofs and algorithms", StringRoutines.Decrypt("twelve chars", "four", secret));
        }

        /// <summary>
        /// Maps two fields to named values under RegistryKey. Load and Save must use the same value
        /// names for a round trip to work.
        /// </summary>
        private class Settings : RegistrySettings
        {
            public string LastFile;
            public bool WordWrap;

            public override string RegistryKey
            {
                get { return "Software\\KlassesTests\\Settings"; }
            }

            public override int StartKey
            {
                get { return RegistryHelper.HKEY_CURRENT_USER; }
            }

            public override void Load()
            {
                LastFile = GetKeyString("lastFile");
                WordWrap = GetKeyBoolean("wordWrap");
            }

            public override void Save()
            {
                SetKeyString("lastFile", LastFile);
                SetKeyBoolean("wordWrap", WordWrap);
            }
        }

        [Fact]
        public void RegistrySettingsSavesAndLoadsBack()
        {
            // Deleting the test subtree first (false means no error if it is absent) leaves no
            // stored values. Missing values then read back as an empty string and false.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\KlassesTests", false);
            Settings settings = new Settings();
            Assert.Equal("", settings.LastFile);
            Assert.False(settings.WordWrap);

            settings.LastFile = "/tmp/notes.txt";
            settings.WordWrap = true;
            settings.Save();

            // The new instance already shows the saved values without an explicit Load call, so
            // construction itself reads the registry.
            Settings loaded = new Settings();
            Assert.Equal("/tmp/notes.txt", loaded.LastFile);
            Assert.True(loaded.WordWrap);
        }
    }
}
