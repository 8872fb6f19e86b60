/*
 * Three frequency-job properties built on FreqProperty, each turning the frequency section of the
 * output into a result. IRSpectrum and RamanSpectrum pass ReadSpetrum a row label and otherwise
 * differ only in name, tag and, for Raman, a Freq keyword option. Frequencies instead gathers
 * values through ReadFreq and stores them as one packed array.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class IRSpectrum: FreqProperty, IProperty
	{
		public IRSpectrum(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "IR Spectrum";}
		}

		protected override string TagName
		{
			get { return "IR";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Generic; }
		}

		public string HelpString
		{
			get { return "Predict IR spectrum.";}
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// RamanSpectrum makes the same call with its own label, so this string is what picks
			// the intensity rows to read.
			return ReadSpetrum(args.OutStream, results, "IR Inten    --");
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class RamanSpectrum: FreqProperty, IProperty
	{
		public RamanSpectrum(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Raman Spectrum";}
		}

		protected override string TagName
		{
			get { return "Raman";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Generic; }
		}

		public string HelpString
		{
			get { return "Predict Raman spectrum.";}
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			// Runs after base.AddKeywords, so this Overwrite is applied on top of whatever the
			// base set for Freq.
			kg.Overwrite("Freq", "raman");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			return ReadSpetrum(args.OutStream, results, "Raman Activ --");
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}

	class Frequencies: FreqProperty, IProperty
	{
		public Frequencies(Driver driver): base(driver) {}

		public override string Name
		{
			get { return "Frequencies";}
		}

		public override PropertyClass Class
		{
			get { return PropertyClass.Packed; }
		}

		public string HelpString
		{
			get { return "Raw frequency values"; }
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			bool ok = false;
			// Keys of a SortedDictionary come out in ascending order, so the stored array is
			// sorted: 1650.2, 400.1 and 3050.7 become 400.1, 1650.2, 3050.7.
			SortedDictionary<double, double> freq = new SortedDictionary<double, double>();
			if (ReadFreq(args.OutStream, freq, null))
			{
				int nCount = freq.Count;
				// An empty set adds no property and the reader reports false, just as when
				// ReadFreq fails.
				if (nCount > 0)
				{
					double[] frequencies = new double[nCount];
					freq.Keys.CopyTo(frequencies, 0);
					results.AddMolProperty(TagName, CEXML.ArrayToString(frequencies), Unit);
					ok = true;
				}
			}

			return ok;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}
}
