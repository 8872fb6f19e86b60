/*
 * Keeps the same cell snapshot as OperationState and builds the undo method name and menu text
 * with an "Undo" prefix, so "Paste" gives "UndoPaste" and "Undo Paste".
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses
{
    class UndoOperationState : OperationState
    {
        public string UndoMethod { get { return "Undo" + CallingMethod; } }
        public string UndoCommandText { get { return "Undo " + CommandText; } }

        public UndoOperationState(string method, string commandText)
            : base(method, commandText)
        {
        }
    }
}
