// STAND-IN for the maker's CoreChemistry property engines (LanveTec.EvneRex.Interop.CoreChemistry).
// They are not those engines: InitMol reads the atoms and bonds of the CEXML into the shared
// chemistry model (stubs/Chemistry), and each property is computed from that graph where the model
// can: formula, weights, formal charge, and the graph indices of TopologicalClass (over the
// hydrogen-suppressed graph: distances, degrees, connectivity, rotatable bonds, connected
// components as clusters). Surface, volume, shape, thermodynamic, solubility and partition
// estimates need models this stand-in does not have: they are 0 (PrincipalMoment ""), and the
// MolNet engine reports itself not available. InitMol returns 0 when the structure was read, 1
// when it was not.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Chemistry;

namespace LanveTec.EvneRex.Interop.CoreChemistry
{
	public abstract class CoreEngine
	{
		protected Molecule Mol = new Molecule();

		public int InitMol(string cexml)
		{
			try
			{
				Mol = MolText.FromCexml(cexml);
				return 0;
			}
			catch (System.Xml.XmlException)
			{
				Mol = new Molecule();
				return 1;
			}
		}
	}

	public class CChemPropStdClass : CoreEngine
	{
		public double ConnollyAccessibleArea { get { return 0; } }
		public double ConnollyMolecularArea { get { return 0; } }
		public double ConnollyProbeRadius { get { return 0; } }
		public double ConnollySolventExcludedVolume { get { return 0; } }
		public double ExactMass { get { return Mol.ExactMass; } }
		public int FormalCharge { get { return Mol.TotalCharge; } }
		public double Mass { get { return Mol.Weight; } }
		public string MolFormula { get { return Mol.Formula(null); } }
		public double MolWeight { get { return Mol.Weight; } }
		public double Ovality { get { return 0; } }
		public string PrincipalMoment { get { return ""; } }
	}

	public class CChemPropProClass : CoreEngine
	{
		public double BoilingPoint { get { return 0; } }
		public double CriticalPressure { get { return 0; } }
		public double CriticalTemperature { get { return 0; } }
		public double CriticalVolume { get { return 0; } }
		public double GibbsFreeEnergy { get { return 0; } }
		public double HeatOfFormation { get { return 0; } }
		public double HenryLawConstant { get { return 0; } }
		public double IdealGasThermalCapacity { get { return 0; } }
		public double LogP { get { return 0; } }
		public double MeltingPoint { get { return 0; } }
		public double MolRefractivity { get { return 0; } }
		public double VaporPressure { get { return 0; } }
		public double WaterSolubility { get { return 0; } }
	}

	public class CLogPClass : CoreEngine
	{
		public double MolRefractivity { get { return 0; } }
		public double PartitionCoefficient { get { return 0; } }
	}

	public class CMolNetClass : CoreEngine
	{
		public bool Available()
		{
			return false;
		}

		public double LogP { get { return 0; } }
		public double LogS { get { return 0; } }
		public string PKa { get { return ""; } }
	}

	public class TopologicalClass : CoreEngine
	{
		List<int> Heavy { get { return Enumerable.Range(0, Mol.Atoms.Count).Where(i => Mol.Atoms[i].Symbol != "H").ToList(); } }

		int Degree(int i)
		{
			return Mol.Neighbours(i).Count(n => Mol.Atoms[n].Symbol != "H");
		}

		/// <summary> Valence degree: bonds to heavy atoms counted by order, i.e. valence less hydrogens. </summary>
		double ValenceDegree(int i)
		{
			return Mol.Bonds.Where(b => (b.A1 == i || b.A2 == i) && Mol.Atoms[b.A1 == i ? b.A2 : b.A1].Symbol != "H").Sum(b => b.Order == 4 ? 1.5 : b.Order);
		}

