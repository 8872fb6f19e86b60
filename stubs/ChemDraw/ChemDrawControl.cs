// STAND-IN for the maker's ChemDraw ActiveX control (namespaces AxChemDrawControl, ChemDrawControl
// and ChemDraw of its interop assemblies). It is not that control: without ActiveX (Mono) it is a
// plain WinForms control holding one structure of the shared chemistry model (stubs/Chemistry).
// Data goes in and out by MIME type (CDX = molfile/RXN text, molfile and RXN V2000/V3000, SMILES,
// name = the structure's title line, PNG/BMP/GIF pictures drawn from the 2D coordinates; SMILES,
// InChI and names also go in, a name looked up in ChemDraw's name list NameToStructure.dat in the
// ChemDraw Items folder the registry names, for which stubs/ChemDraw/Items stands in) and by
// clipboard format (CDIF and ChemDraw Structure Data = CDX, MDLCT = the molfile's lines, each after
// its length byte, MDLSK = the molfile, the stand-in having no sketch format of its own); clipboard
// format ids are resolved through user32's RegisterClipboardFormat, as the add-in's own are.
// Out-of-place editing opens a plain text editor on the molfile. Captions are the control's own
// text objects; none come from molfile data. Activation is asked of the licence stand-in, which
// always answers "not activated".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using LanveTec.EvneRex.Licensing;
using Stubs.Chemistry;

namespace LanveTec.EvneRex.Interop.ChemDraw
{
	public interface DataObject
	{
		object GetData(object format);
		void SetData(object data, object format);
	}
}

namespace LanveTec.EvneRex.Interop.ChemDrawControl
{
	public interface DataObject : ChemDraw.DataObject
	{
	}

	public interface Atoms
	{
		int Count { get; }
	}

	public interface Caption
	{
		string Text { get; }
		void Delete();
	}

	public interface Captions
	{
		int Count { get; }
		/// <summary> 1-based. </summary>
		Caption Item(object index);
	}

	public interface Objects
	{
		void Clear();
		int Count { get; }
		Atoms Atoms { get; }
		Captions Captions { get; }
	}
}

namespace LanveTec.EvneRex.Interop.AxChemDrawControl
{
	using LanveTec.EvneRex.Interop.ChemDrawControl;

	public class AxChemDrawCtl : Control, ISupportInitialize
	{
		Structure structure = new Structure(new Molecule());
		readonly List<string> captions = new List<string>();
		Form editor;

		public AxHost.State OcxState { get; set; }

		public bool ViewOnly { get; set; }

		/// <summary> Whether the control is activated: the licence stand-in always says no. </summary>
		public bool IsActivated { get { return LicenceService.IsActivated("ChemDraw"); } }

		public Objects Objects { get { return new ObjectsView(this); } }

		public ChemDrawControl.DataObject DataObject { get { return new DataView(this); } }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary> Data of the structure in the MIME type asked for. </summary>
		public object get_Data(object mimeType)
		{
			string mime = ((string)mimeType).ToLowerInvariant();
			switch (mime)
			{
				case "chemical/x-cdx":
					return CDX;
				case "chemical/x-name":
					return structure.Name;
				case "chemical/x-daylight-smiles":
					return structure.Smiles();
				case "chemical/x-mdl-molfile":
				case "chemical/x-mdl-rxn":
					return MolText.Write(structure, false);
				case "chemical/x-mdl-molfile-v3000":
				case "chemical/x-mdl-rxn-v3000":
					return MolText.Write(structure, true);
				case "image/x-png":
				case "image/png":
					return Picture(ImageFormat.Png);
				case "image/bmp":
					return Picture(ImageFormat.Bmp);
				case "image/gif":
					return Picture(ImageFormat.Gif);
				default:
					throw new NotSupportedException("The control gives no data of type " + mime + ".");
			}
		}

