using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers.TaskPane;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses;
using LanveTec.EvneRex.Interop.AxChemDrawControl;
using LanveTec.EvneRex.Interop.ChemDrawControl;
using LanveTec.ChemScript22;

using Microsoft.Office.Interop.Excel;

using Font = Microsoft.Office.Interop.Excel.Font;
using Window = Microsoft.Office.Interop.Excel.Window;
using Application = Microsoft.Office.Interop.Excel.Application;
using LibChemDrawWrapper = LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
	partial class CommandHandler
    {
        #region Private Methods
        /// <summary>
        /// Re-renders every structure cell in the selection using a style sheet the user picks. The
        /// global style buffer is swapped only for the duration of the re-render.
        /// </summary>
        void MoleculeStyle()
        {
            if (!SelectionIsRange()) return;

			byte[] styleSheet = null, originalStyleBuffer = null;
			using (
				System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog
				{
					Title = Resources.StyleSheetDialogTitle,
					Filter = Resources.StyleSheetDialogFilter
				})
			{
				//	read initial directory from registry info
				RegistryKey styleSheetKey;

				// The ChemDraw style-sheet folder is looked up machine-wide first, then per user.
				// If neither key exists, the dialog opens at its default folder.
				using (
					styleSheetKey =
						Registry.LocalMachine.OpenSubKey(RegistryPath.ChemDrawStyleSheetInfoKey))
				{
					if (styleSheetKey == null)
					{
						styleSheetKey =
							Registry.CurrentUser.OpenSubKey(RegistryPath.ChemDrawStyleSheetInfoKey);
					}

					if (styleSheetKey != null)
						fileDialog.InitialDirectory =
							styleSheetKey.GetValue("ChemDraw Items Default Path") as string;
				}

				if (DialogResult.Cancel == fileDialog.ShowDialog())
					return;

				using (FileStream stream = new FileStream(fileDialog.FileName, FileMode.Open,
				                                          FileAccess.Read))
				{
					// The whole style-sheet file is held in memory and handed to the renderer as
					// raw bytes.
					styleSheet = new byte[stream.Length];
					stream.Read(styleSheet, 0, (int) stream.Length);
				}
			}

            if (styleSheet != null)
			{
				try
				{
					// The previous buffer is kept so the finally block can put it back. Without
					// that, the chosen style would stay active for every later picture.
					originalStyleBuffer = Globals.StyleBuffer;
					Globals.StyleBuffer = styleSheet;

					Globals.CheckCDAXActivation();
					// Trimming to the used range keeps whole-column or whole-row selections from
					// walking about a million empty cells.
					_Selection = _Selection.LimitToUsedRange();
					int totalCells = _Selection.Cells.Count;
					int processed = 0;
					_Selection.ForEachCSCell((cell, cellData) =>
					{
						AddPicture(_ActiveSheet, cellData.Data, cell, cellData.Text);
						// The progress is an integer percent of the trimmed cell count. For
						// example, the 3rd of 8 cells shows 3 * 100 / 8 = 37.
						ClassFactory.ThisApplication.StatusBar = string.Format(Resources.Msg_ApplyingStyle,
							++processed * 100 / totalCells);
					});
				}
				finally
				{
					Globals.StyleBuffer = originalStyleBuffer;
				}
            }
        }

        /// <summary>
        /// Opens the active cell's structure in the ChemDraw control out of place, or starts a new
        /// one, and waits until editing ends. It then writes the picture back, plus the formula
        /// text when the cell still shows the structure's default text, and records one undo step.
        /// </summary>
        void AddMolecule()
        {
            bool savedEditDirectlyInCell = false;
            UndoRedoClasses.UndoRedoState newUndoRedoState = null;
            AxChemDrawCtl ctl = ClassFactory.ChemDrawControl;
            try
            {
                //Disable the Edit Directly property so that the 
                //update to the cell with the embedded object does not
                //cause a insitu edit session to start
                savedEditDirectlyInCell = ClassFactory.ThisApplication.EditDirectlyInCell;
                // This is restored in the finally block whatever path leaves the method, including
                // the early returns.
                ClassFactory.ThisApplication.EditDirectlyInCell = false;
                
                //Clean up any prior data
                ctl.Objects.Clear();
                //Need to disable ViewOnly property as it stops out of place
                //edits on the control
                ctl.ViewOnly = false;

                CellData cellData = Globals.GetCellData(_ActiveCell);

                // A cell without an object name gets a new structure. A cancelled confirmation
                // returns before any cell state is saved or any undo step is recorded.
                if (cellData.ObjectName == null)
                {
                    //This is the case where we add new object to the worksheet 
                    newUndoRedoState = new UndoRedoClasses.UndoRedoState("EditMolecule", Resources.UndoStr_AddMolecule);
                    if (Properties.Settings.Default.AskBeforeAddingMolecule
                        &&
                        DialogResult.No ==
                        MessageBox.Show(Resources.Msg_AddNewMolecule,
                                        Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        )
                    {
                        return;
                    }
                }
                else
                {
                    //This is the case where we are going to edit existing object 
                    newUndoRedoState = new UndoRedoClasses.UndoRedoState("EditMolecule", Resources.UndoStr_EditMolecule);
                    // Only CDX data is loaded into the control. A new structure starts from the
                    // cleared, empty control.
                    ctl.set_Data("chemical/x-cdx", cellData.Data);
                }

                // Toggle on the OutOfPlace edit mode in the control
                ctl.EditOutOfPlaceRun();
                //While we are editing the molecule, Office should not be interactive.
                ClassFactory.ThisApplication.Interactive = false;
                // This is a busy-wait on the UI thread. DoEvents keeps the ChemDraw window
                // responsive, and the sleep keeps the loop from spinning a core. The loop only
                // ends when the control leaves out-of-place mode.
                while (ctl.EditOutOfPlaceStatus)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                //We may reach here due to the fact that user closed the ChemDraw control
                //window, or there is no chemical stucture data in the control. hence we show
                //the user a message to that effect.
                if (ctl.Objects.Count == 0 || ctl.Objects.Atoms.Count == 0)
                {
                    MessageBox.Show(Resources.Msg_NotValidStructure,
                                    Resources.MsgBoxTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    return;
                }

                int captions = ctl.Objects.Captions.Count;
                // Every caption except "+" is deleted, walking down from the last index. After a
                // delete the count is re-read and the walk restarts from the new end, because the
                // collection's indices shift.
                while (captions >= 1)
                {
                    if (ctl.Objects.Captions.Item(captions).Text != "+")
                    {
                        ctl.Objects.Captions.Item(captions).Delete();
                        captions = ctl.Objects.Captions.Count;
                    }
                    else
                    {
                        captions--;
                    }
                }

                //Get the modified structure data from the control.
                byte[] data = (byte[]) ctl.DataObject.GetData(ClipboardHelper.ClipboardManager.Formats.CDIFFormatIdentifier);

                //Get the Data and properties from the passed range.If the RTFformula of the
                //acive range of cell is still matching to the cell data object, only then proceed.
                cellData = Globals.GetCellData(_ActiveCell);
                // The cell data is re-read after editing, because it is compared with the cell's
                // current text to decide whether the formula may overwrite it.
                byte[] formatFlags;
                string rtfFormula = GetFormulaFromClipboardMol(data, out formatFlags);

                // The undo snapshot is taken before the cell value or picture changes. The redo
                // snapshot is taken after both, so the pair spans exactly this edit.
                newUndoRedoState.UndoState.SaveRangeState(_ActiveCell);
                // The formula replaces the cell text only while the cell still shows the
                // structure's default text. A name the user typed is kept.
                if (cellData != null && null != rtfFormula && (_ActiveCell.Value2 as string) == cellData.Text)
                {
                    _ActiveCell.Value2 = rtfFormula;
                    FormatFormulaWithFlags(_ActiveCell, formatFlags);
                }

                //Insert the deleted one after modification.
                AddPicture(_ActiveSheet,
                           data,
                           _ActiveCell,
                           rtfFormula).Select(true);
                // Re-selecting the cell moves focus off the newly selected picture.
                _ActiveCell.Select();
                newUndoRedoState.RedoState.SaveRangeState(_ActiveCell);
                _undoRedoManager.CurrentState = newUndoRedoState;
            }
            finally
            {
                // Clearing the control here leaves no edited structure behind for the next
                // command. Dirty forces Excel to recalculate formulas that depend on this cell.
                ctl.Objects.Clear();
                //Enable the EditDirectlyInCell property again
                ClassFactory.ThisApplication.EditDirectlyInCell = savedEditDirectlyInCell;
                ClassFactory.ThisApplication.Interactive = true;
                _ActiveCell.Dirty();
            }
        }

        void MoleculeProperties()
        {
            CellData cellData = Globals.GetCellData(_ActiveCell);
            if (cellData.Data != null) Globals.ShowProperties(cellData.Data);
        }

        void Preferences()
        {
            using (frmOptions dialog = new frmOptions(new AddInOption()))
            {
                // Settings are saved and applied only on OK. On cancel they are reloaded, which
                // discards whatever the dialog changed in memory.
                if (DialogResult.OK == dialog.ShowDialog(ClassFactory.Win32hWnd))
                {
                    Properties.Settings.Default.Save();
                    Globals.RefreshStyleBuffer(Properties.Settings.Default.DefaultStyleSheet);
                    // The double-click hook is installed only on cdxl sheets with the option
                    // turned on. The empty string clears any existing hook.
                    ClassFactory.ThisApplication.OnDoubleClick = _ActiveSheet.IsCdxlSheet() && Properties.Settings.Default.DoubleClickToAddMolecule ? "ChemDrawExcel22.xla!'Execute \"1003\", 0'" : string.Empty;
                }
                else
                {
                    Properties.Settings.Default.Reload();
                }
            }
        }

        void CombiPreferences()
        {
            using (frmCombiOptions dialog = new frmCombiOptions(new AddInOption()))
            {
                // As with Preferences, the settings are saved on OK and reloaded on cancel.
                if (DialogResult.OK == dialog.ShowDialog(ClassFactory.Win32hWnd))
                {
                    Properties.Settings.Default.Save();
                }
                else
                {
                    Properties.Settings.Default.Reload();
                }
            }
        }

        void NameMolecule()
        {
            if (!SelectionIsRange()) return;
            
            using (frmRename dialog = new frmRename())
            {
                Range range = ClassFactory.ThisApplication.Selection as Range;

				// A single-cell selection pre-fills the dialog with the cell's current text. A
				// multi-cell selection starts blank.
				if (range.Cells.GetCountLarge() == 1)
				{
					Globals.GetCellData(_ActiveCell);
					dialog.StructureName= _ActiveCell.Value2 as string;
				}
				else
					dialog.StructureName= string.Empty;

				if (DialogResult.Cancel == dialog.ShowDialog())
					return;

				ClassFactory.ThisApplication.ScreenUpdating = false;
                // One row past the bottom of the used range. The loop stops there, so selecting
                // whole columns does not visit every empty row.
                int usedUpIRows = _ActiveSheet.UsedRange.Row + _ActiveSheet.UsedRange.Rows.Count;
                foreach (Range cell in range.Cells)
                {
                    CellData cellData = Globals.GetCellData(cell);
                    // Only cells that carry structure data are renamed. Other cells in the
                    // selection are left untouched.
                    if (cellData.Data != null)
                    {
                        cell.Value2 = dialog.UseDefaultText
                                          ? cellData.Text
                                          : dialog.StructureName;
                    }

                    if (cell.Row > usedUpIRows)
                        break;
                }

                if (dialog.UseDefaultText) 
                {
                    // Formula formatting is applied only when default text was restored, because a
                    // custom name is not a formula.
                    if (Properties.Settings.Default.AlwaysFormatFormula)
                    {
                        FormatFormulaColumn(range);
                    }
                }
            }
        }

        void CombiSelectIDColumn()
        {
            using (frmSelectIDHeader dialog = new frmSelectIDHeader())
            {
                dialog.ShowDialog();
            }
        }

        void AboutChemDrawExcel()
        {
            using (frmAbout dialog = new frmAbout())
            {
                dialog.ShowDialog();
            }
        }

        void ActivateEvneRex()
        {
            LibChemDrawWrapper.Globals.Activate();
        }

        void ShowChemDrawFunctions()
        {
            ExcelAddIn.TaskPaneController.ShowPane(UIHandlers.TaskPane.Panes.Functions);
        }

        void ShowExperiments()
        {
            ExcelAddIn.TaskPaneController.ShowPane(UIHandlers.TaskPane.Panes.CombiChem);    
        }

        void Help()
        {
            ShowHelpInternal(null, HelpFileName, null);
        }

        void CombiHelp()
        {
            ShowHelpInternal(null, CombiHelpFileName, "19");
        }

        #region Private Methods To Handle PDFHelp
        /// <summary>
        /// Returns the data block around the selection, trimmed so it starts at the last header
        /// column whose text matches the first entry of TableHeaderText. Returns null when a header
        /// is empty or the first header does not match. A single-row block falls back to the raw
        /// selection.
        /// </summary>
        Range GetTable()
        {
            if (!SelectionIsRange()) return null;
            
            Range table = _Selection.CurrentRegion();
            if (table.Rows.GetCountLarge() > 1)
            {
                int hdrColLeft = 0;

                // On master reactant sheets the first column is excluded before the headers are
                // checked.
                if ((_ActiveSheet.GetCdxlProperty()).SheetType == EvneRexSheetType.MasterReactant)
                {
                    //Skip the first column and start parsing the table from the second column
                    //for the reactant columns.
                    table = table.Worksheet.Range[table.Cells[1, 2], table.Cells[table.Rows.Count, table.Columns.Count]];
                }

                string headerColumn = null;
                int hdrColRight = hdrColLeft;
                string[] hdrToParse = Resources.TableHeaderText.Split(',');
                // Header cells are read 1-based, so column i of the loop is cell (1, i + 1).
                for (int i = hdrColLeft; i < table.Columns.Count; i++)
                {
                    headerColumn = (table.Cells[1, i + 1] as Range).Value2 as string;
                    if (string.IsNullOrEmpty(headerColumn))
                    {
                        table = null;
                        break;
                    }
                    else if (hdrColLeft == i && headerColumn.ToLower().CompareTo(hdrToParse[0].ToLower()) != 0)
                    {
                        table = null;
                        break;
                    }
                    else if (i != hdrColLeft && headerColumn.ToLower().CompareTo(hdrToParse[0].ToLower()) == 0)
                    {
                        //if this is the final header column
                        hdrColRight = i;
                    }
                }

                // If the matching header repeats, the table is narrowed to start at the last
                // repeat. For example, a match in the first and third columns keeps columns 3
                // onward.
                if (hdrColLeft != hdrColRight && null != table)
                {
                    table = table.Range[table.Cells[1, hdrColRight + 1],
                        table.Cells[table.Rows.Count, table.Columns.Count]];
                }
            }
            else
            {
                table = ClassFactory.ThisApplication.Selection as Range;
            }

            return table;
        }

        internal string GetFormulaFromClipboardMol(byte[] cdxData, out byte[] formatFlags)
        {
            string formulaText = null;
            IntPtr cdxBinaryBuff = System.IntPtr.Zero;
            LibChemDrawWrapper.ClipboardMol clipboardMol = null;
            try
            {
                // The native wrapper reads the CDX data from unmanaged memory. The copy is freed,
                // and the wrapper released, in finally even when formula extraction throws.
                cdxBinaryBuff = Marshal.AllocHGlobal(cdxData.Length);
                Marshal.Copy(cdxData, 0, cdxBinaryBuff, cdxData.Length);
                clipboardMol = new LibChemDrawWrapper.ClipboardMol(cdxBinaryBuff);
                formulaText = clipboardMol.GetFormulaWithFormatting(out formatFlags);
            }
            finally
            {
                if (System.IntPtr.Zero != cdxBinaryBuff)
                    Marshal.FreeHGlobal(cdxBinaryBuff);

                if (null != clipboardMol)
                    clipboardMol.Release();
            }
            return formulaText;
        }
        #endregion
        internal void ShowHelpInternal(Control parent, string helpFile, string keyword)
        {
            if (File.Exists(helpFile))
            {
                // A file ending in "pdf" opens at a named destination. An unknown or missing
                // keyword falls back to the combinatorial-chemistry destination. Any other file
                // goes through WinForms help by topic id.
                if (!string.IsNullOrEmpty(helpFile) && helpFile.Length > 4 && helpFile.Substring(helpFile.Length - 3) == "pdf")
                {
                    string helpLinkDest = "nameddest=\"";
                    if (!string.IsNullOrEmpty(keyword) && _PDFHelpMap.ContainsKey(keyword))
                    {
                        helpLinkDest += _PDFHelpMap[keyword];
                    }
                    else
                    {
                        helpLinkDest += "ChemDrawExcelCombiChem";
                    }
                    helpLinkDest += "\"";
                    LibChemDrawWrapper.Globals.ShowHelpPDF(helpFile, helpLinkDest);
                }
                else
                {
                    System.Windows.Forms.Help.ShowHelp(parent, helpFile, HelpNavigator.TopicId, keyword);
                }
            }
            else
            {
                MessageBox.Show(Resources.Msg_NoHelpFile, Resources.MsgBoxTitle,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Add new cdxl formatted excel worksheet to the active document.
        /// </summary>
        void NewWorksheet()
        {
            // New sheets are named from the WorksheetName resource plus the first unused integer.
            AddWorksheet(EvneRexSheetType.Normal).Name = GetNextWorksheetName();
            Globals.LastWorksheetWasCdxl = true;
        }

        void CombiNewWorkSheet()
        {
            // The combi reaction sheet is only added to an open workbook, even though AddWorksheet
            // can create a workbook itself.
            if (ClassFactory.ThisApplication.Workbooks.Count == 0)
            {
                MessageBox.Show(Resources.Msg_NoWorkbook,
                                Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _CFReactantSearch = null;

            Worksheet addedWorksheet = AddWorksheet(EvneRexSheetType.Reaction);
            addedWorksheet.Name = Resources.CombiWorksheetName;
            //Special case to save this worksheet as the reaction scheme sheet.
            ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name]._ReactionSheet = addedWorksheet;

            FormatCombiWorksheet(addedWorksheet, EvneRexSheetType.Reaction);
            (addedWorksheet.Cells[2, 1] as Range).Select();
        }

        /// <summary>
        /// Makes the next experiment: an experiment reactant sheet of the rows marked Use on each
        /// master reactant sheet, and a product sheet holding each product the generic reaction
        /// gives for one reactant of each sheet, with the IDs of the reactants it came from.
        /// </summary>
        void CombiNewExperiment()
        {
            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            // The Experiments pane and the command line start this command whatever its ribbon
            // state, so the conditions of that state are checked here.
            if (workbookData._CSEnumerator == null || workbookData._MasterReactantSheets.Count == 0
                || workbookData._MasterReactantSheets.Count != workbookData._CSEnumerator.GenericComponents().Count)
            {
                MessageBox.Show(Resources.Msg_InvalidReactantSheets, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            List<List<int>> useRows = new List<List<int>>();
            foreach (Worksheet master in workbookData._MasterReactantSheets)
            {
                if (GetColumnIndex(master, Resources.UseColumnText, 4, 1) != 1)
                {
                    MessageBox.Show(Resources.Msg_UseColumnNotFound, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                int lastRow = master.UsedRange.Row + master.UsedRange.Rows.Count - 1;
                useRows.Add(Enumerable.Range(5, Math.Max(0, lastRow - 4)).Where(row =>
                    string.Equals(Convert.ToString((master.Cells[row, 1] as Range).Value2), Resources.CombiUseReactant, StringComparison.CurrentCultureIgnoreCase)
                    && Globals.GetCellData(master.Cells[row, 2] as Range).Data != null).ToList());
                if (useRows[useRows.Count - 1].Count == 0)
                {
                    MessageBox.Show(Resources.Msg_NoReactants, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            ClassFactory.ThisApplication.ScreenUpdating = false;
            int experiment = workbookData._Experiments.Keys.DefaultIfEmpty(0).Max() + 1;
            WorkbookData.ExperimentData experimentData = new WorkbookData.ExperimentData();
            string idHeader = Properties.Settings.Default.ReactantIDColumnHeader;
            // For each master reactant sheet, its reactants (on the experiment sheet) and their IDs.
            List<List<KeyValuePair<ChemicalData, string>>> reactants = new List<List<KeyValuePair<ChemicalData, string>>>();
            for (int i = 0; i < useRows.Count; i++)
            {
                Worksheet master = workbookData._MasterReactantSheets[i];
                Worksheet sheet = AddWorksheet(EvneRexSheetType.ExptReactant);
                sheet.Name = string.Format("{0}{1}", string.Format(Resources.ExpReactantSheetName, experiment), i + 1);
                sheet.SetExperimentIndex(experiment);
                sheet.SetReactantIndex(i + 1);
                int columns = master.UsedRange.Column + master.UsedRange.Columns.Count - 1;
                CopyCombiRow(master, 4, sheet, 4, columns);
                for (int k = 0; k < useRows[i].Count; k++)
                {
                    CopyCombiRow(master, useRows[i][k], sheet, 5 + k, columns);
                }
                FormatCombiWorksheet(sheet, EvneRexSheetType.ExptReactant);
                experimentData._ExperimentSheets.Add(sheet);
                int idColumn = CombiIDColumn(sheet);
                reactants.Add(Enumerable.Range(5, useRows[i].Count).Select(row => new KeyValuePair<ChemicalData, string>(
                    ChemicalData.LoadData(Convert.ToBase64String(Globals.GetCellData(sheet.Cells[row, 2] as Range).Data)),
                    CombiReactantID(sheet, idColumn, row))).ToList());
            }

            // Every choice of one reactant per sheet, counted like the digits of a number.
            int total = reactants.Aggregate(1, (count, list) => count * list.Count);
            OperationEventArgs e = new OperationEventArgs(total, ProgressDisplayIcon.Experiment, Resources.Msg_Enumerating);
            OperationInit(this, e);
            int[] choice = new int[reactants.Count];
            HashSet<string> productCodes = new HashSet<string>();
            bool discarded = false;
            List<KeyValuePair<ReactionData, string[]>> products = new List<KeyValuePair<ReactionData, string[]>>();
            for (int done = 1; done <= total; done++)
            {
                ReactionData reaction = workbookData._CSEnumerator.Enumerate(choice.Select((c, i) => reactants[i][c].Key).ToArray());
                if (reaction != null)
                {
                    if (Properties.Settings.Default.DiscardDuplicateProducts && !productCodes.Add(reaction.Products.CanonicalCode()))
                        discarded = true;
                    else
                        products.Add(new KeyValuePair<ReactionData, string[]>(reaction, choice.Select((c, i) => reactants[i][c].Value).ToArray()));
                }
                for (int i = choice.Length - 1; i >= 0 && ++choice[i] == reactants[i].Count; i--)
                {
                    choice[i] = 0;
                }
                e.ProcessedCount = done;
                OperationProgress(this, e);
                if (e.Cancel)
                    break;
            }
            OperationComplete(this, e);

            Worksheet productSheet = AddWorksheet(EvneRexSheetType.ExptProd);
            productSheet.Name = string.Format(Resources.ExpProductSheetName, experiment);
            productSheet.SetExperimentIndex(experiment);
            (productSheet.Cells[4, 1] as Range).Value2 = Resources.StructurePrefix;
            for (int i = 0; i < reactants.Count; i++)
            {
                (productSheet.Cells[4, i + 2] as Range).Value2 = string.Format("{0}{1} {2}", Resources.ReactantWorksheetName, i + 1, idHeader.Length == 0 ? Resources.SelectIDDefaultItemText : idHeader);
            }
            for (int n = 0; n < products.Count; n++)
            {
                Range cell = productSheet.Cells[5 + n, 1] as Range;
                ChemicalData product = Properties.Settings.Default.ShowFullReaction ? products[n].Key : products[n].Key.Products;
                AddStructure(productSheet, Convert.FromBase64String(product.CDXBase64), cell);
                for (int i = 0; i < reactants.Count; i++)
                {
                    (productSheet.Cells[5 + n, i + 2] as Range).Value2 = products[n].Value[i];
                }
            }
            FormatCombiWorksheet(productSheet, EvneRexSheetType.ExptProd);
            experimentData._ProductSheet = productSheet;
            workbookData._Experiments[experiment] = experimentData;
            ClassFactory.ThisApplication.ScreenUpdating = true;
            if (ExcelAddIn.TaskPaneController.CombiChem != null)
            {
                ExcelAddIn.TaskPaneController.CombiChem.UpdateExperimentList();
            }

            if (discarded)
            {
                MessageBox.Show(Resources.Msg_ProductsDiscarded, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (products.Count == 0)
            {
                MessageBox.Show(Resources.Msg_CombiNoProducts, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (DialogResult.Yes == MessageBox.Show(Resources.Msg_CombiCreateProductLib, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Title = Resources.ProductLibSaveDialogTitle, Filter = Resources.ProductLibSaveDialogFilter, FileName = Resources.ProductLibSaveDialogDefaultFileName })
                {
                    if (DialogResult.OK == dialog.ShowDialog())
                    {
                        // One SD record a product, with the IDs of its reactants as data items.
                        using (StreamWriter library = new StreamWriter(dialog.FileName))
                        {
                            foreach (KeyValuePair<ReactionData, string[]> product in products)
                            {
                                library.Write(product.Key.Products.WriteData("chemical/x-mdl-molfile"));
                                for (int i = 0; i < reactants.Count; i++)
                                {
                                    library.Write(">  <{0}{1}>\n{2}\n\n", Resources.ReactantWorksheetName, i + 1, product.Value[i]);
                                }
                                library.Write("$$$$\n");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a row of a combinatorial sheet to another sheet: values, and structures with
        /// their pictures.
        /// </summary>
        private void CopyCombiRow(Worksheet from, int fromRow, Worksheet to, int toRow, int columns)
        {
            for (int column = 1; column <= columns; column++)
            {
                CopyCombiCell(from.Cells[fromRow, column] as Range, to.Cells[toRow, column] as Range);
            }
        }

        /// <summary>
        /// Copies a cell of a combinatorial sheet: its value, and a structure with its picture.
        /// </summary>
        private void CopyCombiCell(Range source, Range target)
        {
            CellData cellData = Globals.GetCellData(source);
            if (cellData.Data != null)
            {
                AddPicture(target.Worksheet, cellData.Data, target, cellData.Text);
            }
            target.Value2 = source.Value2;
        }

        /// <summary>
        /// The active experiment sheet's experiment, or null.
        /// </summary>
        private WorkbookData.ExperimentData ActiveExperiment()
        {
            WorkbookData.ExperimentData experiment;
            ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name]._Experiments.TryGetValue(_ActiveSheet.GetCdxlProperty().ExperimentIndex, out experiment);
            return experiment;
        }

        void CombiExperimentHideCurrent()
        {
            WorkbookData.ExperimentData experiment = ActiveExperiment();
            if (experiment != null)
            {
                experiment.ValidateState();
                experiment.Visibility(XlSheetVisibility.xlSheetHidden);
            }
        }

        void CombiExperimentHideAll()
        {
            AllExperimentsVisibility(XlSheetVisibility.xlSheetHidden);
        }

        void CombiExperimentShowAll()
        {
            AllExperimentsVisibility(XlSheetVisibility.xlSheetVisible);
        }

        /// <summary>
        /// Hides or shows the sheets of every experiment of the active workbook that still has them.
        /// </summary>
        private static void AllExperimentsVisibility(XlSheetVisibility visible)
        {
            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            foreach (WorkbookData.ExperimentData experiment in workbookData._Experiments.Values)
            {
                experiment.ValidateState();
            }
            workbookData.ExperimentsVisibility(visible);
        }

        /// <summary>
        /// Highlights the rows of the active experiment's other sheets that are related to the
        /// selected rows: a product's reactants, or a reactant's products, by the reactant IDs
        /// the product sheet holds.
        /// </summary>
        void CombiHighlightRelated()
        {
            WorkbookData.ExperimentData experiment = ActiveExperiment();
            if (experiment == null || experiment._ProductSheet == null || !SelectionIsRange())
                return;
            CdxlSheetProperty property = _ActiveSheet.GetCdxlProperty();
            List<int> selectedRows = _Selection.Rows.Cast<Range>().Select(row => row.Row).Where(row => row > 4).Distinct().ToList();
            foreach (Worksheet sheet in experiment._ExperimentSheets)
            {
                int reactantIndex = sheet.GetCdxlProperty().ReactantIndex;
                // The product sheet's column of this reactant sheet's IDs.
                int productColumn = reactantIndex + 1;
                Func<int, string> productID = row => Convert.ToString((experiment._ProductSheet.Cells[row, productColumn] as Range).Value2);
                int idColumn = CombiIDColumn(sheet);
                if (property.SheetType == EvneRexSheetType.ExptProd)
                {
                    HashSet<string> ids = new HashSet<string>(selectedRows.Select(productID));
                    HighlightRows(sheet, row => ids.Contains(CombiReactantID(sheet, idColumn, row)));
                }
                else if (property.ReactantIndex == reactantIndex)
                {
                    HashSet<string> ids = new HashSet<string>(selectedRows.Select(row => CombiReactantID(sheet, idColumn, row)));
                    HighlightRows(experiment._ProductSheet, row => ids.Contains(productID(row)));
                }
            }
        }

        /// <summary>
        /// The column of an experiment reactant sheet headed as chosen with Select ID Column, or 0.
        /// </summary>
        private int CombiIDColumn(Worksheet sheet)
        {
            string idHeader = Properties.Settings.Default.ReactantIDColumnHeader;
            return idHeader.Length == 0 ? 0 : GetColumnIndex(sheet, idHeader, 4, 1);
        }

        /// <summary>
        /// A reactant's ID on an experiment reactant sheet: its value in the ID column (see
        /// CombiIDColumn), or its row number when there is none.
        /// </summary>
        private static string CombiReactantID(Worksheet sheet, int idColumn, int row)
        {
            return idColumn > 0 ? Convert.ToString((sheet.Cells[row, idColumn] as Range).Value2) : row.ToString();
        }

        /// <summary>
        /// The fill of highlighted rows (yellow).
        /// </summary>
        private const int CombiHighlightColor = 6;

        /// <summary>
        /// Fills the used cells of the table rows (from row 5) for which related is true.
        /// </summary>
        private static void HighlightRows(Worksheet sheet, Func<int, bool> related)
        {
            int lastRow = sheet.UsedRange.Row + sheet.UsedRange.Rows.Count - 1;
            int lastColumn = sheet.UsedRange.Column + sheet.UsedRange.Columns.Count - 1;
            foreach (int row in Enumerable.Range(5, Math.Max(0, lastRow - 4)).Where(related))
            {
                sheet.Range[sheet.Cells[row, 1] as Range, sheet.Cells[row, lastColumn] as Range].Interior.ColorIndex = CombiHighlightColor;
            }
        }

        /// <summary>
        /// Takes the highlighting away from every experiment sheet.
        /// </summary>
        void CombiUnHighlightAll()
        {
            foreach (WorkbookData.ExperimentData experiment in ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name]._Experiments.Values)
            {
                experiment.ValidateState();
                foreach (Worksheet sheet in experiment._ExperimentSheets.Concat(new[] { experiment._ProductSheet }).Where(sheet => sheet != null))
                {
                    sheet.UsedRange.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
                }
            }
        }

        /// <summary>
        /// Configures the wells of the plates (compound, empty or control) for the active
        /// experiment sheet's kind, reactant or product; OK keeps the layout for the workbook.
        /// </summary>
        void CombiPlatesConfigure()
        {
            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            using (frmPlates dialog = new frmPlates { ConfigureMode = true, ConfigTypeReactant = _ActiveSheet.GetCdxlProperty().SheetType == EvneRexSheetType.ExptReactant })
            {
                if (DialogResult.OK == dialog.ShowDialog(ClassFactory.Win32hWnd))
                {
                    if (dialog.ConfigTypeReactant)
                        workbookData._ReactantPlates = dialog.GetConfigPlatesState();
                    else
                        workbookData._ProductPlates = dialog.GetConfigPlatesState();
                }
            }
        }

        /// <summary>
        /// Assigns the compound rows of the active experiment sheet, in their order, to the
        /// compound wells of as many plates of the configured layout as they need, the wells taken
        /// as AssignCompoundsFrom says. The well columns (PlatesHeaderText) are added after the
        /// table when missing; a row is inserted for each control or empty well on the way, so
        /// that each plate's wells take consecutive rows.
        /// </summary>
        void CombiPlatesAssignToWell()
        {
            byte[,] plates = ActivePlates();
            if (!plates.Cast<byte>().Contains((byte)0))
            {
                MessageBox.Show(Resources.Msg_WellAssignmentInvalid, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            int column = WellPlateColumn();
            if (column == 0)
            {
                column = _ActiveSheet.UsedRange.Column + _ActiveSheet.UsedRange.Columns.Count;
                string[] headers = Resources.PlatesHeaderText.Split(',');
                for (int i = 0; i < headers.Length; i++)
                {
                    (_ActiveSheet.Cells[4, column + i] as Range).Value2 = headers[i];
                }
            }
            else
            {
                // Assigned again from the start.
                DeleteWellRows();
            }
            int rows = plates.GetLength(0), columns = plates.GetLength(1);
            bool topToBottom = Properties.Settings.Default.AssignCompoundsFrom == (int)optAssignType.TopToBottom;
            int compounds = _ActiveSheet.UsedRange.Row + _ActiveSheet.UsedRange.Rows.Count - 5;
            for (int well = 0, row = 5; compounds > 0; well++, row++)
            {
                int index = well % (rows * columns);
                int wellRow = topToBottom ? index % rows : index / columns, wellColumn = topToBottom ? index / rows : index % columns;
                if (plates[wellRow, wellColumn] == 0)
                {
                    compounds--;
                }
                else
                {
                    (_ActiveSheet.Cells[row, 1] as Range).EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                    (_ActiveSheet.Cells[row, 1] as Range).Value2 = plates[wellRow, wellColumn] == 1 ? Resources.CombiEmptyWellText : Resources.CombiControlWellText;
                }
                (_ActiveSheet.Cells[row, column] as Range).Value2 = well / (rows * columns) + 1;
                (_ActiveSheet.Cells[row, column + 1] as Range).Value2 = wellRow + 1;
                (_ActiveSheet.Cells[row, column + 2] as Range).Value2 = wellColumn + 1;
            }
        }

        /// <summary>
        /// Shows the plates assigned on the active experiment sheet; a click on a well selects its
        /// row.
        /// </summary>
        void CombiPlatesBrowse()
        {
            int column = WellPlateColumn();
            if (column == 0)
            {
                MessageBox.Show(Resources.Msg_WellColumnsNotFound, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Dictionary<int, string> plateRows = AssignedPlates(column);
            if (plateRows.Count == 0)
            {
                MessageBox.Show(Resources.Msg_WellsNotAssigned, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            using (frmPlates dialog = new frmPlates { ConfigureMode = false, PlateCount = plateRows.Count, PlateInfoMap = plateRows })
            {
                dialog.ShowDialog(ClassFactory.Win32hWnd);
            }
        }

        /// <summary>
        /// Takes the assignment away: the rows of control and empty wells and the well columns.
        /// </summary>
        void CombiPlatesRemoveAssignments()
        {
            int column = WellPlateColumn();
            if (column == 0)
            {
                MessageBox.Show(Resources.Msg_WellColumnsNotFound, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DeleteWellRows();
            _ActiveSheet.Range[_ActiveSheet.Cells[4, column] as Range, _ActiveSheet.Cells[4, column + 2] as Range].EntireColumn.Delete(XlDeleteShiftDirection.xlShiftToLeft);
        }

        /// <summary>
        /// Adds a plate sheet for each plate assigned on the active experiment sheet, named after
        /// it and the plate's number: the grid of wells, labelled as PlateRowLabel and
        /// PlateColumnLabel say, each well holding its compound's structure, or the text of a
        /// control or empty well (a compound without structure is unknown).
        /// </summary>
        void CombiPlatesCreateWorksheets()
        {
            Worksheet sheet = _ActiveSheet;
            int column = WellPlateColumn();
            Dictionary<int, string> plateRows = column == 0 ? new Dictionary<int, string>() : AssignedPlates(column);
            if (plateRows.Count == 0)
            {
                MessageBox.Show(Resources.Msg_WellsNotAssigned, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Func<int, string> name = plate => string.Format("{0} {1}", sheet.Name, plate);
            if (ClassFactory.ThisApplication.Worksheets.Cast<Worksheet>().Any(worksheet => plateRows.Keys.Select(name).Contains(worksheet.Name)))
            {
                MessageBox.Show(Resources.Msg_CombiSheetExist, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            byte[,] plates = ActivePlates();
            int structureColumn = GetColumnIndex(sheet, Resources.StructurePrefix, 4, 1);
            foreach (KeyValuePair<int, string> plate in plateRows)
            {
                Worksheet plateSheet = AddWorksheet(EvneRexSheetType.Plate);
                plateSheet.Name = name(plate.Key);
                for (int i = 1; i <= plates.GetLength(0); i++)
                {
                    (plateSheet.Cells[i + 1, 1] as Range).Value2 = PlateLabel(i, Properties.Settings.Default.PlateRowLabel);
                }
                for (int i = 1; i <= plates.GetLength(1); i++)
                {
                    (plateSheet.Cells[1, i + 1] as Range).Value2 = PlateLabel(i, Properties.Settings.Default.PlateColumnLabel);
                }
                string[] span = plate.Value.Split(',');
                for (int row = int.Parse(span[0]); row <= int.Parse(span[1]); row++)
                {
                    Range well = plateSheet.Cells[Convert.ToInt32((sheet.Cells[row, column + 1] as Range).Value2) + 1,
                        Convert.ToInt32((sheet.Cells[row, column + 2] as Range).Value2) + 1] as Range;
                    string text = Convert.ToString((sheet.Cells[row, 1] as Range).Value2);
                    Range structure = sheet.Cells[row, structureColumn] as Range;
                    if (text == Resources.CombiControlWellText || text == Resources.CombiEmptyWellText)
                        well.Value2 = text;
                    else if (Globals.GetCellData(structure).Data == null)
                        well.Value2 = Resources.CombiUnknownWellText;
                    else
                        CopyCombiCell(structure, well);
                }
            }
        }

        /// <summary>
        /// Deletes the plate sheets once the user confirms.
        /// </summary>
        void CombiPlatesDeleteWorksheets()
        {
            List<Worksheet> plateSheets = ClassFactory.ThisApplication.Worksheets.Cast<Worksheet>()
                .Where(worksheet => worksheet.GetCdxlProperty().SheetType == EvneRexSheetType.Plate).ToList();
            if (plateSheets.Count == 0)
            {
                MessageBox.Show(Resources.Msg_NoPlateWorksheets, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (DialogResult.Yes == MessageBox.Show(Resources.Msg_DeletePlateWorksheets, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                try
                {
                    ClassFactory.ThisApplication.DisplayAlerts = false;
                    plateSheets.ForEach(worksheet => worksheet.Delete());
                }
                finally
                {
                    ClassFactory.ThisApplication.DisplayAlerts = true;
                }
            }
        }

        /// <summary>
        /// The configured plate layout for the active experiment sheet's kind.
        /// </summary>
        private byte[,] ActivePlates()
        {
            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            return _ActiveSheet.GetCdxlProperty().SheetType == EvneRexSheetType.ExptReactant ? workbookData._ReactantPlates : workbookData._ProductPlates;
        }

        /// <summary>
        /// The first of the active sheet's well columns (Well Plate, then the well's row and
        /// column), or 0.
        /// </summary>
        private int WellPlateColumn()
        {
            return GetColumnIndex(_ActiveSheet, Resources.PlatesHeaderText.Split(',')[0], 4, 1);
        }

        /// <summary>
        /// The rows of each plate assigned on the active sheet, as frmPlates takes them: plate
        /// number to "first row,last row".
        /// </summary>
        private Dictionary<int, string> AssignedPlates(int column)
        {
            Dictionary<int, string> plateRows = new Dictionary<int, string>();
            int lastRow = _ActiveSheet.UsedRange.Row + _ActiveSheet.UsedRange.Rows.Count - 1;
            for (int row = 5; row <= lastRow; row++)
            {
                object plate = (_ActiveSheet.Cells[row, column] as Range).Value2;
                if (plate != null)
                {
                    string span;
                    int number = Convert.ToInt32(plate);
                    plateRows[number] = (plateRows.TryGetValue(number, out span) ? span.Split(',')[0] : row.ToString()) + "," + row;
                }
            }
            return plateRows;
        }

        /// <summary>
        /// Deletes the rows that Assign to Well inserted for control and empty wells.
        /// </summary>
        private void DeleteWellRows()
        {
            for (int row = _ActiveSheet.UsedRange.Row + _ActiveSheet.UsedRange.Rows.Count - 1; row >= 5; row--)
            {
                string text = Convert.ToString((_ActiveSheet.Cells[row, 1] as Range).Value2);
                if (text == Resources.CombiControlWellText || text == Resources.CombiEmptyWellText)
                    (_ActiveSheet.Cells[row, 1] as Range).EntireRow.Delete(Type.Missing);
            }
        }

        /// <summary>
        /// A plate's row or column label: its number, or letters (A to Z, then AA) as labelType
        /// (optLabelType) says.
        /// </summary>
        private static object PlateLabel(int index, int labelType)
        {
            if (labelType != (int)optLabelType.LabelWithLetters)
                return index;
            string letters = string.Empty;
            for (; index > 0; index = (index - 1) / 26)
            {
                letters = (char)('A' + (index - 1) % 26) + letters;
            }
            return letters;
        }

        /// <summary>
        /// Rebuilds one master reactant sheet for each generic component of the reaction drawn in
        /// cell A2 of the active sheet. The existing reactant and experiment sheets must be deleted
        /// first, or the command stops.
        /// </summary>
        void CombiMakeReactantSheets()
        {
            //Reset the CFCombiReact search flag
            _CombiSearchPerformed = false;
            
            List<Worksheet> workSheetList = new List<Worksheet>();
            foreach (Worksheet worksheet in ClassFactory.ThisApplication.Worksheets)
            {
                EvneRexSheetType sheetType = (worksheet.GetCdxlProperty()).SheetType;
                if (sheetType == EvneRexSheetType.MasterReactant
                    || sheetType == EvneRexSheetType.ExptReactant
                    || sheetType == EvneRexSheetType.ExptProd)
                {
                    workSheetList.Add(worksheet);
                }
            }

            if (workSheetList.Count != 0)
            {
                if (DialogResult.Yes == MessageBox.Show(Resources.Msg_CombiDeleteSheets, Resources.MsgBoxTitle,
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Question))
                {
                    try
                    {
                        // Alerts are off so that each Delete does not raise Excel's confirmation
                        // prompt. They are turned back on even if a delete fails.
                        ClassFactory.ThisApplication.DisplayAlerts = false;
                        workSheetList.ForEach(
                            worksheet => worksheet.Delete());
                        workSheetList.Clear();
                    }
                    finally
                    {
                        ClassFactory.ThisApplication.DisplayAlerts = true;
                    }
                }
                else
                {
                    return; //User doesnt want to delete already existing ReactiveSheet.
                }
            }
            
            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            CellData reactionCellData = Globals.GetCellData(_ActiveSheet.Cells[2, 1] as Range);
            
            ReactionData reactionData = null;
            if (reactionCellData.ObjectName != null)
            {
                // A cell with an object name but no data still loads, from an empty Base64 string.
                string cdxBase64 = "";
                if (null != reactionCellData.Data)
                {
                    cdxBase64 = Convert.ToBase64String(reactionCellData.Data);
                }
                reactionData = ReactionData.LoadData(cdxBase64);
                workbookData._CSEnumerator = new CombiChem(reactionData);
            }
            //If we have valid data, we start to add things to this worksheet.
            if (null != reactionData)
            {
                ClassFactory.ThisApplication.ScreenUpdating = false;

                //First need to validate the reaction structure in the scheme
                IntVector genComps = workbookData._CSEnumerator.GenericComponents ();
                // The reaction needs at least one generic component. Otherwise no reactant sheet
                // is made, and the previous master sheet list is left as it is.
                if (null == genComps || genComps.Count == 0)
                {
                    MessageBox.Show(Resources.Msg_NoGenericComponents,
                                    Resources.MsgBoxTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    return;
                }

                workbookData._MasterReactantSheets.Clear();
                workbookData.CleanupSearchMap();

                Range cell = null;
                Worksheet newReactantSheet = null;
                //Worksheets for each generic ID (reactant structure) needs to be added and formatted
                for (short idx = 1; idx <= workbookData._CSEnumerator.GenericComponents ().Count; idx++)
                {
                    IntVector genericComponents = workbookData._CSEnumerator.GenericComponents ();
                    //Add, rename and prepare reactant sheets.
                    newReactantSheet = AddWorksheet(EvneRexSheetType.MasterReactant);
                    newReactantSheet.Name = string.Format("{0}{1}", Resources.ReactantWorksheetName, idx);
                    workbookData._MasterReactantSheets.Add(
                        newReactantSheet);
                    newReactantSheet.SetReactantIndex(idx);

                    FormatCombiWorksheet(newReactantSheet, EvneRexSheetType.MasterReactant);

                    //Paste the clipboatd molecule on the 2nd row of the sheet.
                    byte[] reactantData = 
                        System.Convert.FromBase64String(reactionData.Components [genericComponents[idx - 1]].CDXBase64);
                    cell = newReactantSheet.Cells[2, 1] as Range;
                    Shape reactionAddedToNewSheet = 
                        AddPicture(newReactantSheet,
                                   reactantData,
                                   cell,
                                   string.Empty);
                    //Fix for 1331: Use Column Width was not working with the paste option
                    SetUseColumnWidth(newReactantSheet.Cells[1,1] as Range, reactionAddedToNewSheet);
                    //Fix for 929413: Symbols with cdx position attribute should be anchored properly.
                    reactionAddedToNewSheet.Placement = XlPlacement.xlMove;
                    (newReactantSheet.Cells[3, 1] as Range).Select();
                    Marshal.ReleaseComObject(cell);
                }

                _AddedShapes.Clear();
                (workbookData._MasterReactantSheets[0]).Activate();
            }
        } 

        /// <summary>
        /// Adds a worksheet after the last sheet, tags it with the cdxl version and type, and hooks
        /// key handlers. With no workbook open, it creates a one-sheet workbook and tags that
        /// sheet.
        /// </summary>
        Worksheet AddWorksheet(EvneRexSheetType sheettype)
        {
            Worksheet tempWorksheet = null;
            Application app = ClassFactory.ThisApplication;
            Workbook workbook = app.ActiveWorkbook;
            if (ClassFactory.ThisApplication.Workbooks.Count == 0)
            {
                int sheetCountPerBook = app.SheetsInNewWorkbook;
                // SheetsInNewWorkbook is an application-wide setting. It is set to 1 only for this
                // Add, then put back.
                app.SheetsInNewWorkbook = 1;
                workbook = app.Workbooks.Add(Missing.Value);
                app.SheetsInNewWorkbook = sheetCountPerBook;

                tempWorksheet = (Worksheet)workbook.ActiveSheet;
            }
            else                
            {
                tempWorksheet = workbook.Worksheets.Add(Missing.Value,
                                                             app.Worksheets[app.Worksheets.Count],
                                                             1,
                                                             XlSheetType.xlWorksheet) as Worksheet;
            }
            tempWorksheet.SetCdxlProperty(new CdxlSheetProperty
            {
                Version = Globals.CdxlVersion,
                SheetType = sheettype
            });

            Globals.SetKeyHandlers(tempWorksheet);

            return tempWorksheet;
        }

        private string GetNextWorksheetName()
        {
            string addedSheetName = string.Empty;

            //Create a stem for the new worksheet name using the original worksheet name
            //Find a combination of the stem and integers that has not been used as a worksheet name in 
            //this workbook.
            int index = 1;
            bool nameTaken = true;
            // Names are tried in the order stem1, stem2, and so on, until one matches no worksheet
            // name in the active workbook. A match restarts the scan with the next index.
            while (nameTaken)
            {
                nameTaken = false;
                addedSheetName = Resources.WorksheetName + (index++).ToString();
                foreach (Worksheet worksheet in ClassFactory.ThisApplication.Worksheets)
                {
                    //Does this name exist?
                    if (worksheet.Name.CompareTo(addedSheetName) == 0)
                    {
                        //it does, try again.
                        nameTaken = true;
                        break;
                    }
                    Marshal.ReleaseComObject(worksheet);
                }
            }
            return addedSheetName;
        }

        /// <summary>
        /// Gives each reaction in the selection atom-map numbers from its reactants to its products and
        /// writes its cell back (data and picture) as MoleculeStyle does; cells holding no reaction
        /// are left and reported.
        /// </summary>
        void CombiMapReactionAtoms()
        {
            ChangeReactionMaps(clipboardMol => clipboardMol.MapReactionAtoms(), true);
        }

        /// <summary>
        /// Opens the active cell's reaction in the ChemDraw control, where the user sees and changes its
        /// atom map, and writes it back when the edit ends, as AddMolecule does.
        /// </summary>
        void CombiReactionAtomMap()
        {
            CellData cellData = Globals.GetCellData(_ActiveCell);
            bool isReaction = false;
            if (cellData.Data != null)
            {
                using (LibChemDrawWrapper.ClipboardMol clipboardMol = new LibChemDrawWrapper.ClipboardMol(cellData.Data))
                    isReaction = clipboardMol.IsReaction();
            }
            if (!isReaction)
            {
                MessageBox.Show(Resources.Msg_NotAReaction, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            AddMolecule();
        }

        /// <summary>
        /// Removes the atom-map numbers of each reaction in the selection and writes its cell back.
        /// </summary>
        void CombiClearReactionMap()
        {
            ChangeReactionMaps(clipboardMol => clipboardMol.ClearReactionMap(), false);
        }

        /// <summary>
        /// Writes each reaction cell of the selection back with the structure data the change gives,
        /// text kept; with report, says once that some cell held no reaction.
        /// </summary>
        private void ChangeReactionMaps(Func<LibChemDrawWrapper.ClipboardMol, byte[]> change, bool report)
        {
            if (!SelectionIsRange()) return;

            bool notAReaction = false;
            _Selection.LimitToUsedRange().ForEachCSCell((cell, cellData) =>
            {
                using (LibChemDrawWrapper.ClipboardMol clipboardMol = new LibChemDrawWrapper.ClipboardMol(cellData.Data))
                {
                    if (clipboardMol.IsReaction())
                        AddPicture(_ActiveSheet, change(clipboardMol), cell, cellData.Text);
                    else
                        notAReaction = true;
                }
            });
            if (notAReaction && report)
                MessageBox.Show(Resources.Msg_NotAReaction, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        
        /// <summary>
        /// Formats the Reaction & Reactant Sheets.
        /// </summary>
        /// <param name="worksheet"></param>
        internal void FormatCombiWorksheet(Worksheet worksheet, EvneRexSheetType sheetType)
        {
            ((Range)worksheet.Cells[1, 1]).EntireRow.Merge(Type.Missing);
            ((Range)worksheet.Cells[2, 1]).EntireRow.Merge(Type.Missing);
            ((Range)worksheet.Cells[3, 1]).EntireRow.Merge(Type.Missing);

            //Additionally set freeze panes on 4th row such that it is not blocked by the Title
            //and the reaction.This will be done after the Merge operations(else its nullified)
            ClassFactory.ThisApplication.ActiveWindow.SplitRow = 4;
            // Panes are frozen only after the merges, since merging afterwards undoes the freeze.
            // Rows 1 to 3 stay visible.
            ClassFactory.ThisApplication.ActiveWindow.FreezePanes = true;
			
            //Add the cell text/Instruction Cell
            Range cell = ((Range)worksheet.Cells[1, 1]); 
			if (Properties.Settings.Default.AddInstToCombiSheet)
			{
				string combiText = null;
				switch (sheetType)
				{
					case EvneRexSheetType.Reaction:
						combiText = Resources.CombiReactionSheetText;
						break;
					case EvneRexSheetType.MasterReactant:
						combiText = Resources.CombiReactantSheetText;
						break;
					case EvneRexSheetType.ExptReactant:
						combiText = Resources.CombiExperimentReactantText;
						break;
					case EvneRexSheetType.ExptProd:
						combiText = Resources.CombiExperimentProductText;
						break;
				}
				cell.WrapText = true;
				cell.RowHeight = 60;
				// The resource text is split into title, description and instructions by '|',
				// which becomes a line break. The ranges below expect at least three '|' in the
				// text.
				cell.Value2 = combiText.Replace('|', '\n');
				cell.HorizontalAlignment = XlHAlign.xlHAlignLeft;
				cell.VerticalAlignment = XlVAlign.xlVAlignCenter;
					
				//Format Title Part. text starts after the first | character
				int startAt = 0;
				// The 0-based index of the first '|' equals the title length, so Characters(1,
				// endAt) covers exactly the title. For "AB|CDE|FG|" the first '|' is at index 2,
				// which selects "AB".
				int endAt = combiText.IndexOf('|');
				Characters instText = cell.get_Characters(1, endAt);

				Font instTextFont = null;
				instTextFont = instText.Font;
				instTextFont.Name = "Bookman Old Style";
				instTextFont.Size = 12;
				instTextFont.Bold = true;
				instTextFont.ColorIndex = 43;

				//Format Description Part and so on until all formatting are done.
				startAt = endAt;
				endAt = combiText.IndexOf('|', endAt + 1);
				// The +2 turns the 0-based separator index into the 1-based position after the
				// line break. For "AB|CDE|FG|" this gives start 4 and length 6 - 2 - 1 = 3, which
				// selects "CDE".
				Characters instDesc = cell.get_Characters(startAt + 2, endAt - startAt - 1);
				Font instDescFont = null;
				instDescFont = instDesc.Font;
				instDescFont.Name = "Bookman Old Style";
				instDescFont.Size = 10;
				instDescFont.Bold = true;
				instDescFont.ColorIndex = 43;
					
				startAt = endAt;
				endAt = combiText.IndexOf('|', endAt + 1);

				Characters inst = cell.get_Characters(startAt + 2, endAt - startAt - 1);
				Font instFont = null;
				instFont = inst.Font;
				instFont.Name = "Arial";
				instFont.Size = 10;

				Marshal.ReleaseComObject(cell);
			}
			
            //For reaction sheet the second row has a row of text omitting the reaction picture.
            if (sheetType == EvneRexSheetType.Reaction)
            {
                cell = ((Range)worksheet.Cells[2, 1]);
                cell.RowHeight = 60;
                cell.Value2 = Resources.Msg_ReactionSheet;
                Marshal.ReleaseComObject(cell);
            }
            else if (sheetType == EvneRexSheetType.MasterReactant)
            {
                Range tableFormat = 
                    (worksheet.Range[(worksheet.Cells[4, 1] as Range), (worksheet.Cells[4, 2] as Range)]);
                (tableFormat.Cells[1, 1] as Range).Value2 = Resources.UseColumnText;
                (tableFormat.Cells[1, 2] as Range).Value2 = Resources.StructurePrefix;
                // The header is two cells, the use-column flag and the structure column.
                tableFormat.AutoFormat((XlRangeAutoFormat)Properties.Settings.Default.TableHeaderFormatStyle,
                    false,true,false,true,true,false);
            }
            else
            {
                // A one-column used range is widened to two, so the header autoformat always spans
                // at least columns A and B of row 4.
                int usedColumns = worksheet.UsedRange.Columns.Count + (worksheet.UsedRange.Columns.Count == 1 ? 1 : 0);
                worksheet.Range[(worksheet.Cells[4, 1] as Range), (worksheet.Cells[4, usedColumns] as Range)].AutoFormat
                    ((XlRangeAutoFormat)Properties.Settings.Default.TableHeaderFormatStyle,
                        false, true, false, true, true, false);
            }
        }
        
        /// <summary>
        /// The added reactant sheets needs to use their columns to set with the width of the reactant chemical sheets.
        /// So, we first need to set the placement of the chemical shape to freefloating, set the column width to the
        /// desired value and then revert back to the earlier placement property.
        /// </summary>
        /// <param name="cell">The 1st cell of the worksheet after the Title row.</param>
        private void SetUseColumnWidth(Range cell, Shape reactionShape)
        {
            // The shape is made free-floating so the column resize does not stretch it. Its
            // placement is put back afterwards. The width of 10 is in standard character units.
            XlPlacement placementStyle = reactionShape.Placement;
            reactionShape.Placement = XlPlacement.xlFreeFloating;
            cell.EntireColumn.ColumnWidth = 10;
            reactionShape.Placement = placementStyle;
        }
        #endregion
    }
}
