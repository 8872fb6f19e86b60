/*
 * Extracts electronic excitations from the output and records them as a UV/visible spectrum and a
 * text table. Reader locates either a TDDFT summary or a CI-singles energy table and collects a
 * wavelength and an oscillator strength per state. It then calls the matching transition reader,
 * which finds each state's dominant orbital pair relative to the HOMO and LUMO that GetHomoNumber
 * counts. States are keyed and sorted by wavelength, then turned into a spectrum document and a
 * two-column table. All of these steps read args.OutStream.
 */
using System;
using System.Collections.Generic;

using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
    internal class UVVisible : GamessProperty, IProperty
    {
        public UVVisible(Driver driver)
            : base(driver)
        {
        }

        public override string Name
        {
            get 
            {
                return "UV/Visible Spectrum";
            }
        }

        protected override string TagName
        {
            get 
            {
                return "UVVis";
            }
        }

        public override PropertyClass Class { get { return PropertyClass.Spectrum;}}

        public string  HelpString
        {
            get { return "Predict UV/Visible spectrum.";}
        }

        public override bool Reader(ReaderArgs args, CEXML results)
        {
            bool ret = false;

            string line = "";
            bool isTDDFT = false;
            bool isCIS = false;
            int nskiplines = 0;

            List<double> wavelengths = new List<double>();
            List<double> intensityArray = new List<double>();
            List<int> fromArray = new List<int>();
            List<int> toArray = new List<int>();

            // The TDDFT summary is preferred, and the CI-singles table is looked for only when it
            // is absent. If neither is found, no lines are skipped, no state is collected and
            // Reader returns false.
            if ( TextParser.SearchLine(args.OutStream, "SUMMARY OF TDDFT RESULTS", ref line, true) )
            {
                isTDDFT = true;
                nskiplines = 5;
            }
            else if ( TextParser.SearchLine(args.OutStream, "CI-SINGLES EXCITATION ENERGIES", ref line, true) )
            {
                isCIS = true;
                nskiplines = 3;
            }

            for ( int i = 1; i <= nskiplines; i++ )
            {
                line = args.OutStream.ReadLine();
            }

            if ( isTDDFT )
            {
                // Rows are read until a blank line or the end of input.
                while ( line != null && line.Trim().Length != 0 )
                {
                    // Word 3 is taken as an excitation energy in eV and converted to nm with hc =
                    // 1239.8424121 eV·nm, so 3.1 eV gives about 399.95 nm; word 7 is kept as the
                    // intensity.
                    double waveLength = 1239.8424121/TextParser.ToDouble(TextParser.GetNthWord(line, 3, ' '));
                    double intensity = TextParser.ToDouble(TextParser.GetNthWord(line, 7, ' '));
                    wavelengths.Add(waveLength);
                    intensityArray.Add(intensity);
                    line = args.OutStream.ReadLine();
                }

                // If transitions cannot be matched to every state, Reader stops without recording
                // a spectrum.
                if ( GetTDDFTMOTransitions(wavelengths.Count, out fromArray, out toArray, args) == false )
                    return ret;
            }
            else if ( isCIS )
            {
                while ( line != null && line.Trim().Length != 0 )
                {
                    // Here word 5 is used as the wavelength directly, with no conversion.
                    wavelengths.Add(Convert.ToDouble(TextParser.GetNthWord(line, 5, ' ')));
                    line = args.OutStream.ReadLine();
                }

                // Oscillator strengths come from separate lines further on: one search per state,
                // taking word 3 of each match.
                for ( int i = 0; i < wavelengths.Count; i ++)
                {
                    if ( TextParser.SearchLine(args.OutStream, "OSCILLATOR STRENGTH", ref line) )
                    {
                        intensityArray.Add(TextParser.ToDouble(TextParser.GetNthWord(line, 3, ' ')));
                        line = null;
                    }
                }
                if ( GetCISMOTransitions(wavelengths.Count, out fromArray, out toArray, args) == false )
                    return ret;
            }

            // Keyed by wavelength, so a state with the same value as an earlier one is skipped.
            SortedDictionary<double, TProperty.ExcitedState> spectrum = new SortedDictionary<double, TProperty.ExcitedState>();
            for ( int i = 0; i < wavelengths.Count; i ++ )
            {
                // Indexes the intensity and transition lists in parallel, so every list needs at
                // least wavelengths.Count entries.
                if ( wavelengths[i] > 0 && !spectrum.ContainsKey(wavelengths[i]) )
                {
                    TProperty.ExcitedState state = new TProperty.ExcitedState(wavelengths[i], intensityArray[i], fromArray[i], toArray[i]);
                    spectrum.Add(wavelengths[i], state);
                }
            }

            // Nothing is recorded when no state was read or every wavelength was non-positive.
            if ( spectrum.Count > 0 )
            {
                string cdxSpectrum = MakeUVVisSpectrum(spectrum); 
                results.AddSpectrum(TagName, MakeCDXDoc(driver, cdxSpectrum));
                // The header columns are 19 and 21 characters wide, matching the PadLeft widths
                // below, so each four-decimal value is right-aligned under its dashes.
                string props = "Oscillator Strength     Wavelength (nm)\r\n-------------------     ----------------";
                foreach ( KeyValuePair<double, TProperty.ExcitedState> state in spectrum ) 
                {
                    double wl = state.Value.energy;
                    double osc = state.Value.intensity;
                    props += "\r\n" + osc.ToString("0.0000").PadLeft(19) + wl.ToString("0.0000").PadLeft(21);
                }
                if ( props != null )
                    results.AddMolProperty(Name + " Species", props);
                ret = true;
            }
            
            return ret;
        }

        /// <summary>
        /// GetCISMOTransitions
        /// determines homo and lumo and determines transitions associated with each
        /// excited state. 
        /// For GMC data:
        ///
        ///  NO.  NO.   ORIGIN   COEFFICIENT  CHANGE      AMPLITUDE   FROM MO 52         TO MO 53
        ///
        ///   1   1  A   2.32
        ///
        ///                   FROM MO    TO MO          COEFFICIENT
        ///                    50         54           -0.37644434    
        ///                    52         53            0.90480440    
        /// FROM THAT WE TAKE THE LARGER AMPLITUDE AND COMPUTE MO 52 53 
        /// </summary>
        private bool GetCISMOTransitions(int nStates, out List<int> fromList, out List<int> toList, ReaderArgs args)
        {
            // For each state, the row with the largest absolute coefficient wins, and a later row
            // wins a tie because of >=. Its indices are stored relative to the frontier orbitals:
            // with HOMO 52, the pair 52→53 becomes 0 and 0, and 50→54 becomes −2 and 1. A state
            // with no row adds nothing, and the final count check then fails.
            string line = null;
            toList = new List<int>();
            fromList = new List<int>();
            int homoNumber = GetHomoNumber(args);
            int lumoNumber = homoNumber + 1;

            if ( TextParser.SearchLine(args.OutStream, "PRINTING CIS COEFFICIENTS LARGER THAN", ref line, true) == false )
                return false;

            for ( int i = 0; i < nStates; i ++ )
            {
                if ( TextParser.SearchLine(args.OutStream, "FROM MO     TO MO", ref line) )
                {
                    double testAmplitude = 0.0;
                    double amplitude = 0.0;
                    int from = 0;
                    int to = 0;

                    // Skips the line directly under the column header; a state's rows end at the
                    // first line containing "--".
                    line = args.OutStream.ReadLine();

                    bool foundTrans = true;
                    while ( foundTrans == true )
                    {
                        line = args.OutStream.ReadLine();
                        if ( line.IndexOf("--") == -1 )
                        {
                            amplitude = Math.Abs(Convert.ToDouble(TextParser.GetNthWord(line, 2, ' ')));
                            if ( amplitude >= testAmplitude )
                            {
                                from = Convert.ToInt32(TextParser.GetNthWord(line, 0, ' '));
                                to = Convert.ToInt32(TextParser.GetNthWord(line, 1, ' '));
                                testAmplitude = amplitude;
                            }
                        }
                        else
                        {
                            foundTrans = false;
                        }
                    }

                    // from and to stay zero only when the header had no rows, and such a state is
                    // dropped.
                    if ( from != 0 && to != 0 )
                    {
                        fromList.Add(from - homoNumber);
                        toList.Add(to - lumoNumber);
                    }
                }
            }

            // The count check ties the lists to the states collected by Reader, which indexes all
            // the lists in parallel.
            return fromList.Count == nStates && toList.Count == nStates;
        }

        /// <summary>
        /// Takes the leading number of the first "ORBITALS ARE OCCUPIED" line and of the next one
        /// found after it, and returns the larger. For example, 9 and 8 give 9; 0 is returned when
        /// neither is found.
        /// </summary>
        private int GetHomoNumber(ReaderArgs args)
        {
            int beta = 0;
            int alpha = 0;
            string line = null;
            if ( TextParser.SearchLine(args.OutStream, "ORBITALS ARE OCCUPIED", ref line, true) )
            {
                beta = Convert.ToInt32(TextParser.GetNthWord(line, 0, ' '));
            }
            if ( TextParser.SearchLine(args.OutStream, "ORBITALS ARE OCCUPIED", ref line) )
            {
                alpha = Convert.ToInt32(TextParser.GetNthWord(line, 0, ' '));
                if ( alpha >= beta )
                    beta = alpha;
            }
            return beta;
        }



        /// <summary>
        /// GetTDDFTMOTransitions
        /// determines homo and lumo and determines transitions associated with each
        /// excited state. 
        /// For GMC data:
        /// 1La state transition    
        //  SINGLE EXCITATION  
        //  OCC     VIR      WEIGHT
        // 17 ->18   -0.6840
        // 17 ->19    -0.2466
        // 17 ->22     0.2469
        /// </summary>
        private bool GetTDDFTMOTransitions(int nStates, out List<int> fromList, out List<int> toList, ReaderArgs args)
        {
            // Works like GetCISMOTransitions but starts at the EXCITATION  DE-EXCITATION heading.
            // It skips two lines under each OCC VIR header and ends a state's rows at the first
            // blank line. With HOMO 17, a dominant 17→19 row is stored as 0 and 1.
            string line = null;
            toList = new List<int>();
            fromList = new List<int>();
            int homoNumber = GetHomoNumber(args);
            int lumoNumber = homoNumber + 1;

            if ( TextParser.SearchLine(args.OutStream, "EXCITATION  DE-EXCITATION", ref line, true) == false )
                return false;

            for ( int i = 0; i < nStates; i ++ )
            {
                if ( TextParser.SearchLine(args.OutStream, "OCC     VIR", ref line) )
                {
                    double testAmplitude = 0.0;
                    double amplitude = 0.0;
                    int from = 0;
                    int to = 0;

                    line = args.OutStream.ReadLine();
                    line = args.OutStream.ReadLine();

                    bool foundTrans = true;
                    while ( foundTrans == true )
                    {
                        line = args.OutStream.ReadLine();
                        if ( line.Trim().Length != 0 )
                        {
                            amplitude = Math.Abs(Convert.ToDouble(TextParser.GetNthWord(line, 2, ' ')));
                            if ( amplitude >= testAmplitude )
                            {
                                from = Convert.ToInt32(TextParser.GetNthWord(line, 0, ' '));
                                to = Convert.ToInt32(TextParser.GetNthWord(line, 1, ' '));
                                testAmplitude = amplitude;
                            }
                        }
                        else
                        {
                            foundTrans = false;
                        }
                    }

                    if ( from != 0 && to != 0 )
                    {
                        fromList.Add(from - homoNumber);
                        toList.Add(to - lumoNumber);
                    }
                }
            }

            return fromList.Count == nStates && toList.Count == nStates;
        }

    }
}
