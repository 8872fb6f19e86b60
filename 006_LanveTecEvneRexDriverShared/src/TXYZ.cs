/*
 * Provides 3D vector arithmetic (XYZ), a map from each atom to its bonded atoms (AtomNeighbor),
 * and a builder (ZMatrix) that turns a molecule's Cartesian coordinates into Z-matrix rows of bond
 * length, angle and dihedral. ZMatrix negates every atom's Y, builds nodes in stored atom order,
 * and tries a reordering build only when that fails. It then computes each node's internal
 * coordinates with XYZ.Angle and XYZ.Dihedral, numbers the atoms by zID, and finally negates Y
 * back. Both builders ask AtomNeighbor for candidate reference atoms; the stored-order build uses
 * each atom's Flag to mark atoms already placed, and the reordering build keeps a set of used
 * atoms. The enums at the end list spectrum simulation settings and atom move modes, and many of
 * their names are aliases of the same values.
 */
using System;
using System.Collections.Generic;

namespace LanveTec.EvneRex.DriverShared
{
	public class XYZ
	{
		public double	X;
		public double	Y;
		public double	Z;
		/// <summary> The axis index of each coordinate (X 0, Y 1, Z 2). </summary>
		public enum axes { kXAxis, kYAxis, kZAxis }

		public XYZ(double x,double y,double z)
		{
			this.X	= x;  this.Y = y;  this.Z = z;
		}

		public XYZ(){}

		public double Length()
		{
			return Math.Sqrt( X*X + Y*Y + Z*Z );
		}

		public double DistanceTo(XYZ xyz)
		{
			double dX = xyz.X - X;
			double dY = xyz.Y - Y;
			double dZ = xyz.Z - Z;
			return Math.Sqrt( dX*dX + dY*dY + dZ*dZ );
		}

		static public XYZ operator+(XYZ p1, XYZ p2)
		{// Vector Add
			return new XYZ( p1.X + p2.X,
				p1.Y + p2.Y,
				p1.Z + p2.Z);
		}
		/// <summary>
		/// Adds s to every component, e.g. (1,2,3) + 1 gives (2,3,4).
		/// </summary>
		static public XYZ	operator+(XYZ p1, double s)
		{// add S to each element of Vector
			return new XYZ(p1.X + s, 
				p1.Y + s,
				p1.Z + s);
		}
	
		static public XYZ	operator-(XYZ p)
		{// return negative (opposite direction)
			return new XYZ( -p.X, -p.Y, -p.Z);
		}
	
		static public XYZ	operator-(XYZ p1, XYZ p2)
		{// Vector subtract
			return p1 + (-p2);
		}
		static public XYZ	operator-(XYZ p1, double s)
		{// subtract S from each element of Vector
			return p1 + (-s);
		}
		static public XYZ	operator*(XYZ p1, double s)
		{// scale vector by S
			return new XYZ(p1.X * s, 
				p1.Y * s,
				p1.Z * s);
		}
		static public XYZ	operator*(double s, XYZ p2)
		{
			return p2 * s;
		}
		/// <summary>
		/// Divides by multiplying by 1/s, so s of 0 gives infinite components, or NaN for
		/// components that are 0.
		/// </summary>
		static public XYZ	operator/(XYZ p1, double s)
		{// inverse scale vector by S
			return p1 * (1.0 / s);
		}
		/// <summary>
		/// Returns degrees from 0 to 180. The cosine is clamped to [-1,1] so that rounding cannot
		/// push Acos outside its domain and give NaN. Example: (1,0,0) and (0,1,0) have dot product
		/// 0, cosine 0, which gives 90 degrees.
		/// </summary>
		static public double Angle(XYZ v1, XYZ v2)
		{
			double cosValue;

			double len1 = v1.Length();
			double len2 = v2.Length();
			// With one zero-length vector the angle is undefined and 0 degrees is returned; with two,
			// 180.
			if (len1 ==0 )
			{
				if (len2>0) cosValue= 1.0;
				else cosValue= -1.0;
			} 
			else if (len2 ==0)
			{
				if (len1>0) cosValue= 1.0;
				else cosValue= -1.0;
			}
			else 
			{
				double modilen=len1 * len2;
				if (modilen == 0.0) cosValue = 1.0;
				else 
				{
					cosValue = v1.DotProduct(v2) / modilen;
					if (cosValue<-1.0 ) cosValue = -1.0;
					else if (cosValue>1.0 ) cosValue = 1.0;
				}
			}
		
			return Math.Acos(cosValue) * 180.0 / Math.PI;
		}
	
