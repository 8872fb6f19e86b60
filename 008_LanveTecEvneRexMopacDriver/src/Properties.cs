/*
 * Defines three MOPAC job properties: a polarizability report, a geometry minimization and an ESP
 * grid surface. Each one calls the base class's AddKeywords first and then adds or removes its own
 * keywords. Later, its Reader reads the run's output or grid stream and stores what it finds in
 * the CEXML results. Each reader only moves forward through its stream, so the sections must
 * appear in the order they are searched, and a missing or malformed section usually makes the
 * reader return false. Minimization also takes its optimizer choice and GNORM from parameters
 * built in its constructor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// IProperty class that computes molecular polarizability
	/// </summary>
	class Polarizability :
		MopacProperty,
		IProperty
	{
		public Polarizability(Driver driver)
			: base(driver)
		{
		}
		public override string Name
		{
			get { return "Polarizability"; }
		}
		public override PropertyClass Class
		{
			get { return PropertyClass.ePhysical; }
		}
		public string HelpString
		{
			get { return "A report of polarizabilities of a molecule."; }
		}
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("POLAR");	//Required: 'POLAR' keyword needs to be given for polarizability calculation
		}
		/// <summary>
		/// Parse out the polarizabilities
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string theLine = "";
			string polsummary = "";

			if (!TextParser.SearchLine(args.OutStream, "CALCULATION OF STATIC FIELD QUANTITIES", ref theLine, true))
				return false;
			// Makes three passes, one per ALPHA AT block. Each pass appends a header line, a
			// divider, three diagonal alpha values, three diagonal beta values and three gamma
			// lines.
			for (int i = 0; i < 3; i++)
			{
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "+++++ ALPHA AT", ref theLine))
					return false;
				//32   +   0.00000 -  -0.00000 +   0.00000 =  32+   0.00000 -  -0.00000 +   0.00000  +     0.00000
				theLine = theLine.Replace('+', ' ');
				//32   +   0.00000     -  -0.00000    +   0.00000   =  32  +   0.00000     -  -0.00000    +   0.00000
				// 32    0.00000   -   -0.00000    =  32   0.00000  -  -0.00000      0.00000
				theLine = theLine.Replace("ALPHA", "ALPHA, BETA, GAMMA");

				// The previous block already ends with a line break, so this extra break leaves a
				// blank line between blocks.
				if (polsummary.Length > 0)
					polsummary += "\r\n";
				polsummary += theLine.Trim() + "\r\n----------------------------------------";

				// Skips four lines between the header and the alpha rows. This count and the later
				// ones are fixed offsets into the output layout.
				for (int j = 0; j < 4; j++)
					args.OutStream.ReadLine();

				for (int j = 0; j < 3; j++)
				{
					theLine = args.OutStream.ReadLine();
					string[] comps = TextParser.Split(theLine, ' ');
					// Each alpha row must split into exactly four fields, a label and three
					// columns. The diagonal element of row j is column j+1.
					if (comps == null || comps.Length != 4)
						return false;
					char indx = (j == 0 ? 'X' : (j == 1 ? 'Y' : 'Z'));
					polsummary += "\r\nAlpha(" + indx + "," + indx + ") = " + comps[j + 1] + " au";
				}

				for (int j = 0; j < 7; j++)
					args.OutStream.ReadLine();

				for (int j = 0; j < 3; j++)
				{
					theLine = args.OutStream.ReadLine();
					string[] comps = TextParser.Split(theLine, ' ');
					// Each beta row must have seven fields. The picked index is 1, 3 and 6 for
					// rows 0, 1 and 2, so X takes comps[1], Y takes comps[3] and Z takes comps[6].
					if (comps == null || comps.Length != 7)
						return false;
					char indx = (j == 0 ? 'X' : (j == 1 ? 'Y' : 'Z'));
					polsummary += "\r\nBeta(" + indx + "," + indx + "," + indx + ") = " + comps[j * 2 + (j == 2 ? 2 : 1)] + "au";
				}

				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "GAMMA(X,X,X,X)", ref theLine))
					return false;

				// Uses the line found by the search first, then the next two lines. Each must
				// split into exactly three fields, which are joined again with single spaces.
				for (int j = 0; j < 3; j++)
				{
					string[] comps = TextParser.Split(theLine, ' ');
					if (comps == null || comps.Length != 3)
						return false;
					polsummary += "\r\n" + comps[0] + " " + comps[1] + " " + comps[2] + "au";
					theLine = args.OutStream.ReadLine();
				}
				polsummary += "\r\n";
			}
			// Stores the result once, after all three blocks are read. Any earlier failure returns
			// false and stores nothing.
			results.AddMolProperty(TagName, polsummary, "");
			return true;
		}
	}

	/// <summary>
	/// IProperty class that performs geometry optimization using appropriate optimizer
	/// </summary>
	class Minimization :
		MopacProperty,
		IProperty
	{
		public Minimization(Driver driver)
			: base(driver)
		{
			// The optimizer choices come from Driver.GetOptimizers, with EF as the default. GNORM
			// is a double limited to 0.001 to 10.0 and shown with three decimals.
			parameters.Add(
				new Parameter(
				"Minimization Type", "EF", "What kind of minimization will be done?").SetChoices(
				Driver.GetOptimizers()));
			parameters.Add(new Parameter("GNORM", "0.1", ParameterType.Double,
				"Stopping GNORM.")
				.SetRange(0.001, 10.0)
				.SetDecimal(3));
		}
		public override string Name 
		{ 
			get { return TDriver.kMinimization; } 
		}
		public override PropertyClass Class 
		{ 
			get { return PropertyClass.eGeometry; } 
		}
		public string HelpString
		{ get { return "Minimize a molecule to get its optimized 3D coordinates."; } }
		IParameters IProperty.Parameters
		{ get { return base.Parameters; } }
		
		public override void AddKeywords(KeywordGroup kg)
		{
			bool bExtraKeywords = ((Driver)driver).UseExtraKeywords();
			base.AddKeywords(kg);		// Add 'method', '1SCF' and others to the keyword group
			IParameter methodP = parameters.Which("Minimization Type");
			IParameter gnormP = parameters.Which("GNORM");
			// Drops the 1SCF keyword that the base class adds, and puts the chosen optimizer
			// keyword in its place.
			kg.Remove("1SCF");
			if(bExtraKeywords)
			{	kg.Create("MMOK");			// Required: 'MMOK' keyword to bypass input check
				kg.Create("GEO-OK");			// Required: 'GEO-OK' keyword to bypass geometry check 
			}
			// Falls back to EF and 0.1 when a parameter is missing, which match the constructor
			// defaults.
			kg.Create(methodP == null ? "EF" : methodP.Value.ToString());	// Required: 'EF' keyword to invoke the optimization process
			kg.Create("GNORM", gnormP == null ? "0.1" : gnormP.Value.ToString());	// Required: 'GNORM' keyword, set the stopping gnorm value 
		}
		public bool ReadInitialCoordinates(ReaderArgs args, CEXML results)
		{
			return RuntimeMonitor.ReadCoord(args.OutStream, results, 0);
		}
		/// <summary>
		/// Parse out the resulting heat of formation and final point coordinates
		/// </summary>	
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// heats starts as null, and C# concatenation treats null as empty. It stays null only
			// when neither value is found, and in that case no message is added.
			string heats = null;
			string theLine = "";
			if (TextParser.SearchLine(args.OutStream, "GRADIENT NORM           =", ref theLine, true))
			{
				// Example: if the text after '=' reads '0.05 ... 0.10', the message becomes 'RMS
				// Gradient = 0.05 (< 0.10)', using the first word and the last word. With no '=',
				// the whole line is split.
				int assignPos = theLine.IndexOf('=');
				if (assignPos >= 0)
					theLine = theLine.Substring(assignPos + 1).Trim();
				heats += "RMS Gradient = " + TextParser.GetNthWord(theLine, 0, ' ');
				heats += " (< " + TextParser.GetLastWord(theLine, ' ') + ")";
			}
			theLine = TextParser.ReadEqualValue(args.OutStream, "FINAL HEAT OF FORMATION", true);
			if (theLine != null)
				heats += "   Heat of Formation = " + theLine + " Kcal/Mol";
			if (heats != null)
				results.AddMessage("Finished @ " + heats);
			// The final coordinates are read after both heat searches. This call alone decides the
			// return value, even when no heats were found.
			return RuntimeMonitor.ReadCoord(args.OutStream, results, 1);
		}
	}
	/// <summary>
	/// IProperty class that has the necessary keywords to generate ESP Surface with MOPAC
	/// </summary>
	class ESPSurface :
		MpcProperty,
		IProperty
	{
		public ESPSurface(Driver driver)
			: base(driver)
		{
			// The ESPGRID resolution defaults to 20 and has no range set.
			parameters.Add(
				new Parameter("ESPGRID", 20, ParameterType.Double,
				"ESP resolution - Added by CS."
				));
		}

		public override string Name { get { return "ESPSurface"; } }
		public override PropertyClass Class { get { return PropertyClass.eProperties; } }
		public string HelpString
		{ get { return "Electrostatic potential surface - CS internally use only."; } }
		IParameters IProperty.Parameters
		{ get { return base.Parameters; } }

		public override Object ComputeValue(IAppAgent appAgent)
		{
			CEXML results = GetCEXML(appAgent);
			if (results != null)
				return results.Xml();
			return null;
		}
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			IParameter methodP = parameters.Which("Method");
			IParameter espGridP = parameters.Which("ESPGRID");
			bool use1SCF = true;
			bool useKeepChem = false;
			bool hasShift = false;
			int shiftNum = 0;
			bool hasDielectric = false;
			double epsilon = 0.0;

			//default values for the parameters, which can be set in the registry
			RegControl rc = new RegControl(driver.Name);
			// A stored ESPGRIDMethod value replaces the [method] placeholder when a Method
			// parameter exists, and is added as its own keyword otherwise.
			String defaultKw = rc.ReadValue(null, "ESPGRIDMethod");
			if (defaultKw != null)
			{
				if (methodP != null)
					kg.Overwrite("[method]", defaultKw);
				else
					kg.Create(defaultKw);
			}

			// Each flag changes only on an exact string. 1SCF stays on unless the value is
			// 'False', and MMOK/GEO-OK go on only when it is 'True'.
			String reg_use1SCF = rc.ReadValue(null, "ESPGRIDchkUse1SCF");
			if (reg_use1SCF != null && reg_use1SCF == "False")
				use1SCF = false;

			String reg_useKeepChem = rc.ReadValue(null, "ESPGRIDchkUseExtraKeywords");
			if (reg_useKeepChem != null && reg_useKeepChem == "True")
				useKeepChem = true;

			// Any stored value other than 'False' is read as a number, and a non-numeric value
			// makes Convert throw. For example, '2' adds SHIFT with 2; the dielectric works the
			// same way with EPS.
			String reg_hasShiftValue = rc.ReadValue(null, "ESPGRIDnumShift");
			if (reg_hasShiftValue != null && reg_hasShiftValue != "False")
			{
				hasShift = true;
				shiftNum = Convert.ToInt32(reg_hasShiftValue);
			}
			String reg_dielectricValue = rc.ReadValue(null, "ESPGRIDudDielectric");
			if (reg_dielectricValue != null && reg_dielectricValue != "False")
			{
				hasDielectric = true;
				epsilon = Convert.ToDouble(reg_dielectricValue);
			}

			//apply the new settings
			if (use1SCF) kg.Create("1SCF");
			if (useKeepChem) { kg.Create("MMOK"); kg.Create("GEO-OK"); }
			if (hasShift) kg.Create("SHIFT", shiftNum.ToString());
			if (hasDielectric) kg.Create("EPS", Convert.ToString(epsilon));

			kg.Create("ESPGRID", espGridP == null ? "20" : espGridP.Value.ToString());
		}

		public override bool Reader(TReaderArgs args1, CEXML results)
		{
			// Only ReaderArgs that carry a grid stream can be read; anything else returns false.
			ReaderArgs args = args1 as ReaderArgs;
			if (args == null || args.GrdStream == null)
				return false;

			double[] origin = new double[3];
			int xPts;
			double[] step = new double[3];

			// The grid file has an origin line of three numbers, then three axis lines of four
			// numbers each, then one value per line.
			string theLine = args.GrdStream.ReadLine();
			if (theLine == null)
				return false;
			if (TextParser.ParseDoubles(theLine, out origin) != 3)
				return false;



			double[] xDat;
			theLine = args.GrdStream.ReadLine();
			if (TextParser.ParseDoubles(theLine, out xDat) != 4)
				return false;
			// The point count is the first number of the X line and the step is the second; the
			// other two numbers are not used. The Y and Z lines must give the same count, so only
			// cubic grids are accepted.
			xPts = Convert.ToInt32(xDat[0]);
			step[0] = xDat[1];
			theLine = args.GrdStream.ReadLine();
			if (TextParser.ParseDoubles(theLine, out xDat) != 4)
				return false;
			if (xPts != xDat[0])
				return false;
			step[1] = xDat[1];
			theLine = args.GrdStream.ReadLine();
			if (TextParser.ParseDoubles(theLine, out xDat) != 4)
				return false;
			if (xPts != xDat[0])
				return false;
			step[2] = xDat[1];



			double[] dataValues;
			// The file must hold xPts cubed values, so 20 points per axis means 8000 lines. A file
			// that ends early returns false, and a non-numeric line makes Convert throw.
			int DataCount = xPts*xPts*xPts;
			dataValues = new double[DataCount];
			for (int i = 0; i < DataCount; i++)
			{
				theLine = args.GrdStream.ReadLine();
				if (null == theLine)
					return false;
				dataValues[i] = Convert.ToDouble(theLine);
			}
			results.AddGridSurface(ref origin, xPts, ref step, ref dataValues);
			return true;
		}
	}
}
