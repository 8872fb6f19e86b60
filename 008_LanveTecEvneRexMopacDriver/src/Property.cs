/*
 * Defines two properties. pKa adds the pKa keyword to a MOPAC run and turns the output table into
 * a per-atom report, with PM6 set as its Method default in the constructor. CubeGen builds a grid
 * data file from a wave function file inside a given bounding box. It reads every input from named
 * parameters, which must be set before ComputeValue runs. It returns a status string on success or
 * generator failure, and boxed false when the bounds are malformed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;
namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// IProperty class that calculates the pKa for ionizable hydrogen atoms attached to oxygen atoms
	/// </summary>
	class pKa :
		MopacProperty,
		IProperty
	{
		public pKa(Driver driver)
			: base(driver)
		{
			// Replaces the inherited Method default with PM6, but only when the base class has
			// created that parameter.
			IParameter p = parameters.Which("Method");	// The method parameter 
			if (p != null)
				p.Value = "PM6";
		}
		public override string Name { get { return "pKa"; } }
		public override PropertyClass Class { get { return PropertyClass.eThermodynamic; } }
		public string HelpString
		{ get { return "The pKa for ionizable hydrogen atoms attached to oxygen atoms"; } }
		IParameters IProperty.Parameters
		{ get { return base.Parameters; } }

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("pKa");		// Required: 'pKa' keyword to invoke pKa calculation
		}

		/// <summary>
		/// Calculate the ionization / protonation states
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string theLine = "";
			string atom = null;
			string pKval = null;
			if (!TextParser.SearchLine(args.OutStream, "                          pKa for", ref theLine, true))
				return false;
			// Skips three lines after the header to reach the first table row.
			for (int loop = 1; loop <= 3; loop++)
				theLine = args.OutStream.ReadLine();
			bool keepWorking = true;
			SortedDictionary<int, double> pK = new SortedDictionary<int, double>();
			// Reads rows until one lacks a third or fourth word; the third word is the atom number
			// and the fourth is the pKa. A repeated atom number makes SortedDictionary.Add throw.
			while (keepWorking)
			{
				theLine = args.OutStream.ReadLine();
				atom = TextParser.GetNthWord(theLine, 2, ' ');
				pKval = TextParser.GetNthWord(theLine, 3, ' ');
				if (atom == null || pKval == null)
					keepWorking = false;
				else
				{
					pK.Add(System.Convert.ToInt32(atom), System.Convert.ToDouble(pKval));
					keepWorking = true;
				}
			}
			if (pK.Count > 0)
			{
				// Rows come out in ascending atom order. For example, atom 7 with pKa 4.5 prints
				// as ' 7' padded to width 6, followed by '04.500' padded to width 22.
				string caption = "    Atom                pKa\r\n -------------     --------------";
				var k = pK.GetEnumerator();
				while (k.MoveNext())
				{
					int a = k.Current.Key;
					double p = k.Current.Value;
					caption += "\r\n" + a.ToString(" 0").PadLeft(6) + p.ToString("00.000").PadLeft(22);
				}//while (k.MoveNext())
				if (caption != null)
					results.AddMolProperty(Name + " Species", caption, null);
			}//if (pK.Count > 0)
			// Returns true only when at least one row was parsed; an empty table adds no property.
			return pK.Count > 0;
		}
	}

	/// <summary>
	/// Generates grid data files from molecular wave function files.
	/// </summary>
	class CubeGen :
		MpcProperty,
		IProperty
	{
		public CubeGen(Driver driver)
			: base(driver)
		{
			parameters.Add(new Parameter("checkpoint", null, null));
			parameters.Add(new Parameter("output", null, null));
			parameters.Add(new Parameter("kind", null, null));
			parameters.Add(new Parameter("flag", null, null));
			parameters.Add(new Parameter("Bounds", null, null));
		}
		public string HelpString
		{ get { return null; } }
		public override string Name { get { return "CUBEGEN-MOPAC"; } }
		public override PropertyClass Class
		{ get { return PropertyClass.eProperties; } }
		IParameters IProperty.Parameters
		{ get { return base.Parameters; } }

		#region IExecutable Members

		public override Object ComputeValue(IAppAgent appAgent)
		{
			// Get all the Parameters .
			string checkpoint = parameters.Which("checkpoint").Value as string;
			string output = parameters.Which("output").Value as string;
			string kind = parameters.Which("kind").Value as string;
			string flag = parameters.Which("flag").Value as string;

			// Without an output path, a random file name in the temp folder is used. Any existing
			// file at the path is deleted first, so the existence check below reflects this run
			// only.
			if (output == null)
				output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			TDriver.DeleteFile(output);

			// Bounds has the form 'minX,minY,minZ~maxX,maxY,maxZ'. A wrong field count, or a box
			// whose extent on any axis is zero or negative, returns boxed false rather than a
			// status string.
			string[] bounds = TextParser.Split(parameters.Which("Bounds").Value.ToString(), '~');

			if (bounds.Length != 2)
				return false;

			string[] mins = TextParser.Split(bounds[0], ',');
			string[] maxs = TextParser.Split(bounds[1], ',');

			if (mins.Length != 3 || maxs.Length != 3)
				return false;

			double minX = TextParser.ToDouble(mins[0]);
			double minY = TextParser.ToDouble(mins[1]);
			double minZ = TextParser.ToDouble(mins[2]);
			double maxX = TextParser.ToDouble(maxs[0]);
			double maxY = TextParser.ToDouble(maxs[1]);
			double maxZ = TextParser.ToDouble(maxs[2]);

			if (Math.Min(Math.Min(maxX - minX, maxY - minY), maxZ - minZ) <= 0)
				return false;

			TProperty.CubeGenerator.BasisType type = TProperty.CubeGenerator.BasisType.slater;

			// d holds the box size and s its minimum corner, both scaled by the same factor. For
			// example, bounds 0,0,0~1,2,3 give d = (1.8897, 3.7795, 5.6692) and s = (0, 0, 0).
			XYZ d = new XYZ(
				(maxX - minX) * 1.889725989,
				(maxY - minY) * 1.889725989,
				(maxZ - minZ) * 1.889725989);
			XYZ s = new XYZ(
				minX * 1.889725989,
				minY * 1.889725989,
				minZ * 1.889725989);
			// The resolution is the first word of flag and the orbital the text after the last '='
			// in kind; both must be integers or Convert throws.
			int resolution = Convert.ToInt32(TextParser.GetNthWord(flag, 0, ' '));
			int orbital = Convert.ToInt32(TextParser.GetLastWord(kind, '='));
			TProperty.CubeGenerator cubeGenerator = new TProperty.CubeGenerator(type, s, d);
			// Success needs Generate to return true and the output file to exist. The caller gets
			// the path after the SUCCEED: prefix.
			if (!cubeGenerator.Generate(orbital, checkpoint, output, resolution))
				return "Failed";
			if (!System.IO.File.Exists(output))
				return "Failed";
			return "SUCCEED:" + output;
		}
		#endregion
	}
}