		public double DotProduct(XYZ p)
		{// Dot Product (Inner Product)
			return (X * p.X + Y * p.Y + Z * p.Z);
		}
	
		/// <summary>
		/// Example: (1,0,0) crossed with (0,1,0) gives (0,0,1).
		/// </summary>
		XYZ CrossProduct(XYZ p)
		{// Cross Product (Outer Product)
			return new XYZ(Y * p.Z - Z * p.Y,
				Z * p.X - X * p.Z,
				X * p.Y - Y * p.X);
		}

		/// <summary>
		/// The two cross products are the normals of the planes p1-axis1-axis2 and axis1-axis2-p2,
		/// and the result is the angle between them. The sign is made negative when box1 · (axis1 -
		/// p2) is below 0, so the result runs from -180 to 180 degrees.
		/// </summary>
		static public double Dihedral(XYZ p1, XYZ axis1, XYZ axis2, XYZ p2)
		{
			// rotate front
			XYZ p11 = p1 - axis1;
			XYZ p22 = axis2 - axis1;
            XYZ box1 = p11.CrossProduct(p22);

			// rotate rear
			XYZ p33 = axis1 - axis2;
			XYZ p44 = p2 - axis2;
            XYZ box2 = p33.CrossProduct(p44);

			// find the angle between the two normals
			double wdih = Angle(box1, box2);

			// determine sign of dihedral
			if(box1.DotProduct(axis1 - p2) < 0.0)
			{
				wdih = -wdih;
			}
			return wdih;
		}
	}

	/// <summary>
	/// Every bond adds each of its atoms to the other's list, so a bond listed twice gives a
	/// duplicate neighbour. A bond atom that is not in the molecule makes the indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public class AtomNeighbor
	{		
		public AtomNeighbor(Molecule mol)
		{			
			atomneighbors.Clear();
			
            Dictionary<Atom, List<Atom>> dic = new Dictionary<Atom, List<Atom>>();
                        
			for(int i = 0;i<mol.AtomCount;i++)
			{                
				dic.Add(mol.NthAtom(i),new List<Atom>());
			}

            for (int i = 0; i < mol.BondCount; i++)
            {
                Bond b = mol.NthBond(i);
                dic[b.Atom1].Add(b.Atom2);
                dic[b.Atom2].Add(b.Atom1);                    
            }

            Dictionary<Atom, List<Atom>>.Enumerator itor = dic.GetEnumerator();
            while (itor.MoveNext())
            {
                List<Atom> list = itor.Current.Value;
                Atom[] atoms = new Atom[list.Count];
                list.CopyTo(atoms,0);
                atomneighbors.Add(itor.Current.Key, atoms);                  
            }			
        }

		public int Count
		{
			get
			{
				return atomneighbors.Count;
			}
		}

		/// <summary>
		/// An atom without bonds gives an empty array; an atom not in the molecule throws
		/// KeyNotFoundException.
		/// </summary>
		public Atom[] Neighbors(Atom a)
		{
			return atomneighbors[a];
		}		

		Dictionary<Atom, Atom[]> atomneighbors = new Dictionary<Atom, Atom[]>();
	}

