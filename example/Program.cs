/*
 * Reads a host and port from the command line and builds a socket address from them. The address
 * is registered in the discovery catalog unless it is already there, and is named host:port unless
 * it already has a name. The program stamps a LastUsed property, tries to lock the instrument for
 * up to five seconds and releases the lock at once. It then prints the socket address list, the
 * name, LastUsed and the install folder. It exits with 2 on a wrong argument count, 1 when the
 * lock is not obtained and 0 otherwise.
 */
using System;

namespace Agilent.Api.Example {
    /// <summary>
    /// The address of an instrument reached through a socket.
    /// </summary>
    [Serializable]
    public class SocketAddress : Address {
        public SocketAddress(string host, int port) : base(new object[] { host, port }) {
        }
    }

    /// <summary>
    /// An instrument reached through a socket.
    /// </summary>
    public class SocketResource : AtomicResource {
        public SocketResource(SocketAddress address) : base(address) {
        }
    }

    /// <summary>
    /// Registers, names and locks the instrument at the host and port given, then prints what the catalogs hold.
    /// </summary>
    public class Program {
        public static int Main(string[] args) {
            if (args.Length != 2) {
                Console.Error.WriteLine("usage: Example.exe host port");
                return 2;
            }

            // int.Parse throws if the port argument is not a number, and nothing here catches
            // that.
            SocketResource resource = new SocketResource(new SocketAddress(args[0], int.Parse(args[1])));
            // For host dev and port 5025 the name is dev:5025.
            string name = args[0] + ":" + args[1];

            // ManagerTests expects registering an equal address a second time to throw
            // ApplicationException, so the check comes first.
            if (DiscoveryManager.IsRegistered(resource.Address)) {
                Console.WriteLine("already registered: {0}", resource.Address);
            }
            else {
                DiscoveryManager.RegisterAddress(resource.Address);
            }

            // An existing name is kept and only reported, so Rename never replaces it.
            if (resource.Name != null) {
                Console.WriteLine("already named: {0}", resource.Name);
            }
            else {
                resource.Rename(name);
            }

            // The value is stored as text in sortable form, yyyy-MM-ddTHH:mm:ss, and is written
            // before locking, so it changes even when the lock fails.
            PropertiesManager.SetValue(resource.Address, "LastUsed", DateTime.Now.ToString("s"));

            // A false result returns 1 straight away, with no lock held and nothing to release.
            if (!resource.Acquire(TimeSpan.FromSeconds(5))) {
                Console.Error.WriteLine("could not lock {0}", name);
                return 1;
            }
            Console.WriteLine("locked {0}", name);
            resource.Release();

            foreach (Address address in DiscoveryManager.GetAddressList(typeof(SocketAddress))) {
                Console.WriteLine("address: {0}", address);
            }
            Console.WriteLine("name: {0}", resource.Name);
            Console.WriteLine("LastUsed: {0}", PropertiesManager.GetValue(resource.Address, "LastUsed"));
            // InstallDir is null when the registry key or its value is missing, as UtilitiesTests
            // checks.
            Console.WriteLine("InstallDir: {0}", Utilities.InstallDir ?? "(not installed)");
            return 0;
        }
    }
}
