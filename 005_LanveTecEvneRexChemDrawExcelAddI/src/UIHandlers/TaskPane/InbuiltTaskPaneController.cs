/*
 * Creates Office custom task panes on demand through the supplied factory and keeps each pane with
 * its content control. ShowPane creates a pane on first request and then makes it visible.
 * CreatePane builds the pane from a COM ProgId, sets its dock position and size, and stores the
 * hosted control in the base class properties. Dispose first disposes those controls through the
 * base class, then deletes each created pane.
 */
using System;
using Excel=Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Controls;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers.TaskPane
{
	#region InbuiltTaskPaneController
	internal class InbuiltTaskPaneController: TaskPaneController
	{
		#region Members
		private Microsoft.Office.Core.ICTPFactory _ctpFactory;
		#endregion
		#region Public Interfaces
		public Microsoft.Office.Core.CustomTaskPane FunctionsPane
		{
			get; protected set;
		}
		public Microsoft.Office.Core.CustomTaskPane SearchPane
		{
			get; private set;
		}
		public Microsoft.Office.Core.CustomTaskPane CombiChemPane
		{
			get; private set;	
		}
		#endregion

		#region Constructors
		public InbuiltTaskPaneController(ICTPFactory ctpFactory)
		{
			_ctpFactory = ctpFactory;
		}
		#endregion

		#region TaskPaneController Members
		#region Public Members
		/// <summary>
		/// A pane counts as available only after it has been created; unknown pane values report
		/// false.
		/// </summary>
		public override bool Available(Panes pane)
		{
			switch (pane)
			{
				case Panes.Functions:
					return (FunctionsPane != null);
				case Panes.Search:
					return (SearchPane != null);
				case Panes.CombiChem:
					return (CombiChemPane != null);
				default:
					return false;
			}
		}
		#endregion
		#region Protected Members
		/// <summary>
		/// Only the three listed panes are handled, and ShowPane calls this only with those.
		/// </summary>
		protected override void CreatePane(Panes pane)
		{
			Microsoft.Office.Core.CustomTaskPane customTaskPane = null;
			switch (pane)
			{
				case Panes.Functions:
					customTaskPane = _ctpFactory.CreateCTP("ChemDrawExcel.FunctionControl", Resources.TaskPaneFunctionTitle, Type.Missing);
					customTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionLeft;
					FunctionsPane = customTaskPane;
					Function = (FunctionControl)customTaskPane.ContentControl;
					break;
				case Panes.Search:
					customTaskPane = _ctpFactory.CreateCTP("ChemDrawExcel.SearchControl", Resources.TaskPaneSearchTitle, Type.Missing);
					customTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
					SearchPane = customTaskPane;
					Search = (SearchControl)customTaskPane.ContentControl;
					break;
				case Panes.CombiChem:
					customTaskPane = _ctpFactory.CreateCTP("ChemDrawExcel.CombiChemControl", Resources.TaskPaneCombiTitle, Type.Missing);
					customTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;
					CombiChemPane = customTaskPane;
					CombiChem = (CombiChemControl)customTaskPane.ContentControl;
					// Only the floating CombiChem pane gets a height; all panes get the same
					// width.
					customTaskPane.Height = (int)(350 * ClassFactory.CommandHandler._PixelsPerPoint);
					break;
			}
			// 350 is multiplied by the pixels-per-point factor and truncated; at 1.333 pixels per
			// point this gives 466.
			customTaskPane.Width = (int)(350 * ClassFactory.CommandHandler._PixelsPerPoint);
			customTaskPane.Visible = true;
		}

		/// <summary>
		/// For a pane that already exists, this only sets it visible, so a hidden pane reappears
		/// without being recreated.
		/// </summary>
		public override void ShowPane(Panes pane)
		{
			switch (pane)
			{
				case Panes.Functions:
					if (FunctionsPane == null)
					{
						CreatePane(Panes.Functions);
					}
					FunctionsPane.Visible = true;
					break;
				case Panes.Search:
					if (SearchPane == null)
					{
						CreatePane(Panes.Search);
					}
					SearchPane.Visible = true;
					break;
				case Panes.CombiChem:
					if (CombiChemPane == null)
					{
						CreatePane(Panes.CombiChem);
					}
					CombiChemPane.Visible = true;
					break;
			}
		}
		#endregion
		#region Public Helpers
		public override void Dispose()
		{
			base.Dispose();
			if (FunctionsPane != null)
			{
				FunctionsPane.Delete();
			}
			if (SearchPane != null)
			{
				SearchPane.Delete();
			}
			if (CombiChemPane != null)
			{
				CombiChemPane.Delete();
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
