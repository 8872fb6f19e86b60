/*
 * Loads a molecule from a CEXML document into Atom and Bond objects, with the atom whose id is n
 * stored at index n-1. OpenCEXML is the loading path. SetCartesianIDMap or SetZMatrixIDMap then
 * builds the table MapAtomID uses to turn a 1-based output position into an atom ID; CEXMLEx
 * applies that mapping when writing. GroupBondedAtoms builds fragments from the loaded bonds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.DriverShared
{
        /// <summary>
        /// atom object
        /// </summary>
        public class Atom
        {
                /// <summary>
                /// atom symbol
                /// </summary>
                public string Symbol;
                /// <summary>
                /// charge
                /// </summary>
                public double Charge;
                /// <summary>
                /// Was it selected
                /// </summary>
                public bool Selected = false;
                /** 
                 * ID in the CEXML
                 */
                public int ID;
                /**
                 * "atom order index", this atom's order in the atoms array
                 */
                public int zID;

                /// <summary>
                /// isotope: 0 for none-selected isotope
                /// </summary>
                public int Isotope;
                /// <summary>
                /// It's either a new heavy atom, new H, old atom
                /// </summary>
                public bool Flag;

                /// <summary>
                /// 3D coordinate
                /// </summary>
                public XYZ Coordinate = new XYZ();

                /// <summary>
                /// Constructor with symbol, coordinate, charge and isotope
                /// </summary>
                public Atom(string symb, XYZ coord, double charge, int isotope)
                {
                        // H with isotope 2 and D with isotope 0 both end as symbol D with isotope
                        // 2. D with any other nonzero isotope keeps that isotope.
                        if (symb == "H" && isotope == 2)
                                symb = "D";
                        else if (symb == "D" && isotope == 0)
                                isotope = 2;

                        Symbol = symb;
                        Coordinate = coord;
                        Charge = charge;
                        Isotope = isotope;
                }

                /// <summary>
                /// IsHeavyAtom
                /// </summary>
                public bool IsHeavyAtom()
                {
                        // Everything except H, D, "Du" and "*" counts as heavy.
                        return !IsHydrogen() && Symbol != "Du" && Symbol != "*";
                }

                /// <summary>
                /// IsHydrogen
                /// </summary>
                public bool IsHydrogen()
                {
                        return Symbol == "H" || Symbol == "D";
                }
        }

        /// <summary>
        /// bond object
        /// </summary>
        public class Bond
        {
                /// <summary>
                /// atom1
                /// </summary>
                public Atom Atom1;
                /// <summary>
                /// atom2
                /// </summary>
                public Atom Atom2;
                /// <summary>
                /// order
                /// </summary>
                public int Order;

                /// <summary>
                /// constructor
                /// </summary>
                public Bond(Atom a1, Atom a2, int order)
                {
                        Atom1 = a1;
                        Atom2 = a2;
                        Order = order;
                }

                /// <summary>
                /// Get the other atom
                /// </summary>
                public Atom OtherAtom(Atom a1)
                {
                        // Atoms are compared by reference; null is returned when a1 is at neither
                        // end.
                        if (Atom1 == a1)
                                return Atom2;
                        if (Atom2 == a1)
                                return Atom1;
                        return null;
                }
                /// <summary>
                /// Map bond order
                /// </summary>
                public static int MapBondOrder(string s)
                {
                        // Matching is case-sensitive; unknown strings give 0, and "delocalized"
                        // maps to 9.
                        int ord = 0;
                        switch (s)
                        {
                                case "single":
                                        ord = 1;
                                        break;
                                case "double":
                                        ord = 2;
                                        break;
                                case "triple":
                                        ord = 3;
                                        break;
                                case "delocalized":
                                        ord = 9;
                                        break;
                        }
                        return ord;
                }

                public static string MapBondOrderName(int ord)
                {
                        // The inverse of MapBondOrder; orders other than 1, 2, 3 and 9 give null.
                        string name = null;
                        switch (ord)
                        {
                                case 1:
                                        name = "single";
                                        break;
                                case 2:
                                        name = "double";
                                        break;
                                case 3:
                                        name = "triple";
                                        break;
                                case 9:
                                        name = "delocalized";
                                        break;
                        }
                        return name;
                }
        }
        
        /// <summary>
        /// Molecule base class 
        /// </summary>
        public class Molecule
        {
                /// <summary>
                /// Sum of the charge attributes of the atoms accepted by OpenCEXML; Clear resets it
                /// to 0.
                /// </summary>
                private double formalCharge;
                /// <summary>
                /// Atoms collection
                /// </summary>
                private System.Collections.Generic.List<Atom> atoms = new List<Atom>();
                /// <summary>
                /// Bonds collection
                /// </summary>
                private System.Collections.Generic.List<Bond> bonds = new List<Bond>();
                private string title;

                /// <summary>
                /// Mapping atom id in molecule to id in CEXML
                /// </summary>
                private int[] IDMap;

                /// <summary>
                /// Constructor
                /// </summary>
                public Molecule()
                {
                }
                /// <summary>
                /// Set all atom flag
                /// </summary>
                public void SetAtomFlag(bool f)
                {
                        foreach (Atom atom in atoms)
                                atom.Flag = f;
                }

                /// <summary>
                /// MapAtomID
                /// </summary>
                public int MapAtomID(int id)
                {
                        // The id is 1-based. With IDMap {7, 3, 5}, MapAtomID(2) returns 3, while
                        // 0, 4, or any id given before a map is set comes back unchanged.
                        if (IDMap == null || id < 1 || id > IDMap.Length)
                                return id;
                        return IDMap[id - 1];
                }
                /// <summary>
                /// SetCartesianIDMap
                /// </summary>
                public void SetCartesianIDMap()
                {
                        // Entry i takes atoms[i].ID. Because OpenCEXML stores id n at index n-1, a
                        // load with ids 1..N and none missing yields the identity map.
                        int[] map = new int[AtomCount];
                        if (map.Length > 0)
                                map.SetValue(-1, 0);
                        int index = 0;
                        foreach (Atom a in atoms)
                                map[index++] = a.ID;
                        IDMap = map;
                }
                /// <summary>
                /// Set ZMatrix ID Map.
                /// </summary>
                public void SetZMatrixIDMap(ZMatrix zm)
                {
                        // Entry i takes the ID reached through the i-th node of zm, so the mapping
                        // follows z-matrix node order. If the first node refers to the atom with
                        // ID 3, MapAtomID(1) returns 3.
                        int[] map = new int[AtomCount];
                        //initialize the array
                        if (map.Length > 0)
                                map.SetValue(-1, 0);
                        int index = 0;
                        for (int i = 0; i < zm.NodeCount; ++i)
                        {
                                ZMatrix.ZNode node = zm.NthNode(i);
                                map[index++] = node.A.ID;
                        }
                        IDMap = map;
                }

                /// <summary>
                /// Constructor with CEXML
                /// </summary>
                public Molecule(CEXML cexml)
                {
                        OpenCEXML(cexml);
                }
                /// <summary>
                /// Title 
                /// </summary>
                public string Title
                {
                        get
                        {
                                return title;
                        }
                }

                /// <summary>
                /// Formal charge
                /// </summary>
                public double FormalCharge
                {
                        get
                        {
                                return formalCharge;
                        }
                }

                /// <summary>
                /// The atom index
                /// </summary>
                public int Index0(Atom a)
                {
                        // Found by reference; -1 when the atom is not in the list.
                        return atoms.IndexOf(a);
                }

                /// <summary>
                /// Add an atom at a specific index position.
                /// </summary>
                protected void AddAtomAt(int index, Atom a)
                {
                        // The list is padded with nulls up to index, and any atom already there is
                        // replaced. With 2 atoms and index 4, nulls are added at 2, 3 and 4, and
                        // then slot 4 gets the atom.
                        for (int i = atoms.Count; i <= index; i++)
                                atoms.Add(null);
                        atoms[index] = a;
                }

                /// <summary>
                /// add a bond in the bond list
                /// </summary>
                protected void AddBond(Bond b)
                {
                        bonds.Add(b);
                }

                public int NumSelectedAtom()
                {
                        int num = 0;
                        foreach (Atom a in atoms)
                                if (a.Selected)
                                        num++;
                        return num;
                }
                /// <summary>
                /// AtomCount
                /// </summary>
                public int AtomCount
                {
                        get
                        {
                                return atoms.Count;
                        }
                }

                /// <summary>
                /// Returns the nth atom
                /// </summary>
                public Atom NthAtom(int i)
                {
                        // Null outside 0..AtomCount-1; a slot padded by AddAtomAt also yields
                        // null.
                        if (i < 0 || i >= AtomCount)
                                return null;

                        return atoms[i];
                }
                /// <summary>
                /// BondCount
                /// </summary>
                public int BondCount
                {
                        get
                        {
                                return bonds.Count;
                        }
                }
                /// <summary>
                /// Returns the nth bond
                /// </summary>
                public Bond NthBond(int i)
                {
                        if (i < 0 || i >= BondCount)
                                return null;

                        return bonds[i];
                }

                /// <summary>
                /// Read in the molecule from a CEXML object
                /// </summary>
                public bool OpenCEXML(CEXML cexml)
                {
                        bool success = false;
                        Clear();
                        // A null or empty CEXML returns false, and the Clear above has already
                        // emptied the molecule.
                        if (cexml != null && !cexml.IsEmpty())
                        {
                                title = cexml.GetAttribute("title");
                                // Asterisks are stripped from the title; a missing title becomes
                                // "untitled".
                                if (title != null)
                                        title = title.Replace("*", "");
                                else
                                        title = "untitled";
                                // A first pass counts the atom nodes, so only ids from 1 to that
                                // count are accepted; for 3 nodes an id of 4 is dropped.
                                int atomNodeCount = 0;
                                foreach (XmlNode atomNode in cexml.SelectAtoms())
                                        atomNodeCount++;
                                foreach (XmlNode node in cexml.SelectAtoms())
                                {
                                        XmlAttribute xa_id = node.Attributes["id"];
                                        XmlAttribute xa_symbol = node.Attributes["symbol"];
                                        XmlAttribute xa_x = node.Attributes["x"];
                                        XmlAttribute xa_y = node.Attributes["y"];
                                        XmlAttribute xa_z = node.Attributes["z"];
                                        XmlAttribute xa_charge = node.Attributes["charge"];
                                        XmlAttribute xa_selected = node.Attributes["selected"];
                                        XmlAttribute xa_isotope = node.Attributes["isotope"];

                                        // Atoms without an id or symbol are skipped; missing
                                        // coordinates, charge or isotope default to 0.
                                        if (xa_id != null && xa_symbol != null)
                                        {
                                                int id = TextParser.ToInt(xa_id.Value);
                                                if (id > 0 && id <= atomNodeCount)
                                                {
                                                        int isotope = xa_isotope == null ? 0 : TextParser.ToInt(xa_isotope.Value);
                                                        double charge = xa_charge == null ? 0.0 : TextParser.ToDouble(xa_charge.Value);
                                                        formalCharge += charge;
                                                        Atom atom = new Atom(
                                                                xa_symbol.Value.ToString(),
                                                                new XYZ(xa_x == null ? 0.0 : TextParser.ToDouble(xa_x.Value),
                                                                xa_y == null ? 0.0 : TextParser.ToDouble(xa_y.Value),
                                                                xa_z == null ? 0.0 : TextParser.ToDouble(xa_z.Value)),
                                                                charge, isotope);
                                                        atom.ID = id;
                                                        // "true" is matched case-insensitively; any other
                                                        // value leaves the atom unselected.
                                                        if (xa_selected != null && xa_selected.Value.ToLower() == "true")
                                                                atom.Selected = true;
                                                        // A repeated id overwrites the earlier atom, though
                                                        // that atom's charge stays in formalCharge.
                                                        AddAtomAt(id - 1, atom);
                                                }
                                        }
                                }
                                foreach (XmlNode node in cexml.SelectBonds())
                                {
                                        XmlAttribute xa_atom1 = node.Attributes["atom1"];
                                        XmlAttribute xa_atom2 = node.Attributes["atom2"];
                                        XmlAttribute xa_order = node.Attributes["order"];
                                        if (xa_atom1 != null && xa_atom2 != null)
                                        {
                                                // Bond atom references are 1-based ids; bonds
                                                // pointing outside the atom list are skipped, and a
                                                // missing order gives 0.
                                                int index1 = TextParser.ToInt(xa_atom1.Value) - 1;
                                                int index2 = TextParser.ToInt(xa_atom2.Value) - 1;
                                                if (index1 >= 0 && index2 >= 0 && index1 < atoms.Count && index2 < AtomCount)
                                                {
                                                        Bond bond = new Bond(NthAtom(index1), NthAtom(index2),
                                                                xa_order == null ? 0 : Bond.MapBondOrder(xa_order.Value));
                                                        AddBond(bond);
                                                }
                                        }
                                }
                                // Success needs only a non-empty CEXML, even if no atom passed the
                                // checks.
                                success = true;
                        }

                        return success;
                }

                /// <summary>
                /// Clear the objecct
                /// </summary>
                public void Clear()
                {
                        atoms.Clear();
                        bonds.Clear();
                        title = null;
                        formalCharge = 0.0;
                }

                /// <summary>
                /// Group atoms in the molecule to their bonded atom. Essentially create fragments
                /// </summary>
                /// <param name="_symbol">the symbol of atom to group, for example, O for water</param>
                public Dictionary<Atom, List<Atom>> GroupBondedAtoms(string _symbol)
                {
                        // Returns null with no atoms or no bonds. Each key is an atom bonded to a
                        // _symbol atom, and its list holds those _symbol atoms. With _symbol "O"
                        // and bonds O–H1 and O–H2, the result is {H1: [O], H2: [O]}; a bond with
                        // _symbol at both ends is recorded both ways.
                        if (AtomCount == 0 || BondCount == 0)
                                return null;

                        Dictionary<Atom, List<Atom>> list = new Dictionary<Atom, List<Atom>>();
                        foreach (Bond bond in bonds)
                        {
                                if (bond.Atom1.Symbol == _symbol)
                                        GroupAddAtom(list, bond.Atom2, bond.Atom1);
                                if (bond.Atom2.Symbol == _symbol)
                                        GroupAddAtom(list, bond.Atom1, bond.Atom2);
                        }
                        return list;
                }

                private void GroupAddAtom(Dictionary<Atom, List<Atom>> groups, Atom index, Atom member)
                {
                        // The list for index is created on first use; member is appended even if
                        // already present.
                        List<Atom> _group = groups.ContainsKey(index) ? groups[index] : null;
                        if (_group == null)
                        {
                                _group = new List<Atom>();
                                groups.Add(index, _group);
                        }
                        _group.Add(member);
                }
        }
}
