using System;
using System.Collections;
using System.Text;

namespace Agilent.Api {
    /// <summary>
    /// Represents the address of a global resource.
    /// </summary>
    /// <see cref = "Agilent.Api.AddressList" />
    [Serializable]
    public class Address {
        /// <summary>
        /// The array passed in is kept as given, so changing it later also changes equality, hash
        /// code and the text form.
        /// </summary>
        private object[] _Children;

        /// <summary>
        /// Initializes a new instance of the <see cref = "Agilent.Api.Address" /> class using the specified object array.
        /// </summary>
        /// <param name="children">Object array used to initialize the <see cref = "Agilent.Api.Address" /> instance.</param>
        public Address(object[] children) {
            _Children = children;
        }

        /// <summary>
        /// Gets an array of objects that uniquely identifies the managed resource.
        /// </summary>
        /// <return>An array of objects.</return>
        public object[] Children {
            get { return _Children; }
        }

        /// <summary>
        /// Determines whether two <see cref = "Agilent.Api.Address" /> instances are equal.
        /// </summary>
        /// <param name="obj">The <see cref = "Agilent.Api.Address" /> to compare with this instance.</param>
        /// <return>
        /// <b>true</b> if <paramref name="obj" /> and this instance are the same <see cref = "Agilent.Api.Address" /> type and represent the same value; otherwise, <b>false</b>.
        /// </return>
        public override bool Equals(object obj) {
            if (obj == null)
                return false;

            // Types must match exactly, so a derived address with the same children never equals
            // its base type.
            if (obj.GetType() != GetType())
                return false;

            // Order is ignored but counts matter: each match is removed from the copy, so (1,1,2)
            // equals (2,1,1) but not (1,2,2).
            ArrayList children = new ArrayList(((Address)obj).Children);
            foreach (object child in _Children) {
                if (!children.Contains(child)) {
                    return false;
                }

                children.Remove(child);
            }

            // Anything left over means the other address has extra children.
            return (children.Count == 0);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <return>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</return>
        public override int GetHashCode() {
            // A sum does not depend on order, which keeps it consistent with Equals: int children
            // 3 and 5 give 8 either way.
            int returnValue = 0;

            foreach (object child in _Children) {
                returnValue += child.GetHashCode();
            }

            return returnValue;
        }

        /// <summary>
        /// Returns a <see cref = "System.String" /> that represents this instance.
        /// </summary>
        /// <return>A <see cref = "System.String" /> that represents this instance.</return>
        public override string ToString() {
            StringBuilder childrenAsStrings = new StringBuilder();
            bool first = true;

            foreach (object child in _Children) {
                if (first) {
                    first = false;
                }
                else {
                    childrenAsStrings.Append(",");
                }

                childrenAsStrings.Append(child.ToString());
            }

            // The text is the type GUID followed by the children in their stored order;
            // AtomicResource uses it as a mutex name.
            return string.Format("{0}({1})", GetType().GUID.ToString(), childrenAsStrings.ToString());
        }
    }
}
