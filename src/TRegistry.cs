/*
 * Wraps the Windows CE registry API in coredll.dll so a string can be stored as one value under a
 * key. WriteProfileString opens or creates the key, writes the value, and closes the key after a
 * successful write, returning false as soon as the open or the write reports a nonzero code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace rowChan {
	public class TRegistry {
		public enum RegistryDispositionValue: uint {
			REG_CREATED_NEW_KEY         = 0x00000001,
			REG_OPENED_EXISTING_KEY     = 0x00000002
		}

		/*
		 * RegCreateKeyEx
		 */
		[DllImport("coredll.dll", SetLastError=true)]
		public static extern int RegCreateKeyEx(
			nuint hKey,
			string	lpSubKey,
			uint dwReserved,
			string lpClass,
			uint dwOptions,
			int samDesired,
			nint lpSecurityAttributes,
			ref nint phkResult,
			ref RegistryDispositionValue lpdwDisposition
			);

		/*
		 * RegSetValueEx
		 */
		[DllImport("coredll.dll",SetLastError=true)]
		public static extern int RegSetValueEx(
			nint hKey,
			string lpValueName,
			int Reserved,
			int dwType,
			byte[] lpData,
			uint cbData
			);

		/*
		 * RegCloseKey
		 */
		[DllImport("coredll.dll",SetLastError=true)]
		public static extern int RegCloseKey(nint hkey);

		/// <summary>
		/// Predefined root-key handles, passed as hKey straight to RegCreateKeyEx.
		/// </summary>
		public static nuint HKCR = 2147483648;
		public static nuint HKCU = 2147483649;
		public static nuint HKLM = 2147483650;
		public static nuint HKU  = 2147483651;

		public TRegistry() {
		}

		/// <summary>
		/// An empty entry writes the key's default value, as Form1 does for the shell open
		/// commands.
		/// </summary>
		public static bool WriteProfileString(nuint hKey, string keyName, string entry, string value){
			nint subKey = System.IntPtr.Zero;
			RegistryDispositionValue regRes = 0;

			/*
			 * RegCreateKeyEx
			 */
			int res = RegCreateKeyEx(hKey, keyName, 0, null, 0, 0x20006, System.IntPtr.Zero, ref subKey, ref regRes);
			if( res != 0 ) {
				return false;
			}

			/* 
			 * RegSetValueEx
			 */
			byte[] byData = System.Text.Encoding.Unicode.GetBytes(value + "\0");
			// Type 1 is REG_SZ; the length is the UTF-16 byte count with the terminating null, e.g.
			// "abc" gives 8.
			res = RegSetValueEx(subKey, entry, 0, 1, byData, (uint)byData.Length);
			if( res != 0 ) {
				return false;
			}

			/* 
			 * RegCloseKey
			 */
			RegCloseKey(subKey);

			return true;
		}
	}
}
