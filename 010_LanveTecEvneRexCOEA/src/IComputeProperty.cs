/*
 * Abstract base for computing one property through a driver agent. Compute and Compute2 connect a
 * fresh AppAgent to the stored driver agent and report Unknown, leaving the real work and the
 * result field to subclasses through ComputeProc.
 */
namespace LanveTec.EvneRex.COEA
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal abstract class IComputeProperty
	{
		protected object result;
		protected AppAgent appAgent;
		protected IDriverAgent driverAgent;
		protected IAppProxy appProxy;
		protected bool callNextStructure;

		protected IComputeProperty(IAppProxy _appProxy, IDriverAgent _driverAgent)
		{
			appProxy = _appProxy;
			driverAgent = _driverAgent;
		}
		public virtual void OnStopping()
		{
			if (driverAgent != null)
			{
				// Both references are cleared after use, so a second OnStopping call does nothing.
				driverAgent.Stop();
				driverAgent = null;
			}
			if (appAgent != null)
			{
				appAgent.Kill();
				appAgent = null;
			}
		}
		public virtual ResultStatus Compute2(bool showStatusBar, long timeout)
		{
			return Comp(showStatusBar, timeout);
		}
		private ResultStatus Comp(bool showStatusBar, long timeout)
		{
			appAgent = new AppAgent(appProxy);
			appAgent.ConnectDriver(driverAgent);
			return ResultStatus.Unknown;
		}

		public virtual void Compute(bool showStatusBar, long timeout)
		{
			Comp(showStatusBar, timeout);
		}
		public object Result()
		{
			return result;
		}
		public abstract ResultStatus ComputeProc();
	}
}