	public class ZMatrix
	{
		/// <summary>
		/// Y is negated in place on the molecule's own atoms, and the loop at the end negates it
		/// back, so the internal coordinates come from mirrored geometry. If neither build
		/// succeeds, nodes is emptied and NodeCount is 0.
		/// </summary>
		public ZMatrix(Molecule mol)
		{
			nodes.Clear();

			for(int i=0;i<mol.AtomCount;i++)
			{
				mol.NthAtom(i).Coordinate.Y *= -1.0;
			}

			bool bret = BuildNotReordering(mol);
								
			if(!bret)
			{
				if(bret = BuildReordering(mol,null,true))
				{
					reordered = true;	
				}
			}

			if(bret)
			{
				SetPosition();			
				SetZID();
			}
			else
			{
				nodes.Clear();
			}

			for(int i=0;i<mol.AtomCount;i++)
			{
				mol.NthAtom(i).Coordinate.Y *= -1.0;
			}
		}

		bool reordered = false;

		public bool Reordered
		{
			get
			{
				return reordered;
			}
		}

		void dump()
		{
			foreach(ZNode zn in this.nodes)
			{
				// References that are absent print as ID 0 through AtomID.
				System.Console.WriteLine("{0}-{1}-{2}-{3}\t{4}\t{5}\t{6}\t{7}",AtomID(zn.A),AtomID(zn.BondAtom),AtomID(zn.AngleAtom),AtomID(zn.DihedralAtom),zn.IsSShape,zn.BondLength.ToString("0.0000"),zn.Angle.ToString("000.00"),zn.Dihedral.ToString("000.00"));
			}
		}

		public int NodeCount
		{
			get
			{
				return this.nodes.Count;
			}
		}

		/// <summary>
		/// An index out of range returns null instead of throwing.
		/// </summary>
		public ZNode NthNode(int i)
		{
			if(i<0 || i >= nodes.Count) return null;
			else
				return nodes[i];
		}

        /// <summary>
        /// Keeps neighbours that are already placed (Flag true) and are none of the four excluded
        /// atoms; passing null for an exclusion excludes nothing.
        /// </summary>
        List<Atom> ChooseAtoms(Atom[] src, Atom ex1, Atom ex2, Atom ex3, Atom ex4)
		{					
            List<Atom> ret=new List<Atom>();
			foreach(Atom a in src)
			{
				if(a.Flag && a != ex1 &&  a != ex2 && a != ex3 && a != ex4)
                {
                    ret.Add(a);
                }
			}
			
			return ret;
		}

		protected List<ZNode> nodes = new List<ZNode>();
		/// <summary>
		/// One Z-matrix row: A sits BondLength from BondAtom, makes Angle A-BondAtom-AngleAtom, and
		/// has the torsion Dihedral to DihedralAtom. IsSShape chooses the axis order used for the
		/// dihedral.
		/// </summary>
		public class ZNode
		{
			public ZNode(Atom a,Atom ba,Atom aa,Atom da,bool sshape)
			{
				A = a;
				BondAtom = ba;
				AngleAtom = aa;
				DihedralAtom = da;
				IsSShape = sshape;
			}

			public Atom A;

			public Atom BondAtom; 
			public double BondLength;

			public Atom AngleAtom;
			public double Angle;

			public Atom DihedralAtom;
			public double Dihedral;

			public bool IsSShape = true;

			/// <summary>
			/// Each value is computed only when its reference atoms are set, so the first node gets
			/// none, the second only BondLength, and the third also Angle. Values that are not
			/// computed stay 0.
			/// </summary>
			public void CompInterCoord()
			{
				if(BondAtom != null)
				{
					BondLength = A.Coordinate.DistanceTo(BondAtom.Coordinate);

					if(AngleAtom != null)
					{
						Angle = XYZ.Angle(A.Coordinate - BondAtom.Coordinate, AngleAtom.Coordinate - BondAtom.Coordinate);

						if(DihedralAtom != null)
						{
							if(IsSShape)
							{
								Dihedral = XYZ.Dihedral(A.Coordinate,AngleAtom.Coordinate,BondAtom.Coordinate,DihedralAtom.Coordinate);
							}
							else
							{
								// Y is mirrored while the nodes are built; with the axis atoms in this order the
								// sign is turned back here, as the swapped order above does for the chain.
								Dihedral = -XYZ.Dihedral(A.Coordinate,BondAtom.Coordinate,AngleAtom.Coordinate,DihedralAtom.Coordinate);
							}
						}

					}
				}
			}

