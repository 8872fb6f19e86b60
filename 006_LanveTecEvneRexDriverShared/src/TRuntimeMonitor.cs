using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;


namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Base for monitors that report a running calculation; the finalizer calls Close, so Close
	/// must tolerate being called without Open.
	/// </summary>
	public abstract class TRuntimeMonitor
	{
		protected bool addModel;

		protected string title = null;

		public bool AddModel
		{
			get
			{
				return addModel;
			}
			set
			{
				addModel = value;
			}
		}
	
		public string Title
		{
			set
			{
				this.title = value;
			}
		}

		public abstract bool Open();
		public abstract void Close();
		public abstract bool SendIterationInfo();
		public abstract bool SendIterationCoord();

		~TRuntimeMonitor()	{Close();}

		/// <summary>
		/// True when the finished run did not fail. The default answers true; subclasses look
		/// for their engine's failure markers.
		/// </summary>
		public virtual bool CheckSucceeded(out string info)
		{
			info = null;
			return true;
		}

		/// <summary>
		/// Maps upper-cased names of running processes that match any pattern, case-insensitively,
		/// to seconds of user CPU time.
		/// </summary>
		public static Dictionary<string,double> GetProcesses(string[] processNamePatterns)
		{            
            Dictionary<string, double> ret = new Dictionary<string, double>();
            
			ArrayList reArr = new ArrayList();
			
            for(int i = 0;i<processNamePatterns.Length;i++)
            {                
				reArr.Add(new Regex(processNamePatterns[i],RegexOptions.Compiled|RegexOptions.IgnoreCase));
            }

			Process[] processes = Process.GetProcesses();

			foreach(Process p in processes)
			{
				// Mono reads a process's name and times only when asked, so one that has exited
				// since the list was taken throws here; it is no longer running and is skipped.
				try
				{
					foreach(Regex re in reArr)
					{
						if(re.Match(p.ProcessName).Success)
						{
							// Processes of the same name share one entry, the last one's time.
							ret[p.ProcessName.ToUpper()] = p.UserProcessorTime.TotalSeconds;
							break;
						}
					}
				}
				catch (InvalidOperationException)
				{
				}
			}

			return ret;
		}
	}
}
