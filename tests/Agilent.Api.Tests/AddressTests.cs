/*
 * Checks Address equality, hash codes and string form through two address types that share one
 * base class.
 */
using Xunit;

namespace Agilent.Api.Tests {
    public class AddressTests {
        [Fact]
        public void EqualityIgnoresChildOrderButNotChildrenOrType() {
            TestAddress address = new TestAddress("dev", 5025);

            Assert.Equal(address, new TestAddress(5025, "dev"));
            Assert.Equal(address.GetHashCode(), new TestAddress(5025, "dev").GetHashCode());
            Assert.NotEqual(address, new TestAddress("dev", 5026));
            Assert.NotEqual(address, new TestAddress("dev", 5025, 5025));
            // Both sides hold three children but in different counts, so repeats matter as well as
            // values.
            Assert.NotEqual(new TestAddress("dev", "dev", 1), new TestAddress("dev", 1, 1));
            Assert.NotEqual<Address>(address, new OtherAddress("dev", 5025));
            // The children appear in constructor order after the type GUID.
            Assert.Equal(typeof(TestAddress).GUID + "(dev,5025)", address.ToString());
        }
    }
}
