/*
 * Reads per-atom magnetic shielding values from the output log and hands them to a shared spectrum
 * report. The abstract NMR class holds the parsing loop and adds the NMR keyword. NMRC13 and NMRH1
 * supply the element symbol to keep and the reference value. Only NMRH1 lets the averaging of
 * equivalent hydrogens be switched, and it starts switched on. Shielding values are keyed by atom
 * index in a sorted map.
 */
using System;
using System.Collections.Generic;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	#region NMR
	internal abstract class NMR : GaussianProperty
	{
		public NMR(Driver driver) : base(driver) {}
		
		public override PropertyClass Class { get { return PropertyClass.NMR; } }
		public override string Unit { get { return "ppm"; } }

		/// <summary>
		/// The two header forms are searched in this order: the GIAO header first, then the other
		/// form.
		/// </summary>
		static protected readonly string kNMR_GIAO = "SCF GIAO Magnetic shielding tensor (ppm)";
		static protected readonly string kNMR_OTHERS = "Magnetic shielding (ppm):";
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("NMR");
		}
		
		/// <summary>
		/// The base class always reports false and ignores any value it is given. NMRH1 overrides
		/// this with a stored flag.
		/// </summary>
		public virtual bool AverageEquivalentH { get { return false; }  set { } }
		protected abstract string Symb();
		protected abstract double Ref();
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string l = "";
			if( TextParser.SearchLine( args.OutStream, kNMR_GIAO, ref l, true ) || TextParser.SearchLine( args.OutStream, kNMR_OTHERS, ref l, true ) )
			{
				SortedDictionary<int, double> shifts = new SortedDictionary<int, double>();
				// Each atom entry is one line such as "3 H ... = 31.2 ...", which gives key 3 and
				// value 31.2, followed by four lines that are skipped. Lines for other elements
				// are read but not stored.
				while( l != null )
				{
					l = args.OutStream.ReadLine();
					int i = TextParser.ToInt( TextParser.GetNthWord( l, 0, ' ' ) );
					// A leading word that converts to index 0 ends the table.
					if( i == 0 )
						break;
					if( TextParser.GetNthWord( l, 1, ' ' ) == Symb() )
					{
						int pos = l.IndexOf('=');
						if(pos>0)
						{
							double v = TextParser.ToDouble( TextParser.GetNthWord( l.Substring( pos+1 ), 0, ' ') );
							// SortedDictionary.Add throws if the same atom index appears twice.
							shifts.Add( i, v );
						}
					}
					for( int j = 0; j < 4; j++ )	// just skip because the rest is not useful
						args.OutStream.ReadLine();
				}
				// The type test tells the report whether this is the hydrogen spectrum.
				return ReportNMRSpectrum( shifts, Ref(), this is NMRH1, AverageEquivalentH, results );
			}
			return false;
		}
	}
	#endregion NMR

	#region NMRC13

	/// <summary>
	/// Summary description for NMRC13.
	/// </summary>
	internal class NMRC13 : NMR, IProperty
	{
		public NMRC13(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "13C NMR Spectrum"; } }
		public string HelpString { get { return "Predict NMR C13 spectrum."; } }

		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region NMR Members

		protected override string  Symb() { return "C"; }
		protected override double Ref() { return Driver.gNmrRefC13; }

		#endregion
	}

	#endregion

	#region NMRH1
	/// <summary>
	/// Summary description for NMRH1.
	/// </summary>
	internal class NMRH1 : NMR, IProperty
	{
		public NMRH1(Driver driver) : base(driver)
		{}

		/// <summary>
		/// Averaging of equivalent hydrogens is on unless a caller sets it off.
		/// </summary>
		private bool averageEquivalentH = true;
		
		#region IProperty Members
		
		public override string Name { get { return "1H NMR Spectrum"; } }
		public string HelpString { get { return "Predict NMR H spectrum."; } }

		IParameters IProperty.Parameters { get { return base.Parameters; } }
		
		#endregion
		
		#region NMR Members
		public override bool AverageEquivalentH
		{
			get { return averageEquivalentH; }
			set { averageEquivalentH = value; }
		}
		protected override string Symb() { return "H"; }
		protected override double Ref() { return Driver.gNmrRefH1; }
		
		#endregion

	}
	#endregion
}
