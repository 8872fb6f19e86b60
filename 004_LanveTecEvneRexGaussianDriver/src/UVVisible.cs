/*
 * Predicts a UV/Visible spectrum by requesting a TD job and parsing the excited states from the
 * output. Reader first gets a HOMO number from the NAE= line. It then walks each Excited State
 * block, taking the wavelength, the oscillator strength and the orbital pair with the largest
 * coefficient. The collected states feed both a spectrum document and a text table of oscillator
 * strength against wavelength.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class UVVisible : GaussianProperty, IProperty
	{
		public UVVisible(Driver driver): base(driver)	{}

		public override string Name	{get {return "UV/Visible Spectrum";}}
		protected override string TagName {get {return "UVVis";}}
		public override PropertyClass Class	{get {return PropertyClass.Generic;}}
		public string HelpString {get {return "Predict UV/Visible spectrum.";}}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("TD");
		}

		/// <summary>
		/// Each excited state's wavelength and oscillator strength are collected and keyed by
		/// wavelength, so the spectrum and the table come out in ascending wavelength order.
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool ok = false;

			string line = "";
            // GetHomoNumber reads OutStream forward, so the excitation section is found only if it
            // lies after the NAE= line.
            int homo = GetHomoNumber(args);
            if (homo == 0)
                return false;

            int lumo = homo + 1;
            
			string str = "Excitation energies and oscillator strengths";
			if (TextParser.SearchLine(args.OutStream, str, ref line, true))
			{
				SortedDictionary<double, TProperty.ExcitedState> prop = new SortedDictionary<double, TProperty.ExcitedState>();
				while (line != null)	// for each excited state
				{
					// A non-blank current line starts a block that is skipped up to its blank
					// line; the next line must then name an Excited State or the loop ends.
					if (line.Trim().Length != 0)
					{
						while (line != null)
						{
							line = args.OutStream.ReadLine();
							if (line == null || line.Trim().Length == 0)
								break;
						}
					}
					line = args.OutStream.ReadLine();
					if (line == null || line.IndexOf("Excited State") < 0)
						break;
					// The wavelength (nm) follows "eV"; when "eV" is missing, len is -1, the line is
					// still cut and the state is then ignored.
					int len = line.IndexOf("eV");
					line = line.Substring(len + 2);
					if (len > 0)
					{
						// For Excited State 1: Singlet-A 5.1234 eV 242.00 nm f=0.0123, the text
						// after eV starts with 242.00, the wavelength, and the text after f= gives
						// 0.0123 up to the next blank or the line end.
						int lambda_len = line.IndexOf("f=");
						string lambda_str = line.Substring(lambda_len+2);
						double wavelength = TextParser.ToDouble(TextParser.GetNthWord(line, 0, ' '));
						double oscstrength;
						int nBlank = lambda_str.IndexOf(" ");
						if (nBlank > 0)
							oscstrength = TextParser.ToDouble(lambda_str.Substring(0, nBlank));
						else
							oscstrength = TextParser.ToDouble(lambda_str);
						// now search the coefficient with absolute max value
                        double maxcoef = 0.0;
                        double coef = 0.0;
                        int fromOrbital = 0;
                        int toOrbital = 0;
                        bool continue_search = true;
                        while (continue_search)
                        {
                            try
                            {
                                line = args.OutStream.ReadLine();
                                if (line.IndexOf("This state") == -1 && line.Trim().Length != 0)
                                {
                                    coef = Math.Abs(Convert.ToDouble(TextParser.GetNthWord(line, 3, ' ')));
                                    if (coef >= maxcoef)
                                    {
                                        fromOrbital = Convert.ToInt32(TextParser.GetNthWord(line, 0, ' '));
                                        toOrbital = Convert.ToInt32(TextParser.GetNthWord(line, 2, ' '));
                                        maxcoef = coef;
                                    }
                                }
                                else
                                {
                                    continue_search = false;
                                }
                            }
                            catch (Exception)
                            {
                                // A number that will not parse, or the end of the stream, stops
                                // the search and keeps the best pair found so far; with none
                                // found, both orbitals stay 0.
                                break;
                            }
                        }

						// The orbital numbers are stored as offsets, for example from 12 with homo
						// 12 gives 0 and to 14 with lumo 13 gives 1.
						TProperty.ExcitedState uv = new TProperty.ExcitedState(wavelength, oscstrength, (fromOrbital-homo), (toOrbital-lumo));
						// Zero or negative wavelengths are dropped; a repeated wavelength keeps the
						// first state.
						if (wavelength > 0.0 && !prop.ContainsKey(wavelength))
							prop.Add(wavelength, uv);
					}
				}
				
				int nCount = prop.Count;
				if (nCount > 0)
				{
					string doc = MakeUVVisSpectrum(prop);
					results.AddSpectrum(TagName, MakeCDXDoc(driver, doc, null));

                    // Each row right-aligns its two values in 19 and 21 characters, four decimals
                    // each, so they end under the dashed rules.
                    string strExcitedStates = "Oscillator Strength     Wavelength (nm)" + "\r\n" +
                                              "-------------------     ----------------";
                    SortedDictionary<double, TProperty.ExcitedState>.Enumerator it = prop.GetEnumerator();
                    {
                        while (it.MoveNext())
                        {
                            KeyValuePair<double, TProperty.ExcitedState> pair = it.Current;
                            double wavelength = pair.Value.energy;
                            double oscstrength = pair.Value.intensity;
                            strExcitedStates = strExcitedStates + "\r\n" +
                                oscstrength.ToString("0.0000").PadLeft(19) + wavelength.ToString("0.0000").PadLeft(21);
                        }
                    }
                    if (strExcitedStates != null)
                        results.AddMolProperty(Name + " Species", strExcitedStates, null);
					
					ok = true;
				}
			}
			return ok;
		}

        private int GetHomoNumber(ReaderArgs args)
        {
            string txtline = null;
            if (TextParser.SearchLine(args.OutStream, "NAE=", ref txtline, true))
            {
                // Words 3 and 5 are read as integers and the larger is returned, so 9 and 8 give
                // 9; a missing line returns 0, which Reader treats as failure.
                int n1 = Convert.ToInt32(TextParser.GetNthWord(txtline, 3, ' '));
                int n2 = Convert.ToInt32(TextParser.GetNthWord(txtline, 5, ' '));
                return Math.Max(n1, n2);
            }
            return 0;
        }

        IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}
}
