/*
 * Builds, parses and serializes XML documents whose root element is cexml. Typed helpers append
 * messages, errors, status, commands, atoms, models, properties, spectra, blocks and numeric
 * surface data as children of that root, and Select methods read them back. Every mutator and
 * selector first checks IsValid, so on a document that failed to load they do nothing or return
 * null. Serialization goes through WriteXmlNode with its own escaping, and SendMsg uses it to hand
 * the text to a Messager in chunks of roughly 100 KB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
   [ComVisible(false)]
	public class CEXML
	{
		public const string kCEXML = "cexml";
		public const string kBlock = "block";
		public const string kName = "name";
		public const string kValue = "value";
		public const string kAtom = "atom";
		public const string kAtomSymbol = "symbol";
		public const string kSelected = "selected";
		public const string kIsotope = "isotope";
		public const string kBond = "bond";
		public const string kBondOrder = "order";

		public const string kDescription = "description";
		public const string kCharge = "charge";
		public const string kStatus = "status";
		public const string kCommand = "command";
		public const string kID = "id";
		public const string kProperty = "property";
		public const string kTitle = "title";
		public const string kSpectrum = "spectrum";

		private const string CURVERSION = "1.0";

		protected XmlDocument	xmlDoc = new XmlDocument();

		/// <summary>
		/// Only Crash, Error and Warning have their own values; every other name is an alias
		/// sharing one of them, so ErrorLevelString maps, for example, kMinor to warning and Fatal
		/// to crash.
		/// </summary>
		public enum ErrorLevel
		{
			Crash,
			Error,
			Warning,
			kInfo = Warning,
			Fatal = Crash, // 004
			kMajor = Error, // 008
			kMinor = Warning, // 008
			kError = Error, // 009
			kWarning = Warning, // 009
		};

		// constructors

		public CEXML()
		{
			CreateRoot();
		}
		/// <summary>
		/// Parse failure is not reported here; check IsValid afterwards, since all builders are
		/// no-ops on an invalid document.
		/// </summary>
		public CEXML(string xml)
		{
			Load(xml);
		}

		// utilities

		private void CreateRoot()
		{
			XmlNode node = xmlDoc.CreateElement(kCEXML);
			CreateAttribute(node, "version", CURVERSION);
			xmlDoc.AppendChild(node);
		}

		public string GetAttribute(string tag)
		{
			// Reads the root element's attribute; the result is null when the document is invalid
			// or the attribute is absent.
			if (IsValid())
			{
				XmlAttribute att = xmlDoc.FirstChild.Attributes[tag];
				return att == null ? null : att.Value;
			}			
			return null;
		}
		public void SetAttribute(string tag, string val)
		{
			if (IsValid())
			{
				if (xmlDoc.FirstChild.Attributes[tag] == null)
					CreateAttribute(xmlDoc.FirstChild, tag, val);
				else
					xmlDoc.FirstChild.Attributes[tag].Value = val;
			}
		}

		// messager

		internal void SendMsg(Messager messager)
		{
			if (xmlDoc != null && xmlDoc.FirstChild != null)
			{
				// A fresh tick-based ID is set before writing, so every chunk of this message
				// carries the same ID.
				messager.ResetMsgID();

				StringWriter writer = new StringWriter();
				WriteXmlNode(xmlDoc.FirstChild, ref writer, messager);
				// The remainder is sent with ended true, which also resets the Messager's ID to 0.
				messager.AppSendMsg(writer.ToString(), true);
			}
		}

		// xml

		// escape the '&', '<' and '>' in text node, '&' first so that the
		// entities written after it are not escaped again
		// <text value="1<2">
		// <text value=" 1&lt; 2">
		// escape the '"' and the apostrophe in attribute as well
		// <text value=' "1' 5"' will be 
		// <text value="&quot;1&apos; 5&quot;">		
		// carriage return
		// <text value='123
		// 456'> will be
		// <text value="123&#010;456">
		// 
		private string Escape(string s, bool bracketonly)
		{
			// replace the '&'
			s = s.Replace("&", "&amp;");
			// replace the '<'
			s = s.Replace("<", "&lt;");
			// replace the '>'
			s = s.Replace(">", "&gt;");
			// Text nodes pass true and escape only &, < and >; attribute values pass false and
			// also escape quotes, apostrophes and line breaks.
			if (!bracketonly)
			{
				s = s.Replace("\"", "&quot;");
				s = s.Replace("'", "&apos;");
				s = s.Replace("\n", "&#010;");
				s = s.Replace("\r", "&#013;");
			}
			return s;
		}

		private bool WriteXmlNode(XmlNode node, ref StringWriter sw, Messager messager)
		{
			// This check runs before each element. Once the buffer passes 102400 characters, the
			// buffered text goes out as a non-final chunk and a new writer replaces it, which is
			// why sw is passed by ref; a chunk can therefore end in the middle of an element.
			if (sw.GetStringBuilder().Length > 1024 * 100 && messager !=null)
			{				
				messager.AppSendMsg(sw.ToString(), false);
				sw = new StringWriter();
			}
			// Nodes without a name are skipped and return false, which stops the parent's loop
			// over its remaining children.
			bool bWrite = node != null && node.Name != null && node.Name.Length > 0;
			if (bWrite)
			{
				sw.Write("<" + node.Name);
				if (node.Attributes != null && node.Attributes.Count > 0)
				{
					foreach (XmlAttribute att in node.Attributes)
						sw.Write(" " + att.Name + "=\"" + Escape(att.Value, false) + "\"");
				}

				// Elements with no child nodes are written in self-closing form, for example
				// <command name="x"/>.
				if (node.ChildNodes != null && node.ChildNodes.Count > 0)
				{
					sw.Write(">");
					foreach (XmlNode n in node.ChildNodes)
					{
						// Text children are escaped inline; other children are written
						// recursively.
						if (n.Name == "#text")
							sw.Write(Escape(n.Value, true));	// '"' is fine
						else
						{
							// whole body escape
							if (!WriteXmlNode(n, ref sw, messager))
								break;
						}
					}
					sw.Write("</" + node.Name + ">");
				}
				else
					sw.Write("/>");
			}
			return bWrite;
		}
		public string Xml()
		{
			if (xmlDoc == null || xmlDoc.FirstChild == null)
				return null;
			StringWriter sw = new StringWriter();
			// No Messager is passed, so the whole document comes back as one string without
			// chunking.
			WriteXmlNode(xmlDoc.FirstChild, ref sw, null);
			return sw.ToString();
		}
		public bool Load(string xml)
		{
			bool bRet = false;
			try
			{
				// Any parse exception is swallowed. The result is true only when the first child
				// node is a cexml element, so a leading XML declaration or comment makes the load
				// report false.
				xmlDoc.LoadXml(xml);
				bRet = IsValid();
			}
			catch
			{
			}
			return bRet;
		}

		public bool IsValid()
		{
			return xmlDoc.FirstChild != null && xmlDoc.FirstChild.Name == CEXML.kCEXML;
		}
		public bool IsEmpty()
		{
			// Empty means invalid or a root with no child nodes; Messager.SendMsg drops such
			// messages.
			return !IsValid() || xmlDoc.FirstChild.ChildNodes.Count == 0;
		}

		public CEXML AddMessage(string description)
		{
			if (IsValid())
			{
				XmlNode node = xmlDoc.CreateElement("message");
				node.InnerText = description;
				xmlDoc.FirstChild.AppendChild(node);
			}
			return this;
		}
		private string ErrorLevelString(ErrorLevel errorLevel)
		{
			switch (errorLevel)
			{
				case ErrorLevel.Crash:
					return "crash";
				case ErrorLevel.Error:
					return "error";
				case ErrorLevel.Warning:
					return "warning";
			}
			// Reached only for an ErrorLevel value outside the three named ones, which gives an
			// empty level attribute.
			return "";
		}
		public CEXML AddError(string description, ErrorLevel level)
		{
			if (IsValid())
			{
				XmlNode node = xmlDoc.CreateElement("error");
				CreateAttribute(node, "level", ErrorLevelString(level));
				node.InnerText = description;
				xmlDoc.FirstChild.AppendChild(node);
			}
			return this;
		}
		public CEXML AddStatus(string description)
		{
			if (IsValid())
			{
				XmlNode node = xmlDoc.CreateElement("status");
				node.InnerText = description;
				xmlDoc.FirstChild.AppendChild(node);
			}
			return this;
		}
		public XmlNodeList SelectCommands()
		{
			if (!IsValid())
				return null;
			// Only direct command children of the root are returned, not nested ones.
			return xmlDoc.FirstChild.SelectNodes(kCommand);
		}

		protected void CreateAttribute(XmlNode node, string attName, string attValue)
		{
			XmlAttribute att = xmlDoc.CreateAttribute(attName);
			att.Value = attValue;
			node.Attributes.Append(att);
		}
        public static void CreateAttribute(XmlDocument doc, XmlNode node, string attName, string attValue)
        {
            XmlAttribute att = doc.CreateAttribute(attName);
			att.Value = attValue;
			node.Attributes.Append(att);
        }

		public void AddCommand(string name)
		{
			if (!IsValid())
				return;
			XmlNode command = xmlDoc.CreateElement(CEXML.kCommand);
			CreateAttribute(command, kName, name);
			xmlDoc.FirstChild.AppendChild(command);
		}

		public bool AddModel(CEXML model, string title)
		{
			bool bAdd = false;
			if (IsValid() && model.IsValid())
			{
				// Only atom elements directly under the model's root are copied, and CopyNode
				// copies their attributes but not their child nodes or text.
				XmlNodeList nlsAtom = model.SelectAtoms();
				// A model with no atoms adds nothing and returns false, leaving this document
				// unchanged.
				if (nlsAtom.Count > 0)
				{
					XmlNode modelnode = xmlDoc.CreateElement("model");
					xmlDoc.FirstChild.AppendChild(modelnode);
					CreateAttribute(modelnode, kTitle, title);
					for (int i=0; i<nlsAtom.Count; i++)
						modelnode.AppendChild(CopyNode(nlsAtom[i], modelnode, xmlDoc));
					bAdd = true;
				}
			}
			return bAdd;
		}
		protected XmlNode CopyNode(XmlNode source, XmlNode destParent, XmlDocument destDoc)
		{
			XmlNode dest = destDoc.CreateElement(source.Name);
			for (int i=0; i<source.Attributes.Count; i++)
			{
				XmlAttribute att = source.Attributes[i];
				CreateAttribute(dest, att.Name, att.Value);
			}
			return dest;
		}
		
		public XmlNodeList SelectProperties()
		{
			if (!IsValid())
				return null;
            return xmlDoc.FirstChild.SelectNodes(kProperty);
		}
		public void AddMolProperty(string name, string property, string unit = null)
		{
			if (!IsValid())
				return;

			XmlNode prop = xmlDoc.CreateElement(kProperty);
			xmlDoc.FirstChild.AppendChild(prop);
			CreateAttribute(prop, kName, name);
			prop.InnerText = property;
			if (unit != null && unit.Length > 0)
				CreateAttribute(prop, "unit", unit);
		}
		public void AddSpectrum(string name, string cdx)
		{
			if (!IsValid())
				return;
			XmlNode prop = xmlDoc.CreateElement(kSpectrum);
			xmlDoc.FirstChild.AppendChild(prop);
			CreateAttribute(prop, kName, name);
			prop.InnerText = cdx;
		}

		private void AddEigen(XmlNode root, string name, int electrons, double[] eigens, double[] vectors)
		{
			XmlNode theory = xmlDoc.CreateElement(name);
			root.AppendChild(theory);
			// The electrons attribute is omitted for zero or negative counts, and each array
			// element is written only when its array is non-null.
			if (electrons > 0)
				CreateAttribute(theory, "electrons", electrons.ToString());
			if (eigens != null)
			{
				XmlNode node = xmlDoc.CreateElement("eigens");
				theory.AppendChild(node);
				node.InnerText = ToString(ref eigens);
			}
			if (vectors != null)
			{
				XmlNode node = xmlDoc.CreateElement("vectors");
				theory.AppendChild(node);
				node.InnerText = ToString(ref vectors);
			}
		}

		/// <summary>
		/// Each ToString overload writes every value followed by a space, using the current culture
		/// of the calling thread; for example, {1, 2} gives "1 2 ".
		/// </summary>
		public static string ToString(ref int[] values)
		{
			StringWriter w = new StringWriter();
			for (int i=0; i<values.GetLength(0); i++)
			{
				w.Write(values[i]);
				w.Write(" ");
			}
			return w.ToString();
		}
		public static string ToString(ref double[] values)
		{
			StringWriter w = new StringWriter();
			for (int i=0; i<values.GetLength(0); i++)
			{
				w.Write(values[i]);
				w.Write(" ");
			}
			return w.ToString();
		}
		public static string ToString(ref double[,] values)
		{
			StringWriter w = new StringWriter();
			// Flattens row by row, so {{1,2},{3,4}} becomes "1 2 3 4 ".
			for (int i=0; i<values.GetLength(0); i++)
			{
				for (int j=0; j<values.GetLength(1); j++)
				{
					w.Write(values[i,j]);
					w.Write(" ");
				}
			}

			return w.ToString();
		}
		public static string ArrayToString<T>(T[] ss)
		{
			// Returns null for a null array and an empty string for an empty one, so absence stays
			// distinguishable from having no values.
			StringWriter w = null;
			if (ss!=null)
			{
				w = new StringWriter();
				foreach (T s in ss)
				{
					w.Write(s as object);
					w.Write(" ");
				}
			}
			return w==null ? null : w.ToString();
		}

		public void AddArrayNode<T>(string name, T[] values)
		{
			AddArrayNode<T>(name, values, null);
		}
		public void AddArrayNode<T>(string name, T[] values, Dictionary<string, string> atts)
		{
			if (values == null)
				return;
			if (atts == null)
				atts = new Dictionary<string, string> ();
			// The n and type attributes are added to the caller's own dictionary, and one that
			// already holds either key makes Dictionary.Add throw. For example, the doubles 0.5
			// and -0.5 under name q give <q n="2" type="System.Double">0.5 -0.5 </q> with en-US
			// culture.
			atts.Add("n", values.Length.ToString());
			atts.Add("type", typeof(T).ToString());
			AddNode(name, ArrayToString<T>(values), atts);
		}

		public void AddNode(string name, string content, Hashtable atts)
		{
			if (!IsValid() || name == null)
				return;
			XmlNode node = xmlDoc.CreateElement(name);
			xmlDoc.FirstChild.AppendChild(node);
			if (content != null)
				node.InnerText = content;
			if (atts != null)
			{
				IDictionaryEnumerator en = atts.GetEnumerator();
				while (en.MoveNext())
				{
					// Keys and values must be strings; anything else fails the cast.
					string key = (string) en.Key;
					string value = (string) en.Value;
					CreateAttribute(node, key, value);
				}
			}
		}
		public void AddNode(string name, string content, Dictionary<string, string> atts)
		{
			if (!IsValid() || name == null)
				return;
			XmlNode node = xmlDoc.CreateElement(name);
			xmlDoc.FirstChild.AppendChild(node);
			if (content != null)
				node.InnerText = content;
			if (atts != null)
			{
				Dictionary<string,string>.Enumerator en = atts.GetEnumerator();
				while (en.MoveNext())
					CreateAttribute(node, en.Current.Key, en.Current.Value);
			}
		}

		public void AddSurface(int numAtoms, int numOrbitals, int numElectons,
			ref int[] atomicNumber, ref double[,] zetas, ref double[] overlaps,
			int alphaElectrons, ref double[] alphaEigens, ref double[] alphaEigenVectors,
			int betaElectrons, ref double[] betaEigens, ref double[] betaEigenVectors)
		{
			if (!IsValid())
				return;

			// The call is ignored unless the shapes agree. With 3 atoms and 4 orbitals,
			// atomicNumber must have 3 entries, zetas must be 3 by 3, and overlaps and
			// alphaEigenVectors must have 16 entries each; zero orbitals is also rejected.
			if (numOrbitals == 0 ||
				atomicNumber.GetLength(0) != numAtoms ||
				zetas.GetLength(0) != numAtoms || zetas.GetLength(1) != 3 ||
				alphaEigenVectors.GetLength(0) != numOrbitals*numOrbitals ||
			    overlaps.GetLength(0) != numOrbitals*numOrbitals)
				return;

			XmlNode mopac = xmlDoc.CreateElement("mopac_surface");
			xmlDoc.FirstChild.AppendChild(mopac);
			CreateAttribute(mopac, "atoms", numAtoms.ToString());
			CreateAttribute(mopac, "orbitals", numOrbitals.ToString());
			CreateAttribute(mopac, "electrons", numElectons.ToString());

			XmlNode node = xmlDoc.CreateElement("an");
			mopac.AppendChild(node);
			node.InnerText = ToString(ref atomicNumber);

			node = xmlDoc.CreateElement("zetas");
			mopac.AppendChild(node);
			node.InnerText = ToString(ref zetas);

			node = xmlDoc.CreateElement("overlap");
			mopac.AppendChild(node);
			node.InnerText = ToString(ref overlaps);

			AddEigen(mopac, "alpha", alphaElectrons, alphaEigens, alphaEigenVectors);
			// The beta section is written only when both beta arrays are given; the alpha section
			// is always written once validation passes.
			if (betaEigens!=null && betaEigenVectors!=null)
				AddEigen(mopac, "beta", betaElectrons, betaEigens, betaEigenVectors);
		}

		public void AddGridSurface(ref double[] min, int steps, ref double[] step, ref double[] grid)
		{
			if (!IsValid())
				return;

			// The grid must be a cube of steps^3 values, for example 1000 for steps 10, with
			// three-element min and step vectors.
			if (grid.Length != steps * steps * steps ||
				min.Length != 3 ||
				step.Length != 3)
				return;

			XmlNode node = xmlDoc.CreateElement("mopac_gridsurface");
			xmlDoc.FirstChild.AppendChild(node);
			CreateAttribute(node, "min", ToString(ref min));
            CreateAttribute(node, "steps", steps.ToString());
			CreateAttribute(node, "step", ToString(ref step));
			node.InnerText = ToString(ref grid);
		}

		public XmlNodeList SelectAtoms()
		{
			if (!IsValid())
				return null;
			return xmlDoc.FirstChild.SelectNodes(kAtom);
		}
		public XmlNodeList SelectBonds()
		{
			if (!IsValid())
				return null;
			return xmlDoc.FirstChild.SelectNodes(kBond);
		}
        public virtual void AddAtom(int id, double x, double y, double z,
            string symbol, string charge = null)
        {
            if (!IsValid())
				return;
			XmlNode atom = xmlDoc.CreateElement(kAtom);
			CreateAttribute(xmlDoc, atom, kID, id.ToString());
			if (symbol != null)
				CreateAttribute(xmlDoc, atom, kAtomSymbol, symbol);
			// Coordinates use the current culture's number format; the symbol and charge
			// attributes are omitted when null.
			CreateAttribute(xmlDoc, atom, "x", x.ToString());
			CreateAttribute(xmlDoc, atom, "y", y.ToString());
			CreateAttribute(xmlDoc, atom, "z", z.ToString());
			if (charge != null)
				CreateAttribute(xmlDoc, atom, kCharge, charge);
			xmlDoc.FirstChild.AppendChild(atom);
		}

		public interface IBlock
		{
			string Name { get; }
			string HelpString { get; }				// descriptions
			void AddProperty(int id, string property);
			XmlNodeList SelectAtoms();
		}
		public virtual IBlock AddBlock(string name, string description = null)
		{
			if (!IsValid())
				return null;
			// The block element is appended to the root as soon as it is constructed, before any
			// property is added.
			return new Block(xmlDoc, name, description);
		}
		public IBlock[] SelectBlocks(string name)
		{
			if (!IsValid())
				return null;
			XmlNodeList nlsBlk = xmlDoc.FirstChild.SelectNodes(kBlock);
			if (nlsBlk.Count == 0)
				return null;
			// The array has one slot per block element. When a name is given, slots of
			// non-matching blocks stay null, so callers must skip nulls; the method returns null
			// when there are no blocks at all.
			Block[] blocks = new Block[nlsBlk.Count];
			for (int i=0; i<nlsBlk.Count; i++)
			{
				XmlAttribute att = nlsBlk[i].Attributes[kName];
				if (name == null || (att != null && att.Value == name))
					blocks[i] = new Block(xmlDoc, nlsBlk[i]);
			}
			return blocks;
		}
		public IBlock[] SelectChargesBlocks()
		{
			if (!IsValid())
				return null;
			XmlNodeList nlsBlk = xmlDoc.FirstChild.SelectNodes(kBlock);
			if (nlsBlk.Count == 0)
				return null;
			List<Block> blocks = new List<Block>();
			for (int i = 0; i < nlsBlk.Count; i++)
			{
				Block block = new Block(xmlDoc, nlsBlk[i]);
				// Keeps the blocks whose name attribute equals charge, returning null rather than
				// an empty array when none match.
				if (block.Name == kCharge)
					blocks.Add(block);
			}
            return blocks.Count == 0 ? null : blocks.ToArray();
		}
		protected class Block: IBlock
		{
			XmlDocument		xmlDoc;
			XmlNode			xmlNode;

			public Block(XmlDocument doc, XmlNode node)
			{
				xmlDoc = doc;
				xmlNode = node;
			}
			public Block(XmlDocument doc, string name, string description)
			{
				// An empty name or a missing document throws ArgumentNullException.
				if (doc == null || name.Length== 0)
					throw new System.ArgumentNullException();
				xmlDoc = doc;
				xmlNode = doc.CreateElement(kBlock);
				CreateAttribute(xmlDoc, xmlNode, kName, name);
				if (description != null)
					CreateAttribute(xmlDoc, xmlNode, kDescription, description);
				doc.FirstChild.AppendChild(xmlNode);
			}
			public bool IsValid()
			{
				return xmlDoc != null && xmlNode != null;
			}
			public string Name
			{
				get { return IsValid() ? xmlNode.Attributes[kName].Value : null; }
			}
			public string HelpString
			{
				get { return IsValid() ? xmlNode.Attributes[kDescription].Value : null; }
			}
			public virtual void AddProperty(int id, string property)
			{
				if (!IsValid())
					return;
				// Each property becomes an atom child of the block with id and value attributes.
				XmlNode atroot = xmlDoc.CreateElement(CEXML.kAtom);
				CreateAttribute(xmlDoc, atroot, CEXML.kID, id.ToString());
				CreateAttribute(xmlDoc, atroot, CEXML.kValue, property);
				xmlNode.AppendChild(atroot);
			}
			public XmlNodeList SelectAtoms()
			{
				return IsValid() ? xmlNode.SelectNodes(kAtom) : null;
			}

		}

		#region utilities
		/*
		 * protect the xml string to be surrounded by " to the attribute value 
		 * instead of by ' by tools like sed.
		 */ 
		public static string EncodeString(string src)
		{
			// The default set escapes only &, < and >; quotes, apostrophes and line breaks are
			// replaced only when passed in key.
			return EncodeString(src, "&<>");
		}
		public static string EncodeString(string src, string key)
		{
			string s = null;
			char[] chars = key.ToCharArray(); // "&<>"
			int i = 0;
			// Walks from one match to the next. For "a<b" the first match is at 1, s becomes
			// "a&lt;", i moves to 2, no further match ends the loop, and "b" is appended.
			int j = src.IndexOfAny(chars, i);
			while (j >= i)
			{
				s += src.Substring(i, j-i);
				switch (src[j])
				{
				case '&':
					s += "&amp;";
					break;
				case '<':
					s += "&lt;";
					break;
				case '>':
					s += "&gt;";
					break;
				case '\'':
					s += "&apos;";
					break;
				case '"':
					s += "&quot;";
					break;
				case '\n':
					s += "&#010;";
					break;
				case '\r':
					s += "&#013;";
					break;
				// A key character without a case here is dropped from the output.
				default:
					break;
				}
				i = j + 1;
				j = src.IndexOfAny(chars, i);
			}
			// If nothing matched, s is still null and the concatenation returns src unchanged.
			return s + src.Substring(i);
		}
		#endregion //utilities
	}
}
