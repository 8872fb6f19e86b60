/*
 * Serves as a dialog that either configures well-plate layouts or browses the plates of the active
 * experiment sheet. The ConfigureMode setter keeps one of the two tabs. It must run before Load,
 * because Load branches on platesConfigure.ConfigureMode. In configure mode, the row and column
 * spinners resize platesConfigure, and GetConfigPlatesState returns its state array. In browse
 * mode, picking a plate number repaints platesBrowse from the sheet's rows, and clicking a well
 * selects the matching worksheet row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	internal partial class frmPlates : BaseDialog
	{
		/// <summary>
		/// ColVal holds platesConfigure's column count just before each resize. Load reuses it on
		/// product sheets unless it is 1.
		/// </summary>
		private int _plateCount, ColVal;
		private Dictionary<int, string> _plateInfoMap;

		public int PlateCount { set { _plateCount = value; } }
		public Dictionary<int, string> PlateInfoMap { set { _plateInfoMap = value; } }
		public bool ConfigureMode
		{
			set
			{
				// Selects the tab to keep before removing the other one: true keeps Configure
				// (index 0), false keeps Browse.
				tabControl.SelectedIndex = value ? 0 : 1;
				tabControl.TabPages.Remove(tabControl.TabPages[value ? 1 : 0]);
				platesConfigure.ConfigureMode = value;
				// Fills the "{0}" in the title, so the title can be formatted with the mode text
				// only once.
				Text = String.Format(Text, value ? Resources.PlateDlgConfigText : Resources.PlateDlgBrowseText);
			}
		}
		public bool ConfigTypeReactant
		{
			get
			{
				return cboConfigType.SelectedIndex == 1;
			}
			set
			{
				// Items must exist before index 1 can be selected. FillLocalizedComboItems adds
				// them only when the list is empty.
				FillLocalizedComboItems();
				cboConfigType.SelectedIndex = value ? 1 : 0;
			}
		}

		public frmPlates()
		{
			InitializeComponent();
		}

		public byte[,] GetConfigPlatesState()
		{
			return platesConfigure.GetControlStateArray();
		}

		private void frmPlates_Load(object sender, EventArgs e)
		{
			Worksheet activeSheet = (Worksheet)ClassFactory.ThisApplication.ActiveSheet;
			EvneRexSheetType evneRexSheetType = activeSheet.GetCdxlProperty().SheetType;
			// Reactant sheets get a fixed 2 x 8 plate. Product sheets reuse earlier values, and a
			// value of 1 (the designer default) falls back to 8 x 12.
			if (evneRexSheetType == EvneRexSheetType.ExptReactant)
			{
				nudRows.Value = 2; // Givin constant values to rows and columns as they differ from the defaults for the Product Plates
				nudColumns.Value = 8;
			}
			else if (evneRexSheetType == EvneRexSheetType.ExptProd)
			{
				
				if (platesConfigure.Rows!=1)
				{
					nudRows.Value = platesConfigure.Rows; // Setting the Product Rows to the previous value
				}
				else
				{
					nudRows.Value = 8;
				}
				if (ColVal!=1)
				{
					nudColumns.Value = ColVal;// Setting the Product Columns to the previous value
				}
				else
				{
					nudColumns.Value = 12;
				}
			}
			
			// In browse mode the plate spinner runs from 1 to _plateCount, and that count fills
			// the "{0}" in the title and in lblPlateTotal.
			if(!platesConfigure.ConfigureMode)
			{
				nudPlateNumber.Minimum = 1;
				nudPlateNumber.Maximum = _plateCount;
				Text = String.Format(Text, _plateCount);
				lblPlateTotal.Text = String.Format(lblPlateTotal.Text, _plateCount);
			}
			else
			{
				// In configure mode the stored layout for the chosen type is loaded, which
				// overrides the spinner values set above.
				cboConfigType_SelectedIndexChanged(sender, e);
			}
		}
		/// <summary>
		/// Both spinners share this handler. Each value change resizes platesConfigure to the
		/// current rows and columns.
		/// </summary>
		private void nudRows_ValueChanged(object sender, EventArgs e)
		{
			ColVal = platesConfigure.Columns; // Store previous value so earlier data isn't lost if column value is changed first and rows afterwards
			platesConfigure.Rows = (int)nudRows.Value;
			platesConfigure.Columns = (int)nudColumns.Value;
		}
		private void cboConfigType_SelectedIndexChanged(object sender, EventArgs e)
		{
			WorkbookData workbookData = ClassFactory.WorkbookData[((_Workbook)ClassFactory.ThisApplication.ActiveWorkbook).Name];
			if (cboConfigType.SelectedIndex == 0)
			{
				platesConfigure.SetControlStateArray(workbookData._ProductPlates);
				// Each spinner assignment fires nudRows_ValueChanged, so the grid is resized to
				// the stored array's dimensions.
				nudRows.Value = workbookData._ProductPlates.GetLength(0);
				nudColumns.Value = workbookData._ProductPlates.GetLength(1);
			}
			else
			{
				platesConfigure.SetControlStateArray(workbookData._ReactantPlates);
				nudRows.Value = workbookData._ReactantPlates.GetLength(0);
				nudColumns.Value = workbookData._ReactantPlates.GetLength(1);
			}
		}

		private void ShowPlate(int plateNumber)
		{
			var activeWorkSheet = (Worksheet)ClassFactory.ThisApplication.ActiveSheet;
			byte[,] plates = null;
			WorkbookData workbookData = ClassFactory.WorkbookData[((_Workbook)ClassFactory.ThisApplication.ActiveWorkbook).Name];
			if(activeWorkSheet.GetCdxlProperty().SheetType == EvneRexSheetType.ExptReactant)
				plates = workbookData._ReactantPlates;
			else
				plates = workbookData._ProductPlates;
			// The array is cloned so that filling it with 255 below does not overwrite the layout
			// stored in the workbook.
			plates = (byte[,])plates.Clone();
			int colIndex = ClassFactory.CommandHandler.GetColumnIndex(activeWorkSheet, "Well Plate", 4, 1);
			int plateRows = plates.GetLength(0);
			int plateColumns = plates.GetLength(1);

			for (int wellRow = 0; wellRow < plateRows; wellRow++)
			{
				for (int wellColumn = 0; wellColumn < plateColumns; wellColumn++)
				{
					plates[wellRow, wellColumn] = 255;
				}
			}
			
			// The map value is "startRow,endRow" of sheet rows. Scanning stops at the first row
			// whose "Well Plate" cell differs from plateNumber. Column 1 text sets each well:
			// control gives 2, empty gives 1, and any other non-null text gives 0. The next two
			// columns hold the 1-based well row and column. An unmapped plate number leaves
			// platesBrowse unchanged.
			if ( _plateInfoMap.ContainsKey(plateNumber))
			{
				string[] indexes = _plateInfoMap[plateNumber].Split(',');
				int startRow = Convert.ToInt32(indexes[0]);
				int endRow = Convert.ToInt32(indexes[1]);
				string platevalue = null;
				int absoluteRow = 0;
				int absoluteColumn = 0;

				for (int exptRow = startRow; exptRow <= endRow; exptRow++)
				{
					platevalue = ((Range)activeWorkSheet.Cells[exptRow, colIndex]).Value2.ToString();
					if (platevalue.CompareTo(plateNumber.ToString()) != 0)
						break;
					object cellValue = ((Range)activeWorkSheet.Cells[exptRow, 1]).Value2;
					platevalue = cellValue == null ? null : cellValue.ToString();
					absoluteRow = Convert.ToInt32(((Range)activeWorkSheet.Cells[exptRow, colIndex + 1]).Value2);
					absoluteColumn = Convert.ToInt32(((Range)activeWorkSheet.Cells[exptRow, colIndex + 2]).Value2);
					if (platevalue != null)
					{
						if (platevalue.CompareTo(Resources.CombiControlWellText) == 0)
						{
							plates[absoluteRow - 1, absoluteColumn - 1] = 2;
						}
						else if (platevalue.CompareTo(Resources.CombiEmptyWellText) == 0)
						{
							plates[absoluteRow - 1, absoluteColumn - 1] = 1;
						}
						else {
							plates[absoluteRow - 1, absoluteColumn - 1] = 0;
						}
					}
				}
				platesBrowse.SetControlStateArray(plates);
			}
		}

		private void nudPlateNumber_ValueChanged(object sender, EventArgs e)
		{
			ShowPlate(Convert.ToInt32(nudPlateNumber.Value));
		}

		private void platesBrowse_ButtonClicked(object sender, int row, int column)
		{
			// Example: on an 8 x 12 plate, plate 2, row 3, column 5 gives 96*1 + 2*12 + 5 = 125,
			// which selects sheet row 129.
			int quotient = platesBrowse.Rows * platesBrowse.Columns * (Convert.ToInt32(nudPlateNumber.Value) - 1);
			quotient += (row - 1) * platesBrowse.Columns + column;
			((Range)((_Worksheet)ClassFactory.ThisApplication.ActiveSheet).Cells[
				4 + quotient, 1]).EntireRow.Select();
		}

		/// <summary>
		/// Repeats the resize on key release, so the grid also follows spinner changes made from
		/// the keyboard.
		/// </summary>
		private void nudRows_KeyUp(object sender, KeyEventArgs e)
		{
			ColVal = platesConfigure.Columns;
			platesConfigure.Rows = (int)nudRows.Value;
			platesConfigure.Columns = (int)nudColumns.Value;
		}

		private void nudRows_Leave(object sender, EventArgs e)
		{
			// On leaving, any typed text that differs from the committed Value is replaced by that
			// Value.
			if (nudRows.Text != nudRows.Value.ToString())
				nudRows.Text = nudRows.Value.ToString();

			if (nudColumns.Text != nudColumns.Value.ToString())
				nudColumns.Text = nudColumns.Value.ToString();

		}

		public override string GetConditionalTopicId()
		{
			// The help topic depends on which tab remains selected.
			if (tabControl.SelectedTab.Name.Equals("tpConfigure", StringComparison.InvariantCultureIgnoreCase))
				return "COMBI:20";
			if (tabControl.SelectedTab.Name.Equals("tpBrowse", StringComparison.InvariantCultureIgnoreCase))
				return "COMBI:26";
			return string.Empty ;
		}

		private void FillLocalizedComboItems()
		{
			if (0 == cboConfigType.Items.Count)
			{
				cboConfigType.Items.Add(Resources.PlateConfigType1);
				cboConfigType.Items.Add(Resources.PlateConfigType2);
			}
		}
	}
}
