/*
 * Collects driver properties, either picked in a dialog or added directly, then computes them on a
 * background thread and sends each result as a CEXML message. Show and Filter build the driver and
 * class lists that ShowPicker hands to the picker. Compute creates the messager and a
 * TimeoutThread given this object, so it must run before ComputeProc, which uses that messager.
 * ComputeProc walks every property once per structure pass, and OnStopping notifies the driver in
 * use and drops the messager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;

namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// Pairs a property with the driver agent it was added with.
	/// </summary>
	class Property
	{
		public IProperty property;
		public IDriverAgent driver;
		public object val;

		public Property(IDriverAgent _driver, IProperty _property)
		{
			property = _property;
			driver = _driver;
		}
	}

	/// <summary>
	/// Summary description for PropertyBroker.
	/// </summary>
	[ComVisible(false)]
	class PropertyBroker: IComputeProperty, IPropertyBroker
	{
		private Messager messager;
		private List<IDriverAgent> dlgDriverList = new List<IDriverAgent>();
		private List<PropertyClass> dlgFilterList = new List<PropertyClass>();
		/// <summary>
		/// Driver whose property is being computed, kept so OnStopping can notify it if computing
		/// stops mid-way; null between properties.
		/// </summary>
		private IDriverAgent currentDriver;
		private List<Property> properties = new List<Property>();
		/// <summary>
		/// Number of passes ComputeProc makes over the list, e.g. 3 properties with a count of 2
		/// send 6 messages.
		/// </summary>
		private int structureCount = 1;
		private Adapter adapter;
		private TimeoutThread timeoutThread;

		public PropertyBroker(Adapter _adapter): base(_adapter.AppProxy, new PropertyDriverAgent(_adapter.AppProxy, _adapter.AppAgent))
		{
			this.adapter = _adapter;
		}
		#region IPropertyBroker Members
		public int StructureCount
		{
			get
			{
				return structureCount;
			}
			set
			{
				structureCount = value;
			}
		}

		public int Count
		{
			get
			{
				return properties.Count;
			}
		}

		/// <summary>
		/// An index outside 0..Count-1, such as ith == Count, returns false with both outputs null.
		/// </summary>
		public bool SelectedItem(int ith, out IDriverAgent driverAgent, out IProperty proptery)
		{
			driverAgent = null;
			proptery = null;

			bool selected = (ith >= 0 && ith < Count);
			if (selected)
			{
				Property p = properties[ith];
				driverAgent = p.driver;
				proptery = p.property;
			}
			return selected;
		}

		public void Clear()
		{
			properties.Clear();
		}

		/// <summary>
		/// Returns true only when the list actually changed; adding a listed driver or removing an
		/// absent one does nothing.
		/// </summary>
		public bool Show(IDriverAgent driverAgent, bool show)
		{
			bool changed = false;

			int index = dlgDriverList.IndexOf(driverAgent);
			if (show && index < 0)
			{
				dlgDriverList.Add(driverAgent);
				changed = true;
			}
			else if (!show && index >= 0)
			{
				dlgDriverList.Remove(driverAgent);
				changed = true;
			}

			return changed;
		}

		public bool Filter(PropertyClass which, bool show)
		{
			bool changed = false;

			int index = dlgFilterList.IndexOf(which);
			if (show && index < 0)
			{
				dlgFilterList.Add(which);
				changed = true;
			}
			else if (!show && index >= 0)
			{
				dlgFilterList.Remove(which);
				changed = true;
			}

			return changed;
		}

		public bool ShowDialog()
		{
			bool ok = false;

			// The selection is cleared first, so a cancelled or unavailable dialog leaves it
			// empty.
			Clear();
			PropertyPickerForm dlg = new PropertyPickerForm();
			// Without an adapter, no dialog opens and false is returned.
			if (this.ShowPicker(dlg.PropPicker))
			{
				ok = (dlg.ShowDialog() == DialogResult.OK);
				if (ok)
				{
					dlg.PropPicker.SelectedProperties(this);
				}
			}
			dlg.Dispose();
			dlg = null;

			return ok;
		}

		#endregion

		#region Compute

		public bool IsRunning()
		{
			return (timeoutThread != null && timeoutThread.IsThreadAlive());
		}

		public void AddAllProperties(IDriverAgent driverAgent)
		{
			if (driverAgent != null)
			{
				IProperties propList = driverAgent.Properties();
				if (propList != null)
				{
					for (int j = 0; j < propList.Count; j++)
					{
						IProperty prop = propList.Nth(j);
						// Reserved, Surface and Minimization properties are never added.
						if (prop.Class != PropertyClass.Reserved &&
							prop.Class != PropertyClass.Surface)
						{
							if (prop.Class != PropertyClass.Minimization)
								this.Add(driverAgent, prop);
						}
					}
				}
			}
		}

		/// <summary>
		/// Duplicates are found by comparing the property reference alone, whatever the driver, and
		/// return false.
		/// </summary>
		public bool Add(IDriverAgent driverAgent, IProperty property)
		{
			foreach (Property p in properties)
			{
				if (p.property == property)
				{
					return false;
				}
			}
			properties.Add(new Property(driverAgent, property));
			return true;
		}

		public override void Compute(bool showStatusBar, long timeout)
		{
			// With no properties, nothing starts and no messager is created.
			if (properties != null && properties.Count > 0)
			{
				base.Compute(showStatusBar, timeout);

				messager = new Messager(driverAgent, adapter.AppProxy);
				timeoutThread = new TimeoutThread(driverAgent, messager, adapter.AppProxy, this, showStatusBar, timeout);
				timeoutThread.Start();
			}
		}

		public override ResultStatus ComputeProc()
		{
			// A fixed en-US culture makes val.ToString write numbers with a period decimal
			// separator.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
			int nprops = Count;

			ResultStatus resStatus = ResultStatus.Succeed;
			for (int i = 0; i < structureCount; i++)
			{
				currentDriver = null;
				for (int j = 0; j < nprops; j++)
				{
					Property prop = properties[j];
					currentDriver = prop.driver;

					CEXML reslt = new CEXML();
					object val = null;
					try
					{
						// A thrown exception becomes an error entry; val stays null, so only the
						// error and driver attribute are sent.
						val = prop.property.ComputeValue(appAgent);
					}
					catch (System.Exception x)
					{
						string msg = prop.driver.Name + ": " + prop.property.Name + ": " + x.Message;
						reslt.AddError(msg, CEXML.ErrorLevel.Error);
					}

					if (val != null)
					{
						// Values other than double and int are first loaded as CEXML text.
						if (!(val is double || val is int))
						{
							reslt.Load(val.ToString());
						}
						if (reslt.IsEmpty())
						{
							// A numeric or empty result is replaced by a property entry, e.g. 1.5
							// from driver X, property Y gives "X: Y" = "1.5" with its unit.
							reslt = new CEXML();
							string name = prop.driver.Name + ": " + prop.property.Name;
							reslt.AddMolProperty(name, val.ToString(), prop.property.Unit);
						}
					}

					reslt.SetAttribute("driver", prop.driver.Name);

					messager.SendMsg(reslt);
					currentDriver = null;
				}
			}
			// Reached with currentDriver already null, so a normal finish calls no OnComputeStop.
			OnStopping();
			return resStatus;
		}

		public override void OnStopping()
		{
			base.OnStopping();

			if (currentDriver != null)
			{
				// Only a concrete DriverAgent is told to stop.
				DriverAgent agent = currentDriver as DriverAgent;
				if (agent != null)
				{
					agent.Driver.OnComputeStop();
				}
				currentDriver = null;
			}
			if (messager != null)
			{
				messager = null;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// With no drivers chosen via Show, the picker lists the whole adapter; otherwise only the
		/// chosen drivers, both filtered by the chosen classes.
		/// </summary>
		private bool ShowPicker(PropertyPicker pp)
		{
			if (adapter != null)
			{
				PropertyClass[] filters = new PropertyClass[dlgFilterList.Count];
				dlgFilterList.CopyTo(filters);
				if (this.dlgDriverList == null || this.dlgDriverList.Count == 0)
				{
					pp.ShowAdapter(adapter, filters);
				}
				else
				{
					IDriverAgent[] dlgDrivers = new IDriverAgent[dlgDriverList.Count];
					dlgDriverList.CopyTo(dlgDrivers);
					pp.ShowDrivers(dlgDrivers, filters);
				}
			}
			return (adapter != null);
		}

		#endregion

		/// <summary>
		/// Agent handed to the base class with no driver, identifying the broker by name.
		/// </summary>
		[ComVisible(false)]
		internal class PropertyDriverAgent : DriverAgent
		{
			public PropertyDriverAgent(IAppProxy _appProxy, IAppAgent _appAgent) : base(_appProxy, _appAgent, null) {}
			#region DriverAgent Overrides
			public override string Name { get { return "Property Broker"; } }
			#endregion
		}
	}
}
