// STAND-IN for the maker's MolServer component as its interop types present it
// (LanveTec.EvneRex.Interop.MolServer). It is not MolServer: a database is an SD file read into
// the shared chemistry model (stubs/Chemistry); a search keeps the records that hold the query
// structure (the whole of it with FullStructure, and nothing else unless ExtraFragsOK), or with
// Similarity those whose Tanimoto score (the model's) is at least SimThreshold percent, ignoring the
// other flags; a hit list gives each hit's record number (1-based) and is written back as SD text. A molecule's data is CDX (molfile or RXN text); Write saves it by extension
// (.smi as SMILES, .sdf/.sd as an SD record, anything else as the molfile or RXN text). The open
// dialog is a plain file dialog whose connect string is the file's path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Stubs.Chemistry;

namespace LanveTec.EvneRex.Interop.MolServer
{
	public interface DataObject
	{
		void SetData(object data, object format);
	}

	[ComImport, Guid("7B2F1E55-3A7C-4D2B-8C1F-6DAE9B1D2A01"), CoClass(typeof(MoleculeClass))]
	public interface Molecule
	{
		DataObject DataObject { get; }
	}

	public class MoleculeClass : Molecule, DataObject
	{
		internal Structure Structure;

		public DataObject DataObject { get { return this; } }

		public void SetData(object data, object format)
		{
			Structure = MolText.Parse(data as string ?? Encoding.ASCII.GetString((byte[])data));
		}

		public void Write(string fileName, object type = null, object options = null)
		{
			if (Structure == null)
				throw new InvalidOperationException("The molecule holds no structure.");
			string ext = Path.GetExtension(fileName).ToLowerInvariant();
			using (var w = new StreamWriter(fileName, false, Encoding.ASCII) { NewLine = "\n" })
			{
				if (ext == ".smi")
					w.WriteLine(Structure.Smiles());
				else if (ext == ".sdf" || ext == ".sd")
					MolText.WriteSDRecord(w, Structure.Merged, false);
				else
					w.Write(MolText.Write(Structure, false));
			}
		}
	}

	[ComImport, Guid("7B2F1E55-3A7C-4D2B-8C1F-6DAE9B1D2A02"), CoClass(typeof(searchInfoClass))]
	public interface searchInfo
	{
		bool ExtraFragsOK { get; set; }
		bool FindChargedCarbon { get; set; }
		bool FindChargedHetero { get; set; }
		bool FindIsotopes { get; set; }
		bool FindRadicals { get; set; }
		bool FullStructure { get; set; }
		bool ImplHMatchesSimple { get; set; }
		Molecule MolQuery { get; set; }
		bool Similarity { get; set; }
		int SimThreshold { get; set; }
	}

	public class searchInfoClass : searchInfo
	{
		public bool ExtraFragsOK { get; set; }
		public bool FindChargedCarbon { get; set; }
		public bool FindChargedHetero { get; set; }
		public bool FindIsotopes { get; set; }
		public bool FindRadicals { get; set; }
		public bool FullStructure { get; set; }
		public bool ImplHMatchesSimple { get; set; }
		public Molecule MolQuery { get; set; }
		public bool Similarity { get; set; }
		public int SimThreshold { get; set; }
	}

	public interface Hitlist
	{
		int Count { get; }
		/// <summary> The record number (1-based) of the hit at the 1-based index. </summary>
		int Item(int index);
	}

	public interface Search
	{
		Hitlist Hitlist { get; }
		void Start();
		void WaitForCompletion(int timeout);
	}

	[ComImport, Guid("7B2F1E55-3A7C-4D2B-8C1F-6DAE9B1D2A03"), CoClass(typeof(DocumentClass))]
	public interface Document
	{
		void Open(string database, int mode, string password);
		Search Search(searchInfo info);
		void WriteSDFile(string fileName, Hitlist hits);
	}

	public class DocumentClass : Document
	{
		List<Stubs.Chemistry.Molecule> records = new List<Stubs.Chemistry.Molecule>();

		public void Open(string database, int mode, string password)
		{
			using (var r = new StreamReader(database))
				records = MolText.ReadSD(r).ToList();
		}

		public Search Search(searchInfo info)
		{
			return new SearchClass(records, info);
		}

		public void WriteSDFile(string fileName, Hitlist hits)
		{
			using (var w = new StreamWriter(fileName, false, Encoding.ASCII) { NewLine = "\n" })
				foreach (var m in ((HitlistClass)hits).Records)
					MolText.WriteSDRecord(w, m, false);
		}
	}

	class HitlistClass : Hitlist
	{
		internal List<Stubs.Chemistry.Molecule> Records = new List<Stubs.Chemistry.Molecule>();
		internal List<Stubs.Chemistry.Molecule> Database;

		public int Count { get { return Records.Count; } }

		public int Item(int index)
		{
			return Database.IndexOf(Records[index - 1]) + 1;
		}
	}

	/// <summary> Runs when started; WaitForCompletion has nothing left to wait for. </summary>
	class SearchClass : Search
	{
		readonly List<Stubs.Chemistry.Molecule> records;
		readonly searchInfo info;
		readonly HitlistClass hits = new HitlistClass();

		public SearchClass(List<Stubs.Chemistry.Molecule> records, searchInfo info)
		{
			this.records = records;
			this.info = info;
		}

		public Hitlist Hitlist { get { return hits; } }

		public void Start()
		{
			Structure query = (info.MolQuery as MoleculeClass)?.Structure;
			hits.Database = records;
			hits.Records = query == null ? new List<Stubs.Chemistry.Molecule>() : records.Where(m => info.Similarity ? m.Tanimoto(query.Merged) * 100 >= info.SimThreshold
				: m.Contains(query.Merged, info.FullStructure) && (!info.FullStructure || info.ExtraFragsOK || m.IsSameAs(query.Merged))).ToList();
		}

		public void WaitForCompletion(int timeout)
		{
		}
	}

	[ComImport, Guid("7B2F1E55-3A7C-4D2B-8C1F-6DAE9B1D2A04"), CoClass(typeof(OpenDialogClass))]
	public interface OpenDialog
	{
		string QueryForConnectString(string initial, int flags);
	}

	public class OpenDialogClass : OpenDialog
	{
		/// <summary> The path of the database file chosen, or "" when cancelled. </summary>
		public string QueryForConnectString(string initial, int flags)
		{
			using (var dialog = new OpenFileDialog { FileName = initial ?? "", Filter = "Structure databases (*.sdf;*.sd)|*.sdf;*.sd|All files (*.*)|*.*" })
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
		}
	}
}
