using System.IO;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// The base of every driver: the IDriver members, with the shared commands, dialogs and job
	/// steps in TDriver.cs; a driver overrides what its engine needs.
	/// </summary>
	public abstract partial class TDriver
	{		
		protected IProperties properties = CreateProperties.Create();
	
		#region Commands
        public string Commands()
        {
            CEXML cexml = new CEXML();
            AddCommands(cexml);
            return cexml.Xml();
        } 
        #endregion

        #region Update command in menu
        public virtual void UpdateCommand
                (IAppAgent _appAgent, string cmd, out bool enable, out bool check)
        {
            // Every listed command is offered while no job of this driver runs.
            enable = !IsRunning();
            check = false;
        }
        #endregion

        #region About
        public void About(IAppAgent agent)
		{
			About();
		}	
		
		public void About()
		{
			AboutBox box = new AboutBox();
			box.Version = GlobalConstants.FileVersionForDisplay;
			box.Feature = Name;
			box.LicensedTo = box.Expires = "";
			box.ShowDialog();
			box.Dispose();
		}
		#endregion

        #region Property Methods
        public IProperties Properties()
		{
			return this.properties;
		}
        #endregion

        #region COE's Interface

        public virtual bool OnComputePrepare(string cmd,IAppAgent appAgent,Messager messager)
		{
			return Prepare(cmd, appAgent, messager);
		}	
		public virtual bool OnCompute()
		{
            return StartJob();
		}
		
		/// <summary>
		/// Results are never null, so the worker always has a message to send.
		/// </summary>
		public bool OnComputeResults(out CEXML results)
		{
            results = CreateCEXML();
			return GatherResults(results);
		}
		
		public bool OnComputeStop()
		{
            stopped = true;
            KillExtensionProcess();
            return true;
		}


        public virtual bool CanCompute
        {
            get { return true; }
        }
        #endregion

        #region get descriptor input document/structure interface
        /// <summary>
        /// Returns null when there is no agent or the agent has no structure, instead of throwing.
        /// </summary>
        public string GetStructure(IAppAgent appAgent)
        {
            CEXML cexml = appAgent == null ? null : appAgent.GetStructure();
            return cexml != null ? cexml.Xml() : null;     
        }

        #endregion
    }
}
