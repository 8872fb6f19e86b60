/*
 * Runs one driver computation on a separate STA thread while a Windows Forms timer on the calling
 * thread ticks every 15 ms to pump the Messager and watch the thread. When the thread ends, End
 * stops the timer, fetches results after a success and notifies the proxy. The timer needs a
 * message loop on the starting thread.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace LanveTec.EvneRex.COEA {
	[ComVisible(false)]
	internal class WorkThread {
		public ResultStatus Status {
			get { return status; }
		}

		protected ResultStatus status = ResultStatus.Unknown;

		public WorkThread(IDriverAgent _driverAgent, Messager _messager, IAppProxy _appProxy) {
			// The cast gives null for any other IDriverAgent implementation; then the compute,
			// result and stop steps are skipped, but the proxy is still called.
			driverAgent = _driverAgent as DriverAgent;
			messager = _messager;
			appProxy = _appProxy;
		}

		public virtual void Start() {
			// Create a new thread to working.						
			MyThread = new Thread(new ThreadStart(WorkThreadProc));
			MyThread.SetApartmentState(ApartmentState.STA);
			MyThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
			// Working with the time instantly in main thread.
			timer = new System.Windows.Forms.Timer();
			timer.Interval = 15; // next 15ms to do it
			timer.Tick += new EventHandler(TimerProc);
			// If OnStarted throws, the exception is swallowed so the run still starts.
			try {
				if (appProxy != null) appProxy.OnStarted(driverAgent);
			}
			catch { }
			if (messager != null) messager.UsingMessageStack = true;
			MyThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			MyThread.Start();
			if (timer!=null) timer.Start();
		}
		/// <summary>
		/// Asks the driver to stop before aborting the thread, then marks the run Canceled or
		/// Timeout; End leaves that status unchanged, since it fetches results only after Succeed.
		/// </summary>
		public void KillFromMainThread(bool userCancel) {
			if (driverAgent != null && driverAgent.Driver != null)
				driverAgent.Driver.OnComputeStop();
			// a hard way to stop current thread, if 1) any loop in the driver
			// is not respond, or 2) computing a large number is being calculated.
			if (IsThreadAlive()) MyThread.Abort();
			status = userCancel ? ResultStatus.Canceled : ResultStatus.Timeout;
		}
		public bool IsThreadAlive() {
			return (MyThread != null && MyThread.IsAlive);
		}
		protected virtual bool GetResults() {
			bool bRet = false;
			if (driverAgent != null && driverAgent.Driver != null) {
				CEXML results = null;
				bRet = driverAgent.Driver.OnComputeResults(out results);
				if (messager != null) messager.SendMsg(results);
			}
			return bRet;
		}
		/// <summary>
		/// Pumps queued messages, lets a subclass check the run, and calls End once the thread is
		/// gone; End stops the timer, so End runs only once.
		/// </summary>
		void TimerProc(Object source, EventArgs e) {
			if (messager != null) messager.PumpMessage();
			MainThreadIdle();
			if (!IsThreadAlive()) End(true);
		}
		protected virtual void WorkThreadProc() {
			if (driverAgent != null && driverAgent.Driver != null)
				status = driverAgent.Driver.OnCompute() ? ResultStatus.Succeed : ResultStatus.Failed;
		}
		protected virtual void End(bool getResult) {
			if (timer != null) {
				timer.Stop();
				timer.Dispose();
				timer = null;
			}
			MyThread = null;
			GC.Collect();
			if (messager != null) messager.UsingMessageStack = false;
			// For example, OnCompute returns true, giving Succeed; if OnComputeResults then
			// returns false, the status becomes ResultFailed.
			if (getResult && status == ResultStatus.Succeed)
				status = GetResults() ? ResultStatus.Succeed : ResultStatus.ResultFailed;
			try {
				if (appProxy != null) appProxy.OnEnded(driverAgent);
			}
			catch { }
		}
		protected virtual void MainThreadIdle() {
		}

		protected IAppProxy appProxy;
		protected Messager messager;
		private DriverAgent driverAgent;
		private Thread MyThread;
		private System.Windows.Forms.Timer timer;
	}
}
