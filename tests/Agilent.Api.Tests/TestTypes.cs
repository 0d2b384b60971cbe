using System;

namespace Agilent.Api.Tests {
    /// <summary>
    /// An address of the tests' own, as a caller of the library declares one.
    /// </summary>
    [Serializable]
    public class TestAddress : Address {
        /// <summary>
        /// The params array lets tests pass children in any order and count.
        /// </summary>
        public TestAddress(params object[] children) : base(children) {
        }

        /// <summary>
        /// Makes an address that no earlier run has put into a catalog.
        /// </summary>
        public static TestAddress New() {
            // Only the GUID varies between addresses. It keeps each address distinct from what the
            // persistent catalogs already hold.
            return new TestAddress("host", Guid.NewGuid().ToString());
        }
    }

    /// <summary>
    /// Shaped like TestAddress, so only the type differs, for the equality and per-type catalog
    /// checks.
    /// </summary>
    [Serializable]
    public class OtherAddress : Address {
        public OtherAddress(params object[] children) : base(children) {
        }
    }

    public class TestAtomicResource : AtomicResource {
        public TestAtomicResource(Address address) : base(address) {
        }
    }

    public class TestCompositeResource : CompositeResource {
        public TestCompositeResource(Address address) : base(address) {
        }
    }
}
