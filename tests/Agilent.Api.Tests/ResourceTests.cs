/*
 * Tests resource locks: an atomic resource's own lock, a composite that locks its children, the
 * static Acquire over a list, and naming through Rename. A second Acquire on the same thread also
 * fails, so the probe that checks whether a lock is free runs on a separate thread. A new object
 * with the same address sees the same lock.
 */
using System;
using System.Threading;
using Xunit;

namespace Agilent.Api.Tests {
    public class ResourceTests {
        private static readonly TimeSpan Short = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Tries the resource's lock from another thread, and gives it back if it was taken.
        /// </summary>
        private static bool AcquiredElsewhere(Resource resource) {
            bool acquired = false;
            // The flag is written on the worker thread and read only after Join, which orders the
            // write before the read.
            Thread thread = new Thread(delegate() {
                acquired = resource.Acquire(Short);
                if (acquired) {
                    // Releasing on the worker leaves the lock as it was before the probe, so
                    // probes can be repeated.
                    resource.Release();
                }
            });
            thread.Start();
            thread.Join();
            return acquired;
        }

        [Fact]
        public void AtomicResourceIsHeldUntilReleased() {
            TestAtomicResource resource = new TestAtomicResource(TestAddress.New());

            Assert.True(resource.Acquire(Short));
            // The lock is not re-entrant: the holder's own second attempt fails.
            Assert.False(resource.Acquire(Short));
            Assert.False(AcquiredElsewhere(resource));
            // A separate object for the same address is also blocked, so the lock follows the
            // address and not the object.
            Assert.False(AcquiredElsewhere(new TestAtomicResource(resource.Address)));

            resource.Release();
            Assert.True(AcquiredElsewhere(resource));
        }

        [Fact]
        public void CompositeResourceLocksAllChildren() {
            TestAtomicResource first = new TestAtomicResource(TestAddress.New());
            TestAtomicResource second = new TestAtomicResource(TestAddress.New());
            TestCompositeResource composite = new TestCompositeResource(TestAddress.New());
            // The children are added after construction, and the composite's Acquire and Release
            // then cover both of them.
            composite.Children.AddRange(new Resource[] { first, second });

            Assert.True(composite.Acquire(Short));
            Assert.False(AcquiredElsewhere(first));
            Assert.False(AcquiredElsewhere(second));

            composite.Release();
            Assert.True(AcquiredElsewhere(first));
            Assert.True(AcquiredElsewhere(second));
        }

        [Fact]
        public void AcquireListFailsWhenOneIsHeldAndReleasesTheOthers() {
            TestAtomicResource free = new TestAtomicResource(TestAddress.New());
            TestAtomicResource held = new TestAtomicResource(TestAddress.New());
            ResourceList resources = new ResourceList();
            resources.Add(free);
            resources.Add(held);

            Assert.True(held.Acquire(Short));
            // The list fails as a whole when one member is held, and the free member must not stay
            // locked afterwards.
            Assert.False(Resource.Acquire(resources, Short));
            Assert.True(AcquiredElsewhere(free));
            held.Release();
        }

        [Fact]
        public void RenameNamesRenamesAndUnnamesTheResource() {
            TestAtomicResource resource = new TestAtomicResource(TestAddress.New());
            string name = "resource " + Guid.NewGuid();

            Assert.Null(resource.Name);
            resource.Rename(name);
            Assert.Equal(name, resource.Name);
            resource.Rename(name + " renamed");
            Assert.Equal(name + " renamed", resource.Name);
            // Rename(null) removes the name, and the old name no longer resolves to any address.
            resource.Rename(null);
            Assert.Null(resource.Name);
            Assert.Null(NameManager.GetAddress(name + " renamed"));
        }
    }
}