		/// <summary> Shortest path lengths between heavy atoms; -1 between atoms of different components. </summary>
		Dictionary<int, Dictionary<int, int>> Distances()
		{
			var all = new Dictionary<int, Dictionary<int, int>>();
			foreach (int start in Heavy)
			{
				var d = new Dictionary<int, int> { { start, 0 } };
				var queue = new Queue<int>(new[] { start });
				while (queue.Count > 0)
				{
					int a = queue.Dequeue();
					foreach (int n in Mol.Neighbours(a).Where(n => Mol.Atoms[n].Symbol != "H" && !d.ContainsKey(n)))
					{
						d[n] = d[a] + 1;
						queue.Enqueue(n);
					}
				}
				all[start] = d;
			}
			return all;
		}

		IEnumerable<int> Eccentricities { get { return Distances().Values.Select(d => d.Values.Max()); } }

		IEnumerable<Bond> HeavyBonds { get { return Mol.Bonds.Where(b => Mol.Atoms[b.A1].Symbol != "H" && Mol.Atoms[b.A2].Symbol != "H"); } }

		/// <summary> Balaban's J: bonds/(cycles+1) times the sum over bonds of 1/sqrt(product of distance sums). </summary>
		public int BalabanIndex
		{
			get
			{
				var dist = Distances();
				int bonds = HeavyBonds.Count(), cycles = bonds - Heavy.Count + ClusterCount;
				double sum = HeavyBonds.Sum(b => 1.0 / Math.Sqrt((double)dist[b.A1].Values.Sum() * dist[b.A2].Values.Sum()));
				return bonds == 0 ? 0 : (int)Math.Round(bonds / (cycles + 1.0) * sum);
			}
		}

		public int ClusterCount { get { return Distances().Values.Select(d => d.Keys.Min()).Distinct().Count(); } }

		public int Diameter { get { return Heavy.Count == 0 ? 0 : Eccentricities.Max(); } }

		public int Radius { get { return Heavy.Count == 0 ? 0 : Eccentricities.Min(); } }

		/// <summary> Schultz's index: the sum of (adjacency + distance) times the degree vector. </summary>
		public int MolecularTopologicalIndex
		{
			get
			{
				var dist = Distances();
				return Heavy.Sum(i => Heavy.Sum(j => ((Mol.BondBetween(i, j) != null ? 1 : 0) + (dist[i].ContainsKey(j) ? dist[i][j] : 0)) * Degree(j)));
			}
		}

		/// <summary> Single bonds outside rings between two atoms that each have another heavy neighbour. </summary>
		public int NumRotatableBonds
		{
			get
			{
				return HeavyBonds.Count(b => b.Order == 1 && Degree(b.A1) > 1 && Degree(b.A2) > 1 && !InRing(b));
			}
		}

		bool InRing(Bond bond)
		{
			var seen = new HashSet<int> { bond.A1 };
			var stack = new Stack<int>(new[] { bond.A1 });
			while (stack.Count > 0)
			{
				int a = stack.Pop();
				foreach (int n in Mol.Neighbours(a).Where(n => !seen.Contains(n) && Mol.BondBetween(a, n) != bond))
				{
					if (n == bond.A2)
						return true;
					seen.Add(n);
					stack.Push(n);
				}
			}
			return false;
		}

		public double PolarSurfaceArea { get { return 0; } }

		public double ShapeAttribute { get { return 0; } }

		/// <summary> (diameter - radius) / radius. </summary>
		public int ShapeCoefficient { get { return Radius == 0 ? 0 : (Diameter - Radius) / Radius; } }

		public int SumOfDegrees { get { return Heavy.Sum(i => Degree(i)); } }

		public double SumOfValenceDegrees { get { return Heavy.Sum(i => ValenceDegree(i)); } }

		/// <summary> 1/sqrt of the product of all heavy-atom degrees. </summary>
		public double TotalConnectivity { get { return Heavy.Count == 0 ? 0 : 1.0 / Math.Sqrt(Heavy.Aggregate(1.0, (p, i) => p * Degree(i))); } }

		public double TotalValenceConnectivity { get { return Heavy.Count == 0 ? 0 : 1.0 / Math.Sqrt(Heavy.Aggregate(1.0, (p, i) => p * ValenceDegree(i))); } }

		/// <summary> Sum of the shortest path lengths over all pairs of heavy atoms. </summary>
		public int WienerIndex { get { return Distances().Values.Sum(d => d.Values.Sum()) / 2; } }
	}
}
