using System;
using System.IO;
using System.Reflection;      // For Assembly
using System.Runtime.InteropServices;
namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// Loads drivers and connects them to the hosting application.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class Adapter : IAdapter
	{
		public Adapter()
		{
			// Pins the creating thread to en-US so that culture-sensitive parsing and formatting
			// done on this thread behave the same on every machine.
			System.Threading.Thread.CurrentThread.CurrentCulture = 
				new System.Globalization.CultureInfo("en-us");
		}
		#region IAdapter

		public IAppAgent AppAgent
		{
			get { return appAgent; }
		}

		public void SetAppProxy(IAppProxy _appProxy)
		{
			// Any earlier agent is cut off from its proxy and driver first, so it cannot forward
			// calls to a proxy that has been replaced.
			if (appAgent != null)
				appAgent.Kill();
			// assumes ownership of appProxy
			appProxy = _appProxy;
			appAgent = (appProxy == null) ? null : new AppAgent(appProxy);
			// Passing null releases the app; forcing a collection lets COM wrappers held by the
			// old agent be released promptly.
			if (_appProxy == null)
				System.GC.Collect();
		}

		/// <summary> Load available drivers from the given directories. </summary>
		public void LoadDrivers(string directory)
		{
			if (directory != null && directory.Length > 0)
			{
				// Both ';' and ',' separate folders, so "a;b,c" yields three folders. Empty
				// entries are kept and skipped later by the Directory.Exists check.
				string[] directories = directory.Split(";,".ToCharArray());
				foreach (string dir in directories)
				{
					string curDir = dir ;
					if (curDir.Length > 0)
					{
						char lastChar = curDir[curDir.Length - 1];
						// A trailing separator is added only when none is present, so "C:\d"
						// becomes "C:\d\" and "C:\d/" stays as it is.
						if (lastChar != '\\' && lastChar != '/')
							curDir += "\\";
					}
					if (Directory.Exists(curDir))
					{
						string[] dlls = Directory.GetFiles(curDir, "*.dll");
						foreach (string dll in dlls)
						{
							LoadDriver(dll);
						}
					}
				}
			}
		}

		public bool LoadDriver(string fullFilename)
		{
			return AddDriver(fullFilename) != null;
		}

		/// <summary> Load available drivers from Loaded assembly. </summary>
		public bool LoadAssembly(string driverAssemblyString)
		{
			Assembly driverAssembly = null;
			try
			{
				// An unresolvable name leaves driverAssembly null, and AddDriver then returns
				// null, so the call answers false instead of throwing.
				driverAssembly = Assembly.Load(driverAssemblyString);
			}
			catch{}
			return AddDriver(driverAssembly) != null;
		}

		public int DriverCount
		{
			get { return driverAgents.Count; }
		}

		public IDriverAgent NthDriver(int i)
		{
			return driverAgents[i];
		}

		public IDriverAgent WhichDriver(string name)
		{
			if (name == null)
				return null;
			// A null name is screened out above, before the indexer is reached.
			return driverAgents[name];
		}

		/// <summary> Display the PropertyBroker dialog. </summary>
		public void ComputeProperties(int structureCount, bool showStatusBar, long timeout)
		{
			PropertyBroker propertyBroker = new PropertyBroker(this);
			propertyBroker.StructureCount = structureCount;
			if (propertyBroker.ShowDialog())
				propertyBroker.Compute(showStatusBar, timeout);
		}
		#endregion //IAdapter

		#region support

		internal IAppProxy AppProxy { get { return appProxy; } }

		private IDriver CreateDriver(Assembly a)
		{
			if (a == null)
				return null;
			Type[] types = null;
			try
			{
				types = a.GetTypes();
			}
			catch
			{
				types = null;
			}
			Type driverClass = null;
			if (types != null)
			{
				foreach (Type type in types)
				{
					// Only the simple name is compared, so the first type called "Driver" in any
					// namespace is used. A type that does not implement IDriver gives null.
					if (type.Name == "Driver")
					{
						driverClass = type;
						break;
					}
				}
			}
			Type[] exportedTypes = null;
			try
			{
				exportedTypes = a.GetExportedTypes();
			}
			catch
			{
				exportedTypes = null;
			}
			IDriver driver = null;
			if (driverClass != null)
			{
				try
				{
					// The lookup ignores case. A constructor that throws leaves the driver null,
					// and the assembly is then rejected.
					driver = a.CreateInstance(driverClass.FullName, true) as IDriver;
				}
				catch (Exception e)
				{
					string s = e.Message;
				}
			}
			return driver;
		}

		/// <summary> Answer the driver. </summary>
		private IDriver AddDriver(string dll)
		{
			Assembly a = null;
			try
			{
				a = Assembly.LoadFrom(dll);
			}
			catch
			{
				return null;
			}
			return AddDriver(a);
		}

		/// <summary> Answer the driver. </summary>
		private IDriver AddDriver(Assembly a)
		{
			IDriver driver = CreateDriver(a);
			if (AddDriver(driver))
				return driver;
			return null;
		}

		private bool AddDriver(IDriver driver)
		{
			if (driver == null)
				return false;
			try
			{
				// Each agent captures the proxy and agent that are current now, so drivers loaded
				// before SetAppProxy keep the earlier values.
				driverAgents.Add(new DriverAgent(appProxy, appAgent, driver));
			}
			catch(Exception e)
			{
				string s = e.Message;
				return false;
			}
			return true;
		}
		#endregion //support
		#region Instance Variables

		IAppProxy		appProxy;
		AppAgent		appAgent;
		NameIndexList<IDriverAgent> driverAgents = new NameIndexList<IDriverAgent>();

		#endregion //Instance Variables
	}

	/// <summary>
	/// AppAgent is the communications hook between the
	/// external app and its driven drivers. Its main job is to function
	/// as a proxy for the client app (see AppProxy).
	/// Most of its work is delegated.
	/// </summary>
	[ComVisible(false)]
	internal class AppAgent : IAppAgent
	{
		public AppAgent(IAppProxy _appProxy)
		{
			appProxy = _appProxy;
			// needs to be able to transfer onto the app's UI thread, so
			// supply a control proxy, just as an empty control...
			eventHost = new System.Windows.Forms.Control();
			// Forcing the handle now binds the control to the constructing thread, which must be
			// the app's UI thread for Invoke to marshal there.
			eventHost.CreateControl();
			appGetStructure = new AppGetStructureProc(GetStructureProc);
		}

		public void ConnectDriver(IDriverAgent _driverAgent)
		{
			driverAgent = _driverAgent;
		}
		public void DisconnectDriver()
		{
			driverAgent = null;
		}

		public string AppName()
		{
			if (appProxy != null)
				return appProxy.Name;
			return null;
		}

		private CEXML GetStructureProc()
		{
			string val = null;
			try
			{
				if (appProxy != null)
					val = appProxy.OnSendStructure(driverAgent);
			}
			catch(Exception e)
			{
				string s = e.Message;
			}
			if (val != null)
				return new CEXML(val);
			return null;
		}

		// transfer to App thread before if necessary
		public virtual CEXML GetStructure()
		{
			// Invoke blocks until the UI thread has run the call, so this must not be called while
			// that thread waits on the caller.
			return eventHost.Invoke(appGetStructure) as CEXML;
		}

		public virtual bool IsBlankModel()
		{
			// Defaults to true, so with no proxy or a failing proxy the model counts as blank.
			bool val = true;
			try
			{
				if (appProxy != null)
					val = appProxy.IsBlankModel(driverAgent);
			}
			catch {}
			return val;
		}

		delegate CEXML AppGetStructureProc();

		internal void Kill()
		{
			appProxy = null;
			DisconnectDriver();
		}

		#region Instance Variables

		protected IDriverAgent		driverAgent;
		protected IAppProxy			appProxy;
		System.Windows.Forms.Control	eventHost;
		AppGetStructureProc	appGetStructure;

		#endregion //Instance Variables
	}
}
