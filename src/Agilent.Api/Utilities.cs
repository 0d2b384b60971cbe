/*
 * Reads install locations from HKEY_LOCAL_MACHINE\SOFTWARE\Agilent\N8241A: the InstallDir value,
 * and image paths formed by appending a value from its Images subkey. Every lookup returns null
 * when a key or value is absent.
 */
using Microsoft.Win32;
namespace Agilent.Api
{
	public class Utilities
	{
		public Utilities()
		{
		}

		public enum U2ImageEnum
		{
			Default = 0,
			GeneralTest = 1,
			ManufacturingTest = 2
		};

		/// <summary>
		/// Opens each subkey name in turn, read-only, and returns null as soon as one is missing;
		/// an empty array returns root itself.
		/// </summary>
		static public RegistryKey FindRegKey(RegistryKey root, string[] SubKeyTree) 
		{
			int i;
			RegistryKey k = root;
			if (root == null)
				return null;
			for (i = 0; i < SubKeyTree.Length; i++) 
			{
				k = k.OpenSubKey(SubKeyTree[i]);
				if (k == null)
					break;
			}
			return k;
		}
	
		static public string InstallDir 
		{
			get 
			{
				string[] s = {
								 "SOFTWARE",
								 "Agilent",
								 "N8241A"
							 };
				RegistryKey k = FindRegKey(Registry.LocalMachine, s);

				if (k == null) 
				{
					return null;
				}

				object d = k.GetValue("InstallDir");
				if (d == null) 
				{
					return null;
				}
				return d.ToString() ;
			}
		}

        static public string U2ImagePath(U2ImageEnum kind) {
            // Indexed by the enum's integer value, so entries follow Default 0, GeneralTest 1,
            // ManufacturingTest 2; any other value throws IndexOutOfRangeException.
            string[] id =
                new string[] {"Default",
                              "GeneralTest",
                              "MfgTest"};
            return U2ImagePath(id[(int) kind]);
        }

        static public string U2ImagePath(string imageKeyId) {
            string[] s = {
                "SOFTWARE",
                "Agilent",
                "N8241A"
            };
            RegistryKey k = FindRegKey(Registry.LocalMachine, s);
             
            if (k == null) {
                return null;
            }

            object d = k.GetValue("InstallDir");
            if (d == null) {
                return null;
            }

            RegistryKey imagesKey = k.OpenSubKey("Images");
            
            if (imagesKey == null) {
                return null;
            }

            object image = imagesKey.GetValue(imageKeyId);
			
            if (image == null) {
                return null;
            }
			
            // Joined with no separator added, so any separator must come from the stored values.
            return d.ToString() + image.ToString();
        }
    }
}
