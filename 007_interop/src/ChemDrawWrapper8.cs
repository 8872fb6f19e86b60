/*
 * Wraps native chemistry objects and native string memory for managed callers. Each wrapper holds
 * one native pointer, fills it through Module1 calls, and releases it through the IDisposable
 * pattern. The string handles copy a managed string into unmanaged memory and write its address to
 * a caller's char* slot; marshal_context disposes a list of such objects in one step.
 * ClipperRga.Analyze takes the native pointers of two ClipboardMol objects and one SearchOptions
 * object, and later getters wrap its results in new ClipboardMol or RGroupTable objects. Globals
 * holds process-wide static settings that start at Unknown and 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        public static bool _Needs_Context = true;
    }

    internal class NativeBufferHandle : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void DestroyBuffer()
        {
            Module1.btb((void*)_ptr);
            // Keeps this wrapper reachable until btb has returned, so the collector cannot treat
            // it as dead while its pointer is still in use; the same call closes most methods
            // below for the same reason.
            GC.KeepAlive(this);
        }

        private unsafe void FinalizeBuffer()
        {
            Module1.btb((void*)_ptr);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DestroyBuffer and FinalizeBuffer make the same btb call, so explicit Dispose and the
        /// disposing=false path release the buffer identically.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DestroyBuffer();
            }
            else
            {
                FinalizeBuffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize comes after Dispose(true), so the runtime will not run a finalizer
            // for an object that has already been released.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal class UnicodeStringHandle : context_node_base, IDisposable
    {
        private IntPtr _ip;

        /// <summary>
        /// Copies _from_object into unmanaged memory as a zero-terminated UTF-16 string and writes
        /// its address through _to_object. The caller's char* then points at memory owned by this
        /// handle and is valid only until Dispose. A null string yields IntPtr.Zero, which
        /// FreeString then skips.
        /// </summary>
        public unsafe UnicodeStringHandle(char** _to_object, string _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void DestroyString()
        {
            FreeString();
        }

        private void FreeString()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Both branches end in FreeString, so the HGlobal block is freed the same way whichever
        /// path runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DestroyString();
            }
            else
            {
                FreeString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Holds any object; entries that do not implement IDisposable stay in the list but are
        /// passed over at dispose time.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void DisposeCleanUpList()
        {
            // Walks the list from head to tail, so entries are disposed in the order they were
            // added.
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only explicit Dispose releases the entries; with disposing false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCleanUpList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public class ContextToken
        {
            public ContextToken()
            {
            }
        }
    }

    internal class BstrStringHandle : context_node_base, IDisposable
    {
        private IntPtr _ip;

        /// <summary>
        /// StringToBSTR returns a pointer to the first character of a length-prefixed BSTR, and
        /// that pointer is what gets written through _to_object. The memory must be released with
        /// FreeBSTR rather than FreeHGlobal, as FreeBstr does.
        /// </summary>
        public unsafe BstrStringHandle(char** _to_object, string from)
        {
            _ip = Marshal.StringToBSTR(from);
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void DestroyBstr()
        {
            FreeBstr();
        }

        private void FreeBstr()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeBSTR(_ip);
            }
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DestroyBstr();
            }
            else
            {
                FreeBstr();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

namespace LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper
{
    public partial class Globals
    {
        /// <summary>
        /// Both SKU checks compare the same field, so at most one of them is true, and both are
        /// false while sInitialSKU keeps its starting value Unknown.
        /// </summary>
        public static bool IsEvneRexProfessionalSKU()
        {
            return sInitialSKU == SKUActivated.EvneRexProfessional;
        }

        public static bool IsChemDrawProfessionalSKU()
        {
            return sInitialSKU == SKUActivated.ChemDrawProfessional;
        }

        public static int GetMDLReadFlags()
        {
            return sMDLReadFlags;
        }

        /// <summary>
        /// Stores flags as given, with no range check; the static field is shared by every caller
        /// in the process and starts at 0.
        /// </summary>
        public static void SetMDLReadFlags(int flags)
        {
            sMDLReadFlags = flags;
        }

        private static SKUActivated sInitialSKU = SKUActivated.Unknown;
        private static int sMDLReadFlags = 0;
    }

    public partial class ClipboardMol : IDisposable
    {
        /// <summary>
        /// Native molecule built inside a 128-byte block from Module1.@new; null after the
        /// parameterless constructor.
        /// </summary>
        private unsafe ClipboardMolecule* m_Molecule;
        private Dictionary<string, string> m_ExtensionMimeMap;
        public static bool m_chemCentralInitialized;

        public unsafe ClipboardMol(ccMoleculeOrReaction* mol, bool transfer)
        {
            ClipboardMolecule* memory = (ClipboardMolecule*)Module1.@new(128ul);
            bool constructed = false;
            ClipboardMolecule* molecule;
            try
            {
                molecule = memory != null ? Module1.bse(memory, mol, transfer) : null;
                constructed = true;
            }
            finally
            {
                // Runs only when bse threw: constructed is still false, so the block goes back to
                // Module1.delete with the same size 128 while the exception keeps propagating. On
                // a null block, constructed is true and nothing is deleted.
                if (!constructed)
                {
                    Module1.delete(memory, 128ul);
                }
            }
            m_Molecule = molecule;
            GC.KeepAlive(this);
        }

        public ClipboardMol(byte[] arr)
        {
            CreateClipboardMol(arr);
        }

        public unsafe ClipboardMol()
        {
            m_Molecule = null;
        }

        public unsafe ClipboardMol(ccMoleculeOrReaction* mol)
        {
            try
            {
                Module1.bru(false);
                ClipboardMolecule* memory = (ClipboardMolecule*)Module1.@new(128ul);
                bool constructed = false;
                ClipboardMolecule* molecule;
                try
                {
                    molecule = memory != null ? Module1.bse(memory, mol, false) : null;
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
            }
            finally
            {
                Module1.brv();
            }
            GC.KeepAlive(this);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// RegularMolecule and GetWrappedRef make the identical bso call with ConvertIfNecessary,
        /// so for the same state both return the same pointer.
        /// </summary>
        public unsafe ccMoleculeOrReaction* RegularMolecule()
        {
            ccMoleculeOrReaction* result = Module1.bso(m_Molecule, ClipboardMolecule.CreateIfMissing.ConvertIfNecessary);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe ccMoleculeOrReaction* GetWrappedRef()
        {
            ccMoleculeOrReaction* result = Module1.bso(m_Molecule, ClipboardMolecule.CreateIfMissing.ConvertIfNecessary);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Each call builds a fresh map and replaces the old one. Keys are upper case with a
        /// leading dot, and the default comparer is case-sensitive, so looking up ".cdx" misses
        /// where ".CDX" hits. The initial capacity of 20 is below the 33 keys set, so the
        /// dictionary grows while filling. Some keys are set to an empty string rather than left
        /// out, so ContainsKey reports them.
        /// </summary>
        public void FillExtensionMimeMap()
        {
            m_ExtensionMimeMap = new Dictionary<string, string>(20);
            m_ExtensionMimeMap[".CFX"] = "";
            m_ExtensionMimeMap[".CFW"] = "";
            m_ExtensionMimeMap[".CFQ"] = "";
            m_ExtensionMimeMap[".CFVIEW"] = "";
            m_ExtensionMimeMap[".MST"] = "";
            m_ExtensionMimeMap[".MSX"] = "";
            m_ExtensionMimeMap[".CHM"] = "chemical/x-chemdraw";
            m_ExtensionMimeMap[".CDX"] = "chemical/x-cdx";
            m_ExtensionMimeMap[".F1D"] = "chemical/x-questel-f1";
            m_ExtensionMimeMap[".F1Q"] = "chemical/x-questel-f1-query";
            m_ExtensionMimeMap[".SKC"] = "chemical/x-mdl-isis";
            m_ExtensionMimeMap[".TGF"] = "chemical/x-mdl-tgf";
            m_ExtensionMimeMap[".MOL"] = "chemical/x-mdl-molfile";
            m_ExtensionMimeMap[".SDF"] = "";
            m_ExtensionMimeMap[".RDF"] = "";
            m_ExtensionMimeMap[".MSM"] = "chemical/x-msi-molfile";
            m_ExtensionMimeMap[".SMD"] = "chemical/x-smd";
            m_ExtensionMimeMap[".CT"] = "chemical/x-ct";
            m_ExtensionMimeMap[".CCSTR"] = "";
            m_ExtensionMimeMap[".TXT"] = "";
            m_ExtensionMimeMap[".LOG"] = "";
            m_ExtensionMimeMap[".WMF"] = "image/x-wmf";
            m_ExtensionMimeMap[".EMF"] = "image/x-emf";
            m_ExtensionMimeMap[".EPS"] = "application/posts";
            m_ExtensionMimeMap[".BMP"] = "image/bmp";
            m_ExtensionMimeMap[".EXE"] = "";
            m_ExtensionMimeMap[".GIF"] = "image/gif";
            m_ExtensionMimeMap[".TIF"] = "image/tiff";
            m_ExtensionMimeMap[".PNG"] = "image/x-png";
            m_ExtensionMimeMap[".CFS"] = "";
            m_ExtensionMimeMap[".RXN"] = "chemical/x-mdl-rxn";
            m_ExtensionMimeMap[".MDB"] = "";
            m_ExtensionMimeMap[".C3XML"] = "chemical/x-c3xml";
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The body runs only while the static flag is false, so later calls return at once.
        /// bru(true) runs first, and brj is called with csGetPTable() only when auy returns false
        /// for it. The flag is public, so other code can clear it and cause another run.
        /// </summary>
        public static unsafe void InitChemCentral()
        {
            if (!m_chemCentralInitialized)
            {
                Module1.bru(true);
                if (!Module1.auy(Module1.csGetPTable()))
                {
                    Module1.brj(Module1.csGetPTable());
                }
                m_chemCentralInitialized = true;
            }
        }

        /// <summary>
        /// With disposing false nothing is released; only explicit Dispose reaches Destroy.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Plain holder pairing a field name with its position; neither setter validates its value.
    /// </summary>
    public class SDFieldInfo
    {
        private int fieldOrder;
        private string fieldName;

        public int FieldOrder
        {
            get
            {
                return fieldOrder;
            }
            set
            {
                fieldOrder = value;
            }
        }

        public string FieldName
        {
            get
            {
                return fieldName;
            }
            set
            {
                fieldName = value;
            }
        }

        public SDFieldInfo()
        {
        }
    }

    public class MDLMolRecord
    {
        public string FileName;
        public string Formula;
        public string Name;
        public string Info;
        public string Comment;
        public Dictionary<string, object> Properties;

        /// <summary>
        /// Properties is created empty here, so a new record never has it null; the string fields
        /// start null until assigned.
        /// </summary>
        public MDLMolRecord()
        {
            Properties = new Dictionary<string, object>();
        }
    }

    public partial class MDLSDFileWriterWrapper
    {
        private unsafe std.ii* m_outputStream;
        private unsafe MDLSDFileWriter* m_MDLSDFileWriter;
        private MDLWriteESCMode writeMode;

        /// <summary>
        /// Passes only the writer pointer to Module1.bue; m_outputStream is left untouched.
        /// </summary>
        public unsafe void Terminate()
        {
            Module1.bue(m_MDLSDFileWriter);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Default and WriteESCOnly are aliases for 0 and 1, so comparing against them is the same
        /// as comparing against kMDLWriteESCAsNormal and kMDLWriteESCWithoutAddingDefaultAbs.
        /// kMDLWriteESCSuppressed (2) has no alias.
        /// </summary>
        public enum MDLWriteESCMode : int
        {
            kMDLWriteESCAsNormal = 0,
            kMDLWriteESCWithoutAddingDefaultAbs = 1,
            kMDLWriteESCSuppressed = 2,
            Default = kMDLWriteESCAsNormal,
            WriteESCOnly = kMDLWriteESCWithoutAddingDefaultAbs,
        }
    }
}

namespace LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.RGroupAnalysis
{
    public partial class RGroupTable : IDisposable
    {
        private unsafe ccRGroupTable* m_rGroup;

        /// <summary>
        /// Stores the given pointer with no Module1 call and no copy, so this wrapper and the code
        /// that passed the pointer refer to one native table.
        /// </summary>
        public unsafe RGroupTable(ccRGroupTable* table)
        {
            m_rGroup = table;
        }

        /// <summary>
        /// Uses the same guarded build as ClipboardMol, with a 56-byte block and bux; if bux
        /// throws, delete gets that same 56.
        /// </summary>
        public unsafe RGroupTable()
        {
            ccRGroupTable* memory = (ccRGroupTable*)Module1.@new(56ul);
            bool constructed = false;
            ccRGroupTable* table;
            try
            {
                table = memory != null ? Module1.bux(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 56ul);
                }
            }
            m_rGroup = table;
            GC.KeepAlive(this);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Calls buv on the current table, then buu with src and TransferOwnership.Take. The
        /// pointer returned is this wrapper's own m_rGroup, not src, so callers keep working with
        /// the same native table after the assignment.
        /// </summary>
        public unsafe ccRGroupTable* op_Assign(ccRGroupTable* src)
        {
            Module1.buv(m_rGroup);
            Module1.buu(m_rGroup, src, TransferOwnership.Take);
            GC.KeepAlive(this);
            return m_rGroup;
        }

        public unsafe ccRGroupTable* GetWrappedRef()
        {
            return m_rGroup;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public class SearchOptions
    {
        private unsafe ccSearchOptions* m_searchOptions;

        /// <summary>
        /// bac builds the options with false, and buy(options, false, false) is applied once the
        /// pointer is stored, before any flag setter can run.
        /// </summary>
        public unsafe SearchOptions()
        {
            ccSearchOptions* memory = (ccSearchOptions*)Module1.@new(32ul);
            bool constructed = false;
            ccSearchOptions* options;
            try
            {
                options = memory != null ? Module1.bac(memory, false) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 32ul);
                }
            }
            m_searchOptions = options;
            Module1.buy(options, false, false);
            GC.KeepAlive(this);
        }

        public unsafe void FullStruct(bool b)
        {
            ccSearchOptions* options = m_searchOptions;
            // Flips bit 3 (value 8) of the first int of the options; -9 is ~8, so clearing touches
            // no other bit. For example, 10 becomes 2 on clear, and 2 becomes 10 on set.
            if (b)
            {
                *(int*)options |= 8;
            }
            else
            {
                *(int*)options &= -9;
            }
            GC.KeepAlive(this);
        }

        public unsafe void Similiar(bool b)
        {
            ccSearchOptions* options = m_searchOptions;
            // Flips bit 1 (value 2) of the same int; -3 is ~2. For example, 10 becomes 8 on clear,
            // and bit 3 set by FullStruct is kept.
            if (b)
            {
                *(int*)options |= 2;
            }
            else
            {
                *(int*)options &= -3;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the live pointer, not a copy, so flags set later through FullStruct or Similiar
        /// reach every holder of it, including ClipperRga.Analyze.
        /// </summary>
        public unsafe ccSearchOptions* GetWrappedRef()
        {
            return m_searchOptions;
        }
    }

    public partial class ClipperRga : IDisposable
    {
        /// <summary>
        /// Null until the first Analyze call builds it through NewClipperRga on a 16-byte block;
        /// the getters below use it as it stands.
        /// </summary>
        private unsafe ccClipper_Rga* m_Rga;

        public unsafe ClipperRga()
        {
            m_Rga = null;
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Analyses target against the R-group query, whose R atoms mark where substituents attach,
        /// creating the native clipper on first use. A target that fits has its substituents kept
        /// under uniqueId for GetSubstituent and joins the R-group table. Returns the query's
        /// highest R-group number when target fits, 0 when it does not, -1 when the query has no
        /// R-group.
        /// </summary>
        public unsafe int Analyze(ClipboardMol query, ClipboardMol target, uint uniqueId, SearchOptions options)
        {
            // Creation happens once: later Analyze calls reuse the same clipper rather than
            // building a new one.
            if (m_Rga == null)
            {
                m_Rga = Module1.NewClipperRga((ccClipper_Rga*)Module1.@new(16ul));
            }
            int result = Module1.AnalyzeRGroups(m_Rga, query.GetWrappedRef(), target.GetWrappedRef(), uniqueId, options.GetWrappedRef());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Wraps the result through the one-argument ClipboardMol constructor, so the wrapping runs
        /// inside bru(false) and brv().
        /// </summary>
        public unsafe ClipboardMol GetAnswer()
        {
            // bth, bti and btj all read from m_Rga, which Analyze creates. Each result is wrapped
            // in a new managed object.
            ClipboardMol answer = new ClipboardMol((ccMoleculeOrReaction*)Module1.btj(m_Rga));
            GC.KeepAlive(this);
            return answer;
        }

        public unsafe RGroupTable GetRGroupTable()
        {
            // The returned RGroupTable stores the pointer from bti without copying it.
            RGroupTable table = new RGroupTable(Module1.bti(m_Rga));
            GC.KeepAlive(this);
            return table;
        }

        public unsafe ClipboardMol GetSubstituent(int rnum, uint uniqueId, ValueType bondOrder, ValueType fIsHydrogen)
        {
            // Passes rnum and uniqueId to bth with 0u and two nulls, then wraps the result with
            // transfer false through the two-argument constructor. Unlike GetAnswer, this wrapping
            // has no bru/brv bracket.
            ClipboardMol substituent = new ClipboardMol((ccMoleculeOrReaction*)Module1.bth(m_Rga, rnum, uniqueId, 0u, null, null), false);
            GC.KeepAlive(this);
            return substituent;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public partial class RadicalThesaurus : IDisposable
    {
        private unsafe mstRadicalThesaurus* m_Thesaurus;

        public unsafe RadicalThesaurus()
        {
            // Uses the same guarded build as ClipboardMol, with a 16-byte block and bus; if bus
            // throws, delete gets the same 16.
            mstRadicalThesaurus* memory = (mstRadicalThesaurus*)Module1.@new(16ul);
            bool constructed = false;
            mstRadicalThesaurus* thesaurus;
            try
            {
                thesaurus = memory != null ? Module1.bus(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 16ul);
                }
            }
            m_Thesaurus = thesaurus;
            GC.KeepAlive(this);
        }

        private void Destroy()
        {
            Release();
        }

        public unsafe int NumOpenDatabases()
        {
            // Returns bup's count for this thesaurus unchanged.
            int count = Module1.bup(m_Thesaurus);
            GC.KeepAlive(this);
            return count;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