			public void ComputeXYZ()
			{
			}
		}

		/// <summary>
		/// Atom i uses the atoms of the previous three nodes as defaults, then picks references
		/// among its already placed neighbours. For i=1 the bond atom is the first such neighbour,
		/// and for i=2 the angle atom is a placed neighbour of the bond atom. Later, if the bond
		/// atom has two or more other placed neighbours, they become the angle and dihedral atoms
		/// and the node is branched; otherwise the dihedral atom is sought one bond further along.
		/// An atom with no placed neighbour hands the whole build to BuildNotReorderingNoBond.
		/// </summary>
		protected bool BuildNotReordering(Molecule mol)
		{
			nodes.Clear();
			if(mol.AtomCount == 0 || mol.BondCount == 0)
			{
				return false;
			}

            // ChooseAtoms treats a set Flag as already placed, so all flags are cleared first.
            mol.SetAtomFlag(false);

			AtomNeighbor neighbors=new AtomNeighbor(mol);

			ZNode zn=null;

			for(int i=0;i<mol.AtomCount;i++)
			{
				Atom a = mol.NthAtom(i); 
				Atom ba = nodes.Count-1 < 0 ? null : nodes[nodes.Count-1].A;
				Atom aa = nodes.Count-2 < 0 ? null : nodes[nodes.Count-2].A;
				Atom da = nodes.Count-3 < 0 ? null : nodes[nodes.Count-3].A;
				bool isBranched=false;
	
				if(i>0)
				{
					List<Atom>connected=ChooseAtoms(neighbors.Neighbors(a), a, null, null, null);

					if(connected.Count == 0)
					{
						return BuildNotReorderingNoBond(mol);
					}
					
					if(i == 1)
					{
						ba = connected[0];
					}
					else
					{
						// If no candidate yields the wanted atoms, ba is left as the last
						// candidate and aa and da keep whatever was set so far.
						foreach(Atom a1 in connected)
						{
							ba = a1;							
                            
							List<Atom>connected1=ChooseAtoms(neighbors.Neighbors(a1), a, ba, null, null);

							if(connected1.Count == 0) continue;

							if(i == 2)
							{								
								aa = connected1[0];
								break;
							}
							else
							{
								if(connected1.Count > 1)
								{
                                    aa = connected1[0];
									da = connected1[1];

									isBranched = true;
									break;
								}
								else
								{
									bool bneedbreak=false;

									foreach(Atom a2 in connected1)
									{
										aa=a2;

										List<Atom>connected2=ChooseAtoms(neighbors.Neighbors(aa), a, ba, aa, da);
										if(connected2.Count > 0)
										{
											da = connected2[0];
											bneedbreak=true;

											break;
										}
									}

									if(bneedbreak)	break;
								}
							}
						}
					}
				}

                zn = new ZNode(a, ba, aa, da, !isBranched);
                nodes.Add(zn);

                a.Flag = true;
			}

			return true;
		}

		/// <summary>
		/// Links each atom to the atoms of the three nodes before it, ignoring bonds; every node is
		/// S-shaped.
		/// </summary>
		protected bool BuildNotReorderingNoBond(Molecule mol)
		{
			nodes.Clear();
			if(mol.AtomCount == 0 || mol.BondCount == 0)
			{
				return false;
			}

			mol.SetAtomFlag(false);

			AtomNeighbor neighbors=new AtomNeighbor(mol);

			ZNode zn=null;

			for(int i=0;i<mol.AtomCount;i++)
			{
				Atom a = mol.NthAtom(i); 
				Atom ba = nodes.Count-1 < 0 ? null : nodes[nodes.Count-1].A;
				Atom aa = nodes.Count-2 < 0 ? null : nodes[nodes.Count-2].A;
				Atom da = nodes.Count-3 < 0 ? null : nodes[nodes.Count-3].A;
				bool isBranched=false;

				zn = new ZNode(a,ba,aa,da,!isBranched);
				nodes.Add(zn);

				a.Flag = true;
			}
			
			return true;
		}
								
