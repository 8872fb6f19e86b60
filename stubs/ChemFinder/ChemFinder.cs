// STAND-IN for the maker's ChemFinder application as its interop types present it
// (LanveTec.EvneRex.Interop.ChemFinder). It is not ChemFinder: a document is a list of records
// (structure plus data fields) over the shared chemistry model (stubs/Chemistry), and every
// database, form or export file it reads or writes is SD text. The first field is the structure
// column; the others are the records' data items, in order of first appearance. Import reads an
// SD file and writes the database (and a log) beside it; Search narrows the records to those
// holding the query structure and meeting a "Field=value" criterion, and a search without hits
// throws a COMException with ApplicationClass.NoHitsErrorCode. CAL commands are accepted and
// change nothing. Molecule data is CDX (molfile or RXN text) whatever the format asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Stubs.Chemistry;

namespace LanveTec.EvneRex.Interop.ChemFinder
{
	public enum CFTargetAction
	{
		CFTargetCreate = 0,
		cfTargetReplace = 1,
		kCFTargetActionReplace = 1,
	}

	public enum CFDuplicateAction
	{
		kCFDuplicateActionIgnore = 0,
		cfImportDuplicateRename = 1,
		CFMultipleDuplicates = 2,
	}

	public enum CFFieldType
	{
		kCFTextColumn = 0,
		kCFStructureColumn = 1,
		kCFOleColumn = 2,
	}

