using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.RGroupAnalysis;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.FileWriters;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;
using Excel = Microsoft.Office.Interop.Excel;
using ChemFinder = LanveTec.EvneRex.Interop.ChemFinder;
using MolServer = LanveTec.EvneRex.Interop.MolServer;


namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
    internal partial class CommandHandler
    {
        #region Search actions
        /// <summary>
        /// Opens the task pane with the Search page
        /// </summary>
        private void NormalSearch() 
        {
            ExcelAddIn.TaskPaneController.ShowPane(UIHandlers.TaskPane.Panes.Search);
            ExcelAddIn.TaskPaneController.Search.EnableRGroupAnalysisButton(false);
            ExcelAddIn.TaskPaneController.Search.SelectSearchOption(true);
        }
        /// <summary>
        /// Opens the task pane with the Search page with similarity search option selected
        /// </summary>
        private void SimilaritySearch()
        {
            ExcelAddIn.TaskPaneController.ShowPane(UIHandlers.TaskPane.Panes.Search);
            ExcelAddIn.TaskPaneController.Search.EnableRGroupAnalysisButton(false);
            ExcelAddIn.TaskPaneController.Search.SelectSearchOption(false);
        }
        /// <summary>
        /// Opens the task pane with the Search page with R-Group Analysis option selected
        /// </summary>
        private void RGroupAnalysis()
        {
            ExcelAddIn.TaskPaneController.ShowPane(UIHandlers.TaskPane.Panes.Search);
            ExcelAddIn.TaskPaneController.Search.EnableRGroupAnalysisButton(true);
        }

        /// <summary>
        /// Searches the structures of the table around the selection for the Search pane's query:
        /// MolServer searches them by substructure, full structure or similarity. The hits are
        /// marked in a Match column (or a Similarity column with their score) beside the
        /// structures, followed with R-group analysis by R1..Rn columns of substituent pictures;
        /// the table is sorted by that column and filtered to the hits (or to the others), in place
        /// or on a new Search sheet. Clear Searches takes the columns and the filter away again.
        /// </summary>
        private void StartSearch()
        {
            SearchData searchData = ExcelAddIn.TaskPaneController.Search.GetSearchData();
            Excel.Range table = GetTable();
            if (table == null)
                return;
            bool[] hits = SearchTable(table, searchData);
            if (hits == null)
                return;
            if (!hits.Contains(true))
            {
                MessageBox.Show(ClassFactory.Win32hWnd, Resources.Msg_NoMatchingRecords, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The substituents of each hit that fits the R-group query, by R number.
            Dictionary<int, byte[][]> substituents = new Dictionary<int, byte[][]>();
            int rGroupCount = searchData.RGroupAnalysis ? AnalyzeRGroups(table, searchData, hits, substituents) : 0;
            if (rGroupCount < 0 || (searchData.RGroupAnalysis && rGroupCount == 0))
            {
                MessageBox.Show(ClassFactory.Win32hWnd, rGroupCount < 0 ? Resources.Msg_RGroupInvalid : Resources.Msg_NoRGroupMatches, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            ClassFactory.ThisApplication.ScreenUpdating = false;
            try
            {
                if (Settings.Default.SearchResultDisplay == (int)optSearchResultDisplay.NewWorksheet)
                    table = CopyToSearchSheet(table);
                Excel.Worksheet sheet = table.Worksheet;
                int column = table.Column + 1, rowCount = table.Rows.Count;
                ((Excel.Range)sheet.get_Range(sheet.Cells[1, column], sheet.Cells[1, column + rGroupCount])).EntireColumn.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, Type.Missing);
                ((Excel.Range)sheet.Cells[table.Row, column]).Value2 = searchData.searchInfo.Similarity ? Resources.SimilarityColumnName : Resources.MatchingColumnName;
                for (int r = 1; r <= rGroupCount; r++)
                    ((Excel.Range)sheet.Cells[table.Row, column + r]).Value2 = "R" + r;
                ChemScript22.ChemicalData query = ChemScript22.ChemicalData.LoadData(Convert.ToBase64String((byte[])searchData.moleculeData));
                for (int row = 2; row <= rowCount; row++)
                {
                    if (!hits[row - 2])
                        continue;
                    Excel.Range cell = (Excel.Range)sheet.Cells[table.Row + row - 1, column];
                    // A similarity hit shows its score in percent, any other hit TRUE.
                    cell.Value2 = searchData.searchInfo.Similarity
                        ? (object)Math.Round(100 * ChemScript22.ChemicalData.LoadData(Convert.ToBase64String(((Excel.Range)table.Cells[row, 1]).GetCellData().Data)).Tanimoto(query), 1)
                        : true;
                    byte[][] groups;
                    if (!substituents.TryGetValue(row - 2, out groups))
                        continue;
                    for (int r = 1; r <= rGroupCount; r++)
                    {
                        if (groups[r - 1] == null)
                            continue;
                        AddStructure(sheet, groups[r - 1], (Excel.Range)sheet.Cells[table.Row + row - 1, column + r]);
                    }
                }

                Excel.Range result = sheet.get_Range(table.Cells[1, 1], sheet.Cells[table.Row + rowCount - 1, table.Column + table.Columns.Count + rGroupCount]);
                if (searchData.sortType != SortType.NoSort)
                {
                    Excel.XlSortOrder order = searchData.sortType == SortType.Ascending ? Excel.XlSortOrder.xlAscending : Excel.XlSortOrder.xlDescending;
                    // By the search column, then by the structures' text.
                    result.Sort(result.Cells[1, 2], order, result.Cells[1, 1], Type.Missing, order, Type.Missing,
                        Excel.XlSortOrder.xlAscending, Excel.XlYesNoGuess.xlYes, Type.Missing, Type.Missing, Excel.XlSortOrientation.xlSortColumns,
                        Excel.XlSortMethod.xlPinYin, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal);
                }
                // Hits have a value in the search column, the other rows none.
                result.AutoFilter(2, searchData.IncludeHits ? "<>" : "=");
                // The header stays in view; CHE sheets have their panes frozen already.
                if (!ClassFactory.ThisApplication.ActiveWindow.FreezePanes)
                {
                    ClassFactory.ThisApplication.ActiveWindow.SplitRow = table.Row;
                    ClassFactory.ThisApplication.ActiveWindow.FreezePanes = true;
                }
                _SearchPerformed = true;
            }
            finally
            {
                ClassFactory.ThisApplication.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Clears matching structures due to search and excludes similarity results as well.
        /// Also clears similarity results if there are any.
        /// </summary>
        private void ClearSearches()
        {
            try
            {
                if (ClassFactory.ThisApplication.ActiveSheet == null)
                {
                    MessageBox.Show(Resources.Msg_NoResultsToClear, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // A sheet already held in _ActiveSheet is kept. The application's active sheet is
                // only taken when none is held.
                if (_ActiveSheet == null)
                    _ActiveSheet = ClassFactory.ThisApplication.ActiveSheet as Excel.Worksheet;

                ClassFactory.ThisApplication.ScreenUpdating = false;
                // Turning AutoFilter off first removes any filter, so column deletion and row
                // autofit act on all rows.
                _ActiveSheet.AutoFilterMode = false;
                
                //this is a masterreactant/exptreactant/exptproduct sheet
                Boolean isCHESheet = false;
                
                Excel.Worksheet currentSheet = this._ActiveSheet;

                switch (currentSheet.GetCdxlProperty().SheetType)
                {
                    case EvneRexSheetType.MasterReactant:
                    case EvneRexSheetType.ExptReactant:
                    case EvneRexSheetType.ExptProd: isCHESheet = true;break;
                }
                Excel.Range startingRange = null;
                if (isCHESheet) 
                {
                    //freeze panes and prevent autofilter arrow from appearing
                    Excel.Range title = currentSheet.get_Range(currentSheet.Cells[1, 1], currentSheet.Cells[3, currentSheet.Columns.Count]);
                    // Title rows 1 to 3 are unmerged across every column while columns are
                    // deleted, and merged again at the end for CHE sheets.
                    title.UnMerge();
                    Marshal.ReleaseComObject(title);
                    // On master reactant, experiment reactant and product sheets the header is
                    // always row 4, so no search for it is needed.
                    startingRange = ((dynamic)this._ActiveSheet.Cells[4, 1]).EntireRow;
                }
                else //reactant/plate sheets
                {
                    ClassFactory.ThisApplication.ActiveWindow.FreezePanes = false;

                    do
                    {
                        // Walks down from row 1 (startingRange starts null) one row at a time
                        // until a row holds a cell equal to StructurePrefix, which marks the
                        // header row of a reactant or plate sheet.
                        startingRange = ((dynamic)this._ActiveSheet.Cells[(startingRange == null ? 1 : startingRange.Row + 1), 1]).EntireRow;
                    }
                    // The row limit stops the walk one row past the used range. If no header is
                    // found, startingRange is then an empty row, and the column scan below ends at
                    // once.
                    while (startingRange.Find(
                                            Resources.StructurePrefix,
                                            LookAt: Microsoft.Office.Interop.Excel.XlLookAt.xlWhole,
                                            SearchOrder: Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns,
                                            SearchDirection: Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
                                            MatchCase: false) == null &&
                            startingRange.Row <= (this._ActiveSheet.UsedRange.Row + this._ActiveSheet.UsedRange.Rows.Count));
                }

                ClassFactory.ThisApplication.ScreenUpdating = false;
                // Scans header cells left to right and stops at the first empty header cell, so
                // columns after a gap in the header are never examined.
                for (Excel.Range cell = (startingRange.Cells[1, 1] as Excel.Range); cell.Value2 != null; cell = cell.Next)
                {
                    if (cell.Value2 != null)
                    {
                        if (cell.Value2.ToString() == Resources.MatchingColumnName || cell.Value2.ToString() == Resources.SimilarityColumnName)
                        {
                            //remove all the structures in EPB_R columns if present
                            Excel.Range rCell = cell.Next;

                            // The R-group columns sit directly to the right of a matching or
                            // similarity column. Deleting one shifts the next into its place, so
                            // rCell is re-read from cell.Next instead of being advanced.
                            while (rCell.Value2 != null && rCell.Value2.ToString().Trim().StartsWith("R"))
                            {
                                // The structure picture is a shape on the sheet, not cell content,
                                // so it is removed by name before its column goes.
                                string shapeName = rCell.GetCellData().ObjectName;
                                if (shapeName != null)
                                    _ActiveSheet.Shapes.Item(shapeName).Delete();

                                //delete the reaction scheme column
                                rCell.EntireColumn.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);

                                rCell = cell.Next;
                            }
                            Marshal.ReleaseComObject(rCell);
                            
                            //delete the matching column
                            Excel.Range cellTemp = cell;
                            // Steps back before deleting, because the delete shifts columns left.
                            // The loop's cell.Next then lands on the column that moved into the
                            // deleted one's place.
                            cell = cell.Previous;
                            DeleteColumn(cellTemp);
                        }
                    }
                }
                ClassFactory.ThisApplication.ScreenUpdating = false;
                //autofit structure rows 
                if (!isCHESheet)
                {
                    Excel.Range eRow = null;
                    int maxRow_Count = (this._ActiveSheet.UsedRange.Row + this._ActiveSheet.UsedRange.Rows.Count);
                    // Visits rows 1 to UsedRange.Row + Rows.Count - 1 as measured after the
                    // deletions. Only rows for which AnyVisibleInRow returns false are autofitted.
                    for (int counter = 1; counter < maxRow_Count; counter++)
                    {
                        int rowindex = counter;
                        eRow = ((dynamic)this._ActiveSheet.Cells[rowindex, 1]).EntireRow;
                        if (!AnyVisibleInRow(eRow))
                            eRow.Rows.AutoFit();
                    }
                }
                // Restores the title merge undone before the deletions, so CHE sheets end with
                // rows 1 to 3 merged as before.
                if (isCHESheet)
                {
                    //unfreeze panes and re-enable autofilter arrow 
                    Excel.Range titleC = currentSheet.get_Range(currentSheet.Cells[1, 1], currentSheet.Cells[3, currentSheet.Columns.Count]);
                    titleC.Merge(true);
                    Marshal.ReleaseComObject(titleC);
                }
            }
            finally
            {
                // Screen updating is switched back on here, even when a COM call above throws.
                ClassFactory.ThisApplication.ScreenUpdating = true;
            }
        }
        #endregion

        #region Combi Chem actions

        /// <summary>
        /// The Combi Search takes place in the following manner:
        /// 1. A  reaction is obtained from the Master Sheet which has the reactant structure defined.
        /// 2. For a MolServer Database selected, the individual hitlists are read by ReactionHelper and a final reaction object is returned
        /// 3. The reaction object is examined and a CDX file is created which is then opened in ChemDraw to write the SD Lines
        /// 4. The SDLines are then put into the Structure File Reference column for that reactant
        /// </summary>
        private void CombiSearchForReactants()
        {
            CdxlSheetProperty _property = _ActiveSheet.GetCdxlProperty();
            if (_property.SheetType != EvneRexSheetType.MasterReactant)
            {
                MessageBox.Show(Resources.Msg_CombiSheetInvalid, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                int reactantIndex = _property.ReactantIndex;

                // ReactantIndex is 1-based. A value of 0 or less skips the search but still sets
                // _CombiSearchPerformed.
                if (0 < reactantIndex)
                {
                    int output = 0;
                    // A result of 0 (no hits, or an unsupported file type) reopens the dialog so
                    // another database can be chosen. Cancel, -1 or a positive result leaves the
                    // loop.
                    while (output == 0)
                    {
                        using (Dialogs.frmCombiSearch frmSearch = new Dialogs.frmCombiSearch())
                        {
                            if (frmSearch.ShowDialog() == DialogResult.Cancel)
                            {
                                break;
                            };
                            // Per-workbook state is looked up by the active workbook's name.
                            WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
                            ClassFactory.ThisApplication.StatusBar = Resources.Msg_ReactantSearchStatus;

                            if (frmSearch.ChemFinderSearch)
                            {
                                output = SearchUsingChemFinder(workbookData, reactantIndex, frmSearch.DatabaseFile);
                            }
                            else
                            {
                                output = SearchUsingMolServer(workbookData, reactantIndex, frmSearch.DatabaseFile);
                            }

                            if (output == -1)
                            {
                                MessageBox.Show(Resources.Msg_SearchError, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                break;
                            }
                            ClassFactory.ThisApplication.StatusBar = null;
                        }
                    }
                }
                this._CombiSearchPerformed = true;
            }
        }
        #endregion

        #region Helper methods

        private void DeleteColumn(Excel.Range cell)
        {
            cell.EntireColumn.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);
        }

        /// <summary>
        /// Which rows below the table's header hold a structure that MolServer finds for the
        /// query: the structures are written to a temporary SD file, one record a row, and searched
        /// with the search info. Null when the user cancels.
        /// </summary>
        private bool[] SearchTable(Excel.Range table, SearchData searchData)
        {
            string tempSdFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sdf");
            TableWriter writer = TableWriter.GetTableWriter(tempSdFileName);
            MolServer.Document doc = new MolServer.Document();
            MolServer.Molecule molecule = new MolServer.Molecule();
            OperationEventArgs e = new OperationEventArgs(table.Rows.Count - 1, ProgressDisplayIcon.None, Resources.Msg_Searching);
            OperationInit(this, e);
            try
            {
                writer.Init(tempSdFileName);
                for (int row = 2; row <= table.Rows.Count; row++)
                {
                    CellData cellData = ((Excel.Range)table.Cells[row, 1]).GetCellData();
                    writer.StartRecord();
                    writer.WriteMolecule(cellData.Data ?? new byte[0], cellData.Text, string.Empty);
                    writer.EndRecord();
                    e.ProcessedCount = row - 1;
                    OperationProgress(this, e);
                    if (e.Cancel)
                        return null;
                }
                writer.Release();

                doc.Open(tempSdFileName, 0, string.Empty);
                molecule.DataObject.SetData(searchData.moleculeData, ClipboardHelper.ClipboardManager.Formats.CDIFFormatIdentifier);
                searchData.searchInfo.MolQuery = molecule;
                MolServer.Search search = doc.Search(searchData.searchInfo);
                search.Start();
                search.WaitForCompletion(-1);
                bool[] hits = new bool[table.Rows.Count - 1];
                for (int i = 1; i <= search.Hitlist.Count; i++)
                    hits[search.Hitlist.Item(i) - 1] = true;
                return hits;
            }
            finally
            {
                OperationComplete(this, e);
                writer.Release();
                Marshal.ReleaseComObject(doc);
                Marshal.ReleaseComObject(molecule);
                System.IO.File.Delete(tempSdFileName);
            }
        }

        /// <summary>
        /// Analyses each hit against the R-group query and keeps the substituents of those that fit
        /// it (by hit index; null for an R-group a hit lacks). Returns the query's highest R-group
        /// number, 0 when no hit fits, -1 when the query has no R-group.
        /// </summary>
        private int AnalyzeRGroups(Excel.Range table, SearchData searchData, bool[] hits, Dictionary<int, byte[][]> substituents)
        {
            ClipperRga clipper = new ClipperRga();
            SearchOptions options = new SearchOptions();
            options.FullStruct(searchData.searchInfo.FullStructure);
            ClipboardMol query = new ClipboardMol((byte[])searchData.moleculeData);
            int rGroupCount = 0;
            try
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (!hits[i])
                        continue;
                    ClipboardMol target = new ClipboardMol(((Excel.Range)table.Cells[i + 2, 1]).GetCellData().Data);
                    int count = clipper.Analyze(query, target, (uint)i, options);
                    target.Release();
                    if (count <= 0)
                    {
                        if (count < 0)
                            return -1;
                        continue;
                    }
                    rGroupCount = count;
                    byte[][] groups = new byte[count][];
                    for (int r = 1; r <= count; r++)
                    {
                        ClipboardMol substituent = clipper.GetSubstituent(r, (uint)i, null, null);
                        if (substituent.IsValid())
                        {
                            string cdxFileName = substituent.WriteToDisk();
                            groups[r - 1] = Globals.GetCDXFromFile(cdxFileName);
                            System.IO.File.Delete(cdxFileName);
                        }
                        substituent.Release();
                    }
                    substituents[i] = groups;
                }
            }
            finally
            {
                query.Release();
                clipper.Dispose();
            }
            return rGroupCount;
        }

        /// <summary>
        /// Copies the table (cells and pictures, column widths and row heights) to the same place on
        /// a new Search sheet, which becomes the active sheet, and returns the copy.
        /// </summary>
        private Excel.Range CopyToSearchSheet(Excel.Range table)
        {
            Excel.Worksheet searchSheet = AddWorksheet(EvneRexSheetType.Search);
            string sheetName = Resources.SearchSheetName;
            for (int i = 2; ClassFactory.ThisApplication.Worksheets.Cast<Excel.Worksheet>().Any(w => w.Name == sheetName); i++)
                sheetName = Resources.SearchSheetName + i;
            searchSheet.Name = sheetName;
            Excel.Range copy = searchSheet.get_Range(searchSheet.Cells[table.Row, table.Column], searchSheet.Cells[table.Row + table.Rows.Count - 1, table.Column + table.Columns.Count - 1]);
            table.Copy(copy);
            for (int c = 1; c <= table.Columns.Count; c++)
                ((Excel.Range)copy.Cells[1, c]).ColumnWidth = ((Excel.Range)table.Cells[1, c]).ColumnWidth;
            for (int r = 1; r <= table.Rows.Count; r++)
                ((Excel.Range)copy.Cells[r, 1]).RowHeight = ((Excel.Range)table.Cells[r, 1]).RowHeight;
            searchSheet.Activate();
            _ActiveSheet = searchSheet;
            return copy;
        }

        /// <summary>
        /// Uses ChemFinder to search a ChemFinder/ISIS sd file
        /// </summary>
        /// <param name="workbookData"></param>
        /// <param name="reactantIndex"></param>
        /// <param name="databaseFile"></param>
        /// <returns></returns>
        private int SearchUsingChemFinder(WorkbookData workbookData, Int32 reactantIndex, string databaseFile)
        {
            Int32 iReturn = 0;
            string tempCdxFileName = null;
            string tempDbFileFolder = null;
            ChemFinder.Document cfDoc = null;
            ChemFinder.Documents cfDocs = null;
            ChemFinder.Application cfApp;

            GetChemFinderApp(out cfApp);
            cfApp.Visible = false;

            try
            {
                // ChemFinder runs non-interactively during import and search. Interactive mode is
                // switched back on only after a successful search.
                cfApp.ExecuteCALCommand("INTERACTIVE OFF");
                //we support .sdf or .xml or .cfx file extensions
                string ext = System.IO.Path.GetExtension(databaseFile).ToLower();
                // .xml and .sdf files are first imported into a new ChemFinder document. A .cfx
                // form is opened directly.
                if (ext.Equals(".xml") || ext.Equals(".sdf"))
                {
                    cfDoc = cfApp.Documents.Add();//kind of dragging and dropping the database file
                    // A fresh GUID folder keeps the imported .mdb and .log, named after the source
                    // file, apart from earlier imports of a file with the same name.
                    tempDbFileFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
                    System.IO.Directory.CreateDirectory(tempDbFileFolder);
                    string filename = System.IO.Path.GetFileNameWithoutExtension(databaseFile);
                    cfDoc.Import(databaseFile, string.Format(@"{0}\{1}.mdb", tempDbFileFolder, filename), string.Format(@"{0}\{1}.log", tempDbFileFolder, filename), ChemFinder.CFTargetAction.cfTargetReplace, ChemFinder.CFDuplicateAction.cfImportDuplicateRename);
                }
                else if (ext.Equals(".cfx"))
                {
                    cfDocs = cfApp.Documents;
                    cfDoc = cfDocs.Open(databaseFile);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(ClassFactory.Win32hWnd, Resources.Msg_CombiSearchFileTypeNotSupported, Resources.MsgBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    // Returns 0, not -1, so the caller shows the dialog again instead of an error.
                    return 0;
                }

                string tempFileName = System.IO.Path.GetTempFileName();
                // GetTempFileName has already created an empty .tmp file. It is renamed to .cdx,
                // for example tmp1A2B.tmp to tmp1A2B.cdx.
                tempCdxFileName = tempFileName.Replace(".tmp", ".cdx");
                System.IO.File.Move(tempFileName, tempCdxFileName);

                ChemScript22.ReactionData reaction = workbookData._CSEnumerator.GenericReaction();
                if (reaction == null)
                    return -1;
                // Maps the 1-based reactant number to that reactant's position among the generic
                // reaction's components.
                Int32 reactantArrowPosition = workbookData._CSEnumerator.GenericComponents()[reactantIndex - 1];
                Byte[] reactantCdxData = Convert.FromBase64String(reaction.Components[reactantArrowPosition].CDXBase64);

                ChemFinder.Molecule molecule = new ChemFinder.Molecule();
                // The query structure is passed as CDX bytes under the CDIF clipboard format.
                molecule.DataObject.SetData(reactantCdxData, ClipboardHelper.ClipboardManager.Formats.CDIFFormatIdentifier);//because this is for cfx Connect it expects data in objects of the type Molecule

                Int32 query = 622897;
                cfDoc.Recordset.MoveFirst();
                cfDoc.Search(molecule, string.Empty, string.Empty, string.Empty, query);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(molecule);
                
                cfDoc.Recordset.MoveFirst();//to enable the reaction scheme format
                cfDoc.Recordset.MoveNext();
                cfDoc.Recordset.MoveFirst();
                _CFReactantSearch = true;
                //in interactive mode calling #ChemFinder.Recordset.Count will fail for ChemFinder object
                //so here might not be a way to check for no hits, we have to rely on the error code.

                System.Windows.Forms.MessageBox.Show(ClassFactory.Win32hWnd, Resources.Msg_ReactantSearchComplete, Resources.MsgBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                iReturn = 1;
                cfApp.Visible = true;
                cfDoc.ExecuteCALCommand("INTERACTIVE ON");
                
                cfDoc.Activate();
                // Only one ChemFinder application is kept per reactant index. Any earlier one is
                // released before the new one is stored, and the new one stays open and visible
                // for the user.
                if (workbookData._CFSearchMap.ContainsKey(reactantIndex))
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(workbookData._CFSearchMap[reactantIndex]);
                }
                workbookData._CFSearchMap[reactantIndex] = cfApp;
            }
            catch (Exception ex)
            {
                if (ex is System.Runtime.InteropServices.COMException)
                {
                    // A search with no hits only shows up as this COM error code. In that case
                    // ChemFinder is shut down, the temporary import folder is removed and 0 is
                    // returned.
                    if ((ex as System.Runtime.InteropServices.COMException).ErrorCode == ChemFinderNoHitsErrorCode)
                    {
                        if (cfApp != null)
                        {
                            if (cfDoc != null)
                                cfDoc.Close(false);//only close the doc keep the application alive. 
                            // Closes the documents, quits the application and then ends the
                            // process, so no hidden ChemFinder instance is left running.
                            cfApp.Documents.Close();
                            cfApp.Application.Quit();
                            //if we don't kill this process, it will keep on running
                            ClassFactory.CommandHandler.KillChemFinderApp();
                        }

                        if (System.IO.Directory.Exists(tempDbFileFolder))
                            System.IO.Directory.Delete(tempDbFileFolder, true);
                        System.Windows.Forms.MessageBox.Show(ClassFactory.Win32hWnd, Resources.Msg_CombiNoReactant, Resources.MsgBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        iReturn = 0;
                    }
                    else
                    {
                        Logger.WriteLog("SearchUsingChemFinder", ex, System.Diagnostics.EventLogEntryType.Error);
                        iReturn = -1;
                    }
                }
                else
                {
                    Logger.WriteLog("SearchUsingChemFinder", ex, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            finally
            {
                // File.Exists returns false for a null name, so this is harmless when the method
                // leaves before the .cdx file is created.
                if (System.IO.File.Exists(tempCdxFileName))
                    System.IO.File.Delete(tempCdxFileName);

                // The document and collection references are released on every path. A successful
                // search has already stored cfApp in the map.
                if (cfDocs != null)
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cfDocs);
                if (cfDoc != null)
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cfDoc);

            }

            return iReturn;
        }
        /// <summary>
        /// Uses Molserver to search a ChemFinder(7,8,9/Ultra) database. 
        /// </summary>
        /// <param name="workbookData"></param>
        /// <param name="reactantIndex"></param>
        /// <param name="databaseFile"></param>
        /// <returns></returns>
        private Int32 SearchUsingMolServer(WorkbookData workbookData, Int32 reactantIndex, string databaseFile)
        {
            Int32 iReturn = 0;
            string tempSdFileName = null;
            MolServer.Document doc = new MolServer.Document();
            MolServer.searchInfo cfsInfo = new MolServer.searchInfo();
            MolServer.Molecule molecule = new MolServer.Molecule();

            try
            {
                // Opens the ChemFinder database through MolServer.
                doc.Open(databaseFile, 0, string.Empty);
                ChemScript22.ReactionData reaction = workbookData._CSEnumerator.GenericReaction();
                if (reaction == null)
                    return -1;

                Int32 reactantArrowPosition = workbookData._CSEnumerator.GenericComponents()[reactantIndex - 1];
                Byte[] reactantCdxData = Convert.FromBase64String(reaction.Components[reactantArrowPosition].CDXBase64);

                // The query structure is passed as CDX bytes under the CDIF clipboard format.
                molecule.DataObject.SetData(reactantCdxData, ClipboardHelper.ClipboardManager.Formats.CDIFFormatIdentifier);
                //These are from the Molserver 'Fast Search' settings
                cfsInfo.FullStructure = true;
                cfsInfo.ImplHMatchesSimple = true;
                cfsInfo.FindChargedCarbon = true;
                cfsInfo.FindChargedHetero = true;
                cfsInfo.ExtraFragsOK = true;
                cfsInfo.FindIsotopes = true;
                cfsInfo.FindRadicals = true;
                cfsInfo.MolQuery = molecule;
                
                MolServer.Search search = doc.Search(cfsInfo);
                search.Start();
                // A timeout of -1 waits until the search has finished.
                search.WaitForCompletion(-1);

                // An empty hitlist returns 0, so the caller offers the dialog again.
                if (search.Hitlist.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(ClassFactory.Win32hWnd, Resources.Msg_CombiNoReactant, Resources.MsgBoxTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return 0;
                }

                // The hit count is returned. Any positive value ends the caller's dialog loop.
                iReturn = search.Hitlist.Count;
                string tempFileName = System.IO.Path.GetTempFileName();
                tempSdFileName = tempFileName.Replace(".tmp", ".sdf");
                // File.Move throws if the target already exists, so a leftover .sdf with the same
                // name is removed first.
                if (System.IO.File.Exists(tempSdFileName))
                {
                     System.IO.File.Delete(tempSdFileName);
                }
                System.IO.File.Move(tempFileName, tempSdFileName);
                doc.WriteSDFile(tempSdFileName, search.Hitlist);

                // Hits are loaded starting at cell B4, the first data row of the sheet.
                _ActiveCell = ClassFactory.ThisApplication.Cells[4, 2] as Excel.Range;
                _ActiveCell.Select();
                Int32 colPos = LoadFile(tempSdFileName, false,false); //load the search result

                //for plate sheets you have to add the Use column and call the autosetup hitlist columns, 
                //for reactant this is not required as master reactant sheet already has these columns
                if (colPos != 0)
                    AddUseColumn(colPos);

            }
            finally
            {
                // The COM objects are released and the temporary .sdf is deleted even when the
                // search or load throws.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cfsInfo);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(molecule);
                if (!string.IsNullOrEmpty(tempSdFileName))
                {
                    System.IO.File.Delete(tempSdFileName);
                }
            }
            // This flag is cleared only on the path where hits were loaded. The early returns
            // above leave it unchanged.
            _CFReactantSearch = false;
            return iReturn;
        }

        #endregion
    }
}