		/// <summary>
		/// Starts from the given atom, else the first heavy atom, else atom 0, and grows outward:
		/// each node in turn takes every unused neighbour of its atom as a new node. With
		/// heavyatomfirst, a first pass adds only heavy atoms; when that pass runs out of nodes, i
		/// is reset to 0 and a second pass adds the rest. It succeeds only if every atom got a
		/// node, so an atom that cannot be reached from the start makes it return false.
		/// </summary>
		protected bool BuildReordering(Molecule mol,Atom start, bool heavyatomfirst)
		{
			nodes.Clear();
			if(mol.AtomCount == 0 || mol.BondCount == 0)
			{
				return false;
			}

			AtomNeighbor anb_pos=new AtomNeighbor(mol);

            COEA.Set<Atom> usedatoms = new COEA.Set<Atom>();

            if (start == null)
            {
                for (int i = 0; i < mol.AtomCount; i++)
                {
                    Atom a = mol.NthAtom(i);
                    if (a.IsHeavyAtom())
                    {
                        start = a;
                        break;
                    }
                }

                if (start == null)
                {
                    start = mol.NthAtom(0);
                }
            }

            if (anb_pos.Neighbors(start) == null)
            {
                return false;
            }

            ZNode zn = new ZNode(start,null, null, null,true);
            nodes.Add(zn);

            usedatoms.Add(zn.A);

            for (int i = 0; i < nodes.Count || heavyatomfirst ; i++)
            {
				if(heavyatomfirst && i >= nodes.Count)
				{
					heavyatomfirst = false;
					i = 0;
				}

				ZNode zn1 = nodes[i];
				while ((zn = NextNode(anb_pos, zn1, usedatoms,heavyatomfirst)) != null)
				{
					nodes.Add(zn); 
					usedatoms.Add(zn.A);
				}
			}

            return nodes.Count == mol.AtomCount;
		}
	
		/// <summary>
		/// Used for start nodes without an angle atom. Example: with 2 nodes it compares against
		/// node 1, and with 6 nodes against node 3. Depending on which atom of that node ba
		/// matches, it borrows the node's references as the new node's AngleAtom and DihedralAtom;
		/// if ba matches none of them, it returns null.
		/// </summary>
		ZNode	CreateNode(Atom a, Atom ba)
		{
			if(nodes.Count == 0 || a ==null || ba== null)
			{
				return null;
			}

			Atom bond = null, angle = null;

			bool bSShape = false;

			int index = nodes.Count>=4 ? 3 : nodes.Count-1;

			ZNode	n = nodes[index];

			if(ba == n.A)	// same as last A, it's the bond
			{
				bond = n.BondAtom; 

				if(!n.IsSShape && n.DihedralAtom != null)
				{
					angle = n.DihedralAtom;
				}
				else
				{
					angle = n.AngleAtom;
				}
			}
			else if(ba == n.BondAtom)	// has the same BondAtom, it's the angle
			{
				if(n.DihedralAtom != null)
				{
					bond = n.DihedralAtom; 
					angle = n.AngleAtom;				
				}
				else if(n.AngleAtom != null)
				{
					bond = n.AngleAtom; 
					angle = n.A;				
				}
				else
				{
					bond = n.A; 
				}

				if(angle != null)
				{
					bSShape = true;
				}
			}
			else if(ba == n.AngleAtom)	// opposite side or other atom(if any)
			{
				bond = n.BondAtom; 

				if(n.DihedralAtom != null)
				{
					angle = n.DihedralAtom;	

					if(n.IsSShape)
					{
						bSShape = true;
					}
				}
				else
				{
					angle = n.A;	
				}
			}
			else if(ba == n.DihedralAtom)
			{
				if(n.IsSShape)
				{
					bond = n.AngleAtom;		angle = n.BondAtom;	
				}
				else
				{
					bond = n.BondAtom;
					angle = n.AngleAtom;
				}
			}
			else
			{				
				return null;
			}

			return new ZNode(a,ba,bond,angle,!bSShape);
		}

