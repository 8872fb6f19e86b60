using System;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// The class provide progress information for the selected operation.
    /// </summary>
    class OperationEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets whether the processing of the event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the value which describes the total number of items to process.
        /// </summary>
        public int TotalCount { get; private set; }

        /// <summary>
        /// Gets or sets the value which describes the number of completed
        /// items processed.
        /// </summary>
        public int ProcessedCount { get; set; }

        /// <summary>
        /// Gets or sets the optional value that provides the total number
        /// of child items within the processed item.
        /// </summary>
        public int SubTotalCount { get; set; }

        /// <summary>
        /// Gets or sets the optional value that provides the number of 
        /// completed child items processed.
        /// </summary>
        public int SubProcessedCount { get; set; }

        /// <summary>
        /// Gets or sets the message to be displayed in the progress dialog
        /// and reflects the overall process.
        /// </summary>
        /// <remarks>
        /// Set [ProgressDialog.DialogMessage]
        /// Can be updated throughout the process if needed.
        /// </remarks>
        public string DialogMessage { get; set; }

        /// <summary>
        /// Gets or sets the process in current steps.
        /// </summary>
        /// <remarks>
        /// Use this property for indicate particular step.
        /// Please be concisely since this message will be updated very often.
        /// </remarks>
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets the icon to display.
        /// </summary>
        public ProgressDisplayIcon Icon { get; private set; }

        /// <summary>
        /// Used for structure and nickname search.
        /// </summary>
        /// <param name="totalCount">Total count.</param>
        /// <param name="icon">Display icon.</param>
        /// <param name="dialogMessage">The message to display.</param>
        public OperationEventArgs(int totalCount, ProgressDisplayIcon icon, string dialogMessage)
        {
            // For search progress. The processed and sub counts start at 0.
            this.TotalCount = totalCount;
            this.Icon = icon;
            this.DialogMessage = dialogMessage;
        }

        /// <summary>
        /// Used for rendering.
        /// </summary>
        /// <param name="ProcessedCount">Total count.</param>
        /// <param name="subTotalCount">Total number of sub items to process.</param>
        /// <param name="subProcessedCount">Processed number of sub items.</param>
        /// <param name="dialogMessage">Display message.</param>
        /// <param name="statusMessage">Status</param>
        public OperationEventArgs(int ProcessedCount, int subTotalCount, int subProcessedCount, string dialogMessage, string statusMessage)
        {
            // For rendering. TotalCount stays 0 and Icon keeps its default, because only the other
            // constructor sets them.
            this.ProcessedCount = ProcessedCount;
            this.SubTotalCount = subTotalCount;
            this.SubProcessedCount = subProcessedCount;
            this.DialogMessage = dialogMessage;
            this.StatusMessage = statusMessage;
        }
    }
}
