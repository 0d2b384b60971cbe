/*
 * Keeps a Hashtable in one binary-serialized file, guarded by a mutex named by the Guid, so
 * catalogs with the same Guid share one lock across processes. The indexer, Add and Remove each
 * load the whole table, change it and save it back. Callers that need several steps as one unit
 * call Lock, then Load and Save, then Unlock on the same thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Agilent.Api {
    internal class Catalog {
        private static readonly BinaryFormatter binaryFormatter;
        private string _FileName;
        private Guid _Guid;
        private Mutex _Mutex;

        static Catalog() {
            binaryFormatter = new BinaryFormatter();
            binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
        }

        /// <summary>
        /// Creates missing parents first by recursing up the path; a null or empty parent, as at a
        /// drive root, ends the recursion.
        /// </summary>
        public static void CheckDirectory(string path) {
            if (path == null || path.Length == 0 || Directory.Exists(path)) {
                return;
            }

            CheckDirectory(Path.GetDirectoryName(path));
            Directory.CreateDirectory(path);
        }

        public Catalog(Guid guid, string fileName) {
            _FileName = fileName;
            _Guid = guid;
            _Mutex = new Mutex(false, guid.ToString());
        }

        public object this[object key] {
            get {
                Lock();
                try {
                    return Load()[key];
                }
                finally {
                    Unlock();
                }
            }
            set {
                Lock();
                try {
                    Hashtable catalog = Load();
                    catalog[key] = value;
                    Save(catalog);
                }
                finally {
                    Unlock();
                }
            }
        }

        public void Add(object key, object value) {
            Lock();
            try {
                Hashtable catalog = Load();
                // A duplicate key throws before Save, so the file stays unchanged.
                catalog.Add(key, value);
                Save(catalog);
            }
            finally {
                Unlock();
            }
        }

        public Hashtable Load() {
            Hashtable returnValue;

            // Nested calls from the indexer, Add, Remove or a caller's own Lock succeed because
            // the owning thread re-enters the mutex; each WaitOne is matched by a ReleaseMutex.
            Lock();
            try {
                // OpenOrCreate makes an empty file on first use, which loads as an empty table.
                using (Stream stream = File.Open(_FileName, FileMode.OpenOrCreate, FileAccess.Read)) {
                    if (stream.Length > 0) {
                        returnValue = (Hashtable)binaryFormatter.Deserialize(stream);
                    }
                    else {
                        returnValue = new Hashtable();
                    }
                }
            }
            finally {
                Unlock();
            }

            return returnValue;
        }

        public void Lock() {
            _Mutex.WaitOne();
        }

        public void Remove(object key) {
            Lock();
            try {
                Hashtable catalog = Load();
                catalog.Remove(key);
                Save(catalog);
            }
            finally {
                Unlock();
            }
        }

        public void Save(Hashtable hashtable) {
            Lock();
            try {
                // Create truncates, replacing the whole stored table.
                using (Stream stream = File.Open(_FileName, FileMode.Create, FileAccess.Write)) {
                    binaryFormatter.Serialize(stream, hashtable);
                }
            }
            finally {
                Unlock();
            }
        }

        public void Unlock() {
            // Only the thread that called Lock may call this.
            _Mutex.ReleaseMutex();
        }
    }
}
