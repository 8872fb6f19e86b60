/*
 * Requests a Volume job and reads the molar volume back from the output, in bohr**3/mol.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class MolecularVolume : GaussianProperty, IProperty
	{
		public MolecularVolume(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Molecular Volume";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Molecular; }
		}

		public override string Unit
		{
			get { return "bohr**3/mol";}
		}

		public string HelpString
		{
			get { return "Return molecular volume.";}
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Volume");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
            // RLineReader needs the underlying FileStream, so an output reader over any other
            // stream type gives false.
            FileStream fileStream = args.OutStream.BaseStream as FileStream;
            if (fileStream == null)
                return false;
            
			string line = "";
			RLineReader rr = new RLineReader(fileStream);
			
			string str = "Molar volume";
			if (rr.SearchLine(str, ref line))
			{
				// For a line such as Molar volume = 512.3 bohr**3/mol, the text after = is trimmed
				// and its first word, 512.3, is stored. The method returns true even when the line
				// is not found.
				int i = line.IndexOf('=');
				if (i >= 0) 
				{
					line = line.Substring(i+1).Trim();
					line = TextParser.GetNthWord(line, 0, ' ');
					results.AddMolProperty(TagName, line, "bohr**3/mol");
				}
			}

			return true;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}
}
