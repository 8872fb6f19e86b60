namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    /// <summary>
    /// Icon on the left hand side of the progress display
    /// </summary>
    internal enum ProgressDisplayIcon
    {
        /// <summary>
        /// No image
        /// </summary>
        None = 0,
        /// <summary>
        /// The image to use for display of progress for import
        /// </summary>
        Import,
        /// <summary>
        /// The image to use for display of progress of experiment
        /// </summary>
        Experiment,
        /// <summary>
        /// The image to use for display of progress of convert workbook
        /// </summary>
        Convert,
        /// <summary>
        /// The image to use for display of progress for worksheet conversion
        /// </summary>
        ConvertWorksheet,
        /// <summary>
        /// The image to use for display of progress for workbook upgrade
        /// </summary>
        UpgradeWorkbook,
        /// <summary>
        /// The image to use for display of progress for copy as word table
        /// </summary>
        Export2Word
    }
}
