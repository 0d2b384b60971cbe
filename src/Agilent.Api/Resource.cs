using System;
using System.Collections;

namespace Agilent.Api {
    /// <summary>
    /// Represents a service that can be accessed using multiple resource managers.
    /// </summary>
    public abstract class Resource {
        /// <summary>
        /// Set only in the constructor; null is not checked here.
        /// </summary>
        private Address _Address;

        /// <summary>
        /// Initializes a new instance of the <see cref = "Agilent.Api.Resource" /> class using the specified <see cref = "Agilent.Api.Address" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> for the resource.</param>
        public Resource(Address address) {
            _Address = address;
        }

        /// <summary>
        /// Gets the <see cref = "Agilent.Api.Address" /> for the resource.
        /// </summary>
        /// <return>The <see cref = "Agilent.Api.Address" /> for the resource.</return>
        public Address Address {
            get { return _Address; }
        }

        /// <summary>
        /// Gets the name for the resource.
        /// </summary>
        /// <return>The name for the resource; <b>null</b> if not named.</return>
        public virtual string Name {
            // Reads the name catalog on every call; null when the resource has no name.
            get { return NameManager.GetName(_Address); }
        }

        /// <summary>
        /// Acquires a lock on the specified collection of resources.
        /// </summary>
        /// <param name="resources">The <see cref = "Agilent.Api.ResourceList" /> containing the resources to be locked.</param>
        /// <param name="timeout">A <see cref = "System.TimeSpan" /> representing the amount of time to wait for all the resources to be locked. A <see cref = "System.TimeSpan" /> of zero means to not wait at all. A <see cref = "System.TimeSpan" /> of -1 milliseconds means to wait indefinitely.</param>
        /// <return>
        /// <b>true</b> if all resource locks were acquired; otherwise, <b>false</b>.
        /// </return>
        /// <see cref = "Agilent.Api.Resource.Release" />
        /// <see cref = "Agilent.Api.ResourceList" />
        public static bool Acquire(ResourceList resources, TimeSpan timeout) {
            // Records the locks taken so far so they can be released if a later one fails.
            ArrayList acquired = new ArrayList();

            foreach (Resource resource in resources) {
                // Each resource gets the full timeout, so the total wait can reach count times
                // timeout: 3 resources at 5 s can wait 15 s.
                bool acquiredLock = resource.Acquire(timeout);

                if (acquiredLock) {
                    acquired.Add(resource);
                }
                else {
                    // On the first failure every lock taken so far is released and the rest of the
                    // list is not tried.
                    foreach (Resource acquiredResource in acquired) {
                        acquiredResource.Release();
                    }

                    return false;
                }
            }

            // An empty list counts as success.
            return true;
        }

        /// <summary>
        /// When overridden in a derived class, acquires a lock on the resource.
        /// </summary>
        /// <param name="timeout">A <see cref = "System.TimeSpan" /> representing the amount of time to wait for the lock. A <see cref = "System.TimeSpan" /> of zero means to not wait at all. A <see cref = "System.TimeSpan" /> of -1 milliseconds means to wait indefinitely.</param>
        /// <return>
        /// <b>true</b> if the lock was acquired; otherwise, <b>false</b>.
        /// </return>
        /// <remarks>
        /// Use the Acquire() and Release() methods to obtain and release resource locks.  The locks must be released in reverse order from which they were obtained.     
        /// 
        /// <para>
        /// <b>Example:</b> Acquires two resource locks.<br />
        /// (C#)<br />
        /// <code>
        /// TimeSpan timeout = new TimeSpan(0, 0, 15);
        ///
        /// if (resource1.Acquire(timeout) == true)
        /// {
        ///   if (resource2.Acquire(timeout) == true)
        ///   {
        ///     // lock both resources
        ///   }
        ///   else
        ///   {
        ///     // unlock resource 1
        ///   }
        /// }
        /// </code>
        /// </para>
        /// </remarks>
        /// <see cref = "Agilent.Api.Resource.Release" />
        public abstract bool Acquire(TimeSpan timeout);

        /// <summary>
        /// Releases a lock on the specified collection of resources.
        /// </summary>
        /// <param name="resources">The <see cref = "Agilent.Api.ResourceList" /> containing the resources to be released.</param>
        /// <see cref = "Agilent.Api.Resource.Acquire" />
        /// <see cref = "Agilent.Api.ResourceList" />
        public static void Release(ResourceList resources) {
            // Releases in list order.
            foreach (Resource resource in resources) {
                resource.Release();
            }
        }

