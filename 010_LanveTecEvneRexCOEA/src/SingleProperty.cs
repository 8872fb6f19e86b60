using System;

namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// Computes one named property of one driver, either on the caller's thread
	/// (ComputeNoThread) or on a TimeoutThread (Compute2).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class SingleProperty : IComputeProperty
	{
		private string name;

		public SingleProperty(IAppProxy _appProxy, IDriverAgent _driverAgent, string _name) : base(_appProxy, _driverAgent)
		{
			name = _name;
		}

		/// <summary> Throws when the driver has no property of that name. </summary>
		public object ComputeNoThread(AppAgent agent)
		{
			IProperties props = driverAgent == null ? null : driverAgent.Properties();
			IProperty prop = props == null ? null : props.Which(name);
			if (prop == null)
				throw new ArgumentException("No property named " + name);
			result = prop.ComputeValue(agent);
			return result;
		}

		public override ResultStatus Compute2(bool showStatusBar, long timeout)
		{
			base.Compute2(showStatusBar, timeout);
			TimeoutThread thread = new TimeoutThread(driverAgent, new Messager(driverAgent, appProxy), appProxy, this, showStatusBar, timeout);
			thread.Start();
			return thread.Status;
		}

		public override ResultStatus ComputeProc()
		{
			try
			{
				ComputeNoThread(appAgent);
			}
			catch
			{
				return ResultStatus.Failed;
			}
			return ResultStatus.Succeed;
		}
	}
}
