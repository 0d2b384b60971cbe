using System;
using System.Collections;

namespace Agilent.Api {
    /// <summary>
    /// Keeps a table of key/value pairs for each address in one catalog file. Keys and values are
    /// saved with BinaryFormatter, so they must be serializable.
    /// </summary>
    public class PropertiesManager {
        private static Catalog _Catalog;

        static PropertiesManager() {
            string commonProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            string path = System.IO.Path.Combine(commonProgramFiles, @"Agilent\Api\RuntimeServices");
            Catalog.CheckDirectory(path);
            // Uses its own file and mutex GUID.
            _Catalog = new Catalog(new Guid("A61EC1EF-1FD6-4de6-AA23-64F3E1418021"), System.IO.Path.Combine(path, "AddressToPropertiesCatalog.bin"));
        }

        /// <summary>
        /// Sets a value stored with the given parameters.
        /// </summary>
        /// <param name="address">
        /// Address that this value will be associated with.
        /// </param>
        /// <param name="key">
        /// key of this value.
        /// </param>
        /// <param name="value">
        /// value to store in the dictionary.
        /// </param>
        public static void SetValue(Address address, object key, object value) {
            if (address == null) {
                throw new System.ArgumentNullException("address");
            }
            if (key == null) {
                throw new System.ArgumentNullException("key");
            }
            // Null values are refused, so a null from GetValue always means nothing is stored.
            if (value == null) {
                throw new System.ArgumentNullException("value");
            }

            _Catalog.Lock();
            try {
                Hashtable catalog = _Catalog.Load();
                Hashtable properties = null;
                // A missing entry, or one that is not a Hashtable, is replaced with a new empty
                // table.
                if (catalog[address] is Hashtable) {
                    properties = (Hashtable)catalog[address];
                }
                else {
                    properties = new Hashtable();
                    catalog[address] = properties;
                }
                properties[key] = value;
                _Catalog.Save(catalog);
            }
            finally {
                _Catalog.Unlock();
            }
        }

        /// <summary>
        /// Gets a value stored with the given parameters.
        /// </summary>
        /// <param name="address">
        /// Address that this value is associated with.
        /// </param>
        /// <param name="key">
        /// key of this value.
        /// </param>
        /// <returns>
        /// The stored object.  Returns null if no value is stored.
        /// </returns>
        public static object GetValue(Address address, object key) {
            if (address == null) {
                throw new System.ArgumentNullException("address");
            }
            if (key == null) {
                throw new System.ArgumentNullException("key");
            }

            object value = null;
            // Reads without the outer lock; Load locks for the read itself.
            Hashtable catalog = _Catalog.Load();
            if (catalog[address] is Hashtable) {
                Hashtable properties = (Hashtable)catalog[address];
                value = properties[key];
            }
            return value;
        }

        /// <summary>
        /// Removes all properties for a given address.
        /// </summary>
        /// <param name="address">
        /// Address that this value is associated with.
        /// </param>
        public static void Remove(Address address) {
            if (address == null) {
                throw new System.ArgumentNullException("address");
            }

            _Catalog.Lock();
            try {
                // Exceptions from loading or saving are caught and dropped; the outer finally
                // still releases the lock.
                try {
                    Hashtable catalog = _Catalog.Load();
                    // Removing an address that has no entry changes nothing.
                    catalog.Remove(address);
                    _Catalog.Save(catalog);
                }
                catch {
                    ;
                }
            }
            finally {
                _Catalog.Unlock();
            }
        }

        /// <summary>
        /// Removes property for a given address and key.
        /// </summary>
        /// <param name="address">
        /// Address that this value is associated with.
        /// </param>
        /// <param name="key">
        /// key of this value.
        /// </param>
        public static void Remove(Address address, object key) {
            if (address == null) {
                throw new System.ArgumentNullException("address");
            }
            if (key == null) {
                throw new System.ArgumentNullException("key");
            }

            _Catalog.Lock();
            try {
                Hashtable catalog = _Catalog.Load();
                if (catalog[address] is Hashtable) {
                    Hashtable properties = (Hashtable)catalog[address];
                    properties.Remove(key);
                }
                // The file is rewritten even when nothing was removed.
                _Catalog.Save(catalog);
            }
            finally {
                _Catalog.Unlock();
            }
        }
    }
}
