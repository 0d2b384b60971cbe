using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Agilent.Api {
    /// <summary>
    /// The DiscoveryManager provides a mechanism for runtime services to discover and share addresses of resources they manage.
    /// </summary>
    public class DiscoveryManager {
        /// <summary>
        /// Maps a type name string to an ArrayList of addresses of that type.
        /// </summary>
        private static Catalog _Catalog;
        private static string _CatalogPath;

        static DiscoveryManager() {
            // The folder is under Common Program Files, so every process on the machine uses the
            // same files.
            _CatalogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Agilent\Api\RuntimeServices");
            Catalog.CheckDirectory(_CatalogPath);
            // Every process must use this same GUID to share the lock on this file.
            _Catalog = new Catalog(new Guid("DF0F9539-BB66-4e4e-9CF6-94D2CF21DA1F"), Path.Combine(_CatalogPath, @"AddressCatalog.bin"));
        }

        /// <summary>
        /// Removes the specified <see cref = "Agilent.Api.Address" /> from the catalog of advertised <see cref = "Agilent.Api.AtomicResource" /> 
        /// objects.    
        /// </summary>        
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> to remove.</param>
        public static void DeregisterAddress(Address address) {
            // The lock is held from load through save so changes from other processes are not
            // overwritten; Load and Save re-enter it.
            _Catalog.Lock();
            try {
                Hashtable catalog = _Catalog.Load();
                // Keys use the simple type Name, so two address types with the same name in
                // different namespaces share one list.
                string key = address.GetType().Name;

                if (catalog.Contains(key)) {
                    ArrayList addresses = (ArrayList)catalog[key];

                    // Matches by Address.Equals and removes only the first equal entry. An unknown
                    // address is ignored and nothing is saved.
                    if (addresses.Contains(address)) {
                        addresses.Remove(address);
                        _Catalog.Save(catalog);
                    }
                }
            }
            finally {
                _Catalog.Unlock();
            }
        }

        /// <summary>
        /// Returns a list of the <see cref = "Agilent.Api.Address" /> objects of the specified type    
        /// and does not guarantee that a given address is valid, since only local addresses are
        /// stored.  For example, an SocketResourceProvider may supply an SocketAddress that
        /// is valid in a different machine.  GetAddressList() returns all SocketAddress objects.
        /// It does not return only those SocketAddress objects that were supplied by the
        /// local machine's SocketResourceProvider.
        /// </summary>
        /// <param name="type">The <see cref = "System.Type" /> of address.</param>
        /// <return>A list of <see cref = "Agilent.Api.Address" /> objects.</return>
        public static AddressList GetAddressList(Type type) {
            // The result is a copy, so callers' changes never reach the catalog. A type with
            // nothing registered gives an empty list.
            AddressList addressList = new AddressList();

            _Catalog.Lock();
            try {
                Hashtable catalog = _Catalog.Load();
                string key = type.Name;

                if (catalog.Contains(key)) {
                    ArrayList addresses = (ArrayList)catalog[key];

                    foreach (Address address in addresses) {
                        addressList.Add(address);
                    }
                }
            }
            finally {
                _Catalog.Unlock();
            }

            return addressList;
        }

        /// <summary>
        /// Determines whether the specified <see cref = "Agilent.Api.Address" /> has been registered in the catalog of advertised <see cref = "Agilent.Api.AtomicResource" /> 
        /// objects.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> to locate in the catalog.</param>
        /// <return>
        /// <b>true</b> if <paramref name="address" /> is registered in the catalog; otherwise, <b>false</b>.
        /// </return>
        /// <see cref = "Agilent.Api.DiscoveryManager.RegisterAddress" />
        public static bool IsRegistered(Address address) {
            // Reads the whole catalog from disk on every call.
            AddressList addressList = GetAddressList(address.GetType());
            return addressList.Contains(address);
        }

        /// <summary>
        /// Adds the specified <see cref = "Agilent.Api.Address" /> to the catalog of advertised <see cref = "Agilent.Api.AtomicResource" /> 
        /// objects.    
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> object to be added.</param>
        /// <exception cref = "T:System.ApplicationException">An entry for the specified <see cref = "Agilent.Api.Address" /> already exists in the catalog.</exception>
        /// <see cref = "Agilent.Api.DiscoveryManager.DeregisterAddress" />
        public static void RegisterAddress(Address address) {
            _Catalog.Lock();
            try {
                Hashtable catalog = _Catalog.Load();
                ArrayList addresses;

                string key = address.GetType().Name;
                if (catalog.Contains(key)) {
                    addresses = (ArrayList)catalog[key];
                }
                else {
                    // The new list only reaches the file through the Save below, so a thrown
                    // duplicate leaves the file unchanged.
                    catalog[key] = addresses = new ArrayList();
                }

                if (addresses.Contains(address)) {
                    // Thrown inside try, so the finally still unlocks.
                    throw new ApplicationException("The discovery manager already has an entry for this address.");
                }

                addresses.Add(address);
                _Catalog.Save(catalog);
            }
            finally {
                _Catalog.Unlock();
            }
        }

        /// <summary>
        /// Merges the older catalog file, which is keyed by Type, into the current one, which is
        /// keyed by type name, and then deletes it. Does nothing if the old file is absent.
        /// </summary>
        public static void ConvertAddressList() {
            string path = Path.Combine(_CatalogPath, @"DiscoveryCatalog.bin");
            if (!File.Exists(path)) {
                return;
            }

            // The old file has its own mutex GUID, which other users of that file must share.
            Catalog oldCatalog = new Catalog(new Guid("CFD6C224-8B6F-427e-9508-777CC0B9A9D5"), path);
            // Both catalogs are locked, current first, so neither changes during the merge.
            _Catalog.Lock();
            oldCatalog.Lock();
            try {
                Hashtable newCatalog = _Catalog.Load();
                Hashtable oldAddresses = oldCatalog.Load();
                foreach (DictionaryEntry entry in oldAddresses) {
                    // Old keys are Type objects and are turned into Name to match the current
                    // keying.
                    string key = ((Type)entry.Key).Name;
                    ArrayList value = (ArrayList)entry.Value;

                    ArrayList newAddresses;
                    if (newCatalog.Contains(key)) {
                        newAddresses = (ArrayList)newCatalog[key];
                    }
                    else {
                        newCatalog[key] = newAddresses = new ArrayList();
                    }

                    foreach (Address address in value) {
                        // Added without a duplicate check, so an address found in both files ends
                        // up listed twice.
                        newAddresses.Add(address);
                    }
                }

                _Catalog.Save(newCatalog);
            }
            finally {
                _Catalog.Unlock();
                oldCatalog.Unlock();
            }

            // Outside the try, so the old file is deleted only after the merged catalog was saved
            // without an exception.
            File.Delete(path);
        }
    }
}