		/// <summary> Replaces the structure with data of the MIME type given (CDX, molfile, RXN, SMILES, InChI or name). </summary>
		public void set_Data(object mimeType, object value)
		{
			string mime = ((string)mimeType).ToLowerInvariant();
			if (!mime.StartsWith("chemical/x-cdx") && !mime.StartsWith("chemical/x-mdl-") && !TextTypes.Contains(mime))
				throw new NotSupportedException("The control reads no data of type " + mime + ".");
			string text = value as string ?? Encoding.ASCII.GetString((byte[])value);
			Structure s = TextTypes.Contains(mime) ? new Structure(FromText(mime, text.Trim())) : MolText.Parse(text);
			if (s == null)
				throw new ArgumentException("The data holds no structure.");
			structure = s;
			captions.Clear();
			Invalidate();
		}

		static readonly string[] TextTypes = { "chemical/x-daylight-smiles", "chemical/x-inchi", "chemical/x-name" };

		/// <summary>
		/// A structure from a SMILES, an InChI or a name. Names are looked up in NameToStructure.dat
		/// ("name&lt;TAB&gt;SMILES" lines) of the ChemDraw Items folder that the registry names.
		/// </summary>
		static Molecule FromText(string mime, string text)
		{
			if (mime == "chemical/x-daylight-smiles")
				return LineNotation.ReadSmiles(text);
			if (mime == "chemical/x-inchi")
				return LineNotation.ReadInChI(text);
			string folder = null;
			foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
				using (RegistryKey key = hive.OpenSubKey(@"SOFTWARE\GalleVanInformatics\ChemDraw\22.0\General"))
					folder = folder ?? key?.GetValue("ChemDraw Items Default Path") as string;
			string file = folder == null ? null : Path.Combine(folder, "NameToStructure.dat");
			string[] entry = file == null || !File.Exists(file) ? null : File.ReadLines(file).Where(l => !l.StartsWith("#")).Select(l => l.Split('\t'))
				.FirstOrDefault(f => f.Length == 2 && string.Equals(f[0].Trim(), text, StringComparison.OrdinalIgnoreCase));
			if (entry == null)
				throw new ArgumentException("No structure is known by the name " + text + ".");
			Molecule m = LineNotation.ReadSmiles(entry[1].Trim());
			m.Name = text;
			return m;
		}

		byte[] CDX { get { return Encoding.ASCII.GetBytes(MolText.Write(structure, false)); } }

