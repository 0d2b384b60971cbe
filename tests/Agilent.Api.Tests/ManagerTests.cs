/*
 * Exercises three static catalogs keyed by address: the discovery list of registered addresses,
 * the two-way map between names and addresses, and the per-address store of keyed values. One test
 * writes a legacy discovery file with BinaryFormatter into the common program files folder. It
 * expects ConvertAddressList to merge that file's entries into the current catalog and then delete
 * it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Agilent.Api.Tests {
    /// <summary>
    /// The catalogs stay between runs, so each test makes addresses and names of its own.
    /// </summary>
    public class ManagerTests {
        [Fact]
        public void DiscoveryRegistersListsAndDeregistersAddresses() {
            TestAddress first = TestAddress.New();
            TestAddress second = TestAddress.New();

            DiscoveryManager.RegisterAddress(first);
            DiscoveryManager.RegisterAddress(second);
            AddressList addresses = DiscoveryManager.GetAddressList(typeof(TestAddress));
            Assert.True(addresses.Contains(first) && addresses.Contains(second));
            Assert.True(DiscoveryManager.IsRegistered(first));
            // An OtherAddress with the same children counts as a different address, so a listing
            // by type must not find it.
            Assert.False(DiscoveryManager.GetAddressList(typeof(OtherAddress)).Contains(new OtherAddress(first.Children)));
            // A new TestAddress equal to a registered one is refused, so callers check
            // IsRegistered first.
            Assert.Throws<ApplicationException>(delegate() { DiscoveryManager.RegisterAddress(new TestAddress(first.Children)); });

            // Deregistering removes only the given address and leaves the second one registered.
            DiscoveryManager.DeregisterAddress(first);
            Assert.False(DiscoveryManager.IsRegistered(first));
            Assert.True(DiscoveryManager.IsRegistered(second));
        }

        [Fact]
        public void ConvertAddressListMergesTheLegacyCatalogAndDeletesIt() {
            TestAddress registered = TestAddress.New();
            TestAddress legacy = TestAddress.New();
            DiscoveryManager.RegisterAddress(registered);

            Hashtable oldCatalog = new Hashtable();
            // The legacy format maps each address type to an ArrayList of its addresses.
            oldCatalog[typeof(TestAddress)] = new ArrayList(new object[] { legacy });
            // This is the file the conversion reads, so the test needs write access to that shared
            // folder.
            string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Agilent\Api\RuntimeServices"), "DiscoveryCatalog.bin");
            using (Stream stream = File.Create(path)) {
                new BinaryFormatter().Serialize(stream, oldCatalog);
            }

            // Both the legacy entry and the one registered beforehand must be present afterwards,
            // so the conversion adds to the catalog instead of replacing it.
            DiscoveryManager.ConvertAddressList();
            Assert.True(DiscoveryManager.IsRegistered(legacy));
            Assert.True(DiscoveryManager.IsRegistered(registered));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void NameManagerKeepsNamesAndAddressesInStep() {
            TestAddress address = TestAddress.New();
            string name = "name " + Guid.NewGuid();

            NameManager.Register(name, address);
            Assert.Equal(name, NameManager.GetName(address));
            Assert.Equal(address, NameManager.GetAddress(name));
            // A name in use cannot be given to a second address.
            Assert.Throws<ArgumentException>(delegate() { NameManager.Register(name, TestAddress.New()); });
            // An address that already has a name cannot take another, which keeps names and
            // addresses one to one.
            Assert.Throws<ArgumentException>(delegate() { NameManager.Register(name + " other", address); });

            // Rename frees the old name and moves the address to the new one in both directions of
            // the map.
            NameManager.Rename(name, name + " renamed");
            Assert.Null(NameManager.GetAddress(name));
            Assert.Equal(address, NameManager.GetAddress(name + " renamed"));
            Assert.Equal(name + " renamed", NameManager.GetName(address));
            // The old name is no longer registered, so renaming from it throws.
            Assert.Throws<ArgumentException>(delegate() { NameManager.Rename(name, name + " other"); });

            TestAddress other = TestAddress.New();
            NameManager.Register(name, other);
            // Renaming onto a name that is already taken throws, here the renamed entry from
            // above.
            Assert.Throws<ArgumentException>(delegate() { NameManager.Rename(name, name + " renamed"); });

            // Deregistering by name clears both directions for that entry and leaves the reused
            // first name pointing at other.
            NameManager.Deregister(name + " renamed");
            Assert.Null(NameManager.GetAddress(name + " renamed"));
            Assert.Null(NameManager.GetName(address));
            Assert.Equal(other, NameManager.GetAddress(name));
        }

        [Fact]
        public void PropertiesAreKeptPerAddressAndKey() {
            TestAddress address = TestAddress.New();
            TestAddress other = TestAddress.New();

            // Values may be any object, so a string and a boxed int are both stored and read back
            // equal.
            PropertiesManager.SetValue(address, "model", "N8241A");
            PropertiesManager.SetValue(address, "slot", 3);
            PropertiesManager.SetValue(other, "model", "N8242A");
            Assert.Equal("N8241A", PropertiesManager.GetValue(address, "model"));
            Assert.Equal(3, PropertiesManager.GetValue(address, "slot"));
            // A key that was never set reads as null instead of throwing.
            Assert.Null(PropertiesManager.GetValue(address, "serial"));

            PropertiesManager.Remove(address, "model");
            Assert.Null(PropertiesManager.GetValue(address, "model"));
            Assert.Equal(3, PropertiesManager.GetValue(address, "slot"));

            // The one-argument Remove drops every key of this address and leaves other addresses
            // untouched.
            PropertiesManager.Remove(address);
            Assert.Null(PropertiesManager.GetValue(address, "slot"));
            Assert.Equal("N8242A", PropertiesManager.GetValue(other, "model"));
        }

        [Fact]
        public void PropertiesRefuseNullArguments() {
            TestAddress address = TestAddress.New();

            // Passing a name to Assert.Throws also checks ParamName, and a null value is refused
            // instead of removing the key.
            Assert.Throws<ArgumentNullException>("address", delegate() { PropertiesManager.SetValue(null, "key", "value"); });
            Assert.Throws<ArgumentNullException>("key", delegate() { PropertiesManager.SetValue(address, null, "value"); });
            Assert.Throws<ArgumentNullException>("value", delegate() { PropertiesManager.SetValue(address, "key", null); });
            Assert.Throws<ArgumentNullException>("address", delegate() { PropertiesManager.GetValue(null, "key"); });
            Assert.Throws<ArgumentNullException>("key", delegate() { PropertiesManager.GetValue(address, null); });
            Assert.Throws<ArgumentNullException>("address", delegate() { PropertiesManager.Remove(null); });
            Assert.Throws<ArgumentNullException>("key", delegate() { PropertiesManager.Remove(address, null); });
        }
    }
}
