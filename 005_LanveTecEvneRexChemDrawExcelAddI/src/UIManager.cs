using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers;
using Microsoft.Win32;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
  /// <summary>
  /// This class is responsible for handling standard UI components like the
  /// menu and context-menu of the application.  All UI component related
  /// routines will not go in the ExcelAddIn class. The class instantiates
  /// handler classes for the ribbon and the context menu. In addition to this
  /// the class is also responsible for the enabling and disabling of the
  /// UI components based on the document state.
  /// </summary>
  internal class UIManager
  {
    #region Constants

    /// <summary>
    /// The new line character
    /// </summary>
    private const string NewLineCharacter = "\n";

    #endregion //Constants

    #region Private Variables

    /// <summary>
    /// This variable is used to check for CDPF or higher
    /// </summary>
    private bool isCDPFOrBetter;

    #endregion //Private Variables

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the UIManager class.
    /// </summary>
    public UIManager()
    {
      // The library globals are initialized before the SKU queries that read from them.
      LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.Globals.Initialize();
      bool isEvneRexVersion = LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.Globals.IsEvneRexProfessionalSKU();
      bool isChemDrawVersion = LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.Globals.IsChemDrawProfessionalSKU();
      // Either professional SKU enables the add-in's commands; with neither, almost every command
      // stays off.
      this.isCDPFOrBetter = isChemDrawVersion || isEvneRexVersion;

      this.ContextmenuHandler = new ContextMenuHandler();

      this.RibbonHandler = new RibbonHandler();
    }

    #endregion //Constructor

    #region Public Properties

    /// <summary>
    /// Gets the ContextMenu object associated with current UIManager
    /// </summary>
    public ContextMenuHandler ContextmenuHandler { get; private set; }

    /// <summary>
    /// Gets the RibbonHandler object associated with current UIManager
    /// </summary>
    public RibbonHandler RibbonHandler { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether is EditMolecule 
    /// </summary>
    public bool IsEditMolecule { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether is nametoFormula is available or not 
    /// </summary>
    public bool IsN2SAvailable { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Name molecule is multiple
    /// </summary>
    public bool IsNameMoleculeMultiple { get; set; }

    /// <summary>
    /// Gets or sets the ribbon UI that is invalidated when command states change
    /// </summary>
    public Office.IRibbonUI RibbonUI { get; set; }
    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes ribbon and context-menu handlers
    /// </summary>
    public void Init()
    {
      ////initializing ribbon handler
      this.RibbonHandler.Init();

      RegistryKey csSheetInfoKey = null;
      // The HKLM key is tried first, then the current user hive with the same path.
      using (csSheetInfoKey = Registry.LocalMachine.OpenSubKey(RegistryPath.ChemDrawStyleSheetInfoKey))
      {
        if (csSheetInfoKey == null) // registery read from the current user
        {
          csSheetInfoKey = Registry.CurrentUser.OpenSubKey(RegistryPath.ChemDrawStyleSheetInfoKey);
        }
        if (csSheetInfoKey != null)
        {
          string chemDrawItemStyleSheet = csSheetInfoKey.GetValue("ChemDraw Items Default Path") as string;
          if (!string.IsNullOrEmpty(chemDrawItemStyleSheet))
          {
            //// Ax Editor is not yet initialized at this point so using a file instead of using DataSource
            string namestostructurePath = System.IO.Path.Combine(chemDrawItemStyleSheet, "NameToStructure.dat");
            // IsN2SAvailable is set only when the path value exists and is non-empty; otherwise it
            // keeps its prior value.
            this.IsN2SAvailable = File.Exists(namestostructurePath);
          }
        }
      }
      ////initializing context-menu handler
      this.ContextmenuHandler.Init();
    }

    /// <summary>
    /// This function is responsible for enabling and disabling all UI components of the application.
    /// </summary>
    /// <param name="worksheet">Excel worksheet object</param>
    /// <param name="selection">Range of cells selected in the worksheet</param>
    /// <returns>EvneRexSheetType of the selected sheet</returns>
    public EvneRexSheetType UpdateCommandUI(Excel.Worksheet worksheet, Excel.Range selection)
    {
      // Short-circuit order matters: when the product level is below CDPF, IsCdxlSheet is never
      // called, so every sheet-based command stays off.
      Boolean validSheet = this.isCDPFOrBetter && worksheet.IsCdxlSheet();
      Boolean isWorksheetSelected = this.isCDPFOrBetter && worksheet != null;
      Boolean rangeInTable = validSheet && this.RangeInTable(selection);

      Boolean hasSelection = selection != null && validSheet;
      // This is computed only when there is a selection on a valid sheet; otherwise it is false
      // and the two text and molecule tests below also give false.
      Boolean selectionOutOfUsedRange = hasSelection ? MethodExtensions.IsFullyOutOfUsedRange(selection) : false; // do not enable any button at all if the selection is fully out of the used area
      CellData cdata = null;

      bool bHasReaction = false;
      bool bHasPlate = false;
      bool bHasPreCS12 = false;
      bool bHaveMR = false;
      bool bHashiddenEx = false;
      bool bHasValidMasterReactant = true;
      EvneRexSheetType currentSheetType = EvneRexSheetType.NonCS;

      // The scan covers every sheet, because the reaction, plate and master reactant flags depend
      // on sheets other than the active one.
      if (this.isCDPFOrBetter && ClassFactory.ThisApplication.Workbooks.Count > 0)
      {
        foreach (Excel.Worksheet sheet in ClassFactory.ThisApplication.Worksheets)
        {
          EvneRexSheetType sheetType = sheet.GetCdxlProperty().SheetType;
          // currentSheetType stays NonCS when worksheet is null or is not among the application's
          // Worksheets.
          if (worksheet != null && worksheet == sheet)
          {
            currentSheetType = sheetType;
          }
          if (!bHasReaction && sheetType == EvneRexSheetType.Reaction)
          {
            bHasReaction = true;
          }
          if (!bHasPlate && sheetType == EvneRexSheetType.Plate)
          {
            bHasPlate = true;
          }
          // Obsolete, pre-12 and version 12 sheets all make Upgrade Workbook available.
          if (!bHasPreCS12 && (sheetType == EvneRexSheetType.Obsolete || sheetType == EvneRexSheetType.PreVersion12 || sheetType == EvneRexSheetType.Version12)) //// for the handling of obsolete sheets.
          {
            bHasPreCS12 = true;
          }
          // An ExptProd sheet counts whatever its visibility, while an ExptReactant sheet counts
          // only when it is hidden.
          if (!bHashiddenEx && (sheetType == EvneRexSheetType.ExptProd || (sheetType == EvneRexSheetType.ExptReactant && sheet.Visible == Excel.XlSheetVisibility.xlSheetHidden))) 
          {
            bHashiddenEx = true;
          }
          if (sheetType == EvneRexSheetType.MasterReactant)
          {
            bHaveMR = true;
            // The last used row is first row plus row count minus one. For example, a used range
            // starting at row 1 with 3 rows ends at row 3, which is below 4, so the master
            // reactant sheet counts as invalid and New Experiment stays off.
            if (sheet.UsedRange.Row + sheet.UsedRange.Rows.Count - 1 < 4)
            {
              bHasValidMasterReactant = false;
            }
          }
        }
      }

      
      var isValidMolecule = false;
      if (this.isCDPFOrBetter && selection != null)
      {
        // Outside a CS merged cell, this is true only for a selection wider or taller than one
        // cell. Most single-molecule commands are therefore gated on its negation.
        isValidMolecule = selection.IsCSMergedCell(currentSheetType) ? false : (selection.Columns.Count > 1 || selection.Rows.Count > 1);
      }

      var selectionHasText = hasSelection && !selectionOutOfUsedRange ? selection.LimitToUsedRange().TrueForAll(cell => cell.Value2 != null, true) : false;
      // The lambda assigns cdata as a side effect for each commented cell it reads, so afterwards
      // cdata holds the data of the last such cell. It stays null when no cell with a comment was
      // visited, which is why the property dialog check below tests for null.
      var selectionHasMultipleMolecule = hasSelection && !selectionOutOfUsedRange ? selection.LimitToUsedRange().TrueForAll(cell => { if (cell.Comment != null) { return (cdata = Globals.GetCellData(cell)).IsCDXLComment; } else { return false; } }, true) : false;
      var selectionHasValidMolecule = selectionHasMultipleMolecule && !isValidMolecule;

      if (Globals.PropertyDialog != null)
      {
        // The dialog gets molecule data only for a selection that qualifies as a valid molecule;
        // any other selection clears it by passing null.
        Globals.ShowProperties(selectionHasValidMolecule ? (cdata == null ? null : cdata.Data) : null);
      }

      this.SetIfAvailable(Commands.NewWorksheet, this.isCDPFOrBetter);
      this.SetIfAvailable(Commands.ImportTable, validSheet);
      this.SetIfAvailable(Commands.ConvertWorksheet, isWorksheetSelected && currentSheetType == EvneRexSheetType.NonCS);
      this.SetIfAvailable(Commands.UpgradeWorkbook, isWorksheetSelected && bHasPreCS12);
      this.SetIfAvailable(Commands.AddMolecule, validSheet && !isValidMolecule);
      this.SetIfAvailable(Commands.LoadMolecule, validSheet && !isValidMolecule);
      this.SetIfAvailable(Commands.SaveMolecule, selectionHasValidMolecule);
      this.SetIfAvailable(Commands.MoleculeProperties, selectionHasValidMolecule);
      this.SetIfAvailable(Commands.MoleculeStyle, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.ImportCFList, validSheet);
      // These four are first forced off so that the later conditional blocks only need to switch
      // them on. Removing the reset would leave them enabled from a previous selection.
      this.SetIfAvailable(Commands.SMILESToMolecule, false);
      this.SetIfAvailable(Commands.InChiToMolecule, false);
      this.SetIfAvailable(Commands.NameMolecule, false);
      this.SetIfAvailable(Commands.NameToMolecule, false);
      this.SetIfAvailable(Commands.SelectTable, validSheet);

      //// The ExcelAddIn.TaskPaneController is not disposed if the on-start-up dialog box is canceled. Thus we cannot rely on NULL checking. We need to check if it is available.
      if (ExcelAddIn.TaskPaneController != null && ExcelAddIn.TaskPaneController.Available(UIHandlers.TaskPane.Panes.Search))
      {
        ExcelAddIn.TaskPaneController.Search.EnableSearchButton(rangeInTable);
      }//// end if

      // This stays off until a search has been run in this session's command handler.
      this.SetIfAvailable(Commands.ClearSearches, isWorksheetSelected && validSheet && ClassFactory.CommandHandler._SearchPerformed);

      var editMoleculeTooltip = selectionHasValidMolecule ? Resources.EditMoleculeToolTip : Resources.AddMoleculeToolTip;
      var editMoleculeCaption = selectionHasValidMolecule ? Resources.EditMoleculeCaption : Resources.AddMoleculeCaption;
      this.IsEditMolecule = selectionHasValidMolecule;
      this.ContextmenuHandler.Items[Commands.AddMolecule].TooltipText = editMoleculeTooltip;
      // This changes the caption that SetIfAvailable uses to find the AddMolecule control on Excel
      // 15 and later. Calls made after this point search for the new caption.
      this.ContextmenuHandler.Items[Commands.AddMolecule].Caption = editMoleculeCaption;

      this.SetIfAvailable(Commands.NameMolecule, selectionHasMultipleMolecule);

      var isNameMoleculeMultiple = isValidMolecule && selectionHasMultipleMolecule;
      this.IsNameMoleculeMultiple = isNameMoleculeMultiple;

      this.SetIfAvailable(Commands.ExportTable, rangeInTable);
      this.SetIfAvailable(Commands.CopyAsWordTable, rangeInTable);
      if (!selectionHasMultipleMolecule && selectionHasText)
      {
        // Text conversions are offered only when every used cell holds a value and the selection
        // is not already made of molecule cells.
        this.SetIfAvailable(Commands.SMILESToMolecule, true);
        this.SetIfAvailable(Commands.InChiToMolecule, true);
        // NameToMolecule also depends on the NameToStructure file found during Init.
        if (this.IsN2SAvailable)
        {
          this.SetIfAvailable(Commands.NameToMolecule, true);
        }
      }
      this.SetIfAvailable(Commands.NormalSearch, rangeInTable);
      this.SetIfAvailable(Commands.SimilaritySearch, rangeInTable);
      this.SetIfAvailable(Commands.RGroupAnalysis, rangeInTable);
      this.SetIfAvailable(Commands.SyncTable, rangeInTable);

      //// Title and Tooltip text of Hide Molecule and Show Molecule Buttons are not
      ////altered, as the required infrastructure is currently not available.

      this.SetIfAvailable(Commands.ShowPicture, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.HidePicture, selectionHasMultipleMolecule);

      this.SetIfAvailable(Commands.ResizePicture, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.ResetPicture, selectionHasMultipleMolecule);

      this.SetIfAvailable(Commands.FormatAsFormula, selectionHasText);
      this.SetIfAvailable(Commands.SaveMolecule, selectionHasValidMolecule); 
      this.SetIfAvailable(Commands.CutMolecule, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.CopyMolecule, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.CopyAsSMILES, selectionHasValidMolecule);
      this.SetIfAvailable(Commands.CopyAsInChi, selectionHasValidMolecule);
      this.SetIfAvailable(Commands.CopyAsInChiKey, selectionHasValidMolecule);
      this.SetIfAvailable(Commands.Preferences, validSheet);
      this.SetIfAvailable(Commands.ShowChemDrawFunctions, validSheet);
      // CheckPasteButtons also invalidates the ribbon, so the ribbon is refreshed twice on this
      // path.
      this.CheckPasteButtons(validSheet);
      //// COMBIEXCELGROUP

      this.SetIfAvailable(Commands.CombiMakeReactantSheets, false);
      this.SetIfAvailable(Commands.CombiNewWorkSheet, this.isCDPFOrBetter && !bHasReaction);
      this.SetIfAvailable(Commands.CombiMapReactionAtoms, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.CombiReactionAtomMap, selectionHasMultipleMolecule);
      this.SetIfAvailable(Commands.CombiClearReactionMap, selectionHasMultipleMolecule);

      var bMRSheet = validSheet && currentSheetType == EvneRexSheetType.MasterReactant;
      var bERSheet = validSheet && currentSheetType == EvneRexSheetType.ExptReactant;
      var bExptPrd = validSheet && currentSheetType == EvneRexSheetType.ExptProd;
      if(currentSheetType == EvneRexSheetType.Reaction)
      {
        // currentSheetType can be Reaction only when worksheet was non-null and matched a sheet in
        // the loop, so the cast has a worksheet to act on. The check reads cell A2 (row 2, column
        // 1).
        CellData data = Globals.GetCellData((object)(worksheet as Excel._Worksheet).Cells[2, 1] as Excel.Range);
        // If A2 has no cell data, CombiMakeReactantSheets keeps the false set above.
        if(data != null)
        this.SetIfAvailable(Commands.CombiMakeReactantSheets, data.IsCDXLComment);
      }
      this.SetIfAvailable(Commands.CombiSearchForReactants, bMRSheet);
      // A search state that was never set (null) is treated as false.
      this.SetIfAvailable(Commands.CombiImportCFHitlist, bMRSheet && (ClassFactory.CommandHandler._CFReactantSearch.HasValue ? ClassFactory.CommandHandler._CFReactantSearch.Value : false));

      this.SetIfAvailable(Commands.CombiSelectIDColumn, bMRSheet);
      this.SetIfAvailable(Commands.CombiNewExperiment, validSheet && bHasReaction && bHaveMR && bHasValidMasterReactant);
      this.SetIfAvailable(Commands.CombiExperimentHideCurrent, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiExperimentHideAll, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiExperimentShowAll, bHashiddenEx);
      this.SetIfAvailable(Commands.CombiPlatesConfigure, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiPlatesBrowse, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiPlatesAssignToWell, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiPlatesRemoveAssignments, (bExptPrd || bERSheet));
      bool validexpsheet = (bExptPrd || bERSheet);
      this.SetIfAvailable(Commands.CombiPlatesCreateWorksheets, validexpsheet);
      this.SetIfAvailable(Commands.CombiPlatesDeleteWorksheets, bHasPlate);
      this.SetIfAvailable(Commands.CombiHighlightRelated, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiUnHighlightAll, (bExptPrd || bERSheet));
      this.SetIfAvailable(Commands.CombiSaveColumnHeaders, false);
      this.SetIfAvailable(Commands.CombiPreferences, validSheet);
      this.SetIfAvailable(Commands.ShowExperiments, validSheet);
      //// COMBIEXCELGROUP
      ////update ribbon if it is active
      if (this.RibbonUI != null)
      {
        // Invalidate makes the ribbon call back for enabled states, which picks up the values just
        // written to States.
        this.RibbonUI.Invalidate();
      }

      return currentSheetType;
    }//// end function UpdateCommandUI

    /// <summary>
    /// This method checks for the pasting details in the clipboard and it makes the paste buttons enabled if required format is found in the clipboard
    /// </summary>
    /// <param name="isValidSheet">CDX sheet or not</param>
    public void CheckPasteButtons(bool isValidSheet)
    {
      bool cdxformatavailability = ClipboardManager.IsClipboardFormatAvailable((uint)ClipboardManager.Formats.CDIFFormatIdentifier);
      this.SetIfAvailable(Commands.PasteMolecule, (isValidSheet && cdxformatavailability));

      bool tableformatavailability = ClipboardManager.IsClipboardFormatAvailable((uint)ClipboardManager.Formats.CSExcelFormatIdentifier);
      this.SetIfAvailable(Commands.PasteFromCSTable, (isValidSheet && tableformatavailability));

      if (this.RibbonUI != null)
      {
        this.RibbonUI.Invalidate();
      }
    }//// end function CheckPasteButtons

    /// <summary>
    /// This function returns true if the selection has a valid molecule
    /// </summary>
    /// <param name="selection">the selection</param>
    /// <returns>true if the selection has valid molecule</returns>
    private bool SelectionHasValidMolecule(Excel.Range selection)
    {
      // Returns true as soon as one cell carries CDXL comment data, and false for a selection with
      // no such cell.
      bool selectionHasMolecule = false;
      foreach (Excel.Range cell in selection)
      {
        if (cell.Comment != null && Globals.GetCellData(cell).IsCDXLComment)
        {
          selectionHasMolecule = true;
          break;
        }
      }
      return selectionHasMolecule;
    }

    /// <summary>
    /// This function returns true if the selection has any text
    /// </summary>
    /// <param name="selection">the selection</param>
    /// <returns>true if the selection has any text</returns>
    private bool SelectionHasText(Excel.Range selection)
    {
      // Returns true when any cell has a value, and false when every cell is empty.
      bool selectionHasText = false;
      foreach (Excel.Range cell in selection)
      {
        if (cell.Value2 != null)
        {
          selectionHasText = true;
          break;
        }
      }
      return selectionHasText;
    }
    /// <summary>
    /// This helper function sets the enabled status of the command present in the ribbon as well as its context menu
    /// </summary>
    /// <param name="command">the command type</param>
    /// <param name="enabled">the enabled status</param>
    private void SetIfAvailable(Commands command, bool enabled)
    {
      // The ribbon state is always stored, even for commands that have no context menu entry.
      this.RibbonHandler.States[command] = enabled;

      if (this.ContextmenuHandler.Items.ContainsKey(command))
      {
        // The major version comes from the first two characters of Application.Version; for
        // example, "15.0" gives 15 and "16.0" gives 16.
        var temp1 = Convert.ToInt32(ClassFactory.ThisApplication.Version.Substring(0, 2));
        if (temp1 >= 15)
        {
          //// Here we need to change the state of CommandBarButton, present under Cell ContextMenu
          //// 2013 Onwards Excel ContextMenu should be changed. "Cell Menu and "CommandBarButton" Control types.
          //// Get The control by searching based on Caption.
          string captionToFind = this.ContextmenuHandler.Items[command].Caption;
          var commandBar = ClassFactory.ThisApplication.CommandBars["Cell"];
          if (commandBar != null)
          {
            foreach (Microsoft.Office.Core.CommandBarControl commandControl in commandBar.Controls)
            {
              // Add-in entries sit inside a popup on the Cell bar, so only that popup's children
              // are searched.
              if (commandControl.Caption == Resources.CellPopupCaption)
              {
                foreach (Microsoft.Office.Core.CommandBarControl childControl in ((Microsoft.Office.Core.CommandBarPopup)commandControl).Controls)
                {
                  if (childControl.Caption == captionToFind)
                  {
                    var controlButton = childControl as Microsoft.Office.Core.CommandBarButton;
                    if (controlButton != null)
                    {
                      ((Microsoft.Office.Core._CommandBarButton)controlButton).Enabled = enabled;
                    }
                  }
                }
              }
            }
          }
        }
        else
        {
          // Before Excel 15, the handler's own menu item is toggled directly.
          this.ContextmenuHandler.Items[command].Enabled = enabled;
        }
      }
    }//// end function SetIfAvailable

    /// <summary>
    /// The function determines whether the selected range is part of a structure table.
    /// </summary>
    /// <param name="range">the location of the molecule.</param>
    /// <returns>true if the range is part of a table; false otherwise.</returns>
    private bool RangeInTable(Excel.Range range)
    {
      if (range == null)
      {
        return false;
      }
      //// A word table is a region that is delimited by blank cells.
      Excel.Range tempRange = MethodExtensions.CurrentRegion(range);
      // A one-row region cannot hold a header plus a structure row, so it is never a table.
      if (tempRange.Rows.Count > 1)
      {
        bool result = true;
        string tempText = null;

        // Determine if the blank columns at the end of the range need to be chopped off.
        int usedColumnCount = tempRange.Worksheet.UsedRange.Columns.Count;

        // This loop decrements the count for every empty header among the used columns, not only
        // for trailing ones. For example, 5 used columns with headers in columns 1, 2 and 4 leave
        // a count of 3.
        for (int counter = usedColumnCount; counter > 0; counter--)
        {
          tempText = tempRange.Cells[1, counter].Value2 as string;
          if (string.IsNullOrEmpty(tempText))
          {
            usedColumnCount--;
          }
        }
        // With no header text at all, the range cannot be a table.
        if (usedColumnCount <= 0)
          return false;
        if (usedColumnCount < tempRange.Columns.Count)
        {
          // The region is trimmed to the first usedColumnCount columns and keeps all of its rows.
          tempRange = tempRange.Range[tempRange.Cells[1, 1], tempRange.Cells[tempRange.Rows.Count, usedColumnCount]];
        }

        var intersect = ClassFactory.ThisApplication.Intersect(tempRange, range);
        // Intersect returns null when the selection lies outside the table region.
        if (intersect == null)
        {
          result = false;
        }
        else
        {
          tempText = tempRange.Cells[1, 1].Value2 as string;
          // The top-left header must equal one of the two resource texts, compared
          // case-insensitively.
          if (tempText == null || (tempText.ToLower().CompareTo(Resources.StructurePrefix.ToLower()) != 0 && tempText.ToLower().CompareTo(Resources.UseColumnText.ToLower()) != 0))
          {
            result = false;
          }
          
          if (result)
          {
            Excel.Range structureCell = tempRange.Cells[2, 1];
            tempText = structureCell.Value2 as string;
            // The first data cell under the header needs either text or a comment to count as a
            // structure.
            if (string.IsNullOrEmpty(tempText) && structureCell.Comment == null)
            {
              result = false;
            }
          }

        }
        return result;
      }
      return false;
    }//// end function RangeInTable

    #endregion //Public Methods

    #region Disposer

    /// <summary>
    /// This method disposes the context menu associated with the current UIManger.
    /// </summary>
    public void Dispose()
    {
      // Only the context menu handler is disposed here.
      if (this.ContextmenuHandler != null)
      {
        this.ContextmenuHandler.Dispose();
      }
    }
    #endregion // Disposer
  }//// end class UIManager
}
