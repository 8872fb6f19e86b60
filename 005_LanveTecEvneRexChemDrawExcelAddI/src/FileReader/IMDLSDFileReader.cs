namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileReader
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface implemented by the readers of structure files
    /// </summary>
    interface IFileReader : IDisposable
    {
        /// <summary>
        /// Implementations should call Init first; the other members depend on what it has read.
        /// </summary>
        int RecordCount { get; }
        int FieldCount { get; }
        List<string> FieldList { get; }
        /// <summary>
        /// -1 means the file has no formula field.
        /// </summary>
        int FormulaFieldIndex { get; }

        /// <summary>
        /// A false result means the import should stop, whether the file is empty or the user
        /// turned it down.
        /// </summary>
        bool Init(string filename);
        FileReaderRecord GetNextMolecule();
    }

    /// <summary>
    /// Flags to be used to configure escape sequence handling
    /// </summary>
    internal enum MDLReadESCMode
    {
        /// <summary>
        /// No special treatment.
        /// </summary>
        kMDLReadESCAsNormal = 0,
        /// <summary>
        /// Don't set the default absolute stereo flag.
        /// </summary>
        kMDLReadESCWithoutAddingDefaultAbs = 1,
        /// <summary>
        /// Put the top-level stereo flags on the imported structure.
        /// </summary>
        kMDLReadESCAsStereoFlag = 2,
        /// <summary>
        /// Put the top-level stereo flags on the imported structure, but don't set the default absolute stereo flag.
        /// </summary>
        kMDLReadESCAsStereoFlagWithoutAddingDefaultAbs = 3
    }
}
