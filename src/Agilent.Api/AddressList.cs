using System.Collections;

namespace Agilent.Api {
    /// <summary>
    /// Represents a list of addresses.    
    /// </summary>
    /// <see cref = "Agilent.Api.DiscoveryManager.GetAddressList" />
    public class AddressList : IEnumerable {
        /// <summary>
        /// Only Add puts items in, so every element is an Address or null, which the indexer cast
        /// relies on.
        /// </summary>
        private ArrayList _ArrayList;

        /// <summary>
        /// Initializes a new instance of the <see cref = "Agilent.Api.AddressList" /> class that is empty.
        /// </summary>
        public AddressList() {
            _ArrayList = new ArrayList();
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        /// <return>The element at the specified index.</return>
        /// <exception cref = "T:System.ArgumentOutOfRangeException"><paramref name="index" /> is less than zero.-or-<paramref name="index" /> is equal to or greater than <see cref = "Agilent.Api.AddressList.Count" />.</exception>
        public Address this[int index] {
            // An index below zero or at least Count throws ArgumentOutOfRangeException.
            get { return (Address)_ArrayList[index]; }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the <see cref = "Agilent.Api.AddressList" />.
        /// </summary>
        /// <return>The number of elements actually contained in the <see cref = "Agilent.Api.AddressList" />.</return>
        public int Count {
            get { return _ArrayList.Count; }
        }

        /// <summary>
        /// Adds an <see cref = "Agilent.Api.Address" /> to the end of the <see cref = "Agilent.Api.AddressList" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> to be added to the end of the <see cref = "Agilent.Api.AddressList" />.</param>
        public void Add(Address address) {
            // There is no duplicate check; the same address, or null, can be added more than once.
            _ArrayList.Add(address);
        }

        /// <summary>
        /// Determines whether an element is in the <see cref = "Agilent.Api.AddressList" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> to locate in the <see cref = "Agilent.Api.AddressList" />. The value can be a null reference (<b>Nothing</b> in Visual Basic) for reference types.</param>
        /// <return>
        /// <b>true</b> if <paramref name="address" /> is found in the <see cref = "Agilent.Api.AddressList" />; otherwise, <b>false</b>.
        /// </return>
        public bool Contains(Address address) {
            // Matching uses Address.Equals, so an address with the same children in a different
            // order is found.
            return _ArrayList.Contains(address);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the elements of the <see cref = "Agilent.Api.AddressList" />.
        /// </summary>
        /// <return>An <see cref = "System.Collections.IEnumerator" /> for the entire <see cref = "Agilent.Api.AddressList" />.</return>
        public IEnumerator GetEnumerator() {
            // Items come back as object; changing the list while enumerating makes the enumerator
            // throw.
            return _ArrayList.GetEnumerator();
        }
    }
}