	[ComImport, Guid("6A1E0D44-2F6B-4C1A-9B0E-5C9D8A0C1F01"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		Document ActiveDocument { get; }
		Application Application { get; }
		Documents Documents { get; }
		object ExecuteCALCommand(string command);
		void Quit();
		bool Visible { get; set; }
	}

	public interface Documents
	{
		Document Add();
		void Close();
		Document Open(string path, object options = null);
	}

	public interface Document
	{
		void Activate();
		void Close(object save = null);
		object ExecuteCALCommand(string command);
		void Export(string path);
		Fields Fields { get; }
		void Import(string source, string database, string log, CFTargetAction target, CFDuplicateAction duplicates);
		Recordset Recordset { get; }
		object Search(object structure = null, object formula = null, object name = null, object criteria = null, object flags = null, object a = null, object b = null, object c = null);
	}

	public interface Field
	{
		string Name { get; }
		CFFieldType Type { get; }
	}

	public interface Fields
	{
		int Count { get; }
		/// <summary> By 1-based position or by name. </summary>
		Field Item(object index);
	}

	public interface Recordset
	{
		void MoveFirst();
		void MoveNext();
		int RecordCount { get; }
		/// <summary> The current record's value of a field (1-based position or name). </summary>
		object get_Value(object field);
	}

	public interface DataObject
	{
		object GetData(object format);
		void SetData(object data, object format);
	}

	public interface IChemFinderMolecule
	{
		string Name { get; }
		string FormulaHTML { get; }
		DataObject DataObject { get; }
	}

	[ComImport, Guid("6A1E0D44-2F6B-4C1A-9B0E-5C9D8A0C1F02"), CoClass(typeof(MoleculeClass))]
	public interface Molecule
	{
		DataObject DataObject { get; }
	}

	public class MoleculeClass : Molecule, IChemFinderMolecule, DataObject
	{
		internal Structure Structure;

		public string Name { get { return Structure == null ? "" : Structure.Name; } }

		public string FormulaHTML { get { return Structure == null ? "" : Structure.FormulaHtml(); } }

		public DataObject DataObject { get { return this; } }

		public object GetData(object format)
		{
			return Structure == null ? null : Encoding.ASCII.GetBytes(MolText.Write(Structure, false));
		}

		public void SetData(object data, object format)
		{
			Structure = MolText.Parse(data as string ?? Encoding.ASCII.GetString((byte[])data));
		}
	}

	public class ApplicationClass : Application, Documents
	{
		/// <summary> The error code of the COMException a search without hits throws. </summary>
		public const int NoHitsErrorCode = unchecked((int)0x80040200);

		readonly List<DocumentClass> documents = new List<DocumentClass>();

		public Document ActiveDocument { get { return documents.LastOrDefault(); } }

		public Application Application { get { return this; } }

		public Documents Documents { get { return this; } }

		public bool Visible { get; set; }

		public object ExecuteCALCommand(string command)
		{
			return null;
		}

		public void Quit()
		{
			documents.Clear();
			Visible = false;
		}

		public Document Add()
		{
			var doc = new DocumentClass(this);
			documents.Add(doc);
			return doc;
		}

		public Document Open(string path, object options = null)
		{
			var doc = (DocumentClass)Add();
			doc.Load(path);
			return doc;
		}

		void Documents.Close()
		{
			documents.Clear();
		}

		internal void Closed(DocumentClass doc)
		{
			documents.Remove(doc);
		}
	}

	public class DocumentClass : Document, Fields, Recordset
	{
		const string StructureField = "Structure";
		readonly ApplicationClass app;
		List<Stubs.Chemistry.Molecule> all = new List<Stubs.Chemistry.Molecule>();
		List<Stubs.Chemistry.Molecule> current = new List<Stubs.Chemistry.Molecule>();
		int position;

		internal DocumentClass(ApplicationClass app)
		{
			this.app = app;
		}

		internal void Load(string path)
		{
			using (var r = new StreamReader(path))
				all = MolText.ReadSD(r).ToList();
			current = all;
			position = 0;
		}

		public void Activate()
		{
		}

		public void Close(object save = null)
		{
			app.Closed(this);
		}

		public object ExecuteCALCommand(string command)
		{
			return null;
		}

		public void Export(string path)
		{
			using (var w = new StreamWriter(path, false, Encoding.ASCII) { NewLine = "\n" })
				foreach (var m in current)
					MolText.WriteSDRecord(w, m, false);
		}

		/// <summary> Reads the SD source into this document and writes it as the database, with a log. </summary>
		public void Import(string source, string database, string log, CFTargetAction target, CFDuplicateAction duplicates)
		{
			Load(source);
			if (duplicates == CFDuplicateAction.kCFDuplicateActionIgnore)
				all = all.GroupBy(m => MolText.WriteMolfile(m, false) + string.Join("\n", m.Data)).Select(g => g.First()).ToList();
			current = all;
			Export(database);
			File.WriteAllText(log, all.Count + " records imported from " + source + "\n");
		}

		public Fields Fields { get { return this; } }

		public Recordset Recordset { get { return this; } }

		List<string> FieldNames
		{
			get { return new[] { StructureField }.Concat(all.SelectMany(m => m.Data.Select(d => d.Key)).Distinct()).ToList(); }
		}

		int Fields.Count { get { return FieldNames.Count; } }

		public Field Item(object index)
		{
			string name = index as string ?? FieldNames[Convert.ToInt32(index) - 1];
			return new FieldClass(name, name == StructureField ? CFFieldType.kCFStructureColumn : CFFieldType.kCFTextColumn);
		}

		public void MoveFirst()
		{
			position = 0;
		}

		public void MoveNext()
		{
			position++;
		}

		public int RecordCount { get { return current.Count; } }

		public object get_Value(object field)
		{
			string name = field as string ?? FieldNames[Convert.ToInt32(field) - 1];
			if (position >= current.Count)
				return null;
			var record = current[position];
			if (name == StructureField)
				return new MoleculeClass { Structure = new Structure(record) };
			return record.Data.Where(d => d.Key == name).Select(d => d.Value).FirstOrDefault();
		}

		/// <summary>
		/// Keeps the records that hold the query structure (the whole of it when flag bit 1 is set)
		/// and meet the "Field=value" criterion; throws when none do.
		/// </summary>
		public object Search(object structure = null, object formula = null, object name = null, object criteria = null, object flags = null, object a = null, object b = null, object c = null)
		{
			Structure query = (structure as MoleculeClass)?.Structure;
			bool full = flags is int && (((int)flags) & 1) != 0;
			string text = criteria as string;
			string field = null, value = null;
			if (!string.IsNullOrEmpty(text) && text.Contains("="))
			{
				field = text.Substring(0, text.IndexOf('=')).Trim();
				value = text.Substring(text.IndexOf('=') + 1).Trim();
				if (value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
					value = value.Substring(1, value.Length - 2).Replace("''", "'");
			}
			var hits = all.Where(m => (query == null || query.IsEmpty || m.Contains(query.Merged, full))
				&& (field == null || m.Data.Any(d => string.Equals(d.Key, field, StringComparison.OrdinalIgnoreCase) && d.Value == value))).ToList();
			if (hits.Count == 0)
				throw new COMException("The search found no hits.", ApplicationClass.NoHitsErrorCode);
			current = hits;
			position = 0;
			return hits.Count;
		}

		class FieldClass : Field
		{
			public FieldClass(string name, CFFieldType type)
			{
				Name = name;
				Type = type;
			}

			public string Name { get; private set; }

			public CFFieldType Type { get; private set; }
		}
	}
}
