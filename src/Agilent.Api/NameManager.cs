using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Agilent.Api {
    /// <summary>
    /// Maintains mappings between names and addresses.
    /// </summary>
    public class NameManager {
        /// <summary>
        /// Two inverse maps, Address to name and name to Address. Each change updates both while
        /// holding both locks.
        /// </summary>
        private static Catalog _AddressToNameCatalog;
        private static Catalog _NameToAddressCatalog;

        static NameManager() {
            string commonProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            string path = Path.Combine(commonProgramFiles, @"Agilent\Api\RuntimeServices");
            Catalog.CheckDirectory(path);
            // Each map has its own file and mutex GUID.
            _AddressToNameCatalog = new Catalog(new Guid("EE30E249-60DE-47f2-A9A2-B6B12530463E"), Path.Combine(path, "AddressToNameCatalog.bin"));
            _NameToAddressCatalog = new Catalog(new Guid("4141D4B0-F73C-496a-BBAC-8FC52BC82295"), Path.Combine(path, "NameToAddressCatalog.bin"));
        }

        /// <summary>
        /// Always takes the address-to-name lock first. Callers call this before their try, so if
        /// the second lock fails the first is released here.
        /// </summary>
        private static void LockBothCatalogs() {
            _AddressToNameCatalog.Lock();
            try {
                _NameToAddressCatalog.Lock();
            }
            catch {
                _AddressToNameCatalog.Unlock();
                throw;
            }
        }

        /// <summary>
        /// Two separate reads, consistent with each other only because both locks are held.
        /// </summary>
        private static void LoadBothCatalogs(out Hashtable addressToName, out Hashtable nameToAddress) {
            addressToName = _AddressToNameCatalog.Load();
            nameToAddress = _NameToAddressCatalog.Load();
        }

        private static void SaveBothCatalogs(Hashtable addressToName, Hashtable nameToAddress) {
            // Keeps the current address-to-name table so it can be written back if saving the
            // second file fails, keeping the two files in step.
            Hashtable temp = _AddressToNameCatalog.Load();

            _AddressToNameCatalog.Save(addressToName);
            try {
                _NameToAddressCatalog.Save(nameToAddress);
            }
            catch {
                _AddressToNameCatalog.Save(temp);
                throw;
            }
        }

        /// <summary>
        /// Both locks are owned by the calling thread and must be released by it.
        /// </summary>
        private static void UnlockBothCatalogs() {
            _AddressToNameCatalog.Unlock();
            _NameToAddressCatalog.Unlock();
        }

        /// <summary>
        /// Gets the past-registered <see cref = "Agilent.Api.Address" /> for the specified name.
        /// </summary>
        /// <param name="name">The string name for which to retrieve the address.</param>
        /// <return>The past-registered <see cref = "Agilent.Api.Address" /> for the name; <b>null</b> if none.</return>
        public static Address GetAddress(string name) {
            // A name not registered gives null, since the Hashtable indexer returns null for a
            // missing key.
            return (Address)_NameToAddressCatalog[name];
        }

        /// <summary>
        /// Gets the past-registered name for the specified <see cref = "Agilent.Api.Address" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> for which to retrieve the name.</param>
        /// <return>The past-registered name for the address; <b>null</b> if none.</return>
        public static string GetName(Address address) {
            // Lookup uses Address.Equals and GetHashCode, so an equal address with its children in
            // another order finds the same name.
            return (string)_AddressToNameCatalog[address];
        }

        /// <summary>
        /// Registers a new name and <see cref = "Agilent.Api.Address" /> in the name catalog.
        /// </summary>
        /// <param name="name">The string name.</param>
        /// <param name="address">The <see cref = "Agilent.Api.Address" />.</param>
        /// <exception cref = "T:System.ArgumentException">The string name or the address already exists in the catalog.</exception>
        /// <see cref = "Agilent.Api.NameManager.Deregister" />
        /// <see cref = "Agilent.Api.NameManager.Rename" />
        public static void Register(string name, Address address) {
            LockBothCatalogs();
            try {
                Hashtable addressToName, nameToAddress;
                LoadBothCatalogs(out addressToName, out nameToAddress);

                // Both checks run before anything changes, so a rejected call leaves both files as
                // they were.
                if (nameToAddress.Contains(name)) {
                    throw new ArgumentException("Name already exists", "name");
                }

                if (addressToName.Contains(address)) {
                    throw new ArgumentException("Address already has a name", "address");
                }

                addressToName[address] = name;
                nameToAddress[name] = address;
                SaveBothCatalogs(addressToName, nameToAddress);
            }
            finally {
                UnlockBothCatalogs();
            }
        }

        /// <summary>
        /// Removes an entry from the name catalog.
        /// </summary>
        /// <param name="name">The string name.</param>
        /// <see cref = "Agilent.Api.NameManager.Register" />
        /// <see cref = "Agilent.Api.NameManager.Rename" />
        public static void Deregister(string name) {
            LockBothCatalogs();
            try {
                Hashtable addressToName, nameToAddress;
                LoadBothCatalogs(out addressToName, out nameToAddress);

                if (nameToAddress.Contains(name)) {
                    // The address entry is found through the name, so it has to be removed before
                    // the name entry. An unknown name changes nothing.
                    addressToName.Remove(nameToAddress[name]);
                    nameToAddress.Remove(name);
                    SaveBothCatalogs(addressToName, nameToAddress);
                }
            }
            finally {
                UnlockBothCatalogs();
            }
        }

        /// <summary>
        /// Renames an existing name in the name catalog.
        /// </summary>
        /// <param name="oldName">The existing string name.</param>
        /// <param name="newName">The new string name.</param>
        /// <exception cref = "T:System.ArgumentException">The old string name does not exist or the new string name already exists.</exception>
        /// <see cref = "Agilent.Api.NameManager.Register" />
        /// <see cref = "Agilent.Api.NameManager.Deregister" />
        public static void Rename(string oldName, string newName) {
            LockBothCatalogs();
            try {
                Hashtable addressToName, nameToAddress;
                LoadBothCatalogs(out addressToName, out nameToAddress);

                // Renaming a name to itself fails the second check, because the new name already
                // exists.
                if (!nameToAddress.Contains(oldName)) {
                    throw new ArgumentException("Name not found", "oldName");
                }

                if (nameToAddress.Contains(newName)) {
                    throw new ArgumentException("Name already exists", "newName");
                }

                Address address = (Address)nameToAddress[oldName];
                // The address keeps its key; only its name value changes.
                addressToName[address] = newName;
                nameToAddress.Remove(oldName);
                // Add cannot hit an existing key here, since the check above ruled that out.
                nameToAddress.Add(newName, address);
                SaveBothCatalogs(addressToName, nameToAddress);
            }
            finally {
                UnlockBothCatalogs();
            }
        }
    }
}
