/*
 * Saves and restores the values of Windows Forms controls, plus loose named string values, under a
 * per-user registry key. The key path is a fixed product path, then the name given to the
 * constructor, then the assembly's major.minor version. Controls registered with AddControl are
 * written by SaveReg and read back by ReadReg, each stored as a value named after the control's
 * Name. ValueNames, ReadValue, SaveValue and the Remove methods work on optional subkeys below
 * that same path. Every method opens and closes its own key, so no handle is kept between calls.
 */
namespace LanveTec.EvneRex.DriverShared
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Win32;

	public class RegControl
	{
		private string RegName;
		/// <summary>
		/// Controls persisted by the parameterless ReadReg and SaveReg, in the order they were
		/// added; each one's Name is its registry value name, so two controls with the same Name
		/// share one value.
		/// </summary>
		System.Collections.Generic.List<Control> Controls = new System.Collections.Generic.List<Control>();

		public RegControl(string regName)
		{
			RegName = regName;
		}

		/// <summary>
		/// For assembly version 3.2 and name "Run", the path ends in "\Run\3.2", so settings saved
		/// by one minor version are not seen by another.
		/// </summary>
		public string GetRegPath()
		{
			Version v = typeof(RegControl).Assembly.GetName().Version;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Software\\GalleVanInformatics\\EvneRex\\COEA\\");
			sb.Append(RegName).Append("\\");
			sb.Append(v.Major.ToString()).Append(".").Append(v.Minor.ToString());
			return sb.ToString();
		}

		public void AddControl(Control c)
		{
			Controls.Add(c);
		}

		/// <summary>
		/// A missing key or value leaves the control untouched, as does a control of any type not
		/// listed below.
		/// </summary>
		protected void ReadControl(RegistryKey rk, Control c)
		{
			if (rk != null)
			{
				object o = rk.GetValue(c.Name);
				if (o != null)
				{
					if (c is ComboBox)
					{
						ComboBox cb = (ComboBox)c;
						// A drop-down list is stored as its selected index, and an index outside
						// the current item count is ignored rather than applied.
						if (cb.DropDownStyle == ComboBoxStyle.DropDownList)
						{
							int idx = TextParser.ToInt(o.ToString());
							if (idx >= 0 && idx < cb.Items.Count)
							{
								cb.SelectedIndex = idx;
							}
						}
						else
						{
							cb.Text = o.ToString();
						}
					}
					else if (c is TextBox || c is ScriptEditor)
					{
						c.Text = o.ToString();
					}
					else if (c is CheckBox)
					{
						// A stored value that cannot be converted is swallowed and leaves the
						// control as it was.
						try
						{
							((CheckBox)c).Checked = Convert.ToBoolean(o);
						}
						catch
						{
						}
					}
					else if (c is NumericUpDown)
					{
						try
						{
							((NumericUpDown)c).Value = Convert.ToDecimal(o);
						}
						catch
						{
						}
					}
				}
			}
		}

		public bool ReadReg()
		{
			return ReadReg(null);
		}

		/// <summary>
		/// Returns false when the key does not exist yet, as on the first run, in which case no
		/// control is changed.
		/// </summary>
		public bool ReadReg(Control control)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(GetRegPath());
			if (rk != null)
			{
				if (control == null)
				{
					foreach (Control c in Controls)
					{
						ReadControl(rk, c);
					}
				}
				else
				{
					ReadControl(rk, control);
				}
				rk.Close();
			}
			return rk != null;
		}

		protected void SaveControl(RegistryKey rk, Control c)
		{
			if (rk != null)
			{
				if (c is ComboBox)
				{
					ComboBox cb = (ComboBox)c;
					if (cb.DropDownStyle == ComboBoxStyle.DropDownList)
					{
						// A drop-down list with nothing selected stores -1, which ReadControl then
						// ignores.
						rk.SetValue(c.Name, cb.SelectedIndex);
					}
					else
					{
						rk.SetValue(c.Name, cb.Text);
					}
				}
				else if (c is TextBox || c is ScriptEditor)
				{
					rk.SetValue(c.Name, c.Text);
				}
				else if (c is CheckBox)
				{
					// SetValue keeps a bool or decimal as its string form, which Convert.ToBoolean
					// and Convert.ToDecimal read back in ReadControl.
					rk.SetValue(c.Name, ((CheckBox)c).Checked);
				}
				else if (c is NumericUpDown)
				{
					rk.SetValue(c.Name, ((NumericUpDown)c).Value);
				}
			}
		}

		public bool SaveReg()
		{
			return SaveReg(null);
		}

		public bool SaveReg(Control control)
		{
			// The key is opened writable first and is created only when it is missing.
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(GetRegPath(), true);
			if (rk == null)
				rk = Registry.CurrentUser.CreateSubKey(GetRegPath());
			if (rk != null)
			{
				if (control == null)
				{
					foreach (Control c in Controls)
					{
						SaveControl(rk, c);
					}
				}
				else
				{
					SaveControl(rk, control);
				}
				rk.Close();
			}
			return rk != null;
		}

		/// <summary>
		/// A null or empty subkey gives the base path itself.
		/// </summary>
		private string RegPath(string subkey)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(GetRegPath());
			if (subkey != null && subkey.Length > 0)
			{
				sb.Append("\\").Append(subkey);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns null, not an empty array, when the key does not exist.
		/// </summary>
		public string[] ValueNames(string subkey)
		{
			string[] values = null;
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath(subkey));
			if (rk != null)
			{
				values = rk.GetValueNames();
				rk.Close();
			}
			return values;
		}

		public string ReadValue(string subkey, string valuename)
		{
			string val = null;
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath(subkey));
			if (rk != null)
			{
				object o = rk.GetValue(valuename);
				if (o != null)
				{
					val = o.ToString();
				}
				rk.Close();
			}
			return val;
		}

		public void SaveValue(string subkey, string valuename, string val)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath(subkey), true);
			if (rk == null)
				rk = Registry.CurrentUser.CreateSubKey(RegPath(subkey));
			if (rk != null)
			{
				rk.SetValue(valuename, val);
				rk.Close();
			}
		}

		public bool RemoveSubKey(string subkey)
		{
			// An empty name is refused so the call can only remove a child of the base key.
			if (subkey == null || subkey.Length == 0)
				return false;

			RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath(null), true);
			if (rk != null)
			{
				try
				{
					// A missing subkey is not an error; DeleteSubKey throws
					// InvalidOperationException when the subkey still has subkeys of its own,
					// which yields false.
					rk.DeleteSubKey(subkey, false);
				}
				catch (InvalidOperationException)
				{
					return false;
				}
				finally
				{
					rk.Close();
				}
			}
			// Also true when the base key is missing, since nothing is left to remove.
			return true;
		}

		public bool RemoveValue(string subkey, string valuename)
		{
			if (subkey == null || subkey.Length == 0 || valuename == null || valuename.Length == 0)
				return false;

			RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath(subkey), true);
			if (rk != null)
			{
				// Passing false means a missing value does not throw, so the result is true
				// whether or not the value existed.
				rk.DeleteValue(valuename, false);
				rk.Close();
			}
			return true;
		}
	}
}
