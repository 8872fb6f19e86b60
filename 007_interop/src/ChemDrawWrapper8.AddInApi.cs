using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper
{
    public partial class Globals
    {
        /// <summary>
        /// Sets up the chemistry core and reads the activated SKU from the native library, so the
        /// SKU checks answer from the licence state.
        /// </summary>
        public static void Initialize()
        {
            ClipboardMol.InitChemCentral();
            sInitialSKU = Module1.ActivatedSKU();
        }

        /// <summary>
        /// Runs the native activation step and keeps the SKU it reports.
        /// </summary>
        public static void Activate()
        {
            sInitialSKU = Module1.Activate();
        }

        /// <summary>
        /// Opens the PDF with the program the system associates with it; the named destination
        /// goes on its command line.
        /// </summary>
        public static void ShowHelpPDF(string pdfFile, string destination)
        {
            Process.Start(new ProcessStartInfo(pdfFile, "/A " + destination) { UseShellExecute = true });
        }
    }

    public class GlobalTypes
    {
        /// <summary>
        /// The connection table version of written MDL files; the enConnTab names are the same
        /// two values.
        /// </summary>
        public enum MDLConnTabVersion
        {
            V2000 = 0,
            V3000 = 1,
            enConnTabV2000 = V2000,
            enConnTabV3000 = V3000,
        }
    }

    public partial class ClipboardMol
    {
        /// <summary>
        /// Builds the molecule from CDX data in unmanaged memory. The native reader stops at the
        /// end of the structure, so the caller keeps the buffer until Release.
        /// </summary>
        public unsafe ClipboardMol(IntPtr cdxData)
        {
            ClipboardMolecule* memory = (ClipboardMolecule*)Module1.@new(128ul);
            bool constructed = false;
            ClipboardMolecule* molecule;
            try
            {
                molecule = memory != null ? Module1.ClipboardMoleculeFromCDX(memory, (byte*)cdxData, -1) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 128ul);
                }
            }
            m_Molecule = molecule;
            GC.KeepAlive(this);
        }

        private unsafe void CreateClipboardMol(byte[] arr)
        {
            ClipboardMolecule* memory = (ClipboardMolecule*)Module1.@new(128ul);
            bool constructed = false;
            ClipboardMolecule* molecule;
            try
            {
                fixed (byte* data = arr)
                {
                    molecule = memory != null ? Module1.ClipboardMoleculeFromCDX(memory, data, arr.Length) : null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 128ul);
                }
            }
            m_Molecule = molecule;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Frees the native molecule. A second call finds it null and does nothing.
        /// </summary>
        public unsafe void Release()
        {
            if (m_Molecule != null)
            {
                Module1.DestroyClipboardMolecule(m_Molecule);
                Module1.delete(m_Molecule, 128ul);
                m_Molecule = null;
            }
            GC.KeepAlive(this);
        }

        public unsafe bool IsValid()
        {
            return Module1.IsValid(m_Molecule);
        }

        public unsafe bool IsReaction()
        {
            return Module1.IsReaction(m_Molecule);
        }

        public unsafe string GetFormula()
        {
            return Module1.Formula(m_Molecule, null);
        }

        /// <summary>
        /// The formula with one format byte per character: 0 plain, 1 subscript, 2 superscript.
        /// </summary>
        public unsafe string GetFormulaWithFormatting(out byte[] formatFlags)
        {
            List<byte> flags = new List<byte>();
            string formula = Module1.Formula(m_Molecule, flags);
            formatFlags = formula == null ? null : flags.ToArray();
            return formula;
        }

        public unsafe double GetMolWeight()
        {
            return Module1.MolWeight(m_Molecule);
        }

        /// <summary>
        /// Mass percent of each element; with an element symbol, of that element only.
        /// </summary>
        public unsafe string Composition(string element)
        {
            return Module1.Composition(m_Molecule, element);
        }

        /// <summary>
        /// All atoms, implicit hydrogens included, or only those of the element named.
        /// </summary>
        public unsafe int NumAtoms(string element)
        {
            return Module1.NumAtoms(m_Molecule, element);
        }

        public unsafe int GetHBDonorAtoms()
        {
            return Module1.HBDonors(m_Molecule);
        }

        public unsafe int GetHBAcceptorAtoms()
        {
            return Module1.HBAcceptors(m_Molecule);
        }

        public unsafe string GetSMILESString()
        {
            return Module1.Smiles(m_Molecule);
        }

        public unsafe string GetInChi()
        {
            return Module1.InChI(m_Molecule);
        }

        public unsafe string GetInChiKey()
        {
            return Module1.InChIKey(m_Molecule);
        }

        /// <summary>
        /// Gives a reaction's atoms map numbers from reactants to products and returns its CDX data.
        /// </summary>
        public unsafe byte[] MapReactionAtoms()
        {
            Module1.MapReactionAtoms(m_Molecule);
            return Module1.CDX(m_Molecule);
        }

        /// <summary>
        /// Removes a reaction's atom map numbers and returns its CDX data.
        /// </summary>
        public unsafe byte[] ClearReactionMap()
        {
            Module1.ClearReactionMap(m_Molecule);
            return Module1.CDX(m_Molecule);
        }

        /// <summary>
        /// Reads a structure file into this molecule and returns its CDX data, or null with the
        /// reason in message. Once FillExtensionMimeMap has run, extensions it does not list are
        /// refused.
        /// </summary>
        public unsafe byte[] ReadFromFile(string fileName, out string message)
        {
            if (m_ExtensionMimeMap != null && !m_ExtensionMimeMap.ContainsKey(Path.GetExtension(fileName).ToUpperInvariant()))
            {
                message = "The file type " + Path.GetExtension(fileName) + " is not supported.";
                return null;
            }
            if (m_Molecule == null)
            {
                m_Molecule = (ClipboardMolecule*)Module1.@new(128ul);
            }
            if (!Module1.ReadFile(m_Molecule, fileName, out message))
            {
                return null;
            }
            return Module1.CDX(m_Molecule);
        }

        /// <summary>
        /// Writes the CDX data to a new temporary .cdx file and returns its path.
        /// </summary>
        public unsafe string WriteToDisk()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cdx");
            File.WriteAllBytes(fileName, Module1.CDX(m_Molecule) ?? new byte[0]);
            return fileName;
        }
    }

    /// <summary>
    /// Reads an SD file: the record count, the data item names, then one record per call.
    /// </summary>
    public class MDLSDFileReaderWrapper
    {
        private unsafe MDLSDFileReader* m_MDLSDFileReader;

        /// <summary>
        /// With writeStructureFiles, each record's structure is written to a temporary molfile
        /// whose path ReadNextMolecule returns in FileName; the caller deletes it.
        /// </summary>
        public unsafe MDLSDFileReaderWrapper(string fileName, bool writeStructureFiles, MDLReadESCMode escMode)
        {
            MDLSDFileReader* memory = (MDLSDFileReader*)Module1.@new(16ul);
            bool constructed = false;
            try
            {
                m_MDLSDFileReader = Module1.OpenSDReader(memory, fileName, writeStructureFiles, (int)escMode);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 16ul);
                }
            }
            GC.KeepAlive(this);
        }

        public unsafe int CountStructures()
        {
            return Module1.SDCount(m_MDLSDFileReader);
        }

        /// <summary>
        /// Every data item name in the file, numbered in the order it first appears.
        /// </summary>
        public unsafe List<SDFieldInfo> GetFieldList()
        {
            List<SDFieldInfo> fields = new List<SDFieldInfo>();
            foreach (string name in Module1.SDFieldNames(m_MDLSDFileReader))
            {
                fields.Add(new SDFieldInfo { FieldOrder = fields.Count, FieldName = name });
            }
            return fields;
        }

        /// <summary>
        /// The next record, or null after the last one.
        /// </summary>
        public unsafe MDLMolRecord ReadNextMolecule()
        {
            string structureFile;
            Stubs.Chemistry.Molecule molecule = Module1.SDNext(m_MDLSDFileReader, out structureFile);
            if (molecule == null)
            {
                return null;
            }
            MDLMolRecord record = new MDLMolRecord();
            record.FileName = structureFile;
            record.Name = molecule.Name;
            record.Info = molecule.Program;
            record.Comment = molecule.Comment;
            record.Formula = molecule.Formula(null);
            foreach (KeyValuePair<string, string> item in molecule.Data)
            {
                record.Properties[item.Key] = item.Value;
            }
            return record;
        }

        public unsafe void Release()
        {
            if (m_MDLSDFileReader != null)
            {
                Module1.CloseSDReader(m_MDLSDFileReader);
                Module1.delete(m_MDLSDFileReader, 16ul);
                m_MDLSDFileReader = null;
            }
            GC.KeepAlive(this);
        }

        public enum MDLReadESCMode : int
        {
            kMDLReadESCAsNormal = 0,
            kMDLReadESCWithoutAddingDefaultAbs = 1,
            kMDLReadESCAsStereoFlag = 2,
            kMDLReadESCAsStereoFlagWithoutAddingDefaultAbs = 3,
        }
    }

    public partial class MDLSDFileWriterWrapper
    {
        /// <summary>
        /// Opens the file for writing. Each record is written with WriteMolecule and WriteField
        /// and ended with Terminate; Release closes the file.
        /// </summary>
        public unsafe MDLSDFileWriterWrapper(string fileName, MDLWriteESCMode mode)
        {
            writeMode = mode;
            m_outputStream = Module1.OpenOutputStream((std.ii*)Module1.@new(16ul), fileName);
            m_MDLSDFileWriter = Module1.CreateSDWriter((MDLSDFileWriter*)Module1.@new(16ul), m_outputStream, (int)mode);
            GC.KeepAlive(this);
        }

        public unsafe void WriteMolecule(byte[] cdxData, GlobalTypes.MDLConnTabVersion version, string name, string comment)
        {
            ClipboardMol molecule = new ClipboardMol(cdxData);
            try
            {
                Module1.WriteSDMolecule(m_MDLSDFileWriter, molecule.GetWrappedRef(), version == GlobalTypes.MDLConnTabVersion.V3000, name, comment);
            }
            finally
            {
                molecule.Release();
            }
            GC.KeepAlive(this);
        }

        public unsafe void WriteField(string fieldName, string fieldValue)
        {
            Module1.WriteSDField(m_MDLSDFileWriter, fieldName, fieldValue);
            GC.KeepAlive(this);
        }

        public unsafe void Release()
        {
            if (m_outputStream != null)
            {
                Module1.CloseOutputStream(m_outputStream);
                Module1.delete(m_MDLSDFileWriter, 16ul);
                Module1.delete(m_outputStream, 16ul);
                m_MDLSDFileWriter = null;
                m_outputStream = null;
            }
            GC.KeepAlive(this);
        }
    }
}

namespace LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.RGroupAnalysis
{
    public partial class RGroupTable
    {
        public unsafe void Release()
        {
            if (m_rGroup != null)
            {
                Module1.buv(m_rGroup);
                Module1.delete(m_rGroup, 56ul);
                m_rGroup = null;
            }
            GC.KeepAlive(this);
        }
    }

    public partial class ClipperRga
    {
        /// <summary>
        /// Frees the native clipper that Analyze created, if any.
        /// </summary>
        public unsafe void Release()
        {
            if (m_Rga != null)
            {
                Module1.DestroyClipperRga(m_Rga);
                Module1.delete(m_Rga, 16ul);
            }
            m_Rga = null;
            GC.KeepAlive(this);
        }
    }

    public partial class RadicalThesaurus
    {
        public unsafe void Release()
        {
            if (m_Thesaurus != null)
            {
                Module1.delete(m_Thesaurus, 16ul);
                m_Thesaurus = null;
            }
            GC.KeepAlive(this);
        }
    }
}
