/*
 * Reads the block of values under a keyed header in the FChkStream and stores it as one
 * space-separated text property, with each value rounded to at most four decimals. Polar holds the
 * parsing and adds the Polar keyword. Polarizability and HyperPolarizability only supply the
 * header key. IonizationPotential returns a null key, overrides Reader to report nothing, and
 * switches the class and unit to energy. It does not override AddKeywords, so it still requests
 * Polar.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for Polar.
	/// </summary>
	internal abstract class Polar : GaussianProperty
	{
		public Polar(Driver driver) : base(driver)
		{}
		#region Properties Members
		public abstract string KeyString();
		public override PropertyClass Class { get { return PropertyClass.Polar; } }
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Polar");
		}
		
		public override bool Reader( ReaderArgs args, CEXML results)
		{
			// A null key means there is no header to search for.
			if (KeyString() == null)
				return false;
			
			string str = "";
			if( TextParser.SearchLine( args.FChkStream, this.KeyString(), ref str, true ) )
			{
				string strAdd = null;
				// Value lines begin with a space. The first line that is null, empty or starts
				// with anything else ends the block. Lines are joined as they are, and the leading
				// space of each keeps the tokens separated.
				while( str != null )
				{
					str = args.FChkStream.ReadLine();
					// reads the first group of characters by borrowing the variable str
					if( str == null || str.Length == 0 || str[0] != ' ' )
						break;
					strAdd += str;
				}
				string[] strArray = TextParser.Split( strAdd, ' ' );
				// The text is rebuilt from scratch; because it starts as null, the result begins
				// with a space.
				strAdd = null;
				foreach( string s in strArray )
					strAdd = strAdd + " " + TextParser.ToDouble( s ).ToString( "0.####" );
				results.AddMolProperty( TagName, strAdd, "" );
				return true;
			}
			return false;
		}
		#endregion
	}

	#region Polarizability
	/// <summary>
	/// Summary description for Polarizability.
	/// </summary>
	internal class Polarizability : Polar, IProperty
	{
		public Polarizability(Driver driver) : base(driver)
		{}
		
		#region IProperty Members
		public override string Name { get { return "Polarizability"; } }
		public string HelpString { get { return "Return polarizability."; } }
		public override string KeyString()
		{
			return "Polarizability";
		}
		
		IParameters IProperty.Parameters { get { return base.Parameters; } }
		#endregion


	}
	#endregion Polarizability

	#region HyperPolarizability
	/// <summary>
	/// Summary description for HyperPolarizability.
	/// </summary>
	internal class HyperPolarizability : Polar, IProperty
	{
		public HyperPolarizability(Driver driver) : base(driver)
		{}
		#region Properties Members

		public override string Name { get { return "Hyper Polarizability"; } }
		
		public string HelpString { get { return "Return hyper polarizability."; } }
		
		public override string KeyString()
		{
			return "HyperPolarizability";
		}

		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion
	}
	#endregion
	#region Ionization Potential
	/// <summary>
	/// Summary description for IonizationPotential.
	/// </summary>
	internal class IonizationPotential : Polar, IProperty
	{
		public IonizationPotential(Driver driver) : base(driver)
		{}

		#region IProperty Members
		public override string Name { get { return "Ionization Potential"; } }
		/// <summary>
		/// Only class and unit change here; the Polar keyword is still requested.
		/// </summary>
		public override PropertyClass Class { get { return PropertyClass.Energy; } }
		public override string Unit { get { return "Kcal/Mol"; } }
		public string HelpString { get { return "Return ionization potential."; } }
		
		
		public override string KeyString()
		{
			return null;
		}
		/// <summary>
		/// Always reports that nothing was read.
		/// </summary>
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			return false;
		}
		
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion
	}
	#endregion
}
