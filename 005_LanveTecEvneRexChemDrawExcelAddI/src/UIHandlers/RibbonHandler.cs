/*
 * Keeps an enabled flag for each command, exposed through States as the live dictionary.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using Excel=Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	/// <summary>
	/// The ribbon handler class
	/// </summary>
	class RibbonHandler:UIHandler
	{
		#region Members
		private Dictionary<Commands, bool> _dictStates;
		public Dictionary<Commands, bool> States
		{
			get { return _dictStates; }
		}
		#endregion

		#region Constructors
		public RibbonHandler()
		{
			_dictStates = new Dictionary<Commands, bool>();
		}
		#endregion
		
		#region UIHandler Members
        /// <summary>
        /// Initialise the RibbonHandler object
        /// </summary>
        public override bool Init()
		{
			// Sets every name of the Commands enum to true. Names sharing one value map to a
			// single key, and calling Init again resets all flags to true.
			foreach (string s in Enum.GetNames(typeof(Commands)))
			{
				_dictStates[(Commands)Enum.Parse(typeof(Commands), s)] = true;
			}

			return true;
		}
		#endregion
	}
}
