/*
 * Keeps Resource objects in insertion order, which is the order in which Resource.Acquire locks
 * them and rolls back on failure.
 */
using System.Collections;

namespace Agilent.Api {
    public class ResourceList : IEnumerable {
        private ArrayList _ArrayList;

        public ResourceList() {
            _ArrayList = new ArrayList();
        }

        public Resource this[int index] {
            get { return (Resource)_ArrayList[index]; }
        }

        public int Count {
            get { return _ArrayList.Count; }
        }

        public void Add(Resource resource) {
            _ArrayList.Add(resource);
        }

        public void AddRange(Resource[] resources) {
            _ArrayList.AddRange(resources);
        }

        /// <summary>
        /// Matches with Equals, which Resource itself does not override; Remove drops only the
        /// first match and ignores absent items.
        /// </summary>
        public bool Contains(Resource resource) {
            return _ArrayList.Contains(resource);
        }

        public IEnumerator GetEnumerator() {
            return _ArrayList.GetEnumerator();
        }

        public void Remove(Resource resource) {
            _ArrayList.Remove(resource);
        }
    }
}
