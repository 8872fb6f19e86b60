/*
 * A CEXML writer that passes every atom id through the molecule's MapAtomID before it is written,
 * both for atoms and for per-atom properties in blocks. BlockEx carries the same molecule so block
 * properties and atoms use one mapping. With a null molecule, ids pass through unchanged.
 */
using LanveTec.EvneRex.COEA;
using System.Xml;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// CEXML that has atom ids mapping
	/// </summary>
	public class CEXMLEx : CEXML
	{
		Molecule mol;
		public CEXMLEx(Molecule _mol)
		{
			mol = _mol;
		}

		public override void AddAtom(int id, double x, double y, double z, string symbol, string charge = null)
		{
			if (mol != null)
				id = mol.MapAtomID(id);
			base.AddAtom(id, x, y, z, symbol, charge);
		}

		/// <summary>
		/// Returns null when IsValid reports false; otherwise the new block gets this object's
		/// molecule and xmlDoc.
		/// </summary>
		public override CEXML.IBlock AddBlock(string name, string description)
		{
			if (!IsValid())
				return null;
			return new BlockEx(mol, xmlDoc, name, description);
		}

		protected class BlockEx : CEXML.Block
		{
			Molecule mol;
			public BlockEx(Molecule _mol, XmlDocument doc, XmlNode node)
				: base(doc, node)
			{
				mol = _mol;
			}

			public BlockEx(Molecule _mol, XmlDocument doc, string name, string description)
				: base(doc, name, description)
			{
				mol = _mol;
			}

			public override void AddProperty(int id, string property)
			{
				if (mol != null)
					id = mol.MapAtomID(id);
				base.AddProperty(id, property);
			}
		}
	}
}
