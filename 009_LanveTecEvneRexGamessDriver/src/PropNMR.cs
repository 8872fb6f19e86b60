using System;
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// Base class for the NMR spectrum properties.
	/// </summary>
	internal abstract class NMR : GamessProperty
	{
		public NMR(Driver driver)
			: base(driver)
		{
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Spectra;
			}
		}

		public override string Unit
		{
			get
			{
				return "ppm";
			}
		}
		// Check if this property is enabled for Semi-Empirical calculations (return true it this case)
		public override bool CanDoSemiEmpirical()
		{
			return false;
		}

		/// <summary>
		/// The base class always reports false and ignores assignment; only NMRH1 stores a value.
		/// </summary>
		public virtual bool AverageEquivalentH
		{
			get { return false; }
			set { ; }
		}

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords (kgs);

			// NMR driven by HF, without SCF calculation
			kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf).Overwrite ("RUNTYP", "NMR");

			return true;
		}

		#region IJaguarProperty Members
		public override bool Reader (ReaderArgs args, CEXML results)
		{
			// This is a Gamess specific item, derived from GamessProperty.
			// This limits maximum shift as the upper limit of industry standard simulations in the industry for Carbon-13 and Proton NMR

			// Hydrogen shifts cannot/should not be greater than 50 ppm
			int maxShiftValueH1 = 50;
			int maxShiftValueC13 = 500;
			// A shift above this limit is taken as unreasonable: 50 ppm for protons, 500 ppm for
			// carbon.
			int maxShiftValue = (this is NMRH1) ? maxShiftValueH1 : maxShiftValueC13;

			bool ret = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;
			if (fs != null)
			{
				RLineReader lr0 = new RLineReader(fs);
				if (lr0.SearchLine("GIAO CHEMICAL SHIELDING", true))
				{
					LineReader lr = lr0.GetLineReader();
					if (lr.SearchLine("ISOTROPIC"))
					{
						string line = lr.ReadLine ();
						string line1 = lr.ReadLine();

						// This hard-coded check just makes sure the results above are actually the NMR results that are being sought
						if (line.IndexOf(" X ") > 0 && line.IndexOf("SHIELDING") > 0 && line1.IndexOf("ANISOTROPY") > 0)
						{
							// In our destination SortedDictionary the int key is the order number of the equivalent Atom
							SortedDictionary<int, double> nmrResults = new SortedDictionary<int, double>();

							// Moves past the rest of the header to the first atom line.
							line = lr.ReadLine();
							line = lr.ReadLine();
							
							// Chemical shieldings are listed in one block per atom
							int order = 0;

							while (line != null)
							{
								// A leading number of 0 or a non-number ends the table. The number
								// is used as the atom key.
								int i = TextParser.ToInt(TextParser.GetNthWord(line, 0));
								if (i == 0) break;

								string name = TextParser.GetNthWord(line, 1);

								// skip the next 3 lines
								for (int j = 0; j < 3; j++)
								{
									lr.ReadLine();
								}
								line = lr.ReadLine();
								// Each block is the atom line, three skipped lines, an
								// "EIGENVALS:" line, and then the isotropic value in parentheses;
								// any other layout stops parsing.
								if (line == null || line.TrimStart().IndexOf("EIGENVALS:") != 0)
								{
									break;
								}
								line = lr.ReadLine();
								if (line != null)
								{
									line = line.Trim();
								}

								// Uses the element of the loaded molecule, taken by position, when
								// one is present; otherwise it uses the atom name printed in the
								// output.
								if ((this is NMRH1 && ((driver.Molecule != null && driver.Molecule.NthAtom(order++).Symbol == "H") || (driver.Molecule==null && name =="H")))
									|| (!(this is NMRH1) && ((driver.Molecule != null && driver.Molecule.NthAtom(order++).Symbol == "C") || (driver.Molecule == null && name == "C"))))
								{
									if (line == null || line.Length < 2 || line[0] != '(' || line[line.Length - 1] != ')')
									{
										break;
									}

									// Strips the parentheses, for example "( 31.25 )" gives 31.25.
									double val = TextParser.ToDouble(line.Substring(1, line.Length - 2));
									// This value needs to be stored in the results only if it is .LE. the maxShiftValue which we deem reasonable
									if (val > maxShiftValue)
									{
										// Do not include results
										return false;
									}
									
									nmrResults.Add (i, val);
								}

								// next block
								line = lr.ReadLine();
								// Two "blank" lines are being accounted for
								if (line == null || line.Length == 0)
								{
									// end of data
									break;
								}
								line = lr.ReadLine();
							}

							// The reference shift passed is 0.0. Whether equivalent protons are
							// averaged comes from AverageEquivalentH.
							ret = base.ReportNMRSpectrum(nmrResults, 0.0, this is NMRH1, this.AverageEquivalentH, results);
						}
					}
				}
			}
			return ret;
		}
		#endregion
	}

	internal class NMRC13 : NMR, IProperty
	{
		public NMRC13(Driver driver)
			: base(driver)
		{
		}

		#region IDriverProperty Members
		public override string Name
		{
			get
			{
				return "13C NMR Spectrum";
			}
		}

		#endregion

		#region IProperty Members
		public string HelpString
		{
			get { return "Predict NMR C13 spectrum."; }
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class NMRH1 : NMR, IProperty
	{
		public NMRH1(Driver driver)
			: base(driver)
		{
		}

		#region IDriverProperty Members
		public override string Name
		{
			get
			{
				return "1H NMR Spectrum";
			}
		}
		#endregion

		#region IProperty Members
		public string HelpString
		{
			get { return "Predict NMR H spectrum."; }
		}

		/// <summary>
		/// Averaging of equivalent protons is on by default for the proton spectrum.
		/// </summary>
		private bool averageEquivalentH = true;

		public override bool AverageEquivalentH
		{
			get
			{
				return averageEquivalentH;
			}

			set
			{
				averageEquivalentH = value;
			}
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

}
