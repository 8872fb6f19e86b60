// STAND-IN for the maker's native chemistry library that the ChemDraw wrapper (007) reaches through
// Module1, and for the native types it handles by pointer. It is not that library: it is managed
// code compiled into 007's assembly, over the small shared chemistry model (stubs/Chemistry).
// Native objects are blocks from the unmanaged heap; each one that holds chemistry keeps a GCHandle
// to a model object. A structure's "CDX" bytes are its molfile or RXN text. The SKU and the
// activation come from the licence stand-in, which always answers "not activated". InChI here
// carries the formula (and charge) layers only, and the key is a hash of that text in the
// InChIKey's shape, not the standard algorithm. Enhanced-stereo (ESC) modes are accepted, but the
// model has no stereo for them to change. The R-group clipper decomposes each structure it is given
// with the model's RGroups (its answer is the query, its table the structures that fit, a
// substituent the group with its attachment point as an R atom).
// A reaction's atom map (MapReactionAtoms) is worked out by the model's mapper (AtomMap).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using LanveTec.EvneRex.Licensing;
using Stubs.Chemistry;

public struct ccMoleculeOrReaction { internal IntPtr structure; }
public struct ccRGroupTable { internal IntPtr rows; }
public struct ccSearchOptions { internal int flags; }
internal struct ClipboardMolecule
{
	internal ccMoleculeOrReaction mol;
	public enum CreateIfMissing { ConvertIfNecessary }
}
internal struct ccClipper_Rga { internal IntPtr handle; }
internal struct mstRadicalThesaurus { internal int openDatabases; }
internal struct ccPeriodicTable { internal int loaded; }
internal struct MDLSDFileWriter { internal IntPtr state; }
internal struct MDLSDFileReader { internal IntPtr state; }
internal enum SKUActivated { Unknown, EvneRexProfessional, ChemDrawProfessional }
internal enum TransferOwnership { Take }

namespace std
{
	/// <summary> An output file stream: a GCHandle to a StreamWriter. </summary>
	internal struct ii { internal IntPtr writer; }
}

internal static unsafe class Module1
{
	static ccPeriodicTable* periodicTable;

	// ---- memory and handles ----