		int AtomID(Atom a)
		{
			if(a != null)
			{
				return a.ID;
			}

			return 0;
		}

		/// <summary>
		/// Places the first unused neighbour of start.A bonded to start.A, with start's bond atom
		/// as angle atom. The dihedral reference is start's dihedral atom for a branched start that
		/// has one, else start's angle atom. Returns null when no unused neighbour remains, which
		/// ends the caller's loop for that node.
		/// </summary>
		ZNode	NextNode(AtomNeighbor anbr, ZNode start, COEA.Set<Atom> usedatoms,bool heavyatomfirst)
		{ 
			if(start == null || start.A == null)
			{
				return null;			
			}			

			ZNode node = null;

			Atom bondAtom = UnusedBond(start.A,anbr,usedatoms,heavyatomfirst);		

			if(bondAtom != null)
			{
				if(start.AngleAtom != null)
				{
					if(!start.IsSShape && start.DihedralAtom != null)
					{
						node = new ZNode(bondAtom,start.A,start.BondAtom,start.DihedralAtom,true);
					}
					else
					{
						node = new ZNode(bondAtom,start.A,start.BondAtom,start.AngleAtom,true);
					}
				}
				else
				{
					node =  CreateNode(bondAtom,start.A);
				}
			}
		
			return node;
		}
		/// <summary>
		/// Returns the first neighbour not yet used; with heavyatomfirst, atoms that are not heavy
		/// are skipped.
		/// </summary>
		Atom UnusedBond(Atom a, AtomNeighbor anbr, COEA.Set<Atom> usedatoms,bool heavyatomfirst)
		{
			if(a == null)
			{
				return null;
			}

			foreach(Atom atom in anbr.Neighbors(a))
			{
				if(!usedatoms.Contains(atom))
				{
					if(heavyatomfirst && !atom.IsHeavyAtom()) continue;

					return atom;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs while Y is still negated, before the constructor restores it.
		/// </summary>
		protected void SetPosition()
		{
			foreach(ZNode n in nodes)
			{
				n.CompInterCoord();
			}
		}

		/// <summary>
		/// Numbers atoms from 1 in node order, so after a reordering build zID differs from the
		/// atom index.
		/// </summary>
		protected void SetZID()
		{
			int i=0;
			foreach(ZNode n in nodes)
			{
				n.A.zID = ++i;
			}
		}
	}

    /// <summary>
    /// The later names are aliases, so UV equals kUV and Undefined equals kNone.
    /// </summary>
    public enum SpectrumSimulationSpType
    {
        kNone,
        kUV,
        kIR,
        kIRRaman,
        Undefined = kNone, // 009
        UV = kUV, // 009
        IR = kIR, // 009
        Raman = kIRRaman, // 009
    };

    public enum SpectrumSimulationNormalizeTo
    {
        kNothing,
        kMaxPeak,
        kSurface
    };

    public enum SpectrumSimulationEnergyUnits
    {
        kEv,
        kNm,
        kWaveNumber
    };

    public enum SpectrumSimulationFunctionType
    {
        kLorentzian,
        kGaussian
    };

    /// <summary>
    /// Several names share each of the three values; e.g. kNoMove, First and None all equal All,
    /// and Last equals Selected.
    /// </summary>
    public enum MoveAtoms
    {
        All,
        Selected,
        Unselected,
        kNoMove = All, // 004
        kMoveSelected = Selected, // 004
        kMoveUnselected = Unselected, // 004
        First = All, // 004
        Last = Selected, // 004
        kAll = All, // 008
        kSelected = Selected, // 008
        kUnSelected = Unselected, // 008
        None = All, // 009
        NotSelected = Unselected, // 009
        MoveAll = All, // 009
        MoveSelected = Selected, // 009
        MoveUnselected = Unselected, // 009
    };

}
