using System;
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary> The line under FREQUENCY: that ReadFreq reads. </summary>
	internal static class FREQTYPES
	{
		public const int FREQTYPES_INFRARED = Hessian.IRSPECTURMLINE_GAMESS13MAY;
		public const int FREQTYPES_RAMAN = Hessian.RAMANSPECTURMLINE_GAMESS13MAY;
	}

	/// <summary> The column of the thermochemistry TOTAL row that ReadThermoChemProp reads. </summary>
	internal static class ETHERMOCHEMPROP
	{
		public const int ETHERMOCHEMPROP_ENERGY = 1;
		public const int ETHERMOCHEMPROP_ENTHALPY = 2;
		public const int ETHERMOCHEMPROP_GIBBSENERGY = 3;
		public const int ETHERMOCHEMPROP_CV = 4;
		public const int ETHERMOCHEMPROP_CP = 5;
		public const int ETHERMOCHEMPROP_ENTROPY = 6;
	}

	/// <summary>
	/// Abstract Hessian property class.
	/// </summary>
	internal abstract class Hessian : GamessProperty
	{
        /// <summary>
        /// Indexes into the labels array in ReadFreq, selecting which line under FREQUENCY: to read
        /// or which displacement rows to search for.
        /// </summary>
        public const int IRSPECTURMLINE_GAMESS13MAY = 3;
        public const int RAMANSPECTURMLINE_GAMESS13MAY = 4;
        public const int X_GAMESS13MAY = 6;
        public const int Y_GAMESS13MAY = 7;
        public const int Z_GAMESS13MAY = 8;

		#region constructor
		
		public Hessian(Driver driver) : base(driver) { }
		
		#endregion


		#region IProperty Members
		
        public virtual string HelpString { get { return "Compute "+Name; } }

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			base.AddPropKeywords(kgs);
			// Forces RUNTYP=HESSIAN so that frequencies and thermochemistry are printed.
			kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf).Overwrite("RUNTYP", "HESSIAN");

			return true;
		}

        /// <summary>
        /// Adds one block's frequency-to-value pairs to freqs, and records each column's frequency
        /// and imaginary flag by position. Returns false when the token counts do not match, which
        /// also ends the block loop in ReadFreq.
        /// </summary>
        protected bool ReadPropertyLine(string which, string line, ref SortedDictionary<double, double> freqs, ref double[] freqValues, ref bool[] freqImaginary)
        {
            // chop off key in lines like
            // SYMMETRY:        B    B    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A    A
            int colon = line.IndexOf(':');
            if (colon >= 0)
                line = line.Substring(colon + 1);
            bool isFreq = which.IndexOf("FREQUENCY") >= 0;
            colon = which.IndexOf(':');
            if (colon >= 0)
                which = which.Substring(colon + 1);

            // gamess puts an "I" in the 'frequency' line to indicate imaginary frequency
            // i.e. 681.64   I   I    444.82
            // it causes the counts of toks in FREQUENCY: and REDUCED MASS: lines to differ strangely
            string mod = line.Replace(" I ", "   ");
            string[] lineToks = TextParser.Split(line);
            string[] modToks = TextParser.Split(mod);
            string[] whichToks = TextParser.Split(which);

            // The FREQUENCY line keeps its "I" tokens and so has extra tokens, while other
            // property lines are compared against the line with the "I" tokens removed.
            if ((isFreq ? lineToks : modToks).Length != whichToks.Length)
                return false;

            int iTok = -1;
            for (int i = 0; i < lineToks.Length; i++)
            {
                if (lineToks[i] == "I")  // "I" tells us that previous freq was imaginary, negate our value for it
                {
                    // iTok is at least 0 here only if the line does not start with "I". An "I"
                    // always follows the value it marks.
                    freqImaginary[iTok] = true;
                    double prev = freqValues[iTok];
                    double prevAmt = freqs[prev];
                    freqs.Remove(prev);
                    // An imaginary mode is keyed by its negative frequency, with a negated amount.
                    // For example 681.64 with value 3.2 becomes the entry -681.64 → -3.2.
                    freqs[-1 * Math.Abs(prev)] = -1 * Math.Abs(prevAmt);
                    continue;
                }
                iTok++;
                double freq = TextParser.ToDouble(modToks[iTok]);
                double amt = TextParser.ToDouble(whichToks[iTok]);
                // shouldn't happen, but just in case
                if (freqs.ContainsKey(freq))
                    freqs[freq] = amt + freqs[freq];
                else
                    freqs.Add(freq, amt);
                // save the absolute frequency
                freqValues[iTok] = freq; 
                freqImaginary[iTok] = false;
            }
            return true;
        }

        /// <summary>
        /// Builds, per frequency, a string of "atom,x,y,z:" groups from the X/Y/Z displacement
        /// rows. The first group written overall is prefixed with the imaginary flag. Restores the
        /// reader position afterwards.
        /// </summary>
        protected bool ReadIRVectors(LineReader curlr, SortedDictionary<double, double> freqs, double[] freqValues, bool[] freqImaginary, string[] keys, ref SortedDictionary<double, string> vectorDict)
        {
            string result;
            string s = null;
            char[] delims = { ' ', '\t' };
            bool isFirstGroup = true;
            long saved_point = curlr.Position;
            int stopOnBlankLine = 0;

            // This method reads on from the caller's position through this block's rows, looking for a specific pattern to match:
            // the first search may pass the blank line before the rows, the later ones stop at the blank line after them
            while (curlr.SearchLine(keys[X_GAMESS13MAY], ref s, stopOnBlankLine))
            {
                stopOnBlankLine++;
                s = s.Trim();
                string[] X_vectors = s.Split(delims, StringSplitOptions.RemoveEmptyEntries);
                int.TryParse(X_vectors[0], out int atomNum);
                if (curlr.SearchLine(keys[Y_GAMESS13MAY], ref s))
                {
                    s = s.Trim();
                    string[] Y_vectors = s.Split(delims, StringSplitOptions.RemoveEmptyEntries);
                    if (curlr.SearchLine(keys[Z_GAMESS13MAY], ref s))
                    {
                        s = s.Trim();
                        string[] Z_vectors = s.Split(delims, StringSplitOptions.RemoveEmptyEntries);
                        // X rows carry three leading tokens before the mode columns, and Y and Z
                        // rows carry one. That is why X uses i, Y and Z use i-2, and the mode
                        // index is i-3.
                        for (int i = 3; i < X_vectors.Length; i++)
                        {
                            double frequency = freqValues[i - 3];
                            bool isImaginary = freqImaginary[i - 3];
                            // Real modes with non-positive frequency or amount are skipped.
                            // Imaginary modes are kept whatever their sign.
                            if (!isImaginary && frequency <= 0)
                                continue;
                            double keyFrequency = isImaginary ? -1 * frequency : frequency;
                            double amt = freqs[keyFrequency];// ignores any double-counting
                            if (!isImaginary && amt <= 0)
                                continue;
                            string dir = "";
                            if (isFirstGroup)
                            {
                                dir = isImaginary.ToString() + ",";
                                isFirstGroup = false;
                            }
                            dir += atomNum.ToString() + "," + X_vectors[i] + "," + Y_vectors[i - 2] + "," + Z_vectors[i - 2] + ":";
                            if (vectorDict.TryGetValue(frequency, out result))
                            {
                                vectorDict[frequency] = result + dir;
                            }
                            else
                            {
                                vectorDict[frequency] = dir;
                            }
                        }
                    }
                }
            }
            curlr.Position = saved_point;
            return true;
        }

		/// <summary> The frequencies alone, read from the FREQUENCY: lines. </summary>
		protected bool ReadFreq(ReaderArgs args, SortedDictionary<double, double> freqs)
		{
			return ReadFreq(args, freqs, null, 0);
		}

		protected bool ReadFreq(ReaderArgs args, SortedDictionary<double, double> freqs, SortedDictionary<double, string> vectorDict, int whichline)
		{
			string[] labels = { "FREQUENCY:", "SYMMETRY:", "REDUCED MASS:", "IR INTENSITY:", "RAMAN ACTIVITY:", "DEPOLARIZATION:", " X ", " Y ", " Z " };
			// Sixteen slots per block. ReadPropertyLine indexes these by column and throws if a
			// block holds more modes than that.
			double[] freqValues = new double[16];
			bool[] freqImaginary = new bool[16];

			freqs.Clear();
			
			FileStream fs = args.OutStream.BaseStream as FileStream;
			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				string s = null;
				// the line where the freqs start is variable, search for the "bounding lines"
				if (lr.SearchLine("FREQUENCIES IN CM"))
				{
					LineReader curlr = lr.GetLineReader();
					bool more;
					do
					{
						// The loop repeats only while another block is parsed, so it stops at the
						// first failed parse or at the last FREQUENCY: line.
						more = false;  // no sense making a potentially infinite loop
						if (curlr.SearchLine(labels[0], ref s))
						{
							string toMatch = s = s.Trim();
							for (int i = 0; i < whichline; i++)  // the next line may not contain keys[whichline] (ie, REDUCED MASS:)
							{
								toMatch = curlr.ReadLine();
								if (toMatch != null)
									toMatch = toMatch.Trim();
							}
							// whichline counts lines below FREQUENCY:, so for example 3 reaches
							// the IR INTENSITY: line.
							if(toMatch.IndexOf(labels[whichline]) >= 0)
								more = ReadPropertyLine(toMatch, s, ref freqs, ref freqValues, ref freqImaginary);
							// When vectors are requested, the result of the vector read replaces
							// the property-line result.
							if(vectorDict != null && whichline == IRSPECTURMLINE_GAMESS13MAY)
								more = ReadIRVectors(curlr, freqs, freqValues, freqImaginary, labels, ref vectorDict);
						}
					}
					while (more);
				}
			}
			return freqs.Count > 0;
		}
		
		protected bool ReadThermoChemProp(ReaderArgs args, CEXML results, int i)
		{
			bool bFound = false;
			FileStream fs = args.OutStream.BaseStream as FileStream;

			if (null != fs)
			{
				RLineReader lr = new RLineReader(fs);
				if (lr.SearchLine("E         H         G         CV        CP        S", true))
				{
					LineReader curlr = lr.GetLineReader();
					string s = null;
					if (curlr.SearchLine("TOTAL", ref s))
					{
						string[] str = TextParser.Split(s.Trim());
						// Only a TOTAL row with exactly 7 tokens is accepted. The index i selects
						// one of E, H, G, CV, CP and S, numbered 1 to 6.
						if (str[0] == "TOTAL" && str.Length == 7)
						{
							results.AddMolProperty(TagName, str[i], Unit);
							bFound = true;
						}
					}
				}
			}

			return bFound;
		}
		#endregion
	}
}
