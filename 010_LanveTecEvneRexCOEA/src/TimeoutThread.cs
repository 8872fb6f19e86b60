/*
 * Runs an IComputeProperty's ComputeProc on the base worker thread while a modal TimeoutBar blocks
 * the caller; each timer tick checks the elapsed time, and End closes the bar so Start can return.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanveTec.EvneRex.COEA {
	[ComVisible(false)]
	internal class TimeoutThread : WorkThread {
		public TimeoutThread(IDriverAgent _driverAgent, Messager _messager, IAppProxy _appProxy, IComputeProperty _compute, bool _showStatusBar, long _timeout) : base(_driverAgent, _messager, _appProxy) {			
			compute = _compute;
			timeout = _timeout;
            showStatusBar = _showStatusBar;
		}
		public override void Start() {
			starttime = DateTime.Now;
			base.Start();
			timeoutBar = new TimeoutBar(this, showStatusBar);
			// ShowDialog blocks here, and its message loop drives the base timer's ticks; it
			// returns once End closes the bar.
			timeoutBar.ShowDialog();
			if (timeoutBar != null) {
				timeoutBar.Dispose();		
				timeoutBar = null;
			}
		}
		protected override void End(bool getResult) {
			// No run fetches results, since this class's GetResults always
			// returns false.
			base.End(false);
			if (timeoutBar != null) {
				timeoutBar.Close(); // sometimes, call stop().
				timeoutBar.Dispose();		
				timeoutBar = null;
			}
			// OnStopping runs once, because clearing the field keeps a later End from calling it
			// again.
			if (compute != null) {
				compute.OnStopping();
				compute = null;
			}
		}
		protected override bool GetResults() {
			return false;
		}
		protected override void WorkThreadProc() {
			if (compute != null) status = compute.ComputeProc();		
			else status = ResultStatus.NotStarted;
		}
		protected override void MainThreadIdle() {
			TimeSpan span = DateTime.Now - starttime;
			// A timeout of zero or less means no limit; with 5000, a tick at 5001 ms kills the
			// thread and sets the status to Timeout.
			if (timeout > 0 && span.TotalMilliseconds > timeout) {
				KillFromMainThread(false);
				return;
			}
			if (timeoutBar != null) timeoutBar.Update(span);			
		}
		private TimeoutBar timeoutBar;
		private IComputeProperty compute;
		private long timeout;
		private DateTime starttime;
        private bool showStatusBar;
	}
}
