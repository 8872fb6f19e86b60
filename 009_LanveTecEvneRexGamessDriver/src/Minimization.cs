/*
 * Classes that ask GAMESS for a geometry optimization or for per-atom, dipole, quadrupole and
 * energy results, and that read those results back from the output file. Properties that need
 * extra input override AddPropKeywords and call the base first, then add or overwrite keywords in
 * named input groups. Each Reader works only when the output stream's base stream is a FileStream.
 * It finds a header with an RLineReader, then reads the following rows through the LineReader
 * taken from that point, and adds either a per-atom block or a molecule property to the CEXML
 * results. The Atomic subclasses share one table reader and differ only in the column that
 * PropIndex picks. The Energy subclasses differ only in the search key that PropKey supplies, and
 * share ReadItem, which converts Hartrees to kcal/mol.
 */
using System;
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// Minimization.
	/// </summary>
	internal class Minimization : GamessProperty, IProperty
	{
		#region constructor
		
		public Minimization(Driver driver)
			:base(driver)
                { }
		
		#endregion


		#region IProperty Members
		

		public override string Name { get { return TDriver.kMinimization; } }
		
		public override PropertyClass Class { get { return PropertyClass.kMinimize; } }

        public virtual string HelpString { get { return "Minimize a molecule to get its optimized 3D coordinates.";  } }
		
		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);
			// Runs after the base keywords are added, so RUNTYP in the control group ends up as
			// OPTIMIZE whatever the base call did.
			kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf).Overwrite("RUNTYP", "OPTIMIZE");

			return true;
		}

        /// <summary>
        /// Uses the same header lookup as Reader, but passes true as the last ReadCoord argument
        /// and reads no energy or heat of formation.
        /// </summary>
        public bool ReadInitialCoordinates(ReaderArgs args, CEXML results)
        {
            bool bFound = false;
            FileStream fs = args.OutStream.BaseStream as FileStream;

            if (null != fs)
            {
                RLineReader lr = new RLineReader(fs);
                string key = "COORDINATES OF ALL ATOMS";

                if (lr.SearchLine(key, true))
                {
                    LineReader curlr = lr.GetLineReader();

                    bFound = RuntimeMonitor.ReadCoord(curlr, results, key, 2, true);
                }
            }

            return bFound;
        }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = false;
            // In case that Minimization does't converge, the previous coordinates will sustitute for the predicted.  We'll check it.
            bool bConverged = true;
            // The run counts as not converged only when both markers are found in the output
            // stream; either one alone leaves bConverged true.
            if (TextParser.SearchLine(args.OutStream,"**** THE GEOMETRY SEARCH IS NOT CONVERGED! ****") && 
                TextParser.SearchLine(args.OutStream, "THE NEXT PREDICTED SET OF COORDINATES FOLLOWS.  THEIR"))
            {
                bConverged = false;
            }

			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				string key = "COORDINATES OF ALL ATOMS";
				
				if (lr.SearchLine(key, true))
				{
					LineReader curlr = lr.GetLineReader();
					// Saved so that the energy search below can restart right after the coordinate
					// header, whatever ReadCoord consumed.
					long curpos = curlr.Position;
							
					bFound = RuntimeMonitor.ReadCoord(curlr, results, key, 2, false);
                    string heat = null;
                    // The heat line is used only if it also contains KCAL/MOL. For example, "HEAT
                    // OF FORMATION IS  -12.3456 KCAL/MOL" is cut after " IS" to "-12.3456
                    // KCAL/MOL", and its first word gives the message "Finish @ Heat of Formation
                    // = -12.3456 Kcal/Mol".
                    if (lr.SearchLine("HEAT OF FORMATION IS", ref heat) && heat.IndexOf("KCAL/MOL") > 0)
                    {
                        heat = heat.Substring(heat.IndexOf(" IS")+3).Trim();
                        double dblHeat = TextParser.ToDouble(TextParser.GetNthWord(heat, 0, ' '));
                        heat = "Finish @ Heat of Formation = " + dblHeat.ToString("0.####") + " Kcal/Mol";
                        results.AddMessage(heat);
                    }
                    else
                    {
                        // No heat of formation was found, so the energy line is searched from the
                        // saved coordinate position instead.
                        curlr.Position = curpos;

                        // read energy
                        string energy = null;
                        // The energy line must contain '=' after its first character, and its last
                        // word is taken as the value in Hartrees.
                        if (curlr.SearchLine("TOTAL ENERGY", ref energy) && energy.IndexOf('=') > 0)
                        {
                            double dblEnergy = TextParser.ToDouble(TextParser.GetLastWord(energy, ' '));
                            // If the run did not converge and the first energy found is within
                            // 0.001 of zero, the next TOTAL ENERGY line further on is used
                            // instead. If no such line follows, the near-zero value is kept.
                            if(!bConverged && Math.Abs(dblEnergy) <= 0.001) // if not converged, the previous geometry will subsititute for the predicted - we'll find the previous energy
                            {
                                if (curlr.SearchLine("TOTAL ENERGY", ref energy) && energy.IndexOf('=') > 0)
                                {
                                    dblEnergy = TextParser.ToDouble(TextParser.GetLastWord(energy, ' '));
                                }
                            }
                            // Converts with kHartree_KCalMol. The message shows kcal/mol first and
                            // the Hartree value in brackets, each rounded to at most six decimals.
                            double dblEnergyKcal = dblEnergy * TextParser.kHartree_KCalMol;
                            energy = "Finish @ energy = " + dblEnergyKcal.ToString("0.######") + " Kcal/Mol (" + dblEnergy.ToString("0.######") + " Hartrees)";
                            results.AddMessage(energy);
                        }
                    }
				}
			}

			return bFound;
		}

		#endregion

		#region IProperty Explicit Members
		
		/// <summary>
		/// Explicit IProperty implementation that hands back the base class's Parameters. The same
		/// pattern repeats in every class below.
		/// </summary>
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}

	/// <summary>
	/// Abstract Atomic property class.
	/// </summary>
	internal abstract class Atomic : GamessProperty
	{
		#region constructor
		
		public Atomic(Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override PropertyClass Class		{ get { return PropertyClass.kAtomic; } }
        public string HelpString { get { return "Compute "+Name; } }

		/// <summary>
		/// Zero-based word index of the value column in each table row. The base value 0 picks the
		/// same first word that is used as the atom number.
		/// </summary>
		public virtual int PropIndex()			{ return 0; }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("TOTAL MULLIKEN AND LOWDIN", true))
				{
					LineReader curlr = lr.GetLineReader();
					// Skips the three lines that follow the header, so that the loop starts at the
					// first data row.
					curlr.ReadLine();
					curlr.ReadLine();
					curlr.ReadLine();
					
					// The block is added before any row is read, so it can stay empty while the
					// method still returns false.
					CEXML.IBlock b = results.AddBlock(TagName, Name);
					string s;
					// Reads rows until a blank line or the end of the stream. For each row, the
					// first word becomes the atom number and the PropIndex word becomes the value.
					// For example, with PropIndex 3, the row "1 C 6.1 -0.1 6.2 -0.2" adds (1,
					// "-0.1").
					while ((s = curlr.ReadLine()) != null)
					{
						s = s.Trim();
						if (s.Length == 0)
							break;

						string s1 = TextParser.GetNthWord(s, 0, ' ');
						s = TextParser.GetNthWord(s, PropIndex(), ' ');
						b.AddProperty(TextParser.ToInt(s1), s);
						bFound = true;
					}
				}
			}

			return bFound;
		}

		#endregion
	}

	/// <summary>
	/// MullikenPopulations property.
	/// </summary>
	internal class MullikenPopulations : Atomic, IProperty
	{
		#region constructor
		
		public MullikenPopulations(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name					{ get { return "Mulliken Populations"; } }
		/// <summary>
		/// Third word of each Mulliken/Lowdin row.
		/// </summary>
		public override int		PropIndex()			{ return 2; }
        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
	
	/// <summary>
	/// MullikenCharges property.
	/// </summary>
	internal class MullikenCharges : Atomic, IProperty
	{
		#region constructor
		
		public MullikenCharges(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Mulliken Charges"; } }
		/// <summary>
		/// Shares the "Charges" tag with the Lowdin charge, electrostatic potential and electron
		/// density properties.
		/// </summary>
		protected override string TagName { get { return "Charges"; }}
		public override int		PropIndex()		{ return 3; }

		
		/// <summary>
		/// Falls back to the "ATOM NO. TYPE CHARGE" table only when no Mulliken/Lowdin table was
		/// found. Any fallback row read also makes the return value true.
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = base.Reader(args, results);
			
			if (bFound)
				return bFound;
			
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("ATOM NO.   TYPE          CHARGE        ATOM  ELECTRON DENSITY", true))
				{
					LineReader curlr = lr.GetLineReader();
					// Skips two lines after the fallback header. The charge is then the third word
					// of each row, keyed by the first word.
					curlr.ReadLine();
					curlr.ReadLine();
					
					CEXML.IBlock b = results.AddBlock(TagName, Name);
					string s;
					while ((s = curlr.ReadLine()) != null)
					{
						s = s.Trim();
						if (s.Length == 0)
							break;

						string s1 = TextParser.GetNthWord(s, 0, ' ');
						s = TextParser.GetNthWord(s, 2, ' ');
						b.AddProperty(TextParser.ToInt(s1), s);
						bFound = true;
					}
				}
			}

			return bFound;
		}

		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
	
	/// <summary>
	/// LowdinNPopulations property.
	/// </summary>
	internal class LowdinNPopulations : Atomic, IProperty
	{
		#region constructor
		
		public LowdinNPopulations(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name					{ get { return "Lowdin Populations"; } }
		public override int		PropIndex()			{ return 4; }

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
	
	/// <summary>
	/// LowdinCharges property.
	/// </summary>
	internal class LowdinCharges : Atomic, IProperty
	{
		#region constructor
		
		public LowdinCharges(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Lowdin Charges"; } }
		protected override string TagName { get { return "Charges"; }}
		/// <summary>
		/// Sixth word of each Mulliken/Lowdin row.
		/// </summary>
		public override int		PropIndex()		{ return 5; }

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
	
	/// <summary>
	/// ElectrostaticPotential property.
	/// </summary>
	internal class ElectrostaticPotential : Atomic, IProperty
	{
		#region constructor
		
		public ElectrostaticPotential(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Electrostatic Potential"; } }
		protected override string TagName { get { return "Charges"; }}

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);

			// Adds a $ELPOT group with IEPOT set to 1.
			kgs.Create(" $ELPOT ", Driver.kENDCrLf).Create("IEPOT", "1");
			
			return true;
		}

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("ELECTROSTATIC POTENTIAL", true))
				{
					LineReader curlr = lr.GetLineReader();
					string s = null;
					// The rows begin right after a line that contains both "(BOHR)" and "(A.U.)",
					// with "(A.U.)" not at the start.
					if (curlr.SearchLine("(BOHR)", ref s) && s.IndexOf("(A.U.)") > 0)
					{
						CEXML.IBlock b = results.AddBlock(TagName, Name);
						// Stops at the end of the stream, at an empty line, or at a row whose
						// first word converts to 0. Otherwise the row's last word is stored under
						// that atom number.
						while (true)
						{
							s = curlr.ReadLine();
							if (s == null || s.Length == 0)
								break;
							
							int n = TextParser.ToInt(TextParser.GetNthWord(s, 0, ' '));
							if (n == 0)
								break;

							s = TextParser.GetLastWord(s, ' ');
							b.AddProperty(n, s);
							bFound = true;
						}
					}
				}
			}

			return bFound;
		}

 
		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
	
	/// <summary>
	/// Electron Density property.
	/// </summary>
	internal class ElectronDensity : Atomic, IProperty
	{
		#region constructor
		
		public ElectronDensity(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Electron Density"; } }
		protected override string TagName { get { return "Charges"; }}

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);

			// Adds a $ELDENS group with IEDEN set to 1.
			kgs.Create(" $ELDENS ", Driver.kENDCrLf).Create("IEDEN", "1");
			
			return true;
		}

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("ELECTRON DENSITY", true))
				{
					LineReader curlr = lr.GetLineReader();
					// Unlike the electrostatic potential reader, only "(A.U.)" is required before
					// the rows. The rows are then read with the same stop rules: end of stream, an
					// empty line, or a first word of 0.
					if (curlr.SearchLine("(A.U.)"))
					{
						CEXML.IBlock b = results.AddBlock(TagName, Name);
						while (true)
						{
							string s = curlr.ReadLine();
							if (s == null || s.Length == 0)
								break;
							
							int n = TextParser.ToInt(TextParser.GetNthWord(s, 0, ' '));
							if (n == 0)
								break;

							s = TextParser.GetLastWord(s, ' ');
							b.AddProperty(n, s);
							bFound = true;
						}
					}
				}
			}

			return bFound;
		}

 
		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
 
   /// <summary>
	/// Dipole property.
	/// </summary>
	internal class Dipole : GamessProperty, IProperty
	{
		#region constructor
		
		public Dipole(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion

		#region IProperty Members
		
		public override string	Name		{ get { return "Dipole"; } }
		public override PropertyClass Class	{ get { return PropertyClass.kDipole; } }
		public override string	Unit		{ get { return "Debye"; } }
        public string HelpString { get { return "Compute "+Name; } }

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);

			// Adds DPOLE=1 to the $PDC group. Quadrupole adds QPOLE to the same group name.
			kgs.Create(" $PDC ", Driver.kENDCrLf).Create("DPOLE", "1");
			
			return true;
		}

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }


		public override object ComputeValue(IAppAgent appAgent)
		{
			double ret = 0.0;
			try
            {
                string val = GetInnerText(appAgent);
                if (val == null)
                    return 0.0;
                int n = val.LastIndexOf(' ');
                if (n >= 0)
                {
                    val = val.Substring(n + 1);
                    ret = Convert.ToDouble(val);
                }
            }
			catch
            {
                return null;
            }

            return ret;
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("ELECTROSTATIC MOMENTS", true))
				{
					LineReader curlr = lr.GetLineReader();
					if (curlr.SearchLine("(DEBYE)"))
					{
						// Reads the line just after "(DEBYE)", which needs at least four tokens.
						// For example, "0.1 0.2 0.3 0.374" is stored as "(0.1, 0.2, 0.3) 0.374",
						// which matches the format that ComputeValue splits.
						string s = curlr.ReadLine();
						if (s != null)
						{
							s = s.Trim();
							string[] xyzt = TextParser.Split(s);
							s = '(' + xyzt[0] + ", " + xyzt[1] + ", " + xyzt[2] + ") " + xyzt[3];
							results.AddMolProperty(TagName, s, Unit);
							bFound = true;
						}
					}
				}
			}

			return bFound;
		}

 
		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
 
   /// <summary>
	/// Quadrupole property.
	/// </summary>
	internal class Quadrupole : GamessProperty, IProperty
	{
		#region constructor
		
		public Quadrupole(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion

		#region IProperty Members
		
		public override string	Name		{ get { return "Quadrupole"; } }
		public override PropertyClass Class	{ get { return PropertyClass.kDipole; } }
        public string HelpString { get { return "Compute "+Name; } }

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);

			kgs.Create(" $PDC ", Driver.kENDCrLf).Create("QPOLE", "1");
			
			return true;
		}

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			return false;
		}

 
		#endregion

		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	/// <summary>
	/// Abstract Energy property.
	/// </summary>
	internal abstract class Energy : GamessProperty
	{
        public abstract string PropKey();
		public override PropertyClass Class { get { return PropertyClass.kDipole; } }
        public string HelpString { get { return "Compute "+Name; } }
		public override string Unit	{ get { return "Kcal/Mol"; } }
		
		#region constructor
		
		public Energy(Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		/// <summary>
		/// Uses the subclass key and requires an '=' on the matching line.
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
		   return ReadItem(args, results, PropKey(), true);
		}

		/// <summary>
		/// With checkEqual, the line must have '=' after its first character and the last word is
		/// the value. Without it, the value is the first word after the key. A value of exactly 0,
		/// including one that fails to parse to anything else, counts as not found and adds
		/// nothing. For example, "TOTAL ENERGY = -76.0" gives -76.0 times kHartree_KCalMol, rounded
		/// to at most four decimals.
		/// </summary>
		protected bool ReadItem(ReaderArgs args, CEXML results, string key, bool checkEqual)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				string s = null;
				if (lr.SearchLine(key, ref s, true))
				{
					double dbl = 0;
                    if (checkEqual)
                    {
                        if (s.IndexOf('=') > 0)
                        {
                            dbl = TextParser.ToDouble(TextParser.GetLastWord(s, ' '));
                        }
                    }
                    else
                    {
                        int i = s.IndexOf(key);
                        s = s.Substring(i + key.Length);
                        dbl = TextParser.ToDouble(TextParser.GetNthWord(s, 0, ' '));
                    }
					if (dbl != 0)
					{
						bFound = true;
						dbl *= TextParser.kHartree_KCalMol;
						results.AddMolProperty(TagName, dbl.ToString("0.####"), Unit);
					}
				}
			}

			return bFound;
		}
		
		#endregion
	}
 
   /// <summary>
	/// TotalEnergy property.
	/// </summary>
	internal class TotalEnergy : Energy, IProperty
	{
		#region constructor
		
		public TotalEnergy(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Explicit Members
		
		public override string Name		{ get { return "Total Energy"; } }
        public override string PropKey() { return "TOTAL ENERGY ="; }
		/// <summary>
		/// Tries "TOTAL ENERGY =" first. If that yields nothing, it falls back to the first word
		/// after "ENERGY IS". For example, "FINAL ENERGY IS -76.02 AFTER 12 ITERATIONS" gives
		/// -76.02 Hartrees.
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
		    bool bFound = base.Reader(args, results);
		    
		    if (bFound)
		        return bFound;
		        
		    return ReadItem(args, results, "ENERGY IS", false);
		}


		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}
 
   /// <summary>
	/// PotentialEnergy property.
	/// </summary>
	internal class PotentialEnergy : Energy, IProperty
	{
		#region constructor
		
		public PotentialEnergy(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Potential Energy"; } }
        public override string PropKey() { return "POTENTIAL ENERGY ="; }

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }
		#endregion


		#region IProperty Explicit Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}
 
    /// <summary>
	/// KineticEnergy property.
	/// </summary>
	internal class KineticEnergy : Energy, IProperty
	{
		#region constructor
		
		public KineticEnergy(global::LanveTec.EvneRex.GamessDriver.Driver driver)
			:base(driver)
		{}
		
		#endregion


		#region IProperty Members
		
		public override string Name		{ get { return "Kinetic Energy"; } }
        public override string PropKey() { return "KINETIC ENERGY ="; }

        public override bool CanDoSemiEmpirical()
        {
            return false;
        }
		#endregion


		#region IProperty Explicit Members
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}
}
