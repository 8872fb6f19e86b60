/*
 * Pairs an undo state and a redo state built from one method name and command text; each is a
 * separate object holding its own cell snapshot.
 */
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses
{
    class UndoRedoState
    {
        public UndoOperationState UndoState { get; set; }
        public RedoOperationState RedoState { get; set; }

        public UndoRedoState(string method, string commandText)
        {
            UndoState = new UndoOperationState(method, commandText);
            RedoState = new RedoOperationState(method, commandText);
        }
    }
}
