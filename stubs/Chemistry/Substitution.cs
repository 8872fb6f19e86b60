// STAND-IN support: R-group substitution in the small chemistry model shared by the stand-ins for
// the maker's components, the inverse of RGroups.Decompose: a generic structure's R atoms are
// replaced by the substituents found for their R numbers, each group bonded where its R atom was
// and turned to point away from the atom that carried it. A hydrogen substituent leaves the place
// to the implicit hydrogens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Chemistry
{
	public static class Substitution
	{
		/// <summary> The generic molecule with each R atom replaced by groups[its number]; null when a number has no group. </summary>
		public static Molecule Build(Molecule generic, IDictionary<int, Substituent> groups)
		{
			var built = new Molecule { Name = generic.Name };
			built.Atoms.AddRange(generic.Atoms.Select(a => new Atom { Symbol = a.Symbol, X = a.X, Y = a.Y, Z = a.Z, Charge = a.Charge, MassDiff = a.MassDiff, RGroup = a.RGroup }));
			built.Bonds.AddRange(generic.Bonds.Select(b => new Bond { A1 = b.A1, A2 = b.A2, Order = b.Order, Stereo = b.Stereo }));
			foreach (int r in Enumerable.Range(0, generic.Atoms.Count).Where(i => generic.Atoms[i].IsRGroup))
			{
				Substituent group;
				if (!groups.TryGetValue(RGroups.Number(generic.Atoms[r]), out group))
					return null;
				Bond link = built.Bonds.FirstOrDefault(b => b.A1 == r || b.A2 == r);
				if (link == null || (group.Fragment.Atoms.Count == 1 && group.Fragment.Atoms[0].Symbol == "H"))
					continue;
				int carrier = link.A1 == r ? link.A2 : link.A1, offset = built.Atoms.Count;
				Atom at = built.Atoms[r], from = built.Atoms[carrier], attachment = group.Fragment.Atoms[group.Attachment];
				// Turned about its attachment atom so that its atoms lie on the far side of the carrier.
				double cx = group.Fragment.Atoms.Average(a => a.X) - attachment.X, cy = group.Fragment.Atoms.Average(a => a.Y) - attachment.Y;
				double turn = cx == 0 && cy == 0 ? 0 : Math.Atan2(at.Y - from.Y, at.X - from.X) - Math.Atan2(cy, cx);
				foreach (Atom a in group.Fragment.Atoms)
				{
					double dx = a.X - attachment.X, dy = a.Y - attachment.Y;
					built.Atoms.Add(new Atom { Symbol = a.Symbol, Charge = a.Charge, MassDiff = a.MassDiff, X = at.X + dx * Math.Cos(turn) - dy * Math.Sin(turn), Y = at.Y + dx * Math.Sin(turn) + dy * Math.Cos(turn) });
				}
				built.Bonds.AddRange(group.Fragment.Bonds.Select(b => new Bond { A1 = b.A1 + offset, A2 = b.A2 + offset, Order = b.Order, Stereo = b.Stereo }));
				built.Bonds.Add(new Bond { A1 = carrier, A2 = offset + group.Attachment, Order = link.Order });
			}
			// The R atoms go, and the indexes of the atoms after each close up.
			List<int> kept = Enumerable.Range(0, built.Atoms.Count).Where(i => i >= generic.Atoms.Count || !generic.Atoms[i].IsRGroup).ToList();
			built.Bonds = built.Bonds.Where(b => kept.Contains(b.A1) && kept.Contains(b.A2)).Select(b => new Bond { A1 = kept.IndexOf(b.A1), A2 = kept.IndexOf(b.A2), Order = b.Order, Stereo = b.Stereo }).ToList();
			built.Atoms = kept.Select(i => built.Atoms[i]).ToList();
			return built;
		}
	}
}
