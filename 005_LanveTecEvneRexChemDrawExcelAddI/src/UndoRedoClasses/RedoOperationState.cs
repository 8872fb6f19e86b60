/*
 * Keeps the same cell snapshot as OperationState and builds the redo method name and menu text
 * with a "Redo" prefix, so "Paste" gives "RedoPaste" and "Redo Paste".
 */
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses
{
    class RedoOperationState : OperationState
    {
        public string RedoMethod { get { return "Redo" + CallingMethod; } }
        public string RedoCommandText { get { return "Redo " + CommandText; } }

        public RedoOperationState(string method, string commandText)
            : base(method, commandText)
        {
        }
    }
}
