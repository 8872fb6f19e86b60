/*
 * Five FreqProperty results read from the thermochemistry part of the frequency output.
 * ThermodynamicEnergy, HeatCapacity and Entropy all search the same E (Thermal), CV, S header and
 * take one column of the Total row below it. They differ only in the index they pick and their
 * unit. ZeroPointEnery converts the zero-point correction from Hartree to Kcal/Mol, and
 * MolecularMass stores the mass with the unit printed beside it.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class ThermodynamicEnergy : FreqProperty, IProperty
	{
		public ThermodynamicEnergy(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Thermodynamic Energy";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Thermodynamic; }
		}

		public override string Unit
		{
			get { return "Kcal/Mol";}
		}

		public string HelpString
		{
			get { return "Return thermodynamic energy.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string line = "";

			// The search text keeps the header's column spacing, so it matches only the header
			// line as printed.
			string str = "E (Thermal)             CV                S";
			if (TextParser.SearchLine(args.OutStream, str, ref line, true))
			{
				// The line right after the header is skipped; the next one has to be the Total
				// row.
				line = args.OutStream.ReadLine();
				line = args.OutStream.ReadLine();
				string[] energyItems = TextParser.Split(line, ' ');
				// Exactly four words are needed: Total, then E, CV and S. For Total 25.3 10.1 60.2
				// this class stores 25.3, HeatCapacity 10.1 and Entropy 60.2.
				if (energyItems != null && energyItems.Length == 4 && energyItems[0] == "Total")
				{
					results.AddMolProperty(TagName, energyItems[1], Unit);
					return true;
				}
			}

			return false;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class HeatCapacity : FreqProperty, IProperty
	{
		public HeatCapacity(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Heat Capacity";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Thermodynamic; }
		}

		public override string Unit
		{
			get { return "Cal/Mol-Kelvin";}
		}

		public string HelpString
		{
			get { return "Return heat capacity.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string line = "";

			string str = "E (Thermal)             CV                S";
			if (TextParser.SearchLine(args.OutStream, str, ref line, true))
			{
				line = args.OutStream.ReadLine();
				line = args.OutStream.ReadLine();
				string[] energyItems = TextParser.Split(line, ' ');
				if (energyItems != null && energyItems.Length == 4 && energyItems[0] == "Total")
				{
					// Index 2 is the CV column of the same Total row that ThermodynamicEnergy
					// reads.
					results.AddMolProperty(TagName, energyItems[2], "Cal/Mol-Kelvin");
					return true;
				}
			}

			return false;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class Entropy : FreqProperty, IProperty
	{
		public Entropy(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Entropy";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Thermodynamic; }
		}

		public override string Unit
		{
			get { return "Cal/Mol-Kelvin";}
		}

		public string HelpString
		{
			get { return "Return entropy.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string line = "";

			string str = "E (Thermal)             CV                S";
			if (TextParser.SearchLine(args.OutStream, str, ref line, true))
			{
				line = args.OutStream.ReadLine();
				line = args.OutStream.ReadLine();
				string[] energyItems = TextParser.Split(line, ' ');
				if (energyItems != null && energyItems.Length == 4 && energyItems[0] == "Total")
				{
					// Index 3 is the S column; a row with more or fewer than four words gives
					// false.
					results.AddMolProperty(TagName, energyItems[3], "Cal/Mol-Kelvin");
					return true;
				}
			}

			return false;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class ZeroPointEnery : FreqProperty, IProperty
	{
		public ZeroPointEnery(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Zero-Point Energy";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Thermodynamic; }
		}

		public override string Unit
		{
			get { return "Kcal/Mol";}
		}

		public string HelpString
		{
			get { return "Return zero-point energy.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string line = TextParser.ReadEqualValue(args.OutStream, "Zero-point correction");
            if (line != null)
			{ // unit of line is Hartree/particle
				double value = TextParser.ToDouble(TextParser.GetNthWord(line, 0, ' '));
				// Zero covers a missing or unparsable number as well and gives false. Otherwise
				// 0.021 Hartree becomes 0.021 times kHartree_KCalMol, written with up to six
				// decimals.
				if (value != 0.0)
				{
					value *= TextParser.kHartree_KCalMol;
					results.AddMolProperty(TagName, value.ToString("0.######"), Unit);
					return true;
				}
			}

			return false;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class MolecularMass : FreqProperty, IProperty
	{
		public MolecularMass(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Molecular Mass";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Thermodynamic; }
		}

		public override string Unit
		{
			get { return "au.";}
		}

		public string HelpString
		{
			get { return "Return molecular mass.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string line = "";
			string str = "Molecular mass:";
			if (TextParser.SearchLine(args.OutStream, str, ref line, true))
			{
				int i = line.IndexOf(':');
				// i > 0 also rejects a colon at the very start. For Molecular mass: 18.01056 amu.
				// the words 18.01056 and amu. are stored as value and unit, so the unit comes from
				// the file, not from Unit.
				if (i > 0)
				{
					line = line.Substring(i+1).Trim();
					string[] item = TextParser.Split(line, ' ');
					if (item != null && item.Length == 2)
					{
						results.AddMolProperty(TagName, item[0], item[1]);
						return true;
					}
				}
			}

			return false;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}
}
