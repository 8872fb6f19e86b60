/*
 * Base for frequency-type Gaussian properties. It adds Freq to the inherited route keywords and
 * parses each "Frequencies --" block of an output into a sorted frequency map. ReadSpetrum passes
 * that map to ReportIRSpectrum, along with whether this instance is an IRSpectrum.
 */
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	internal abstract class FreqProperty : GaussianProperty
	{
		public FreqProperty(Driver _driver)
			: base(_driver)
		{
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Freq");
		}

		protected bool ReadSpetrum(StreamReader sr, CEXML results, string searchKeyword)
		{
			bool success = false;
			SortedDictionary<double, double> freqs = new SortedDictionary<double, double>();
			if (ReadFreq(sr, freqs, searchKeyword))
			{
				success = ReportIRSpectrum(freqs, null, this is IRSpectrum, results);
			}
			return success;
		}

		protected bool ReadFreq(StreamReader sr, SortedDictionary<double, double> freqs, string extraval)
		{
			string line = "";
			int firstSearch = 0;
			freqs.Clear();

			while (TextParser.SearchLine(sr, "Frequencies --", ref line, firstSearch == 0))
			{
				line = line.Substring(line.IndexOf("--") + 2);
				string[] numsSplit = TextParser.Split(line, ' ');

				if (numsSplit != null && numsSplit.Length > 0)
				{
					string[] varSplit = null;

					// The extra line is searched after the frequency line, so its values line up
					// column by column: frequencies 100 200 with an extra line "x -- 1.5 2.0" give
					// {100:1.5, 200:2.0}.
					if (extraval != null && TextParser.SearchLine(sr, extraval, ref line))
					{
						int index = line.IndexOf("--");
						if (index >= 0)
							line = line.Substring(index + 2);

						varSplit = TextParser.Split(line, ' ');
					}

					// A column count mismatch returns false and leaves any entries from earlier
					// blocks in freqs.
					if (varSplit != null && varSplit.Length != numsSplit.Length)
						return false;

					for (int i = 0; i < numsSplit.Length; i++)
					{
						double key = TextParser.ToDouble(numsSplit[i]);
						double val = varSplit != null ? TextParser.ToDouble(varSplit[i]) : 0.0;

						// A repeated frequency keeps its first value.
						if (!freqs.ContainsKey(key))
						{
							freqs.Add(key, val);
						}
					}
				}

				line = "";
				firstSearch++;
			}

			return freqs.Count > 0;
		}
	}
}
