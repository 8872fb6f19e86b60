/*
 * Abstract base for exporters that write molecules and named field values to a table file, with a
 * factory that picks the subclass from the file extension. Subclasses implement an Init step,
 * per-record start, molecule, field and end calls, and a final Release. SDFWriter needs Init
 * before any of its other calls.
 */
using System;
using System.IO;
using LanveTec.EvneRex.Interop.ChemFinder;
using Microsoft.Office.Interop.Excel;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileWriters
{
    abstract class TableWriter
    {
        public static TableWriter GetTableWriter(string exportFile)
        {
            // The extension is lowercased, so ".SDF" and ".sdf" both choose SDFWriter; ".cfx"
            // chooses ChemFinderWriter.
            var ext = Path.GetExtension(exportFile).ToLower();
            switch (ext)
            {
                case ".sdf":
                case ".sd":
                    // V2000 only when the stored setting equals optMDLConnTabVersion.V2000; any
                    // other stored value gives V3000.
                    GlobalTypes.MDLConnTabVersion version = Settings.Default.MDLConnTabVersion == (int)optMDLConnTabVersion.V2000 ? GlobalTypes.MDLConnTabVersion.V2000 : GlobalTypes.MDLConnTabVersion.V3000;
                    return new SDFWriter(version);
                case ".cfx":
                    return new ChemFinderWriter();
                default:
                    // Any other extension, or none, throws instead of returning null.
                    throw new NotImplementedException("A table writer for specified extension is not implemented");
            }
        }

        public abstract bool Init(string exportFile);
        public abstract void StartRecord();
        public abstract void WriteMolecule(byte[] molData, string molName, string molComment);
        public abstract void WriteField(string fieldName, string fieldValue);
        public abstract void EndRecord();
        public abstract void Release();
    }
}
