namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// ChemDrawExcel Add-In's custom data interchange type
    /// </summary>
    internal enum CSDataType : int
    {
        /// <summary>
        /// Values are implicit and run from 0 upward, so new members go at the end to keep existing
        /// numbers.
        /// </summary>
        None,
        NonCS,
        Base64Data,
        /// <summary>
        /// Pre-12, 12 and 13 comments are told apart as separate interchange types, not by a
        /// version field.
        /// </summary>
        PreVersion12Comment,
        Version12Comment,
        Version13Comment
    }

    /// <summary>
    /// ChemDrawExceladd-In's sheet types
    /// </summary>
    internal enum EvneRexSheetType
    {
        /// <summary>
        /// Normal Table
        /// </summary>
        [LocalizableDescription("COSheetType1")]
        Normal = 0,
        /// <summary>
        /// Reaction Table
        /// </summary>
        Reaction = 1,
        /// <summary>
        /// master reactant table
        /// </summary>
        MasterReactant = 2,
        /// <summary>
        /// Combi experiment reactant table
        /// </summary>
        ExptReactant = 3,
        /// <summary>
        /// Combi experiment table
        /// </summary>
        ExptProd = 4,
        /// <summary>
        /// Plate table
        /// </summary>
        Plate = 5,
        /// <summary>
        /// search table
        /// </summary>
        Search = 6,
        /// <summary>
        /// normal table not written by ChemWindow
        /// </summary>
        [LocalizableDescription("COSheetType2")]
        NonCS = 7,
        /// <summary>
        /// Table written by chemwindow ver 12 + existing bef version 12
        /// </summary>
        [LocalizableDescription("COSheetType3")]
        Version12 = 8,
        /// <summary>
        /// table written by chemwindow pre version 12
        /// </summary>
        [LocalizableDescription("COSheetType4")]
        PreVersion12 = 9,
        /// <summary>
        /// "table written by previous version of ChemDrawExcel add-in"
        /// </summary>
        [LocalizableDescription("COSheetType5")]
        Obsolete = 10
    }

    /// <summary>
    /// possible options for structure sorting 
    /// </summary>
    internal enum SortType
    {
        /// <summary>
        /// NoSort is 0 so the default value means no sorting.
        /// </summary>
        NoSort = 0,
        Ascending = 1,
        Descending = 2
    }

    /// <summary>
    /// The values act as bit flags: Both (3) is CanReduceColumnWidth (1) combined with
    /// CanReduceColumnHeight (2).
    /// </summary>
    internal enum optAlignPictures
    {
        /// <summary>
        /// (no aligning pictures)
        /// </summary>
        [LocalizableDescription("opt_Align1")]
        None = 0,
        /// <summary>
        /// (can reduce column width)
        /// </summary>
        [LocalizableDescription("opt_Align2")]
        CanReduceColumnWidth = 1,
        /// <summary>
        /// (can reduce row height)
        /// </summary>
        [LocalizableDescription("opt_Align3")]
        CanReduceColumnHeight = 2,
        /// <summary>
        /// (Can reduce Column width and row height)
        /// </summary>
        [LocalizableDescription("opt_Align4")]
        Both = 3
    }

    /// <summary>
    /// Order in which structures are assigned, across the row or down the column.
    /// </summary>
    internal enum optAssignType
    {
        /// <summary>
        /// Left to Right
        /// </summary>
        [LocalizableDescription("opt_AssignType1")]
        LeftToRight = 0,
        /// <summary>
        /// Top to Bottom
        /// </summary>
        [LocalizableDescription("opt_AssignType2")]
        TopToBottom = 1
    }

    internal enum optCopyToMSWordAs
    {
        /// <summary>
        /// OLE Object (embedded)
        /// </summary>
        [LocalizableDescription("opt_CopyToMSWordAs1")]
        OLEObject = 0,
        /// <summary>
        /// Bitmap
        /// </summary>
        [LocalizableDescription("opt_CopyToMSWordAs2")]
        Bitmap = 1
    }

    internal enum optImportTables
    {
        /// <summary>
        /// Overwrite Existing Table
        /// </summary>
        [LocalizableDescription("opt_Import1")]
        OverwriteExisting = 0,
        /// <summary>
        /// Append to Table
        /// </summary>
        [LocalizableDescription("opt_Import2")]
        AppendToTable = 1
    }

    internal enum optLabelType
    {
        /// <summary>
        /// Label with numbers [1,2..10,..]
        /// </summary>
        [LocalizableDescription("opt_LabelType1")]
        LabelWithNumbers = 0,
        /// <summary>
        /// Label with Letters [A,B..AA,..]
        /// </summary>
        [LocalizableDescription("opt_LabelType2")]
        LabelWithLetters = 1
    }

    /// <summary>
    /// Connection table format chosen for MDL output, V2000 or V3000.
    /// </summary>
    internal enum optMDLConnTabVersion
    {
        /// <summary>
        /// 2000
        /// </summary>
        [LocalizableDescription("opt_ConnTabVersion1")]
        V2000 = 0,
        /// <summary>
        /// 3000
        /// </summary>
        [LocalizableDescription("opt_ConnTabVersion2")]
        V3000 = 1
    }

    internal enum optSearchResultDisplay
    {
        /// <summary>
        /// Inplace
        /// </summary>
        [LocalizableDescription("opt_SearchDisplay1")]
        Inplace = 0,
        /// <summary>
        /// New Work Sheet
        /// </summary>
        [LocalizableDescription("opt_SearchDisplay2")]
        NewWorksheet = 1
    }
}
