using System.Collections.Generic;
using LanveTec.EvneRex.Interop.ChemFinder;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// Per-workbook state for combinatorial experiments, stored in ClassFactory.WorkbookData under
	/// a string key.
	/// </summary>
	internal class WorkbookData
	{
		#region Embedded Classes:
		internal class ExperimentData
		{
			#region Fields:
			public Excel.Worksheet _ProductSheet;
			public List<Excel.Worksheet> _ExperimentSheets;
			#endregion Fields

			#region Methods:
			public ExperimentData()
			{
				_ExperimentSheets = new List<Excel.Worksheet>();
			}

			/// <summary>
			/// Applies one visibility to the product sheet, when there is one, and to every
			/// experiment sheet.
			/// </summary>
			public void Visibility(Excel.XlSheetVisibility visible)
			{
				if (_ProductSheet != null)
				{
					((Excel._Worksheet)_ProductSheet).Visible = visible;
				}
				_ExperimentSheets.ForEach((experimentSheet) => ((Excel._Worksheet)experimentSheet).Visible = visible);
			}

			/// <summary>
			/// Deletes the sheets from the workbook and drops the references, so a second call does
			/// nothing.
			/// </summary>
			public void Delete()
			{
				if (_ProductSheet != null)
				{
					((Excel._Worksheet)_ProductSheet).Delete();
					_ProductSheet = null;
				}
				var count = _ExperimentSheets.Count;
				for (int n = 0; n < count; n++)
				{
					((Excel._Worksheet)_ExperimentSheets[n]).Delete();
				}
				_ExperimentSheets.Clear();
			}

			/// <summary>
			/// Reading Name throws once a sheet has been deleted from Excel. Any failure drops all
			/// references, so no stale COM object is used later. With no experiment sheets the
			/// product sheet is never checked.
			/// </summary>
			public void ValidateState()
			{
				try
				{
					for (var n = _ExperimentSheets.Count - 1; n >= 0; n--)
					{
						string name = ((Excel._Worksheet)_ExperimentSheets[n]).Name;
						if (_ProductSheet != null)
						{
							name = ((Excel._Worksheet)_ProductSheet).Name;
						}
					}
				}
				catch
				{
					_ExperimentSheets.Clear();
					_ProductSheet = null;
				}
			}

			#endregion Methods
		}

		#endregion Embedded Classes

		#region Methods:

		public WorkbookData()
		{
			_MasterReactantSheets = new List<Excel.Worksheet>();
			_Experiments = new Dictionary<int, ExperimentData>();
			_CFSearchMap = new Dictionary<int, Application>();
			// Product plate is 8 rows by 12 columns. A new byte array is all zeros, so every well
			// starts as status 0.
			_ProductPlates = new byte[8, 12];
			// Reactant plates are 2 series of 8 wells, also starting at status 0.
			_ReactantPlates = new byte[2, 8];
		}

		public void ExperimentsVisibility(Excel.XlSheetVisibility visible)
		{
			foreach (KeyValuePair<int, ExperimentData> data in _Experiments)
			{
				data.Value.Visibility(visible);
			}
		}

		/// <summary>
		/// Releases every search COM object but leaves the entries in the map, so the map must not
		/// be used afterwards.
		/// </summary>
		public void CleanupSearchMap()
		{
			foreach (Application search in _CFSearchMap.Values)
			{
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(search);
			}
		}

		#endregion Methods

		#region Fields:
		public LanveTec.ChemScript22.CombiChem _CSEnumerator;
		public Excel.Worksheet _ReactionSheet;
		public List<Excel.Worksheet> _MasterReactantSheets;
		public Dictionary<int, ExperimentData> _Experiments;
		public Dictionary<int, Application> _CFSearchMap;
		/// <summary>
		/// Multi-dimensional array that has the current status for all wells on the 
		/// product plate. Array is zero based, i.e. _ProductPlates[0,0] is the upper most 
		/// left element, et al.
		/// 
		/// The status is encoded in the byte value as:
		///		0 -- green --	valid structure and well is free
		///		1 -- white --	no structure present and well is free
		///		2 -- orange --	invalid structure and well is free
		/// </summary>
		public byte[,] _ProductPlates;

		/// <summary>
		/// Multi-dimensional array that has the current status for all wells on the 
		/// reactant plates. Array is zero based, i.e. _ReactantPlates[0,0] is the upper most 
		/// left element, et al. There are 2 series of 8 wells.
		/// 
		/// The status is encoded in the byte value as:
		///		0 -- green --	valid structure and well is free
		///		1 -- white --	no structure present and well is free
		///		2 -- orange --	invalid structure and well is free
		///		255 -- gray --	cannot type on this well (not configured)
		/// </summary>
		public byte[,] _ReactantPlates;
		#endregion
	}
}
