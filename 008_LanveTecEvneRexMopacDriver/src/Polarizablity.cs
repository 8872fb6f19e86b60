/*
 * Parses the MOPAC static field polarizability report into one text property. The reader finds the
 * static field section, then repeats three times: find an ALPHA AT heading, skip fixed counts of
 * lines, and pick the diagonal alpha, beta and gamma values by token position. A missing heading
 * or a row with the wrong token count returns false before anything is stored; only a complete
 * parse adds the text under TagName.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.MopacDriver
{
	internal class Polarizablity : MopacProperty, IProperty
	{
		public Polarizablity(Driver driver) : base(driver){	}
		#region IProperty Members
		public override string Name
		{
			get { return "Polarizablity"; }
		}
		public override COEA.PropertyClass Class
		{
			get
			{
				return COEA.PropertyClass.Polarizability;
			}
		}

		public string HelpString
		{
			get
			{
				return "A report of polarizabilities of a molecule.";
			}
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("POLAR");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool b;
			string line = "";
			string prop = "";

			if (!TextParser.SearchLine(args.OutStream, "CALCULATION OF STATIC FIELD QUANTITIES", ref line, true))
				return false;
			for (int i = 0; i < 3; i++)
			{
				line = "";
				// Each pass starts at the next such heading, which is cleared of plus signs and
				// relabelled to make the block title.
				b = TextParser.SearchLine(args.OutStream, "+++++ ALPHA AT", ref line);
				if (!b)
					return false;
				line = line.Replace('+', ' ');
				line = line.Replace("ALPHA", "ALPHA, BETA, GAMMA");
				if(prop.Length > 0) prop += "\r\n";
				prop += line.Trim() + "\r\n----------------------------------------";

				for (int j = 0; j < 4; j++)
					args.OutStream.ReadLine();

				for (int j = 0; j < 3; j++)
				{
					line = args.OutStream.ReadLine();
					String[] vals = TextParser.Split(line, ' ');
					if (vals == null || vals.Length != 4)
						return false;
					// Each row holds its label and then three values, so the diagonal element of
					// row j is token j+1.
					char xyz = (j == 0) ? 'X' : (j == 1) ? 'Y' : 'Z';
					prop += "\r\nAlpha(" + xyz + "," + xyz + ") = " + vals[j + 1] + " au";
				}
				for (int j = 0; j < 7; j++)
					args.OutStream.ReadLine();

				for (int j = 0; j < 3; j++)
				{
					line = args.OutStream.ReadLine();
					String[] vals = TextParser.Split(line, ' ');
					if (vals == null || vals.Length != 7)
						return false;
					char xyz = (j == 0) ? 'X' : (j == 1) ? 'Y' : 'Z';
					// The token index is 1, 3 and 6 for rows X, Y and Z; for example, j = 2 gives
					// 2*2 + 2.
					prop += "\r\nBeta(" + xyz + "," + xyz + "," + xyz + ") = " + vals[(j * 2) + ((j == 2) ? 2 : 1)] + "au";
				}
				line = "";
				if (!TextParser.SearchLine(args.OutStream, "GAMMA(X,X,X,X)", ref line))
					return false;
				for(int j = 0; j < 3; j++)
				{
					String[] vals = TextParser.Split(line, ' ');
					if (vals == null || vals.Length != 3)
						return false;
					prop += "\r\n" + vals[0] + " " + vals[1] + " " + vals[2] + "au";
					line = args.OutStream.ReadLine();
				}
				prop += "\r\n";
			}
			results.AddMolProperty(this.TagName, prop, "");

			return true;
		}

		#endregion

		#region IProperty Members

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}
}
