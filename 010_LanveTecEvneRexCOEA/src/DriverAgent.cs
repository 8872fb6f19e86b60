/*
 * Wraps one IDriver behind the IDriverAgent interface. It forwards the name, command list, menu
 * state, help and properties to that driver, and returns null or false when no driver is set.
 * DoCommand checks the command against the driver's command XML and lets the driver prepare
 * through a temporary AppAgent. If preparation succeeds, DoCommand runs the work on a WorkThread
 * that shares the new Messager, and Stop kills that thread. Property values come from
 * SingleProperty, computed either inline or through Compute2.
 */
using System.Xml;
using System.Threading;
using System.Globalization;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>
	/// The agent interface of Compute Driver
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class DriverAgent : IDriverAgent
	{
		private IAppProxy appProxy;
		private AppAgent appAgent;
		private IDriver driver;
		private Messager messager;
		private WorkThread workThread;

		public DriverAgent(IAppProxy _appProxy, IAppAgent _appAgent, IDriver _driver)
		{
			appProxy = _appProxy;
			// The as cast leaves appAgent null when the passed agent is not an AppAgent.
			appAgent = (_appAgent as AppAgent);
			driver = _driver;
		}
		
		#region IComputeDriver Members
		public virtual string Name
		{
			get 
			{
				return driver != null ? driver.Name : null;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// get the command in the form of a XML string
		/// </summary>
		/// <see cref="CEXML"/>
		public string Commands()
		{
			return driver != null ? driver.Commands() : null;
		}

		/// <summary>
		/// Update the menu item's check and enable state
		/// </summary>
		public bool UpdateCommand(string cmd, out bool enable, out bool check)
		{
			enable = check = false;
			if (driver == null)
				return false;
			driver.UpdateCommand(appAgent, cmd, out enable, out check);
			return true;
		}
		/// <summary>
		/// Perform the command
		/// </summary>
		public bool DoCommand(string cmd)
		{
            // Sets the culture of the calling thread so that culture-sensitive number formatting
            // on it uses en-US conventions, such as '.' for decimals.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
			// Also returns false when no driver is set, because Commands then yields null, so the
			// driver calls below never run without a driver.
			if (!HasCommand(cmd))
				return false;
					
			messager = new Messager(this, appProxy);
			// Preparation gets its own short-lived AppAgent and DriverAgent pair, which is killed
			// right after OnComputePrepare whatever it returned.
			AppAgent tempAppAgent = new AppAgent(appProxy);
			tempAppAgent.ConnectDriver(new DriverAgent(appProxy, tempAppAgent, driver));
			bool bPrepared = driver.OnComputePrepare(cmd, tempAppAgent, messager);
			tempAppAgent.Kill();

			if (bPrepared)
			{
				// The worker reuses the Messager passed to OnComputePrepare above.
				workThread = new WorkThread(this, messager, appProxy);
				workThread.Start();
			}
			return bPrepared;
		}

		public object ComputeProperty(string propertyname, int timeout, bool showStatusBar)
		{
			object ret;
			CompProperty(propertyname, timeout, showStatusBar, out ret);
			return ret;
		}
		public ResultStatus CompProperty(string propertyname, int timeout, bool showStatusBar, out object retsult)
		{
			retsult = null;
			SingleProperty property = new SingleProperty(appProxy, this, propertyname);
			// With no status bar and no positive timeout, for example (false, 0), the value is
			// computed on the calling thread and any exception becomes Failed; in this path a null
			// result still counts as Succeed.
			if (!showStatusBar && timeout <= 0)
			{
				try
				{
					retsult = property.ComputeNoThread(appAgent);
				}
				catch
				{
					return ResultStatus.Failed;
				}
				return ResultStatus.Succeed;
			}
			ResultStatus ret = property.Compute2(showStatusBar, timeout);
			if (ret == ResultStatus.Succeed)
				retsult = property.Result();
			// A Succeed status with a null result is still reported as Failed; a timeout or
			// cancel keeps its own status.
			return (retsult != null || ret != ResultStatus.Succeed) ? ret : ResultStatus.Failed;
		}

		public void About()
		{
			if (driver != null)
				driver.About((IAppAgent)appAgent);
		}


		public bool Stop()
		{
			// Returns true only when a live worker thread existed and was killed; the driver's
			// OnComputeStop runs only for one specific driver name.
			bool ret = workThread != null && workThread.IsThreadAlive();
			if (ret)
				workThread.KillFromMainThread(true);
			if (driver !=null && driver.Name == "Conflex Interface")
				driver.OnComputeStop();
			return ret;
		}

		public IProperties Properties()
		{
			return driver != null ? driver.Properties() : null;
		}
		public string HelpString()
		{
			return driver != null ? driver.HelpString : null;
		}
		#endregion

		#region IPackage Members
		internal IDriver Driver
		{
			get	{ return driver; }
		}
		#endregion //IPackage Members
		internal IAppAgent AppAgent
		{
			get { return appAgent; }
		}

		public bool CanCompute
		{
			get	{ return driver != null && driver.CanCompute; }
		}

        private bool HasCommand(string cmd)
        {
            string doc = Commands();

            if (doc == null) return false;

            CEXML cexml = new CEXML(doc);

            if (cexml.IsValid())
            {
                System.Xml.XmlNodeList cmds = cexml.SelectCommands();

                for (int j = 0; j < cmds.Count; j++)
                {
                    // Exact, case-sensitive match against the name attribute of each command
                    // element under the root.
                    if (cmds[j].Attributes[CEXML.kName].Value == cmd)
                        return true;
                }
            }

            return false;
        }
    }
}
