using Microsoft.Win32;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Encapsulates the Windows registry.
	/// </summary>
	public class RegTool
	{
		private RegistryKey regKey;
		private bool writable;

		/// <summary>
		/// Initializes an instance of the RegTool class.
		/// </summary>
		public RegTool()
		{
		}

		private RegTool(RegistryKey rk, bool _writable)
		{
			regKey = rk;
			// Subkeys inherit the parent's write access.
			writable = _writable;
		}

		/// <summary>
		/// Opens a registry subkey under CURRENT_USER.
		/// </summary>
		/// <param name="path">The subkey path.</param>
		/// <param name="_writable">True if the key is to be opened for writing.</param>
		public bool OpenCurrentUser(string path, bool _writable)
		{
			writable = _writable;
			// Returns false when the path does not exist, since OpenSubKey does not create keys.
			regKey = Registry.CurrentUser.OpenSubKey(path, writable);
			return regKey != null;
		}

		/// <summary>
		/// Opens a registry subkey under LOCAL_MACHINE.
		/// </summary>
		/// <param name="path">The subkey path.</param>
		/// <param name="_writable">True if the key is to be opened for writing.</param>
		public bool OpenLocalMachine(string path, bool _writable)
		{
			writable = _writable;
			// Opening LocalMachine for writing can throw without the needed rights.
			regKey = Registry.LocalMachine.OpenSubKey(path, writable);
			return regKey != null;
		}

		/// <summary>
		/// Opens a registry subkey.
		/// </summary>
		/// <param name="subkey">The subkey name.</param>
		public RegTool OpenSubKey(string subkey)
		{
			if (regKey == null) return null;
			// The child is a separate handle and needs its own Close.
			RegistryKey rk = regKey.OpenSubKey(subkey, writable);
			if (rk == null) return null;
			return new RegTool(rk, writable);
		}

		/// <summary>
		/// Closes the registry key.
		/// </summary>
		public void Close()
		{
			if (regKey != null)
			{
				regKey.Close();
				// After Close every method returns null or does nothing, and a second Close is
				// harmless.
				regKey = null;
			}
		}

		/// <summary>
		/// Read value of certain name.
		/// </summary>
		/// <param name="valuename">The value name.</param>
		public string ReadValue(string valuename)
		{
			if (regKey == null) return null;
			object o = regKey.GetValue(valuename);
			// Non-string data is converted with ToString, so a DWORD gives decimal text and a
			// multi-string gives the array type name. A missing value gives null.
			return o != null ? o.ToString() : null;
		}

		/// <summary>
		/// Write a value.
		/// </summary>
		/// <param name="valuename">The value name.</param>
		/// <param name="val">The value.</param>
		public void WriteValue(string valuename, string val)
		{
			// Ignored without an open writable key. A string is stored as a REG_SZ value.
			if (regKey == null || !writable) return;
			regKey.SetValue(valuename, val);
		}

		/// <summary>
		/// Get an array of value names which are children of this registry key.
		/// </summary>
		public string[] ValueNames()
		{
			// Null means the key is not open. A key with no values gives an empty array.
			if (regKey == null) return null;
			return regKey.GetValueNames();
		}

		/// <summary>
		/// Get an array of subkey names which are children of this registry key.
		/// </summary>
		public string[] SubKeyNames()
		{
			if (regKey == null) return null;
			return regKey.GetSubKeyNames();
		}

		/// <summary>
		/// Remove a registry key.
		/// </summary>
		/// <param name="subkey">The subkey name.</param>
		public void RemoveSubKey(string subkey)
		{
			if (regKey == null || !writable) return;
			// Throws when the subkey is missing or still has child keys.
			regKey.DeleteSubKey(subkey);
		}

		/// <summary>
		/// Remove a value from this registry key.
		/// </summary>
		/// <param name="subkey">The subkey name.</param>
		/// <param name="valuename">The value name.</param>
		public void RemoveValue(string subkey, string valuename)
		{
			if (regKey == null || !writable) return;
			// Throws when the value is missing.
			regKey.DeleteValue(valuename);
		}
	}
}