	public static void* @new(ulong size)
	{
		IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)size);
		for (ulong i = 0; i < size; i++)
			((byte*)p)[i] = 0;
		return (void*)p;
	}

	public static void delete(void* p, ulong size)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}

	/// <summary> Frees a buffer the library handed out. </summary>
	public static void btb(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}

	static IntPtr Keep(object o)
	{
		return o == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(o));
	}

	static T Get<T>(IntPtr h) where T : class
	{
		return h == IntPtr.Zero ? null : GCHandle.FromIntPtr(h).Target as T;
	}

	static void Free(ref IntPtr h)
	{
		if (h != IntPtr.Zero)
			GCHandle.FromIntPtr(h).Free();
		h = IntPtr.Zero;
	}

	// ---- library state (begin/end markers, periodic table, SKU) ----

	/// <summary> bru/brv bracket construction; their callers show no more of them, so they keep no state. </summary>
	public static void bru(bool b)
	{
	}

	public static void brv()
	{
	}

	public static ccPeriodicTable* csGetPTable()
	{
		if (periodicTable == null)
			periodicTable = (ccPeriodicTable*)@new((ulong)sizeof(ccPeriodicTable));
		return periodicTable;
	}

	/// <summary> Whether the periodic table is loaded. </summary>
	public static bool auy(ccPeriodicTable* table)
	{
		return table->loaded != 0;
	}

	/// <summary> Loads the periodic table (the model's element table is built into it). </summary>
	public static void brj(ccPeriodicTable* table)
	{
		table->loaded = Element.Get("C") != null ? 1 : 0;
	}

	public static SKUActivated ActivatedSKU()
	{
		if (LicenceService.IsActivated("EvneRexProfessional"))
			return SKUActivated.EvneRexProfessional;
		if (LicenceService.IsActivated("ChemDrawProfessional"))
			return SKUActivated.ChemDrawProfessional;
		return SKUActivated.Unknown;
	}

	/// <summary> The activation step: asks the licence service, which no step here can turn on. </summary>
	public static SKUActivated Activate()
	{
		SKUActivated sku = ActivatedSKU();
		if (sku == SKUActivated.Unknown)
			MessageBox.Show("The product is not activated, and it cannot be activated here.", "Activation");
		return sku;
	}

	// ---- clipboard molecules ----

	public static ClipboardMolecule* bse(ClipboardMolecule* memory, ccMoleculeOrReaction* mol, bool transfer)
	{
		Structure s = mol == null ? null : Get<Structure>(mol->structure);
		if (transfer && mol != null)
		{
			memory->mol.structure = mol->structure;
			mol->structure = IntPtr.Zero;
		}
		else
		{
			memory->mol.structure = Keep(s == null ? null : MolText.Parse(MolText.Write(s, false)));
		}
		return memory;
	}

	/// <summary> Builds a clipboard molecule from "CDX" data; length &lt; 0 reads until the structure ends. </summary>
	public static ClipboardMolecule* ClipboardMoleculeFromCDX(ClipboardMolecule* memory, byte* data, long length)
	{
		memory->mol.structure = Keep(data == null ? null : MolText.Read(new NativeTextReader(data, length)));
		return memory;
	}

	public static void DestroyClipboardMolecule(ClipboardMolecule* cm)
	{
		if (cm != null)
			Free(ref cm->mol.structure);
	}

	public static ccMoleculeOrReaction* bso(ClipboardMolecule* cm, ClipboardMolecule.CreateIfMissing create)
	{
		if (cm->mol.structure == IntPtr.Zero)
			cm->mol.structure = Keep(new Structure(new Molecule()));
		return &cm->mol;
	}

	static Structure Of(ClipboardMolecule* cm)
	{
		return cm == null ? null : Get<Structure>(cm->mol.structure);
	}

	public static bool IsValid(ClipboardMolecule* cm)
	{
		return Of(cm) != null && !Of(cm).IsEmpty;
	}

	public static bool IsReaction(ClipboardMolecule* cm)
	{
		return Of(cm) != null && Of(cm).IsReaction;
	}

	public static string Formula(ClipboardMolecule* cm, List<byte> flags)
	{
		return Of(cm)?.Formula(flags);
	}

	public static double MolWeight(ClipboardMolecule* cm)
	{
		return Of(cm)?.Merged.Weight ?? 0;
	}

	public static string Composition(ClipboardMolecule* cm, string element)
	{
		return Of(cm)?.Merged.Composition(element);
	}

	public static int NumAtoms(ClipboardMolecule* cm, string element)
	{
		return Of(cm)?.Merged.AtomCount(element) ?? 0;
	}

	public static int HBDonors(ClipboardMolecule* cm)
	{
		return Of(cm)?.Merged.HBondDonors ?? 0;
	}

	public static int HBAcceptors(ClipboardMolecule* cm)
	{
		return Of(cm)?.Merged.HBondAcceptors ?? 0;
	}

	public static string Smiles(ClipboardMolecule* cm)
	{
		return Of(cm)?.Smiles();
	}

	public static string InChI(ClipboardMolecule* cm)
	{
		if (!IsValid(cm))
			return null;
		Molecule m = Of(cm).Merged;
		string inchi = "InChI=1S/" + string.Concat(Molecule.HillOrder(m.ElementCounts()).Select(p => p.Key + (p.Value > 1 ? p.Value.ToString() : "")));
		int q = m.TotalCharge;
		return q == 0 ? inchi : inchi + "/q" + (q > 0 ? "+" : "") + q;
	}

	public static string InChIKey(ClipboardMolecule* cm)
	{
		string inchi = InChI(cm);
		if (inchi == null)
			return null;
		byte[] hash = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(inchi));
		string letters = new string(hash.Select(b => (char)('A' + b % 26)).ToArray());
		return letters.Substring(0, 14) + "-" + letters.Substring(14, 8) + "SA-N";
	}

	/// <summary> Numbers a reaction's atoms: each product atom the number of the reactant atom it came from. </summary>
	public static void MapReactionAtoms(ClipboardMolecule* cm)
	{
		if (IsReaction(cm))
			AtomMap.Map(Of(cm));
	}

	public static void ClearReactionMap(ClipboardMolecule* cm)
	{
		if (IsReaction(cm))
			AtomMap.Clear(Of(cm));
	}

	/// <summary> The structure's "CDX" bytes: its molfile (or RXN) text. </summary>
	public static byte[] CDX(ClipboardMolecule* cm)
	{
		return Of(cm) == null ? null : Encoding.ASCII.GetBytes(MolText.Write(Of(cm), false));
	}

	/// <summary> Reads a structure file (molfile, RXN, CDX as the stand-in writes it, first SD record). </summary>
	public static bool ReadFile(ClipboardMolecule* cm, string path, out string message)
	{
		message = null;
		Structure s = null;
		try
		{
			using (var r = new StreamReader(path))
				s = MolText.Read(r);
		}
		catch (Exception e)
		{
			message = e.Message;
			return false;
		}
		if (s == null)
		{
			message = "No structure could be read from " + Path.GetFileName(path) + ".";
			return false;
		}
		Free(ref cm->mol.structure);
		cm->mol.structure = Keep(s);
		return true;
	}

	// ---- SD files ----

	class SDReaderState
	{
		public List<Molecule> Records;
		public int Next;
		public bool WriteFiles;
	}

	public static MDLSDFileReader* OpenSDReader(MDLSDFileReader* memory, string path, bool writeFiles, int escMode)
	{
		using (var r = new StreamReader(path))
			memory->state = Keep(new SDReaderState { Records = MolText.ReadSD(r).ToList(), WriteFiles = writeFiles });
		return memory;
	}

	public static void CloseSDReader(MDLSDFileReader* reader)
	{
		if (reader != null)
			Free(ref reader->state);
	}

	public static int SDCount(MDLSDFileReader* reader)
	{
		return Get<SDReaderState>(reader->state).Records.Count;
	}

	/// <summary> Every data item name in the file, in order of first appearance. </summary>
	public static List<string> SDFieldNames(MDLSDFileReader* reader)
	{
		return Get<SDReaderState>(reader->state).Records.SelectMany(m => m.Data.Select(d => d.Key)).Distinct().ToList();
	}

	/// <summary> The next record, its structure written to a temporary molfile when asked; null past the end. </summary>
	public static Molecule SDNext(MDLSDFileReader* reader, out string structureFile)
	{
		var state = Get<SDReaderState>(reader->state);
		structureFile = null;
		if (state.Next >= state.Records.Count)
			return null;
		Molecule m = state.Records[state.Next++];
		if (state.WriteFiles)
		{
			structureFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mol");
			File.WriteAllText(structureFile, MolText.WriteMolfile(m, false));
		}
		return m;
	}

	/// <summary> Opens an output file stream. </summary>
	public static std.ii* OpenOutputStream(std.ii* memory, string path)
	{
		memory->writer = Keep(new StreamWriter(path, false, Encoding.ASCII) { NewLine = "\n" });
		return memory;
	}

	public static void CloseOutputStream(std.ii* stream)
	{
		if (stream == null)
			return;
		Get<StreamWriter>(stream->writer)?.Dispose();
		Free(ref stream->writer);
	}

	public static MDLSDFileWriter* CreateSDWriter(MDLSDFileWriter* memory, std.ii* stream, int escMode)
	{
		memory->state = stream->writer;
		return memory;
	}

	public static void WriteSDMolecule(MDLSDFileWriter* writer, ccMoleculeOrReaction* mol, bool v3000, string name, string comment)
	{
		Molecule m = Get<Structure>(mol->structure)?.Merged ?? new Molecule();
		m.Name = name ?? "";
		m.Comment = comment ?? "";
		m.Data = new List<KeyValuePair<string, string>>();
		string text = MolText.WriteMolfile(m, v3000);
		Get<StreamWriter>(writer->state).Write(text);
	}

	public static void WriteSDField(MDLSDFileWriter* writer, string name, string value)
	{
		Get<StreamWriter>(writer->state).Write("> <" + name + ">\n" + value + "\n\n");
	}

	/// <summary> Ends the current SD record. </summary>
	public static void bue(MDLSDFileWriter* writer)
	{
		Get<StreamWriter>(writer->state).Write("$$$$\n");
	}

	// ---- R-group tables, search options, R-group clipper, radical thesaurus ----

	public static ccRGroupTable* bux(ccRGroupTable* memory)
	{
		memory->rows = Keep(new List<Structure>());
		return memory;
	}

	/// <summary> Empties the table. </summary>
	public static void buv(ccRGroupTable* table)
	{
		if (table != null)
			Free(ref table->rows);
	}

	/// <summary> Moves the rows of src into dest. </summary>
	public static void buu(ccRGroupTable* dest, ccRGroupTable* src, TransferOwnership take)
	{
		if (dest == null || src == null)
			return;
		dest->rows = src->rows;
		src->rows = IntPtr.Zero;
	}

	public static ccSearchOptions* bac(ccSearchOptions* memory, bool b)
	{
		memory->flags = 0;
		return memory;
	}

	/// <summary> Its caller shows no meaning for the two flags; the options are kept as they are. </summary>
	public static void buy(ccSearchOptions* options, bool a, bool b)
	{
	}

	/// <summary> What an R-group clipper holds: the query, its table and the substituents of each structure analysed, by id. </summary>
	class RgaState
	{
		public Structure Query;
		public ccRGroupTable* Table;
		public readonly Dictionary<uint, SortedDictionary<int, Substituent>> Found = new Dictionary<uint, SortedDictionary<int, Substituent>>();
		/// <summary> The molecules handed out (answer, substituents), freed with the clipper. </summary>
		public readonly List<IntPtr> Handed = new List<IntPtr>();
	}

	public static ccClipper_Rga* NewClipperRga(ccClipper_Rga* memory)
	{
		memory->handle = Keep(new RgaState { Table = bux((ccRGroupTable*)@new((ulong)sizeof(ccRGroupTable))) });
		return memory;
	}

	public static void DestroyClipperRga(ccClipper_Rga* rga)
	{
		RgaState state = Get<RgaState>(rga->handle);
		foreach (IntPtr p in state.Handed)
		{
			IntPtr structure = ((ccMoleculeOrReaction*)p)->structure;
			Free(ref structure);
			delete((void*)p, (ulong)sizeof(ccMoleculeOrReaction));
		}
		buv(state.Table);
		delete(state.Table, (ulong)sizeof(ccRGroupTable));
		Free(ref rga->handle);
	}

	/// <summary>
	/// Analyses target against the query, whose R atoms mark where substituents attach: when it fits (with the FullStruct
	/// option, with no fragment beside it), its substituents are kept under uniqueId and it joins the table. Returns the
	/// query's highest R-group number when target fits, 0 when it does not, -1 when the query has no R-group.
	/// </summary>
	public static int AnalyzeRGroups(ccClipper_Rga* rga, ccMoleculeOrReaction* query, ccMoleculeOrReaction* target, uint uniqueId, ccSearchOptions* options)
	{
		RgaState state = Get<RgaState>(rga->handle);
		state.Query = Get<Structure>(query->structure);
		List<int> numbers = RGroups.Numbers(state.Query.Merged);
		if (numbers.Count == 0)
			return -1;
		Structure s = Get<Structure>(target->structure);
		Molecule m = s?.Merged;
		SortedDictionary<int, Substituent> found = m == null ? null : RGroups.Decompose(m, state.Query.Merged);
		if (found == null || ((options->flags & 8) != 0 && found.Values.Sum(f => f.Fragment.Atoms.Count(a => a.Symbol != "H")) + state.Query.Merged.Atoms.Count(a => !a.IsRGroup && a.Symbol != "H") != m.Atoms.Count(a => a.Symbol != "H")))
			return 0;
		state.Found[uniqueId] = found;
		Get<List<Structure>>(state.Table->rows).Add(s);
		return numbers.Last();
	}

	static ccMoleculeOrReaction* Hand(RgaState state, Structure s)
	{
		var mol = (ccMoleculeOrReaction*)@new((ulong)sizeof(ccMoleculeOrReaction));
		mol->structure = Keep(s);
		state.Handed.Add((IntPtr)mol);
		return mol;
	}

	/// <summary> The clipper's answer: the query. </summary>
	public static void* btj(ccClipper_Rga* rga)
	{
		RgaState state = Get<RgaState>(rga->handle);
		return Hand(state, state.Query);
	}

	/// <summary> The clipper's table (it stays the clipper's; buu takes its rows over): the structures that fit. </summary>
	public static ccRGroupTable* bti(ccClipper_Rga* rga)
	{
		return Get<RgaState>(rga->handle).Table;
	}

	/// <summary> The substituent rnum of the structure analysed under uniqueId, its attachment point an R atom; empty when there is none. </summary>
	public static void* bth(ccClipper_Rga* rga, int rnum, uint uniqueId, uint bondOrder, void* a, void* b)
	{
		RgaState state = Get<RgaState>(rga->handle);
		SortedDictionary<int, Substituent> found;
		Substituent sub;
		if (!state.Found.TryGetValue(uniqueId, out found) || !found.TryGetValue(rnum, out sub))
			return Hand(state, null);
		Molecule m = MolText.Parse(MolText.WriteMolfile(sub.Fragment, false)).Merged, query = state.Query.Merged;
		Atom at = m.Atoms[sub.Attachment], r = query.Atoms[sub.RAtom], core = query.Atoms[sub.CoreAtom];
		// where the core atom sits: from the attachment, back along the query's bond from core to R
		m.Atoms.Add(new Atom { Symbol = "R", RGroup = rnum, X = at.X - (r.X - core.X), Y = at.Y - (r.Y - core.Y) });
		m.Bonds.Add(new Bond { A1 = sub.Attachment, A2 = m.Atoms.Count - 1, Order = sub.BondOrder });
		m.Name = "R" + rnum;
		return Hand(state, new Structure(m));
	}

	public static mstRadicalThesaurus* bus(mstRadicalThesaurus* memory)
	{
		memory->openDatabases = 0;
		return memory;
	}

	public static int bup(mstRadicalThesaurus* thesaurus)
	{
		return thesaurus == null ? 0 : thesaurus->openDatabases;
	}

	/// <summary> Text from a native buffer, byte by byte, ending at a NUL, at length, or where the reader stops. </summary>
	class NativeTextReader : TextReader
	{
		byte* p;
		long left;

		public NativeTextReader(byte* data, long length)
		{
			p = data;
			left = length;
		}

		public override int Peek()
		{
			return left == 0 || *p == 0 ? -1 : *p;
		}

		public override int Read()
		{
			int c = Peek();
			if (c >= 0)
			{
				p++;
				left--;
			}
			return c;
		}
	}
}
