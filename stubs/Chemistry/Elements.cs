// STAND-IN support: the element table of the small chemistry model that the stand-ins for the
// maker's components (ChemDraw control, ChemFinder, MolServer, CoreChemistry, the native libraries
// behind 007's Module1 and 003's ChemScriptPINVOKE) share. Standard atomic weights, the
// monoisotopic mass of the commonest isotope where known, and the usual valences.
using System.Collections.Generic;

namespace Stubs.Chemistry
{
	public class Element
	{
		public string Symbol;
		public double Weight;
		public double Monoisotopic;
		public int[] Valences;

		static readonly Dictionary<string, Element> table = new Dictionary<string, Element>();

		static void Add(string symbol, double weight, double mono, params int[] valences)
		{
			table[symbol] = new Element { Symbol = symbol, Weight = weight, Monoisotopic = mono > 0 ? mono : weight, Valences = valences };
		}

		static Element()
		{
			Add("H", 1.008, 1.007825, 1); Add("He", 4.0026, 0); Add("Li", 6.94, 0); Add("Be", 9.0122, 0);
			Add("B", 10.81, 11.009305, 3); Add("C", 12.011, 12.0, 4); Add("N", 14.007, 14.003074, 3, 5);
			Add("O", 15.999, 15.994915, 2); Add("F", 18.998, 18.998403, 1); Add("Ne", 20.180, 0);
			Add("Na", 22.990, 22.989770); Add("Mg", 24.305, 0); Add("Al", 26.982, 0); Add("Si", 28.085, 27.976927, 4);
			Add("P", 30.974, 30.973762, 3, 5); Add("S", 32.06, 31.972071, 2, 4, 6); Add("Cl", 35.45, 34.968853, 1);
			Add("Ar", 39.948, 0); Add("K", 39.098, 38.963707); Add("Ca", 40.078, 0); Add("Sc", 44.956, 0);
			Add("Ti", 47.867, 0); Add("V", 50.942, 0); Add("Cr", 51.996, 0); Add("Mn", 54.938, 0); Add("Fe", 55.845, 0);
			Add("Co", 58.933, 0); Add("Ni", 58.693, 0); Add("Cu", 63.546, 0); Add("Zn", 65.38, 0); Add("Ga", 69.723, 0);
			Add("Ge", 72.630, 0); Add("As", 74.922, 0, 3, 5); Add("Se", 78.971, 79.916522, 2, 4, 6);
			Add("Br", 79.904, 78.918338, 1); Add("Kr", 83.798, 0); Add("Rb", 85.468, 0); Add("Sr", 87.62, 0);
			Add("Y", 88.906, 0); Add("Zr", 91.224, 0); Add("Nb", 92.906, 0); Add("Mo", 95.95, 0); Add("Tc", 98, 0);
			Add("Ru", 101.07, 0); Add("Rh", 102.91, 0); Add("Pd", 106.42, 0); Add("Ag", 107.87, 0); Add("Cd", 112.41, 0);
			Add("In", 114.82, 0); Add("Sn", 118.71, 0); Add("Sb", 121.76, 0); Add("Te", 127.60, 0, 2, 4, 6);
			Add("I", 126.90, 126.904473, 1); Add("Xe", 131.29, 0); Add("Cs", 132.91, 0); Add("Ba", 137.33, 0);
			Add("Pt", 195.08, 0); Add("Au", 196.97, 0); Add("Hg", 200.59, 0); Add("Tl", 204.38, 0); Add("Pb", 207.2, 0);
			Add("Bi", 208.98, 0); Add("U", 238.03, 0);
		}

		/// <summary> The element of that symbol, or null (R-groups, pseudo atoms, unknown symbols). </summary>
		public static Element Get(string symbol)
		{
			Element e;
			return symbol != null && table.TryGetValue(symbol, out e) ? e : null;
		}
	}
}