        /// <summary>
        /// When overridden in a derived class, releases the lock on the resource.
        /// </summary>
        /// <remarks>
        /// Use the Acquire() and Release() methods to obtain and release resource locks.  The locks must be released in reverse order from which they were obtained.     
        /// 
        /// </remarks>
        /// <see cref = "Agilent.Api.Resource.Acquire" />
        public abstract void Release();

        /// <summary>
        /// Associates a name with the resource.
        /// </summary>
        /// <param name="newName">The string name.</param>
        /// <remarks>The string may be null if you want to remove the name association.</remarks>
        public virtual void Rename(string newName) {
            // Null to name registers it, name to null deregisters it, name to name renames it, and
            // null to null does nothing.
            string oldName = NameManager.GetName(_Address);

            if (oldName == null && newName != null) {
                // Throws ArgumentException if the name is already used by another address.
                NameManager.Register(newName, Address);
            }
            else if (oldName != null && newName == null) {
                NameManager.Deregister(oldName);
            }
            else if (oldName != null && newName != null) {
                NameManager.Rename(oldName, newName);
            }
        }
    }

    /// <summary>
    /// Represents an atomic resource provider.
    /// </summary>
    public class AtomicResource : Resource {
        private ResourceLock _Lock;

        /// <summary>
        /// Initializes a new instance of the <see cref = "Agilent.Api.AtomicResource" /> class using the specified <see cref = "Agilent.Api.Address" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> for the resource.</param>
        protected AtomicResource(Address address) : base(address) {
            // The mutex name is the address text, so the lock is shared across processes by every
            // resource whose address prints the same, and it depends on the order of the children.
            _Lock = new ResourceLock(address.ToString());
        }

        /// <summary>
        /// Acquires a lock on the resource.
        /// </summary>
        /// <param name="timeout">A <see cref = "System.TimeSpan" /> representing the amount of time to wait for the lock. A <see cref = "System.TimeSpan" /> of zero means to not wait at all. A <see cref = "System.TimeSpan" /> of -1 milliseconds means to wait indefinitely.</param>
        /// <return>
        /// <b>true</b> if the lock was acquired; otherwise, <b>false</b>.
        /// </return>
        public override bool Acquire(TimeSpan timeout) {
            return _Lock.Acquire(timeout);
        }

        /// <summary>
        /// Releases the lock on the resource.
        /// </summary>
        public override void Release() {
            _Lock.Release();
        }
    }

    /// <summary>
    /// Represents a composite resource provider.
    /// </summary>
    public class CompositeResource : Resource {
        /// <summary>
        /// Starts empty; subclasses fill it through Children.
        /// </summary>
        private ResourceList _Children;

        /// <summary>
        /// Initializes a new instance of the <see cref = "Agilent.Api.CompositeResource" /> class using the specified <see cref = "Agilent.Api.Address" />.
        /// </summary>
        /// <param name="address">The <see cref = "Agilent.Api.Address" /> for the resource.</param>
        protected CompositeResource(Address address) : base(address) {
            _Children = new ResourceList();
        }

        /// <summary>
        /// Gets a list of resources aggregated by the service.
        /// </summary>
        /// <return>A <see cref = "Agilent.Api.ResourceList" /> containing the children.</return>
        public ResourceList Children {
            get { return _Children; }
        }

        /// <summary>
        /// Acquires a lock on this resource and all child resources aggregated by the service.
        /// </summary>
        /// <param name="timeout">A <see cref = "System.TimeSpan" /> representing the amount of time to wait for the lock. A <see cref = "System.TimeSpan" /> of zero means to not wait at all. A <see cref = "System.TimeSpan" /> of -1 milliseconds means to wait indefinitely.</param>
        /// <return>
        /// <b>true</b> if the lock was acquired; otherwise, <b>false</b>.
        /// </return>
        public override bool Acquire(TimeSpan timeout) {
            // Only the children are locked. With no children this succeeds at once.
            return Acquire(_Children, timeout);
        }

        /// <summary>
        /// Releases the lock on this resource and all child resources aggregated by the service.
        /// </summary>
        public override void Release() {
            // Releases the children in list order.
            Release(_Children);
        }
    }
}