		/// <summary> Opens the out-of-place editor; EditOutOfPlaceStatus stays true until it closes. </summary>
		public void EditOutOfPlaceRun()
		{
			if (ViewOnly || editor != null)
				return;
			var text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9), Text = MolText.Write(structure, false).Replace("\n", "\r\n") };
			var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			editor = new Form { Text = "Edit structure (molfile)", Size = new Size(560, 480), AcceptButton = null };
			editor.Controls.Add(text);
			editor.Controls.Add(ok);
			ok.Click += delegate
			{
				Structure s = MolText.Parse(text.Text.Replace("\r\n", "\n"));
				if (s != null)
					structure = s;
				editor.Close();
			};
			editor.FormClosed += delegate { editor = null; Invalidate(); };
			editor.Show();
		}

		public bool EditOutOfPlaceStatus { get { return editor != null; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Draw(e.Graphics, ClientRectangle);
		}

		byte[] Picture(ImageFormat format)
		{
			using (var bitmap = new Bitmap(Math.Max(Width, 200), Math.Max(Height, 150)))
			using (var g = Graphics.FromImage(bitmap))
			using (var stream = new MemoryStream())
			{
				g.Clear(Color.White);
				Draw(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
				bitmap.Save(stream, format);
				return stream.ToArray();
			}
		}

		/// <summary> Bonds as lines and non-carbon atoms as labels, fitted to the rectangle. </summary>
		void Draw(Graphics g, Rectangle area)
		{
			Molecule m = structure.Merged;
			if (m.Atoms.Count == 0)
				return;
			double minX = m.Atoms.Min(a => a.X), maxX = m.Atoms.Max(a => a.X), minY = m.Atoms.Min(a => a.Y), maxY = m.Atoms.Max(a => a.Y);
			double scale = Math.Min((area.Width - 20) / Math.Max(maxX - minX, 1), (area.Height - 20) / Math.Max(maxY - minY, 1));
			Func<Atom, PointF> at = a => new PointF((float)(area.Left + 10 + (a.X - minX) * scale), (float)(area.Bottom - 10 - (a.Y - minY) * scale));
			foreach (Bond b in m.Bonds)
			{
				PointF p = at(m.Atoms[b.A1]), q = at(m.Atoms[b.A2]);
				g.DrawLine(Pens.Black, p, q);
				if (b.Order >= 2)
					g.DrawLine(Pens.Black, p.X + 3, p.Y + 3, q.X + 3, q.Y + 3);
			}
			using (var font = new Font(FontFamily.GenericSansSerif, 8))
			{
				foreach (Atom a in m.Atoms.Where(x => x.Symbol != "C"))
				{
					PointF p = at(a);
					string label = a.IsRGroup ? "R" : a.Symbol;
					SizeF size = g.MeasureString(label, font);
					g.FillRectangle(Brushes.White, p.X - size.Width / 2, p.Y - size.Height / 2, size.Width, size.Height);
					g.DrawString(label, font, Brushes.Black, p.X - size.Width / 2, p.Y - size.Height / 2);
				}
			}
		}

		[DllImport("user32", EntryPoint = "RegisterClipboardFormat")]
		static extern int RegisterClipboardFormat(string name);

		/// <summary> The format's name: a string as it is, an id through RegisterClipboardFormat. </summary>
		static string FormatName(object format)
		{
			if (format is string)
				return (string)format;
			int id = Convert.ToInt32(format);
			return new[] { "ChemDraw Interchange Format", "ChemDraw Structure Data", "MDLCT", "MDLSK" }.FirstOrDefault(n => RegisterClipboardFormat(n) == id);
		}

		class DataView : ChemDrawControl.DataObject
		{
			readonly AxChemDrawCtl ctl;

			public DataView(AxChemDrawCtl ctl)
			{
				this.ctl = ctl;
			}

			/// <summary> CDIF, structure data, MDLCT and MDLSK data; null for other formats. </summary>
			public object GetData(object format)
			{
				switch (FormatName(format))
				{
					case "ChemDraw Interchange Format":
					case "ChemDraw Structure Data":
					case "MDLSK":
						return ctl.CDX;
					case "MDLCT":
						var ct = new MemoryStream();
						foreach (string line in MolText.Write(ctl.structure, false).TrimEnd('\n').Split('\n'))
						{
							byte[] bytes = Encoding.ASCII.GetBytes(line);
							ct.WriteByte((byte)bytes.Length);
							ct.Write(bytes, 0, bytes.Length);
						}
						return ct.ToArray();
					default:
						return null;
				}
			}

			public void SetData(object data, object format)
			{
				if (FormatName(format) != "ChemDraw Interchange Format")
					throw new NotSupportedException("The control reads CDIF data only.");
				ctl.set_Data("chemical/x-cdx", data);
			}
		}

		class ObjectsView : Objects, Atoms, Captions
		{
			readonly AxChemDrawCtl ctl;

			public ObjectsView(AxChemDrawCtl ctl)
			{
				this.ctl = ctl;
			}

			public void Clear()
			{
				ctl.structure = new Structure(new Molecule());
				ctl.captions.Clear();
				ctl.Invalidate();
			}

			/// <summary> The fragments drawn (components with atoms) and the captions. </summary>
			public int Count { get { return ctl.structure.Components.Count(c => c.Atoms.Count > 0) + ctl.captions.Count; } }

			public Atoms Atoms { get { return this; } }

			int Atoms.Count { get { return ctl.structure.Components.Sum(c => c.Atoms.Count); } }

			public Captions Captions { get { return this; } }

			int Captions.Count { get { return ctl.captions.Count; } }

			public Caption Item(object index)
			{
				return new CaptionView(ctl, Convert.ToInt32(index) - 1);
			}
		}

		class CaptionView : Caption
		{
			readonly AxChemDrawCtl ctl;
			readonly int index;

			public CaptionView(AxChemDrawCtl ctl, int index)
			{
				this.ctl = ctl;
				this.index = index;
			}

			public string Text { get { return ctl.captions[index]; } }

			public void Delete()
			{
				ctl.captions.RemoveAt(index);
			}
		}
	}
}
