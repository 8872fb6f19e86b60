/*
 * Commands lists the add-in's commands as an internal enum, each with an explicitly assigned
 * integer from 0 to 67 and no gaps, so every name keeps its fixed number even if members are
 * reordered or inserted.
 */
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
    /// <summary>
    /// ChemDrawExcel Add-In's supported commands.
    /// </summary>
    internal enum Commands
    {
        /// <summary>
        /// Zero is the enum's default, so an unassigned Commands field or default(Commands) equals
        /// None rather than a real command.
        /// </summary>
        None = 0,
        NewWorksheet = 1,
        ConvertWorksheet = 2,
        UpgradeWorkbook = 3,
        SyncTable = 4,
        ImportTable = 5,
        ExportTable = 6,
        ImportCFList = 7,
        CopyAsWordTable = 8,
        PasteFromCSTable = 9,
        LoadMolecule = 10,
        SaveMolecule = 11,
        CutMolecule = 12,
        CopyMolecule = 13,
        CopyAsInChi = 14,
        CopyAsInChiKey = 15,
        CopyAsSMILES = 16,
        PasteMolecule = 17,
        NameMolecule = 18,
        MoleculeStyle = 19,
        AddMolecule = 20,
        MoleculeProperties = 21,
        ShowPicture = 22,
        HidePicture = 23,
        ResizePicture = 24,
        ResetPicture = 25,
        StartSearch = 26,
        NormalSearch = 27,
        SimilaritySearch = 28,
        RGroupAnalysis = 29,
        ClearSearches = 30,
        SMILESToMolecule = 31,
        NameToMolecule = 32,
        InChiToMolecule = 33,
        Help = 34,
        ActivateEvneRex = 35,
        AboutChemDrawExcel = 36,
        FormatAsFormula = 37,
        SelectTable = 38,
        Preferences = 39,
        ResizeOnSort = 40,
        ShowChemDrawFunctions = 41,
        ShowExperiments = 42,
        /// <summary>
        /// The Combi-prefixed members form one contiguous block from 43 to 65, ending with
        /// CombiHelp, which is separate from the general Help at 34.
        /// </summary>
        CombiNewWorkSheet = 43,
        CombiMapReactionAtoms = 44,
        CombiReactionAtomMap = 45,
        CombiClearReactionMap = 46,
        CombiMakeReactantSheets = 47,
        CombiSearchForReactants = 48,
        CombiImportCFHitlist = 49,
        CombiSelectIDColumn = 50,
        CombiNewExperiment = 51,
        CombiExperimentHideCurrent = 52,
        CombiExperimentHideAll = 53,
        CombiExperimentShowAll = 54,
        CombiHighlightRelated = 55,
        CombiUnHighlightAll = 56,
        CombiPlatesConfigure = 57,
        CombiPlatesAssignToWell = 58,
        CombiPlatesBrowse = 59,
        CombiPlatesRemoveAssignments = 60,
        CombiPlatesCreateWorksheets = 61,
        CombiPlatesDeleteWorksheets = 62,
        CombiSaveColumnHeaders = 63,
        CombiPreferences = 64,
        CombiHelp = 65,
        /// <summary>
        /// Custom undo and redo in the add-in
        /// </summary>
        DoUndo=66,
        /// <summary>
        /// DoRedo holds the highest value, 67, so a command appended after it without a clash would
        /// take 68.
        /// </summary>
        DoRedo=67,
    }
}
