/*
 * Tests how Utilities reads the install folder and image file paths from a registry key under
 * LocalMachine. The static constructor points the registry at a local folder before any test runs.
 * Each test's constructor deletes the key, so every test starts without it.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Agilent.Api.Tests {
    /// <summary>
    /// Reads the N8241A keys that each test writes into a registry of the tests' own folder; the tests of one class run one at a time.
    /// </summary>
    public class UtilitiesTests {
        private const string N8241AKey = @"SOFTWARE\Agilent\N8241A";

        static UtilitiesTests() {
            string path = Path.GetFullPath("Registry");
            // This is set in the static constructor so it is in place before any instance
            // constructor touches the registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
        }

        public UtilitiesTests() {
            // false stops the call from throwing when the key is absent, as it is on a first run.
            Registry.LocalMachine.DeleteSubKeyTree(N8241AKey, false);
        }

        [Fact]
        public void ReadsInstallDirAndImagePaths() {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(N8241AKey)) {
                key.SetValue("InstallDir", "/opt/n8241a/");
                using (RegistryKey images = key.CreateSubKey("Images")) {
                    images.SetValue("Default", "default.bin");
                    images.SetValue("MfgTest", "mfg.bin");
                }
            }

            Assert.Equal("/opt/n8241a/", Utilities.InstallDir);
            // The path is the install folder followed by the Images value, so default.bin under
            // the folder set above gives that folder plus default.bin.
            Assert.Equal("/opt/n8241a/default.bin", Utilities.U2ImagePath(Utilities.U2ImageEnum.Default));
            Assert.Equal("/opt/n8241a/mfg.bin", Utilities.U2ImagePath(Utilities.U2ImageEnum.ManufacturingTest));
            // The ManufacturingTest member reads the MfgTest value, which the string overload
            // reads by name.
            Assert.Equal("/opt/n8241a/mfg.bin", Utilities.U2ImagePath("MfgTest"));
            // An image with no value under Images gives null.
            Assert.Null(Utilities.U2ImagePath(Utilities.U2ImageEnum.GeneralTest));
        }

        [Fact]
        public void GivesNullWhereKeyOrValueIsMissing() {
            Assert.Null(Utilities.InstallDir);
            Assert.Null(Utilities.U2ImagePath("Default"));

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(N8241AKey)) {
                key.CreateSubKey("Images").SetValue("Default", "default.bin");
                // An image value without InstallDir still gives null.
                Assert.Null(Utilities.InstallDir);
                Assert.Null(Utilities.U2ImagePath("Default"));

                key.SetValue("InstallDir", "/opt/n8241a/");
                key.DeleteSubKeyTree("Images");
                // InstallDir without the Images subkey also gives null.
                Assert.Null(Utilities.U2ImagePath("Default"));
            }
        }
    }
}
