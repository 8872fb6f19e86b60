using System.IO;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Default driver that answers every command and compute hook with "nothing to do", so a driver
	/// only overrides what it supports.
	/// </summary>
	public class TPropertyDriver
	{		
		protected IProperties properties = CreateProperties.Create();
	
		#region Commands
        public string Commands()
        {
            return null;
        } 
        #endregion

        #region Update command in menu
        public void UpdateCommand
                (IAppAgent _appAgent, string cmd, out bool enable, out bool check)
        {
            enable = check = false;
        }
        #endregion

        #region About
        public void About(IAppAgent agent)
		{
		}	
		
		public void About()
		{
		}
		#endregion

        #region Property Methods
        public IProperties Properties()
		{
			return this.properties;
		}
        #endregion

        #region COE's Interface

        /// <summary>
        /// All compute hooks report failure by returning false, and results come back null.
        /// </summary>
        public bool OnComputePrepare(string cmd,IAppAgent appAgent,Messager messager)
		{
			return false;
		}	
		public  bool OnCompute()
		{
            return false;
		}
		
		public bool OnComputeResults(out CEXML results)
		{
            results = null;
			return false;
		}
		
		public bool OnComputeStop()
		{
            return false;
		}


        public bool CanCompute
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
