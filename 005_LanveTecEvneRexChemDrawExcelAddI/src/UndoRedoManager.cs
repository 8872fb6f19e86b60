/*
 * Keeps a linear undo/redo history of UndoRedoState entries with a pointer into it, and mirrors
 * the current captions onto Excel's Undo and Repeat menu entries. A caller fills CurrentState and
 * calls SaveState. SaveState drops any entries beyond the pointer, appends the new state and
 * always clears CurrentState. DoUndo and DoRedo move the pointer and apply an entry, either by
 * invoking a non-public handler method named in the entry through reflection or by having the
 * entry restore its range state. Each then sets a flag and arms a one-shot timer, whose callback
 * re-registers the menu captions for the entries now around the pointer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    class UndoRedoManager
    {
        /// <summary>
        /// Index of the entry the next undo will apply: -1 when nothing is left to undo, and Count
        /// - 1 when nothing is left to redo.
        /// </summary>
        int _undoRedoListPointer;

        List<UndoRedoState> _undoRedoList;

        /// <summary>
        /// Created stopped; DoUndo and DoRedo arm it for a single run 100 ms later, and its
        /// callback runs on a thread pool thread.
        /// </summary>
        Timer _timer;

        /// <summary>
        /// Only the keys matter: IsIgnored checks membership, and every value added is true.
        /// </summary>
        Dictionary<Commands, bool> _ignoredCommands;

        public bool UndoWasExecuted { get; set; }

        public bool RedoWasExecuted { get; set; }

        /// <summary>
        /// Caption last passed to OnUndo, kept so ResetLastRedo can register it again.
        /// </summary>
        public string LastSetUndo { get; set; }

        public string LastSetRedo { get; set; }

        /// <summary>
        /// Set by the caller before SaveState, which consumes it and resets it to null.
        /// </summary>
        public UndoRedoState CurrentState { get; set; }

        public UndoRedoManager()
        {
            LastSetUndo = string.Empty;
            LastSetRedo = string.Empty;
            // -1 marks an empty history.
            _undoRedoListPointer = -1;
            _undoRedoList = new List<UndoRedoState>();
            FillIgnoredCommands();
            _timer = new Timer(state =>
            {
                SetNextUndoRedoInList();
            }, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// With a pending CurrentState, appends it and makes it the undo target; with none, wipes
        /// the whole history and clears both menu entries. Example: with 3 entries and the pointer
        /// at 1 after an undo, entry 2 is removed, the new state lands at index 2, and the pointer
        /// becomes 2. The Repeat caption is cleared in both branches, since nothing is left to
        /// redo.
        /// </summary>
        public void SaveState()
        {
            try
            {
                if (CurrentState != null)
                {
                    if (_undoRedoList.Count != 0 && _undoRedoListPointer != _undoRedoList.Count - 1)
                    {
                        // Drops the entries beyond the pointer, so the abandoned redo branch is
                        // discarded before the new entry is added.
                        _undoRedoList.RemoveRange(_undoRedoListPointer + 1, _undoRedoList.Count - _undoRedoListPointer - 1);
                    }
                    _undoRedoList.Add(CurrentState);
                    _undoRedoListPointer++;
                    LastSetUndo = CurrentState.UndoState.UndoCommandText;
                    // The registered macro gets argument 0 for Undo; the Repeat registrations use
                    // 1.
                    ClassFactory.ThisApplication.OnUndo(LastSetUndo, string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 0));
                    LastSetRedo = string.Empty;
                    ClassFactory.ThisApplication.OnRepeat(string.Empty, string.Empty);
                }
                else
                {
                    _undoRedoList.Clear();
                    _undoRedoListPointer = -1;
                    LastSetRedo = LastSetUndo = string.Empty;
                    ClassFactory.ThisApplication.OnUndo(LastSetUndo, string.Empty);
                    ClassFactory.ThisApplication.OnRepeat(string.Empty, string.Empty);
                }
            }
            finally
            {
                // Runs even when an Excel call throws, so the same state cannot be appended again
                // by a later call.
                CurrentState = null;
            }
        }

        /// <summary>
        /// Returns the entry at the pointer and then moves the pointer down by one, or returns null
        /// with the pointer unchanged when it is out of range. Example: with the pointer at 2,
        /// entry 2 is returned and the pointer is left at 1.
        /// </summary>
        public UndoRedoState RestoreState()
        {
            if (_undoRedoListPointer >= 0 && _undoRedoListPointer < _undoRedoList.Count)
                return _undoRedoList[_undoRedoListPointer--];
            return null;
        }

        public void DoUndo()
        {
            try
            {
                ClassFactory.ThisApplication.StatusBar = "Undoing action, please wait...";
                UndoRedoState undoState = RestoreState();
                if (undoState == null)
                    return;
                // Looks up, ignoring case, a non-public instance method declared directly on the
                // handler's runtime type, using the name stored in the entry; it is called with
                // the whole UndoRedoState as its only argument.
                MethodInfo method = ClassFactory.CommandHandler.GetType().GetMethod(undoState.UndoState.UndoMethod,
                    BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);

                if (null != method)
                    method.Invoke(ClassFactory.CommandHandler, new object[] { undoState });
                else
                    undoState.UndoState.RestoreRangeState();
            }
            finally 
            {
                // Runs even when the lookup or invoke throws, and even when RestoreState found
                // nothing to undo, so the callback still refreshes the menus.
                UndoWasExecuted = true;
                _timer.Change(100, Timeout.Infinite);
            }
        }

        public void DoRedo()
        {
            try
            {
                ClassFactory.ThisApplication.StatusBar = "Redoing action, please wait...";
                // Pre-increments the pointer. Example: after an undo left it at 1, redo reads
                // entry 2, applies its RedoState and leaves the pointer at 2.
                UndoRedoState redoState = _undoRedoList[++_undoRedoListPointer];
                MethodInfo method = ClassFactory.CommandHandler.GetType().GetMethod(redoState.RedoState.RedoMethod,
                    BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);

                if (null != method)
                    method.Invoke(ClassFactory.CommandHandler, new object[] { redoState });
                else
                    redoState.RedoState.RestoreRangeState();
            }
            finally
            {
                RedoWasExecuted = true;
                _timer.Change(100, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Registers the stored captions again on both menu entries without touching the history or
        /// the pointer.
        /// </summary>
        public void ResetLastRedo()
        {
            ClassFactory.ThisApplication.OnUndo(LastSetUndo,
                   string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 0));
            ClassFactory.ThisApplication.OnRepeat(LastSetRedo,
                string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 1));
        }
        
        /// <summary>
        /// Returns true for any command listed in FillIgnoredCommands.
        /// </summary>
        public bool IsIgnored(Commands command)
        {
            return _ignoredCommands.ContainsKey(command);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so listing a command twice here would make the
        /// constructor fail.
        /// </summary>
        private void FillIgnoredCommands()
        {
            _ignoredCommands = new Dictionary<Commands, bool>();
            _ignoredCommands.Add(Commands.DoUndo, true);
            _ignoredCommands.Add(Commands.DoRedo, true);
            _ignoredCommands.Add(Commands.NewWorksheet, true);
            _ignoredCommands.Add(Commands.CutMolecule, true);
            _ignoredCommands.Add(Commands.CopyMolecule, true);
            _ignoredCommands.Add(Commands.PasteMolecule, true);
            _ignoredCommands.Add(Commands.ShowPicture, true);
            _ignoredCommands.Add(Commands.HidePicture, true);
            _ignoredCommands.Add(Commands.ResetPicture, true);
            _ignoredCommands.Add(Commands.ResizePicture, true);
            // Part of a sort, which records its own undo state after it.
            _ignoredCommands.Add(Commands.ResizeOnSort, true);
            _ignoredCommands.Add(Commands.Help, true);
            _ignoredCommands.Add(Commands.ExportTable, true);
            _ignoredCommands.Add(Commands.CopyAsWordTable, true);
            _ignoredCommands.Add(Commands.AboutChemDrawExcel, true);
            _ignoredCommands.Add(Commands.MoleculeProperties, true);
            _ignoredCommands.Add(Commands.Preferences, true);
            _ignoredCommands.Add(Commands.SaveMolecule, true);
            _ignoredCommands.Add(Commands.SelectTable, true);
            _ignoredCommands.Add(Commands.ShowChemDrawFunctions, true);
            _ignoredCommands.Add(Commands.ShowExperiments, true);
            _ignoredCommands.Add(Commands.ActivateEvneRex, true);
            _ignoredCommands.Add(Commands.CombiNewWorkSheet, true);
            _ignoredCommands.Add(Commands.CombiPreferences, true);
        }

        /// <summary>
        /// Runs from the timer after an undo or redo and rebuilds both menu captions from the
        /// pointer. The undo flag is checked first, so if both flags are set, only the undo branch
        /// runs and the redo flag stays set for a later callback.
        /// </summary>
        private void SetNextUndoRedoInList()
        {
            if (UndoWasExecuted)
            {
                try
                {
                    // After the first entry has been undone, the pointer is -1, so the Undo entry
                    // is emptied.
                    if (_undoRedoListPointer >= 0)
                    {
                        LastSetUndo = _undoRedoList[_undoRedoListPointer].UndoState.UndoCommandText;
                        ClassFactory.ThisApplication.OnUndo(LastSetUndo,
                            string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 0));
                    }
                    else
                    {
                        LastSetUndo = string.Empty;
                        ClassFactory.ThisApplication.OnUndo(string.Empty, string.Empty);
                    }

                    if (_undoRedoListPointer < _undoRedoList.Count - 1)
                    {
                        // A redo entry exists only while the pointer is below the last index. For
                        // example, with 3 entries and the pointer at 1, the redo entry shown is
                        // index 2.
                        LastSetRedo = _undoRedoList[_undoRedoListPointer + 1].RedoState.RedoCommandText;
                        ClassFactory.ThisApplication.OnRepeat(LastSetRedo,
                            string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 1));
                    }
                    else
                    {
                        LastSetRedo = string.Empty;
                        ClassFactory.ThisApplication.OnRepeat(string.Empty, string.Empty);
                    }
                }
                finally
                {
                    // Cleared in finally so a failing Excel call does not leave the flag set for
                    // the next callback.
                    UndoWasExecuted = false;
                }
            }
            else if (RedoWasExecuted)
            {
                try
                {
                    // After a redo of the last entry, the pointer equals Count - 1, so the Repeat
                    // entry is emptied.
                    if (_undoRedoListPointer < _undoRedoList.Count - 1)
                    {
                        LastSetRedo = _undoRedoList[_undoRedoListPointer + 1].RedoState.RedoCommandText;
                        ClassFactory.ThisApplication.OnRepeat(LastSetRedo,
                            string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 1));
                    }
                    else
                    {
                        LastSetRedo = string.Empty;
                        ClassFactory.ThisApplication.OnRepeat(string.Empty, string.Empty);
                    }

                    // DoRedo raised the pointer, so with a non-empty list it names the entry just
                    // redone, whose undo caption becomes current.
                    if (_undoRedoList.Count > 0)
                    {
                        LastSetUndo = _undoRedoList[_undoRedoListPointer].UndoState.UndoCommandText;
                        ClassFactory.ThisApplication.OnUndo(LastSetUndo,
                            string.Format("ChemDrawExcel22.xla!'Execute \"1013\", {0}'", 0));
                    }
                    else
                    {
                        LastSetRedo = string.Empty;
                        ClassFactory.ThisApplication.OnUndo(string.Empty, string.Empty);
                    }
                }
                finally
                {
                    RedoWasExecuted = false;
                }
            }
        }
    }
}
