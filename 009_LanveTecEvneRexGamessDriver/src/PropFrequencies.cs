/*
 * Reads vibrational and thermochemical results from a finished run's output and stores each as a
 * molecular property in the results. Every class derives from Hessian, so the parsing and
 * reporting helpers come from that base. The frequency-based readers fill SortedDictionary
 * collections through ReadFreq, then either join the keys into one string or pass them to
 * ReportIRSpectrum. The thermochemistry readers hand all of the work to ReadThermoChemProp with a
 * selector value. The zero point energy reader scans the output file itself, and every class
 * exposes the base Parameters through an explicit IProperty.Parameters implementation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// Frequencies.
	/// </summary>
	internal class Frequencies : Hessian, IProperty
	{
		public Frequencies(Driver driver) : base(driver)
		{
		}

		#region IDriverProperty Members

		/// <summary>
		/// Frequencies.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Frequencies";
			}
		}
		
		// Property Class
		public override PropertyClass Class
		{
			get
			{
				// This is grouped as Vibrational, while the IR and Raman readers below report
				// under Spectra.
				return PropertyClass.Vibrational;
			}
		}

		#endregion

		#region IJaguarProperty Members

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// The map is keyed by frequency, so enumerating its keys later yields the frequencies
			// in ascending order.
			SortedDictionary<double, double> freqResults = new SortedDictionary<double, double>();

			// This uses the two-argument ReadFreq overload, which collects no intensities; nothing
			// is stored unless it returns true.
			bool ret = ReadFreq(args, freqResults);

			if (ret)
			{
				
				// Report results
				string stringResult = null;

				// Only the keys are reported and the values are ignored. For example, keys 1650.2
				// and 3400.1 produce "1650.2 3400.1".
				IEnumerator<double> enumKeys = freqResults.Keys.GetEnumerator();

				while (enumKeys.MoveNext())
				{
				    double Frequency = enumKeys.Current;

					// stringResult starts as null, so the first value gets no leading space and a
					// separator appears only between values.
					if (stringResult != null)
					{
						stringResult += " ";
					}
					stringResult += Frequency.ToString();
				}

				// If ReadFreq succeeded but found no frequencies, the string stays null and
				// nothing is stored, yet the method still returns true.
				if (stringResult != null)
				{
					// Store the property
					results.AddMolProperty(this.TagName, stringResult);
				}
			}

			return ret;
		}
		
		#endregion
		
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	/// <summary>
	/// Reports frequencies together with infrared intensities as a spectrum.
	/// </summary>
	internal class IRSpectrum : Hessian, IProperty
	{
		public IRSpectrum(Driver driver) : base(driver)
		{
		}
	
		#region IDriverProperty Members
	
		/// <summary>
		/// IR Spectrum.
		/// </summary>
		public override string Name
		{
			get
			{
				return "IR Spectrum";
			}
		}
		
		// Property Class
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Spectra;
			}
		}

		public override string HelpString
		{
			// The text is built from Name, which gives "Predict IR Spectrum".
			get { return "Predict " + Name; }
		}
	
		#endregion
	
		#region IJaguarProperty Members
	
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			SortedDictionary<double, double> freqResults = new SortedDictionary<double, double>();
			// Intensities are kept as strings, keyed by the same frequency values as freqResults.
			SortedDictionary<double, string> intResults = new SortedDictionary<double, string>();

			// The INFRARED selector asks ReadFreq to fill the intensity map alongside the
			// frequencies.
			bool ret = ReadFreq(args, freqResults, intResults, FREQTYPES.FREQTYPES_INFRARED);

			if (ret)
			{
				// ret is overwritten here, so the reader reports failure when reporting fails,
				// even if reading succeeded.
				ret = ReportIRSpectrum(freqResults, intResults, true, results);
			}
			
			return ret;
		}
	
		#endregion
	
		#region IProperty Members
	
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	
		#endregion
	}

	/// <summary>
	/// Uses the same frequency reader as IR, with the RAMAN selector and no intensity data.
	/// </summary>
	internal class RamanSpectrum : Hessian, IProperty
	{
		public RamanSpectrum(Driver driver) : base(driver)
		{
		}

		#region IDriverProperty Members

		/// <summary>
		/// Raman Spectrum.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Raman Spectrum";
			}
		}
		
		// Property Class
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Spectra;
			}
		}

		public override string HelpString
		{
			get { return "Predict " + Name; }
		}

		#endregion

		#region IJaguarProperty Members

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			SortedDictionary<double, double> freqResults = new SortedDictionary<double, double>();

			// A null intensity map is passed because only frequencies are collected for Raman.
			bool ret = ReadFreq(args, freqResults, null, FREQTYPES.FREQTYPES_RAMAN);

			if (ret)
			{
				// This reuses the IR reporting routine, with the flag set to false and no
				// intensities.
				ret = ReportIRSpectrum(freqResults, null, false, results);
			}
			
			return ret;
		}

		#endregion

		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class ZeroPointEnergy : Hessian, IProperty
	{
		public ZeroPointEnergy(Driver driver) : base(driver)
		{
		}
		
		#region IProperty Members
		
		public override string Name
		{
			get
			{
				return "Harmonic Zero Point Energy";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Thermo;
			}
		}
		
		/// <summary>
		/// The value is stored with this unit string; the number read from the output is not
		/// converted.
		/// </summary>
		public override string Unit
		{
			get
			{
				return "Kcal/Mol";
			}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool ret = false;
			// Reading works only when the output stream is backed by a FileStream; otherwise the
			// method returns false without reading anything.
			FileStream fs = args.OutStream.BaseStream as FileStream;
			if (fs != null)
			{
				RLineReader lr0 = new RLineReader(fs);
				// The outer reader first finds the heading, and GetLineReader then continues from
				// that point to find the KCAL/MOL line.
				if (lr0.SearchLine("HARMONIC ZERO POINT ENERGY"))
				{
					// Read line as "HARMONIC ZERO POINT ENERGY,    153.544 KCAL/MOL"
					LineReader lr = lr0.GetLineReader();
					string line = "";
					// The matching line is returned through the ref parameter.
					if (lr.SearchLine("KCAL/MOL", ref line))
					{
						// The first token is converted to a double and re-formatted with "0.####",
						// which keeps up to four decimals and drops trailing zeros. For example,
						// 153.54449 becomes "153.5445" and 153.5 stays "153.5".
						string [] temp = TextParser.Split(line);

						// Get one value and conv to double and back to string to set the decimals
						double val = TextParser.ToDouble(temp[0]);

						// Save property as a molecular property
						results.AddMolProperty(this.TagName, val.ToString("0.####"), this.Unit);
						// true is returned only after a value has been stored; a missing heading
						// or unit line leaves the result false.
						ret = true;
					}
				}
			}
			return ret;
		}
		
		#endregion
		
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class InternalEnergy : Hessian, IProperty
	{
		public InternalEnergy(Driver driver) : base(driver)
		{
		}
		
		#region IDriver Property Members
		
		/// <summary>
		/// Energy.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Internal Energy";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string Unit
		{
			get
			{
				return "Kcal/Mol";
			}
		}
		
		#endregion

		#region IJaguarProperty Members
		
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// The selector decides which thermochemistry value ReadThermoChemProp extracts and
			// stores for this property.
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_ENERGY);
		}
		
		#endregion
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class Enthalpy : Hessian, IProperty
	{
		public Enthalpy(Driver driver) : base(driver)
		{
		}

		#region IProperty Members

		public override string Name
		{
			get
			{
				return "Enthalpy";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string Unit
		{
			get
			{
				return "Kcal/Mol";
			}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// This is the same shared reader, with the enthalpy selector.
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_ENTHALPY);
		}

		#endregion
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class GibbsFreeEnergy : Hessian, IProperty
	{
		public GibbsFreeEnergy(Driver driver) : base(driver)
		{
		}

		#region IProperty Members

		public override string Name
		{
			get
			{
				return "Gibbs Free Energy";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string Unit
		{
			get
			{
				return "Kcal/Mol";
			}
		}
		
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// This is the same shared reader, with the Gibbs free energy selector.
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_GIBBSENERGY);
		}

		#endregion
		
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class CV : Hessian, IProperty
	{
		public CV(Driver driver) : base(driver)
		{
		}

		#region IProperty Members

		public override string Name
		{
			get
			{
				return "Cv";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string HelpString
		{
			get
			{
				return "Heat capacity at constant volume (Cv)";
			}
		}
		
		public override string Unit
		{
			// The unit differs from the energy properties, which use Kcal/Mol.
			get {return "cal/(mol K)";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// This is the same shared reader, with the constant-volume heat capacity selector.
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_CV);
		}

		#endregion
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class CP : Hessian, IProperty
	{
		public CP(Driver driver) : base(driver)
		{
		}

		#region IProperty Members

		public override string Name
		{
			get
			{
				return "Cp";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string HelpString
		{
			get
			{
				return "Heat capacity at constant pressure (Cp)";
			}
		}
		
		public override string Unit
		{
			get {return "cal/(mol K)";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// This is the same shared reader, with the constant-pressure heat capacity selector.
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_CP);
		}

		#endregion
		#region IProperty Members
		
		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		
		#endregion
	}
	
	internal class Entropy : Hessian, IProperty
	{
		public Entropy(Driver driver) : base(driver)
		{
		}

		#region IProperty Members

		public override string Name
		{
			get
			{
				return "Entropy";
			}
		}
		
		public override PropertyClass Class
		{
			get
			{
				return PropertyClass.Numeric;
			}
		}
		
		public override string Unit
		{
			get {return "cal/(mol K)";}
		}
		
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// This is the same shared reader, with the entropy selector, stored in cal/(mol K).
			return ReadThermoChemProp(args, results, ETHERMOCHEMPROP.ETHERMOCHEMPROP_ENTROPY);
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
