/*
 * Geometry optimisation properties that request an Opt job and read the optimised structure back.
 * Reader needs the formatted checkpoint stream and takes the total energy and final Cartesian
 * coordinates from it. It does so only after the main output confirms the optimisation completed.
 * OptimizeToTS reuses all of this and only adds transition-state options to the Opt keyword.
 */
using System;
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class Minimization : GaussianProperty, IProperty
	{
		public Minimization(Driver driver): base(driver) {}

		public override string Name
		{
			get { return TDriver.kMinimization;}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Geometry; }
		}

		public virtual string HelpString
		{
			get { return "Minimize a molecule to get its optimized 3D coordinates.";}
		}

		protected override string TypeString()
		{
			return "Opt";
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Opt");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			if (args.FChkStream == null)
			{
				return false;
			}

			bool ok = false;
			string line = null;
			// Both fchk reads share one StreamReader, so the energy is searched first and the
			// coordinate search goes on from the reader's position after it.
			double e = ReadFchkEnergy(args.FChkStream);
			if (TextParser.SearchLine(args.OutStream, "Optimization completed.", ref line))
			{
				ok = ReadFchkCoord(args.FChkStream, results);
				// A zero energy also stands for Total Energy not found; dividing by
				// kHartree_KCalMol undoes the scaling in ReadFchkEnergy, so a file value of -1.5
				// is shown as -1.5 Hartrees.
				if (ok && e != 0.0)
				{
					double hartrees = e/TextParser.kHartree_KCalMol;
					results.AddMessage("Finished @ Energy = " +
						e.ToString("0.##") + " Kcal/Mol (" + hartrees.ToString("0.######") + " Hartrees)");
				}
			}

			return ok;
		}

		public static bool ReadFchkCoord(StreamReader sr, CEXML result)
		{
			string line = "";
			if (TextParser.SearchLine(sr, "Current cartesian coordinates", ref line, true))
			{
				string all = null;
				// Each data line begins with a space, so appending lines with no separator still
				// keeps numbers apart; the first line not starting with a space ends the block.
				while (line != null)
				{
					line = sr.ReadLine();
					if (line == null || line.Length == 0 || line[0] != ' ')
						break;

					all += line;
				}

				string[] coord = TextParser.Split(all, ' ');
				// Values come as x, y, z triples, each multiplied by kBohrRadius; 6 values give
				// atoms 1 and 2, and a count not divisible by 3 adds no atoms and returns false.
				if (coord.Length %3 == 0)
				{
				    int count = coord.Length/3;
					for (int i=0; i <count; ++i)
					{
						result.AddAtom(i+1, TextParser.ToDouble(coord[i*3])*TextParser.kBohrRadius, TextParser.ToDouble(coord[i*3+1])*TextParser.kBohrRadius, TextParser.ToDouble(coord[i*3+2])*TextParser.kBohrRadius, null, null);
					}
					return true;
				}
			}

			return false;
		}

		public static double ReadFchkEnergy(StreamReader sr)
		{
			string line = "";
			if (TextParser.SearchLine(sr, "Total Energy", ref line))
			{
				// The number is the last word of the line; it is returned multiplied by
				// kHartree_KCalMol, or 0 when the line is absent.
				line = TextParser.GetLastWord(line.Trim(), ' ');
				return TextParser.ToDouble(line) * TextParser.kHartree_KCalMol;
			}

			return 0.0f;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class OptimizeToTS : Minimization
	{
		public OptimizeToTS(Driver driver): base(driver) {}

		public override string Name
		{
			get { return TDriver.kOptimizeToTransitionState; }
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Geometry; }
		}

		public override string HelpString
		{
			get { return "Optimize To Transition State."; }
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			// kg["Opt"] relies on base.AddKeywords having just created the Opt keyword.
			Keyword opt = kg["Opt"];
			opt.Add("TS");
			opt.Add("CalcAll");
			opt.Add("noeigentest");
		}
	}
}
