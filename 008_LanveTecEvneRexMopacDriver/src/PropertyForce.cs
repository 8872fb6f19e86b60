/*
 * Vibration properties share ForceCalc, which adds the FORCE and LET keywords, returns the results
 * as XML and narrows the reader arguments to MOPAC ReaderArgs before calling the subclass parser.
 * SpectrumReport gathers each vibration's values into a text report. IRSpectrum builds a sorted
 * frequency-to-intensity table and passes it to ReportIRSpectrum. Both parsers find the vibration
 * description section, skip two lines, then walk the vibration blocks, skipping to the blank line
 * that ends each block before searching for the next.
 */
using System;
using System.Collections.Generic;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// Abstract IProperty class for vibration/spectrum analysis
	/// </summary>
	abstract class ForceCalc :
		MpcProperty
	{
		public ForceCalc(Driver driver)
			: base(driver)
		{
		}
		public override object ComputeValue(IAppAgent appAgent)
		{
			return GetCEXML(appAgent).Xml();
		}
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("FORCE");		// Required: 'FORCE' keyword to generate normal mode frequencies 
			kg.Create("LET");		// Required: 'LET' keyword to get the final vibrational frequencies for a total of 3N-6 (or 3N-5 for linear molecules) frequencies.
		}
		/// <summary>
		/// Rejects argument types other than ReaderArgs, and a missing output stream, before
		/// calling the subclass parser.
		/// </summary>
		public override bool Reader(TReaderArgs args1, CEXML results)
		{
			ReaderArgs args = args1 as ReaderArgs;
			if (args == null || args.OutStream == null)
				return false;
			return Reader(args, results);
		}
		protected abstract bool Reader(ReaderArgs args, CEXML results);
	}
	/// <summary>
	/// IProperty class that predicts IR spectrum 
	/// </summary>
	class SpectrumReport :
		ForceCalc,
		IProperty
	{
		public SpectrumReport(Driver driver)
			: base(driver)
		{
		}
		public override string Name { get { return "Spectrum Analysis"; } }
		protected override String TagName { get { return "SpecturmAnalysis"; } }
		public override PropertyClass Class { get { return PropertyClass.ePhysical; } }
		public string HelpString
		{ get { return "Spectrum Analysis"; } }
		IParameters IProperty.Parameters
		{ get { return base.Parameters; } }
		protected override bool Reader(ReaderArgs args, CEXML results)
		{
			string theLine = "";
			if (!TextParser.SearchLine(args.OutStream, "DESCRIPTION OF VIBRATIONS", ref theLine, true))
				return false;
			for (int i = 0; i < 2; i++)
				args.OutStream.ReadLine();
			string specAnalysis = "";
			// Searches each vibration block for six labels in a fixed order. The first missing
			// label ends the loop, but the text gathered so far is still stored, so this reader
			// returns true once the section header is found.
			for (int n = 0; true; n++)
			{
				if (n > 0)
					specAnalysis += "\r\n";

				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "VIBRATION", ref theLine))
					break;
				// Takes word index 1 for the vibration number and frequency, and index 2 for the
				// other four values.
				string word = TextParser.GetNthWord(theLine, 1, ' ');
				specAnalysis += "Vibration " + word + ": ";
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "FREQUENCY", ref theLine))
					break;
				word = TextParser.GetNthWord(theLine, 1, ' ');
				specAnalysis += " Frequency = " + word;
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "TRANSITION DIPOLE", ref theLine))
					break;
				word = TextParser.GetNthWord(theLine, 2, ' ');
				specAnalysis += " T-Dipole = " + word;
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "TRAVEL (Ang.)", ref theLine))
					break;
				word = TextParser.GetNthWord(theLine, 2, ' ');
				specAnalysis += " Travel = " + word;
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "REDUCED MASS", ref theLine))
					break;
				word = TextParser.GetNthWord(theLine, 2, ' ');
				specAnalysis += " Reduced Masses = " + word;
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "EFFECTIVE MASS", ref theLine))
					break;
				word = TextParser.GetNthWord(theLine, 2, ' ');
				specAnalysis += " Effective Masses = " + word;
				while ((theLine = args.OutStream.ReadLine()) != null && theLine.Length > 0) ;
			}
			results.AddMolProperty("Spectral Analysis", specAnalysis, "");
			return true;
		}
	}

	/// <summary>
	/// IProperty class that produces and illustrates molecular IR Spectrum
	/// </summary>
	class IRSpectrum :
		ForceCalc,
		IProperty
	{
		public IRSpectrum(Driver driver) : base(driver)
		{
		}
		public override string Name { get { return "IR Spectrum"; } }
		protected override String TagName { get { return "IR"; } }
		public override PropertyClass Class {get { return PropertyClass.eSpectral; }}
		public string HelpString
		{get{return "Predict IR Spectrum";}}
		IParameters IProperty.Parameters
		{get{return base.Parameters;}}

		/// <summary>
		/// Parse out the IR spectrum
		/// </summary>
		protected override bool Reader(ReaderArgs args, CEXML results)
		{
			string theLine = "";
			if (!TextParser.SearchLine(args.OutStream, "DESCRIPTION OF VIBRATIONS", ref theLine, true))
				return false;
			for (int i = 0; i < 2; i++)
				args.OutStream.ReadLine();
			bool anyNegFreq = false;
			SortedDictionary<double, double> idt = new SortedDictionary<double, double>();
			// The loop ends when the blank-line skip reaches end of stream and leaves theLine
			// null, when a label is missing, or at the first negative frequency.
			while (theLine != null)
			{
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "FREQUENCY", ref theLine))
					break;
				double frq = TextParser.ToDouble(TextParser.GetNthWord(theLine, 1, ' '));
				theLine = "";
				if (!TextParser.SearchLine(args.OutStream, "TRANSITION DIPOLE", ref theLine))
					break;
				double tdp = TextParser.ToDouble(TextParser.GetNthWord(theLine, 2, ' '));
				// A negative frequency stops parsing. The run then reports a warning instead of a
				// spectrum, and the method returns false.
				if (frq < 0)
				{
					anyNegFreq = true;
					break;
				}
				// Modes with zero frequency or zero intensity are dropped. Modes sharing a
				// frequency have their intensities combined.
				if (frq != 0.0 && tdp != 0.0)
				{
					// The intensity is the square root of the transition dipole, summed per
					// frequency. TryGetValue leaves prev at 0 for a new key, so two modes at
					// 1650.0 with dipoles 4 and 9 give 2 + 3 = 5.
					tdp = Math.Sqrt(tdp);	// The old way
					double prev;
					idt.TryGetValue(frq, out prev);
					idt[frq] = prev + tdp;
				}
				while ((theLine = args.OutStream.ReadLine()) != null && theLine.Length > 0) ;
			}
			if (anyNegFreq)
				results.AddError("Negative frequencies are found!", CEXML.ErrorLevel.Warning);
			else
				ReportIRSpectrum(idt, null, true, results);
			// Returns true only when at least one mode was kept and no negative frequency was
			// seen.
			return idt.Count > 0 && !anyNegFreq;
		}
	}
}
