/*
 * Fills a checked list with one "driver: property" row for each property of the given drivers. A
 * parallel list of driver and property pairs lets a checked row's index find its pair, and the
 * checked pairs are handed to a broker. The form wraps the list with OK and Cancel buttons and
 * exposes it to its caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// Lists the properties of the drivers with a check box each; a non-empty filter keeps only
	/// the properties of those classes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class PropertyPicker : UserControl
	{
		private CheckedListBox listProperties = new CheckedListBox();
		/// <summary>
		/// Holds the pair behind each list row at the same index; ShowDrivers clears and refills
		/// both lists together so their indices keep matching.
		/// </summary>
		private List<Property> items = new List<Property>();

		public PropertyPicker()
		{
			listProperties.Dock = DockStyle.Fill;
			listProperties.CheckOnClick = true;
			listProperties.Name = "listProperties";
			Controls.Add(listProperties);
		}

		public void ShowAdapter(Adapter adapter, PropertyClass[] filters)
		{
			IDriverAgent[] drivers = new IDriverAgent[adapter.DriverCount];
			for (int i = 0; i < drivers.Length; i++)
				drivers[i] = adapter.NthDriver(i);
			ShowDrivers(drivers, filters);
		}

		public void ShowDrivers(IDriverAgent[] drivers, PropertyClass[] filters)
		{
			items.Clear();
			listProperties.Items.Clear();
			foreach (IDriverAgent driver in drivers)
			{
				// Null drivers and drivers without a property list are passed over.
				IProperties props = driver == null ? null : driver.Properties();
				if (props == null)
					continue;
				for (int j = 0; j < props.Count; j++)
				{
					IProperty prop = props.Nth(j);
					// Null property entries are dropped before the filter test, and a null filter
					// acts like an empty one, which keeps every property.
					if (prop == null || (filters != null && filters.Length > 0 && Array.IndexOf(filters, prop.Class) < 0))
						continue;
					items.Add(new Property(driver, prop));
					listProperties.Items.Add(driver.Name + ": " + prop.Name);
				}
			}
		}

		/// <summary> Adds every checked property to the broker. </summary>
		public void SelectedProperties(IPropertyBroker broker)
		{
			foreach (int i in listProperties.CheckedIndices)
				broker.Add(items[i].driver, items[i].property);
		}
	}

	/// <summary> The dialog that PropertyBroker.ShowDialog opens. </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class PropertyPickerForm : Form
	{
		private PropertyPicker propPicker = new PropertyPicker();

		public PropertyPickerForm()
		{
			Button ok = new Button();
			Button cancel = new Button();
			Panel buttons = new Panel();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new System.Drawing.Point(214, 8);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new System.Drawing.Point(298, 8);
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 40;
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			propPicker.Dock = DockStyle.Fill;
			Controls.Add(propPicker);
			// Added after the picker so that it is docked first and the filled picker takes only
			// the space above it.
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Compute Properties";
			ClientSize = new System.Drawing.Size(384, 320);
			StartPosition = FormStartPosition.CenterScreen;
		}

		public PropertyPicker PropPicker
		{
			get { return propPicker; }
		}
	}
}
